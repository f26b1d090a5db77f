/*
 * Numeric keypad whose button clicks all bubble to one grid handler. That handler edits TheText by
 * reading the clicked button's caption. Digits are appended up to eleven, with a space inserted
 * after the third and seventh digit. For example, typing 13812345678 gives "138 1234 5678". The
 * clear button empties the text, the delete button removes the last character, including a space,
 * and the confirm button changes nothing.
 */
using System.Windows;
using System.Windows.Controls;

namespace JalriNix.Home
{
    /// <summary>
    /// NumberInput.xaml 的交互逻辑
    /// </summary>
    public partial class NumberInput : UserControl
    {
        private string theText;
        public string TheText
        {
            get;set;
        }
        public NumberInput()
        {
            InitializeComponent();
        }
        private void numInput_Click(object sender, RoutedEventArgs e)
        {
            // The click is routed from any child button, so e.Source identifies the key that was
            // pressed.
            Button b = e.Source as Button;
            if ((string)b.Content == "确定")
            {
            }
            else if ((string)b.Content == "清空")
            {
                TheText = "";
            }
            else if ((string)b.Content == "删除")
            {
                if(TheText.Length>0)
                TheText = TheText.Remove(TheText.Length-1,1);
            }
            else
            {
                // The length is counted without spaces before appending, so digits stop once
                // eleven are present.
                if (TheText.Replace(" ", "").Length > 10) return;
                TheText += (string)b.Content;
                // A space is added right after the third and seventh digits; deleting removes that
                // space first.
                if (TheText.Replace(" ", "").Length == 3 || TheText.Replace(" ", "").Length == 7)
                    TheText += " ";
            }
        }
    }
}
