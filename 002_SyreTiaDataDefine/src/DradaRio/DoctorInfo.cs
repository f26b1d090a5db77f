/*
 * Holds a doctor's profile as a data contract. The profile includes account, departments, titles,
 * status, hospital and consultation settings, and FamousDoctor adds a fee. Members marked
 * DataMember are serialized, while avatarImage, FullViewDpmtName, InsuranceCompany and
 * ybHospitalId are not. avatarImage is the only member that raises change notification through
 * ObservableObject, so bound views refresh only for it. FullViewDpmtName builds a display label
 * from supDpmtName and dpmtName each time it is read. Clone returns a shallow copy with its own
 * classifyIds list.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using SyreTia.DataDefine;
using GalaSoft.MvvmLight;
using System.Windows.Media;

namespace DradaRio
{
    /// <summary>
    /// 医生信息
    /// </summary>
    [DataContract]
    public class DoctorInfo : ObservableObject
    {
        /// <summary>
        /// 医生账号
        /// </summary>
        [DataMember]
        public string account { get; set; } = "";

        /// <summary>
        /// 头像
        /// </summary>
        [DataMember]
        public string avatar { get; set; } = "";

        /// <summary>
        /// Backing field for avatarImage; it has no DataMember, so the image is never serialized
        /// and must be assigned after loading.
        /// </summary>
        private ImageSource AvatarImage;
        /// <summary>
        /// Only this setter raises PropertyChanged. Changes to the other properties reach bound UI
        /// only if the binding is refreshed some other way.
        /// </summary>
        public ImageSource avatarImage 
        {
            get { return this.AvatarImage; }
            set 
            {
                this.AvatarImage = value;
                // The lambda overload of MvvmLight's RaisePropertyChanged takes the property name
                // from the expression, so a rename keeps the notification in step.
                this.RaisePropertyChanged(() => avatarImage);
            }
        }

        /// <summary>
        /// 接诊总数
        /// </summary>
        [DataMember]
        public long busiCount { get; set; }
        /// <summary>
        /// 科室ID
        /// </summary>
        [DataMember]
        public long dpmtId { get; set; }

        /// <summary>
        /// 一级科室ID
        /// </summary>
        [DataMember]
        public long supDpmtId { get; set; }

        /// <summary>
        /// 多个科室的列表
        /// </summary>
        [DataMember]
        public List<long> dpmtIdList { get; set; }

        /// <summary>
        /// 是否使用独立科室id
        /// </summary>
        [DataMember]
        public bool isUseDpmtId { get; set; }
        /// <summary>
        /// 医生的姓名
        /// </summary>
        [DataMember]
        public string fullName { get; set; } = "";
        /// <summary>
        /// 科室名称
        /// </summary>
        [DataMember]
        public string dpmtName { get; set; } = "";
        /// <summary>
        /// Computed on every read and not serialized. With supDpmtName "A" and dpmtName "B" it
        /// gives "A-B"; with only "A" it gives "A"; with only "B" it gives "B"; with both null or
        /// empty it gives "". It sends no notification when either name changes.
        /// </summary>
        public string FullViewDpmtName
        {
            get
            {
                string strReceive = "";
                if (string.IsNullOrEmpty(this.supDpmtName))
                {
                    if (!string.IsNullOrEmpty(this.dpmtName))
                    {
                        strReceive = this.dpmtName;
                    }
                }
                else
                {
                    if (!string.IsNullOrEmpty(this.dpmtName))
                    {
                        strReceive = this.supDpmtName + "-" + this.dpmtName;
                    }
                    else
                    {
                        strReceive = this.supDpmtName;
                    }

                }
                return strReceive;
            }
            // Assigned values are discarded; the property always reflects the two department
            // names.
            set
            {

            }
        }
        /// <summary>
        /// 所属一级科室
        /// </summary>
        [DataMember]
        public string supDpmtName { get; set; } = "";
        /// <summary>
        /// 职业级别
        /// </summary>
        [DataMember]
        public string grade { get; set; } = "";
        /// <summary>
        /// 专业类型： 执业药师,执业医师,执业助理医师。。。
        /// </summary>
        [DataMember]
        public string profession { get; set; } = "";
        /// <summary>
        /// 是否在岗
        /// </summary>
        [DataMember]
        public long status { get; set; }
        /// <summary>
        /// 简介
        /// </summary>
        [DataMember]
        public string profile { get; set; } = "";
        /// <summary>
        /// 职称
        /// </summary>
        [DataMember]
        public string title { get; set; }="";
        /// <summary>
        /// 注册证
        /// </summary>
        [DataMember]
        public string regPic { get; set; } = "";

        /// <summary>
        /// Has no DataMember, so it is left out of the data contract and keeps its "" default after
        /// deserialization.
        /// </summary>
        public string InsuranceCompany { get; set; } = "";

        /// <summary>
        /// 职称的ID
        /// </summary>
        [DataMember]
        public int titleId { get; set; }

        /// <summary>
        /// 类型：1-网售 2-O2O 3-网售+O2O
        /// </summary>
        [DataMember]
        public int type { get; set; }

        /// <summary>
        /// 医生姓名
        /// </summary>
        [DataMember]
        public string cnName { get; set; }= "";

        /// <summary>
        /// 医生所在医院id
        /// </summary>
        [DataMember]
        public long hospitalId { get; set; }

        /// <summary>
        /// 己方合作医院ID
        /// </summary>
        public string ybHospitalId { get; set; }

        /// <summary>
        /// 派送地址
        /// </summary>
        [DataMember]
        public string dispatchAddr { get; set; } = "";


        [DataMember]
        public int queueCount { get; set; }
        /// <summary>
        /// 推荐形式 1－２０５推送,０－问诊推送
        /// </summary>
        [DataMember]
        public int showType { get; set; }

        /// <summary>
        /// 【设置偏好】设置的科室classifyIds
        /// 根据这个来筛选数据
        /// </summary>
        [DataMember]
        public List<int> classifyIds { get; set; }



        /// <summary>
        /// 是否为合作方会诊医生
        /// </summary>
        [DataMember]
        public bool BramedexConsult { get; set; }

        /// <summary>
        /// MemberwiseClone copies every field by reference. Only classifyIds is then rebuilt, so
        /// editing the clone's list leaves the original's list untouched. dpmtIdList and the avatar
        /// image stay shared with the original. A null classifyIds stays null in the clone.
        /// </summary>
        public object Clone()
        {
            DoctorInfo obj = MemberwiseClone() as DoctorInfo;
            // MemberwiseClone keeps the runtime type, so cloning a FamousDoctor yields a
            // FamousDoctor and the cast succeeds.
            if(obj != null && classifyIds!=null)
            {
                obj.classifyIds = new List<int>();
                foreach(var item in classifyIds)
                {
                    obj.classifyIds.Add(item);
                }
            }
            return obj;
        }

        /// <summary>
        /// 健康会诊类型,1-普通医生,2-学科带头人,3-院内组长,4-特聘顾问,6-合作方医生
        /// </summary>
        [DataMember]
        public int jobType { get; set; }

        /// <summary>
        /// 排序权重
        /// </summary>
        [DataMember]
        public string weight { get; set; }

        /// <summary>
        /// 专家权重
        /// </summary>
        [DataMember]
        public string groupWeight { get; set; }

        /// <summary>
        /// 处方职称
        /// </summary>
        [DataMember]
        public string presTitle { get; set; } = "";
    }

    /// <summary>
    /// 名医信息
    /// </summary>
    [DataContract]
    public class FamousDoctor : DoctorInfo
    {
        /// <summary>
        /// 问诊费
        /// </summary>
        [DataMember]
        public float scheduFee { get; set; }
        
    }
}
