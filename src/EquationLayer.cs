/*
 * Draws one graph item's equation as a curve on a canvas surface. OnRender maps the visible
 * viewport to canvas x coordinates and calls FillSampleList to evaluate the equation about once
 * per pixel across that range. It then joins the samples into path figures drawn in the item's
 * colour. fx evaluates the parser and turns very large results into infinities. Any NaN or
 * infinite sample ends the current figure, so the curve breaks there. When two neighbouring
 * samples change sign and the slope also reverses, FindMinMax searches between them, and a NaN gap
 * is placed between the extremes it finds, so a jump such as a pole is not drawn as a connecting
 * line.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;
using CommonUtils;
using CommonUtils.GraphicalCanvas;

namespace Calculator
{
    public class EquationLayer : CanvasLayer
    {
        private EquationParser m_equation;
        private GraphItem m_item;

        /// <summary>
        /// Visibility comes only from the graph item, and assignments are ignored, so toggling must
        /// go through the item.
        /// </summary>
        public override bool IsEnabled
        {
            get
            {
                return m_item.IsEnabled;
            }
            set
            {
                // do nothing as it is up to the graph item class
            }
        }

        public EquationLayer(EquationParser equation, GraphItem item)
        {
            m_equation = equation;
            m_item = item;
        }

        private Point ToScreen(double x, double y)
        {
            // Each graph unit is 96 canvas units, and y is negated because canvas y grows
            // downward; for example, (1, 2) becomes (96, -192).
            return new Point(x * 96.0, -y * 96.0);
        }

        /// <summary>
        /// Mutable struct: FindMinMax updates its fields in place through ref parameters.
        /// </summary>
        private struct Sample
        {
            public double X;
            public double Y;
            public Sample(double x, double y)
            {
                X = x;
                Y = y;
            }

            public override string ToString()
            {
                return string.Format("{0}, {1}", X, Y);
            }
        }

        private List<Sample> m_sampleList = new List<Sample>();

        /// <summary>
        /// Scans [xStart, xEnd] in noOfSamples steps, rounding each y to 5 decimals, and returns
        /// the lowest and highest samples. The comparisons are strict, so ties keep the earliest x.
        /// For 0..1 with 20 samples, the step is 0.05.
        /// </summary>
        private void FindMinMax(double xStart, double xEnd, int noOfSamples, ref Sample min, ref Sample max)
        {
            double step = (xEnd - xStart) / noOfSamples;
            double y = Math.Round(fx(xStart), 5);

            min = new Sample(xStart, y);
            max = new Sample(xStart, y);

            while (xStart <= xEnd)
            {
                y = Math.Round(fx(xStart), 5);

                if (y < min.Y)
                {
                    min.Y = y;
                    min.X = xStart;
                }
                if (y > max.Y)
                {
                    max.Y = y;
                    max.X = xStart;
                }

                // The last step is clamped to xEnd and then the loop stops. This makes sure the
                // end point is evaluated, and it ends the loop, because xStart <= xEnd would
                // otherwise stay true.
                if (xStart == xEnd)
                    break;

                if (xStart + step > xEnd)
                    xStart = xEnd;
                else
                    xStart += step;
            }
        }

        private void FillSampleList(List<Sample> list, double xStart, double xEnd, int noOfSamples, int expandLevels)
        {
            // The step is rounded to 9 decimals. A zero step, from an empty range or one too
            // narrow for that precision, returns with the list unchanged instead of looping
            // forever.
            double step = Math.Round((xEnd - xStart) / noOfSamples, 9, MidpointRounding.AwayFromZero);
            if (step == 0)
                return;

            while (xStart < xEnd)
            {
                double y = Math.Round(fx(xStart), 5);

                // The slope test needs the two previous samples, so sign changes are only examined
                // once more than two samples exist. A zero on either side is not treated as a sign
                // change.
                if (list.Count > 2)
                {
                    int last = list.Count - 1;

                    // Make sure they are in the same sign zone
                    if ((list[last].Y > 0 && y < 0)
                        || (list[last].Y < 0 && y > 0))
                    {
                        bool dir1 = (list[last].Y - list[last - 1].Y) > 0;
                        bool dir2 = (y - list[last].Y) > 0;

                        // The slope keeps its direction through zero, which is a continuous
                        // crossing, so the sample is added normally.
                        if (dir1 == dir2)
                        {
                            list.Add(new Sample(xStart, y));
                            xStart += step;
                            continue;
                        }
                        else
                        {
                            // min & max of current range
                            Sample min = new Sample(0, 0);
                            Sample max = new Sample(0, 0);

                            // The slope reverses across the sign change: for example, y goes -10,
                            // then -20 (falling), then +20 (rising). The interval from the last
                            // sample to the current x is scanned at 20 points, and the min and max
                            // are added in x order with a NaN sample between them. That NaN makes
                            // OnRender split the curve.
                            FindMinMax(list[last].X, xStart, 20, ref min, ref max);
                            if (min.X < max.X)
                            {
                                list.Add(min);
                                list.Add(new Sample((min.X + max.X) / 2, Double.NaN)); // empty value simply means break
                                list.Add(max);
                                list.Add(new Sample(xStart, y));
                            }
                            else
                            {
                                list.Add(max);
                                list.Add(new Sample((min.X + max.X) / 2, Double.NaN)); // empty value simply means break
                                list.Add(min);
                                list.Add(new Sample(xStart, y));
                            }

                            xStart += step;
                            continue;
                        }
                    }
                }

                list.Add(new Sample(xStart, y));
                xStart += step;
            }
        }

        public override void OnRender(CanvasSurface surface, DrawingContext drawingContext)
        {
            Point tl = new Point(0, 0);
            Point cr = new Point(surface.ViewPort.ActualWidth, surface.ViewPort.ActualHeight);

            Point screenTL = surface.ScreenToCanvas(tl);
            Point screenCR = surface.ScreenToCanvas(cr);

            double xStart = screenTL.X;
            double xEnd = screenCR.X;

            // sample distance
            double dist = (xEnd - xStart) / surface.ViewPort.ActualWidth;

            // reuse the sample list without creating a new list
            m_sampleList.Clear();

            // Fill sample list
            FillSampleList(m_sampleList, xStart, xEnd, (int)surface.ViewPort.ActualWidth, 10);

            // Start rendering it
            double thickness = 1.0;
            if(m_item.IsSelected)
                thickness = 3.0;
            // The pen width is divided by the horizontal zoom, so the curve keeps about 1 unit of
            // on-screen width, or 3 when selected, at any zoom.
            Pen pen = new Pen(m_item.GraphColor, thickness / surface.ScaleTransform.ScaleX);

            // using a path is essential for a true display
            // connected dots cause gaps and lines aren't working either
            PathGeometry geo = new PathGeometry();
            PathFigure fig = null;

            foreach (Sample s in m_sampleList)
            {
                Point p1 = ToScreen(s.X, s.Y);

                // a missing or infinite value breaks the curve:
                // the current figure is closed and a new one is started with the next valid point.

                if (Double.IsNaN(p1.Y) || Double.IsNegativeInfinity(p1.Y) || Double.IsPositiveInfinity(p1.Y))
                {
                    // place the last figure in the right place
                    if (fig != null)
                        geo.Figures.Add(fig);

                    // ready to create another one
                    fig = null;

                    continue;
                }

                // The first valid point after a break starts a new figure. Earlier figures stay in
                // the geometry as separate pieces.
                if (fig == null)
                {
                    fig = new PathFigure();
                    fig.StartPoint = p1;
                }

                fig.Segments.Add(new LineSegment(p1, true));
            }

            // add it to the list
            if (fig != null)
                geo.Figures.Add(fig);
            
            // Render
            drawingContext.DrawGeometry(null, pen, geo);
        }

        /// <summary>
        /// Results beyond ±1e11 become infinities, which OnRender treats as breaks; for example,
        /// 1/x at x = 1e-12 gives 1e12 and becomes +∞.
        /// </summary>
        private double fx(double x)
        {
            double v = m_equation.CalcForVar("x", x);
            if (v < -1e11)
                v = Double.NegativeInfinity;
            if (v > 1e11)
                v = Double.PositiveInfinity;

            return v;
        }
    }
}
