/*
 * Asks an update endpoint for the latest version of a program through one shared APPMWebService
 * instance. GetLatestVersion posts the program type, store and account to the given URL, returns
 * the version and message through ref parameters, and returns the server's result code.
 */
using System;
using Updater.Entity.Trade.APPMWebService;
using Version = Updater.Entity.Trade.APPMWebService.Version;

namespace Updater
{
    public class APPMWebService
    {
        #region 变量定义

        /// <summary>
        /// API的地址
        /// </summary>
        public string sBaseUrl = "";

        /// <summary>
        /// token
        /// </summary>
        private string tokenId = "";

        /// <summary>
        /// Http
        /// </summary>
        private HttpWebService web = new HttpWebService();

        private static APPMWebService instance;

        /// <summary>
        /// The instance is created on the first call and reused afterwards.
        /// </summary>
        public static APPMWebService GetInstance()
        {
            if (instance == null)
            {
                instance = new APPMWebService();
            }

            return instance;
        }

        #endregion

        /// <summary>
        /// 获取当前版本信息接口
        /// </summary>
        public int GetLatestVersion(string updateUrl,string programType, long storeId, string doctAcct, ref Version version, ref string error)
        {
            try
            {
                //版本信息入参
                VersionParam param = new VersionParam();
                //类型 0：PC 端，1：PDA 端
                param.type = Convert.ToInt32(programType);
                //门店编号
                param.storeId = storeId;
                //医师账户
                param.account = doctAcct;
                //Result
                Result<Version> ret = null;

                //获取升级版本信息
                web.PostHttpData(updateUrl, param, ref ret, 15000);

                //提示信息
                error = ret?.msg;//这个错误信息是弹窗的错误信息

                //返回对象信息
                version = (ret.resultObject == null ? ret.result : ret.resultObject);

                //返回操作结果：0：成功 ，-1：失败
                return Convert.ToInt32(ret.resultCode);
            }
            catch(Exception ex)
            {
                // Every failure surfaces as this one exception, with the cause kept as its inner
                // exception.
                throw new Exception("调用获取升级版本信息接口失败", ex);
            }
        }
    }
}
