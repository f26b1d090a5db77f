/*
 * Draws progress as an arc whose end angle animates to CurrentValue's share of a full circle. A
 * change to CurrentValue records the previous Angle, recomputes Angle and animates the template's
 * arc from the old angle to the new one over 0.2 seconds. OnApplyTemplate repeats this once the
 * arc part exists.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using Microsoft.Expression.Shapes;

namespace LORVETRO.UI.View.Views.Home
{
    [TemplatePart(Name = "PART_IncreaseCircle", Type = typeof(Arc))]
    public class LoadingRing : System.Windows.Controls.Control
    {

        #region DependencyProperty

        /// <summary>
        /// Holds a percentage, and every change runs ValueChangedCallback.
        /// </summary>
        public static readonly DependencyProperty CurrentValueProperty =
            DependencyProperty.Register("CurrentValue", typeof(int), typeof(LoadingRing), new PropertyMetadata(0, ValueChangedCallback));

        public static readonly DependencyProperty AngleProperty =
            DependencyProperty.Register("Angle", typeof(double), typeof(LoadingRing), new PropertyMetadata((double)0));

        #endregion

        /// <summary>
        /// 当前值
        /// </summary>
        public int CurrentValue
        {
            get { return (int)GetValue(CurrentValueProperty); }
            set { SetValue(CurrentValueProperty, value); }
        }

        /// <summary>
        /// 实时角度
        /// </summary>
        public double Angle
        {
            get { return (double)GetValue(AngleProperty); }
            private set { SetValue(AngleProperty, value); }
        }

        private Arc PART_IncreaseCircle;

        public LoadingRing()
        {
        }
        static LoadingRing()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(LoadingRing), new FrameworkPropertyMetadata(typeof(LoadingRing)));
        }

        /// <summary>
        /// 设置部件
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            // The arc stays null until a template supplying PART_IncreaseCircle is applied. Value
            // changes before that only update Angle, and this call brings the arc up to date.
            PART_IncreaseCircle = GetTemplateChild("PART_IncreaseCircle") as Arc;
            SetAngle();
            TransformAngle();
        }

        /// <summary>
        /// Holds the angle from before the latest change and is the animation's start point. The
        /// callback must capture it before SetAngle overwrites Angle.
        /// </summary>
        private double OldAngle;

        /// <summary>
        /// 当CurrentValue值发生变化
        /// </summary>
        /// <param name="d">当前控件实例对象</param>
        /// <param name="e"></param>
        public static void ValueChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as LoadingRing).OldAngle = (d as LoadingRing).Angle;
            var loading = d as LoadingRing;
            loading.SetAngle();
            loading.TransformAngle();
        }

        /// <summary>
        /// 设置角度
        /// </summary>
        private void SetAngle()
        {
            // Converts percent to degrees: CurrentValue 37 gives 0.37 and 133.2°, and 100 gives
            // 360°. Values outside 0–100 are not clamped.
            Angle = 360 * (Math.Round((double)CurrentValue / 100, 2));

        }

        /// <summary>
        /// 转换角度
        /// </summary>
        private void TransformAngle()
        {
            if (PART_IncreaseCircle != null)
            {
                // The animation targets the arc's EndAngle, not Angle. It holds EndAngle at its
                // final value until the next animation replaces it.
                var animation = new DoubleAnimation(OldAngle, Angle, TimeSpan.FromSeconds(0.2));
                PART_IncreaseCircle.BeginAnimation(Arc.EndAngleProperty, animation);
            }
        }

    }
}
