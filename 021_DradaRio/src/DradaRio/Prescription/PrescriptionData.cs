/*
 * Holds the prescription currently shown on screen as one shared, bindable object: patient,
 * doctor, diagnosis, review status, QR code and drug list. Most setters raise PropertyChanged so
 * bound views refresh, but DrugType, PresType, diagCodeList and presUrl do not. Instance creates
 * the object once under a lock and registers it with GlobalCacheDataMng. Clear resets every field
 * to its starting value. Some setters reshape their input: Hospital is shortened to fit the
 * screen, and Weight keeps only positive numbers.
 */
using SyreTia.DataDefine;
using GalaSoft.MvvmLight;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq.Expressions;
using System.Threading;
using System.Windows;
using System.Windows.Media;

namespace DradaRio.Prescription
{
    public class PrescriptionData :ObservableObject, IFTClear
    {
        private static PrescriptionData instance;
        private static object SyncRoot = new Object();
        public static PrescriptionData Instance
        {
            get
            {
                // Registration with GlobalCacheDataMng happens only on the call that creates the
                // instance, so it is added once.
                lock (SyncRoot)
                {
                    if (instance == null)
                    {
                        System.Threading.Interlocked.CompareExchange<PrescriptionData>(ref instance, new PrescriptionData(), null);
                        DradaRio.CacheManager.GlobalCacheDataMng.Instance.AddData(instance);
                    }
                }
                return instance;
            }
        }
        string phone;
        string presTitle;
        int auditStatus;
        ImageSource qrCode;
        /// <summary>
        /// Hospital and TaskId start with fixed text that Clear restores.
        /// </summary>
        string hospital = "XXXXXXXXXX";
        string taskId = "XXXXX";
        string patientName = "";
        DateTime time;
        string department;
        string sex;
        string age;
        string weight;
        string allergyHistory;
        string diagnose;
        string suggest;
        string remark;
        string doctorName;
        string pharmacist;
        ObservableCollection<Drug> drugs;
        /// <summary>
        /// -1 is the starting and cleared value. realPresType returns it whenever presType is not
        /// 1.
        /// </summary>
        int drugType = -1;
        /// <summary>
        /// Set once in the constructor from the primary screen width. The Hospital setter uses it
        /// as the maximum display length.
        /// </summary>
        int HospitalLength;
        int presType = 0;//自购药 / 异常处方 / 审 / 不需要审 （目前是两种）
        public PrescriptionData()
        {
            drugs = new ObservableCollection<Drug>();
            // Screens at least 1366 pixels wide allow 46 characters, and narrower ones allow 32.
            if (SystemParameters.PrimaryScreenWidth >= 1366)
            {
                HospitalLength = 46;
            }
            else
            {
                HospitalLength = 32;
            }
        }
        public string Phone
        {
            get
            {
                return phone;
            }
            set
            {
                phone = value;
                RaisePropertyChanged(() => Phone);
            }
        }
        public string PresTitle
        {
            get
            {
                return presTitle;
            }
            set
            {
                presTitle = value;
                RaisePropertyChanged(() => PresTitle);
            }
        }
        /// <summary>
        /// 审方状态   1：审核通过
        /// 2：审核不通过
        /// 3：待审核
        /// 4：数据缺失
        /// </summary>
        public int AuditStatus
        {
            get
            {
                return auditStatus;
            }
            set
            {
                auditStatus = value;
                RaisePropertyChanged(() => AuditStatus);
            }
        }
        public ImageSource QrCode
        {
            get
            {
                return qrCode;
            }
            set
            {
                qrCode = value;
                RaisePropertyChanged(() => QrCode);
            }
        }
        public string Hospital
        {
            get
            {
                return hospital;
            }
            set
            {
                hospital = value;

                // A name longer than HospitalLength keeps its first HospitalLength - 1 characters,
                // followed by three dots. For example, with HospitalLength 32 a 40-character name
                // becomes 31 characters plus "...", 34 in all. Null passes through unchanged.
                if (hospital != null && hospital.Length > HospitalLength)
                {
                    hospital = hospital.Substring(0, HospitalLength - 1) + "...";
                }
                RaisePropertyChanged(() => Hospital);
            }
        }
        public string TaskId
        {
            get
            {
                return taskId;
            }
            set
            {
                taskId = value;
                RaisePropertyChanged(() => TaskId);
            }
        }
        public long TaskLongId
        {
            get
            {
                // TaskId is parsed on each read. The setter writes the number back as text through
                // TaskId, so the TaskId change notification fires.
                long temp = -1;
                long.TryParse(TaskId, out temp);
                return temp;
            }
            set
            {
                TaskId = value.ToString();
            }
        }
        public DateTime Time
        {
            get
            {
                return time;
            }
            set
            {
                time = value;
                RaisePropertyChanged(() => Time);
            }
        }
        public string Department
        {
            get
            {
                return department;
            }
            set
            {
                department = value;
                RaisePropertyChanged(() => Department);
            }
        }
        public string PatientName
        {
            get
            {
                return patientName;
            }
            set
            {
                patientName = value;
                RaisePropertyChanged(() => PatientName);
            }
        }
        public string Sex
        {
            get
            {
                return sex;
            }
            set
            {
                sex = value;
                RaisePropertyChanged(() => Sex);
            }
        }
        public string Age
        {
            get
            {
                return age;
            }
            set
            {
                age = value;
                RaisePropertyChanged(() => Age);
            }
        }
        public string Weight
        {
            get
            {
                return weight;
            }
            set
            {
                // A positive number is stored as given. Zero or a negative number leaves the
                // previous value. Null, empty or non-numeric text clears the field to an empty
                // string. PropertyChanged is raised in every case. For example, "65.5" is kept,
                // "-3" is ignored and "abc" gives "".
                double weightCheck;
                if (double.TryParse(value, out weightCheck))
                {
                    if (weightCheck > 0)
                    {
                        weight = value;
                    }
                }
                else
                {
                    weight = "";
                }
                RaisePropertyChanged(() => Weight);
            }
        }
        public string AllergyHistory
        {
            get
            {
                return allergyHistory;
            }
            set
            {
                allergyHistory = value;
                RaisePropertyChanged(() => AllergyHistory);
            }
        }
        public string Diagnose
        {
            get
            {
                return diagnose;
            }
            set
            {
                diagnose = value;
                RaisePropertyChanged(() => Diagnose);
            }
        }
        public string Suggest
        {
            get
            {
                return suggest;
            }
            set
            {
                suggest = value;
                RaisePropertyChanged(() => Suggest);
            }
        }
        public string Remark
        {
            get
            {
                return remark;
            }
            set
            {
                remark = value;
                RaisePropertyChanged(() => Remark);
            }
        }
        public string DoctorName
        {
            get
            {
                return doctorName;
            }
            set
            {
                doctorName = value;
                RaisePropertyChanged(() => DoctorName);
            }
        }
        public string Pharmacist
        {
            get
            {
                return pharmacist;
            }
            set
            {
                pharmacist = value;
                RaisePropertyChanged(() => Pharmacist);
            }
        }
        public ObservableCollection<Drug> Drugs
        {
            get
            {
                return drugs;
            }
            set
            {
                drugs = value;
                RaisePropertyChanged(() => Drugs);
            }
        }
        public List<string> diagCodeList { get; set; }
        public string presUrl { get; set; }
        /// <summary>
        /// A plain setter with no change notification, like PresType.
        /// </summary>
        public int DrugType
		{
			get
			{
				return drugType;
			}
			set
			{
				drugType = value;
			}
		}
        public int PresType
        {
            get
            {
                return presType;
            }
            set
            {
                presType = value;
            }
        }
        public int realPresType
        {
            get 
            {
                // A presType of 1 is returned directly. Any other presType defers to drugType; for
                // example, presType 0 with drugType 2 gives 2.
                if (presType == 1)
                {
                    return presType;
                }
                else
                {
                    return drugType;
                }
            }
        }
        public void Clear()
        {
            AnyRedrectModeClear();
        }

        /// <summary>
        /// Resets go through the property setters, so bound views are notified of each reset value.
        /// Drugs is emptied in place rather than replaced, so the same collection stays bound.
        /// </summary>
        public void AnyRedrectModeClear()
        {
            diagCodeList = null;
            presUrl = null;

            PresType = 0;
            AuditStatus = 0;
            QrCode = null;
            Drugs.Clear();
            // This default is shorter than either HospitalLength, so the truncation in the setter
            // never applies to it.
            Hospital = "XXXXXXXXXX";
            TaskId = "XXXXX";
            // Time is set to the current time rather than to a fixed value.
            Time = DateTime.Now;
            Department = "";
            PatientName = "";
            Sex = "";
            Age = "";
            // In the Weight setter, the empty string fails parsing and so clears the field.
            Weight = "";
            AllergyHistory = "";
            Diagnose = "";
            Suggest = "";
            Remark = "";
            DoctorName = "";
            Pharmacist = "";
            PresTitle = "";
            Phone = "";
            DrugType = -1;
        }
    }
}
