/*
 * Hosts a step in a step flow and turns its buttons into dialogs: booking a consultation, checking
 * a phone number before consulting, and viewing a certificate. Each button carries its doctor
 * object in Tag. A consultation moves the flow forward only when the phone dialog returns true,
 * and the doctor is first stored as a flow resource for later steps.
 */
using SyreTia.Utility;
using DradaRio;
using DradaRio.Business;
using JalriNix.Common;
using JalriNix.ViewModel;
using LORVETRO.UI.StepNode;
using SyreTia.Log;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace JalriNix.FamousDoctor
{
    /// <summary>
    /// FamousDoctorControl.xaml 的交互逻辑
    /// </summary>
    public partial class FamousDoctorControl : StepNodeBase
    {
        ReserveConsultWindow reserveConsultWindow;
        PhoneValidateWindow phoneValidateWindow;

        public FamousDoctorControl()

        {
            InitializeComponent();
        }

        /// <summary>
        /// Depth-first search of the visual tree. It checks each child before its subtree and
        /// returns the first descendant of type T whose Name equals name, or null when nothing
        /// matches.
        /// </summary>
        private T GetVisualChild<T>(DependencyObject obj, string name) where T : FrameworkElement
        {
            DependencyObject child = null;
            T grandChild = null;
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
            Button btn = sender as Button;
            // A fresh window is built per click, and its view model gets the doctor before
            // showing. Because the variable has the concrete window type, the overlay ShowDialog
            // declared on that window runs, not Window.ShowDialog.
            reserveConsultWindow = new ReserveConsultWindow();
            ReserveConsultVM vm = reserveConsultWindow.DataContext as ReserveConsultVM;
            vm.FamousDoctor = btn.Tag as DradaRio.FamousDoctor;
            reserveConsultWindow.ShowDialog();
        }

        private void Consult_Click(object sender, RoutedEventArgs e)
        {
            Button btn = sender as Button;
            DradaRio.FamousDoctor doctor = btn.Tag as DradaRio.FamousDoctor;

            phoneValidateWindow = new PhoneValidateWindow(doctor);
            // Closing the dialog without setting DialogResult also yields false. Backdrop clicks
            // and the close button therefore end up here and stop the flow.
            bool resoult = phoneValidateWindow.ShowDialog().Value;
            if (!resoult)
            {
                return;
            }

            // Stored under "DoctorInfo" before OnNextRequest so the next step can read the chosen
            // doctor.
            SetFlowResource("DoctorInfo", doctor);
            OnNextRequest();
        }
        CertificateWindow cw;
        private void ShowCertificateBtn_Click(object sender, RoutedEventArgs e)
        {
            Button b = sender as Button;
            var tag = b.Tag as DoctorInfo;
            // Tags that are not DoctorInfo are ignored.
            if (tag != null)
            {
                cw = new CertificateWindow(tag);
                cw.ShowDialog();
            }
        }
    }
}
