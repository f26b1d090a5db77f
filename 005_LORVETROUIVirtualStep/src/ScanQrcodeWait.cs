/*
 * Shows a 200x200 QR code in a wait window, turns the scanned JSON into quick-prescription data,
 * copies it into shared singleton domains and then routes the flow. When the flow resource
 * IsNeedYiBaoDoctor is "1", InitResource first asks the remote service whether insurance doctors
 * are online, and if none are it shows a prompt and requests going home without showing the
 * window. A valid callback is routed by its fields. A virtual callback goes to the 自动视频 branch, or
 * back with a prompt. Insurance types 1 and 3 jump to 选择医生. Any other callback calls
 * getDoctorAndPharmList, fills the doctor singletons and advances. Most validation or service
 * failures show a prompt and request going home.
 */
using SyreTia.DataDefine.Entity.Diagnosis;
using SyreTia.DataDefine.Entity.Drug;
using SyreTia.Log;
using SyreTia.Utility;
using DradaRio;
using DradaRio.Business;
using DradaRio.Doctor;
using DradaRio.Prescription;
using DradaRio.Service;
using DradaRio.Store;
using DradaRio.User;
using LORVETRO.Trade.APPMWebService.Entries.RequestEntry;
using LORVETRO.Trade.APPMWebService.Entries.ResponseEntry;
using LORVETRO.Trade.Interface;
using LORVETRO.UI.StepNode;
using LORVETRO.UI.View.Mode;
using LORVETRO.UI.View.Views.Home;
using LORVETRO.UI.View.Views.Common.Prompt;
using LORVETRO.UI.View.Views.Home.Control;
using LORVETRO.Trade.ReciveSerImp;
using GalaSoft.MvvmLight.Messaging;
using System;
using System.Collections.Generic;
using System.Windows;
using LORVETRO.APP.IocFactory;
using QrCodeControl = LORVETRO.UI.View.Views.Home.Control.QrCodeControl;
namespace LORVETRO.UI.VirtualStep
{
    /// <summary>
    /// Flow step node. InitResource builds the window, TimeNotifyEvent drives its countdown, and
    /// the scan callback decides which step comes next.
    /// </summary>
    public class ScanQrcodeWait : StepNodeBase
    {
        #region variable
        /// <summary>
        /// 等侍窗口
        /// </summary>
        private PhoneRegistrationWaitWindow waitWindow;
        /// <summary>
        /// 扫码控件
        /// </summary>
        private QrCodeControl qrCodeControl;

        #endregion

        #region 流程中决定分支流程的固定流程配置参数
        /// <summary>
        /// 是否需要到易保校验医生，0表示不需要，1表示需要
        /// </summary>
        public bool IsNeedYiBaoDoctor
        {
            get
            {
                object needYiBaoDoctor = GetFlowResource("IsNeedYiBaoDoctor");
                // Only the exact string "1" counts as true, so a missing resource (null), "0" or
                // "true" all give false.
                return needYiBaoDoctor?.ToString() == "1";
            }
        }
        /// <summary>
        /// 自动视频
        /// </summary>
        public bool IsAutoVideo()
        {
            // Reads the current business key on each call, so the answer reflects the singleton's
            // state at the moment the scan arrives, not when the step started.
            return (int) ConsultBusinessDmn.Instance.BusinessKey== (int) BusinessKey.自动视频;
        }

        /// <summary>
        /// 扫码对接节点类型，汇<C4><F9>业务按原逻辑注册返回
        /// </summary>
        public int QrcodeDataType
        {
            get
            {
                // Default type used when the flow resource is absent or cannot be read as an int.
                int dataType = (int)QrcodeDataTypeEnum.方迪快速处方注册回调;
                try
                {
                    object isAutoVideo = GetFlowResource("QrcodeDataType");
                    if (isAutoVideo != null)
                    {
                        // Unboxing needs a boxed int. A stored long or string throws
                        // InvalidCastException, the empty catch swallows it, and the default is
                        // kept.
                        dataType = (int)isAutoVideo;
                    }
                }
                catch (Exception)
                {
                }
                return dataType;
            }
        }
        #endregion

