/*
 * Picks a doctor for an automatic video consultation and downloads that doctor's video to a local
 * file before moving the step flow on. InitResource runs the whole sequence on a background task:
 * ChooseCVideoDoctor asks the web service for candidates, the list is filtered to entries with an
 * HTTP video URL, GetRandomCVideoDoctorData picks one, and DownloadVideoAndSaveAsAFile stores the
 * video. The task and its dispatcher callbacks share captured locals (rsp, doctors, filePath,
 * cvDoctorData), which the task writes before posting the callback that reads them. Any UI work,
 * and every return or next request, is posted to the Dispatcher because the work itself runs off
 * the UI thread.
 */
namespace LORVETRO.UI.View.Views.AutoVideoConsult
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Net;
    using System.Threading;
    using System.Threading.Tasks;
    using System.Windows;
    using System.Windows.Threading;
    using SyreTia.DataDefine.Entity.Drug;
    using SyreTia.Log;
    using SyreTia.Utility;
    using DradaRio;
    using DradaRio.Business;
    using DradaRio.Service;
    using LORVETRO.Trade;
    using LORVETRO.Trade.APPMWebService.Entries;
    using LORVETRO.Trade.APPMWebService.Entries.RequestEntry;
    using LORVETRO.Trade.APPMWebService.Entries.ResponseEntry;
    using LORVETRO.UI.StepNode;
    using LORVETRO.UI.View.Views.Home;

    public class DownloadVideoStep : StepNodeBase
    {
        public override void InitResource()
        {
            base.InitResource();

            // The shared quick-prescription data is read once here, on the calling thread, and
            // then used by the background task. The same shared object later receives the chosen
            // doctor's account.
            var quickPrescriptionData = QuickPrescriptionBusinessDmn.Instance.QuickPrescriptionData;

            Result<List<ChooseCVideoDoctorData>, object> rsp = null;
            bool isSuccess = false;
            List<ChooseCVideoDoctorData> doctors = null;
            string filePath = null;
            ChooseCVideoDoctorData cvDoctorData = null;
            // The lookup, filter and download block on network calls and Thread.Sleep retries, so
            // they run on a pool thread rather than the UI thread. Each outcome ends in exactly
            // one posted callback, either a return request or a next request.
            Task.Factory.StartNew(() =>
            {
                Console.WriteLine("展示 instanceWithBackgroundNoClose");
                // The "please wait" prompt is posted with BeginInvoke rather than Invoke, so the
                // task keeps going without waiting for the prompt to appear.
                this.Dispatcher.BeginInvoke(
                        new Action(
                            () =>
                        {
                            LORVETRO.UI.View.Views.Common.Prompt.PromptWindow4.InstanceWithBackgroundNoClose.SetPromptText("正在查找医生请稍等！");
                        }));

                // A false result covers both a failed service call after its retries and an
                // exception such as an unsupported consultType; both close the waiting prompt and
                // return.
                isSuccess = this.ChooseCVideoDoctor(quickPrescriptionData, ref rsp);
                if (!isSuccess)
                {
                    this.Dispatcher.BeginInvoke(
                       new Action(
                           () =>
                       {
                           Console.WriteLine("ChooseCVideoDoctor 失败， 关闭instanceWithBackgroundNoClose");
                           PelveNo.Instance.WriteLog("自动视频咨询，调接口失败。");

                           LORVETRO.UI.View.Views.Common.Prompt.PromptWindow4.Instance.SetPromptText("获取医生失败", true, "确定", null);
                           LORVETRO.UI.View.Views.Common.Prompt.PromptWindow4.InstanceWithBackgroundNoClose.NewClose(false);
                           this.OnReturnRequest();
                       }));
                    return;
                }

                if (rsp.result != null && rsp.result.Count > 0)
                {
                    // Keeps only doctors whose videoUrl matches the HTTP pattern. A null videoUrl
                    // makes Regex.IsMatch throw; the catch turns that into false, so such a doctor
                    // is dropped instead of failing the whole filter.
                    doctors = rsp.result.FindAll(d =>
                    {
                        try
                        {
                            return System.Text.RegularExpressions.Regex.IsMatch(d.videoUrl, UrlHelper.HTTP_PATTERN);
                        }
                        catch
                        {
                        }

                        return false;
                    });
                }

                // This check also covers rsp.result being null or empty, because doctors then
                // stays null.
                if (doctors == null || doctors.Count == 0)
                {
                    this.Dispatcher.BeginInvoke(
                        new Action(
                            () =>
                        {
                            Console.WriteLine("没有医生在线 关闭instanceWithBackgroundNoClose");
                            LORVETRO.UI.View.Views.Common.Prompt.PromptWindow4.InstanceWithBackgroundNoClose.NewClose(false);
                          

                            LORVETRO.UI.View.Views.Common.Prompt.PromptWindow4.Instance.SetPromptText("没有医生在线", true, "确定", null);
                            this.OnReturnRequest();
                        }));
                    return;
                }

                // The list is non-empty here, so the random index is always valid.
                cvDoctorData = this.GetRandomCVideoDoctorData(doctors);

                if (!this.DownloadVideoAndSaveAsAFile(cvDoctorData.videoUrl, ref filePath))
                {
                    this.Dispatcher.BeginInvoke(
                      new Action(
                          () =>
                      {
                          Console.WriteLine("下载视频失败 关闭instanceWithBackgroundNoClose");
                          PelveNo.Instance.WriteLog("自动视频咨询，下载视频失败。");

                          LORVETRO.UI.View.Views.Common.Prompt.PromptWindow4.InstanceWithBackgroundNoClose.NewClose(false);
                          LORVETRO.UI.View.Views.Common.Prompt.PromptWindow4.Instance.SetPromptText("获取医生失败", true, "确定", null);
                          this.OnReturnRequest();
                      }));
                    return;
                }

                // Only the success path writes flow state, and it does so on the UI thread. A
                // failed lookup or download therefore leaves the flow resources and the shared
                // account unchanged.
                this.Dispatcher.BeginInvoke(
                    new Action(
                        () =>
                    {
                        cvDoctorData.filePath = filePath;
                        QuickPrescriptionBusinessDmn.Instance.QuickPrescriptionData.account = cvDoctorData.account;
                        this.SetFlowResource("CVideoDoctorData", cvDoctorData);

                        DoctorInfo doctorInfo = new DoctorInfo();
                        doctorInfo.account = cvDoctorData.account;
                        doctorInfo.fullName = cvDoctorData.name;

                        this.SetFlowResource("DoctorInfo", doctorInfo);

                        // ConditionNextSkip is set before OnNextRequest, so the branch value is
                        // already in place when the next step is requested.
                        this.ConditionNextSkip = "自动视频";
                        this.OnNextRequest();
                    }));
            });
        }

        /// <summary>
        /// Builds the request from the consult type and the cached store and chain ids, then calls
        /// the service. Returns true as soon as a call returns 0 with a response. Consult types
        /// other than ChineseMedicineRecipe (type 0) and TCMJJ (type 1) throw inside the try, so
        /// they are logged and produce false.
        /// </summary>
        public bool ChooseCVideoDoctor(QuickPrescriptionData<PcDrug> data, ref Result<List<ChooseCVideoDoctorData>, object> rsp)
        {
            try
            {
                ChooseCVideoDoctorParam p = new ChooseCVideoDoctorParam();

                if (data.consultType == (long)EntryEnums.ChannelTypeEnum.ChineseMedicineRecipe) // 中药
                {
                    p.type = 0;
                }
                else if (data.consultType == (long)EntryEnums.ChannelTypeEnum.TCMJJ) //中气减肥
                {
                    p.type = 1;
                }
                else
                {
                    throw new Exception(string.Format("错误的处方类型 consultType={0}", data.consultType));
                }

                long chainId = 0;
                // chainId is optional: if the cached string does not parse, p.chainId is left at
                // its default. storeID is required, and long.Parse throws on a bad value, which
                // the catch turns into false.
                if (long.TryParse(RequestCachData.Instance.chainId, out chainId))
                {
                    p.chainId = chainId;
                }

                p.storeId = long.Parse(RequestCachData.Instance.storeID);

                // The loop counts i from 2 down to 1, so there are exactly two attempts. A failed
                // attempt sleeps one second, the last one included, so a double failure takes
                // about two seconds.
                for (int i = 2; i > 0; i--)
                {
                    // A fresh Result is created for each attempt, so the caller never sees a
                    // partly filled response from an earlier try.
                    rsp = new Result<List<ChooseCVideoDoctorData>, object>();
                    if (APPMWebService.Instance.CallService("APPMWebService", "ChooseCVideoDoctor", p, ref rsp) == 0 && rsp != null)
                    {
                        return true;
                    }
                    else
                    {
                        Thread.Sleep(1000);
                    }
                }
            }
            catch (Exception ex)
            {
                PelveNo.Instance.WriteLog("ChooseCVideoDoctor  异常", ex);
            }

            return false;
        }

        /// <summary>
        /// Random.Next's upper bound is exclusive. With 3 doctors, num is 0, 1 or 2. The caller has
        /// to pass a non-empty list, because with 0 doctors Next returns 0 and the indexer throws.
        /// </summary>
        public ChooseCVideoDoctorData GetRandomCVideoDoctorData(List<ChooseCVideoDoctorData> cVideoDoctors)
        {
            Random r = new Random();
            var num = r.Next(0, cVideoDoctors.Count);
            return cVideoDoctors[num];
        }

        /// <summary>
        /// Downloads the video into memory and saves it under the base directory's AutoVideo
        /// folder. The file name is built from the resource name and extension parsed from the URL.
        /// The loop runs for i = 0, 1, 2, giving up to three attempts with a one-second pause after
        /// each failed one. filePath is assigned before the save, so it can hold a path even when
        /// the method returns false.
        /// </summary>
        public bool DownloadVideoAndSaveAsAFile(string url, ref string filePath)
        {
            for (int i = 0; i <= 2; i++)
            {
                try
                {
                    ResourceInfo videoResource = UrlHelper.GetResourceName(url);
                    // An unparseable URL cannot improve on a retry, so break leaves the loop at
                    // once and the method returns false without sleeping.
                    if (videoResource == null)
                    {
                        PelveNo.Instance.WriteLog("下载并保存视频失败：url解析错误，url=" + url);
                        break;
                    }

                    byte[] bytes;
                    // The whole response is held in a byte array before anything is written, so a
                    // failed download never leaves a partial file behind.
                    using (WebClient wc = new WebClient())
                    {
                        bytes = wc.DownloadData(url);
                    }

                    var folder = Path.Combine(AppDirectory.GetBaseDir(true), "AutoVideo");
                    filePath = Path.Combine(folder, $"{videoResource.ResourceName}.{videoResource.ExtenstionName}");
                    if (FileHelper.SaveByteToFile(filePath, bytes))
                    {
                        return true;
                    }
                }
                catch (Exception ex)
                {
                    PelveNo.Instance.WriteLog("下载并保存视频失败：", ex);
                }

                Thread.Sleep(1000);
            }
            return false;
        }
    }
}
