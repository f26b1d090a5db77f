/*
 * Returns true only when prescription mode is on and there are products, for use as a
 * multi-binding that enables the prescription image. values[0] holds the mode and must parse to 1.
 * values[1] must be a non-empty sequence. Any other case, and any exception, gives false.
 */
using System;
using System.Collections.Generic;
using System.Windows.Data;

namespace JalriNix.DrugstoreCenter
{
    /// <summary>
    /// 处方图片转换器（药品数量大于0且处方模式开 为可用）
    /// </summary>
    public class AmountIsEanbleConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            bool isEnable = false;
            // With fewer than two bound values the method returns false before it indexes the
            // array.
            if (values == null || values.Length < 2) return isEnable;
            try
            {
                // A null mode value throws NullReferenceException here; the catch below swallows
                // it, so the result is false.
                string openPrescriptionModel = values[0].ToString();
                int i = 0;
                // When TryParse fails it sets i to 0, so a mode that is not a number takes the
                // disabled branch.
                int.TryParse(openPrescriptionModel, out i);
                //启用处方模式
                if (i == 1)
                {
                    var obj = values[1];
                    if (obj != null)
                    {
                        // The as-cast relies on covariance, so it only succeeds for sequences of
                        // reference types: a List<string> passes, but a List<int> gives null and
                        // the result stays false.
                        var list = obj as IEnumerable<object>;
                        if (list != null)
                        {
                            List<object> productList = new List<object>();
                            // The sequence is copied only so it can be counted, which enumerates
                            // all of it.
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
                    isEnable = false;
                }
                            
            }
            catch (Exception)
            {
            }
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
