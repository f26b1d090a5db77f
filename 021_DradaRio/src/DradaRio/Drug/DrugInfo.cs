/*
 * A bindable record for one drug entry shown in a list, with names, type, level, image paths,
 * descriptions and counts. Properties backed by protected fields raise PropertyChanged through
 * Notify when set, so bound views refresh. The auto-properties and the public BusiId field do not
 * notify, so bound views are not told when those change.
 */
using System.ComponentModel;

namespace DradaRio.Drug
{
    public class DrugInfo : INotifyPropertyChanged
    {
        /// <summary>
        /// Protected, so subclasses can write values directly, which bypasses notification.
        /// </summary>
        protected string name;
        protected string drug_type;
        protected string drug_level;
        protected string image_path;
        protected string status_image_path;
        protected string abstract_str;
        protected string specialty_str;
        protected string business_count;
        protected string grade;
        private string _cnName;
        /// <summary>
        /// Auto-property without notification, like RegPic, HospitalID, Random, Type, Account and
        /// Accounts below.
        /// </summary>
        public long status { get; set; }
        public long BusiId;
        public string CNName
        {
            get
            {
                return _cnName;
            }
            set
            {
                _cnName = value;
                // The string passed to Notify must match the property name exactly for WPF
                // bindings to pick up the change.
                this.Notify("CNName");
            }
        }
        public string RegPic { get; set; }

        public long HospitalID { get; set; }
        public int Random { get; set; }
        public int Type { get; set; }
        public string Account { get; set; }
        public string Name
        {
            get { return name; }
            set
            {
                name = value;
                this.Notify("Name");
            }
        }
        public string DrugType
        {
            get { return drug_type; }
            set
            {
                drug_type = value;
                this.Notify("DrugType");
            }
        }

        public string DrugLevel
        {
            get { return drug_level; }
            set
            {
                drug_level = value;
                this.Notify("DrugLevel");
            }
        }

        public string Image
        {
            get { return image_path; }
            set
            {
                image_path = value;
                this.Notify("Image");
            }
        }
        public string Abstract
        {
            get { return abstract_str; }
            set
            {
                abstract_str = value;
                this.Notify("Abstract");
            }
        }
        public string Specialty
        {
            get { return specialty_str; }
            set
            {
                specialty_str = value;
                this.Notify("Specialty");
            }
        }

        public string BusinessCount
        {
            get { return business_count; }
            set
            {
                business_count = value;
                this.Notify("BusinessCount");
            }
        }
        public string Grade
        {
            get { return grade; }
            set
            {
                grade = value;
                this.Notify("Grade");
            }
        }


        public string StatusImage
        {
            get { return status_image_path; }
            set
            {
                status_image_path = value;
                this.Notify("StatusImage");
            }
        }

        public string Accounts { get; set; }
        //通过该属性来区分是app来的还是PC来的信息，目前问诊需要区分等候区的显示内容
        public string dispatchAddr { get; set; }

        /// <summary>
        /// Raises PropertyChanged only when at least one handler is attached. The name is passed
        /// through unchecked, so each caller must supply the exact property name.
        /// </summary>
        protected void Notify(string proname)
        {
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(proname));
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
    }
}
