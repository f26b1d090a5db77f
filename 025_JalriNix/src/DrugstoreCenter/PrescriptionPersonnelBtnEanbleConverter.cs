/*
 * Decides whether the prescribe button is enabled. When values[0] parses to 1 (prescription mode),
 * it needs values[1] to be a non-empty sequence. In any other mode it needs values[3], the doctor
 * inquiry flag, to be non-empty text and values[2] to be a non-empty sequence. Any exception gives
 * false.
 */
using System;
using System.Collections.Generic;
using System.Windows.Data;

namespace JalriNix.DrugstoreCenter
{
    /// <summary>
    /// 处方开方按钮转换器（药品数量大于0且处方模式开 为可用）
    /// </summary>
    public class PrescriptionPersonnelBtnEanbleConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            bool isEnable = false;
            if (values == null || values.Length < 3) return isEnable;
            try
            {
                string openPrescriptionModel = values[0].ToString();//开启处方模式
                // The ?. operator turns a null fourth value into null, which the non-prescription
                // branch treats as doctor inquiry being off.
                string InquirySer = values[3]?.ToString();//医生问诊开启与否
                int i = 0;
                int.TryParse(openPrescriptionModel, out i);
                //启用处方模式
                if (i == 1)
                {
                    var obj = values[1];
                    if (obj != null)
                    {
                        var list = obj as IEnumerable<object>;
                        if (list != null)
                        {
                            List<object> productList = new List<object>();
                            productList.AddRange(list);
                            if (productList.Count > 0)
                            {
                                isEnable = true;
                            }
                        }
                    }
                }
                else
                {
                    // Returns at once without looking at values[2]. Example: mode "0", inquiry "",
                    // and a list of three items gives false.
                    if (string.IsNullOrEmpty(InquirySer)) //医生未开通 不启用咨询方剂
                        return false;
                    var obj = values[2];
                    if (obj != null)
                    {
                        // The same covariance rule as the mode branch applies: sequences of value
                        // types fail the cast and leave the result false.
                        var list = obj as IEnumerable<object>;
                        if (list != null)
                        {
                            List<object> productList = new List<object>();
                            productList.AddRange(list);
                                if (productList.Count > 0)
                            {
                                isEnable = true;
                            }
                        }
                    }
                }
                        
                    
            }
            catch (Exception)
            {
            }
            // The flag is only set to true at the end of a successful check, so when an exception
            // is caught the result is false.
            return isEnable;
        }

        /// <summary>
        /// 转换器的来源绑定所需的方法
        /// </summary>
        /// <param name="value"></param>
        /// <param name="targetTypes"></param>
        /// <param name="parameter"></param>
        /// <param name="culture"></param>
        /// <returns></returns>
        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            // Returns null because the binding only runs one way.
            return null;
        }
    }
}
