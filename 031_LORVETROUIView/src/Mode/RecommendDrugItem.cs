/*
 * Prescription entry with its business id and time, review status, reason, code, url and
 * recommended drug list. docStatus starts at -1, status and presType start at 0, and Drugs stays
 * null until assigned.
 */
using LORVETRO.Trade.APPMWebService.Entries.RequestEntry;
using System.Collections.Generic;

namespace LORVETRO.UI.View.Mode
{
    public class RecommendDrugItem
    {
        /// <summary>
        /// 处方单id
        /// </summary>
        public long BusiId { get; set; }
        public string BusiTime { get; set; }
        public bool CanViewRecipe { get; set; }
        public string url { get; set; }
        public int status { get; set; }
        public string reason { get; set; }
        public string optionPharms { get; set; }
        public string code { get; set; }
        public List<RecommendDrugInfoRes> Drugs { get; set; }
        public string docResult { get; set; }
        public int docStatus { get; set; } = -1;
        public int presType { get; set; }
    }
}
