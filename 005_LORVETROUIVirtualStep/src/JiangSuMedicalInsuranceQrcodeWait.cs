/*
 * Waits for a scan result pushed over a WebSocket connection while a countdown window is shown.
 * InitResource opens the connection and then the window, and TimeNotifyEvent feeds remaining
 * seconds into the window's data context. OnMessage moves each message onto the UI thread, parses
 * it and validates it with IsDataRight. It then stores the parsed data in QrCodeDmn, publishes the
 * converted drug list, puts doctor-request parameters and the lookup type into the flow and
 * advances. ClearResource closes the window and the connection when the step is left.
 */
using SyreTia.DataDefine.Entity.Drug;
using SyreTia.Log;
using SyreTia.Utility;
using DradaRio;
using DradaRio.Doctor;
using DradaRio.Prescription;
using DradaRio.Service;
using DradaRio.User;
using LORVETRO.Trade;
using LORVETRO.Trade.APPMWebService.Entries.RequestEntry;
using LORVETRO.Trade.ReciveSerImp;
using LORVETRO.UI.StepNode;
using LORVETRO.UI.View.Views.Common;
using LORVETRO.UI.View.Views.Home;
using LORVETRO.UI.View.Views.Common.Prompt;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Messaging;
using GalaSoft.MvvmLight.Threading;
using JalriNix;
using System;
using System.Collections.Generic;
using System.Text;
using System.Windows;
using System.Windows.Threading;
using WebSocketSharp;

namespace LORVETRO.UI.VirtualStep
{
    public class JiangSuMedicalInsuranceQrcodeWait : StepNodeBase
    {
        private DoctorInfo doctor;
        private Window window;
        private QrcodeWaitDataContext dataContext;
        public bool IsHaveMac
        {
            get
            {
                // Stays false when the flag is unset or not a bool; the value is passed to
                // ConnectWs.
                var ret = false;
                try
                {
                    var objIsHaveMac = GetFlowResource("IsHaveMac");
                    if (objIsHaveMac != null)
                        ret = (bool)objIsHaveMac;
                }
                catch (Exception)
                {
                }
                return ret;
            }
        }

        public bool IsWestern
        {
            get
            {
                var ret = false;
                try
                {
                    var objIsHaveMac = GetFlowResource("IsWestern");
                    if (objIsHaveMac != null)
                        ret = (bool)objIsHaveMac;
                }
                catch (Exception)
                {
                }
                return ret;
            }
        }
        /// <summary>
        /// 扫码返回的数据类型
        /// </summary>
        public int QrcodeDataType
        {
            get
            {
                // Stays -1 when unset. IsDataRight compares message types against this value, so
                // in that case only messages of type -1 are accepted.
                int ret = -1;
                try
                {
                    var objIsHaveMac = GetFlowResource("QrcodeDataType");
                    if (objIsHaveMac != null)
                        ret = (int)objIsHaveMac;
                }
                catch (Exception)
                {
                }
                return ret;
            }
        }

        public override void InitResource()
        {
            base.InitResource();
            Console.WriteLine("JiangSuMedicalInsuranceQrcodeWait init");

            // The connection opens before the window. Messages go to OnMessage, while connection
            // errors are only logged by OnError.
            HttpWebRevImp.Instance.ConnectWs(new EventHandler<MessageEventArgs>(this.OnMessage), new Action<string>(this.OnError), IsHaveMac);
            ShowWindow();

            doctor = null;
        }

        public override void ClearResource()
        {
            window?.Close();

            HttpWebRevImp.Instance.Close();
        }

        public override void TimeNotifyEvent(int iTime)
        {
            if (dataContext != null)
            {
                // dataContext is null until ShowWindow has run, so earlier ticks are dropped.
                dataContext.CountDown = iTime;
            }
        }

        #region 私有方法

        /// <summary>
        /// 弹出等待窗口
        /// </summary>
        private void ShowWindow()
        {
            // An earlier window is closed here only if it is still active; the reference is
            // replaced either way.
            if (window != null && window.IsActive)
            {
                window.Close();
                window = null;
            }
            // The callback given to the window sends the flow home whenever the window invokes it.
            window = new QrCodeWaitWindow(() =>
            {
                OnGoHomeRequest();
            });
            // Each window gets a fresh data context, so the countdown shows nothing until the next
            // tick.
            dataContext = new QrcodeWaitDataContext();
            window.DataContext = dataContext;
            window.Owner = Application.Current.MainWindow;
            window.Show();
        }

