/*
 * Keeps the consultation screen's prescription in step with the consulting professional and shows
 * the waiting queue. The PrescriptionData property always reads a shared singleton, so writes
 * through this view model change the prescription that other code also sees. Setting DoctorInfo
 * writes the person's full name into the pharmacist or doctor slot, depending on the current
 * business type. It then calls ReLoadDoctorInfo, which stamps the time and copies hospital, title
 * and department. The loaded command repeats that reload when the view appears.
 */
using System;
using GalaSoft.MvvmLight;
using DradaRio.Prescription;
using GalaSoft.MvvmLight.Command;
using DradaRio;
using SyreTia.Reflex;
using SyreTia.Log;
using DradaRio.Business;

namespace JalriNix.Home
{
    public class ConsultPageWithoutVideoChatDataContext : GalaSoft.MvvmLight.ViewModelBase
    {
        /// <summary>
        /// The getter always returns the singleton; the setter hands the singleton and the new
        /// value to SetInstance instead of replacing the reference.
        /// </summary>
        public PrescriptionData PrescriptionData
        {
            get
            {
                return PrescriptionData.Instance;
            }
            set
            {

                InstanceAnalyze.Instance.SetInstance(PrescriptionData.Instance, value);
                RaisePropertyChanged(() => PrescriptionData);
            }
        }

        private int waitQueueCount = 0;
        public int WaitQueueCount
        {
            get { return waitQueueCount; }
            // ExpectTime has no backing field and is computed from the queue count, so its change
            // is raised here for bindings to refresh.
            set
            {
                waitQueueCount = value;
                RaisePropertyChanged(() => WaitQueueCount);
                RaisePropertyChanged(() => ExpectTime);
            }
        }
        public int ExpectTime
        {
            get
            {
                // For example, a queue count of 3 gives an ExpectTime of 6.
                return waitQueueCount * 2;
            }
        }

        private RelayCommand _loadedCommand;

        public RelayCommand LoadedCommand
        {
            get
            {
                return _loadedCommand
                ?? (_loadedCommand = new RelayCommand(
                                      () =>
                                      {
                                          ReLoadDoctorInfo();
                                      }));
            }
        }
        /// <summary>
        /// 重新加载医师信息
        /// </summary>
        public void ReLoadDoctorInfo()
        {
            // The time is stamped even when no doctor info is set, so the prescription time
            // refreshes on every reload.
            PrescriptionData.Time = DateTime.Now;
            if (_doctorInfo != null)
            {
                PrescriptionData.Hospital = _doctorInfo.cnName;
                PrescriptionData.PresTitle = _doctorInfo.presTitle;
                // Only the pharmacist business takes the department from the doctor info; every
                // other business type gets the fixed department text.
                if (ConsultBusinessDmn.Instance.BusinessType == EntryType.Pharmacist)
                    PrescriptionData.Department = _doctorInfo.supDpmtName;
                else
                    PrescriptionData.Department = "便民门诊";

            }
            else
                PelveNo.Instance.WriteLog("ConsultPageVM ReLoadDoctorInfo _doctorInfo==null");
        }

        private DoctorInfo _doctorInfo;
        public DoctorInfo DoctorInfo
        {
            get { return _doctorInfo; }
            set
            {
                _doctorInfo = value;
                RaisePropertyChanged("DoctorInfo");
                // The name goes to Pharmacist or DoctorName by business type, before the reload
                // fills in the remaining fields.
                if (ConsultBusinessDmn.Instance.BusinessType == EntryType.Pharmacist)
                    PrescriptionData.Pharmacist = DoctorInfo.fullName;
                else
                    PrescriptionData.DoctorName = DoctorInfo.fullName;
                ReLoadDoctorInfo();
            }
        }

        private DoctorInfo _oldDoctorInfo;
        public DoctorInfo OldDoctorInfo
        {
            get { return _oldDoctorInfo; }
            set
            {
                _oldDoctorInfo = value;
                RaisePropertyChanged("OldDoctorInfo");
            }
        }
    }
}
