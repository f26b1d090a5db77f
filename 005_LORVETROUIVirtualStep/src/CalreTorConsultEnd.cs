/*
 * Flow step with no UI of its own that waits two seconds after initialization and then asks the
 * flow to advance.
 */
using LORVETRO.UI.StepNode;
using System;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;

namespace LORVETRO.UI.VirtualStep
{
    public class CalreTorConsultEnd : StepNodeBase
    {
        public override void InitResource()
        {
            base.InitResource();
            Task.Factory.StartNew(() =>
            {
                // The wait runs on a pool thread so the UI stays responsive, and the advance
                // request is marshalled back through Dispatcher.
                Thread.Sleep(2000);
                Dispatcher.Invoke(new Action(() =>
                {
                    this.OnNextRequest();
                }));
            });
        }
    }
}
