/*
 * Lets the user look up drugs by approval number, pick up to five of them with quantities, and
 * pass the picks on as a list of PcDrug items. The constructor fills the approval-number prefixes
 * from an XML file under the application folder and uses a built-in list if loading throws. A
 * search joins the chosen prefix with the typed number. It builds a request whose type, store and
 * chain depend on the insurance business and store settings, calls the trade service, and turns
 * each returned DrugInfo into a CommonDrugItem in FoundDrugs. Selecting puts a clone of a found
 * item into SelectedDrugs, the add and minus commands change its Number, and submit maps each
 * selection to a PcDrug sent through the MvvmLight messenger. User prompts go out as strings under
 * the ChooseDrugPrompt token, and any sender can reset the view model with the
 * ChooseDrugVM_ClearResource message.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text;
using SyreTia.DataDefine.Entity.Drug;
using SyreTia.Log;
using SyreTia.Utility;
using DradaRio.Business;
using DradaRio.Store;
using LORVETRO.Trade.DrugSelection.Entries;
using LORVETRO.Trade.Interface;
using LORVETRO.UI.View.Mode.Home;
using LORVETRO.UI.View.Mode.SerializableData;
using LORVETRO.UI.View.Views.Home;
using LORVETRO.UI.View.Views.Common.Prompt;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;

namespace LORVETRO.UI.View.ViewMode.Home
{
    public class ChooseDrugVM:ViewModelBase
    {
        /// <summary>
        /// Maximum count of distinct drugs in SelectedDrugs. OnSelectDrug refuses a sixth new drug
        /// but still lets an already selected one be picked again to raise its quantity.
        /// </summary>
        private int DrugTypeNumberLimitSize = 5;
        /// <summary>
        /// Upper bound on one selection's Number, enforced by both OnSelectDrug and OnDrugAdd. 999
        /// can be reached but not passed.
        /// </summary>
        private int DrugNumberSize = 999;
        /// <summary>
        /// Static, so every instance of this view model shares one lock for the removal in
        /// OnUnSelectDrug.
        /// </summary>
        private static readonly object SyncRoot = new object();
        private int drugNumber;
        private string approvalNumber = "";//批准文号
        /// <summary>
        /// -1 means no prefix is chosen. While it stays negative, OnSearchDrug only writes a log
        /// line.
        /// </summary>
        private int aNTypeSelectedIndex = -1;//批准文号类型选择位置 
        /// <summary>
        /// Time of the last accepted search. It starts at DateTime.MinValue, so the first search
        /// always passes the one-second throttle.
        /// </summary>
        private DateTime lastRefrshTime;

        #region 属性
        /// <summary>
        /// Counts distinct selected drugs, not total quantity. It rises by one when OnSelectDrug
        /// adds a new entry, falls by one in OnUnSelectDrug and is reset to 0 by ClearDrug;
        /// selecting the same drug again leaves it unchanged.
        /// </summary>
        public int DrugNumber
        {
            get { return drugNumber; }

            set
            {
                drugNumber = value;
                RaisePropertyChanged(() => DrugNumber);
            }
        }
        public string ApprovalNumber
        {
            get
            {
                return approvalNumber;
            }

            set
            {
                approvalNumber = value;
                RaisePropertyChanged(() => ApprovalNumber);
            }
        }

        public int ANTypeSelectedIndex
        {
            get { return aNTypeSelectedIndex; }

            set
            {
                aNTypeSelectedIndex = value;
                RaisePropertyChanged(() => ANTypeSelectedIndex);
            }
        }

        /// <summary>
        /// 1 for the GuiZhou insurance business, otherwise 0. SearchDrug receives it, but it sets
        /// the request's target from the same business check itself.
        /// </summary>
        public int Target
        {
            get
            {
                int target = 0;
                if (ConsultBusinessDmn.Instance.IsGuiZhouInsuranceBusiness)
                {
                    target = 1;
                }

                return target;
            }
        }

        /// <summary>
        /// Each entry is a prefix that OnSearchDrug puts in front of the typed ApprovalNumber.
        /// </summary>
        private ObservableCollection<string> approvalNumberTypes;//批准文号头四个字类型
        public ObservableCollection<string> ApprovalNumberTypes
        {
            get { return approvalNumberTypes; }

            set
            {
                approvalNumberTypes = value;
                RaisePropertyChanged(() => ApprovalNumberTypes);
            }
        }

        /// <summary>
        /// Entries are the objects returned by Clone in OnSelectDrug. They are matched back to
        /// FoundDrugs items by UniqueIdentification.
        /// </summary>
        private ObservableCollection<CommonDrugItem> selectedDrugs; //已选择的药品
        public ObservableCollection<CommonDrugItem> SelectedDrugs
        {
            get { return selectedDrugs; }

            set
            {
                selectedDrugs = value;
                RaisePropertyChanged(() => SelectedDrugs);
            }
        }

        /// <summary>
        /// Refilled by each search that returns "0", and emptied by ClearSearchInfo.
        /// </summary>
        private ObservableCollection<CommonDrugItem> foundDrugs;   //搜索到的药品
        public ObservableCollection<CommonDrugItem> FoundDrugs
        {
            get { return foundDrugs; }

            set
            {
                foundDrugs = value;
                RaisePropertyChanged(() => FoundDrugs);
            }
        }
        #endregion

        #region 命令
        /// <summary>
        /// Each command is bound to a private handler in the constructor. The generic ones receive
        /// the CommonDrugItem that the view passes as the command parameter.
        /// </summary>
        public RelayCommand SearchDrugCommand{get; private set;}
        public RelayCommand<CommonDrugItem> SelectDrugCommand { get; private set; }
        public RelayCommand<CommonDrugItem> UnSelectDrugCommand { get; private set; }
        public RelayCommand<CommonDrugItem> DrugNumberAddCommand { get; private set; }
        public RelayCommand<CommonDrugItem> DrugNumberMinusCommand { get; private set; }
        public RelayCommand SubmitCommand { get; private set; }
        public RelayCommand ClearDrugCommand { get; private set; }
        public RelayCommand CloseCommand { get; private set; }
        #endregion
        
        public ChooseDrugVM()
        {
            SearchDrugCommand = new RelayCommand(OnSearchDrug);
            SelectDrugCommand = new RelayCommand<CommonDrugItem>(OnSelectDrug);
            UnSelectDrugCommand = new RelayCommand<CommonDrugItem>(OnUnSelectDrug);
            DrugNumberAddCommand = new RelayCommand<CommonDrugItem>(OnDrugAdd);
            DrugNumberMinusCommand = new RelayCommand<CommonDrugItem>(OnDrugMinus);
            SubmitCommand = new RelayCommand(OnSubmit);
            ClearDrugCommand = new RelayCommand(ClearDrug);
            CloseCommand = new RelayCommand(OnClose);
            // Any string sent with this token clears both the search state and the selection, so
            // another part of the program can reset this view model without holding a reference to
            // it.
            Messenger.Default.Register<string>(this, "ChooseDrugVM_ClearResource",
                s => { ClearResource(); });


            // The collections are created before the XML load because the catch block and the
            // default index choice below add to and count ApprovalNumberTypes.
            ApprovalNumberTypes = new ObservableCollection<string>();
            SelectedDrugs = new ObservableCollection<CommonDrugItem>();
            FoundDrugs = new ObservableCollection<CommonDrugItem>();
            string baseDir = AppDomain.CurrentDomain.BaseDirectory;
            StringBuilder strDirBld = new StringBuilder(baseDir, 200);
            // A separator is appended only when the base directory lacks one. For example, a base
            // of C:\App becomes C:\App\Config\Data\ApprovalNumber.xml.
            if (!baseDir.EndsWith("\\")
                && !baseDir.EndsWith(@"/"))
            {
                strDirBld.Append("\\");
            }

            strDirBld.Append(@"Config\Data\ApprovalNumber.xml");
            string approvalNumberPath = strDirBld.ToString();
            try
            {
                ApprovalNumberConfig config =SyreTia.Utility.XmlConvert.DeserializeFromXml<ApprovalNumberConfig>(approvalNumberPath);
                if (config != null
                    && config.ApprovalNumbers != null)
                {
                    foreach (ApprovalNumberItem appNumberItem in config.ApprovalNumbers)
                    {
                        // Entries with a null innerText are skipped, but an empty string is still
                        // added as a prefix.
                        if (appNumberItem != null && appNumberItem.innerText!=null)
                        {
                            ApprovalNumberTypes.Add(appNumberItem.innerText);
                        }
                    }
                }
            }
            catch (Exception)
            {
                // Any failure in reading or parsing the file drops whatever was already added and
                // switches to the built-in list. A file that loads but holds no entries leaves the
                // list empty and gets no fallback.
                ApprovalNumberTypes.Clear();
                Messenger.Default.Send<string>("读取批准文号类型失败！", "ChooseDrugPrompt");
                ApprovalNumberTypes.Add("国药准字B");   //生物制品  
                ApprovalNumberTypes.Add("国药准字F"); //医用氧气
                ApprovalNumberTypes.Add("国药准字H");  //化学药品和抗生素  
                ApprovalNumberTypes.Add("国药准字J"); //进口药品  
                ApprovalNumberTypes.Add("国药准字S"); //保健药品
                ApprovalNumberTypes.Add("国药准字T");  //中药  
                ApprovalNumberTypes.Add("国药准字Z");  //化学药品和中药 
                ApprovalNumberTypes.Add("H");  //化学药品和抗生素  
                ApprovalNumberTypes.Add("HC");  //化学药品和抗生素  
            }

            // Defaults to the third prefix, which is 国药准字H in the built-in list. With fewer than
            // three entries the index stays -1, and searching does nothing until the user picks a
            // prefix.
            if (ApprovalNumberTypes.Count >= 3)
            {
                ANTypeSelectedIndex = 2;
            }

        }

        /// <summary>
        /// The checks run in order: throttle, prefix chosen, text entered, at least 8 characters,
        /// prefix index in range. Each failure returns after a prompt or a log line, and any
        /// exception is logged rather than rethrown.
        /// </summary>
        private void OnSearchDrug()
        {
            DateTime currTime = DateTime.Now;
            // Drops a search that comes within one second of the last accepted one. If the clock
            // moved backwards, the difference is negative and the timestamp is reset to now;
            // without that reset, searches would keep being dropped until the clock caught up.
            if ((currTime - lastRefrshTime).TotalSeconds < 1)
            {
                if ((currTime - lastRefrshTime).TotalSeconds < 0)
                {
                    lastRefrshTime = currTime;
                }
                return;
            }
            else
            {
                lastRefrshTime = currTime;
            }


            try
            {
                if (ANTypeSelectedIndex >= 0)
                {
                    if (!string.IsNullOrEmpty(this.ApprovalNumber))
                    {
                        // The length check covers only the typed part, not the prefix. Seven
                        // characters get the prompt, and eight or more pass.
                        if (approvalNumber.Length >= 8)
                        {
                            if (ApprovalNumberTypes != null && ApprovalNumberTypes.Count > this.ANTypeSelectedIndex && ApprovalNumberTypes[ANTypeSelectedIndex] != null)
                            {
                                // DrugSalesType is passed on as the request type, but SearchDrug
                                // replaces it with 0 for ChengDu insurance and for common drugs.
                                int type = StoreInfoDmn.Instance.DrugSalesType;
                                long storeId;
                                if (!long.TryParse(AppConfigSetting.GetValue("storeID"), out storeId))
                                {
                                    Messenger.Default.Send<string>("获取药店ID失败!", "ChooseDrugPrompt");
                                    PelveNo.Instance.WriteLog("获取药店ID失败!");
                                    return;
                                }
                                // StoreId is written to the shared SelectedDrugDmn before the
                                // chain id is parsed. It is therefore updated even when the chain
                                // id fails and the search stops.
                                SelectedDrugDmn.Instance.StoreId = storeId;
                                long chainId;
                                if (!long.TryParse(AppConfigSetting.GetValue("chainId"), out chainId))
                                {
                                    Messenger.Default.Send<string>("获取连锁药店ID失败!","ChooseDrugPrompt");
                                    PelveNo.Instance.WriteLog("获取连锁药店ID失败!");
                                    return;
                                }
                             
                                List<CommonDrugItem> commonDrugItems = new List<CommonDrugItem>();
                                // For example, the prefix 国药准字H with typed text 12345678 gives
                                // 国药准字H12345678 as the searched approval number.
                                string apprNumber = ApprovalNumberTypes[ANTypeSelectedIndex] + this.ApprovalNumber;
                                // Only a return of "0" touches FoundDrugs; with any other code the
                                // previous results stay. A successful search with no drugs still
                                // clears FoundDrugs, and the user is then prompted.
                                if (SearchDrug(type, storeId, chainId, apprNumber, Target, ref commonDrugItems) == "0")
                                {
                                    FoundDrugs.Clear();
                                    if (commonDrugItems != null)
                                    {
                                        if (commonDrugItems.Count > 0)
                                        {
                                            foreach (CommonDrugItem commonDrugItem in commonDrugItems)
                                            {
                                                FoundDrugs.Add(commonDrugItem);
                                            }
                                            // The prompt window is hidden only when at least one
                                            // drug was found.
                                            PromptWindow2.Instance.Hide();
                                        }
                                        else
                                        {
                                            Messenger.Default.Send<string>("药品未录入，或批准文号不正确！", "ChooseDrugPrompt");
                                        }
                                    }
                                }
                            }
                            else
                            {
                                SyreTia.Log.PelveNo.Instance.WriteLog("ApprovalNumberTypes == null || ApprovalNumberTypes.Count < ANTypeSelectedIndex || ApprovalNumberTypes[ANTypeSelectedIndex] == null");
                            }
                        }
                        else
                        {
                            //提示 位数不对
                            Messenger.Default.Send<string>("批准文号位数不正确!", "ChooseDrugPrompt");
                        }


                    }
                    else
                    {
                        SyreTia.Log.PelveNo.Instance.WriteLog("string.IsNullOrEmpty(ApprovalNumber)");
                        //提示 输入批准文号
                        Messenger.Default.Send<string>("请输入批准文号!", "ChooseDrugPrompt");
                    }

                }
                else
                {
                    SyreTia.Log.PelveNo.Instance.WriteLog("ANTypeSelectedIndex < 0!");
                }
            }
            catch (Exception ex)
            {
                SyreTia.Log.PelveNo.Instance.WriteLog("ChooseDrugVM OnSearchDrug",ex);
            }
        }


        /// <summary>
        /// The limit test passes when there is room for a new drug or when the drug is already
        /// selected. For example, with five drugs chosen, picking one of them again raises its
        /// Number, while a new one gets the limit prompt.
        /// </summary>
        private void OnSelectDrug(CommonDrugItem drug)
        {
            CommonDrugItem tmpDrug = drug.Clone() as CommonDrugItem;
            if (SelectedDrugs != null && tmpDrug!=null)
            {
                if (this.SelectedDrugs.Count < this.DrugTypeNumberLimitSize
                    || SelectedDrugs.Any(d => drug?.UniqueIdentification != null && d?.UniqueIdentification == drug.UniqueIdentification))
                {
                    // Number is set to 1 only on the cloned object. If the drug is already
                    // present, the loop below raises the existing entry's Number and returns
                    // before anything is added.
                    tmpDrug.Number = 1;
                    foreach (CommonDrugItem dr in SelectedDrugs)
                    {
                        // Entries with a null UniqueIdentification on either side never match. A
                        // drug without an identifier is therefore added as a new entry whenever
                        // the limit allows.
                        if (drug?.UniqueIdentification != null && dr?.UniqueIdentification != null)
                        {
                            //此药品已存在
                            if (drug?.UniqueIdentification == dr.UniqueIdentification)
                            {
                                if (dr.Number < DrugNumberSize)
                                {
                                    dr.Number++;
                                }
                                else
                                {
                                    Messenger.Default.Send<string>(string.Format("药品数量不能超过{0}!", DrugNumberSize), "ChooseDrugPrompt");
                                }

                                return;
                            }
                        }
                    }
                    SelectedDrugs.Add(tmpDrug);
                    this.DrugNumber += 1;
                }
                else
                {
                    Messenger.Default.Send<string>(string.Format("选择的药品不能超过{0}种！", DrugTypeNumberLimitSize), "ChooseDrugPrompt");
                }
            }
        }


       
        /// <summary>
        /// Removes the first SelectedDrugs entry with the same UniqueIdentification, sets its
        /// Number to 0 and lowers DrugNumber. It also clears IsSelected on matching FoundDrugs
        /// items and on the passed item.
        /// </summary>
        private void OnUnSelectDrug(CommonDrugItem drug)
        {
            if (SelectedDrugs != null && drug!=null)
            {
                lock (SyncRoot)
                {
                    foreach (CommonDrugItem dr in SelectedDrugs)
                    {
                        if (drug?.UniqueIdentification != null && dr?.UniqueIdentification != null)
                        {
                            if (drug?.UniqueIdentification == dr.UniqueIdentification)
                            {
                                DrugNumber -= 1;
                                dr.Number = 0;
                                // The break right after this Remove stops the foreach, so
                                // enumeration is not resumed on the changed collection.
                                SelectedDrugs.Remove(dr);
                                foreach (CommonDrugItem des in foundDrugs)
                                {
                                    if (drug?.UniqueIdentification == des?.UniqueIdentification)
                                    {
                                        des.IsSelected = false;
                                    }
                                }
                                drug.IsSelected = false;
                                break;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Raises Number by one directly on the bound item. At 999 it leaves the value unchanged
        /// and shows the limit prompt.
        /// </summary>
        private void OnDrugAdd(CommonDrugItem drug)
        {
            if (drug != null)
            {
                if (drug.Number < DrugNumberSize)
                {
                    drug.Number++;
                }
                else
                {
                    Messenger.Default.Send<string>(string.Format("药品数量不能超过{0}!", DrugNumberSize), "ChooseDrugPrompt");
                }
            }
        }

        /// <summary>
        /// Number never goes below 1: at 1 the minus command removes the selection entirely. For
        /// example, 3 becomes 2, then 1, then the drug is removed.
        /// </summary>
        private void OnDrugMinus(CommonDrugItem drug)
        {
            if (drug != null)
            {
                if (drug.Number > 1)
                {
                    drug.Number--;
                }
                else
                {
                    OnUnSelectDrug(drug);
                }
            }
        }

        /// <summary>
        /// Empties the selection, unmarks every found item, notifies listeners through
        /// ChooseDrugVM_ClearDrug with a null payload, and resets DrugNumber. The FoundDrugs
        /// results themselves stay.
        /// </summary>
        private void ClearDrug()
        {
            if (SelectedDrugs != null)
            {
                SelectedDrugs.Clear();
                foreach (CommonDrugItem item in FoundDrugs)
                {
                    if (item != null)
                    {
                        item.IsSelected = false; 
                    }
                }

                Messenger.Default.Send<string>(null, "ChooseDrugVM_ClearDrug");
              
                this.DrugNumber = 0;
            }
        }

        /// <summary>
        /// 清空搜索条件
        /// </summary>
        private void ClearSearchInfo()
        {
            // The constructor defaults to the third prefix, but this resets the choice to the
            // first one, or to -1 when there are no prefixes.
            this.ApprovalNumber = "";
            if (FoundDrugs != null)
            {
                FoundDrugs.Clear();
            }

            if (ApprovalNumberTypes.Count > 0)
            {
                ANTypeSelectedIndex = 0;
            }
            else
            {
                ANTypeSelectedIndex = -1;
            }

        }

        /// <summary>
        /// Maps each selection to a PcDrug with its Number as Count and its batch number, then
        /// sends the list under the SelectedDrugSubmit token. The selection is not cleared here;
        /// item.Drug holds the DrugInfo that SearchDrug stored when the item was built.
        /// </summary>
        private void OnSubmit()
        {
            if (SelectedDrugs != null && SelectedDrugs.Count > 0)
            {
                SelectedDrugDmn.Instance.DrugType = StoreInfoDmn.Instance.DrugSalesType;
                List<PcDrug> drugs = new List<PcDrug>();
                foreach (CommonDrugItem item in SelectedDrugs)
                {
                    PcDrug pcdrug = new PcDrug();
                    DrugInfo drugInfo = item.Drug as DrugInfo;
                    pcdrug.Count = item.Number;
                    // The sell id follows the same rules SearchDrug uses for the chain. It is the
                    // chain sell id for ChengDu insurance, for common drugs outside GuiZhou, and
                    // when DrugSalesType is 0, and the store sell id in every other case.
                    if (ConsultBusinessDmn.Instance.IsChengDuInsuranceBusiness)
                    {
                        pcdrug.OnSellId = drugInfo.chainSellId;
                    }
                    else if (StoreInfoDmn.Instance.IsUseCommonDrugs && !ConsultBusinessDmn.Instance.IsGuiZhouInsuranceBusiness)
                    {
                        pcdrug.OnSellId = drugInfo.chainSellId;
                    }
                    else
                    {
                        if (StoreInfoDmn.Instance.DrugSalesType == 0)
                        {
                            pcdrug.OnSellId = drugInfo.chainSellId;
                        }
                        else
                        {
                            pcdrug.OnSellId = drugInfo.storeSellId;
                        }
                    }

                    pcdrug.BatchNumbe = item.ProductionBatchNumber;
                    drugs.Add(pcdrug);
                }

                Messenger.Default.Send<List<PcDrug>>(drugs, "SelectedDrugSubmit");
            }
            else
            {
                Messenger.Default.Send<string>("请先选择药品再提交！", "ChooseDrugPrompt");
            }


        }


        /// <summary>
        /// Closing clears only the search state and keeps the selected drugs. ClearResource clears
        /// both.
        /// </summary>
        private void OnClose()
        {
            ClearSearchInfo();
        }

        private void ClearResource()
        {
            ClearSearchInfo();
            ClearDrug();
        }

        /// <summary>
        /// 通过批准文号搜索药品
        /// </summary>
        /// <param name="type"></param>
        /// <param name="storeId"></param>
        /// <param name="chainId"></param>
        /// <param name="apprNumber"></param>
        /// <param name="target">目标值，贵州医保业务时为 1</param>
        /// <param name="commonDrugItems"></param>
        /// <returns></returns>
        private string SearchDrug(int type, long storeId, long chainId, string apprNumber, int target, ref List<CommonDrugItem> commonDrugItems)
        {
            // Returns the service's ret code, or "-2" when the response is null and "-1" when
            // anything throws. Found drugs are appended to commonDrugItems, which is created first
            // if it is null.
            try
            {
                ITradeInterface tradeInterface =
                    LORVETRO.APP.IocFactory.TradeIocFactory.GetTradeServiceInstance(false) as ITradeInterface;
                SearchSaleDrugByApprNumberReq rq = new SearchSaleDrugByApprNumberReq();
                // ChengDu insurance searches the virtual medical insurance chain with type 0 and
                // target 0. GuiZhou insurance uses the given type, store and chain with target 1.
                if (ConsultBusinessDmn.Instance.IsChengDuInsuranceBusiness)
                {
                    rq.type = 0;
                    rq.storeId = storeId;
                    rq.chainId = StoreInfoDmn.Instance.virtualMedicalInsuranceChainId;
                    rq.target = 0;
                }
                else
                {
                    if (ConsultBusinessDmn.Instance.IsGuiZhouInsuranceBusiness)
                    {
                        rq.type = type;
                        rq.storeId = storeId;
                        rq.chainId = chainId;
                        rq.target = 1;
                    }
                    else
                    {
                        rq.target = 0;
                        // With common drugs the virtual chain is searched with type 0, and storeId
                        // is left at its default. Otherwise the given type, store and chain are
                        // used.
                        if (StoreInfoDmn.Instance.IsUseCommonDrugs)
                        {
                            rq.type = 0;
                            rq.chainId = StoreInfoDmn.Instance.VirtChainId;
                        }
                        else
                        {
                            rq.type = type;
                            rq.storeId = storeId;
                            rq.chainId = chainId;
                        }
                    }
                }

                // The chosen chain id goes to the shared SelectedDrugDmn before the service call,
                // so it is set even when the call fails.
                SelectedDrugDmn.Instance.ChainId = rq.chainId;
                rq.apprNumber = apprNumber;
                SearchSaleDrugByApprNumberRsp rsp = new SearchSaleDrugByApprNumberRsp();
                // rsp is passed by ref, so the call can replace it; the null check below covers
                // that case.
                tradeInterface.ExcTrade("DrugSelectionService", "searchSaleDrugByApprNumber", rq, ref rsp);
                if (rsp != null)
                {
                    if (rsp.result != null)
                    {
                        if (commonDrugItems == null)
                        {
                            commonDrugItems = new List<CommonDrugItem>();
                        }

                        foreach (DrugInfo drugInfoItem in rsp.result)
                        {
                            CommonDrugItem item = new CommonDrugItem();
                            // The three values are joined without a separator. For example, id 12,
                            // chainSellId 3 and storeSellId 45 give "12345".
                            item.UniqueIdentification = string.Format("{0}{1}{2}", drugInfoItem.id, drugInfoItem.chainSellId,
                                drugInfoItem.storeSellId);
                            item.CompanyName = drugInfoItem.companyName;
                            // Both names give "common(show)", and one name alone is used as is.
                            // With neither, DrugName is left unset.
                            if (!string.IsNullOrEmpty(drugInfoItem.commonName) &&
                                !string.IsNullOrEmpty(drugInfoItem.showName))
                            {
                                item.DrugName = string.Format("{0}({1})", drugInfoItem.commonName, drugInfoItem.showName);
                            }
                            else if (!string.IsNullOrEmpty(drugInfoItem.commonName))
                            {
                                item.DrugName = drugInfoItem.commonName;
                            }
                            else if (!string.IsNullOrEmpty(drugInfoItem.showName))
                            {
                                item.DrugName = drugInfoItem.showName;
                            }

                            item.Specification = drugInfoItem.spec;
                            item.ApprNumber = drugInfoItem.apprNumber;
                            item.Drug = drugInfoItem;
                            commonDrugItems.Add(item);
                        }
                    }

                    // ret is returned even when result is null. A success code with no result then
                    // leaves the list empty and leads to the not-found prompt.
                    return rsp.ret;
                }
                else
                {
                    Messenger.Default.Send<string>("获取药品失败！", "ChooseDrugPrompt");
                    SyreTia.Log.PelveNo.Instance.WriteLog("DrugSelectionService searchSaleDrugByApprNumber  获取药品列表失败rsp == null");
                    return "-2";
                }
            }
            catch (Exception ex)
            {
                Messenger.Default.Send<string>("获取药品失败！", "ChooseDrugPrompt");
                SyreTia.Log.PelveNo.Instance.WriteLog("获取药品失败", ex);
                return "-1";
            }
        }
    }
}
