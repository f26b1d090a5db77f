// Stand-in for the Arc shape of Blend's Microsoft.Expression.Drawing assembly, which no package
// registry serves. As 008's CircleLoadBar/CircleProgressBar XAML and the LoadingRing controls of
// 025 and 031 use it: an arc from StartAngle to EndAngle (degrees, 0 at the top,
// clockwise) inside the element's bounds; ArcThickness > 0 makes it a filled ring segment.
using System;
using System.Windows;
using System.Windows.Markup;
using System.Windows.Media;
using System.Windows.Shapes;
using Microsoft.Expression.Media;

[assembly: XmlnsDefinition("http://schemas.microsoft.com/expression/2010/drawing", "Microsoft.Expression.Shapes")]
[assembly: XmlnsDefinition("http://schemas.microsoft.com/expression/2010/drawing", "Microsoft.Expression.Media")]

namespace Microsoft.Expression.Shapes
{
    public class Arc : Shape
    {
        private const FrameworkPropertyMetadataOptions Redraw =
            FrameworkPropertyMetadataOptions.AffectsRender;

        public static readonly DependencyProperty StartAngleProperty = DependencyProperty.Register(
            "StartAngle", typeof(double), typeof(Arc), new FrameworkPropertyMetadata(0.0, Redraw));

        public static readonly DependencyProperty EndAngleProperty = DependencyProperty.Register(
            "EndAngle", typeof(double), typeof(Arc), new FrameworkPropertyMetadata(90.0, Redraw));

        public static readonly DependencyProperty ArcThicknessProperty = DependencyProperty.Register(
            "ArcThickness", typeof(double), typeof(Arc), new FrameworkPropertyMetadata(0.0, Redraw));

        public static readonly DependencyProperty ArcThicknessUnitProperty = DependencyProperty.Register(
            "ArcThicknessUnit", typeof(UnitType), typeof(Arc), new FrameworkPropertyMetadata(UnitType.Pixel, Redraw));

        public double StartAngle
        {
            get { return (double)GetValue(StartAngleProperty); }
            set { SetValue(StartAngleProperty, value); }
        }

        public double EndAngle
        {
            get { return (double)GetValue(EndAngleProperty); }
            set { SetValue(EndAngleProperty, value); }
        }

        public double ArcThickness
        {
            get { return (double)GetValue(ArcThicknessProperty); }
            set { SetValue(ArcThicknessProperty, value); }
        }

        public UnitType ArcThicknessUnit
        {
            get { return (UnitType)GetValue(ArcThicknessUnitProperty); }
            set { SetValue(ArcThicknessUnitProperty, value); }
        }

        protected override Geometry DefiningGeometry
        {
            get { return BuildGeometry(RenderSize); }
        }

        // Like Blend's shapes, the arc takes the size it is given rather than the size of its geometry.
        protected override Size MeasureOverride(Size constraint)
        {
            return new Size(0, 0);
        }

        protected override Size ArrangeOverride(Size finalSize)
        {
            return finalSize;
        }

        protected override void OnRender(DrawingContext drawingContext)
        {
            Pen pen = Stroke == null || StrokeThickness <= 0 ? null : new Pen(Stroke, StrokeThickness);
            drawingContext.DrawGeometry(Fill, pen, BuildGeometry(RenderSize));
        }

        private Geometry BuildGeometry(Size size)
        {
            double inset = Stroke == null ? 0 : StrokeThickness / 2;
            double rx = size.Width / 2 - inset, ry = size.Height / 2 - inset;
            if (rx <= 0 || ry <= 0)
            {
                return Geometry.Empty;
            }
            Point center = new Point(size.Width / 2, size.Height / 2);
            double thickness = ArcThicknessUnit == UnitType.Percent ? ArcThickness * Math.Min(rx, ry) : ArcThickness;
            thickness = Math.Max(0, Math.Min(thickness, Math.Min(rx, ry)));
            double start = StartAngle, end = EndAngle;
            if (Math.Abs(end - start) >= 360)
            {
                GeometryGroup ring = new GeometryGroup { FillRule = FillRule.EvenOdd };
                ring.Children.Add(new EllipseGeometry(center, rx, ry));
                if (thickness > 0)
                {
                    ring.Children.Add(new EllipseGeometry(center, rx - thickness, ry - thickness));
                }
                return ring;
            }
            if (start == end)
            {
                return Geometry.Empty;
            }
            bool clockwise = end > start;
            bool large = Math.Abs(end - start) > 180;
            PathFigure figure = new PathFigure { StartPoint = PointAt(center, rx, ry, start) };
            figure.Segments.Add(new ArcSegment(PointAt(center, rx, ry, end), new Size(rx, ry), 0, large,
                clockwise ? SweepDirection.Clockwise : SweepDirection.Counterclockwise, true));
            if (thickness > 0)
            {
                double irx = rx - thickness, iry = ry - thickness;
                figure.Segments.Add(new LineSegment(PointAt(center, irx, iry, end), true));
                figure.Segments.Add(new ArcSegment(PointAt(center, irx, iry, start), new Size(irx, iry), 0, large,
                    clockwise ? SweepDirection.Counterclockwise : SweepDirection.Clockwise, true));
                figure.IsClosed = true;
            }
            PathGeometry geometry = new PathGeometry();
            geometry.Figures.Add(figure);
            return geometry;
        }

        // Angle in degrees, 0 at the top, growing clockwise.
        private static Point PointAt(Point center, double rx, double ry, double degrees)
        {
            double radians = degrees * Math.PI / 180;
            return new Point(center.X + rx * Math.Sin(radians), center.Y - ry * Math.Cos(radians));
        }
    }
}
