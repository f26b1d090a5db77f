/*
 * Flow step that, for psychiatric business, queries the store record on a background task and goes
 * back if the store has not opened that service; otherwise, or if the query fails, it advances.
 */
using System;
using System.Threading.Tasks;
using LORVETRO.UI.StepNode;
using DradaRio.Business;
using GalaSoft.MvvmLight.Threading;
using DradaRio.Service;
using LORVETRO.Trade.APPMWebService.Entries.RequestEntry;
using LORVETRO.UI.View.Views.Home;
using LORVETRO.UI.View.Views.Common.Prompt;
using LORVETRO.Trade;
using DradaRio.Store;

namespace LORVETRO.UI.VirtualStep
{
   public class CheckIsCanPsychiatry : StepNodeBase
   {
      public override void InitResource()
      {
         base.InitResource();
         if (ConsultBusinessDmn.Instance.IsCurPsychiatry)
         {
            // The web call runs off the UI thread, and DoWork posts its decision back through the
            // UI dispatcher.
            Task.Factory.StartNew(() => DoWork());
         }
         else
         {
            //不开通的情况下也往下走
            OnNextRequest();
         }
      }

      public override void ClearResource()
      {
         base.ClearResource();
      }

      private void DoWork()
      {
         DrugStore store = new DrugStore();
         int iRet = APPMWebService.Instance.GetStoreInfoByStoreId(RequestCachData.Instance.storeID, ref store);

         DispatcherHelper.UIDispatcher.BeginInvoke(new Action(() => {
            // A nonzero result skips the check, so a failed query still lets the consultation
            // continue.
            if (iRet == 0)
            {
               if (!StoreInfoDmn.Instance.IsOpenPsychiatry(store.psychiatry))
               {
                  PromptWindow2.Instance.SetPromptText("未开通此类咨询服务！");
                  OnBackRequest();
                  return;
               }
            }
            OnNextRequest();
         }));
      }
   }
}
