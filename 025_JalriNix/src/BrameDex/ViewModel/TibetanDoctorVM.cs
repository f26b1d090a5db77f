/*
 * Supplies the doctor list that a view binds to. Invoking LoadedCommand runs GetDoctors, which
 * asks the BrameDexWebService singleton for the doctors. It then replaces TibetanDoctorDatas with
 * a new collection, and the setter raises a change notification so bindings switch to the new
 * instance.
 */
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using JalriNix.BrameDex.Common;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace JalriNix.BrameDex.ViewModel
{
    /// <summary>
    /// 藏医医生列表（TibetanDoctorControl 的数据源）
    /// </summary>
    public class TibetanDoctorVM : ViewModelBase
    {
        private ObservableCollection<TibetanDoctor> tibetanDoctorDatas = new ObservableCollection<TibetanDoctor>();
        /// <summary>
        /// 可预约咨询的医生
        /// </summary>
        public ObservableCollection<TibetanDoctor> TibetanDoctorDatas
        {
            get { return tibetanDoctorDatas; }
            set
            {
                tibetanDoctorDatas = value;
                RaisePropertyChanged(() => TibetanDoctorDatas);
            }
        }

        /// <summary>
        /// Created on first read and reused after that, so every binding gets the same command.
        /// </summary>
        private RelayCommand loadedCommand;
        /// <summary>
        /// 界面加载时取医生列表
        /// </summary>
        public RelayCommand LoadedCommand
        {
            get
            {
                return loadedCommand
                    ?? (loadedCommand = new RelayCommand(GetDoctors));
            }
        }

        public void GetDoctors()
        {
            List<TibetanDoctor> list = new List<TibetanDoctor>();
            // The service fills list through ref and returns a code; any value other than 0 is
            // treated as failure.
            int ret = BrameDexWebService.GetInstance().GetTibetanDoctors(ref list);
            // On failure or a null list an empty collection is assigned, so a failed reload clears
            // the doctors already shown.
            if (ret != 0 || list == null)
            {
                TibetanDoctorDatas = new ObservableCollection<TibetanDoctor>();
                return;
            }
            TibetanDoctorDatas = new ObservableCollection<TibetanDoctor>(list);
        }
    }
}
