using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace SOLRELIO.Controls
{
    /// <summary>
    /// A round dial: a 270 degree scale from MinValue to MaxValue, bands below, inside and above
    /// the optimal range of the Guage that holds it, a needle at CurrentValue and the value as text.
    /// </summary>
    public class CircularGaugeControl : Control
    {
        public static readonly DependencyProperty CurrentValueProperty = DependencyProperty.Register("CurrentValue", typeof(double), typeof(CircularGaugeControl),
            new FrameworkPropertyMetadata(0.0, FrameworkPropertyMetadataOptions.AffectsRender));

        private const double StartAngle = 135;
        private const double SweepAngle = 270;

        /// <summary>Set when the scale may be redrawn by SetGuageScale.</summary>
        public bool _CanApplyScale;

        public CircularGaugeControl()
        {
            MinWidth = MinHeight = 120;
            IsFixedLimit = true;
        }

        public double CurrentValue
        {
            get { return (double)GetValue(CurrentValueProperty); }
            set { SetValue(CurrentValueProperty, value); }
        }

        public double MinValue { get; set; }
        public double MaxValue { get; set; }

        /// <summary>True while the limits are the definition's, false while they follow limit items.</summary>
        public bool IsFixedLimit { get; set; }

        /// <summary>True while the value waits for a read.</summary>
        public bool IsWaitingForCallback { get; set; }

        public Color OptimalRangeColor { get; set; }
        public Color BelowOptimalRangeColor { get; set; }
        public Color AboveOptimalRangeColor { get; set; }
        public Color DialTextColor { get; set; }

        /// <summary>Redraws the scale for new limits.</summary>
        public void SetGuageScale()
        {
            if (_CanApplyScale)
            {
                _CanApplyScale = false;
                InvalidateVisual();
            }
        }

        protected override void OnRender(DrawingContext drawing)
        {
            double radius = Math.Min(ActualWidth, ActualHeight) / 2;
            if (radius <= 0)
            {
                return;
            }
            var centre = new Point(ActualWidth / 2, ActualHeight / 2);
            drawing.DrawEllipse(Brushes.Black, null, centre, radius, radius);
            var owner = DataContext as Guage;
            double low = owner == null ? MinValue : owner.OptimalRangeMinValue;
            double high = owner == null ? MaxValue : owner.OptimalRangeMaxValue;
            DrawBand(drawing, centre, radius * 0.85, MinValue, low, BelowOptimalRangeColor);
            DrawBand(drawing, centre, radius * 0.85, low, high, OptimalRangeColor);
            DrawBand(drawing, centre, radius * 0.85, high, MaxValue, AboveOptimalRangeColor);
            drawing.DrawLine(new Pen(Brushes.Orange, 2), centre, PointAt(centre, radius * 0.75, CurrentValue));
            var text = new FormattedText(double.IsNaN(CurrentValue) ? "---" : CurrentValue.ToString("G5", CultureInfo.CurrentCulture), CultureInfo.CurrentCulture,
                FlowDirection.LeftToRight, new Typeface("Segoe UI"), radius / 5, new SolidColorBrush(DialTextColor));
            drawing.DrawText(text, new Point(centre.X - text.Width / 2, centre.Y + radius / 3));
        }

        private void DrawBand(DrawingContext drawing, Point centre, double radius, double from, double to, Color color)
        {
            if (to <= from)
            {
                return;
            }
            drawing.DrawLine(new Pen(new SolidColorBrush(color), 6), PointAt(centre, radius, from), PointAt(centre, radius, to));
        }

        /// <summary>The point of the scale at this value, the ends held at the limits.</summary>
        private Point PointAt(Point centre, double radius, double value)
        {
            double span = MaxValue - MinValue;
            double part = span <= 0 || double.IsNaN(value) ? 0 : Math.Max(0, Math.Min(1, (value - MinValue) / span));
            double angle = (StartAngle + SweepAngle * part) * Math.PI / 180;
            return new Point(centre.X + radius * Math.Cos(angle), centre.Y + radius * Math.Sin(angle));
        }
    }
}
