/*
 * A singleton that maps keys to branding strings, either image paths or display texts. Call
 * InitPic with a variant number first: it clears the map and refills it for variant 0, 1, 2 or 5.
 * Any other number leaves the map empty. GetPicUrl then looks up a key and returns an empty string
 * when the key is absent. The keys are the string values of LogoPicKey's static fields, so both
 * the producer and the consumers must use the same field rather than literal text.
 */
using System.Collections.Generic;

namespace DradaRio
{
    public class AppDmn
    {
        static object SyncRoot = new object();
        private static AppDmn instance;
        /// <summary>
        /// The lock makes sure only one instance is created, even when threads race on first
        /// access. The CompareExchange inside the lock only assigns when the field is still null.
        /// </summary>
        public static AppDmn Instance
        {
            get
            {
                lock (SyncRoot)
                {
                    if (instance == null)
                    {
                        System.Threading.Interlocked.CompareExchange(ref instance, new AppDmn(), null);
                    }
                }
                return instance;
            }
        }

        /// <summary>
        /// Shared, mutable and public: any caller can change the entries without going through
        /// InitPic. It holds relative image paths and plain display strings side by side.
        /// </summary>
        public Dictionary<string, string> kNormalPic = new Dictionary<string, string>();
        /// <summary>
        /// Variants 0, 1 and 2 each fill a full set of keys. Variant 5 sets only ListPageLogo, so
        /// every other key returns "" from GetPicUrl. Unknown numbers leave the map empty.
        /// </summary>
        public void InitPic(int type)
        {
            // Dictionary.Add throws on a duplicate key. Clearing first is what lets InitPic be
            // called again, for example to switch variants, without an ArgumentException.
            kNormalPic.Clear();
            if (type == 1) 
            {
                // Variant 1 adds no AboutPageLogoText entry, so GetPicUrl returns "" for that key
                // under this variant.
                kNormalPic.Add(LogoPicKey.LoginPageLogo, "/gyy_logo/guiyiyun.png");
                kNormalPic.Add(LogoPicKey.LoginPageLogoTitle, "/gyy_logo/logo_title.png");
                kNormalPic.Add(LogoPicKey.ListPageLogo, "/gyy_logo/logo2.png");
                kNormalPic.Add(LogoPicKey.ListPageQr, "/gyy_logo/qr.png");
                kNormalPic.Add(LogoPicKey.EvaluatePageQr, "/gyy_logo/qr2.png");
                kNormalPic.Add(LogoPicKey.AboutPageLogo, "/gyy_logo/guanyu.png");
                kNormalPic.Add(LogoPicKey.AboutPageBigLogo, "/gyy_logo/logoda.png");
                kNormalPic.Add(LogoPicKey.AboutPageQr, "/gyy_logo/qr2.png");
                kNormalPic.Add(LogoPicKey.DrugStorePageLogo, "/gyy_logo/small_back.png");
                kNormalPic.Add(LogoPicKey.CheckRecipeBackgroud, "/gyy_logo/back_qrcode.png");
               
                // From here on the values are display texts, not paths, but they are stored in the
                // same map under the same lookup.
                kNormalPic.Add(LogoPicKey.EvaluatePageTips, "悦诊通医生推荐");
                kNormalPic.Add(LogoPicKey.EvaluatePageDownTips, "扫描二维码下载“悦诊通APP”|在家免费视频看医生");
                kNormalPic.Add(LogoPicKey.EvaluatePageTitle, "  悦诊通APP");
                kNormalPic.Add(LogoPicKey.AboutPageTips, "关于悦诊通");
                kNormalPic.Add(LogoPicKey.AboutPageCompany, "");
                kNormalPic.Add(LogoPicKey.AboutPageCompanyAddr, "地址： 示例市示例路1号示例大厦");
                kNormalPic.Add(LogoPicKey.DrugStorePageTips, "  我的悦诊通");
                kNormalPic.Add(LogoPicKey.AboutPageTelephone, "服务热线：13800000000");
                kNormalPic.Add(LogoPicKey.QrcodeTitle, "悦诊通APP");
            }
            else if (type == 0) 
            {
                // Variant 0 uses the shared normal_logo folder for most images. Its ListPageLogo
                // and CheckRecipeBackgroud paths point to other folders.
                kNormalPic.Add(LogoPicKey.LoginPageLogo, "/normal_logo/logo.png");
                kNormalPic.Add(LogoPicKey.LoginPageLogoTitle, "/normal_logo/logo_title.png");
                kNormalPic.Add(LogoPicKey.ListPageLogo, "/Home/Image/chain_default_avatar.png");
                kNormalPic.Add(LogoPicKey.ListPageQr, "/normal_logo/list_erweima.png");
                kNormalPic.Add(LogoPicKey.EvaluatePageQr, "/normal_logo/166erweima.png");
                kNormalPic.Add(LogoPicKey.AboutPageLogo, "/normal_logo/guanyu.png");
                kNormalPic.Add(LogoPicKey.AboutPageBigLogo, "/normal_logo/wwz1.png");
                kNormalPic.Add(LogoPicKey.AboutPageLogoText, "/normal_logo/wwz2.png");
                kNormalPic.Add(LogoPicKey.AboutPageQr, "/normal_logo/erweima.png");
                kNormalPic.Add(LogoPicKey.DrugStorePageLogo, "/normal_logo/small_back.png");
                kNormalPic.Add(LogoPicKey.CheckRecipeBackgroud, "/pic/back_qrcode.png");

                kNormalPic.Add(LogoPicKey.EvaluatePageTips, "医生推荐");
                kNormalPic.Add(LogoPicKey.EvaluatePageDownTips ,"扫描二维码下载“APP”|在家免费视频看医生");
                kNormalPic.Add(LogoPicKey.EvaluatePageTitle, "  问诊APP");
                kNormalPic.Add(LogoPicKey.AboutPageTips, "");
                kNormalPic.Add(LogoPicKey.AboutPageCompany, "");
                kNormalPic.Add(LogoPicKey.AboutPageCompanyAddr, "地址： 示例市示例区示例路");
                kNormalPic.Add(LogoPicKey.DrugStorePageTips, "  ");
                kNormalPic.Add(LogoPicKey.AboutPageTelephone, "服务热线：400-000-0000");
                kNormalPic.Add(LogoPicKey.QrcodeTitle, "");
            }
            else if (type == 2)
            {
                // Variant 2 shares the login and about images with variant 0, but takes its list,
                // drug-store and recipe images from its own folder. DrugStorePageLogo and
                // CheckRecipeBackgroud point to the same file.
                kNormalPic.Add(LogoPicKey.LoginPageLogo, "/normal_logo/logo.png");
                kNormalPic.Add(LogoPicKey.LoginPageLogoTitle, "/normal_logo/logo_title.png");
                kNormalPic.Add(LogoPicKey.ListPageLogo, "/gzt_logo/logo.png");
                kNormalPic.Add(LogoPicKey.ListPageQr, "/gzt_logo/qrcode.png");
                kNormalPic.Add(LogoPicKey.EvaluatePageQr, "/normal_logo/166erweima.png");
                kNormalPic.Add(LogoPicKey.AboutPageLogo, "/normal_logo/guanyu.png");
                kNormalPic.Add(LogoPicKey.AboutPageBigLogo, "/normal_logo/wwz1.png");
                kNormalPic.Add(LogoPicKey.AboutPageLogoText, "/normal_logo/wwz2.png");
                kNormalPic.Add(LogoPicKey.AboutPageQr, "/normal_logo/erweima.png");
                kNormalPic.Add(LogoPicKey.DrugStorePageLogo, "/gzt_logo/back_qrcode.png");
                kNormalPic.Add(LogoPicKey.CheckRecipeBackgroud, "/gzt_logo/back_qrcode.png");

                kNormalPic.Add(LogoPicKey.EvaluatePageTips, "推荐");
                kNormalPic.Add(LogoPicKey.EvaluatePageDownTips, "扫描关注青禾堂微信公众号");
                kNormalPic.Add(LogoPicKey.EvaluatePageTitle, "  青禾堂");
                kNormalPic.Add(LogoPicKey.AboutPageTips, "关于青禾堂");
                kNormalPic.Add(LogoPicKey.AboutPageCompany, "");
                kNormalPic.Add(LogoPicKey.AboutPageCompanyAddr, "地址： 示例市示例区示例路");
                kNormalPic.Add(LogoPicKey.DrugStorePageTips, "  我的青禾堂");
                kNormalPic.Add(LogoPicKey.AboutPageTelephone, "服务热线：400-000-0000");
                kNormalPic.Add(LogoPicKey.QrcodeTitle, "青禾堂");
            }
            else if (type == 5)
            {
                // Only one key is filled here. Callers asking for anything else get the
                // empty-string fallback.
                kNormalPic.Add(LogoPicKey.ListPageLogo, "/Image/WanHe_logo/logo2.png");
            }
        }

