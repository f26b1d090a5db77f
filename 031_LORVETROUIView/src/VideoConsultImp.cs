/*
 * Drives video consult sessions through static ConsultSdk calls, logging each step and turning SDK
 * exceptions into a false result or a logged no-op. SetVideoParentControl sets the element that
 * hosts the video. StartVideo shows that element and StopVideo hides it, both on the UI
 * dispatcher. The two window handles given to StartVideo are kept for later starts until
 * SetVideoParentControl clears them. ClearResource stops video, closes the connection and drops
 * the element.
 */
using System;
using System.Windows;
using System.Collections.Generic;
using SyreTia.Log;

using LORVETRO.Device.VideoSdk;
using GalaSoft.MvvmLight.Threading;

namespace LORVETRO.UI.View
{
    public class VideoConsultImp :IConsult
    {
        /// <summary>
        /// Shown by StartVideo, hidden by StopVideo and ClearResource, and set to null by
        /// ClearResource.
        /// </summary>
        protected FrameworkElement _videoArea;

        /// <summary>
        /// Kept between StartVideo calls, so a call with null parameters can restart with the last
        /// good pair; zero means not set.
        /// </summary>
        private IntPtr _localHandle;
        private IntPtr _remoteHandle;

        /// <summary>
        /// Returns false only when the SDK init call throws; the exception is logged.
        /// </summary>
        public bool Init()
        {
            try
            {
                PelveNo.Instance.WriteLog("VideoConsultImp Init", PelveNoTypeEnum.Debug);
                ConsultSdk.ConsultSdkInit();
            }
            catch (Exception ex)
            {

                PelveNo.Instance.WriteLog("VideoConsultImp Init ", ex, PelveNoTypeEnum.Debug);
                return false;
            }
            return true;

        }

        public void Unit()
        {
            try
            {
                PelveNo.Instance.WriteLog("VideoConsultImp Unit", PelveNoTypeEnum.Debug);
                ConsultSdk.ConsultSdkUnit();
            }
            catch (Exception ex)
            {

                PelveNo.Instance.WriteLog("VideoConsultImp Unit ", ex, PelveNoTypeEnum.Debug);
            }

        }

        /// <summary>
        /// The parameters are not read; the result is false only if the SDK call throws.
        /// </summary>
        public bool CreateUdpConnection(Dictionary<string, object> paramters)
        {
            try
            {
                PelveNo.Instance.WriteLog("VideoConsultImp CreateUdpConnection", PelveNoTypeEnum.Debug);
                ConsultSdk.CustomCreateUdpConnection();
            }
            catch (Exception ex)
            {

                PelveNo.Instance.WriteLog("VideoConsultImp CreateUdpConnection ", ex, PelveNoTypeEnum.Debug);
                return false;
            }

            return true;
        }

        public void CloseUdpConnection()
        {
            try
            {
                PelveNo.Instance.WriteLog("VideoConsultImp CloseUdpConnection", PelveNoTypeEnum.Debug);
                ConsultSdk.CustomCloseUdpConnection();
            }
            catch (Exception ex)
            {

                PelveNo.Instance.WriteLog("VideoConsultImp CloseUdpConnection", ex, PelveNoTypeEnum.Debug);
            }

        }