        #region 虚拟节点实现

        public override void InitResource()
        {
            base.InitResource();
            // IsHaveYiBaoDoctorOnLine has already shown a prompt and requested going home whenever
            // it returns false, so this just stops before any window is built.
            if (IsNeedYiBaoDoctor)
            {
                if (!IsHaveYiBaoDoctorOnLine())
                {
                    //无在线生保医生，切换流程到普通业务
                    return;
                }
            }

            // The control is reused if it already exists, but its size, key, callback and
            // visibility are set again on every entry.
            if (qrCodeControl == null)
            {
                qrCodeControl = new QrCodeControl();
            }
            qrCodeControl.Width = 200;
            qrCodeControl.Height = 200;
            qrCodeControl.Key = DradaRio.QrcodeKey.QuickPrescription;
            qrCodeControl.ScanQrcodeCallBack += this.realNameQrcode_ScanQrcodeCallBack;
            qrCodeControl.IsShow = true;

            // A wait window still loaded from an earlier entry is closed before a new one takes
            // its place.
            if (waitWindow != null && waitWindow.IsLoaded)
            {
                waitWindow.Close();
            }
            waitWindow = new PhoneRegistrationWaitWindow();
            waitWindow.qrcodeArea.Content = qrCodeControl;
            // The cancel button of the wait window routes the flow home.
            waitWindow.CancleBtnClickCallBack += () => this.OnGoHomeRequest();
            waitWindow.Show();
        }
        /// <summary>
        /// 结束后<CEBB><F6>引用
        /// </summary>
        public override void ClearResource()
        {
            // Closes the window, hides the control and drops the reference, so the next
            // InitResource creates a new control.
            waitWindow?.Close();
            if (qrCodeControl != null)
            {
                qrCodeControl.IsShow = false;
            }
            qrCodeControl = null;
       
            // Also closes the shared HttpWebRevImp connection.
            HttpWebRevImp.Instance.Close();
        }
        /// <summary>
        /// 计时响应调<D3C3><F7>法
        /// </summary>
        /// <param name="iTime">时间递增基数，初始值为0</param>
        public override void TimeNotifyEvent(int iTime)
        {
            // The countdown is only drawn while the wait window is the active window. Ticks
            // arriving while another window has focus are not shown. For example, iTime 5 is shown
            // as "5".
            if (waitWindow != null && waitWindow.IsActive)
            {
                waitWindow.ShowCountDown(iTime.ToString());
            }
        }
        #endregion

        private void realNameQrcode_ScanQrcodeCallBack(object sender, RoutedEventArgs e)
        {
            try
            {
                // The cast throws if the routed args are of another type. The catch below logs it
                // and the step stays waiting.
                var args = (ScanQrcodeCallBackRoutedEventArgs)e;
                var data = GetWechatCallBackData(args);
                OnWechatAppletPushData(data, args);
            }
            catch (Exception ex)
            {
                PelveNo.Instance.WriteLog("LORVETRO.UI.View.Views.QuickPrescriptionHomeControl  ScanQrcodeCallBack", ex);
            }
        }

