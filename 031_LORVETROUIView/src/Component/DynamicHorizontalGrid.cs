/*
 * A Grid that rebuilds its rows and columns whenever a child is added or removed or MaxColsCount
 * changes. Children fill each row from left to right, and a new row starts once MaxColsCount
 * columns are full.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace LORVETRO.UI.Component
{
    /// <summary>
    /// 横向动态表格：子元素自左向右排列，每行最多 MaxColsCount 列，排满后另起一行
    /// </summary>
    public class DynamicHorizontalGrid : Grid
    {
        public static readonly DependencyProperty MaxColsCountProperty =
            DependencyProperty.Register("MaxColsCount", typeof(int), typeof(DynamicHorizontalGrid), new PropertyMetadata(int.MaxValue, OnLayoutChanged));

        public int MaxColsCount
        {
            get { return (int)GetValue(MaxColsCountProperty); }
            set { SetValue(MaxColsCountProperty, value); }
        }

        protected override void OnVisualChildrenChanged(DependencyObject visualAdded, DependencyObject visualRemoved)
        {
            base.OnVisualChildrenChanged(visualAdded, visualRemoved);
            Relayout();
        }

        private static void OnLayoutChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((DynamicHorizontalGrid)d).Relayout();
        }

        private void Relayout()
        {
            int count = InternalChildren.Count;
            // Columns are capped by the child count and by MaxColsCount, and a count below 1
            // counts as 1. With 7 children and MaxColsCount 3, cols = 3 and rows = (7 + 2) / 3 =
            // 3.
            int cols = Math.Max(1, Math.Min(Math.Max(1, MaxColsCount), count));
            int rows = Math.Max(1, (count + cols - 1) / cols);

            // Definitions are rebuilt from scratch each time, so any set in XAML are replaced.
            RowDefinitions.Clear();
            ColumnDefinitions.Clear();
            for (int r = 0; r < rows; r++)
                RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            for (int c = 0; c < cols; c++)
                ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });

            // Child i goes to row i / cols and column i % cols; with cols 3, child 6 lands at row
            // 2, column 0. With no children, one row and one column are left.
            for (int i = 0; i < count; i++)
            {
                SetRow(InternalChildren[i], i / cols);
                SetColumn(InternalChildren[i], i % cols);
            }
        }
    }
}
