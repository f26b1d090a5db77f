/*
 * Holds the selected DTP drugs as an observable collection in one lazily created instance
 * registered with the global cache manager. The constructor creates the collection, and both
 * clearing methods empty it in place, so SelectedDrugs keeps the same object and bound views
 * follow the collection's own change events.
 */
using SyreTia.DataDefine;
using DradaRio.CacheManager;
using LORVETRO.Trade.DTP.Entries.ResponeEntry;
using GalaSoft.MvvmLight;
using System;
using System.Collections.ObjectModel;

namespace DradaRio.Drug
{
    /// <summary>
    /// DTP已选药品
    ///
    /// </summary>
    public class DtpSelectedDrugs : ObservableObject, IFTClear
    {
        /// <summary>
        /// 单例实例变量
        /// </summary>
        private static DtpSelectedDrugs instance;

        /// <summary>
        /// 线程锁（确保线程安全用）
        /// </summary>
        private static object SyncRoot = new Object();

        private ObservableCollection<DrugItem> selectedDrugs;

        /// <summary>
        /// 获取DtpSelectedDrugs单例（线程安全的单例）
        /// </summary>
        public static DtpSelectedDrugs Instance
        {
            get
            {
                lock (SyncRoot)
                {
                    if (instance == null)
                    {
                        instance = new DtpSelectedDrugs();
                        GlobalCacheDataMng.Instance.AddData(instance);
                    }
                }
                return instance;
            }
        }

        public ObservableCollection<DrugItem> SelectedDrugs {
            get { return selectedDrugs; }
            set {
                // Replacing the collection raises a property-change notification so bindings
                // switch to the new object; assigning null here makes the clearing methods throw.
                selectedDrugs = value;
                RaisePropertyChanged(() => SelectedDrugs);
            }
        }

        public DtpSelectedDrugs() {
            SelectedDrugs = new ObservableCollection<DrugItem>();
        }

        public void Clear()
        {
            AnyRedrectModeClear();
        }

        public void AnyRedrectModeClear()
        {
            // Clear on an ObservableCollection raises a single Reset change event rather than one
            // removal per item.
            SelectedDrugs.Clear();
        }
    }
}