        /// <summary>
        /// 调用接口，医生信息录入    快速处方二维码数据回调
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        private void OnWechatAppletPushData(WeChatCallBackData<QuickPrescriptionData<PcDrug>> data, ScanQrcodeCallBackRoutedEventArgs args)
        {
            //填充微信端传过来的数据domain
            PelveNo.Instance.WriteLog("OnWechatAppletPushData 进入", PelveNoTypeEnum.Info);

            // data is null when parsing failed, which makes quickPrescriptionData null as well.
            // IsDataRight handles both cases.
            var quickPrescriptionData = data?.data;
            // IsDataRight prompts and goes home itself, except on a type mismatch, where it only
            // logs, so this step keeps waiting for another scan.
            if (!IsDataRight(data, quickPrescriptionData))
            {
                PelveNo.Instance.WriteLog("OnWechatAppletPushData IsDataRight 校验未通过", PelveNoTypeEnum.Info);
                return;
            }

            // Shared singletons must be filled before branching, because the branch reads
            // mInsuranceType back from QuickPrescriptionBusinessDmn and the next steps read the
            // stored ids.
            PrepareBusinessData(data, quickPrescriptionData);


            //自动视频，跳过获取医生
            if (data.isVirtual == 1)
            {
                // For a virtual callback the branch depends on the current business key. 自动视频
                // skips to the step labelled 自动视频. Any other key shows a "not open" prompt and
                // goes back.
                if (IsAutoVideo())
                {
                    ConditionNextSkip = "自动视频";
                    OnNextRequest();
                }
                else
                {
                    PromptWindow4.Instance.SetPromptText("暂未开通此类业务。", false);
                    OnBackRequest();
                }
                return;
            }


            // mInsuranceType was stored by PrepareBusinessData. Types 1 and 3 both set the 选择医生
            // label and advance without calling getDoctorAndPharmList.
            if (QuickPrescriptionBusinessDmn.Instance.WechatCallBackData.mInsuranceType == 1)//医保   快速下单 直接跳出
            {
                PelveNo.Instance.WriteLog("OnWechatAppletPushData mInsuranceType == 1", PelveNoTypeEnum.Info);

                ConditionNextSkip = "选择医生";
                OnNextRequest();
                return;
            }
            else if (QuickPrescriptionBusinessDmn.Instance.WechatCallBackData.mInsuranceType == 3)//医保 直接打处方不调接口获取
            {
                PelveNo.Instance.WriteLog("OnWechatAppletPushData mInsuranceType == 3", PelveNoTypeEnum.Info);

                ConditionNextSkip = "选择医生";
                OnNextRequest();
                return;
            }
            else//普通快捷下单.
            {
                // The same raw JSON is parsed a second time with QuickPrescriptionDrug items,
                // because the doctor-list request is typed on that item class.
                var quickPrescriptionDrugDatas = JsonDeal.JsonToObject<WeChatCallBackData<QuickPrescriptionData<QuickPrescriptionDrug>>>(args?.data?.rawData);
                OnOrdinaryQuickPrescription(quickPrescriptionDrugDatas, data);
            }
        }

        /// <summary>
        /// 快速处方  业务分支 
        /// </summary>
        /// <param name="data"></param>
        private void OnOrdinaryQuickPrescription(WeChatCallBackData<QuickPrescriptionData<QuickPrescriptionDrug>> data,
           WeChatCallBackData<QuickPrescriptionData<PcDrug>> oldData)
        {
            PelveNo.Instance.WriteLog("OnOrdinaryQuickPrescription 快速处方 普通业务", PelveNoTypeEnum.Info);

            GetDoctorAndPharmListData<QuickPrescriptionDrug> doctorAndPharmListData = null;
            string error = null;
            // result is the service's resultCode, or -1 or -2 from CallGetDoctorAndPharmList. A
            // failed call with no message still gets the generic prompt text from the next line.
            int result = GetDoctorAndPharmListData(data, out doctorAndPharmListData, ref error);
            error = string.IsNullOrEmpty(error) ? "获取医生失败！" : error;
            if (result != 0 || doctorAndPharmListData == null)
            {
                //失败 错误信息弹出后 流程切换到回HomeWindow
                this.ShowPromptAndGoHome(error);
                return;
            }

            // baseDoctors is only replaced when the response has entries. An empty or missing list
            // keeps the previous value.
            if (doctorAndPharmListData?.baseDoctors?.Count > 0)
            {
                DoctorDmn.Instance.baseDoctors = doctorAndPharmListData.baseDoctors;
            }
            DoctorDmn.Instance.dpmtIds = doctorAndPharmListData.dpmtIds;
            DoctorDmn.Instance.iscover = doctorAndPharmListData.isCover;
            // Becomes null when doctorList is null or empty. Every entry shares the same dpmtIds
            // list instance.
            DoctorDmn.Instance.doctors = DoctorStatusesToDoctorDatas(doctorAndPharmListData.doctorList, DoctorDmn.Instance.dpmtIds);
            // isUseDpmtId is kept only when the response has dpmtIds. Otherwise it is reset to
            // null.
            ConsultBusinessDmn.Instance.isUseDpmtId = doctorAndPharmListData.dpmtIds == null ? null : doctorAndPharmListData.isUseDpmtId;
            ConsultBusinessDmn.Instance.dpmtBusiType = doctorAndPharmListData.dpmtBusiType;
            ConsultBusinessDmn.Instance.subBusiType = doctorAndPharmListData.consultType;

            // Without a presType from the callback, a consult type of 智能审方 sets PresType to 1. Any
            // other combination leaves PresType as it was.
            if (string.IsNullOrEmpty(data.presType) && doctorAndPharmListData.consultType == (int)ConsultTypeEnum.智能审方)
            {
                PrescriptionData.Instance.PresType = 1;
            }

            PrescriptionData.Instance.DrugType = doctorAndPharmListData.drugType;


            //存储医生信息
            DoctorInfo mDoctorInfo = GetDoctorByDoctorstatus(doctorAndPharmListData.doctorList);
            SetFlowResource("DoctorInfo", mDoctorInfo);

            //把问诊的病历图片交给流程
            if (UserInfoDmn.Instance.caseInfo != null && UserInfoDmn.Instance.caseInfo.casePic != null)
            {
                // Case pictures are passed on only when a case with pictures exists.
                SetFlowResource("casePics", UserInfoDmn.Instance.caseInfo?.casePic);
            }

            //清空跳选择医生考点标识
            ConditionNextSkip = null;
            // ConditionNextSkip was cleared just above, so this advances to the default next step
            // rather than to a label left over from an earlier branch.
            OnNextRequest();
        }

