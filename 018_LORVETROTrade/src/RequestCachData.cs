/*
 * Holds per-app request context, such as store, region, chain and token identifiers, in one shared
 * object reached through Instance. Most string properties load lazily from app configuration on
 * first read and cache the value in a backing field. A null or empty field makes the next read
 * query the configuration again. Only the chainId and chainName setters write back to
 * configuration and raise change notifications, so bound views see just those two updates.
 * storeIDLong and getCorrectMacOrDefault derive their values from other members instead of storing
 * their own.
 */
using GalaSoft.MvvmLight;
namespace LORVETRO.Trade
{
    /// <summary>
    /// 请求交易需缓存的数据
    /// 如门店ID、TokenId
    /// </summary>
    public class RequestCachData : ObservableObject
    {
        /// <summary>
        /// Unlike the store fields below, MacId has no configuration fallback and stays null until
        /// assigned.
        /// </summary>
        public string MacId { get; set; }

        private string _storeName;

        /// <summary>
        /// 门店名称
        /// </summary>
        public string storeName
        {
            get {
                // If the configured value is missing or empty, the cache stays empty, so every
                // read repeats the configuration lookup.
                if (string.IsNullOrEmpty(_storeName))
                {
                    _storeName = SyreTia.Utility.AppConfigSetting.GetValue("storeName");
                }

                return _storeName;
            }
            set { _storeName = value; }
        }
        private string _storeAddress;

        /// <summary>
        /// 门店地址
        /// </summary>
        public string storeAddress
        {
            get
            {
                if (string.IsNullOrEmpty(_storeAddress))
                {
                    _storeAddress = SyreTia.Utility.AppConfigSetting.GetValue("storeAddress");
                }

                return _storeAddress;
            }
            set { _storeAddress = value; }
        }

        private string _storeTel;

        /// <summary>
        /// 门店电话
        /// </summary>
        public string storeTel
        {
            get
            {
                if (string.IsNullOrEmpty(_storeTel))
                {
                    _storeTel = SyreTia.Utility.AppConfigSetting.GetValue("storeTel");
                }

                return _storeTel;
            }
            set { _storeTel = value; }
        }


        private string _regionId;

        /// <summary>
        /// 区域ID
        /// the regionId of store
        /// </summary>
        public string regionId
        {
            get {
                if (string.IsNullOrEmpty(_regionId))
                {
                    _regionId = SyreTia.Utility.AppConfigSetting.GetValue("regionId");
                }

                return _regionId;
            }
            set { _regionId = value; }
        }

        private string _store_id;

        /// <summary>
        /// 门店ID
        /// the storeId of this app
        /// </summary>
        public string storeID
        {
            get
            {
                // Assigning null or empty through the setter makes the next read fall back to the
                // configured "storeID" value.
                if (string.IsNullOrEmpty(_store_id))
                {
                    _store_id = SyreTia.Utility.AppConfigSetting.GetValue("storeID");
                }

                return _store_id;
            }
            set { _store_id = value; }
        }

        public long storeIDLong {
            get {
                long storeIdLong = 0;
                // Reading storeID here can trigger its configuration load. For example, "1024"
                // gives 1024, while "12a" fails TryParse, which leaves 0.
                if (!string.IsNullOrEmpty(storeID))
                {
                    long.TryParse(storeID, out storeIdLong);
                }

                return storeIdLong;
            }
            // Writes through the storeID setter, so 1024 is kept as the string "1024" but is not
            // persisted to configuration.
            set { storeID = value.ToString(); }
        }

        private string _tokenId;

        /// <summary>
        /// the tokenId of this app
        /// </summary>
        public string tokenId {
            get
            {
                if (string.IsNullOrEmpty(_tokenId))
                {
                    _tokenId = SyreTia.Utility.AppConfigSetting.GetValue("tokenID");
                }

                return _tokenId;
            }
            set { _tokenId = value; }
        }

        private string _version;
        /// <summary>
        /// the version of this app
        /// </summary>
        public string version
        {
            get
            {
                if (string.IsNullOrEmpty(_version))
                {
                    return (_version = System.Reflection.Assembly.GetEntryAssembly().GetName().Version.ToString());
                }

                return _version;
            }
            set { _version = value; }
        }

        private string _chainId;
        /// <summary>
        /// 连锁店编号
        /// </summary>
        public string chainId {
            get {
                if (string.IsNullOrEmpty(_chainId)) {
                    _chainId = SyreTia.Utility.AppConfigSetting.GetValue("chainId");
                }
                return _chainId;
            }
            set {
                // The setter assigns the field, persists the value to configuration, and then
                // notifies listeners, so later reads in a new process see the new value.
                _chainId = value;
                SyreTia.Utility.AppConfigSetting.SetValue("chainId",value);
                RaisePropertyChanged(() => chainId);
            }
        }

        private string _chainName;
        /// <summary>
        /// 连锁店名称
        /// </summary>
        public string chainName {
            get {
                if (string.IsNullOrEmpty(_chainName))
                {
                    _chainName = SyreTia.Utility.AppConfigSetting.GetValue("chainName");
                }
                return _chainName;
            }
            set {
                _chainName = value;
                SyreTia.Utility.AppConfigSetting.SetValue("chainName", value);
                RaisePropertyChanged(() => chainName);
            }
        }

        #region 签名所需的公司基本的信息
        /// <summary>
        /// 发布的口味 ，DEFAULT、JD等
        /// </summary>
        public string flavor { get; set; }
        /// <summary>
        /// 发布口味所对应的服务的编号
        /// </summary>
        public string serviceId { get; set; }
        #endregion

        /// <summary>
        /// 获取正确的mac或默认值
        /// </summary>
        /// <param name="defaultValue"></param>
        /// <returns></returns>
        public string getCorrectMacOrDefault(string defaultValue="")
        {
            // Checks the shared instance's MacId rather than this object's, and returns
            // defaultValue (empty by default) when the format check fails.
            if (!SyreTia.Utility.MACHelper.IsCorrectFormat(Instance.MacId))
            {
                return defaultValue;
            }
            return Instance.MacId;
        }
        public string OS { get; set; } = "Windows";
        /// <summary>
        /// The constructor is private, so code outside the class reaches the object only through
        /// Instance.
        /// </summary>
        private RequestCachData()
        {
        }

        static RequestCachData()
        {
        }

        private static RequestCachData _Instance;

        public static RequestCachData Instance
        {
            get
            {
                if (_Instance == null)
                {
                    // Atomically stores the new object only if _Instance is still null. When
                    // threads race, each may build one, but only the first stored is kept and
                    // returned to all of them.
                    System.Threading.Interlocked.CompareExchange(ref _Instance, new RequestCachData(), null);
                }
                return _Instance;
            }
        }
    }
}
