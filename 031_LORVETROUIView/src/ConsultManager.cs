/*
 * Picks and caches one IConsult controller per integer Type and passes the element that hosts
 * video to it. Type defaults to 1, the only value that yields a controller, a VideoConsultImp.
 * SetVideoParentControl stores the element and forwards it through ConsultController, so for type
 * 1 the first call also creates that controller.
 */
using System.Windows;
using System.Collections.Generic;

namespace LORVETRO.UI.View
{
    public class ConsultManager
    {
        private int type = 1;
        public int Type
        {
            get { return this.type; }
            set { this.type = value; }
        }

        private static ConsultManager instance;
        private static object SyncRoot = new object();

        public System.Windows.FrameworkElement _videoArea;
        //一种类型只有一个实例
        private Dictionary<int, IConsult> Controllers;
        public IConsult ConsultController
        {
            get 
            {
                IConsult ret;
                // A cached controller is reused; for type 1 the first read creates a
                // VideoConsultImp and stores it, so later reads return the same object.
                if (this.Controllers.ContainsKey(this.Type))
                {
                    ret = this.Controllers[this.Type];
                }
                else
                {
                    if (this.Type == 1)
                    {
                        ret = new VideoConsultImp();
                    }
                    else
                    {
                        // Any other Type returns null and caches nothing, so each read repeats the
                        // lookup.
                        return null;
                    }
                    this.Controllers.Add(this.Type, ret);
                }

                return ret; 
            }
        }

        public static ConsultManager Instance
        {
            get
            {
                lock (SyncRoot)
                {
                    if (instance == null)
                    {
                        System.Threading.Interlocked.CompareExchange(ref instance, new ConsultManager(), null);
                    }
                }
                return instance;
            }
        }

        private ConsultManager()
        {
            this.Controllers = new Dictionary<int, IConsult>();
        }

        public void SetVideoParentControl(FrameworkElement element)
        {
            this._videoArea = element;
            // When Type is not 1 the element is only kept in _videoArea.
            if (this.ConsultController != null)
            {
                this.ConsultController.SetVideoParentControl(element);
            }
        }
    }
}