        private WeChatCallBackData<QuickPrescriptionData<PcDrug>> GetWechatCallBackData(
            ScanQrcodeCallBackRoutedEventArgs args)
        {
            try
            {
                WeChatCallBackData<QuickPrescriptionData<PcDrug>> data = null;
                // Null or empty raw data gives null without parsing. A parse exception is logged
                // and also gives null.
                if (!string.IsNullOrEmpty(args?.data?.rawData))
                {
                    data =
                        JsonDeal.JsonToObject<WeChatCallBackData<QuickPrescriptionData<PcDrug>>>(args?.data?.rawData);
                }

                return data;
            }
            catch (Exception ex)
            {
                PelveNo.Instance.WriteLog("LORVETRO.UI.View.Views.QuickPrescriptionHomeControl  GetWechatCallBackData", ex);
            }

            return null;
        }

        /// <summary>
        /// Checks run in order: missing data, type, code, then payload. Each failure except a type
        /// mismatch prompts and goes home.
        /// </summary>
        bool IsDataRight(WeChatCallBackData<QuickPrescriptionData<PcDrug>> data,
            QuickPrescriptionData<PcDrug> quickPrescriptionData)
        {
            if (data == null)
            {
                ShowPromptAndGoHome("获取微信用户信息失败！");
                return false;
            }

            // A type mismatch only logs and returns false. No prompt is shown, so a callback meant
            // for another node leaves this window waiting.
            if (data.type != this.QrcodeDataType)
            {
                PelveNo.Instance.WriteLog(
                    "LORVETRO.UI.View.Views.QuickPrescriptionHomeControl  ScanQrcodeCallBack data.type=" + data?.type);
                return false;
            }

            if (data.code != 0)
            {
                ShowPromptAndGoHome("获取微信用户信息失败！");
                return false;
            }

            if (data.data == null)
            {
                ShowPromptAndGoHome("获取患者信息失败！");
                return false;
            }

            if (quickPrescriptionData == null)
            {
                ShowPromptAndGoHome("获取患者信息失败！");
                return false;
            }

            return true;
        }

