/*
 * Fetches the doctor list for a medical insurance consultation and stores in the flow a DoctorInfo
 * whose account holds every available account. It then shows a modal scan window for the first
 * listed doctor. A true dialog result advances the flow; anything else goes back. When GetDoctor
 * fails, InitResource goes back without creating the window.
 */
using SyreTia.Log;
using DradaRio;
using DradaRio.Doctor;
using DradaRio.Service;
using DradaRio.User;
using LORVETRO.Trade;
using LORVETRO.Trade.APPMWebService.Entries.RequestEntry;
using LORVETRO.Trade.APPMWebService.Entries.ResponseEntry;
using LORVETRO.UI.StepNode;
using LORVETRO.UI.View.Views;
using System;
using System.Collections.Generic;
using System.Windows;

namespace LORVETRO.UI.VirtualStep
{
    public class MedicalInsuranceScanQrcodeStep : StepNodeBase
    {
        private MedicalInsuranceScanQrcode waitWindow;
        private string doctorAccout = "";
        public override void InitResource()
        {
            #region 结果数据处理
            // Clears the shared user info every time the step starts.
            UserInfoDmn.Instance.Clear();
            if (waitWindow?.IsActive == true)
            {
                waitWindow.Close();
            }
            bool getDoct = GetDoctor();
            if (!getDoct)
            {
                OnBackRequest();
                PelveNo.Instance.WriteLog("山东医保获取医生失败");
                return;
            }
            waitWindow = new MedicalInsuranceScanQrcode(doctorAccout, "");
            waitWindow.Owner = Application.Current.MainWindow;
            var result = waitWindow.ShowDialog();
            if (result == true)
            {
                OnNextRequest();
                return;
            }
            OnBackRequest();
            #endregion
        }

        public override void ClearResource()
        {
            try
            {
                waitWindow?.Close();
            }
            catch (Exception)
            {
            }
        }


        public bool GetDoctor()
        {
            List<DoctorStatus> doctorStatusList = new List<DoctorStatus>();
            // The call fills doctorStatusList by ref; only a result code of 0 counts as success.
            int GetDoctorResultCode = APPMWebService.Instance.GetSdMedicareDoctor(1, ref doctorStatusList);

            if (0 != GetDoctorResultCode)
            {
                PelveNo.Instance.WriteLog(string.Format("APPMWebService searchDoctorWithServiceArea resultCode={0}", GetDoctorResultCode));
                View.Views.Common.Prompt.PromptWindow4.Instance.SetPromptText("获取医生失败！", true, "确定");
                return false;
            }

            //根据对接人工的要求：账号为0，1的医生账号返回云Pc 排序是后台接口进行逻辑处理
            if (doctorStatusList?.Count > 0)
            {
                DoctorInfo dInfo = new DoctorInfo();
                // The first entry's account is used both for the detail lookup and for the scan
                // window's constructor.
                doctorAccout = doctorStatusList[0].account;
                // Details come from the DoctorDmn cache first, and the remote call runs only on a
                // cache miss. If the remote call fails or returns nothing, dInfo is not replaced
                // by its result.
                if (!DoctorDmn.Instance.GetDoctorInfoByAccount(doctorAccout, ref dInfo))
                {
                    List<string> accountList = new List<string>();
                    accountList.Add(doctorAccout);
                    List<DoctorInfo> list = new List<DoctorInfo>();
                    GetDoctorResultCode = APPMWebService.Instance.GetDoctorsDetail(accountList, ref list);
                    if (GetDoctorResultCode == 0 && list != null && list.Count > 0)
                    {
                        dInfo = list[0];
                    }
                }

                string accounts = "";
                foreach (var dt in doctorStatusList)
                {
                    // Only status 0 or 1 is kept, and each kept account is followed by '|'. For
                    // example, accounts a (0), b (2) and c (1) give "a|c|". If none qualify,
                    // account becomes empty, yet the method still returns true.
                    if (0 == dt.status || 1 == dt.status)
                    {
                        accounts += dt.account + '|';
                    }
                }
                dInfo.account = accounts;
                SetFlowResource("DoctorInfo", dInfo);
                return true;
            }
            View.Views.Common.Prompt.PromptWindow4.Instance.SetPromptText("没有医生在线！", true, "确定");
            return false;
        }
    }
}
