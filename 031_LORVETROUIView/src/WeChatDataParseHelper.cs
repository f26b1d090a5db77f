/*
 * Handles an insurance prescription callback. The JSON is deserialized into the nested callback,
 * data and drug types, and an exception is thrown when the result is empty or carries a nonzero
 * code. The data is then handed to QrCodeDmn for the prescribing screen, and its drug list is
 * converted to PcDrug entries. The converted list is broadcast through the MVVM Light messenger
 * under the "SelectedDrugSubmit" token, so the listeners on that token receive it only after the
 * scan data has been processed.
 */
using SyreTia.DataDefine.Entity.Drug;
using SyreTia.Log;
using SyreTia.Utility;
using DradaRio;
using GalaSoft.MvvmLight.Messaging;
using System;
using System.Collections.Generic;

namespace LORVETRO.UI.View
{
    public class WeChatDataParseHelper
    {
        /// <summary>
        /// 解析微信回调的患者医保请求数据
        /// </summary>
        /// <param name="jsonData"></param>
        public static void ParseWeChat (string jsonData)
        {
            // The raw callback JSON is logged before parsing, so the log holds the input even when
            // deserialization fails.
            PelveNo.Instance.WriteLog("ParseWeChatData, jsonData:" + jsonData);
            var dataObj = JsonDeal.JsonToObject < WeChatCallBackData < JiangSuMedicalInsuranceData < JiangSuMedicalInsuranceDrug >>> (jsonData);
            if (dataObj == null)
            {
                throw new Exception("解析患者医保请求数据为空，请稍后重试！");
            }
            // Any code other than 0 is treated as a failed request and stops processing before
            // anything reaches the prescribing screen.
            if(dataObj.code!=0)
            {
                throw new Exception("患者医保请求数据异常，请稍后重试！");
            }

            //处理药品数据，触发开方页面处理拿到的数据上屏
            QrCodeDmn.Instance.ParseScanQrcodeData<WeChatCallBackData<JiangSuMedicalInsuranceData<JiangSuMedicalInsuranceDrug>>, JiangSuMedicalInsuranceData<JiangSuMedicalInsuranceDrug>, JiangSuMedicalInsuranceDrug>(dataObj, dataObj.data);
            //转化药品数据，将微信(医保)的药品数据转为诊中的药品数据
            var drugs = ConvertDrugToPcDrug(dataObj?.data?.drugList);

            //药品数据处理完成后，触发诊中对诊断信息的操作
            Messenger.Default.Send<List<PcDrug>>(drugs, "SelectedDrugSubmit");
        }


        /// <summary>
        /// 药品数据将微信(医保)的药品数据转为诊中的药品数据
        /// </summary>
        /// <param name="drugs"></param>
        /// <returns></returns>
        public static List<PcDrug> ConvertDrugToPcDrug(List<JiangSuMedicalInsuranceDrug> drugs)
        {
            // Returns null, not an empty list, for missing or empty input. Otherwise each drug
            // maps one to one and in order to a PcDrug, with its numeric id turned into a string.
            if(drugs==null||drugs.Count==0)
            {
                return null;
            }
            var res = new List<PcDrug>();
            foreach (var item in drugs)
            {
                PcDrug temp = new PcDrug();
                temp.DrugId = item.id.ToString();
                temp.DrugName = item.commonName;
                temp.Count = item.count;
                temp.DrugUnit = item.drugUnit;
                temp.westernDosage = item.westernDosage;
                temp.drugNote = item.drugNote;
                res.Add(temp);
            }
            return res;
        }
    }
}
