// Stand-in for the HandyControl UI library, which no package registry here serves: its arc shape.
using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Shapes;

namespace HandyControl.Expression.Shapes;

public enum UnitType
{
    /// <summary>
    /// This stub defines only Pixel, while the library's UnitType also has Percent, where the
    /// thickness is a share of the radius.
    /// </summary>
    Pixel
}

/// <summary>
/// The ring segment from StartAngle to EndAngle, in degrees clockwise from the top, ArcThickness
/// pixels wide, inside the shape's own box.
/// </summary>
public class Arc : Shape
{
    private const FrameworkPropertyMetadataOptions Redraw = FrameworkPropertyMetadataOptions.AffectsRender;

    public static readonly DependencyProperty StartAngleProperty = DependencyProperty.Register(
        nameof(StartAngle), typeof(double), typeof(Arc), new FrameworkPropertyMetadata(0.0, Redraw));

    public static readonly DependencyProperty EndAngleProperty = DependencyProperty.Register(
        nameof(EndAngle), typeof(double), typeof(Arc), new FrameworkPropertyMetadata(0.0, Redraw));

    public static readonly DependencyProperty ArcThicknessProperty = DependencyProperty.Register(
        nameof(ArcThickness), typeof(double), typeof(Arc), new FrameworkPropertyMetadata(0.0, Redraw));

    public static readonly DependencyProperty ArcThicknessUnitProperty = DependencyProperty.Register(
        nameof(ArcThicknessUnit), typeof(UnitType), typeof(Arc), new FrameworkPropertyMetadata(UnitType.Pixel, Redraw));

    public double StartAngle
    {
        get => (double)GetValue(StartAngleProperty);
        set => SetValue(StartAngleProperty, value);
    }

    public double EndAngle
    {
        get => (double)GetValue(EndAngleProperty);
        set => SetValue(EndAngleProperty, value);
    }

    public double ArcThickness
    {
        get => (double)GetValue(ArcThicknessProperty);
        set => SetValue(ArcThicknessProperty, value);
    }

    public UnitType ArcThicknessUnit
    {
        get => (UnitType)GetValue(ArcThicknessUnitProperty);
        set => SetValue(ArcThicknessUnitProperty, value);
    }

    /// <summary>
    /// Draws the geometry anew on every render, so a new angle or size shows at once.
    /// </summary>
    protected override void OnRender(DrawingContext drawingContext)
    {
        // This stub draws only Fill, with a null pen, so Stroke is never drawn here, unlike the
        // library's arc, which outlines the shape with its Stroke.
        drawingContext.DrawGeometry(Fill, null, DefiningGeometry);
    }

    protected override Geometry DefiningGeometry
    {
        get
        {
            var sweep = Math.Min(EndAngle - StartAngle, 360);
            var outer = Math.Min(RenderSize.Width, RenderSize.Height) / 2;
            var inner = Math.Max(outer - ArcThickness, 0);
            if (sweep <= 0 || outer <= 0)
                return Geometry.Empty;
            var center = new Point(RenderSize.Width / 2, RenderSize.Height / 2);
            if (sweep >= 360)
                return new CombinedGeometry(GeometryCombineMode.Exclude,
                    new EllipseGeometry(center, outer, outer), new EllipseGeometry(center, inner, inner));

            Point At(double angle, double radius)
            {
                var radians = angle * Math.PI / 180;
                return new Point(center.X + radius * Math.Sin(radians), center.Y - radius * Math.Cos(radians));
            }

            var largeArc = sweep > 180;
            var figure = new PathFigure { StartPoint = At(StartAngle, outer), IsClosed = true, IsFilled = true };
            figure.Segments.Add(new ArcSegment(At(StartAngle + sweep, outer), new Size(outer, outer), 0, largeArc,
                SweepDirection.Clockwise, true));
            figure.Segments.Add(new LineSegment(At(StartAngle + sweep, inner), true));
            figure.Segments.Add(new ArcSegment(At(StartAngle, inner), new Size(inner, inner), 0, largeArc,
                SweepDirection.Counterclockwise, true));
            var geometry = new PathGeometry();
            geometry.Figures.Add(figure);
            return geometry;
        }
    }
}
