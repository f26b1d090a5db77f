/*
 * Lays out a string so that its characters spread across the full width of the control. Each time
 * Text changes, the root grid is rebuilt with one character per auto-sized column. A star-sized
 * spacer column sits between each pair of neighbouring characters. The spacers share the leftover
 * width equally, so the first character sits at the left edge and the last at the right edge.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace LORVETRO.UI.View.Views.Common
{
    /// <summary>
    /// JustifyTextbloxk.xaml 的交互逻辑,作用为两端对齐
    /// </summary>
    public partial class JustifyTextbloxk : UserControl
    {
        /// <summary>
        /// Registers Text with no default value. Every change goes through ProxyMethod, which then
        /// calls OnTextChanged on the owning control.
        /// </summary>
        public static readonly DependencyProperty TextProperty = DependencyProperty.Register(nameof(Text), typeof(string), typeof(JustifyTextbloxk), new PropertyMetadata(default(string), ProxyMethod(OnTextChanged)));

        /// <summary>
        /// Wraps a typed handler as a PropertyChangedCallback. The sender is cast to this control,
        /// and the handler is skipped if the cast fails.
        /// </summary>
        private static PropertyChangedCallback ProxyMethod(Action<JustifyTextbloxk, DependencyPropertyChangedEventArgs> targetMethod)
        {
            return new PropertyChangedCallback((d, e) =>
            {
                var control = d as JustifyTextbloxk;
                if (control == null)
                {
                    return;
                }

                targetMethod(control, e);
            });
        }

        public string Text
        {
            get { return (string)GetValue(TextProperty); }
            set { SetValue(TextProperty, value); }
        }

        private static void OnTextChanged(JustifyTextbloxk control, DependencyPropertyChangedEventArgs e)
        {
            // Splits the text into a list of chars. Null or empty text returns before the grid is
            // touched.
            var _texts = control.Text?.ToList();

            if (_texts == null || _texts.Count == 0)
            {
                return;
            }

            // Clears the old columns and TextBlocks first, so the previous text's cells are not
            // kept next to the new ones.
            control.root.ColumnDefinitions.Clear();
            control.root.Children.Clear();

            // For "abc" the columns are Auto, Star, Auto, Star, Auto (five in all). The characters
            // land in columns 0, 2 and 4.
            for (int i = 0; i < _texts.Count; i++)
            {
                var _column = new ColumnDefinition();
                _column.Width = GridLength.Auto;
                control.root.ColumnDefinitions.Add(_column);

                //最后一个不用添加空白列
                if (i != _texts.Count - 1)
                {
                    var _ottom = new ColumnDefinition();

                    // Each spacer gets an equal one-star share of the free width.
                    _ottom.Width = new GridLength(1, GridUnitType.Star);
                    control.root.ColumnDefinitions.Add(_ottom);
                }

                var _text = new TextBlock();
                _text.Text = _texts[i].ToString();
                control.root.Children.Add(_text);

                //_column，_ottom索引
                Grid.SetColumn(_text, i * 2);
            }

            control.root.ShowGridLines = false;
        }


        public JustifyTextbloxk()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Returns null when the grid has no children. Otherwise it returns the grid's TextBlock
        /// children in child order.
        /// </summary>
        private List<TextBlock> GetTextBlocks()
        {
            if (root.Children.Count <= 0)
            {
                return null;
            }

            var result = new List<TextBlock>();

            for (int i = 0; i < root.Children.Count; i++)
            {
                if (root.Children[i] is TextBlock txt)
                {
                    result.Add(txt);
                }
            }

            return result;
        }
    }

}
