/*
 * Shows a modal doctor detail window for the doctor and disease chosen earlier in the flow. It
 * advances on a confirmed result and goes back otherwise. The window's consult button callback
 * sets ConditionNextSkip from the business entry type, which selects the following step. Missing
 * disease data sends the flow back without showing anything. Disease ids in a fixed special set
 * open a variant window that also displays the disease name.
 */
using SyreTia.DataDefine;
using SyreTia.Log;
using DradaRio;
using DradaRio.Business;
using DradaRio.Prescription;
using LORVETRO.UI.View;
using LORVETRO.UI.View.Common;
using LORVETRO.UI.View.Views;
using LORVETRO.UI.StepNode;
using JalriNix;
using System;
using System.Linq;
using System.Windows;

namespace LORVETRO.UI.VirtualStep
{
    /// <summary>
    /// 医生详情显示（初始化350）
    /// </summary>
    public class DoctorDetailDisplay : StepNodeBase, IClearExtra
    {
        /// <summary>
        /// Static shortcut to the shared business type, so reads and writes go directly to
        /// ConsultBusinessDmn.
        /// </summary>
        public static EntryType Entry { get => ConsultBusinessDmn.Instance.BusinessType; set => ConsultBusinessDmn.Instance.BusinessType = value; }

        public DoctorInfo DoctorInfo
        {
            get
            {
                DoctorInfo doctorInfo = null;
                try
                {
                    object res = GetFlowResource("DoctorInfo");
                    if (res != null)
                    {
                        doctorInfo = (DoctorInfo)res;
                    }
                }
                catch (Exception) { }
                return doctorInfo;
            }
        }

        /// <summary>
        /// 患者病种id
        /// </summary>
        public long DiseasesId
        {
            get
            {
                // -9999999 marks a missing value; if the resource is present but not numeric,
                // TryParse sets the value to 0 instead of keeping the marker.
                long diseasesId = -9999999;
                try
                {
                    object res = GetFlowResource("DiseasesId");
                    if (res != null)
                    {
                        long.TryParse(res.ToString(), out diseasesId);
                    }
                }
                catch (Exception) { }
                return diseasesId;
            }
        }

        /// <summary>
        /// 患者病种名字
        /// </summary>
        public string DiseasesName
        {
            get
            {
                string diseasesName = null;
                try
                {
                    object res = GetFlowResource("DiseasesName");
                    if (res != null)
                    {
                        diseasesName = (string)res;
                    }
                }
                catch (Exception) { }
                return diseasesName;
            }
        }

        /// <summary>
        /// Kept so ClearResource and ClearExtraWindow can close it if the flow moves on while it is
        /// open.
        /// </summary>
        private DocDetailWindow ddw;
        /// <summary>
        /// 特殊病种之医生详情窗口
        /// </summary>
        private long[] specialDiseaseIDs = new long[]
            {
                3,//阴道炎
                6,//妇科
                7//男科
            };



        public override void InitResource()
        {
            base.InitResource();
            if (DiseasesId == -9999999 || String.IsNullOrEmpty(DiseasesName))
            {
                PelveNo.Instance.WriteLog("DoctorDetailDisplay ，DiseasesId == -1 || String.IsNullOrEmpty(DiseasesName)");
                OnBackRequest();
                return;
            }
            if (specialDiseaseIDs.Contains(DiseasesId))
            {
                ddw = new DocDetailWindow(DoctorInfo, true, DiseasesName);
            }
            else
            {
                ddw = new DocDetailWindow(DoctorInfo, false, "");
            }
            // Subscribed before ShowDialog blocks, so a click during the dialog reaches OnConsult.
            ddw.ConsultButtonClickCallBack += OnConsult;

            if (ddw.ShowDialog() == true)
            {
                OnNextRequest();
            }
            else
                OnBackRequest();
        }
        public override void ClearResource()
        {
            base.ClearResource();
            ddw?.Close();
        }

        /// <summary>
        /// 点击咨询按钮事件响应
        /// </summary>
        public void OnConsult()
        {
            // DTP medicine advice leaves ConditionNextSkip unchanged; every other entry type
            // except mental consulting routes to the fee and usage check.
            if (Entry == EntryType.Mental_ConsultDoctor)
            {
                // 精神病咨询 不进行有效时间 协议展示
                ConditionNextSkip = "用户协议4";
            }
            else if (Entry == EntryType.DTP_MedicineAdivceDoctor)
            {
                // DTP首次开处方，指定医生，不管滴滴，诊所，直接下一步。
                return;
            }
            else
            {
                ConditionNextSkip = "检查费用和使用情况";
            }
        }

        /// <summary>
        /// Lets the flow close the detail window through IClearExtra without the rest of
        /// ClearResource.
        /// </summary>
        public void ClearExtraWindow()
        {
            ddw?.Close();
        }
    }
}
