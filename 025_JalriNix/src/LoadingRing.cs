/*
 * Progress ring control that treats the integer CurrentValue as a percentage, turns it into an arc
 * angle, and animates the templated Arc's EndAngle from the previous angle to the new one. Each
 * value change records the old Angle, recomputes Angle, then starts a 0.2 second animation.
 * Applying the template runs the same steps, so a ring that gets its template after a value was
 * set still shows that value. Callers can only read Angle; only SetAngle writes it.
 */
using System;
using System.Windows;
using System.Windows.Controls;

using Microsoft.Expression.Shapes;
using System.Windows.Media.Animation;

namespace JalriNix
{
    [TemplatePart(Name = "PART_IncreaseCircle", Type = typeof(Arc))]
    public class LoadingRing : System.Windows.Controls.Control
    {
        #region 字段
        /// <summary>
        /// Stays null if the template has no Arc named PART_IncreaseCircle, and TransformAngle then
        /// does nothing.
        /// </summary>
        private Arc PART_IncreaseCircle;

        /// <summary>
        /// Start point of the next animation, captured before Angle is recomputed.
        /// </summary>
        private double OldAngle;
        #endregion

        #region 依赖属性
        public static readonly DependencyProperty CurrentValueProperty =
            DependencyProperty.Register("CurrentValue", typeof(int), typeof(LoadingRing), new PropertyMetadata(0, new PropertyChangedCallback(ValueChangedCallback)));

        public static readonly DependencyProperty AngleProperty =
            DependencyProperty.Register("Angle", typeof(double), typeof(LoadingRing), new PropertyMetadata(0.0));
        #endregion

        #region 属性
        public int CurrentValue
        {
            get { return (int)GetValue(CurrentValueProperty); }
            set { SetValue(CurrentValueProperty, value); }
        }

        public double Angle
        {
            get { return (double)GetValue(AngleProperty); }
            private set { SetValue(AngleProperty, value); }
        }
        #endregion


        #region 构造函数
        static LoadingRing()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(LoadingRing), new FrameworkPropertyMetadata(typeof(LoadingRing)));
        }
        #endregion

        #region 方法
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            PART_IncreaseCircle = GetTemplateChild("PART_IncreaseCircle") as Arc;
            SetAngle();
            TransformAngle();      
        }

        public static void ValueChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            LoadingRing loadingControl = d as LoadingRing;
            // Must be captured before SetAngle overwrites Angle, otherwise the animation would run
            // from the new angle to itself.
            loadingControl.OldAngle = loadingControl.Angle;
            loadingControl.SetAngle();
            loadingControl.TransformAngle();
        }

        private void SetAngle()
        {
            // The fraction is rounded to two places before scaling: CurrentValue 37 gives 0.37 and
            // 133.2 degrees, and values above 100 give more than 360.
            Angle = 360.0 * Math.Round((double)CurrentValue / 100.0, 2);
        }

        private void TransformAngle()
        {
            if (PART_IncreaseCircle != null)
            {
                DoubleAnimation endAngleAnimation = new DoubleAnimation(OldAngle, Angle, TimeSpan.FromSeconds(0.2));
                PART_IncreaseCircle.BeginAnimation(Arc.EndAngleProperty, endAngleAnimation);
            }
        }
        #endregion
    }
}
