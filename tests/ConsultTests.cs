/*
 * Checks two parts of the consult flow that need no server: the SDK type BusinessDealMng picks for
 * each entry type, and how ConsultBussinessControl moves its progress steps as SDK callback events
 * and the StartTalk message arrive. Both work on shared singletons, so each puts back what it
 * changed (mInsuranceType, ConsultType).
 */
using System.Collections.Generic;
using BriviNex.Manager;
using BriviNex.VisualCall;
using DradaRio.Business;
using GalaSoft.MvvmLight.Messaging;
using JalriNix;
using Xunit;

namespace Tests
{
    public class ConsultTests
    {
        // GetJsonStr itself does not run here: its base fields come from UserInfoDmn, whose BitmapImage field
        // (WPF) fails to load under Mono.
        [Fact]
        public void SdkTypeFollowsTheBusiness()
        {
            Assert.Equal(3, BusinessDealMng.Instance.GetConsultSDKType(EntryType.ConsultDoctor));
            Assert.Equal(3, BusinessDealMng.Instance.GetConsultSDKType(EntryType.DTP));
            Assert.Equal(9, BusinessDealMng.Instance.GetConsultSDKType(EntryType.MedicalInsurance));
            Assert.Equal(7, BusinessDealMng.Instance.GetConsultSDKType(EntryType.ThirdParty));
            Assert.Equal(4, BusinessDealMng.Instance.GetConsultSDKType(EntryType.None));
            ConsultBusinessDmn.Instance.mInsuranceType = 2; // a Jiangsu insurance business
            // Insurance type 2 turns ConsultDoctor into 9, the same value that MedicalInsurance
            // gives.
            Assert.Equal(9, BusinessDealMng.Instance.GetConsultSDKType(EntryType.ConsultDoctor));
            ConsultBusinessDmn.Instance.mInsuranceType = 0;
        }

        [Fact]
        public void ProgressMovesStepByStepAsTheSdkEventsArrive()
        {
            var ctl = ConsultBussinessControl.Instance;
            var states = new Dictionary<int, string> { { 0, "等待" }, { 1, "排队中" }, { 2, "接入中" }, { 99, "已完成" } };
            // Emptied first so only these three steps count; they are keyed 1 to 3 and share one
            // table of state names.
            ctl.ProgressItemDic.Clear();
            for (int i = 1; i <= 3; i++)
                ctl.ProgressItemDic.Add(i, new ConsultProgressItem(i, "步骤" + i, 0, states));
            ctl.SetWidth(1000);
            ctl.InitProgress();

            ctl.ConsultSdkCallback(new ConsultSDKCallbackData { PEvent = PharmacistEvent.P_ON_MATCH_USER_CHANGE, json_val = "{\"queued\":2}" });
            Assert.Equal(1, ctl.CurrentItem.StepIndex);
            Assert.StartsWith("排队中 0", ctl.CurrentItem.StrStepState); // two queued, 2 min each

            ctl.ConsultSdkCallback(new ConsultSDKCallbackData { PEvent = PharmacistEvent.P_ON_CONNECT_SERVER });
            // Connecting sets step 1 to state 2 (接入中) but does not move on to the next step.
            Assert.Equal(2, ctl.ProgressItemDic[1].StepState);
            Messenger.Default.Send<string>(null, "StartTalk"); // the Agora channel is joined
            // The StartTalk message finishes step 1 (99) and makes step 2 current.
            Assert.Equal(99, ctl.ProgressItemDic[1].StepState);
            Assert.Equal(2, ctl.CurrentItem.StepIndex);

            ctl.ConsultSdkCallback(new ConsultSDKCallbackData { PEvent = PharmacistEvent.P_ON_CONN_QUIT });
            // Quitting the connection skips to step 3 in state 1.
            Assert.Equal(3, ctl.CurrentItem.StepIndex);
            Assert.Equal(1, ctl.CurrentItem.StepState);

            Assert.False(ctl.PharDoNext(99)); // the pharmacist moves on only in fast mode
            var consultType = ConsultBusinessDmn.Instance.ConsultType;
            ConsultBusinessDmn.Instance.ConsultType = ValmeViaType.Fast;
            // ConsultType is put back in finally, so a failed assert cannot leave fast mode on for
            // other tests.
            try
            {
                Assert.True(ctl.PharDoNext(99));
                Assert.Equal(99, ctl.ProgressItemDic[3].StepState);
                // Finishing the last step leaves no current step.
                Assert.Null(ctl.CurrentItem);
            }
            finally
            {
                ConsultBusinessDmn.Instance.ConsultType = consultType;
            }
        }
    }
}
