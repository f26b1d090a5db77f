/*
 * Shows a prescription window for the PrescriptionCheckData flow resource and moves the flow
 * forward when the window reports that it was hidden. InitResource subscribes to the
 * PrescriptionCheckingWindowHidden message. It then goes back if there is no data or if building
 * the window throws. The window starts in retrial mode for CheckPresModel. Otherwise it uses local
 * pharmacist retrial when kLocalPharmCheck is 1, and retrial mode in any other case. ClearResource
 * removes the subscription and closes the window.
 */
using System;
using LORVETRO.UI.StepNode;
using GalaSoft.MvvmLight.Messaging;
using LORVETRO.UI.View;

namespace LORVETRO.UI.VirtualStep
{
    public class ShowPrescriptionCheckingWindow : StepNodeBase
    {
        PrescriptionCheckingWindow preCheckWindow;

        public View.Mode.PrescriptionCheckData data
        {
            get
            {
                View.Mode.PrescriptionCheckData PCD = null;
                try
                {
                    var objData = GetFlowResource("PrescriptionCheckData");
                    if (objData != null)
                    {
                        PCD = objData as View.Mode.PrescriptionCheckData;
                    }
                }
                catch (Exception)
                {
                }
                return PCD;
            }
        }

        public override void InitResource()
        {
            base.InitResource();
            //处方展示窗口关闭消息
            Messenger.Default.Unregister<object>(this, "PrescriptionCheckingWindowHidden", OnPrescriptionCheckingWindowHidden);
            Messenger.Default.Register<object>(this, "PrescriptionCheckingWindowHidden", OnPrescriptionCheckingWindowHidden);

            // Without data, the step goes back and no window is created.
            if (data == null)
            {
                this.OnBackRequest();
                return;
            }
            try
            {
                preCheckWindow = new PrescriptionCheckingWindow();
                preCheckWindow.SetTitle(string.Format("处方展示（{0}）", data.BusiId));

                // The second argument is true only when PrescriptionType equals 1.
                if (data.prescriptionCheckType == View.Mode.PrescriptionCheckType.CheckPresModel)
                {
                    //复核处方
                    preCheckWindow.RetrialStart(data, data.PrescriptionType == 1);
                }
                else
                {
                    //浏览处方
                    if (DradaRio.SysPara.SystemParasContainer.Instance["kLocalPharmCheck"] == 1)
                    {
                        preCheckWindow.LocalPharmRetrial(data);
                    }
                    else
                    {
                        preCheckWindow.RetrialStart(data, data.PrescriptionType == 1);
                    }
                }

                //事件注册
                preCheckWindow.RegistrationEvent();
                preCheckWindow.Show();
            }
            catch (Exception)
            {
                this.OnBackRequest();
            }
        }

        public override void ClearResource()
        {
            base.ClearResource();
            Messenger.Default.Unregister<object>(this, "PrescriptionCheckingWindowHidden", OnPrescriptionCheckingWindowHidden);
            // The null check is needed because no window exists when data was missing or
            // construction threw.
            preCheckWindow?.Close();
        }

        private void OnPrescriptionCheckingWindowHidden(object obj)
        {
            OnNextRequest();
        }
    }
}
