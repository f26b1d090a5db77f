/*
 * Builds, caches and hands out QR code images for a set of business keys, and copies data returned
 * by a scan into shared application singletons. GetQrcodeData serves a cached entry while it is
 * successful and unexpired. Otherwise it does what UpdateQrcodeData always does: it asks
 * GetQrcodeDatacontext for a request and a handler, runs the handler, and caches the result only
 * when Code is 0 and an image exists. Each handler calls a trade service through ExcTrade and maps
 * the response code and message into a QrcodeData. It then turns the returned URL into an image
 * with CreateImageByUrl and sets an expiration time. ParseScanQrcodeData dispatches scan payloads
 * by runtime type to parse methods, which write patient, doctor, store, prescription and insurance
 * fields into other domain singletons.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Media;
using LORVETRO.APP.IocFactory;
using SyreTia.Log;
using SyreTia.Utility;
using LORVETRO.Trade.Interface;
using SyreTia.DataDefine.Entity;
using SyreTia.DataDefine.Entity.Drug;
using LORVETRO.Trade.WeChatSer.Entries;
using System.Windows;
using DradaRio.Business;
using DradaRio.SysPara;
using DradaRio.Prescription;
using System.Threading;
using GalaSoft.MvvmLight.Threading;
using System.Windows.Threading;
using System.Windows.Media.Imaging;
using System.Xml.Linq;
using GalaSoft.MvvmLight.Messaging;
using DradaRio.Store;
using DradaRio.User;
using DradaRio.Doctor;
using DradaRio.Drug;
using LORVETRO.Trade;

namespace DradaRio
{
    /// <summary>
    /// 二维码域
    /// </summary>
    public class QrCodeDmn
    {
        /// <summary>
        /// 构造函数
        /// </summary>
        public QrCodeDmn()
        {
        }

        //只包含一个线程的静态锁
        //确保进行初始化操作的时候不会被其他线程打断
        private static object SyncRoot = new object();

        /// <summary>
        /// 静态实例
        /// </summary>
        private static QrCodeDmn instance;

        /// <summary>
        /// 静态实例
        /// </summary>
        public static QrCodeDmn Instance
        {
            get
            {
//双重锁定以提高性能
                if (instance == null)
                {
                    // Only reached while no instance exists yet; SyncRoot makes threads that
                    // arrive at the same moment wait here one at a time.
                    lock (SyncRoot)
                    {
                        // Tested again inside the lock because a thread that waited may find that
                        // another thread has already created the instance. CompareExchange then
                        // stores the new object only if the field is still null.
                        if (instance == null)
                        {
                            //调用构造函数实例化
                            System.Threading.Interlocked.CompareExchange(ref instance, new QrCodeDmn(), null);
                        }
                    }
                }

                return instance;
            }
        }

        /// <summary>
        /// 二维码图片地址
        /// </summary>
        public string KQrCode { get; set; } = string.Empty;

        // 二维码标题
        public string kQrTitle = string.Empty;

        /// <summary>
        /// 二维码数据源
        /// </summary>
        private Dictionary<QrcodeKey, QrcodeData> qrCodeDatas = new Dictionary<QrcodeKey, QrcodeData>();

        /// <summary>
        /// 生成二维码图片并更新存储的数据缓存
        /// </summary>
        /// <param name="key">业务key</param>
        /// <param name="param">业务字典参数</param>
        public QrcodeData UpdateQrcodeData(QrcodeKey key, object param)
        {
            // Null stays the answer when no context or handler can be built. A thrown exception
            // becomes a QrcodeData with Code -1 carrying the exception message, so nothing
            // propagates to the caller.
            QrcodeData result = null;
            try
            {
                // Unlike GetQrcodeData, this ignores any cached entry and always runs the handler
                // again, forcing a fresh code for the key.
                var datacontext = GetQrcodeDatacontext(key, param);

                // A context without a handler or param means the key has no generation path. For
                // example, ShanDongMedicalInsurance called with a null param gets a handler but no
                // param, so it returns null here.
                if (datacontext == null || datacontext.handle == null || datacontext.param == null)
                    return null;

                //需要创建生成二维码的业务实现
                result = datacontext.handle(datacontext);

                // Only a successful result that has an image replaces the cache entry; a failed
                // attempt is returned to the caller and the previous entry stays cached.
                if (result != null && result.Code == 0 && result.Image != null)
                {
                    //如果生成二维码信息正取，删除原有的，加入最新的
                    qrCodeDatas.Remove(key);
                    // Remove comes first because Dictionary.Add throws when the key already
                    // exists.
                    qrCodeDatas.Add(key, result);
                }
            }
            catch (Exception exception)
            {
                // Any exception from context building, the handler or the cache update ends here
                // with Code -1.
                result = new QrcodeData(-1);
                result.Message = exception.Message;
            }
            return result;
        }

        /// <summary>
        /// 根据指定url地址生成二维码封装成图片对象返回
        /// </summary>
        /// <param name="url">url地址</param>
        /// <returns>图片对象</returns>
        public ImageSource CreateImageByUrl(string url, QrcodeDatacontext datacontext)
        {
            // Assigned inside the dispatcher lambdas and read after each Invoke returns.
            ImageSource result = null;

            // With no URL or context there is nothing to render, so null is returned without any
            // attempt.
            if (string.IsNullOrEmpty(url) || datacontext == null) return null;

            // Up to three attempts; the loop stops at the first non-null image.
            for (var i = 0; i < 3; i++)
            {
                // When picType is "1" the URL goes to ImageSourceHelper.DownLoadImage. Other types
                // pass the URL to QrcodeHelper to build a 128x128 code image.
                if (datacontext.picType == "1")
                {
                    // Invoke runs synchronously on the UI dispatcher, so the ImageSource is
                    // created on the UI thread and result is already set when Invoke returns.
                    DispatcherHelper.UIDispatcher.Invoke(DispatcherPriority.Normal, (Action) (() =>
                    {
                        result = ImageSourceHelper.DownLoadImage(url);
                    }));

                    // Pauses one second only between attempts of this branch and not after the
                    // third, so three failed downloads cost about two seconds of sleep on the
                    // calling thread.
                    if (result == null && i < 2)
                        Thread.Sleep(1000);
                }
                else if (datacontext.isShowIcon)
                {
                    DispatcherHelper.UIDispatcher.Invoke(DispatcherPriority.Normal, (Action) (() =>
                    {
                        // Loads the icon embedded as an application resource. The stream and the
                        // System.Drawing image are both disposed when the using blocks end, so
                        // CreateIconQrcode must finish with the icon before it returns.
                        using (var iconStream = Application.GetResourceStream(
                                new Uri("pack://application:,,,/JalriNix;component/Image/icon/wechat.png",
                                    UriKind.RelativeOrAbsolute)).Stream)
                        using (var iconImage = Image.FromStream(iconStream))
                        {
                            result = QrcodeHelper.CreateIconQrcode(url, iconImage, 128, 128);
                        }
                    }));
                }
                else
                {
                    // Plain 128x128 code without an icon. This branch and the icon branch retry
                    // immediately, with no pause.
                    DispatcherHelper.UIDispatcher.Invoke(DispatcherPriority.Normal, (Action) (() =>
                    {
                        result = QrcodeHelper.CreateQrCode(url, 128, 128);
                    }));
                }

                if (result != null) break;
            }

            // Null after three failed attempts; the handlers turn that into Code -1.
            return result;
        }

        /// <summary>
        /// 根据key值获取缓存中存储的二维码数据
        /// </summary>
        /// <param name="key">业务key</param>
        /// <param name="param">调用业务数据，格式为业务具体封装类实例</param>
        public QrcodeData GetQrcodeData(QrcodeKey key, object param = null)
        {
            QrcodeData result = null;
            try
            {
                // TryGetValue leaves result null when the key is absent, which sends control to
                // the rebuild branch.
                qrCodeDatas.TryGetValue(key, out result);
                // A cache hit needs all of these: Code 0, an image, and the current time before
                // ExpirationTime. For example, an entry from ctrateQRCode with ExpireSeconds 7200
                // stays valid for 5400 seconds; after that, the next call regenerates it.
                if (result != null && result.Code == 0 && result.Image != null && DateTime.Now < result.ExpirationTime)
                {
                    return result;
                }
                else
                {
                    // Cache miss or expired entry: this follows the same path as UpdateQrcodeData,
                    // with the same null and failure rules.
                    var datacontext = GetQrcodeDatacontext(key, param);

                    if (datacontext == null || datacontext.handle == null || datacontext.param == null)
                        return null;

                    //需要创建生成二维码的业务实现
                    result = datacontext.handle(datacontext);

                    // A failed regeneration is returned to the caller but does not remove the
                    // stale entry from the cache.
                    if (result != null && result.Code == 0 && result.Image != null)
                    {
                        //如果生成二维码信息正取，删除原有的，加入最新的
                        qrCodeDatas.Remove(key);
                        qrCodeDatas.Add(key, result);
                    }
                }
            }
            catch (Exception exception)
            {
                // Exceptions are reported through Code -1 and the message rather than thrown.
                result = new QrcodeData(-1);
                result.Message = exception.Message;
            }
            return result;
        }

        /// <summary>
        /// 根据指定业务key生成所需二维码的数据封装类
        /// </summary>
        /// <param name="key">业务key</param>
        /// <param name="param">业务字典参数</param>
        /// <returns>业务数据封装</returns>
        private QrcodeDatacontext GetQrcodeDatacontext(QrcodeKey key, object param = null)
        {
            QrcodeDatacontext result = null;

            // Read from the config file on every call; in this method it is used only by the
            // JinagSuMI request.
            string version = ConfigSetting.GetValue(@"\Config\Data\Config.xml", "WeChatQrocdeVersion");

            // When the system parameter KCreateCode is 0, the createCode path is tried first. It
            // exists only for QuickPrescription and GuiZhouMedicalInsurance, so every other key
            // falls through to the branches below.
            if (SystemParasContainer.Instance["KCreateCode"] == 0)
            {
                result = GetCreateCodeDatacontext(key);
                if (result != null)
                {
                    // A caller-supplied param replaces the prebuilt request here as well.
                    if (param != null)
                        result.param = param;
                    return result;
                }
            }
            // A key matched by none of the branches keeps a context with no handler. Even with a
            // caller param, handle stays null, so both public callers return null.
            result = new QrcodeDatacontext(key);

            //选方配药流程
            if (QrcodeKey.QuickPrescription == key)
            {
                // The branches differ only in the type and source strings, whether a mac is sent,
                // and which handler runs. QuickPrescription and GuiZhouMedicalInsurance use
                // ctrateQRCodewx, and the later keys use ctrateQRCode.
                var req = new WeChatCreateQcCodeReq();
                req.type = "10";
                req.source = "11";
                req.storeId = RequestCachData.Instance.storeID;
                // The mac comes from RequestCachData, with an empty string passed as the default.
                req.mac = RequestCachData.Instance.getCorrectMacOrDefault("");

                result.param = req;
                result.handle = ctrateQRCodewx; //创建二维码的业务实现函数
            }
            else if (key == QrcodeKey.JinagSuMI)
            {
                // 扫医保电子凭证获取二维码
                var req = new WeChatCreateQcCodeReq();
                // This key sends type, update and version instead of source, and is routed to
                // createYbCode, which expects a plain string URL back.
                req.type = "2";
                req.update = "0";
                req.version = version;
                req.storeId = RequestCachData.Instance.storeID;
                req.mac = RequestCachData.Instance.getCorrectMacOrDefault("");

                result.handle = this.createYbCode;
                result.param = req;
            }
            //山东医保，参数由调用方传入（GetMedicalInsuranceParam）
            else if (QrcodeKey.ShanDongMedicalInsurance == key)
            {
                // No request is built here; the code relies on the caller's param, and without one
                // both callers return null.
                result.handle = ctrateQRCodewx; //创建二维码的业务实现函数
            }
            //贵州医保电子凭证，创建二维码
            else if (QrcodeKey.GuiZhouMedicalInsurance == key)
            {
                var req = new WeChatCreateQcCodeReq();
                req.type = "13";
                req.source = "14";
                req.storeId = RequestCachData.Instance.storeID;
                req.mac = RequestCachData.Instance.getCorrectMacOrDefault("");

                result.param = req;
                result.handle = ctrateQRCodewx; //创建二维码的业务实现函数
            }
            else if (QrcodeKey.BeforeScan == key)
            {
                // BeforeScan, RealName, QuickConsult and TakeAwayPrescription send only type,
                // source and storeId, with no mac, and all use ctrateQRCode.
                var req = new WeChatCreateQcCodeReq();
                req.type = "1";
                req.source = "1";
                req.storeId = RequestCachData.Instance.storeID;
                result.param = req;
                result.handle = ctrateQRCode; //创建二维码的业务实现函数
            }
            else if (QrcodeKey.RealName == key) //实名认证创建二维码
            {
                var req = new WeChatCreateQcCodeReq();
                req.type = "6";
                req.source = "7";
                req.storeId = RequestCachData.Instance.storeID;
                result.param = req;
                result.handle = ctrateQRCode; //创建二维码的业务实现函数
            }
            else if (QrcodeKey.QuickConsult == key) //快速咨询
            {
                var req = new WeChatCreateQcCodeReq();
                req.type = "1";
                req.source = "2";
                req.storeId = RequestCachData.Instance.storeID;
                result.param = req;
                result.handle = ctrateQRCode; //创建二维码的业务实现函数
            }
            else if (QrcodeKey.TakeAwayPrescription == key) //外卖处方
            {
                var req = new WeChatCreateQcCodeReq();
                req.type = "1";
                req.source = "3";
                req.storeId = RequestCachData.Instance.storeID;
                result.param = req;
                result.handle = ctrateQRCode; //创建二维码的业务实现函数
            }

            // Applied last, so a caller's param overrides every prebuilt request above.
            if (param != null)
                result.param = param;

            return result;
        }

        /// <summary>
        /// 根据指定业务key生成所需二维码的数据封装类
        /// </summary>
        /// <param name="key">业务key</param>
        /// <returns>业务数据封装</returns>
        private QrcodeDatacontext GetCreateCodeDatacontext(QrcodeKey key)
        {
            QrcodeDatacontext result = new QrcodeDatacontext(key);
            // Feeds the version field of both requests built here.
            string version = ConfigSetting.GetValue(@"\Config\Data\Config.xml", "WeChatQrocdeVersion");
            //选方配药流程
            if (QrcodeKey.QuickPrescription == key)
            {
                var req = new WeChatCreateQcCodeReq();
                req.type = "2";
                req.update = "0";
                req.version = version;
                req.storeId = RequestCachData.Instance.storeID;
                req.mac = RequestCachData.Instance.getCorrectMacOrDefault("");

                // createCode treats the service result as the image URL itself and gives the image
                // a lifetime of about a hundred years.
                result.handle = this.createCode;
                result.param = req;
            }
            else if (key == QrcodeKey.GuiZhouMedicalInsurance)
            {
                var req = new WeChatCreateQcCodeReq();
                req.type = "1";
                req.update = "0";
                req.version = version;
                req.storeId = RequestCachData.Instance.storeID;
                req.mac = RequestCachData.Instance.getCorrectMacOrDefault("");

                result.handle = this.createCode;
                result.param = req;
            }
            else
            {
                // Null tells GetQrcodeDatacontext to fall back to its own branches for this key.
                return null;
            }
            return result;
        }

        /// <summary>
        /// 具体创建二维码的业务实现函数
        /// </summary>
        /// <param name="datacontext">请求数据</param>
        /// <returns>该业务需要生成的二维码数据封装类实例</returns>
        private QrcodeData ctrateQRCodewx(QrcodeDatacontext datacontext)
        {
            // Starts as a failure (-1), so the early returns and the catch block all hand back a
            // failed result unless the full path succeeds.
            QrcodeData qrcodedata = new QrcodeData(-1);

            ITradeInterface trade = TradeIocFactory.GetTradeServiceInstance() as ITradeInterface;
            Result<WCOAResult> res = new Result<WCOAResult>();
            
            try
            {
                qrcodedata.IsHaveMac = datacontext.IsHaveMac;
                // The generic overload is used when param implements IRequestEntry; otherwise the
                // object overload receives param as it is.
                if (datacontext.param is IRequestEntry)
                    trade.ExcTrade<IRequestEntry, Result<WCOAResult>>("WeChatOfficialService", "ctrateQRCode2",
                        datacontext.param as IRequestEntry, ref res);
                else
                    trade.ExcTrade("WeChatOfficialService", "ctrateQRCode2", datacontext.param, ref res);

                if (res == null)
                    return qrcodedata;

                qrcodedata.Message = res.msg;

                // A resultCode that does not parse as an int leaves Code as the constructor set
                // it.
                int resultcode = -1;
                if (int.TryParse(res.resultCode, out resultcode))
                    qrcodedata.Code = resultcode;

                if (qrcodedata.Code != 0)
                    return qrcodedata;

                // A success code with an empty URL is still treated as a failure.
                var url = res?.result?.Url;
                if (String.IsNullOrEmpty(url))
                {
                    qrcodedata.Code = -1;
                    return qrcodedata;
                }
                // PicType from the response is stored on the shared context, so CreateImageByUrl
                // chooses between downloading and generating.
                datacontext.picType = res.result.PicType;

                qrcodedata.Image = CreateImageByUrl(url, datacontext);

                if (qrcodedata.Image == null)
                {
                    qrcodedata.Code = -1;
                    // Message is cleared when no image could be made, so callers see Code -1 with
                    // no text.
                    qrcodedata.Message = null;
                    return qrcodedata;
                }
                //设置二维码数据失效时间
                qrcodedata.ExpirationTime = res.result.ExpireSeconds >= 3600
                    ? DateTime.Now.AddSeconds(-(res.result.ExpireSeconds - 30 * 60))
                    : DateTime.Now.AddSeconds(-(res.result.ExpireSeconds / 2.0));
            }
            catch (Exception exception)
            {
                // Exceptions are only logged here; the exception message is not copied into the
                // result.
                PelveNo.Instance.WriteLog("QrCodeDmn.cs 获取二维码Url失败", exception, PelveNoTypeEnum.Error);
            }
            return qrcodedata;
        }

        /// <summary>
        /// 具体创建二维码的业务实现函数
        /// </summary>
        /// <param name="datacontext">请求数据</param>
        /// <returns>该业务需要生成的二维码数据封装类实例</returns>
        private QrcodeData ctrateQRCode(QrcodeDatacontext datacontext)
        {
            QrcodeData qrcodedata = new QrcodeData(-1);

            ITradeInterface trade = TradeIocFactory.GetTradeServiceInstance() as ITradeInterface;
            Result<WCOAResult> res = new Result<WCOAResult>();
            try
            {
                qrcodedata.IsHaveMac = datacontext.IsHaveMac;
                // Same request flow as ctrateQRCodewx, but it calls the service's "ctrateQRCode"
                // operation.
                if (datacontext.param is IRequestEntry)
                    trade.ExcTrade<IRequestEntry, Result<WCOAResult>>("WeChatOfficialService", "ctrateQRCode",
                        datacontext.param as IRequestEntry, ref res);
                else
                    trade.ExcTrade("WeChatOfficialService", "ctrateQRCode", datacontext.param, ref res);

                if (res == null)
                    return qrcodedata;

                qrcodedata.Message = res.msg;

                int resultcode = -1;
                if (int.TryParse(res.resultCode, out resultcode))
                    qrcodedata.Code = resultcode;

                // Any non-zero code, including an unparsable one, returns here before a URL is
                // looked at.
                if (qrcodedata.Code != 0)
                    return qrcodedata;

                var url = res?.result?.Url;
                if (String.IsNullOrEmpty(url))
                {
                    qrcodedata.Code = -1;
                    return qrcodedata;
                }
                datacontext.picType = res.result.PicType;
                // After the image is made, the lifetime is derived from ExpireSeconds. At 3600 or
                // more it runs 1800 seconds short, so 7200 gives 5400. Below 3600 it is halved, so
                // 1200 gives 600.
                qrcodedata.Image = CreateImageByUrl(url, datacontext);

                if (qrcodedata.Image == null)
                {
                    qrcodedata.Code = -1;
                    qrcodedata.Message = null;
                    return qrcodedata;
                }
                //设置二维码数据失效时间

                qrcodedata.ExpirationTime = res.result.ExpireSeconds >= 3600
                    ? DateTime.Now.AddSeconds(res.result.ExpireSeconds - 1800)
                    : DateTime.Now.AddSeconds(res.result.ExpireSeconds / 2.0);
            }
            catch (Exception exception)
            {
                PelveNo.Instance.WriteLog("QrCodeDmn.cs 获取二维码Url失败", exception, PelveNoTypeEnum.Error);
                // This handler also puts the exception message into the result it returns.
                qrcodedata.Message = exception.Message;
            }
            return qrcodedata;
        }

        /// <summary>
        /// 具体创建二维码的业务实现函数
        /// </summary>
        /// <param name="datacontext">请求数据</param>
        /// <returns>该业务需要生成的二维码数据封装类实例</returns>
        private QrcodeData createCode(QrcodeDatacontext datacontext)
        {
            ITradeInterface trade = TradeIocFactory.GetTradeServiceInstance() as ITradeInterface;
            QrcodeData qrcodedata = new QrcodeData(-1);
            try
            {
                qrcodedata.IsHaveMac = datacontext.IsHaveMac;
                // This operation returns the URL directly as a string result rather than as an
                // object with PicType.
                Result<string> res = new Result<string>();
                if (datacontext.param is IRequestEntry)
                    trade.ExcTrade<IRequestEntry, Result<string>>("WeChatOfficialService", "createCode",
                        datacontext.param as IRequestEntry, ref res);
                else
                    trade.ExcTrade("WeChatOfficialService", "createCode", datacontext.param, ref res);
            
                if (res == null)
                    return qrcodedata;

                qrcodedata.Message = res.msg;

                int resultcode = -1;
                if (int.TryParse(res.resultCode, out resultcode))
                    qrcodedata.Code = resultcode;

                // Compares the raw string with "0", while Code comes from the parsed value; any
                // other string returns here with the result's image still unset.
                if (res.resultCode != "0")
                    return qrcodedata;

                // A success code with an empty result string counts as a failure.
                if (string.IsNullOrEmpty(res.result))
                {
                    qrcodedata.Code = -1;
                    return qrcodedata;
                }
                // picType is forced to "1", so CreateImageByUrl takes the download branch with its
                // one-second pauses.
                datacontext.picType = "1";
                // On success, ExpirationTime is set about 100 years ahead (100 × 365 × 86400
                // seconds), so GetQrcodeData keeps serving the entry until UpdateQrcodeData
                // replaces it.
                qrcodedata.Image = CreateImageByUrl(res.result, datacontext);

                if (qrcodedata.Image == null)
                {
                    qrcodedata.Code = -1;
                    qrcodedata.Message = null;
                    return qrcodedata;
                }
                //设置二维码数据失效时间
                qrcodedata.ExpirationTime = DateTime.Now.AddSeconds(100d * 365 * 24 * 60 * 60);
            }
            catch (Exception exception)
            {
                // Only logged; the result keeps Code -1 or whatever code was parsed before the
                // exception.
                PelveNo.Instance.WriteLog("FT.UI.View.Views.Home.Control.QrCodeControl，createCode", exception,
                    PelveNoTypeEnum.Error);
            }
            return qrcodedata;
        }

        /// <summary>
        /// 生成医保二维码
        /// </summary>
        private QrcodeData createYbCode(QrcodeDatacontext datacontext)
        {
            var trade = TradeIocFactory.GetTradeServiceInstance() as ITradeInterface;
            var qrCodeData = new QrcodeData(-1);
            try
            {
                // Same flow as createCode, but it calls the "createYbCode" operation.
                qrCodeData.IsHaveMac = datacontext.IsHaveMac;
                var res = new Result<string>();
                if (datacontext.param is IRequestEntry)
                {
                    trade.ExcTrade<IRequestEntry, Result<string>>("WeChatOfficialService", "createYbCode",
                        datacontext.param as IRequestEntry, ref res);
                }
                else
                {
                    trade.ExcTrade("WeChatOfficialService", "createYbCode", datacontext.param, ref res);
                }

                if (res == null)
                    return qrCodeData;

                qrCodeData.Message = res.msg;

                int resultcode = -1;
                if (int.TryParse(res.resultCode, out resultcode))
                    qrCodeData.Code = resultcode;

                // String comparison with "0", as in createCode.
                if (res.resultCode != "0")
                    return qrCodeData;

                if (string.IsNullOrEmpty(res.result))
                {
                    qrCodeData.Code = -1;
                    return qrCodeData;
                }

                // Forces the download branch of CreateImageByUrl.
                datacontext.picType = "1";
                // Success gets the same hundred-year expiry as createCode.
                qrCodeData.Image = CreateImageByUrl(res.result, datacontext);

                if (qrCodeData.Image == null)
                {
                    qrCodeData.Code = -1;
                    qrCodeData.Message = null;
                    return qrCodeData;
                }

                //设置二维码数据失效时间
                qrCodeData.ExpirationTime = DateTime.Now.AddSeconds(100d * 365 * 24 * 60 * 60);
            }
            catch (Exception exception)
            {
                // Logs under the same text as createCode.
                PelveNo.Instance.WriteLog("FT.UI.View.Views.Home.Control.QrCodeControl，createCode", exception,
                    PelveNoTypeEnum.Error);
            }

            return qrCodeData;
        }

        /// <summary>
        /// 当前操作人id  session标识
        /// </summary>
        private string seeeionId;

        /// <summary>
        /// 获取或者设置操作人id
        /// </summary>
        public string SessionId
        {
            get { return seeeionId; }

            set { seeeionId = value; }
        }

        /// <summary>
        /// 创建当前示例session操作人id
        /// </summary>
        public string CreateSessionId()
        {
            // Builds a fresh GUID and returns its MD5 hash from MD5Deal. The value is only
            // returned; SessionId is not changed here.
            return SyreTia.Utility.MD5Deal.GetStringSourceMD5(Guid.NewGuid().ToString());
        }

        /// <summary>
        /// 解析各种扫码业务数据并存储到相关域中
        /// </summary>
        /// <param name="data">扫码请求返回数据</param>
        /// <param name="businessData">业务数据</param>
        public void ParseScanQrcodeData<T, V, K>(object data, object businessData)
        {
            // The checks that follow are independent ifs, not else-ifs, so one payload can feed
            // several parsers.
            if (data != null)
            {
                //选方配药处理
                if (data is WeChatCallBackData<QuickPrescriptionData<PcDrug>>)
                {
                    QuickPrescriptionBusinessDmn.Instance.WechatCallBackData =
                        data as WeChatCallBackData<QuickPrescriptionData<PcDrug>>;
                }

                // V is chosen by the caller; the is test matches WeChatCallBackData<V> or a
                // subclass only.
                if (data is WeChatCallBackData<V>)
                {
                    parseWeChatCallBackData(data as WeChatCallBackData<V>);
                }
            }
            if (businessData != null)
            {
                //选方配药处理
                if (businessData is QuickPrescriptionData<PcDrug>)
                {
                    QuickPrescriptionBusinessDmn.Instance.QuickPrescriptionData =
                        businessData as QuickPrescriptionData<PcDrug>;
                }

                // One businessData object can match several checks. For example, a
                // QuickPrescriptionData<PcDrug> passed with K = PcDrug is stored on
                // QuickPrescriptionBusinessDmn and also parsed by parseQuickPrescriptionData.
                if (businessData is WeChatCallBackBusinessDataBase<K>)
                {
                    parseWeChatCallBackBusinessDataBase(businessData as WeChatCallBackBusinessDataBase<K>);
                }

                if (businessData is QuickPrescriptionData<K>)
                {
                    parseQuickPrescriptionData(businessData as QuickPrescriptionData<K>);
                }

                if (businessData is JiangSuMedicalInsuranceData<K>)
                {
                    // The root passed is data cast to WeChatCallBackData<V>. When data has another
                    // type the cast yields null, and only the insurance fields from businessData
                    // are copied.
                    parseJiangSuMedicalInsuranceData(data as WeChatCallBackData<V>,
                        businessData as JiangSuMedicalInsuranceData<K>);
                }
            }
        }

        /// <summary>
        /// 解析微信回调数据并存储
        /// </summary>
        /// <param name="data">扫码返回数据</param>
        private void parseWeChatCallBackData<T>(WeChatCallBackData<T> data)
        {
            if (data != null)
            {
                long storeid = 0;
                // Ids overwrite the domain values only when they parse; null or unparsable strings
                // leave the previous values in place.
                if (long.TryParse(data?.storeId, out storeid))
                {
                    SelectedDrugDmn.Instance.StoreId = storeid;
                }

                long chainId = 0;
                if (long.TryParse(data?.chainId, out chainId))
                {
                    SelectedDrugDmn.Instance.ChainId = chainId;
                }
                int drugType = 0;
                if (int.TryParse(data?.saleFlag, out drugType))
                {
                    SelectedDrugDmn.Instance.DrugType = drugType;
                }
                
                // These fields are copied unconditionally, so a null in the payload clears the
                // previous value.
                ConsultBusinessDmn.Instance.mInsuranceType = data.mInsuranceType;
                ConsultBusinessDmn.Instance.mSecInsuranceType = data.mSecInsuranceType;
                ConsultBusinessDmn.Instance.wxToDoctorWorkstationJson = data.wxToDoctorWorkstationJson;
                ConsultBusinessDmn.Instance.isPersonalHealthCare = data?.isPersonalHealthCare;
                

                // Region is the exception: a null region keeps the store's current RegionId.
                if (data.region != null)
                {
                    StoreInfoDmn.Instance.RegionId = data.region;
                }

                //解析患者数据

                UserInfoDmn.Instance.custName = data.name;

                // A card number also sets cardType to 0; without one, cardType and IDCardNo keep
                // their earlier values.
                if (!string.IsNullOrEmpty(data.cardNo))
                {
                    UserInfoDmn.Instance.cardType = 0;
                    UserInfoDmn.Instance.IDCardNo = data.cardNo;
                }

                UserInfoDmn.Instance.caseInfo = data.caseInfo;
                UserInfoDmn.Instance.cardPicUrl = data.cardUrl;
                UserInfoDmn.Instance.nickName = data.nickName;
                try
                {
                    // A null or malformed headimgurl makes the Uri or BitmapImage constructor
                    // throw. The exception is caught and discarded, and the previous avatar stays.
                    UserInfoDmn.Instance.avatar = new BitmapImage(new Uri(data.headimgurl, UriKind.RelativeOrAbsolute));
                }
                catch (Exception)
                {
                }

                //解析医生数据
                DoctorDmn.Instance.CopyFromWechatData<T>(data);

                PrescriptionData.Instance.diagCodeList = data.diagCodeList;
                DrugDmn.Instance.ChinesePresDrugs = data.chinesePresDrugs;

                // PresType changes only when presType is present and parses as an int.
                if (!string.IsNullOrEmpty(data.presType))
                {
                    int pType = 0;
                    if (int.TryParse(data.presType, out pType))
                    {
                        PrescriptionData.Instance.PresType = pType;
                    }
                }
                
                // The terminal data object is replaced wholesale here;
                // parseWeChatCallBackBusinessDataBase and parseJiangSuMedicalInsuranceData later
                // read it back and add to it.
                ConsultBusinessDmn.Instance.yiBaoTerminalData = data.yiBaoData;
                ConsultBusinessDmn.Instance.hospitalId = data.hospitalId;
                ConsultBusinessDmn.Instance.ybHospitalId = data.ybHospitalId;
            }
        }

        /// <summary>
        /// 解析業務数据并存储
        /// </summary>
        /// <param name="businessData">扫码返回业务数据</param>
        private void parseWeChatCallBackBusinessDataBase<V>(WeChatCallBackBusinessDataBase<V> businessData)
        {
            // Reuses the insurance object already held by ConsultBusinessDmn and creates a new one
            // only when none exists. A new object is stored back only in the PayAuthNo case below.
            YiBaoTerminalData yiBaoData = ConsultBusinessDmn.Instance.yiBaoTerminalData;
            if (yiBaoData == null)
            {
                yiBaoData = new YiBaoTerminalData();
            }
            if (businessData != null)
            {
                //解析患者数据

                UserInfoDmn.Instance.custName = businessData.custName;
                // cardType is copied first and may be adjusted right after.
                UserInfoDmn.Instance.cardType = businessData.cardType;

                if (!string.IsNullOrEmpty(businessData.custID))
                {
                    UserInfoDmn.Instance.IDCardNo = businessData.custID;
                    // A cardType of -1 with a customer id is turned into 0, the value
                    // parseWeChatCallBackData sets alongside IDCardNo.
                    if (businessData.cardType == -1)
                    {
                        UserInfoDmn.Instance.cardType = 0;
                    }
                }

                // socialCard goes to SSCardNo for cardType 1 and to ElectronicCardNo for cardType
                // 2; other types ignore it.
                if (businessData.cardType == 1)
                {
                    UserInfoDmn.Instance.SSCardNo = businessData.socialCard;
                }
                else if (businessData.cardType == 2)
                {
                    UserInfoDmn.Instance.ElectronicCardNo = businessData.socialCard;
                }

                UserInfoDmn.Instance.Age = (int) businessData.custAge;
                // Only the two listed codes set Sex to 1 or 2. An unrecognised non-empty code
                // leaves the previous Sex, while an empty one resets it to 0.
                if (!string.IsNullOrEmpty(businessData.custSex))
                {
                    if (businessData.custSex.Equals("S00030001"))
                    {
                        UserInfoDmn.Instance.Sex = 1;
                    }
                    else if (businessData.custSex.Equals("S00030002"))
                    {
                        UserInfoDmn.Instance.Sex = 2;
                    }
                }
                else
                {
                    UserInfoDmn.Instance.Sex = 0;
                }

                // Weight changes only when the string parses as a double.
                if (!string.IsNullOrEmpty(businessData.custWeight))
                {
                    double weight = 0;
                    if (double.TryParse(businessData.custWeight, out weight))
                    {
                        UserInfoDmn.Instance.Weight = weight;
                    }
                }

                UserInfoDmn.Instance.MobilePhoneNo = businessData.phone;


                // A negative drugType leaves PrescriptionData.DrugType unchanged.
                if (businessData.drugType >= 0)
                {
                    PrescriptionData.Instance.DrugType = businessData.drugType;
                }
                
                SelectedDrugDmn.Instance.jiNumber = businessData.jiNumber;
                DoctorDmn.Instance.professionalTitleIds = businessData.titleIds;

                // A PayAuthNo already present is kept; the incoming one only fills an empty slot.
                if (string.IsNullOrEmpty(yiBaoData.PayAuthNo) && !string.IsNullOrEmpty(businessData.PayAuthNo))
                {
                    yiBaoData.PayAuthNo = businessData.PayAuthNo;
                    ConsultBusinessDmn.Instance.yiBaoTerminalData = yiBaoData;
                }

                UserInfoDmn.Instance.AgeMonth = businessData.custMonth;
            }
        }

        /// <summary>
        /// 解析选方配药数据并存储
        /// </summary>
        /// <param name="quickPrescriptionData">扫码返回选方配药数据</param>
        private void parseQuickPrescriptionData<T>(QuickPrescriptionData<T> quickPrescriptionData)
        {
            if (quickPrescriptionData == null)
            {
                return;
            }

            //解析选方配药数据

            UserInfoDmn.Instance.custName = quickPrescriptionData.custName;

            // An empty custID keeps the previous IDCardNo.
            if (!string.IsNullOrEmpty(quickPrescriptionData.custID))
            {
                UserInfoDmn.Instance.IDCardNo = quickPrescriptionData.custID;
            }

            int age = 0;
            // An age string that does not parse leaves the previous Age.
            if (int.TryParse(quickPrescriptionData.custAge, out age))
            {
                UserInfoDmn.Instance.Age = age;
            }

            // Sex is reset to 0 first, so only the two exact strings can set 1 or 2.
            UserInfoDmn.Instance.Sex = 0;
            if (!string.IsNullOrEmpty(quickPrescriptionData.custSex))
            {
                if (quickPrescriptionData.Sex.Equals("男"))
                {
                    UserInfoDmn.Instance.Sex = 1;
                }
                else if (quickPrescriptionData.Sex.Equals("女"))
                {
                    UserInfoDmn.Instance.Sex = 2;
                }
            }

            UserInfoDmn.Instance.Weight = quickPrescriptionData.custWeight;

            UserInfoDmn.Instance.MobilePhoneNo = quickPrescriptionData.phone;

            // drugList is sent over Messenger with the token "SelectedDrugSubmit" only when it is
            // actually a List<PcDrug>; lists of other element types are not forwarded.
            if (quickPrescriptionData.drugList != null && (object) quickPrescriptionData.drugList is List<PcDrug>)
            {
                Messenger.Default.Send((object) quickPrescriptionData.drugList as List<PcDrug>,
                    "SelectedDrugSubmit");
            }

            DoctorDmn.Instance.professionalTitleIds = quickPrescriptionData.titleIds;
            UserInfoDmn.Instance.AgeMonth = quickPrescriptionData.custMonth;
        }

        /// <summary>
        /// 解析江苏医保扫医保电子凭证的返回数据
        /// </summary>
        private void parseJiangSuMedicalInsuranceData<V, K>(WeChatCallBackData<V> rootData,
            JiangSuMedicalInsuranceData<K> jiangSuData)
        {
            // Same reuse-or-create pattern as parseWeChatCallBackBusinessDataBase, but here the
            // object is always written back at the end.
            YiBaoTerminalData yiBaoData = ConsultBusinessDmn.Instance.yiBaoTerminalData;
            if (yiBaoData == null)
            {
                yiBaoData = new YiBaoTerminalData();
            }

            if (jiangSuData != null)
            {
                // The full payload is kept on MedicarePrescriptionBusinessDmn only when its type
                // argument is JiangSuMedicalInsuranceDrug.
                if ((object) jiangSuData is JiangSuMedicalInsuranceData<JiangSuMedicalInsuranceDrug>)
                {
                    MedicarePrescriptionBusinessDmn.Instance.data =
                        (object) jiangSuData as JiangSuMedicalInsuranceData<JiangSuMedicalInsuranceDrug>;
                }

                // The insurance fields are copied unconditionally, so a null in the payload clears
                // the earlier value.
                yiBaoData.psnNo = jiangSuData.psnNo; //个人编号
                yiBaoData.insuPlcNo = jiangSuData.insuPlcNo; //医保金额
                yiBaoData.patnBusiNo = jiangSuData.patnBusiNo; //第三方业务流水号
                yiBaoData.iptOtpNo = jiangSuData.iptOtpNo; //门诊号
                yiBaoData.mdtrtTime = jiangSuData.mdtrtTime; //医保登记时间
                yiBaoData.randomBusiId = jiangSuData.randomBusiId; //生成随机字符串（医保扫电子凭证情况下为卡号)
                yiBaoData.thirdBusiId = jiangSuData.thirdBusiId; //第三方业务号
                yiBaoData.ecToken = jiangSuData.ecToken; //电子凭证Token
                yiBaoData.bookId = jiangSuData.bookId; //门诊登记流水号
                yiBaoData.yltclb = jiangSuData.yltclb; //医疗特殊人群参保类别（"0": "自费","1": "普通医保", "2": "慢病医保"）
                yiBaoData.jgbh = jiangSuData.jgbh; // 机构编号

                ConsultBusinessDmn.Instance.diagnosisDate = jiangSuData.diagnosisDate; // 诊断开始时间
            }

            // rootData is null when the scan data was not a WeChatCallBackData<V>, and mdtrtId and
            // hospitalId then keep their earlier values.
            if (rootData != null)
            {
                yiBaoData.mdtrtId = rootData.mdtrtId; //第三方医保的就诊id
                yiBaoData.hospitalId = rootData.hospitalId; // 第三方医保的医院编号
            }

            // Always written back, so calling this with both arguments null still installs an
            // empty YiBaoTerminalData.
            ConsultBusinessDmn.Instance.yiBaoTerminalData = yiBaoData;
        }

        /// <summary>
        /// 根据按钮框的原始宽度，获取显示二维码按钮在当前屏幕下的宽度
        /// 
        /// 以1024宽度为标准
        /// 测试结果如下
        /// 分辨率		原始宽度			现宽度			屏幕物理宽度
        /// 1024*800	111.20		    111.20			1024	
        /// 1024*600	111.20		    90				1024		
        /// 1024*768   	111.20		    90				1024		
        /// 1024* 960	111.20		    127.70		    1024		
        /// 1152*864	111.22		    111.22		    1152
        /// 1280*900	104.20		    100.20		    1440		
        /// 1440*900	104.20		    104.20		    1440
        /// 
        /// </summary>
        public double GetQrCodeControlWidth(double srcWidth)
        {
            // A few fixed resolutions keep srcWidth or scale it by height over width; every other
            // screen goes through the measured ratios at the end.
            double boxwidth = srcWidth;
            var multiply = SystemParameters.PrimaryScreenHeight / SystemParasContainer.Instance.MainWindowHeight;
            // Height over width, for example 1280x1024 gives 0.8, so 111.2 becomes 88.96.
            var multiply2 = SystemParameters.PrimaryScreenHeight / SystemParameters.PrimaryScreenWidth;
            if (SystemParameters.PrimaryScreenWidth == 1280 && SystemParameters.PrimaryScreenHeight == 1024)
            {
                boxwidth = srcWidth * multiply2;
            }
            else if (SystemParameters.PrimaryScreenWidth == 1280 && SystemParameters.PrimaryScreenHeight <= 800)
            {
                // A 1280-wide screen at most 800 high keeps the original width. This test must
                // come before the 960 test, which would also match these heights.
                boxwidth = srcWidth;
            }
            else if (SystemParameters.PrimaryScreenWidth == 1280 && SystemParameters.PrimaryScreenHeight <= 960)
            {
                // A 1280-wide screen above 800 and up to 960 high: for example, 1280x960 gives
                // 0.75, so 111.2 becomes 83.4.
                boxwidth = srcWidth * multiply2;
            }
            else if (SystemParameters.PrimaryScreenWidth == 1152 && SystemParameters.PrimaryScreenHeight == 864)
            {
                boxwidth = srcWidth;
            }
            else if (SystemParameters.PrimaryScreenWidth == 1440 && SystemParameters.PrimaryScreenHeight == 900)
            {
                boxwidth = srcWidth;
            }
            else
            {
                // Per the log labels, wzsize is the physical screen size and xsize the page size,
                // and both ratios are logged before use.
                var xsize = MonitorHelper.GetResolution();
                var wzsize = MonitorHelper.GetScreenPixel();
                PelveNo.Instance.WriteLog($"屏幕物理宽度:{wzsize.Width},高度：{wzsize.Height}");
                PelveNo.Instance.WriteLog($"页面宽度:{xsize.Width},高度：{xsize.Height}");
                PelveNo.Instance.WriteLog(
                    $"屏幕横向伸张比例:{(double) wzsize.Width / xsize.Width},纵向：{(double) wzsize.Height / xsize.Height}");

                var xstr = (double) wzsize.Width / xsize.Width;
                var ystr = (double) wzsize.Height / xsize.Height;

                // Example: wzsize 1920x1080 and xsize 1536x864 give xstr = ystr = 1.25, so 111.2 /
                // 1.25 * 1.25 - 1 = 110.2. When the two ratios match, the result is always one
                // less than srcWidth.
                boxwidth = srcWidth / xstr * ystr - 1;
            }

            // Logs the computed width together with the input width for every branch before
            // returning.
            PelveNo.Instance.WriteLog($"宽度:{boxwidth},高向：{srcWidth}");
            return boxwidth;
        }
    }
}
