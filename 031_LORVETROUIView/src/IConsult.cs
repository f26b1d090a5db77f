using System.Collections.Generic;
using System.Windows;

namespace LORVETRO.UI.View {
    public interface IConsult {

        /// <summary>
        /// 初始化视频组件
        /// </summary>
        bool Init();


        /// <summary>
        /// 释放视频组件资源
        /// </summary>
        void Unit();

        /// <summary>
        /// 创建Udp连接
        /// </summary>
        bool CreateUdpConnection(Dictionary<string, object> paramters);

        /// <summary>
        /// 关闭Udp连接
        /// </summary>
        void CloseUdpConnection();

        /// <summary>
        /// 发送视频报文
        /// </summary>
        bool StartVideo(Dictionary<string, object> paramters);


        void StopVideo();

        /// <summary>
        /// 发送自定义报文
        /// </summary>
        bool CustomSendCustomMsg(Dictionary<string, object> paramters);

        /// <summary>
        /// 清理资源
        /// </summary>
        void ClearResource();
        /// <summary>
        /// 设置视频父级窗体
        /// </summary>
        void SetVideoParentControl(FrameworkElement element);
    }
}