        void PrepareBusinessData(WeChatCallBackData<QuickPrescriptionData<PcDrug>> data,
            QuickPrescriptionData<PcDrug> quickPrescriptionData)
        {
            long result = 0;
            // Each id is stored only if it parses. Null or unparsable text keeps the previous
            // singleton value, so storeId "12a" leaves StoreId unchanged.
            if (long.TryParse(data?.storeId, out result))
            {
                SelectedDrugDmn.Instance.StoreId = result;
            }

            long chainId = 0;
            if (long.TryParse(data?.chainId, out chainId))
            {
                SelectedDrugDmn.Instance.ChainId = chainId;
            }

            int drugType = 0;
            if (int.TryParse(data?.saleFlag, out drugType))
            {
                SelectedDrugDmn.Instance.DrugType = drugType;
            }

            // data is known to be non-null here because IsDataRight passed.
            ConsultBusinessDmn.Instance.isPersonalHealthCare = data.isPersonalHealthCare;

            StoreInfoDmn.Instance.RegionId = data.region;

            DoctorDmn.Instance.CopyFromWechatData<QuickPrescriptionData<PcDrug>>(data);
            QuickPrescriptionBusinessDmn.Instance.WechatCallBackData = data;
            ConsultBusinessDmn.Instance.mInsuranceType = data.mInsuranceType;
            ConsultBusinessDmn.Instance.wxToDoctorWorkstationJson = data.wxToDoctorWorkstationJson;
            QrCodeDmn.Instance.ParseScanQrcodeData<WeChatCallBackData<QuickPrescriptionData<PcDrug>>, QuickPrescriptionData<PcDrug>, PcDrug>(data, data.data);


            //微信回调中含dpmtId代表 需要有默认医生  须在QrCodeDmn.Instance.ParseScanQrcodeData(data, data.data);之后
            // 把微信回调中 的DptmId 补充到 Doctor.instance 中
            if (data.selectDpmtIds != null && data.selectDpmtIds.Count > 0)
            {
                DoctorDmn.Instance.dpmtIds = data.selectDpmtIds;
            }
        }

        /// <summary>
        /// Joins the accounts with '|' and removes the trailing separator. Accounts a and b give
        /// "a|b". A null or empty list gives an empty account string.
        /// </summary>
        DoctorInfo GetDoctorByDoctorstatus(List<DoctorStatus> doctorStatuses)
        {
            System.Text.StringBuilder account = new System.Text.StringBuilder();
            if (doctorStatuses != null && doctorStatuses.Count != 0)
            {
                foreach (DoctorStatus ds in doctorStatuses)
                {
                    account.Append(ds.account);
                    account.Append("|");
                }
                account.Remove(account.Length - 1, 1);
            }
            return new DoctorInfo() { account = account.ToString() };
        }

        List<SyreTia.DataDefine.Entity.DoctorData> DoctorStatusesToDoctorDatas(List<DoctorStatus> statuses,
            List<long> dpmtIds)
        {
            // Returns null, not an empty list, when there are no statuses.
            if (statuses == null || statuses.Count == 0)
            {
                return null;
            }

            return statuses.ConvertAll((DoctorStatus info) =>
            {
                var retItem = new SyreTia.DataDefine.Entity.DoctorData
                {
                    account = info.account,
                    dpmtIdList = dpmtIds
                };
                return retItem;
            });
        }

        /// <summary>
        /// 获取医生列表和药店信息接口
        /// </summary>
        /// <param name="data"></param>
        /// <param name="doctorAndPharmListData"></param>
        /// <param name="error"></param>
        /// <returns></returns>
        int GetDoctorAndPharmListData(WeChatCallBackData<QuickPrescriptionData<QuickPrescriptionDrug>> data,
            out GetDoctorAndPharmListData<QuickPrescriptionDrug> doctorAndPharmListData, ref string error)
        {
            var req = new GetDoctorAndPharmListParam<QuickPrescriptionDrug, WxDiagData>();
            req.dpmtIds = data.selectDpmtIds;
            req.storeId = data.storeId;
            req.chainId = data.chainId;
            req.region = data.region;
            req.data = new GetDoctorAndPharmListParamData<QuickPrescriptionDrug, WxDiagData>();
            req.data.drugList = data.data?.drugList;
            req.data.wxDiags = data.data?.wxDiags;
            // Only the exact string "1" sets sendPHC. Any other value leaves it at its default.
            if (data.isPersonalHealthCare == "1")
            {
                req.sendPHC = true;
            }
            // ybHospitalId comes from the consult singleton, not from the callback.
            req.ybHospitalId = ConsultBusinessDmn.Instance.ybHospitalId;
            // The out parameter must be assigned before it can be passed on by ref.
            doctorAndPharmListData = null;
            return CallGetDoctorAndPharmList(req, ref doctorAndPharmListData, ref error);
        }

