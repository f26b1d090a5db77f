/*
 * Tracks one booked consultation from the queue check to the end of the call and reports each
 * stage to the consult service. load looks up the user's bookings for the chosen doctor and stores
 * the first unfinished one in item. Call events from the ConsultBussinessControl SDK callback, and
 * integers sent with the "BramedexConsultEnd" token, are all funnelled into BramedexPostStatus.
 * That method uses the bramedexTask flag so that a consult is marked started on each start event
 * and its end, normal or abnormal, is reported once and only after a start. userId, userPhone and
 * doctor must be assigned before load, and item must be set before any status is reported.
 */
using BriviNex.VisualCall;
using DradaRio;
using DradaRio.Business;
using DradaRio.Prescription;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using JalriNix.BrameDex.Common;
using System;
using System.Collections.Generic;
using System.Windows.Threading;

namespace JalriNix.BrameDex.ViewModel
{
    public class QueuePromptVM : ViewModelBase
    {
        /// <summary>
        /// userId, userPhone and doctor are not assigned in this class; they feed the query in
        /// load.
        /// </summary>
        public string userId;
        public string userPhone;
        public TibetanDoctor doctor;
        public DutyConsultItem item;
        /// <summary>
        /// Start is set when the call starts and used by both end methods to compute the duration.
        /// </summary>
        public DateTime Start;
        DateTime End;
        private RelayCommand loadedCommand;
        

        /// <summary>
        /// Gets the LoadedCommand.
        /// </summary>
        public RelayCommand LoadedCommand
        {
            get
            {
                return loadedCommand
                    ?? (loadedCommand = new RelayCommand(load));
            }
        }

        public QueuePromptVM()
        {
            // Removing before adding keeps this instance's handler on the shared singleton event
            // at most once.
            ConsultBussinessControl.Instance.ConsultSdkCallback -= ConsultSdkCallback;
            ConsultBussinessControl.Instance.ConsultSdkCallback += ConsultSdkCallback;
            Messenger.Default.Register<int>(this, "BramedexConsultEnd", BramedexPostStatus);
        }

        public void load()
        {
            List<DutyConsultItem> list = new List<DutyConsultItem>();
            int res = BrameDexWebService.GetInstance().CheckDutyStatus(userId,userPhone, doctor.StaffId.ToString(), ref list);
            // A result of -3 is shown as the not-booked message, and any other non-zero code as a
            // generic load failure.
            if (res != 0)
            {
                App.OSSLog.Error(string.Format("获取预约咨询记录失败,{0}" ,res));
                if(res == -3)
                    Messenger.Default.Send("未预约，请先预约", "ShowError");
                else
                    Messenger.Default.Send("获取数据失败", "ShowError");
                return;
            }
            // The first item not in status 2 becomes the current consult and the queue-number view
            // is requested. If the list is empty or every item is in status 2, the not-booked
            // message is shown.
            foreach (DutyConsultItem itemQ in list)
            {
                if (itemQ.VStatus != 2) //服务完成的预约咨询
                {
                    item = itemQ;
                    Messenger.Default.Send("", "ShowQueueUpNumber");
                    return;
                }
            }
            Messenger.Default.Send("未预约，请先预约", "ShowError");
        }

        /// <summary>
        /// True between a start (10) and the first end report, which blocks end reports without a
        /// start and blocks duplicates.
        /// </summary>
        bool bramedexTask = false;
        /// <summary>
        /// 处理插件传递的状态
        /// </summary>
        /// <param name="ival"></param>
        public void BramedexPostStatus(int ival)
        {
            // Outside the TibetanDoctor entry, every status only clears the flag.
            if (HomePage.Entry == EntryType.TibetanDoctor)
            {
                string taskId;
                if (PrescriptionData.Instance.TaskId == null) taskId = "null";
                else taskId = PrescriptionData.Instance.TaskId;

                SyreTia.Log.PelveNo.Instance.WriteLog(string.Format("青禾业务 TaskId{0} ival=={1}", taskId, ival), SyreTia.Log.PelveNoTypeEnum.FTTestLog);

                // 10 marks the call started, 11 a failed start and 3 a normal end, and any other
                // value ends an active call abnormally. For example, 10 then 3 sends the start and
                // one normal end, while a later 3 with the flag already cleared sends nothing.
                if (ival == 10)
                {
                    bramedexTask = true;
                    StartConsult();
                }
                else if (ival == 11)
                {
                    //开始问诊失败
                    bramedexTask = false;
                }
                else if (ival == 3)
                {
                    if (bramedexTask)
                    {
                        bramedexTask = false;
                        NormalEnd();
                    }
                }
                else
                {
                    if (bramedexTask)
                    {
                        bramedexTask = false;
                        AbNormalEnd();
                    }
                }
            }
            else
            {
                bramedexTask = false;
            }
        }

