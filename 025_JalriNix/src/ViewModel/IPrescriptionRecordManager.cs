/*
 * Declares the contract for a paged prescription record view: loading records from string
 * key-value pairs, loading a page, showing one item, and reading or setting the current page, the
 * total pages and a count.
 */
using System.Collections.Generic;
using LORVETRO.UI.View.Mode;

namespace JalriNix.ViewModel
{
    /// <summary>
    /// 处方
    /// </summary>
    public interface IPrescriptionRecordManager
    {
        /// <summary>
        /// 清空数据
        /// </summary>
        void Clear();
        void GetRecords(Dictionary<string, string> pairs);
        void GetPageRecords();
        void ShowPrescription(RecommendDrugItem recommendDrugItem);
        /// <summary>
        /// Takes the item by ref and returns an int, so an implementation can update the item while
        /// reporting a status code.
        /// </summary>
        int GetPrescriptionUrl(ref RecommendDrugItem recommendDrugItem);
        int GetCurrentPage();
        void SetCurrentPage(int value);
        int GetTotalPage();
        void SetTotalPage(int value);
        int GetBusiCount();
        void SetBusiCount(int value);

    }
}
