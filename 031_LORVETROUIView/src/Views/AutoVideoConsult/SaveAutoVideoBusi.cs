/*
 * Saves an automatic video consult as a business record built from the stored WeChat scan data,
 * then keeps the returned busiId and code for later steps. SaveBusi runs on a background task,
 * converts the scan data with ConvertQuickScanDataToSaveCVideoParam and calls the SaveCVideoBusi
 * service with one retry. The result is handled on the UI thread. Success writes
 * PrescriptionData's TaskLongId and ConsultBusinessDmn's code, then moves on. Failure closes the
 * waiting prompt, shows an error and goes back.
 */
using SyreTia.DataDefine.Entity.Drug;
using SyreTia.Log;
using DradaRio.Business;
using DradaRio.Prescription;
using DradaRio.Service;
using LORVETRO.Trade;
using LORVETRO.Trade.APPMWebService.Entries;
using LORVETRO.Trade.APPMWebService.Entries.RequestEntry;
using LORVETRO.Trade.APPMWebService.Entries.ResponseEntry;
using LORVETRO.UI.StepNode;
using JalriNix;
using APPMWebService = DradaRio.Service.APPMWebService;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using PrescriptionData = DradaRio.Prescription.PrescriptionData;

namespace LORVETRO.UI.View.Views.AutoVideoConsult
{
    public class SaveAutoVideoBusi : StepNodeBase
    {
        public override void InitResource()
        {
            base.InitResource();

            Task.Factory.StartNew(() =>
            {
                SaveCVideoBusiData data = null;
                bool isSuccess = SaveBusi(out data);

                Dispatcher.BeginInvoke(new Action(() =>
                {
                    if (isSuccess)
                    {
                        // data is set here because SaveBusi returns true only after assigning a
                        // checked result to it.
                        PrescriptionData.Instance.TaskLongId = data.busiId;
                        ConsultBusinessDmn.Instance.code = data.code;

                        OnNextRequest();
                        return;
                    }

                    Console.WriteLine("保存业务失败 关闭instanceWithBackgroundNoClose");

                    // The background prompt window is closed before the error prompt appears, and
                    // OnReturnRequest sends the flow back rather than forward.
                    LORVETRO.UI.View.Views.Common.Prompt.PromptWindow4.InstanceWithBackgroundNoClose.NewClose(false);
                    LORVETRO.UI.View.Views.Common.Prompt.PromptWindow4.Instance2.SetPromptText($"获取业务数据失败，请重试。", false, null);
                    OnReturnRequest();
                }));
            });
        }

