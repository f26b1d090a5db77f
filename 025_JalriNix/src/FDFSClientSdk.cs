/*
 * Declares native entry points in fdfs_win_client.dll with the Cdecl convention. A caller is
 * expected to initialise the SDK, optionally register a progress callback, upload files to a
 * tracker host and port, and finally uninitialise. Each function reports success as 0.
 */
using System;
using System.Text;
using System.Runtime.InteropServices;
namespace JalriNix
{
    class FDFSClientSdk
    {
        /// <summary>
        /// 初始化Sdk
        /// </summary>
        /// <returns>0成功</returns>
        [DllImport("fdfs_win_client.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int fdfs_client_init();

        /// <summary>
        /// 反初始化Sdk
        /// </summary>
        /// <returns>0成功</returns>
        [DllImport("fdfs_win_client.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int fdfs_client_unint();

        /// <summary>
        /// 上传文件到Fdfs服务器
        /// </summary>
        /// <param name="tracker_ip"></param>
        /// <param name="tracker_port"></param>
        /// <param name="file_path"></param>
        /// <param name="file_id"></param>
        /// <returns>0成功</returns>
        [DllImport("fdfs_win_client.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int fdfs_upload_file(string tracker_ip, int tracker_port, string file_path, StringBuilder file_id);

        /// <summary>
        /// Native code calls this with an upload percentage and the userdata pointer given at
        /// registration. The delegate instance must stay referenced from managed code while
        /// registered, or the garbage collector may reclaim it.
        /// </summary>
        public delegate void UploadFilePercentCallBack(int percent, IntPtr userdata);
        /// <summary>
        /// 设置上传文件回调函数指针
        /// </summary>
        /// <param name="callback"></param>
        /// <param name="userdata"></param>
        /// <returns>0成功</returns>
        [DllImport("fdfs_win_client.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int fdfs_set_upload_file_percent_callback(UploadFilePercentCallBack callback, IntPtr userdata);
    }
}
