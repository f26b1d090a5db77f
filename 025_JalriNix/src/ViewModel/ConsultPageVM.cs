/*
 * Fills the shared prescription data shown on the consultation page from pipe-separated strings
 * and from the current doctor's details. PrescriptionData always resolves to the
 * PrescriptionData.Instance singleton, so InitDrugs, ReLoadDoctorInfo and the DoctorInfo setter
 * all write into one object. The view is told to refresh by raising change notification for
 * PrescriptionData. Setting DoctorInfo fills the doctor or pharmacist name according to the
 * business type, then reloads the time, hospital, title and department. WaitQueueCount drives the
 * derived ExpectTime value.
 */
using SyreTia.Log;
using DradaRio;
using DradaRio.Business;
using DradaRio.Prescription;
using LORVETRO.UI.View.Views;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using System;
using System.Windows;
using SyreTia.Reflex;
namespace JalriNix.ViewModel
{
    public class ConsultPageVM : ViewModelBase
    {
        public ConsultPageVM()
        {
        }
        /// <summary>
        /// The getter always returns the singleton, so the view keeps one reference. The setter
        /// hands the singleton and the new value to InstanceAnalyze.Instance.SetInstance rather
        /// than swapping the object.
        /// </summary>
        public PrescriptionData PrescriptionData { set { InstanceAnalyze.Instance.SetInstance(PrescriptionData.Instance, value); RaisePropertyChanged(() => PrescriptionData); } get { return PrescriptionData.Instance; } }

        public void ClearData()
        {

        }

        /// <summary>
        /// info[0] holds the patient fields, info[1] is not read, and each entry from info[2] on
        /// describes one drug. Nothing happens unless Home.ConsultPage.RecvTask is set and info has
        /// at least one entry.
        /// </summary>
        public void InitDrugs(string[] info)
        {
            if (!Home.ConsultPage.RecvTask)
            {
                PelveNo.Instance.WriteLog("咨询界面处方信息获取失败 RecvTask=false", PelveNoTypeEnum.DeBug);
                return;
            }

            if (info == null || info.Length == 0)
            {
                App.OSSLog.Info("咨询界面处方信息获取失败 ConsultPageVM");
                PelveNo.Instance.WriteLog("咨询界面处方信息获取失败 ConsultPageVM", PelveNoTypeEnum.DeBug);
                return;
            }
            if (info[0] != null)
            {
                string[] prescriptionInfo = info[0].Split('|');
                try
                {
                    // Short headers are padded to 16 fields with null, so indexes up to 15 never
                    // go out of range and missing fields end up null in PrescriptionData. Field 11
                    // is not used.
                    if (prescriptionInfo.Length < 16)
                    {
                        App.OSSLog.Info("咨询界面处方信息回显 prescriptionInfo.Length<16");
                        PelveNo.Instance.WriteLog("咨询界面处方信息回显 info[0]=" + info[0], PelveNoTypeEnum.DeBug);
                        Array.Resize(ref prescriptionInfo, 16);
                    }
                    PrescriptionData.PatientName = prescriptionInfo[7];
                    // Only "1" and "2" set Sex; any other value, including null, keeps the
                    // previous Sex and is logged.
                    if (string.Equals(prescriptionInfo[8], "1")) PrescriptionData.Sex = "男";
                    else if (string.Equals(prescriptionInfo[8], "2")) PrescriptionData.Sex = "女";
                    else PelveNo.Instance.WriteLog("处方回显 sex=" + prescriptionInfo[8], PelveNoTypeEnum.DeBug);
                    PrescriptionData.Age = prescriptionInfo[9];
                    PrescriptionData.Diagnose = prescriptionInfo[10];
                    PrescriptionData.Suggest = prescriptionInfo[12];
                    PrescriptionData.AllergyHistory = prescriptionInfo[13];
                    PrescriptionData.Remark = prescriptionInfo[14];
                    PrescriptionData.Weight = prescriptionInfo[15];
                }
                catch (Exception ex)
                {
                    PelveNo.Instance.WriteLog("咨询界面处方信息回显 exception=", ex, PelveNoTypeEnum.DeBug);
                }
            }
            else
            {
                PelveNo.Instance.WriteLog("咨询界面处方信息获取失败 info[0]==null", PelveNoTypeEnum.DeBug);
            }

            //药品返回具体定义
            //  info[2]开始为具体药品信息
            // 0:药品ID 药品ID   药品ID
            // 1:药品名称 药品名称   药品名称
            // 2:药品规格 药品规格   药品规格        
            // 3:药品厂家名称 药品厂家名称   药品厂家名称
            // 4:药品数量 药品数量    药品数量
            // 5:药品单价 药品单价    药品单价      
            // 6:药品小计 药品小计    药品小计
            // 7:药品类型 药品类型0处方 1OTC【判断规则(non-OTC==0||类型1000||类型9xxx)】      药品类型
            //8药品用法，9国药准字         
              PrescriptionData.Drugs.Clear();
            // The drug list was cleared above even if info[0] was null or failed. The for header
            // has no increment, so every branch below must advance i itself or the loop would
            // never end. Entries with fewer than 10 fields are skipped without logging; a
            // non-numeric id or quantity is logged and skipped.
            for (int i = 2; i < info.Length; )
            {
                var drugArr = info[i].Split('|');
                if (drugArr.Length < 10)
                {
                    i++;
                    continue;
                }
                long drugId;
                double drugNum;
                if (!long.TryParse(drugArr[0], out drugId) || !double.TryParse(drugArr[4], out drugNum))
                {
                    PelveNo.Instance.WriteLog("咨询界面药品信息解析失败 info[" + i + "]=" + info[i], PelveNoTypeEnum.DeBug);
                    i++;
                    continue;
                }
                var drugOne = new Drug(); //因为显示的界面是这一个，clear了数据之后也没有改变引用
                drugOne.DrugId = drugId;
                drugOne.DrugName = (drugArr[1]);
                drugOne.Spec = drugArr[2];
                drugOne.CompanyName = drugArr[3];
                drugOne.DrugNum = drugNum;
                drugOne.Dosage = drugArr[8];
                drugOne.ApprNumber = (drugArr[9]);
                // Any field 7 value other than "0" marks the drug as OTC. For example, the entry
                // "12|A|B|C|2|x|y|0|u|v" gives DrugId 12, DrugNum 2, IsOtc false and no DrugUnit,
                // because field 10 is absent. The price fields 5 and 6 are not read.
                if (drugArr[7] != "0")
                    drugOne.IsOtc = true;
                else
                    drugOne.IsOtc = false;
                if (drugArr.Length >= 11)
                    drugOne.DrugUnit = (drugArr[10]);
                PrescriptionData.Drugs.Add(drugOne);
                i++;
            }
            // Raising the change once, after all fields and drugs are set, makes bindings on
            // PrescriptionData re-read it in one step.
            RaisePropertyChanged(() => PrescriptionData);//important
        }

