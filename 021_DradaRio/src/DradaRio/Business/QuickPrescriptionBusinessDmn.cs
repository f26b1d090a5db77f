/*
 * Keeps three things in one shared object: the quick-prescription data a doctor built, the WeChat
 * callback data, and patient info derived from the prescription data. CustomInfo is derived
 * lazily. The first read while it is empty and prescription data exists turns that data into
 * display text and caches the result. Clearing drops all three, so the next CustomInfo read
 * rebuilds from whatever prescription data is set by then.
 */
using SyreTia.DataDefine;
using SyreTia.DataDefine.Entity.Drug;
using SyreTia.Log;
using SyreTia.Utility;
using DradaRio.CacheManager;
using DradaRio.Store;
using DradaRio.SysPara;
using DradaRio.User;
using LORVETRO.Trade.Interface;
using System.Threading;

namespace DradaRio.Business
{
    public class QuickPrescriptionBusinessDmn : IFTClear
    {
        private static QuickPrescriptionBusinessDmn instance;

        private static object SyncRoot = new object();

        private QuickPrescriptionData<PcDrug> quickPrescriptionData;

        private WeChatCallBackData<QuickPrescriptionData<PcDrug>> wechatCallBackData;

        private QuickPrescriptionCustomInfo customInfo;

        public static QuickPrescriptionBusinessDmn Instance
        {
            get
            {

                // Created under the lock on the first read and registered once with
                // GlobalCacheDataMng.
                lock (SyncRoot)
                {
                    if (instance == null)
                    {

                        Interlocked.CompareExchange(ref instance, new QuickPrescriptionBusinessDmn(), null);
                        GlobalCacheDataMng.Instance.AddData(instance);
                    }
                }

                return instance;
            }
        }

        /// <summary>
        /// 问诊医生生成的处方信息，例如药品信息，用法，频率等信息，不包含病人个人信息
        /// </summary>
        public QuickPrescriptionData<PcDrug> QuickPrescriptionData
        {
            get
            {
                return quickPrescriptionData;
            }

            set
            {
                // Replacing the data does not refresh an already cached CustomInfo; that is
                // rebuilt only after customInfo becomes null again.
                quickPrescriptionData = value;
            }
        }

        /// <summary>
        /// 微信回传的信息，根据这个，问诊医生才能真正生成处方信息
        /// </summary>
        public WeChatCallBackData<QuickPrescriptionData<PcDrug>> WechatCallBackData
        {
            get
            {
                return wechatCallBackData;
            }

            set
            {
                wechatCallBackData = value;
            }
        }

        /// <summary>
        /// 快速模式常规处方信息中问诊医生端的病人信息
        /// 微信回传的信息中病人信息，是在添加微信的时候写到微信中的患者基本信息
        /// 在快速处方服务中要展示医生写的患者信息
        /// </summary>
        public QuickPrescriptionCustomInfo CustomInfo
        {
            get
            {
                // Returns null when neither customInfo nor prescription data is set. Assigning
                // null through the setter makes the next read rebuild from the data.
                if (customInfo == null && quickPrescriptionData!=null)
                {
                    customInfo = dataToCustominfo(quickPrescriptionData);

                }
                return customInfo;
            }

            set
            {
                customInfo = value;
            }
        }

        private QuickPrescriptionCustomInfo dataToCustominfo(QuickPrescriptionData<PcDrug> data)
        {
            QuickPrescriptionCustomInfo customInfo = new QuickPrescriptionCustomInfo(); 
            // Age in months comes from the user info, parsed as a double; if it does not parse,
            // the new object's own starting custMonth is kept.
            customInfo.custMonth = NumberConvertHelper.StringToDouble(UserInfoDmn.Instance.AgeMonth,customInfo.custMonth);
            // For ADRs, allergy and history, a flag of 1 selects the doctor's typed text and any
            // other value gives "无". Below, kidney and liver map 1 to "异常" and everything else to
            // "正常".
            customInfo.ADRs = data.ADRs == 1 ? data.ADRsTxt : "无";
            customInfo.allergy = data.allergy == 1 ? data.allergyTxt : "无";
            customInfo.history = data.history == 1 ? data.historyTxt : "无";
            customInfo.isUsed = data.isUsed == 1 ? "是" : "否";
            customInfo.kidney = data.kidney == 1 ? "异常" : "正常";
            customInfo.liver = data.liver == 1? "异常":"正常";
            // A pregnancy label is chosen only when pregnant is 1 and pregnantType is 1, 2 or 3.
            // For example, pregnant 1 with type 4, or pregnant 0 with type 2, both give "无".
            if (data.pregnant == 1)
            {
                if (data.pregnantType == 1)
                {
                    customInfo.pregnant = "怀孕";
                }
                else if (data.pregnantType == 2)
                {
                    customInfo.pregnant = "备孕";
                }
                else if (data.pregnantType ==3)
                {
                    customInfo.pregnant = "哺乳";
                }
                else
                {
                    customInfo.pregnant = "无";
                }
            }
            else
            {
                customInfo.pregnant = "无";
            }

            customInfo.desc = data.desc;
            customInfo.wxDiags = data.wxDiags;
            return customInfo;
        }

        public void Clear()
        {
            AnyRedrectModeClear();
        }

        public void AnyRedrectModeClear()
        {
            // Two fields are written directly and the callback data goes through its plain setter;
            // all three end up null.
            quickPrescriptionData = null;
            customInfo = null;
            WechatCallBackData = null;
        }
    }
}
