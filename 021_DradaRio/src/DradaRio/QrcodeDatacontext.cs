/*
 * Describes one QR-code request and its result. A QrcodeDatacontext carries the purpose key, a
 * parameter object, a logo flag, the picture type and a handle delegate. The delegate takes the
 * context and returns a QrcodeData holding a status code, message, expiry, rendered image and mac
 * flag, so the caller gets the image and its status back in one object.
 */
using LORVETRO.Trade.WeChatSer.Entries;
using System;
using System.Collections.Generic;
using System.Windows.Media;

namespace DradaRio
{
    /// <summary>
    /// 二维码的契约
    /// </summary>
    public class QrcodeDatacontext
    {
        /// <summary>
        /// 二维码类型
        /// </summary>
        public QrcodeKey key;
        /// <summary>
        /// 参数
        /// </summary>
        public object param;
        /// <summary>
        /// 处理函数
        /// </summary>
        public Func<QrcodeDatacontext, QrcodeData> handle;
        /// <summary>
        /// 是否显示logo图标
        /// </summary>
        public bool isShowIcon;

        /// <summary>
        /// True only when param is one of the three recognised shapes and carries a non-empty mac.
        /// Any other type, or null, yields false.
        /// </summary>
        public bool IsHaveMac
        {
            get
            {
                if (param == null)
                {
                    return false;
                }
                else if (param is WeChatCreateQcCodeReq)
                {
                    return !string.IsNullOrEmpty((param as WeChatCreateQcCodeReq).mac);
                }
                else if (param is GetMedicalInsuranceParam)
                {
                    return !string.IsNullOrEmpty((param as GetMedicalInsuranceParam).mac);
                }
                else if (param is IDictionary<string, object>)
                {
                    // For a dictionary, a missing mac key leaves obj null, so the result is false.
                    // A stored value such as the integer 0 becomes "0" through ToString and counts
                    // as present.
                    IDictionary<string, object> dic = param as IDictionary<string, object>;
                    object obj;
                    dic.TryGetValue("mac", out obj);
                    return !string.IsNullOrEmpty(obj != null ? obj.ToString() : null);
                }
                else
                {
                    return false;
                }
            }
        }

        /// <summary>
        /// 图片类型
        /// </summary>
        public string picType;

        /// <summary>
        /// 实例化。
        /// </summary>
        /// <param name="key">二维特殊用途</param>
        public QrcodeDatacontext(QrcodeKey key)
        {
            this.key = key;
        }
    }

    /// <summary>
    /// 二维码的实体
    /// </summary>
    public class QrcodeData
    {
        /// <summary>
        /// 二维码标识
        /// </summary>
        public int Code { get; set; } = -1;

        /// <summary>
        /// 错误信息
        /// </summary>
        public string Message { get; set; }

        /// <summary>
        /// 过期时间
        /// </summary>
        public DateTime ExpirationTime { get; set; }

        /// <summary>
        /// 二维码图
        /// </summary>
        public ImageSource Image { get; set; }

        /// <summary>
        /// 是否有mac
        /// </summary>
        public bool IsHaveMac { get; set; }=true;

        /// <summary>
        /// 实例化。
        /// </summary>
        /// <param name="code">状态码</param>
        public QrcodeData(int code)
        {
            // Code starts at -1 from its initializer but is always overwritten here.
            // ExpirationTime stays at DateTime.MinValue until a handler sets it, and IsHaveMac
            // stays true unless set.
            Code = code;
            this.ExpirationTime = default(DateTime);
        }
    }
}
