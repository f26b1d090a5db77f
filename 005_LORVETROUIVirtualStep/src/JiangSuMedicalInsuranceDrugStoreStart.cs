/*
 * Seeds the flow with a default query range from 00:00:00 today to the current moment, both
 * formatted with DateTimeHelper.format1. It resets paging to page 1 and the selection index to 0,
 * then advances immediately without user input.
 */
using SyreTia.Utility;
using LORVETRO.UI.StepNode;
using System;



namespace LORVETRO.UI.VirtualStep
{
    public class JiangSuMedicalInsuranceDrugStoreStart : StepNodeBase
    {
        public override void InitResource()
        {
            base.InitResource();
            string startDate, endDate;
            var dt = DateTime.Now;
            var year = DateTime.Now.Year;
            var mouth = DateTime.Now.Month;
            var day = DateTime.Now.Day;
            dt = new DateTime(year, mouth, day, 0, 0, 0);

            startDate = dt.ToString(DateTimeHelper.format1);
            endDate = DateTime.Now.ToString(DateTimeHelper.format1);

            SetFlowResource("startDate", startDate);
            SetFlowResource("endDate", endDate);
            SetFlowResource("CurrentPage", "1");
            SetFlowResource("RecordSelectedIndex", 0);
            OnNextRequest();
        }
    }
}
