/*
 * Masks the middle of a displayed string, keeping some leading and trailing characters and
 * inserting mask symbols between them. Convert reads the rule from a MaskMultiConverterParam
 * passed as the binding parameter, or uses a default instance that keeps nothing at either end.
 * GetRealSymbolNumber decides how many symbols to insert and getSymbolList builds them. Convert
 * then shrinks the kept tail when the head, the symbols and the tail together would be longer than
 * the source.
 */
using System;
using System.Windows.Data;
using System.Globalization;
using System.Collections.Generic;

namespace SyreTia.Utility.Converter
{
    /// <summary>
    /// 文本屏显转换器：备注，这里存在一些术语使用歧义，以下文档说明以代码为准，代码以第一代支持的硬件功能为准
    /// 可以在绑定显示控件的时候，传递参数接收MaskParamConverter类型，这个类型包含了屏显的屏显规则参数
    /// MaskConverter使用说明：
    /// 1、源字符串被掩盖后的字符串长度只能等于或者小于源字符串
    /// 2、支持的最大的源字符串长度不能大于120个字符，字母数字和汉字的区别后续处理
    /// </summary>
    public class TextMaskConverter : IValueConverter
    {
        /// <summary>
        /// convert方法用于View层之前的值转换，返回值返回View的显示字符串
        /// </summary>
        /// <param name="value">源字符串</param>
        /// <param name="targetType">无需关心</param>
        /// <param name="parameter">参数用于指定屏蔽策略，备注：因该参数是可选参数，这里不对参数的非空性做检查，建议使用set*默认值的初始化对象</param>
        /// <param name="culture">无需关心</param>
        /// <returns></returns>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            string str = value?.ToString();
            // Null or empty values come back unchanged, without masking.
            if (string.IsNullOrEmpty(str))
            {
                return value;
            }
            MaskMultiConverterParam param = null;
            param= parameter as MaskMultiConverterParam;
            if (param == null)
            {
                // The default keeps no characters at either end, uses '*' and masks the whole
                // string, so "abc" becomes "***".
                param = new MaskMultiConverterParam();
            }

            //根据所需屏蔽的字符个数以及可用的屏蔽字符个数返回需要的屏蔽字符个数
            int realSymbolNumber = this.GetRealSymbolNumber(str, param);
            int afterUnMask = param.afterUnMask;

            System.Text.StringBuilder result = new System.Text.StringBuilder();

            // A string shorter than beforeUnMask is kept whole, and the symbols are still appended
            // after it: "ab" with 3 kept in front becomes "ab*".
            result.Append(str.Length <= param.beforeUnMask ? str : str.Substring(0, param.beforeUnMask));
            result.Append(this.getSymbolList(param.symbol, realSymbolNumber).ToArray());

            // Example: "abc" with 2 kept in front and 2 at the back gets one symbol, giving "ab*"
            // of length 3. The tail then shrinks to 3 - 3 = 0 and nothing more is added. With
            // "abcde", the tail keeps its 2 characters and the result is "ab*de".
            if (str.Length < result.Length + afterUnMask)
            {
                afterUnMask = str.Length - result.Length;
                if (afterUnMask < 0)
                {
                    afterUnMask = 0;
                }
            }
            if (afterUnMask > 0)
            {
                result.Append(str.Substring(str.Length - afterUnMask, afterUnMask));
            }
            return result.ToString();
        }
        /// <summary>
        /// 根据所需屏蔽的字符个数以及可用的屏蔽字符个数返回需要的屏蔽字符个数
        /// </summary>
        /// <param name="str"></param>
        /// <param name="param"></param>
        /// <returns></returns>
        public int GetRealSymbolNumber(string str, MaskMultiConverterParam param)
        {
            // Example: an 11-character string "12345678901" with 3 kept in front, 4 at the back
            // and symbolNumber 0 gets 11 - 3 - 4 = 4 symbols, giving "123****8901". A positive
            // symbolNumber is used as given, whatever the string's length.
            int realSymbolNumber = param.symbolNumber;
            if (realSymbolNumber < 1)
            {
                realSymbolNumber = str.Length - param.beforeUnMask - param.afterUnMask;
            }
            if (realSymbolNumber < 1)
            {
                // At least one symbol is always inserted, even when the kept parts cover the whole
                // string.
                realSymbolNumber = 1;
            }
            return realSymbolNumber;
        }

        /// <summary>
        /// 根据屏蔽的个数返回一个屏蔽的字符列表
        /// </summary>
        /// <param name="symbol"></param>
        /// <param name="number"></param>
        /// <returns></returns>
        private List<char> getSymbolList(char symbol, int number)
        {
            List<char> resultList = new List<char>();
            while (number > 0)
            {
                resultList.Add(symbol);
                number--;
            }
            return resultList;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }

    public class MaskMultiConverterParam
    {
        /// <summary>
        /// Number of characters kept unmasked at the start and at the end of the string; both
        /// default to 0.
        /// </summary>
        public int beforeUnMask { get; set; }
        public int afterUnMask { get; set; }

        /// <summary>
        /// 屏蔽的字符
        /// </summary>
        public char symbol { get; set; } = '*';

        /// <summary>
        /// 指定非前后保留的字符数量 ，0及以下或者没指定则说明使用默认值：字符长度减去保留的字符个数
        /// </summary>
        public int symbolNumber { get; set; }
    }
}