        public int CallGetDoctorAndPharmList(
            GetDoctorAndPharmListParam<QuickPrescriptionDrug, SyreTia.DataDefine.Entity.Diagnosis.WxDiagData> req,
            ref GetDoctorAndPharmListData<QuickPrescriptionDrug> data, ref string error)
        {
            try
            {
                // Any exception, including one from the trade call, is logged and mapped to -1
                // with a fixed error text.
                ITradeInterface tradeInterface = TradeIocFactory.GetTradeServiceInstance(false) as
                    ITradeInterface;
                Result<GetDoctorAndPharmListData<QuickPrescriptionDrug>> rsp = new
                    Result<GetDoctorAndPharmListData<QuickPrescriptionDrug>>();
                int result = tradeInterface.ExcTrade<
                    GetDoctorAndPharmListParam<QuickPrescriptionDrug, SyreTia.DataDefine.Entity.Diagnosis.WxDiagData>,
                    Result<GetDoctorAndPharmListData<QuickPrescriptionDrug>>>("APPMWebService",
                    "getDoctorAndPharmList", req, ref rsp);
                // A nonzero transport result is returned as is without setting error, so the
                // caller falls back to its generic message.
                if (result != 0)
                {
                    PelveNo.Instance.WriteLog(string.Format("getDoctorAndPharmList code={0}", result), PelveNoTypeEnum.Info);
                    return result;
                }

                if (rsp == null)
                {
                    PelveNo.Instance.WriteLog(
                        string.Format("getDoctorAndPharmList code={0}, (rsp==null)={1}", result, rsp == null),
                        PelveNoTypeEnum.Info);
                    // -2 marks a successful call that produced no response object.
                    return -2;
                }

                // After a successful call the business resultCode is returned unchanged, along
                // with msg and result. The caller treats any nonzero code as failure.
                error = rsp.msg;
                data = rsp.result;
                return rsp.resultCode;
            }
            catch (Exception ex)
            {
                PelveNo.Instance.WriteLog("ScanQrcodeWait,获取医生失败", ex);
                error = "调用远程服务失败";
                return -1;
            }
        }

        private void ShowPromptAndGoHome(string promptStr)
        {
            try
            {
                // Shows the prompt and then requests going home. Exceptions from either call are
                // logged rather than thrown.
                PromptWindow2.Instance.SetPromptText(promptStr, true, "确定");
                this.OnGoHomeRequest();
            }
            catch (Exception ex)
            {
                PelveNo.Instance.WriteLog("QuickPrescriptionHomeControl,ShowGetDoctorPrompt", ex);
            }
        }

        /// <summary>
        /// 判断当前是否有在线医保医生
        /// </summary>
        /// <returns></returns>
        private bool IsHaveYiBaoDoctorOnLine()
        {
            List<DoctorStatus> doctors = null;
            try
            {
                // Asks for doctors of business key 医保 with argument 1. Success needs a zero return
                // and a non-empty list. Every other path, including exceptions, prompts and
                // requests going home before returning false.
                if (APPMWebService.Instance.GetInsuranceDoctors((int)BusinessKey.医保, 1, ref doctors) == 0)
                {
                    if (doctors != null && doctors.Count > 0)
                    {
                        return true;
                    }
                    else
                    {
                        ShowPromptAndGoHome("医生不在线！");
                    }
                }
                else
                {
                    ShowPromptAndGoHome("获取医生失败,请重试！");
                }
            }
            catch (System.Exception)
            {
                ShowPromptAndGoHome("获取医生失败,请重试！");
            }
            return false;
        }
    }
}
