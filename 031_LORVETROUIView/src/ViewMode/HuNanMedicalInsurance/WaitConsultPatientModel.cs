/*
 * Converts one service entry for a waiting consultation into a bindable display model whose
 * setters raise change notifications. CopyFromDBDto copies identifiers and patient fields, maps
 * the gender code to a label, formats the prescription time and splits the illness text into its
 * first two symptoms. The split characters come from the HuNanYiBaoIllnessSplitText setting, read
 * again for every entry, with a comma as fallback.
 */
using SyreTia.Utility;
using LORVETRO.Trade.YiBaoService.Entries;
using GalaSoft.MvvmLight;
using System;
using System.Linq;

namespace LORVETRO.UI.View.ViewMode.HuNanMedicalInsurance
{
    public class WaitConsultPatientModel : ViewModelBase
    {
        /// <summary>
        /// A null argument yields a model with empty strings, ConsultCode 0 and null ThirDId,
        /// Ymptoms and hospitalId. Otherwise Ymptoms keeps the full illness text while only the
        /// first two pieces are shown separately: "a,b,c" gives FirstSymptom "a" and SecondSymptom
        /// "b".
        /// </summary>
        public static WaitConsultPatientModel CopyFromDBDto(YiBaoWaitPres yiBaoWaitPres)
        {
            WaitConsultPatientModel m = new WaitConsultPatientModel();
            if (yiBaoWaitPres != null)
            {
                m.ConsultCode = yiBaoWaitPres.id;
                m.ThirDId = yiBaoWaitPres.thirdId;
                m.Ymptoms = yiBaoWaitPres.illness;
                string[] strs = getIllness(yiBaoWaitPres.illness);
                if (strs != null)
                {
                    if (strs.Count() > 0)
                    {
                        m.FirstSymptom = strs[0];
                    }
                    if (strs.Count() > 1)
                    {
                        m.SecondSymptom = strs[1];
                    }
                }
                m.IdCardNo = yiBaoWaitPres.patientIdCard;
                m.PatientName = yiBaoWaitPres.patientName;
                // Only the code "1" maps to male; any other value, including null or empty, shows
                // as female.
                m.Sex = yiBaoWaitPres.patientGender == "1" ? "男" : "女";
                DateTime dtTime;
                // If presTime is missing or unparsable, StartTime keeps its empty default;
                // otherwise seconds are dropped by the minute-precision format.
                if (DateTime.TryParse(yiBaoWaitPres.presTime, out dtTime))
                {
                    m.StartTime = dtTime.ToString("yyyy-MM-dd HH:mm");
                }
                m.hospitalId = yiBaoWaitPres.hospitalId;
            }
            return m;
        }

        private static string[] getIllness(string rawStr)
        {
            // Null, empty or whitespace-only text returns null, so both symptoms stay empty. The
            // split uses the untrimmed text, so pieces keep surrounding spaces, and empty pieces
            // are kept: "a,,b" gives SecondSymptom "".
            if (string.IsNullOrEmpty(rawStr?.Trim()))
            {
                return null;
            }
            return rawStr.Split(getSplictChar(","));
        }

        private static char[] getSplictChar(string defaultChar)
        {
            // Every character of the setting is a separate delimiter, so a value ",;" splits on
            // either comma or semicolon; a null or empty setting falls back to the default passed
            // in.
            string defaultCharValue = defaultChar;
            string charStrValue =

            SyreTia.Utility.ConfigSetting.GetValue("\\Config\\Data\\Config.xml",
                "HuNanYiBaoIllnessSplitText");

            if (!string.IsNullOrEmpty((charStrValue)))
            {
                defaultCharValue = charStrValue;
            }
            return defaultCharValue.ToCharArray();
        }

        private string patientName = "";

        public string PatientName
        {
            get { return patientName; }
            set
            {
                patientName = value;
                this.RaisePropertyChanged(() => this.PatientName);
            }
        }

        private string sex = "";

        public string Sex
        {
            get { return sex; }
            set
            {
                sex = value;
                this.RaisePropertyChanged(() => this.Sex);
            }
        }

        /// <summary>
        /// Plain auto-property; unlike the others it raises no change notification.
        /// </summary>
        public string hospitalId { get; set; }

        private string idCardNo = "";

        public string IdCardNo
        {
            get { return idCardNo; }
            set
            {
                idCardNo = value;
                this.RaisePropertyChanged(() => this.IdCardNo);
            }
        }

        private long consultCode;

        public long ConsultCode
        {
            get { return consultCode; }
            set
            {
                consultCode = value;
                this.RaisePropertyChanged(() => this.ConsultCode);
            }
        }

        private string thirdId;
        public string ThirDId
        {
            get { return thirdId; }
            set
            {
                thirdId = value;
                this.RaisePropertyChanged(() => this.ThirDId);
            }
        }

        private string firstSymptom = "";

        public string FirstSymptom
        {
            get { return firstSymptom; }
            set
            {
                firstSymptom = value;
                this.RaisePropertyChanged(() => this.FirstSymptom);
            }
        }

        private string secondSymptom = "";
        public string SecondSymptom
        {
            get { return secondSymptom; }
            set
            {
                secondSymptom = value;
                this.RaisePropertyChanged(() => this.SecondSymptom);
            }
        }

        private string ymptoms;
        public string Ymptoms
        {
            get { return ymptoms; }
            set
            {
                ymptoms = value;
                this.RaisePropertyChanged(() => this.Ymptoms);
            }
        }

        private string startTime = "";

        public string StartTime
        {
            get { return startTime; }
            set
            {
                startTime = value;
                this.RaisePropertyChanged(() => this.StartTime);
            }
        }

        public WaitConsultPatientModel()
        {

        }
    }
}