        //修改预约记录状态
        public void StartConsult()
        {
            // Start is recorded before the request so the end methods can measure from it. A
            // failed update is only logged.
            this.Start = DateTime.Now;
            ConsultStatus request = new ConsultStatus();
            request.VcallStatus = "1";
            request.ConsultId = item.ConsultId.ToString();
            request.SC = "ZENLAVIA_WIN";
            request.VDeviceNumber = "ZENLAVIA_WIN";
            request.Method = "updateConsult";
            request.Service = "consultService";
            ConsultStatusResponse response = new ConsultStatusResponse();
            int rtv = -1;
            rtv = BrameDexWebService.GetInstance().ConsultStatus(request, ref response);
            if (response == null || response.result != "success")
            {
                App.OSSLog.Error("咨询状态修改失败 QueuePromptVM.StartConsult" + item.ConsultId.ToString());
            }
        }

        //修改预约记录状态
        public void NormalEnd()
        {
            this.End = DateTime.Now;
            TimeSpan span = End - Start;
            // The duration is in whole minutes rounded up: 2 min 10 s is 2.17, reported as "3".
            double t = Math.Ceiling(span.TotalMinutes);
            ConsultStatus request = new ConsultStatus();
            // ConsultTime carries the start time, not the end time.
            request.ConsultTime = Start.ToString("yyyy-MM-dd HH:mm:ss");
            request.VcallStatus = "0";
            request.VDuration = t.ToString();
            request.ConsultId = item.ConsultId.ToString();
            request.VDeviceNumber = "ZENLAVIA_WIN";
            request.SC = "ZENLAVIA_WIN";
            request.Method = "updateConsult";
            request.Service = "consultService";
            ConsultStatusResponse response = new ConsultStatusResponse();
            int rtv = -1;
            rtv = BrameDexWebService.GetInstance().ConsultStatus(request, ref response);
            if (response == null || response.result != "success")
            {
                App.OSSLog.Error("咨询状态修改失败 QueuePromptVM.NormalEnd" + item.ConsultId.ToString());
            }
        }

        //修改预约记录状态
        public void AbNormalEnd()
        {
            // Sends the same request fields as NormalEnd; only the log text differs.
            this.End = DateTime.Now;
            TimeSpan span = End - Start;
            double t = Math.Ceiling(span.TotalMinutes);//不满一分钟算一分钟
            ConsultStatus request = new ConsultStatus();
            request.ConsultTime = Start.ToString("yyyy-MM-dd HH:mm:ss");
            request.VcallStatus = "0";
            request.VDuration = t.ToString();
            request.ConsultId = item.ConsultId.ToString();
            request.SC = "ZENLAVIA_WIN";
            request.VDeviceNumber = "ZENLAVIA_WIN";
            request.Method = "updateConsult";
            request.Service = "consultService";
            ConsultStatusResponse response = new ConsultStatusResponse();
            int rtv = -1;
            rtv = BrameDexWebService.GetInstance().ConsultStatus(request, ref response);
            if (response == null || response.result != "success")
            {
                App.OSSLog.Error("咨询状态修改失败  QueuePromptVM.AbNormalEnd" + item.ConsultId.ToString());
            }
        }

        public void ConsultSdkCallback(ConsultSDKCallbackData callbackData)
        {
            // The SDK callback is marshalled asynchronously onto the main frame's dispatcher, so
            // status handling runs on the UI thread.
            MainWindow.MainFrame.Dispatcher.BeginInvoke(new Action(() =>
            {
                switch (callbackData.PEvent)
                {
                    case PharmacistEvent.guangbo_syste_started_success:
                        BramedexPostStatus(10);
                        break;

                    case PharmacistEvent.call_endTask:
                        BramedexPostStatus(3);
                        break;

                    case PharmacistEvent.call_status_notify:
                        // The raw status value is passed through, so it may itself be 10, 11, 3 or
                        // any other code.
                        BramedexPostStatus(callbackData.int_val);
                        break;

                    case PharmacistEvent.guangbo_syste_started_fail:
                        BramedexPostStatus(11);
                        break;

                    // A pause is handled like a failed start: the flag is cleared without
                    // reporting an end.
                    case PharmacistEvent.call_task_pause:
                        BramedexPostStatus(11);
                        break;

                    default:
                        break;
                }
            }), DispatcherPriority.Normal, new object[] { });
        }

    }	
}
