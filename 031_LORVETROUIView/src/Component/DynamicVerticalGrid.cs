/*
 * A Grid that rebuilds its rows and columns whenever a child is added or removed or MaxRowsCount
 * changes. Children fill each column from top to bottom, and a new column starts once MaxRowsCount
 * rows are full. Rows are auto-sized, and columns share the width equally.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace LORVETRO.UI.Component
{
    /// <summary>
    /// 纵向动态表格：子元素自上而下排列，每列最多 MaxRowsCount 行，排满后另起一列
    /// </summary>
    public class DynamicVerticalGrid : Grid
    {
        public static readonly DependencyProperty MaxRowsCountProperty =
            DependencyProperty.Register("MaxRowsCount", typeof(int), typeof(DynamicVerticalGrid), new PropertyMetadata(int.MaxValue, OnLayoutChanged));

        /// <summary>
        /// 是否在滚动到底部时加载更多（本表格不加载，子元素即全部内容）
        /// </summary>
        public static readonly DependencyProperty IsEnableScrollLoadProperty =
            DependencyProperty.Register("IsEnableScrollLoad", typeof(bool), typeof(DynamicVerticalGrid), new PropertyMetadata(false));

        public int MaxRowsCount
        {
            get { return (int)GetValue(MaxRowsCountProperty); }
            set { SetValue(MaxRowsCountProperty, value); }
        }

        public bool IsEnableScrollLoad
        {
            get { return (bool)GetValue(IsEnableScrollLoadProperty); }
            set { SetValue(IsEnableScrollLoadProperty, value); }
        }

        protected override void OnVisualChildrenChanged(DependencyObject visualAdded, DependencyObject visualRemoved)
        {
            base.OnVisualChildrenChanged(visualAdded, visualRemoved);
            Relayout();
        }

        private static void OnLayoutChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((DynamicVerticalGrid)d).Relayout();
        }

        private void Relayout()
        {
            int count = InternalChildren.Count;
            // Rows are capped by the child count and by MaxRowsCount, and a value below 1 counts
            // as 1. With 7 children and MaxRowsCount 3, rows = 3 and cols = (7 + 2) / 3 = 3. The
            // default int.MaxValue puts every child in a single column.
            int rows = Math.Max(1, Math.Min(Math.Max(1, MaxRowsCount), count));
            int cols = Math.Max(1, (count + rows - 1) / rows);

            // Existing definitions are discarded on every relayout, so any written in XAML do not
            // survive.
            RowDefinitions.Clear();
            ColumnDefinitions.Clear();
            for (int r = 0; r < rows; r++)
                RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            for (int c = 0; c < cols; c++)
                ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });

            // Child i goes to row i % rows and column i / rows. With rows 3, child 4 lands at row
            // 1, column 1, and child 6 at row 0, column 2. With no children, one empty row and
            // column remain.
            for (int i = 0; i < count; i++)
            {
                SetRow(InternalChildren[i], i % rows);
                SetColumn(InternalChildren[i], i / rows);
            }
        }
    }
}