        /// <summary>
        /// 刷新医生信息
        /// </summary>
        public void ReLoadDoctorInfo()
        {
            //更新下方医生信息
            PrescriptionData.Time =DateTime.Now;
            // The timestamp is refreshed even when no doctor is set. Department comes from
            // supDpmtName only for the Pharmanit business type; every other type gets the fixed
            // department string.
            if (_doctorInfo != null)
            {
                PrescriptionData.Hospital = _doctorInfo.cnName;
                PrescriptionData.PresTitle = _doctorInfo.presTitle;
                if (ConsultBusinessDmn.Instance.BusinessType == EntryType.Pharmanit)
                    PrescriptionData.Department = _doctorInfo.supDpmtName;
                else
                    PrescriptionData.Department = "便民门诊";
            }
            else
            {
                PelveNo.Instance.WriteLog("ConsultPageVM ReLoadDoctorInfo _doctorInfo==null", PelveNoTypeEnum.DeBug);
            }
        }

        private DradaRio.DoctorInfo _doctorInfo;
        public DradaRio.DoctorInfo DoctorInfo
        {
            get { return _doctorInfo; }
            set
            {
                _doctorInfo = value;
                RaisePropertyChanged("DoctorInfo");
                // The full name goes into Pharmacist or DoctorName depending on the business type,
                // and a null DoctorInfo writes null there. ReLoadDoctorInfo then copies the
                // remaining fields, or only updates Time and logs when DoctorInfo is null.
                if (ConsultBusinessDmn.Instance.BusinessType == EntryType.Pharmanit)
                    PrescriptionData.Pharmacist = DoctorInfo?.fullName;
                else
                    PrescriptionData.DoctorName = DoctorInfo?.fullName;
                ReLoadDoctorInfo();
            }
        }



        private DradaRio.DoctorInfo _oldDoctorInfo;
        public DradaRio.DoctorInfo OldDoctorInfo
        {
            get { return _oldDoctorInfo; }
            set
            {
                _oldDoctorInfo = value;
                RaisePropertyChanged("OldDoctorInfo");
            }
        }

        private int waitQueueCount = 0;
        public int WaitQueueCount
        {
            set
            {
                waitQueueCount = value;
                RaisePropertyChanged(() => WaitQueueCount);
                // ExpectTime is derived from the queue count, so its change is raised as well; 3
                // waiting gives an ExpectTime of 6.
                RaisePropertyChanged(() => ExpectTime);
            }
            get
            {
                return waitQueueCount;
            }
        }
        public int ExpectTime
        {
            get
            {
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
                        // Reloading on view load gives the page a current Time and the doctor
                        // fields of whatever DoctorInfo is set.
                        ReLoadDoctorInfo();
                    }));
            }
        }

        private RelayCommand _unloadedCommand;
        public RelayCommand UnloadedCommand
        {
            get
            {
                return _unloadedCommand
                ?? (_unloadedCommand = new RelayCommand(
                    () =>
                    {

                    }));
            }
        }
    }

}
