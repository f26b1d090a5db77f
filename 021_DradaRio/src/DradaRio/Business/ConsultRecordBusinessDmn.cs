/*
 * Keeps the current consultation record, a data contract with one code string, in a lazily created
 * shared instance registered with the global cache manager. The RecordData getter builds an empty
 * record whenever its field is null, so readers never get null. Both clearing methods store null,
 * and the next read starts from a fresh record whose code is an empty string.
 */
using SyreTia.DataDefine;
using DradaRio.CacheManager;
using GalaSoft.MvvmLight;
using System;
using System.Runtime.Serialization;

namespace DradaRio.Business
{
    public  class ConsultRecordBusinessDmn: IFTClear
    {
        /// <summary>
        /// 单例实例变量
        /// </summary>
        private static ConsultRecordBusinessDmn instance;

        /// <summary>
        /// 线程锁（确保线程安全用）
        /// </summary>
        private static object SyncRoot = new Object();

        public ConsultRecordBusinessDmn()
        {

        }

        /// <summary>
        /// 获取ConsultRecordBusinessDmn单例（线程安全的单例）
        /// </summary>
        public static ConsultRecordBusinessDmn Instance
        {
            get
            {
                lock (SyncRoot)
                {
                    if (instance == null)
                    {
                        instance = new ConsultRecordBusinessDmn();
                        GlobalCacheDataMng.Instance.AddData(instance);
                    }
                }
                return instance;
            }
        }
        /// <summary>
        /// 问诊记录数据
        /// </summary>
        private ConsultRecordData recordData;

        /// <summary>
        /// 获取或设置问诊记录数据
        /// </summary>
        public ConsultRecordData RecordData
        {
            get {

                // Lazy creation here means a record is built on first read even if nothing was
                // ever assigned, so a cleared record looks the same as one that was never set.
                if (recordData==null)
                {
                    recordData= new ConsultRecordData();
                }
                return recordData; }
            set { recordData = value; }
        }

        public void Clear()
        {
            AnyRedrectModeClear();
        }
        public void AnyRedrectModeClear()
        {
            // Goes through the setter, so the record is dropped now, and the getter puts a new
            // empty one in its place on the next access.
            RecordData = null;
        }
    }
    [DataContractAttribute()]
    public class ConsultRecordData
    {
        [DataMember()]
        public string code { set; get; } = "";
    }
}
