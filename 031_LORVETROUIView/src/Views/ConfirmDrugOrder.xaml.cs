/*
 * Code-behind for the drug-order confirmation screen. The constructor subscribes to four Messenger
 * string tokens. An order failure shows the submit button again and prompts, and an order success
 * shows a modal notice and returns. A clerk lookup failure hides submit, while a clerk lookup
 * success reveals the delivery-mode panel. Submit collapses itself when clicked, so it stays
 * unavailable until the failure message or InitResource restores it. Both phone boxes are filled
 * through PhoneValidateWindow, and ClearResource resets the fields, the panel, the prompt and any
 * open phone dialog.
 */
using SyreTia.Log;
using DradaRio.Business;
using DradaRio.User;
using LORVETRO.Trade.ERP.Entries;
using LORVETRO.UI.StepNode;
using LORVETRO.UI.View.Views.Home;
using LORVETRO.UI.View.Views.Common.Prompt;
using System;
using System.Windows;
using System.Windows.Controls;
using LORVETRO.UI.View.Views.DTP;

namespace LORVETRO.UI.View.Views
{
    /// <summary>
    /// ConfirmDrugOrder.xaml 的交互逻辑
    /// </summary>
    public partial class ConfirmDrugOrder : StepNodeBase
    {
        /// <summary>
        /// Holds the most recent phone-entry dialog, so PhoneInput can close an active one and
        /// ClearResource can close it on leave.
        /// </summary>
        private PhoneValidateWindow numberInputWindwo = null;

        public ConfirmDrugOrder()
        {
            InitializeComponent();
            // Each registration uses this page as recipient plus a token, so only messages sent
            // with that exact token reach the handler.
            GalaSoft.MvvmLight.Messaging.Messenger.Default.Register<string>(this, "dtpAddOrderFailed", result =>
            {
                // Unlike the clerk handlers below, these two touch controls without the
                // Dispatcher, so they depend on the message being sent on the UI thread.
                submit.Visibility = Visibility.Visible;
                PromptWindow2.Modalinstance.SetPromptText(result + "!");
            });

            GalaSoft.MvvmLight.Messaging.Messenger.Default.Register<string>(this, "dtpAddOrderSusscess", str =>
            {
                PromptWindow w1 = new PromptWindow();
                w1.SetPromptText("提交订单成功!");
                // ShowDialog blocks until the user dismisses the notice, and only then does the
                // page return.
                w1.ShowDialog();
                OnReturnRequest();
            });

            GalaSoft.MvvmLight.Messaging.Messenger.Default.Register<string>(this, "DTPsel_clerkFaild", str =>
              {
                  this.Dispatcher.Invoke(new Action(() =>
                  {
                      PromptWindow2.Modalinstance.SetPromptText(str + "!");
                      // Hidden keeps the button's layout space while blocking submission after a
                      // clerk lookup failure.
                      submit.Visibility = Visibility.Hidden;
                  }));
              });


            GalaSoft.MvvmLight.Messaging.Messenger.Default.Register<string>(this, "DTPsel_clerkSuccess", str =>
            {
                this.Dispatcher.Invoke(new Action(() =>
                {
                    DeliveryModeReCheck.DataContext = DTPBusinessDmn.Instance.DeliveryType;
                    DeliveryModeReCheck.Visibility = Visibility.Visible;
                }));
            });
        }
        private void cancle_Click(object sender, RoutedEventArgs e)
        {
            OnReturnRequest();
        }

        private void submit_Click(object sender, RoutedEventArgs e)
        {
            submit.Visibility = Visibility.Collapsed;
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            SelectDeliveryMode();
        }

        private void DeliveryModeCheckBtn_Click(object sender, RoutedEventArgs e)
        {
            DeliveryModeCheckBtn.Visibility = Visibility.Collapsed;
        }

        public bool SelectDeliveryMode()
        {
            SelectDeliveryModeWindow sel = new SelectDeliveryModeWindow();
            // Only a DialogResult of true counts; cancelling or closing the dialog gives false or
            // null, so the method returns false and leaves the panel's DataContext unchanged.
            if (sel.ShowDialog() == true)
            {
                // The panel binds to the DeliveryType held by the DTPBusinessDmn singleton once
                // the dialog has accepted.
                DeliveryModeReCheck.DataContext = DTPBusinessDmn.Instance.DeliveryType;
                return true;
            }
            return false;
        }


        private void PhoneInput(TextBox tbx)
        {
            // Any earlier phone dialog that is still active is closed before a new one opens.
            if(numberInputWindwo!=null && numberInputWindwo.IsActive)
            {
                numberInputWindwo.Close();
            }
            numberInputWindwo = new PhoneValidateWindow();
            // The callback writes into whichever box was passed in, so one helper serves both
            // phone fields.
            numberInputWindwo.InputCallBack += phone => {
                tbx.Text = phone;
            };
            numberInputWindwo.ShowDialog();
        }

        private void patientPhoneTBX_LeftButtonUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            PhoneInput(patientPhoneTBX);
        }

        private void drugStorePhone_MouseLeftButtonUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            PhoneInput(drugStorePhone);
        }

        public override void ClearResource()
        {
            base.ClearResource();
            patientPhoneTBX.Text = "";
            drugStorePhone.Text = "";
            DeliveryModeReCheck.DataContext = null;

            DeliveryModeReCheck.Visibility = Visibility.Collapsed;
            PromptWindow2.Modalinstance.Visibility = Visibility.Hidden;
            // The null-conditional covers a visit in which no phone dialog was ever opened.
            numberInputWindwo?.Close();

        }

        public override void InitResource()
        {
            base.InitResource();

            // Submit is made visible on every entry, because an earlier visit may have left it
            // collapsed or hidden.
            submit.Visibility = Visibility.Visible;
            // The Drugs step hands the chosen drugs over as the flow resource "Drugs".
            if (GetFlowResource("Drugs") is System.Collections.ObjectModel.ObservableCollection<LORVETRO.UI.View.Mode.ConfirmDrugItem> drugs)
            {
                CommonServiceLocator.ServiceLocator.Current.GetInstance<LORVETRO.UI.View.ViewMode.ConfirmDrugOrderVM>().Drugs = drugs;
            }
        }

        private void StepNodeBase_Loaded(object sender, RoutedEventArgs e)
        {

        }
    }
}
