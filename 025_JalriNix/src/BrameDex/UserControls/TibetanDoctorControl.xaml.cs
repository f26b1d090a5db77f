/*
 * Code-behind for a step-node control that lists doctors and starts consultation and order-lookup
 * flows. Buttons carry a TibetanDoctor in their Tag. The handlers first show a phone validation
 * dialog and, on success, pass the validated phone and user id to a queue prompt window or an
 * order page view model. A messenger registration and order_Click both advance the step flow
 * through OnNextRequest. StartConsult, NormalEnd and AbNormalEnd send consult status updates to
 * the web service and log the outcome.
 */
using SyreTia.Log;
using LORVETRO.UI.StepNode;
using LORVETRO.UI.View;
using JalriNix.BrameDex.Common;
using JalriNix.BrameDex.ViewModel;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace JalriNix.BrameDex.UserControls
{
    /// <summary>
    /// TibetanDoctorControl.xaml 的交互逻辑
    /// </summary>
    public partial class TibetanDoctorControl : StepNodeBase
    {
        /// <summary>
        /// These windows and the page are kept in fields but recreated on every click, so each
        /// field holds only the latest instance.
        /// </summary>
        BrameDexReserveConsultWindow reserveConsultWindow;
        BrameDexPhoneValidateWindow phoneValidateWindow;
        QueuePromptWindow queuePromptWindow;
        BrameDexOrderPage brameDexOrderPage;  
        public TibetanDoctorControl()
        {
            InitializeComponent();
            // Any int message with the token BramedexConsultBeginUI advances to the next step, and
            // its payload is ignored. Dispatcher.Invoke runs OnNextRequest on the UI thread
            // because the message may be sent from another thread.
            GalaSoft.MvvmLight.Messaging.Messenger.Default.Register<int>(this, "BramedexConsultBeginUI", (int ival) => {

                this.Dispatcher.Invoke(new Action(() => {
                    OnNextRequest();
                }));
            });
        }
        bool isEnalbe = true;

       /// <summary>
       /// 测试
       /// </summary>
        public static bool check(int a,int b)
        {
            // True only when a is strictly greater than b; equal values give false.
            if (a > b)
                return true;
            else
                return false;
        }
        /// <summary>
        /// 获取控件
        /// </summary>
        private T GetVisualChild<T>(DependencyObject obj, string name) where T : FrameworkElement
        {
            DependencyObject child = null;
            T grandChild = null;
            // Depth-first, pre-order search: each child is tested for type and Name, and if it
            // does not match, its subtree is searched before the next sibling. The first match in
            // tree order wins, and the result is null when nothing matches.
            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(obj); i++)
            {
                child = VisualTreeHelper.GetChild(obj, i);
                if (child != null && child is T && child.GetValue(FrameworkElement.NameProperty).ToString() == name)
                {
                    return (T)child;
                }
                else
                {
                    grandChild = GetVisualChild<T>(child, name);
                    if (grandChild != null)
                        return grandChild;
                }
            }
            return null;
        }


        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
        }

        private void ReserveConsult_Click(object sender, RoutedEventArgs e)
        {

            Button button = sender as Button;

            reserveConsultWindow = new BrameDexReserveConsultWindow();
            BrameDexReserveConsultVM reserveConsultVM = reserveConsultWindow.DataContext as BrameDexReserveConsultVM;
            // The clicked button's Tag must hold the TibetanDoctor to reserve with. It is set on
            // the view model before the modal dialog opens.
            reserveConsultVM.tibetanDoctor = button.Tag as TibetanDoctor;
            reserveConsultWindow.ShowDialog();
        }
       /// <summary>
       /// 咨询医生
       /// </summary>
        private void Consult_Click(object sender, RoutedEventArgs e)
        {

            Button button = sender as Button;
            TibetanDoctor tibetanDoctor = button.Tag as TibetanDoctor;

            phoneValidateWindow = new BrameDexPhoneValidateWindow();
            BrameDexPhoneValidateVM phoneValidateVM = phoneValidateWindow.DataContext as BrameDexPhoneValidateVM;
            //电话号码验证
            bool? dr = phoneValidateWindow.ShowDialog();
            // The queue prompt opens only when phone validation returned true. The validated phone
            // and user id are read from the dialog's view model after it closes.
            if (!(bool)dr)
                return;

            queuePromptWindow = new QueuePromptWindow();
            QueuePromptVM queuePromptVM = queuePromptWindow.DataContext as QueuePromptVM;
            queuePromptVM.userPhone = phoneValidateVM.userPhone;
            queuePromptVM.userId = phoneValidateVM.userId;
            queuePromptVM.doctor = tibetanDoctor;
            dr = queuePromptWindow.ShowDialog();
            return;

        }
        /// <summary>
        /// 查询订单
        /// </summary>
        private void order_Click(object sender, RoutedEventArgs e)
        {

            phoneValidateWindow = new BrameDexPhoneValidateWindow();
            //电话号码验证
            bool? dr = phoneValidateWindow.ShowDialog();
            // Only a true dialog result continues to the order lookup.
            if (!(bool)dr)
                return;

            BrameDexPhoneValidateVM phoneValidateVM = phoneValidateWindow.DataContext as BrameDexPhoneValidateVM;


            brameDexOrderPage = new BrameDexOrderPage();
            BrameDexOrderVM brameDexOrderVM = brameDexOrderPage.DataContext as BrameDexOrderVM;
            brameDexOrderVM.userPhone = phoneValidateVM.userPhone;
            brameDexOrderVM.UserId = phoneValidateVM.userId;
            // The order page view model gets the validated phone and user id. ConditionNextSkip is
            // set before OnNextRequest so that the condition is in place when the step flow
            // advances.
            this.ConditionNextSkip = "查询订单";
            OnNextRequest();


        }

        /// <summary>
        /// 修改咨询状态信息
        /// </summary>
        public void StartConsult(string s)
        {
            // VcallStatus "1" marks the consult identified by s as started, while the end methods
            // send "0".
            ConsultStatus consultStatus = new ConsultStatus()
            {
                VcallStatus = "1",
                ConsultId = s,
                SC = "ZENLAVIA_WIN",
                VDeviceNumber = "ZENLAVIA_WIN",
                Method = "updateConsult",
                Service = "consultService"
            };
            ConsultStatusResponse consultStatusResponse = new ConsultStatusResponse();
            int resultcode = -1;
            resultcode = BrameDexWebService.GetInstance().ConsultStatus(consultStatus, ref consultStatusResponse);
            // The outcome is judged from the response's result field, not from resultcode. A null
            // response or any value other than "success" counts as failure.
            if (consultStatusResponse == null || consultStatusResponse.result != "success")
            {
                App.OSSLog.Error("咨询状态修改失败 QueuePromptVM.StartConsult");
            } else
            {
                App.OSSLog.Error("咨询状态修改成功 QueuePromptVM.StartConsult");
            }
        }
        /// <summary>
        /// 修改咨询状态信息
        /// </summary>
        public void NormalEnd(string id)
        {
            //结束时间
            DateTime enddatetime = DateTime.Now;
            // The start time is fixed at two minutes before now, so the span is 2 minutes and
            // Math.Ceiling(2.0) sends VDuration "2". ConsultTime is formatted as yyyy-MM-dd
            // HH:mm:ss.
            DateTime startdateTime = DateTime.Now.AddMinutes(-2);
            //计算总的分钟数
            TimeSpan span = enddatetime - startdateTime;
            double totalTime = Math.Ceiling(span.TotalMinutes);

            ConsultStatus consultStatus = new ConsultStatus()
            {
                ConsultTime = startdateTime.ToString("yyyy-MM-dd HH:mm:ss"),
                VcallStatus = "0",
                VDuration = totalTime.ToString(),
                ConsultId = id,
                VDeviceNumber = "ZENLAVIA_WIN",
                SC = "ZENLAVIA_WIN",
                Method = "updateConsult",
                Service = "consultService"

            };
            ConsultStatusResponse consultStatusResponse = new ConsultStatusResponse();

            int resultcode = BrameDexWebService.GetInstance().ConsultStatus(consultStatus, ref consultStatusResponse);
            if (consultStatusResponse == null || consultStatusResponse.result != "success")
            {
                App.OSSLog.Error("咨询状态修改失败 QueuePromptVM.NormalEnd" +id);

            } else
            {
                App.OSSLog.Error("咨询状态修改成功 QueuePromptVM.NormalEnd" + id);

            }
        }
        /// <summary>
        /// 修改咨询状态信息
        /// </summary>
        public void AbNormalEnd(string s)
        {
            // Unlike NormalEnd, this sends no ConsultTime or VDuration, only the ended status for
            // the consult id.
            ConsultStatus consultStatus = new ConsultStatus()
            {
                VcallStatus = "0",
                ConsultId = s,
                SC = "ZENLAVIA_WIN",
                VDeviceNumber = "ZENLAVIA_WIN",
                Method = "updateConsult",
                Service = "consultService"
            };
            ConsultStatusResponse consultStatusResponse = new ConsultStatusResponse();

            int resultcode = BrameDexWebService.GetInstance().ConsultStatus(consultStatus, ref consultStatusResponse);
            if (consultStatusResponse == null || consultStatusResponse.result != "success")
            {
                App.OSSLog.Error("咨询状态修改失败  QueuePromptVM.AbNormalEnd");

            }
            else
            {
                App.OSSLog.Error("咨询状态修改成功 QueuePromptVM.AbNormalEnd");

            }
        }
    }
}