        /// <summary>
        /// Numeric fields arrive as strings and are parsed with TryParse. One that doesn't parse
        /// leaves that property as the new parameter object set it, and the save goes ahead.
        /// </summary>
        private SaveCVideoBusiParam ConvertQuickScanDataToSaveCVideoParam(DradaRio.WeChatCallBackData<DradaRio.QuickPrescriptionData<PcDrug>> wechatData)
        {
            var data = wechatData.data;

            var busi = new SaveCVideoBusiParam();
            busi.account = data.account;
            int n = 0;
            if (int.TryParse(data.confirmed, out n))
            {
                busi.confirmed = n;
            }
            busi.custAge = data.custAge;
            busi.custName = data.custName;
            int sex = 0;
            if (int.TryParse(data.custSex, out sex))
            {
                busi.custSex = sex;
            }
            busi.guoms = data.guoms;
            long h = 0L;
            if (long.TryParse(data.hospitalId, out h))
            {
                busi.hospitalId = h;
            }
            int m = 0;
            if (int.TryParse(data.custMonth, out m))
            {
                busi.monthAge = m;
            }
            busi.phone = data.phone;

            // consultType 5 maps to presType 2; every other value, 3 included, maps to 1.
            if (data.consultType == 5)
            {
                busi.presType = 2;
            }
            else
                busi.presType = 1;



            if (data.tags != null)
                busi.tags = data.tags;

            // The Contains checks keep each tag from being added twice. PCVideo is always present
            // afterwards, ZYCF is added when IsChineseMedicinePrescription is true, and JSJB when
            // IsMentalPrescription is true.
            if (!busi.tags.Contains("PCVideo"))
            {
                busi.tags.Add("PCVideo");
            }

            if (!busi.tags.Contains("ZYCF") && data.IsChineseMedicinePrescription)
            {
                busi.tags.Add("ZYCF");
            }
            if (!busi.tags.Contains("JSJB") && data.IsMentalPrescription)
            {
                busi.tags.Add("JSJB");
            }

            busi.remark = data.remark;
            busi.pharmAdvice = data.chineseMedicineDosage;
            busi.sfz = data.sfz;
            busi.sfzUrl = data.sfzUrl;

            long h2 = 0L;
            if (long.TryParse(data.storeId, out h2))
            {
                busi.storeId = h2;
            }
            busi.syptmFlag = data.syptmFlag;
            int m3 = 0;
            if (int.TryParse(data.type, out m3))
            {
                busi.type = m3;
            }
            double q = 0.0;
            if (double.TryParse(data.weight, out q))
            {
                busi.weight = q;
            }

            // drugQueryType comes from the outer wrapper's isCommonDrug, not from the inner data.
            busi.drugQueryType = wechatData.isCommonDrug;

            // With a null or empty drugList, drugs is not assigned here.
            if (data.drugList != null && data.drugList.Count > 0)
            {
                busi.drugs = new List<CVideoBusiDrug>();
                foreach (PcDrug dr in data.drugList)
                {
                    CVideoBusiDrug busiDrugInfo = new CVideoBusiDrug();
                    busiDrugInfo.chainSellId = dr.chainSellId;
                    busiDrugInfo.storeSellId = dr.storeSellId;
                    long n2 = 0L;
                    // A DrugId that isn't a whole number leaves drugId unset on that entry, but
                    // the entry is still added.
                    if (long.TryParse(dr.DrugId, out n2))
                    {
                        busiDrugInfo.drugId = n2;
                    }
                    busiDrugInfo.batch = dr.batch;
                    busiDrugInfo.drugNum = (int)dr.Count;
                    busiDrugInfo.dosage = dr.dosage;
                    busiDrugInfo.drugUnit = dr.DrugUnit;
                    busiDrugInfo.spec = dr.spec;

                    busi.drugs.Add(busiDrugInfo);
                }
            }

            return busi;
        }

        private bool SaveBusi(out SaveCVideoBusiData data)
        {
            data = null;
            try
            {
                var wechatData = QuickPrescriptionBusinessDmn.Instance.WechatCallBackData;
                // Missing scan data is raised as an exception, so it takes the same logging path
                // as a service failure and yields false.
                if (wechatData == null || wechatData.data == null)
                    throw new Exception("缺少扫码返回的数据");

                var para = ConvertQuickScanDataToSaveCVideoParam(wechatData);


                Result<SaveCVideoBusiData, object> resultJson = new Result<SaveCVideoBusiData, object>();
                int persist_code = 0;
                // At most two calls are made. The one-second pause follows only the first failed
                // call, since the second breaks out before sleeping.
                for (int i = 0; i < 2; i++)
                {
                    persist_code = APPMWebService.Instance.CallService<SaveCVideoBusiData, object>("APPMWebService", "SaveCVideoBusi", para, ref resultJson);
                    // A save counts as successful only with a zero return code, a result, a
                    // non-empty code and a non-zero busiId. Anything less counts as a failed try.
                    if (persist_code == 0 && resultJson.result != null && !string.IsNullOrEmpty(resultJson.result.code) && resultJson.result.busiId != 0)
                    {
                        data = resultJson.result;
                        return true;
                    }

                    if (i == 1)
                        break;

                    Thread.Sleep(1000);
                }

                // Only the return code of the last try is logged.
                PelveNo.Instance.WriteLog($"保存自动视频咨询业务失败 code={persist_code}");
            }
            catch (Exception ex)
            {
                PelveNo.Instance.WriteLog("保存自动视频咨询业务失败", ex);
            }


            return false;
        }
    }
}
