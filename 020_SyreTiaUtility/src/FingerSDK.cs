/*
 * Drives a fingerprint reader through native functions: it captures an image from device 0 into a
 * shared buffer, converts the image into a Base64 feature code, merges three codes into one
 * template and compares codes. Login calls GetFingerForLogin and then MatchFingers, which compares
 * against the code captured last. Enrolment calls the three collect methods, then
 * MixCollectFingers, then GetMixedFingerCode. Captured codes and the image buffer are static, so
 * all instances share them, and a later capture overwrites an earlier one.
 */
using System;
using System.Runtime.InteropServices;

namespace SyreTia.Utility
{
    public class FingerSDK
    {
        #region 常量
        private const int FINGER_X = 152;
        private const int FINGER_Y = 200;
        private const int TZ_SIZE = 344; //模板大小
        #endregion

        #region 公开方法

        //从usb设备中获取指纹图像 
        [DllImport("mxCapacitiveDriver.dll", EntryPoint = "mxGetImage")]
        public static extern int mxGetImage(int iDeviceIndex, byte[] ptr, int i, int j);
        [DllImport("mxCapacitiveDriver.dll", EntryPoint = "mxSaveBMP")]
        public static extern int mxSaveBMP(string strFileName, byte[] ptr, int iWidth, int iHeight);
        [DllImport("mxCapacitiveDriver.dll", EntryPoint = "mxGetDeviceVersion")]
        public static extern int mxGetDeviceVersion(int iDeviceIndex, byte[] szVersion);
        [DllImport("mxFpDll.dll", EntryPoint = "mxGetTzBase64")]
        public static extern uint mxGetTzBase64(byte[] ptr, byte[] pBuf);
        [DllImport("mxFpDll.dll", EntryPoint = "mxGetVersion")]
        public static extern int mxGetVersion(byte[] version);
        [DllImport("mxFpDll.dll", EntryPoint = "mxGetMBBase64")]
        public static extern int mxGetMBBase64(byte[] byte1, byte[] byte2, byte[] byte3, byte[] byte4);
        [DllImport("mxFpDll.dll", EntryPoint = "mxFingerMatchBase64")]
        public static extern int mxFingerMatchBase64(byte[] byte1, byte[] byte2, int level);
        [DllImport("mxCapacitiveDriver.dll", EntryPoint = "mxCancelGetImage")]
        public static extern void mxCancelGetImage(int iDeviceIndex);
        #endregion

        #region 公共方法
        /// <summary>
        /// 30400 bytes, equal to FINGER_X × FINGER_Y (152 × 200); every capture method reuses this
        /// one buffer before converting it.
        /// </summary>
        private static byte[] fingerImageByte = new byte[30400];//内部获取指纹暂存用数组。
        private static byte[] fingerCode = null;//用来匹配的指纹集
        private static byte[] fingerCode1 = null;//用来合并的指纹1
        private static byte[] fingerCode2 = null;
        private static byte[] fingerCode3 = null;
        /// <summary>
        /// Holds the raw return of the last mxGetMBBase64 call; MixCollectFingers treats 1 or more
        /// as success.
        /// </summary>
        private static int FingerMixState = 0;//0代表失败 1代表成功
        private static byte[] lastfingerCode = null;

        //从硬件中取登录指纹
        public static bool GetFingerForLogin()
        {
            try
            {
                // A return of 0 from mxGetImage is taken as a captured image, and 1 from
                // mxGetTzBase64 as a converted code; 345 is one byte more than TZ_SIZE.
                // Exceptions, such as a missing native DLL, become false here, unlike in the
                // collect methods.
                if (mxGetImage(0, fingerImageByte, 0, 1) == 0)
                {
                    fingerCode = new byte[345];
                    return (mxGetTzBase64(fingerImageByte, fingerCode) == 1);
                }
                else
                {
                    return false;
                }
            }
            catch (Exception e)
            {

                return false;
            }
        }

        /// <summary>
        /// 从硬件上取第1次采集的集合
        /// </summary>
        public bool GetFingerForCollect1()
        {
            // This is an instance method, but it writes the static fingerCode1, so all instances
            // share the enrolment state.
            if (mxGetImage(0, fingerImageByte, 0, 1) == 0)
            {
                fingerCode1 = new byte[345];
                return (mxGetTzBase64(fingerImageByte, fingerCode1) == 1);
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// 从硬件上取第2次采集的集合
        /// </summary>
        public bool GetFingerForCollect2()
        {
            if (mxGetImage(0, fingerImageByte, 0, 1) == 0)
            {
                fingerCode2 = new byte[345];
                return (mxGetTzBase64(fingerImageByte, fingerCode2) == 1);
            }
            else
            {
                return false;
            }
        }
        /// <summary>
        /// 从硬件上取第3次采集的集合
        /// </summary>
        public bool GetFingerForCollect3()
        {
            if (mxGetImage(0, fingerImageByte, 0, 1) == 0)
            {
                fingerCode3 = new byte[345];
                return (mxGetTzBase64(fingerImageByte, fingerCode3) == 1);
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// 合并模板
        /// </summary>
        public bool MixCollectFingers()//合并模板
        {
            // lastfingerCode is replaced before the inputs are checked, so after a failed mix
            // GetMixedFingerCode returns this new buffer rather than an earlier template.
            lastfingerCode = new byte[345];
            // Each code buffer is allocated before its conversion runs, so a code from a failed
            // conversion still passes this check.
            if (fingerCode1 != null && fingerCode2 != null && fingerCode3 != null
                && fingerCode1.Length > 0 && fingerCode2.Length > 0 && fingerCode3.Length > 0)
            {
                FingerMixState = mxGetMBBase64(fingerCode1, fingerCode2, fingerCode3, lastfingerCode);

                return (FingerMixState >= 1);
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// 获取合并后的指纹模板
        /// </summary>
        public byte[] GetMixedFingerCode()
        {
            return lastfingerCode;
        }

        /// <summary>
        /// 识别指纹
        /// </summary>
        public static bool MatchFingers(byte[] fingerData)
        {
            bool result = false;

            // Compares the given code with fingerCode from the last GetFingerForLogin call at
            // level 3; 0 counts as a match, and any other value counts as no match.
            int iResult = mxFingerMatchBase64(fingerData, fingerCode, 3);
            if (iResult == 0)
            {
                result = true;
            }
            else
            {
                result = false;
            }
            return result;
        }
        /// <summary>
        /// 手动取消指纹读取。
        /// </summary>
        public static void CancelRead()
        {
            // Device index 0, the same device that every capture call uses.
            mxCancelGetImage(0);
        }

        /// <summary>
        /// 获取指纹编码的大小
        /// </summary>
        /// <returns>编码大小</returns>
        public int GetFingerCodeSize()
        {
            // Same 345 length as the code buffers allocated by the capture and mix methods.
            return 345;
        }
        #endregion
    }
}
