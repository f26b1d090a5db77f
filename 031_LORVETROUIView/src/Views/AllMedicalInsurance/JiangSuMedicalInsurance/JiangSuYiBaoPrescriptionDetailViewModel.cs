/*
 * View model for a JiangSu medical-insurance prescription. On refresh it fetches the prescription
 * detail and its drug list from YiBaoService, using TaskId as the prescription ID, and exposes
 * them through the bindable presData and drugs. The two fetches are independent; each failure is
 * logged and reported by sending a text with the "ShowErrorPrompt" token on the default messenger.
 */
using SyreTia.Log;
using LORVETRO.Trade.Interface;
using LORVETRO.Trade.YiBaoService.Entries;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;

namespace LORVETRO.UI.View.Views.AllMedicalInsurance.JiangSuMedicalInsurance
{
    public class JiangSuYiBaoPrescriptionDetailViewModel : ViewModelBase
    {
        /// <summary>
        /// Must be set before a refresh, because it is sent as presId in both requests.
        /// </summary>
        public long TaskId { get; set; }
        private YibaoPresDetailData _presData;
        public YibaoPresDetailData presData
        {
            get { return _presData; }
            set
            {
                _presData = value;
                RaisePropertyChanged(() => presData);
            }
        }

        public ObservableCollection<YibaoPresDrug> _drugs;
        public ObservableCollection<YibaoPresDrug> drugs
        {
            get { return _drugs; }
            set
            {
                _drugs = value;
                RaisePropertyChanged(() => drugs);
            }
        }


        public RelayCommand LoadCommand { get; set; }
        public RelayCommand UnloadCommand { get; set; }
        public RelayCommand RefreshCommand { get; set; }

        public JiangSuYiBaoPrescriptionDetailViewModel()
        {
            // Load and unload are bound to methods with empty bodies, so RefreshCommand is the
            // only command that fetches.
            LoadCommand = new RelayCommand(() => OnLoad());
            UnloadCommand = new RelayCommand(() => OnUnload());
            RefreshCommand = new RelayCommand(() => OnRefresh());
        }

        public void OnLoad()
        {

        }

        public void OnUnload()
        {

        }

        void OnRefresh()
        {
            GetPrescriptionAndDrugs();
        }

        /// <summary>
        /// The drug request runs even when the detail request failed. One refresh can therefore
        /// send two error prompts, or keep the older presData while drugs is replaced.
        /// </summary>
        public void GetPrescriptionAndDrugs()
        {
            //获取处方人 处方药品列表
            if (!GetPrescriptionDetail())
            {
                Messenger.Default.Send<string>("获取处方详情失败", "ShowErrorPrompt");
            }
            if (!GetPrescriptionDrugs())
            {
                Messenger.Default.Send<string>("获取处方药品失败", "ShowErrorPrompt");
            }
        }

        /// <summary>
        /// 获取医保处方详情
        /// </summary>
        /// <returns>成功返回true,失败返回false</returns>
        public bool GetPrescriptionDetail()
        {
            try
            {
                //构建获取处方详情请求
                GetYibaoPresDetailParam req = new GetYibaoPresDetailParam();
                req.presId = TaskId;
                ITradeInterface itrade = LORVETRO.APP.IocFactory.TradeIocFactory.GetTradeServiceInstance(false) as ITradeInterface;
                //服务接口返回的结果
                Result<YibaoPresDetailData> rsp = new Result<YibaoPresDetailData>();
                // Success is judged from rsp alone: it must be non-null, have resultCode 0 and
                // carry a result; tradeResult plays no part.
                var tradeResult = itrade.ExcTrade("YiBaoService", "getYibaoPresDetail", req, ref rsp);
                if (rsp == null)
                {
                    PelveNo.Instance.WriteLog("获取医保处方详情失败,rsp == null");
                    return false;
                }
                if (rsp.resultCode != 0)
                {
                    PelveNo.Instance.WriteLog(string.Format("获取医保处方详情失败,resultCode={0},msg={1}", rsp.resultCode, rsp.msg));
                    return false;
                }
                if (rsp.result == null)
                {
                    PelveNo.Instance.WriteLog("获取医保处方详情失败,rsp.result == null");
                    return false;
                }
                //判断接口返回的错误信息是否不为空
                if (!string.IsNullOrEmpty(rsp.result.errorResult))
                {
                    // A malformed errorResult is only logged. yibaoError is then not set here, and
                    // the method still stores presData and returns true.
                    try
                    {
                        //如果错误信息不为空,将获取处方详情返回的错误信息字符串转为医保错误对象YibaoErrorResult
                        rsp.result.yibaoError =
                            JsonConvert.DeserializeObject<YibaoErrorResult>(rsp.result.errorResult);
                    }
                    catch (Exception exp)
                    {
                        PelveNo.Instance.WriteLog("获取医保处方列表数据，转换医保错误对象时异常：", exp);
                    }
                }
                //将接口返回的处方详情保存到presData
                presData = rsp.result;
                return true;
            }
            catch (Exception excp)
            {
                PelveNo.Instance.WriteLog("获取医保处方详情失败", excp);
            }
            return false;
        }

        /// <summary>
        /// 获取医保处方药品
        /// </summary>
        public bool GetPrescriptionDrugs()
        {
            // Uses the same checks as GetPrescriptionDetail: null response, nonzero resultCode
            // (code and msg logged) and null result each return false, and so does any exception.
            try
            {
                GetYibaoPresDrugsParam req = new GetYibaoPresDrugsParam();
                req.presId = TaskId;
                ITradeInterface itrade = LORVETRO.APP.IocFactory.TradeIocFactory.GetTradeServiceInstance(false) as ITradeInterface;
                Result<List<YibaoPresDrug>> rsp = new Result<List<YibaoPresDrug>>();
                var tradeResult = itrade.ExcTrade("YiBaoService", "getYibaoPresDrugs", req, ref rsp);
                if (rsp == null)
                {
                    PelveNo.Instance.WriteLog("获取医保处方药品失败,rsp == null");
                    return false;
                }
                if (rsp.resultCode != 0)
                {
                    PelveNo.Instance.WriteLog(string.Format("获取医保处方药品失败,resultCode={0},msg={1}", rsp.resultCode, rsp.msg));
                    return false;
                }
                if (rsp.result == null)
                {
                    PelveNo.Instance.WriteLog("获取医保处方药品失败,rsp.result == null");
                    return false;
                }

                // An empty list still counts as success and yields an empty collection. The
                // collection is replaced as a whole through the setter, which raises
                // PropertyChanged for drugs.
                drugs = new ObservableCollection<YibaoPresDrug>(rsp.result);
                return true;
            }
            catch (Exception excp)
            {
                PelveNo.Instance.WriteLog("获取医保处方药品失败", excp);
            }
            return false;
        }
    }
}