        /// <summary>
        /// Returns "" both for a missing key and for keys whose stored text is empty, such as
        /// AboutPageCompany. Callers cannot tell the two cases apart. A null Key makes ContainsKey
        /// throw.
        /// </summary>
        public string GetPicUrl(string Key)
        {
            if (kNormalPic.ContainsKey(Key))
            {
                return kNormalPic[Key];
            }
            else
            {
                return "";
            }
        }
    }

    /// <summary>
    /// nuic关联的字段  
    /// </summary>
    public class LogoPicKey
    {
        #region 登录
        /// <summary>
        /// These fields are public and not readonly. Reassigning one after InitPic has run would
        /// make lookups miss entries already stored under the old text.
        /// </summary>
        public static string LoginPageLogo = "login_page_logo";
        //登录logo大图
        public static string LoginPageLogoTitle = "login_page_logo_title";
        //登录logotitle大图
        #endregion
        #region 列表
        public static string ListPageLogo = "list_page_logo";
        public static string ListPageQr = "list_page_qr";
        #endregion

        #region 医生推荐
        public static string EvaluatePageQr = "evaluate_page_qr";
        public static string EvaluatePageTitle = "evaluate_page_title";
        public static string EvaluatePageTips = "evaluate_page_tips";
        public static string EvaluatePageDownTips = "evaluate_page_down_tips";
        #endregion 

        #region 关于
        public static string AboutPageLogo = "about_page_logo";
        public static string AboutPageBigLogo = "about_page_big_logo";
        /// <summary>
        /// Only variants 0 and 2 store a value for this key.
        /// </summary>
        public static string AboutPageLogoText = "about_page_logo_text";
        public static string AboutPageQr = "about_page_qr";
        public static string AboutPageTips = "about_page_tips";
        public static string AboutPageCompany = "about_page_company";
        public static string AboutPageCompanyAddr = "about_page_company_addr";
        public static string AboutPageTelephone = "about_page_telephone";
        #endregion

        #region 药
        public static string DrugStorePageLogo = "drug_store_page_logo";
        public static string DrugStorePageTips = "drug_store_page_tips";
        #endregion
        #region 药
        public static string CheckRecipeBackgroud = "check_recipe_background";
        #endregion
        /// <summary>
        /// Defined outside the regions but filled by variants 0, 1 and 2. Variant 0 stores an empty
        /// string for it.
        /// </summary>
        public static string QrcodeTitle = "qrcode_title";
       
    }
}
