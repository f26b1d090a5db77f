/*
 * Splits a free-text Chinese address into province, city, district and the remaining text by
 * cutting it level by level at the earliest matching suffix. GetAddressFromString runs three
 * passes of GetFirst, and each pass hands on only the text after the part it cut off.
 * SpecialHandle then copies the city into the province slot for a fixed set of city-level regions.
 * A level with no matching suffix yields an empty string and leaves the text unchanged for the
 * next level.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace SyreTia.Utility
{
    /// <summary>
    /// 地址提取器
    /// </summary>
    public static class AddressExtraction
    {
        /// <summary>
        /// 从地址中提取省市区
        /// </summary>
        /// <param name="addrInput">详细地址</param>
        /// <returns></returns>
        public static string[] GetAddressFromString(string addrInput)
        {
            //length+1, 最后一位是后续字符串
            string[] result = new string[4];
            //数组用于存储自治区/州/市/区的分隔符，正则
            List<string> arrString = new List<string>();
            // One suffix group per level, used in this order. Within a group the suffix that
            // occurs earliest in the text wins, not the one listed first.
            arrString.Add("自治区|省");
            arrString.Add("特别行政区|自治州|州|市");
            arrString.Add("市|县|区");
            // Runs three times, once for each group in arrString. The fourth slot is filled from
            // the last pass rather than by a pass of its own.
            for (int i = 0; i < result.Length - 1; i++)
            {
                //用于临时返回得到分隔符之前的字符串
                string[] temp = GetFirst(addrInput, arrString[i]);
                //得到分隔符之前的字符串存入结果数组
                result[i] = temp[0];
                //截取上一分隔符之后的字符串，并赋值给addrInput再进行下一次递归
                addrInput = temp[1];
                //得到最后一个字符串数组
                if (i == result.Length - 2)
                {
                    // On the district pass, whatever follows the district becomes the fourth
                    // element.
                    result[result.Length - 1] = temp[1];
                }
            }
            //如果直辖市，则把市的值赋值到省
            SpecialHandle(ref result);
            return result;

        }
        /// <summary>
        /// 对地址的特别处理
        /// </summary>
        /// <param name="addr"></param>
        private static void SpecialHandle(ref string[] addr)
        {
            //相当于类似python中的元组
            var arr = new List<string>() { "北京市", "天津市", "上海市", "重庆市", "香港特别行政区", "澳门特别行政区" };
            // Names in the list carry no province before them, so the province pass finds nothing.
            // Example: "北京市朝阳区…" gives province "", city "北京市", district "朝阳区", and the province
            // then becomes "北京市".
            if (addr.Count() > 1 && !String.IsNullOrEmpty(addr[1]) && arr.Contains(addr[1]))
            {
                addr[0] = addr[1];
            }
        }
        /// <summary>
        /// 通过循环查找分割符的位置，判断有没有相关的分割符，如果没有则返回，如果有则进行分割
        /// </summary>
        /// <param name="addrInput"></param>
        /// <param name="str">正则分割符</param>
        /// <returns></returns>
        private static string[] GetFirst(string addrInput, string str)
        {
            // Each '|'-separated piece is a literal suffix to look for.
            List<string> arrCha = str.Split('|').ToList<string>();
            //初始化返回数据
            string[] result = new string[2];
            //定义一个用来装截取前面一段遇到的第一个分隔符的数组
            string cha = "";
            // A null addrInput makes the Contains call below throw, since nothing here checks for
            // it.
            for (int i = 0; i < arrCha.Count; i++)
            {
                //当包含分隔符时，按从前往后的顺序判断分隔符比较
                if (addrInput.Contains(arrCha[i]))
                {
                    //未分隔时，返回分隔符所在的位置，按需求是返回最先出现的分隔符
                    if (!String.IsNullOrEmpty(cha))
                    {
                        // Keeps the candidate whose first occurrence is earlier. Because the
                        // comparison is strict, a tie keeps the one listed first. Example: for
                        // "朝阳区xx市场" with "市|县|区", "区" comes before "市" and is chosen.
                        if (addrInput.IndexOf(arrCha[i]) < addrInput.IndexOf(cha))
                        {
                            cha = arrCha[i];
                        }
                    }
                    else
                    {
                        cha = arrCha[i];
                    }
                }
            }


            //分隔符存在,（类似python中的）正则表达式查找对应分割符前面的字符串
            if (!String.IsNullOrEmpty(cha))
            {
                //正则表达式，对截取后前面的结果赋值给result[0],后面的赋值给result[1]
                string CityCode = "^(.+?" + cha + ")?(.*)$";
                // The lazy .+? ends group 1 at the first occurrence of cha that has at least one
                // character before it. If the text opens with the suffix and has no later one,
                // group 1 is empty and everything goes to group 2. Because '.' does not match a
                // line break, text with an inner newline fails the match and falls through below.
                Match ma = Regex.Match(addrInput, CityCode);
                if (ma.Success)
                {
                    result[0] = ma.Groups[1].Value;
                    result[1] = ma.Groups[2].Value;
                    return result;
                }
            }
            // No suffix was found, so this level is empty and the whole input goes on to the next
            // pass.
            result[0] = "";
            result[1] = addrInput;
            return result;
        }
    }
}
