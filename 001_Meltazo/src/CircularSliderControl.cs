/*
 * Draws the knob as two stroked arcs in an 80-unit square: a gray full-scale track, and a
 * highlight arc that reaches the current value, with the text on top. A Viewbox scales the whole
 * square to the space it is given. Value, Minimum and Maximum share one clamping rule, and each of
 * them redraws the value arc. Pointer positions go back through the inverse of the angle mapping
 * that draws the arcs, so drawing and hit testing agree. A press captures the mouse, so a drag
 * keeps updating the value outside the knob until the button is released.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;

namespace Meltazo
{
    /// <summary>
    /// Round knob of the SBX and product pages. Value (an int kept within Minimum..Maximum) runs
    /// clockwise over a 270 degree arc starting at the lower left; the user sets it by dragging
    /// on the knob or with the mouse wheel. Every change of Value, by the user or by code, is
    /// reported through ValueChanged with this control as sender. The number in the middle
    /// (tblkValue) shows ValueText, which the pages set.
    /// </summary>
    public class CircularSliderControl : UserControl
    {
        /// <summary>
        /// Layout units of the knob square; its centre (40, 40) is the centre of every arc and of
        /// every angle taken from the pointer.
        /// </summary>
        private const double KnobSize = 80;
        /// <summary>
        /// With a stroke of 6 the arc reaches 37 units from the centre, inside the 40-unit half
        /// width.
        /// </summary>
        private const double ArcRadius = 34;
        /// <summary>
        /// The full-scale arc runs from -135 to +135 degrees around the top, leaving a 90 degree
        /// gap at the bottom.
        /// </summary>
        private const double ArcSweep = 270;

        public TextBlock tblkValue = new TextBlock();
        private Grid gridKnob = new Grid();
        private Path pathValue = new Path();
        private int FValue;
        private int FMinimum;
        private int FMaximum = 100;

        public event RoutedPropertyChangedEventHandler<int> ValueChanged;

        public CircularSliderControl()
        {
            gridKnob.Width = KnobSize;
            gridKnob.Height = KnobSize;
            // A transparent rather than null background makes the whole square hit-testable, so
            // presses between the arcs still reach the mouse handlers.
            gridKnob.Background = Brushes.Transparent;
            Path pathTrack = new Path();
            pathTrack.Stroke = Brushes.Gray;
            pathTrack.StrokeThickness = 6;
            pathTrack.Data = ArcGeometry(1.0);
            pathValue.Stroke = SystemColors.HighlightBrush;
            pathValue.StrokeThickness = 6;
            tblkValue.HorizontalAlignment = HorizontalAlignment.Center;
            tblkValue.VerticalAlignment = VerticalAlignment.Center;
            tblkValue.Text = FValue.ToString();
            gridKnob.Children.Add(pathTrack);
            gridKnob.Children.Add(pathValue);
            gridKnob.Children.Add(tblkValue);
            gridKnob.MouseLeftButtonDown += KnobMouseLeftButtonDown;
            gridKnob.MouseMove += KnobMouseMove;
            gridKnob.MouseLeftButtonUp += KnobMouseLeftButtonUp;
            gridKnob.MouseWheel += KnobMouseWheel;
            Viewbox vbox = new Viewbox();
            vbox.Child = gridKnob;
            Content = vbox;
            IsEnabledChanged += (s, e) => { Opacity = IsEnabled ? 1.0 : 0.5; };
        }

        public int Value
        {
            get { return FValue; }
            set
            {
                // With 0..100, setting 150 stores 100 and setting -5 stores 0. An unchanged result
                // returns early, with no redraw and no event.
                int NewValue = Math.Max(FMinimum, Math.Min(FMaximum, value));
                if (NewValue == FValue) return;
                int OldValue = FValue;
                FValue = NewValue;
                UpdateArc();
                if (ValueChanged != null)
                    ValueChanged(this, new RoutedPropertyChangedEventArgs<int>(OldValue, NewValue));
            }
        }

        public int Minimum
        {
            get { return FMinimum; }
            // Raising Minimum past Maximum drags Maximum along, and re-assigning Value re-clamps
            // it and may raise ValueChanged. UpdateArc runs again because the fraction can change
            // while Value does not: with 0..100 and a value of 50, setting Minimum to 40 keeps 50
            // but shortens the arc from a half to a sixth.
            set { FMinimum = value; FMaximum = Math.Max(FMaximum, value); Value = FValue; UpdateArc(); }
        }

        public int Maximum
        {
            get { return FMaximum; }
            // A Maximum below Minimum is raised to Minimum, so the range never inverts.
            set { FMaximum = Math.Max(FMinimum, value); Value = FValue; UpdateArc(); }
        }

        public string ValueText
        {
            get { return tblkValue.Text; }
            set { tblkValue.Text = value; }
        }

        private void UpdateArc()
        {
            // The fraction falls back to 0 when Maximum equals Minimum, which avoids a division by
            // zero; 25 on 0..100 gives 0.25, a 67.5 degree arc.
            pathValue.Data = ArcGeometry(FMaximum > FMinimum ? (double)(FValue - FMinimum) / (FMaximum - FMinimum) : 0);
        }

        /// <summary>
        /// Arc from the start of the scale over AFraction (0..1) of its sweep.
        /// </summary>
        private static Geometry ArcGeometry(double AFraction)
        {
            double Sweep = ArcSweep * AFraction;
            // At Minimum the sweep is 0, so no arc is drawn.
            if (Sweep <= 0) return Geometry.Empty;
            if (Sweep >= 360) Sweep = 359.9;
            PathFigure Figure = new PathFigure();
            Figure.StartPoint = PointAtAngle(-ArcSweep / 2);
            // The large-arc flag has to be set past 180 degrees; without it the segment would take
            // the short way between the same two end points.
            Figure.Segments.Add(new ArcSegment(PointAtAngle(-ArcSweep / 2 + Sweep), new Size(ArcRadius, ArcRadius),
                0, Sweep > 180, SweepDirection.Clockwise, true));
            PathGeometry Geo = new PathGeometry();
            Geo.Figures.Add(Figure);
            return Geo;
        }

        /// <summary>
        /// Point on the arc at AAngle degrees clockwise from the top.
        /// </summary>
        private static Point PointAtAngle(double AAngle)
        {
            double Rad = AAngle * Math.PI / 180;
            // Y is subtracted because screen Y grows downward. Angle 0 gives (40, 6) and -135
            // gives about (16, 64) at the lower left.
            return new Point(KnobSize / 2 + ArcRadius * Math.Sin(Rad), KnobSize / 2 - ArcRadius * Math.Cos(Rad));
        }

        private void SetValueFromPoint(Point APoint)
        {
            // This inverts PointAtAngle: atan2 of the offset to the right and the offset upward
            // gives degrees clockwise from the top, in -180..180. A press at (80, 40) gives 90
            // degrees, a fraction of 225/270 = 0.83, and 83 on 0..100.
            double Angle = Math.Atan2(APoint.X - KnobSize / 2, KnobSize / 2 - APoint.Y) * 180 / Math.PI;
            double Fraction = (Angle + ArcSweep / 2) / ArcSweep;
            // Points in the bottom gap give fractions below 0 or above 1, which are clamped. Just
            // left of bottom centre snaps to Minimum, and just right of it snaps to Maximum.
            Value = (int)Math.Round(FMinimum + Math.Max(0, Math.Min(1, Fraction)) * (FMaximum - FMinimum));
        }

        private void KnobMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Capture keeps MouseMove and the button release coming to the knob while the pointer
            // is dragged outside it.
            gridKnob.CaptureMouse();
            SetValueFromPoint(e.GetPosition(gridKnob));
        }

        private void KnobMouseMove(object sender, MouseEventArgs e)
        {
            if (gridKnob.IsMouseCaptured)
                SetValueFromPoint(e.GetPosition(gridKnob));
        }

        private void KnobMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            gridKnob.ReleaseMouseCapture();
        }

        private void KnobMouseWheel(object sender, MouseWheelEventArgs e)
        {
            // Each wheel event moves the value one step, whatever the size of Delta; the setter
            // clamps at both ends.
            Value = FValue + Math.Sign(e.Delta);
        }
    }
}
