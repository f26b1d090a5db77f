/*
 * Shows the QrcodeImage flow resource in a topmost window owned by the main window. The next step
 * is requested once that window closes. If creating or showing the window throws, the step goes
 * back instead.
 */
using LORVETRO.UI.StepNode;
using LORVETRO.UI.View.Views.Common;
using LORVETRO.UI.View.Views.Home;
using GalaSoft.MvvmLight.Messaging;
using System;
using System.Windows.Media;

namespace LORVETRO.UI.VirtualStep
{
    public class ShowQrcodeWindow : StepNodeBase
    {
        QrCodeWindow window; 
         
        /// <summary>
        /// Returns null when the resource is absent, is not an ImageSource, or the lookup throws;
        /// the window is then built with null.
        /// </summary>
        public ImageSource img
        {
            get
            {
                ImageSource response = null;
                try
                {
                    var objData = GetFlowResource("QrcodeImage");
                    if (objData != null)
                    {
                        response = objData as ImageSource;
                    }
                }
                catch (Exception)
                {
                }
                return response;
            }
        }

        public override void InitResource()
        {
            base.InitResource();  
            try
            {
                // Closes any window left from an earlier run before the field is replaced.
                window?.Close();
                window = new QrCodeWindow(img);
                {
                    window.Owner = System.Windows.Application.Current.MainWindow;
                    window.Topmost = true;
                    window.Closed += Window_Closed;
                }
                window.Show();
            }
            catch (Exception)
            {
                this.OnBackRequest();
            }
        }

        void Window_Closed(object sender, EventArgs e)
        {
            OnNextRequest();
        }

        public override void ClearResource()
        {
            base.ClearResource();
            window?.Close();
        }
    }
}
