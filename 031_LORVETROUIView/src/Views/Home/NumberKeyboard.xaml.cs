/*
 * Handles the buttons of an on-screen numeric keypad by editing one of the text boxes in the
 * caller-supplied textBoxs dictionary. The box is chosen by the key field and falls back to the
 * first entry. Each click either clears the box, deletes the last digit or appends a digit, and
 * spaces are inserted to group the digits as they are typed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace LORVETRO.UI.View.Views.Home
{
    /// <summary>
    /// 数字键盘
    /// </summary>
    public partial class NumberKeyboard : UserControl
    {
        /// <summary>
        /// 输入框
        /// </summary>
        public Dictionary<string, TextBox> textBoxs;

        public string key;

        public NumberKeyboard()
        {
            InitializeComponent();
        }

        #region 数字键盘件相关
        /// <summary>
        /// 数字键盘件点击事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void numInput_Click(object sender, RoutedEventArgs e)
        {
            // With no registered text boxes, every click does nothing.
            if (textBoxs == null || textBoxs.Count < 1)
            {
                return;
            }
            TextBox textBox = new TextBox();
            // When key is not in the dictionary, the first entry in the dictionary's enumeration
            // order is used instead.
            if (!textBoxs.TryGetValue(key, out textBox))
            {
                textBox = textBoxs.First().Value;
            }
            Button btn = e.Source as Button;
            // The confirm button makes no change to the text.
            if (btn.Content as string == "确定")
            {
                return;
            }
            // A box whose font size is not 30 is switched to black text at size 30 and emptied
            // before the click is applied, so the first digit replaces whatever it showed before.
            if (textBox.FontSize != 30)
            {
                textBox.Foreground = Brushes.Black;
                textBox.FontSize = 30;
                textBox.Clear();
            }
            if (btn.Content as string == "清空")
            {
                textBox.Clear();
                return;
            }
            if (btn.Content as string == "删除")
            {
                // Trailing spaces are trimmed before the last character is removed, so the
                // grouping space goes along with the digit. For example, "123 " becomes "12".
                textBox.Text = textBox.Text.TrimEnd(' ');
                if (textBox.Text.Length > 0)
                {
                    textBox.Text = textBox.Text.Remove(textBox.Text.Length - 1, 1);
                }
            }
            else
            {
                // Digits are still appended while the count without spaces is 10 or less, so at
                // most 11 digits are accepted.
                if (textBox.Text.Replace(" ", "").Length > 10)
                {
                    return;
                }
                textBox.AppendText(btn.Content as string);
                // A space follows the 3rd and 7th digits, so typing 12345678901 gives "123 4567
                // 8901".
                if (textBox.Text.Replace(" ", "").Length == 3 || textBox.Text.Replace(" ", "").Length == 7)
                {
                    textBox.AppendText(" ");
                }
            }
        }
        #endregion
    }
}
