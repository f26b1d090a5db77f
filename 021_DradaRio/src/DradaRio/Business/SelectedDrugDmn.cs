/*
 * Holds the doctor's selected drugs and the patient details in one shared object that can be
 * serialized as a data contract. The details are name, sex, age, weight, store and chain ids, drug
 * type, dose count and Chinese-medicine drugs. Instance creates the object under a lock on the
 * first read and registers it once with GlobalCacheDataMng. Drugs never returns null, and clearing
 * empties the list but resets only some of the fields.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Threading;
using SyreTia.DataDefine;
using SyreTia.DataDefine.Entity.Drug;
using SyreTia.Log;
using DradaRio.CacheManager;
using LORVETRO.Trade.ERP.Entries;
using LORVETRO.Trade.Interface;

namespace DradaRio.Business
{
    [DataContract]
    public class SelectedDrugDmn:IFTClear
    {
        private static SelectedDrugDmn instance;

        private static object SyncRoot = new object();

        private List<PcDrug> drugs = new List<PcDrug>();

        public static SelectedDrugDmn Instance 
        {
            get { 

                // The null check runs inside the lock, so the object is constructed and registered
                // only once.
                lock(SyncRoot)
                {
                    if(instance==null)
                    {

                        Interlocked.CompareExchange(ref instance,new SelectedDrugDmn(),null);
                        GlobalCacheDataMng.Instance.AddData(instance);
                    }
                }
               
                return instance; 
            }
        }


        /// <summary>
        /// 连锁Id
        /// </summary>
        [DataMember]
        public long ChainId { get; set; }

        /// <summary>
        /// 店铺Id
        /// </summary>
        [DataMember]
        public long StoreId { get; set; }

        /// <summary>
        /// 客户名
        /// </summary>
        [DataMember]
        public string CustName { get; set; }

        /// <summary>
        /// 客户性别
        /// </summary>
        [DataMember]
        public string Sex { get; set; }

        /// <summary>
        /// 客户年龄
        /// </summary>
        [DataMember]
        public string Age { get; set; }

        /// <summary>
        /// 客户体重
        /// </summary>
        [DataMember]
        public double Weight { get; set; }

        /// <summary>
        /// 问诊医生处方类型  0为西药  1为中药   2成药
        /// </summary>
        [DataMember]
        public int DrugType { get; set; }

        /// <summary>
        /// 问诊医生选中的西药药品
        /// </summary>
        [DataMember]
        public List<PcDrug> Drugs
        {
            get
            {
                // A null list, whether assigned through the setter or left null by
                // deserialization, is replaced by a new empty list on the next read.
                if (drugs == null)
                {
                    drugs = new List<PcDrug>();
                }
                return drugs;
            }
            set
            {
                drugs = value;
            }
        }
       /// <summary>
       /// 定制剂数
       /// </summary>
       [DataMember]
       public double jiNumber
        {
            get;
            set;
        }

        /// <summary>
       /// 问诊医生选中的中药药品
       /// </summary>
        [DataMember]
        public WxChinesePresDrugs chinesePresDrugs
        {
            get;
            set;
        }


        public void Clear()
        {
            AnyRedrectModeClear();
        }

        public void AnyRedrectModeClear()
        {
            // Empties the existing list in place, so any caller still holding that list sees it
            // empty; a null list is skipped.
            if (drugs != null)
            {
             drugs.Clear();
            }

              StoreId = 0;

              // Name and age reset to empty strings, not null. Sex, DrugType, jiNumber and
              // chinesePresDrugs are not reset by either clear path.
              CustName = "";

              ChainId = 0;

              Age = "";

              Weight = 0;
        }
    }
}