        private void OnMessage(object sender, MessageEventArgs args)
        {
            // The socket callback runs off the UI thread. Invoke runs the body synchronously on
            // the UI dispatcher, because it touches windows, Messenger subscribers and flow
            // navigation.
            DispatcherHelper.UIDispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
            {
                try
                {
                    // The payload is decoded as UTF-8 and logged before parsing, so payloads that
                    // fail to parse still reach the log.
                    var rawText = System.Text.Encoding.UTF8.GetString(args.RawData);
                    PelveNo.Instance.WriteLog("QrcodeWait.cs, 回调信息:" + rawText);
                    var data = JsonDeal.JsonToObject<WeChatCallBackData<JiangSuMedicalInsuranceData<JiangSuMedicalInsuranceDrug>>>(rawText);
                    // A rejected message returns without navigating, so the step keeps waiting
                    // unless IsDataRight already sent the flow home.
                    if (!IsDataRight(data))
                    {
                        return;
                    }

                    //===解析扫码数据，存到 QrCodeDmn===
                    QrCodeDmn.Instance.ParseScanQrcodeData<WeChatCallBackData<JiangSuMedicalInsuranceData<JiangSuMedicalInsuranceDrug>>, JiangSuMedicalInsuranceData<JiangSuMedicalInsuranceDrug>, JiangSuMedicalInsuranceDrug>(data, data.data);

                    // A null or empty drug list converts to null, which is still sent to
                    // SelectedDrugSubmit subscribers.
                    var selectedDrugs = ConvertDrugToPcDrug(data?.data?.drugList);
                    Messenger.Default.Send(selectedDrugs, "SelectedDrugSubmit");
                    SetGetDoctorsReqToFlow();
                    SetFlowResource("ConsultSdkFindDoctorType", ConsultSdkFindDoctorType.CurrDoctorName);
                    // The flow resources are set before OnNextRequest so the next step can read
                    // them.
                    OnNextRequest();
                }
                catch (Exception e)
                {
                    PelveNo.Instance.WriteLog("QrcodeWait.cs, 回调信息解析异常",e);
                    // Any exception while parsing or handling the message shows a prompt and
                    // returns home.
                    ShowGetDoctorPrompt("处理微信返回数据异常，请稍后重试！");
                }
            }));
        }

        /// <summary>
        /// 判断QrcodeData，成功返回True
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        private bool IsDataRight(WeChatCallBackData<JiangSuMedicalInsuranceData<JiangSuMedicalInsuranceDrug>> data)
        {
            // Checks run in this order. A null payload or a nonzero code shows a prompt and goes
            // home, while a type or openId mismatch is only logged and ignored, so a message meant
            // for another screen or user does not end this wait.
            if (data == null)
            {
                ShowGetDoctorPrompt("微信返回数据为空，请稍后重试！");
                return false;
            }
            // 是否是指定类型的二维码扫码信息 
            if (data.type != this.QrcodeDataType)
            {
                PelveNo.Instance.WriteLog($"QrcodeWait.cs,  data.type=${data.type},QrcodeDataType=${this.QrcodeDataType}");
                return false;
            }
            // An empty openId is rejected even when the current user's openId is also empty.
            if (string.IsNullOrEmpty(data.openId) || data.openId != UserInfoDmn.Instance.openId)
            {
                PelveNo.Instance.WriteLog("错误的openId 当前openId=$" + data.openId + ", 扫码openId=$" + UserInfoDmn.Instance.openId);
                return false;
            }
            if (data.code != 0)
            {
                ShowGetDoctorPrompt("微信处理异常，请稍后重试！");
                return false;
            }
            return true;
        }

        /// <summary>
        /// 获取医生失败时，显示Prompt窗口
        /// </summary>
        /// <param name="promptStr"></param>
        private void ShowGetDoctorPrompt(string promptStr)
        {
            try
            {
                // The prompt text is set before navigating home; an exception from either step is
                // logged, not rethrown.
                PromptWindow2.Instance.SetPromptText(promptStr, true, "确定");
                OnGoHomeRequest();
            }
            catch (Exception e)
            {
                PelveNo.Instance.WriteLog("QuickPrescriptionHomeControl,ShowGetDoctorPrompt", e);
            }
        }

        private void OnError(string errorMsg)
        {
            PelveNo.Instance.WriteLog("QrcodeWait eventErrHandler info:" + errorMsg);
        }

        private List<PcDrug> ConvertDrugToPcDrug(List<JiangSuMedicalInsuranceDrug> drugs)
        {
            // Null or empty input returns null rather than an empty list.
            if (drugs == null || drugs.Count == 0)
            {
                return null;
            }
            List<PcDrug> ret = new List<PcDrug>();
            foreach (var d in drugs)
            {
                PcDrug tmp = new PcDrug();
                // Each source drug maps to one PcDrug. The id is turned into a string and only
                // these six fields are copied.
                tmp.DrugId = d.id.ToString();
                tmp.DrugName = d.commonName;
                tmp.Count = d.count;
                tmp.DrugUnit = d.drugUnit;
                tmp.westernDosage = d.westernDosage;
                tmp.drugNote = d.drugNote;
                ret.Add(tmp);
            }
            return ret;
        }

        private void OnGetDoctorFailed(int getDoctorStatus)
        {
            // Status -1 and -2 each show their own message; any other status goes home with no
            // message.
            if (getDoctorStatus == -1)
                Messenger.Default.Send<string>("获取医生失败，请重新扫码咨询。", "ShowErrorPrompt");
            else if (getDoctorStatus == -2)
                Messenger.Default.Send<string>("没有医生在线", "ShowErrorPrompt");

            OnGoHomeRequest();
        }

        private void SetGetDoctorsReqToFlow()
        {
            GetDoctorsReq getDoctorReq = new GetDoctorsReq();
            // type and online are fixed at 1, while tcm and titleIds follow the current
            // prescription type and the doctor title filter.
            getDoctorReq.type = 1;
            getDoctorReq.online = 1;
            // long.Parse throws on a missing or non-numeric store id; inside OnMessage that lands
            // in its catch and sends the flow home.
            getDoctorReq.storeId = long.Parse(RequestCachData.Instance.storeID);

            getDoctorReq.tcm = PrescriptionData.Instance.realPresType == 1 ? 1 : 0;
            if (DoctorDmn.Instance.professionalTitleIds?.Count > 0)
            {
                getDoctorReq.titleIds = DoctorDmn.Instance.professionalTitleIds;
            }
            // Only the request is stored for a later step to read; no doctor query runs here.
            SetFlowResource("GetDoctorsReq", getDoctorReq);
        }

        #endregion

    }
}
