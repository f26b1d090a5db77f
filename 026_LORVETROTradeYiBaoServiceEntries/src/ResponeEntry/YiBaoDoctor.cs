/*
 * Serialized shape of one doctor in the hospital doctor list response, which also serves as a
 * bindable view-model item through MvvmLight's ObservableObject. All data members are plain
 * auto-properties filled by the serializer, including status and title, which are strings here.
 * Those properties raise no change notifications, so editing them after a view has bound shows
 * nothing. AvatarImage is the only property that notifies, and it has no data-member attribute, so
 * it stays null after deserialization until code assigns it.
 */
namespace LORVETRO.Trade.YiBaoService.Entries.ResponeEntry
{
    using GalaSoft.MvvmLight;
    using System.Runtime.Serialization;
    using System.Windows.Media;

    [DataContract]
    public class YiBaoDoctor : ObservableObject
    {
        [DataMember(Name = "account")]
        public string account { get; set; }

        [DataMember(Name = "status")]
        public string status { get; set; }

        [DataMember(Name = "queue")]
        public string queue { get; set; }

        [DataMember(Name = "weight")]
        public string weight { get; set; }

        [DataMember(Name = "groupWeight")]
        public string groupWeight { get; set; }

        [DataMember(Name = "regNo")]
        public string regNo { get; set; }

        [DataMember(Name = "profession")]
        public string profession { get; set; }

        [DataMember(Name = "deptName")]
        public string deptName { get; set; }

        [DataMember(Name = "level")]
        public string level { get; set; }

        [DataMember(Name = "sex")]
        public string sex { get; set; }

        [DataMember(Name = "profile")]
        public string profile { get; set; }

        [DataMember(Name = "identityCard")]
        public string identityCard { get; set; }

        [DataMember(Name = "avatar")]
        public string avatar { get; set; }

        /// <summary>
        /// Backing store for AvatarImage; it is outside the data contract, so it is never read from
        /// or written to JSON.
        /// </summary>
        private ImageSource avatarImage;

        public ImageSource AvatarImage
        {
            get
            {
                return avatarImage;
            }
            set
            {
                avatarImage = value;
                // Raised on every set, even when the same image is assigned again; the lambda form
                // takes the name from the property itself, so a rename stays in sync with the
                // event.
                RaisePropertyChanged(() => AvatarImage);
            }
        }

        [DataMember(Name = "type")]
        public string type { get; set; }

        [DataMember(Name = "drSignPic")]
        public string drSignPic { get; set; }

        [DataMember(Name = "pause")]
        public string pause { get; set; }

        [DataMember(Name = "insuranceCode")]
        public string insuranceCode { get; set; }

        [DataMember(Name = "certNo")]
        public string certNo { get; set; }

        [DataMember(Name = "regPic")]
        public string regPic { get; set; }

        [DataMember(Name = "title")]
        public string title { get; set; }

        [DataMember(Name = "titleName")]
        public string titleName { get; set; }

        [DataMember(Name = "name")]
        public string name { get; set; }

        [DataMember(Name = "certPic")]
        public string certPic { get; set; }

        [DataMember(Name = "jobType")]
        public string jobType { get; set; }

        [DataMember(Name = "hospitalId")]
        public string hospitalId { get; set; }
    }
}
