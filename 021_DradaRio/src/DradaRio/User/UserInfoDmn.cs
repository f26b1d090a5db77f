/*
 * Holds the data of the person currently using the kiosk as one shared instance. This covers login
 * phone and channel, identity and card details, WeChat identity, nickname and avatar, and scanned
 * facts such as age, sex, weight and a case record. StartNewBusiness marks the session valid, and
 * Clear, which also fulfils IFTClear, wipes it back to start-up values. On first creation the
 * instance registers itself with GlobalCacheDataMng, so that manager holds a reference to it.
 */
using SyreTia.DataDefine;
using DradaRio.CacheManager;
using System.Windows.Media.Imaging;

namespace DradaRio.User
{
    /// <summary>
    /// 用户
    /// </summary>
    public class UserInfoDmn : IFTClear
    {
        /// <summary>
        /// 当前登录登出标识位
        /// </summary>
        public static int kUserValidate = 0;

        /// <summary>
        /// 登录电话号码
        /// </summary>
        public string MobilePhoneNo { get; set; }

        /// <summary>
        /// 登录渠道
        /// </summary>
        private int _loginChannel = 0;
        /// <summary>
        /// 登录渠道
        /// </summary>
        public int LoginChannel
        {
            get
            {
                return _loginChannel;
            }

            set
            {
                _loginChannel = value;
            }
        }

        /// <summary>
        /// 对PatientInfo的深度封装，方便写更少的代码
        /// </summary>
        private bool isValid = false;
        /// <summary>
        /// 是否已经登录
        /// </summary>
        public bool IsValid
        {
            // Only StartNewBusiness sets this true and only Clear sets it back. Nothing else
            // writes isValid.
            get
            {
                return this.isValid;
            }
        }

        #region 基础信息，下次业务前自然保留，完全手动清除
        /// <summary>
        /// 用户姓名
        /// </summary>
        private string _ftId;
        /// <summary>
        /// 用户姓名
        /// </summary>
        public string ftId
        {
            // ftId is not reset by Clear, so it carries over between sessions until it is
            // overwritten.
            get
            {
                return this._ftId;
            }
            set
            {
                this._ftId = value;
            }
        }
        /// <summary>
        /// 用户姓名
        /// </summary>
        private string _custName;

        /// <summary>
        /// 用户姓名
        /// </summary>
        public string custName
        {
            get
            {
                return _custName;
            }
            set
            {
                _custName = value;
            }
        }
        /// <summary>
        /// 身份证
        /// </summary>
        private string _IDCardNo;
        /// <summary>
        /// 身份证
        /// </summary>
        public string IDCardNo
        {
            get
            {
                return this._IDCardNo;
            }
            set
            {
                this._IDCardNo = value;
            }
        }

        /// <summary>
        /// 社保卡号
        /// </summary>
        public string SSCardNo { get; set; }

        /// <summary>
        /// 电子健康码
        /// </summary>
        public string ElectronicCardNo { get; set; }

        /// <summary>
        /// 卡类型 0 身份证 1 医保卡 2 病历号 3 社保卡
        /// </summary>
        private int _cardType;
        /// <summary>
        /// 卡类型 0 身份证 1 医保卡 2 病历号 3 社保卡
        /// </summary>
        public int cardType
        {
            get
            {
                return this._cardType;
            }
            set
            {
                this._cardType = value;
            }
        }

        /// <summary>
        /// 就诊卡图片
        /// </summary>
        private string _cardPicUrl;
        /// <summary>
        /// 就诊卡图片
        /// </summary>
        public string cardPicUrl
        {
            get
            {
                return _cardPicUrl;
            }

            set
            {
                _cardPicUrl = value;
            }
        }

        #endregion

        #region 微信登录信息
        /// <summary>
        /// 用户ID
        /// </summary>
        private string _openId;
        /// <summary>
        /// 用户ID
        /// </summary>
        public string openId
        {
            get
            {
                // A null openId, including the initial state, reads as an empty string. Setting
                // null stores null, which is converted again on the next read.
                if (this._openId == null)
                {
                    this._openId = "";
                }
                return this._openId;
            }
            set
            {
                this._openId = value;
            }
        }
        /// <summary>
        /// 新生儿日龄 0<= value, -1 = 新生儿, -2 = 不是新生儿
        /// </summary>
        private int dayMonthNum = -1;