        public bool StartVideo(Dictionary<string, object> paramters)
        {
            try
            {
                PelveNo.Instance.WriteLog("VideoConsultImp StartVideo", PelveNoTypeEnum.Debug);
                // A missing "local" or "remote" key, or a null value under either, throws inside
                // the try and ends in false.
                if (paramters != null)
                {
                    IntPtr local = (IntPtr)paramters["local"];
                    IntPtr remote = (IntPtr)paramters["remote"];
                    // A pair with any zero handle is ignored and the stored pair stays; for
                    // example, local set and remote zero leaves the earlier handles in use.
                    if (local != IntPtr.Zero && remote != IntPtr.Zero)
                    {
                        this._localHandle = local;
                        this._remoteHandle = remote;
                    }

                }
                if (this._localHandle != IntPtr.Zero && this._remoteHandle != IntPtr.Zero)
                {
                    // Fixed arguments go to the SDK; a negative result counts as failure.
                    int result = ConsultSdk.CustomStartVideoIntercom(this._localHandle, this._remoteHandle, 640, 480, 15, 1024 * 128, 0, 0, 16000, 1, 32768, -1, true, true);
                    PelveNo.Instance.WriteLog(string.Format("VideoConsultImp ConsultSdk.CustomStartVideoIntercom result={0}", result), PelveNoTypeEnum.Debug);
                    if (result >= 0)
                    {
                        // Invoke runs the lambda on the UI thread and waits for it, so the area is
                        // visible before true is returned; a null area is only logged and still
                        // gives true.
                        DispatcherHelper.UIDispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() =>
                        {
                            if (this._videoArea != null)
                            {
                                this._videoArea.Visibility = Visibility.Visible;
                            }
                            else
                            {
                                PelveNo.Instance.WriteLog("VideoConsultImp StartVideo _videoArea == null", PelveNoTypeEnum.Debug);
                            }
                        }));
                       
                        
                        return true;
                    }
                    else
                    {
                        PelveNo.Instance.WriteLog(string.Format("VideoConsultImp StartVideo result == {0}", result), PelveNoTypeEnum.Debug);
                    }

                }
                else 
                {
                    // Reached when no nonzero pair was passed in this call or in any call since
                    // the last SetVideoParentControl.
                    PelveNo.Instance.WriteLog(string.Format("VideoConsultImp StartVideo 窗口句柄 local={0} remote={1}", this._localHandle, this._remoteHandle), PelveNoTypeEnum.Debug);
                }

            }
            catch (Exception ex)
            {

                PelveNo.Instance.WriteLog("VideoConsultImp StartVideo", ex, PelveNoTypeEnum.Debug);
            }
            return false;
        }

        public void StopVideo()
        {
            try
            {
                PelveNo.Instance.WriteLog("VideoConsultImp StopVideo", PelveNoTypeEnum.Debug);
                // If the SDK stop call throws, the area stays visible, because the dispatcher call
                // is skipped.
                ConsultSdk.CustomStopVideoIntercom();
                DispatcherHelper.UIDispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() =>
                {
                    if (this._videoArea != null)
                    {
                        this._videoArea.Visibility = Visibility.Hidden;
                    }
                    else
                    {
                        PelveNo.Instance.WriteLog("VideoConsultImp StopVideo _videoArea == null", PelveNoTypeEnum.Debug);
                    }
                }));
            }
            catch (Exception ex)
            {

                PelveNo.Instance.WriteLog("VideoConsultImp StopVideo", ex, PelveNoTypeEnum.Debug);
            }

        }


        public bool CustomSendCustomMsg(Dictionary<string, object> paramters)
        {
            try
            {
                PelveNo.Instance.WriteLog("VideoConsultImp CustomSendCustomMsg", PelveNoTypeEnum.Debug);
                string msg = null;
                if (paramters != null)
                {
                    msg = (string)paramters["CustomMsg"];
                }
                // With null parameters, null is passed as the message; a negative result gives
                // false.
                int result = ConsultSdk.CustomSendCustomMsg(msg);
                PelveNo.Instance.WriteLog(string.Format("VideoConsultImp PharmacistPushDrug result={0}", result), PelveNoTypeEnum.Debug);
                if (result < 0)
                {
                    return false;
                }
                return true;

            }
            catch (Exception ex)
            {
                PelveNo.Instance.WriteLog("VideoConsultImp PharmacistPushDrug", ex, PelveNoTypeEnum.Debug);
                return false;
            }
        }


        public void ClearResource()
        {

            try
            {
                // Stop runs before close; if either throws, the remaining steps, including hiding
                // the area, are skipped.
                ConsultSdk.CustomStopVideoIntercom();
                PelveNo.Instance.WriteLog("ConsultSdk.CustomStopVideoIntercom", PelveNoTypeEnum.Debug);
                ConsultSdk.CustomCloseUdpConnection();
                PelveNo.Instance.WriteLog("ConsultSdk.CustomCloseUdpConnection", PelveNoTypeEnum.Debug);

                DispatcherHelper.UIDispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() =>
                {
                    if (this._videoArea != null)
                    {
                        this._videoArea.Visibility = Visibility.Hidden;
                        // After this, StartVideo cannot show anything until SetVideoParentControl
                        // supplies a new element.
                        this._videoArea = null;
                    }
                    else
                    {
                        PelveNo.Instance.WriteLog("VideoConsultImp ClearResource ", PelveNoTypeEnum.Debug);
                    }
                }));

            }
            catch (Exception ex)
            {

                PelveNo.Instance.WriteLog("VideoConsultImp ClearResource", ex, PelveNoTypeEnum.Debug);
            }
        }


        public void SetVideoParentControl(FrameworkElement element)
        {
            // A null element keeps the current area, but the handles are always reset, so the next
            // StartVideo must pass a new nonzero pair.
            if (element != null)
            {
                this._videoArea = element;
            }
            this._localHandle = IntPtr.Zero;
            this._remoteHandle = IntPtr.Zero;
        }
    }
}