        /// <summary>
        /// Starts at -1 and Clear restores -1, not 0.
        /// </summary>
        public int DayMonthNum
        {
            get
            {
                return this.dayMonthNum;
            }
            set
            {
                this.dayMonthNum = value;
            }
        }
        /// <summary>
        /// 微信昵称
        /// </summary>
        private string _nickName;
        /// <summary>
        /// 微信昵称
        /// </summary>
        public string nickName
        {
            get
            {
                return _nickName;
            }

            set
            {
                _nickName = value;
            }
        }
        /// <summary>
        /// 微信头像
        /// </summary>
        private BitmapImage _avatar;
        /// <summary>
        /// 微信头像
        /// </summary>
        public BitmapImage avatar
        {
            get
            {
                return _avatar;
            }

            set
            {
                _avatar = value;
            }
        }
        #endregion

        #region 微信和本地都会扫的信息

        /// <summary>
        /// 是否已经完成扫描，
        /// </summary>
        private bool isScaned = false;
        /// <summary>
        /// 是否已经完成扫描
        /// </summary>
        public bool IsScaned
        {
            get
            {
                return this.isScaned;
            }
            set
            {
                this.isScaned = value;
            }
        }
        /// <summary>
        /// 年龄
        /// </summary>
        private int age = 0;

        /// <summary>
        /// 年龄
        /// </summary>
        public int Age
        {
            get
            {
                return age;
            }
            set
            {
                age = value;
            }
        }

        /// <summary>
        /// 月龄
        /// </summary>
        public string AgeMonth { get; set; }

        /// <summary>
        /// 性别
        /// </summary>
        private int sex = 0;

        /// <summary>
        /// 性别
        /// </summary>
        public int Sex
        {
            get
            {
                return sex;
            }
            set
            {
                sex = value;
            }
        }

        /// <summary>
        /// 体重
        /// </summary>
        private double weight = 0;

        /// <summary>
        /// 体重
        /// </summary>
        public double Weight
        {
            get
            {
                return weight;
            }
            set
            {
                weight = value;
            }
        }

        /// <summary>
        /// 病历信息，程序没有就医卡，也弄到这里来
        /// </summary>
        public CaseInfo caseInfo { get; set; }

        #endregion
        /// <summary>
        /// 自单例模式
        /// </summary>
        private static UserInfoDmn instance;

        /// <summary>
        /// 加锁为了线程安全
        /// </summary>
        private static object SyncRoot = new object();

        /// <summary>
        /// 单例
        /// </summary>
        public static UserInfoDmn Instance
        {
            get
            {
                lock (SyncRoot)
                {
                    if (instance == null)
                    {
                        // Creation and registration with GlobalCacheDataMng happen together under
                        // the lock, so the singleton is registered only once.
                        System.Threading.Interlocked.CompareExchange(ref instance, new UserInfoDmn(), null);
                        GlobalCacheDataMng.Instance.AddData(instance);
                    }
                }
                return instance;
            }
        }

        /// <summary>
        /// 开始
        /// </summary>
        public void StartNewBusiness()
        {
            // Only raises the valid flag and clears nothing. Data from an earlier session stays
            // unless Clear ran before this.
            this.isValid = true;
        }

        /// <summary>
        /// 清除
        /// </summary>
        public void Clear()
        {
            // Resets the session fields but leaves ftId and the static kUserValidate untouched.
            this.MobilePhoneNo = null;
            this._loginChannel = 0;
            this.isValid = false;

            // Text fields become empty strings, except MobilePhoneNo and AgeMonth, which become
            // null.
            openId = "";
            nickName = "";

            custName = "";
            avatar = null;
            IDCardNo = "";
            SSCardNo = "";
            ElectronicCardNo = "";

            // A new instance starts at 0, but cardType becomes -1 here. After a clear no card type
            // is selected, not even 0 for an ID card.
            cardType = -1;
            cardPicUrl = "";

            this.isScaned = false;
            this.dayMonthNum = -1;
            this.age = 0;
            this.AgeMonth = null;
            this.sex = 0;
            this.weight = 0;
            this.caseInfo = null;
        }

        /// <summary>
        /// 任何重新开始办理自助机业务的时候，都要调用这里
        /// </summary>
        public void AnyRedrectModeClear()
        {
            // Delegates entirely to Clear, so both leave the object in the same state.
            this.Clear();
        }
    }
}
