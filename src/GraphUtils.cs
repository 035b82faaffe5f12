/*
 * Provides the background grid layer and the saved canvas background setting. GraphGrid draws
 * fixed lines from -10 to 10 in both directions, then the two axes. It uses the same
 * 96-units-per-graph-unit, y-negated mapping as EquationLayer, so the curves line up with it.
 * GraphCanvasConfig holds the background brush and reads and writes it as an element named
 * canvasconfig.
 */
using System.Windows;
using System.Windows.Media;
using CommonUtils;
using CommonUtils.GraphicalCanvas;

namespace Calculator
{
    #region Grid
    public class GraphGrid : CanvasLayer
    {

        public GraphGrid()
        {
            IsEnabled = true;
        }

        private double Unit = 96.0;

        private Point ToScreen(double x, double y)
        {
            return new Point(x * Unit, -y * Unit);
        }

	    public override void OnRender(CanvasSurface surface, DrawingContext drawingContext)
        {
            // Draws 21 lines each way at whole units. Pen widths are divided by the zoom so the
            // lines stay thin on screen at any scale.
            int unit = 10;
            Pen pen = new Pen(Brushes.DarkGray, 0.25 / surface.ScaleTransform.ScaleX);

            for (int i=-unit; i<=unit; i++)
                drawingContext.DrawLine(pen, ToScreen(i, -unit), ToScreen(i, unit));

            for (int i=-unit; i<=unit; i++)
                drawingContext.DrawLine(pen, ToScreen(-unit, i), ToScreen(unit, i));


            pen = new Pen(Brushes.Tan, 0.75 / surface.ScaleTransform.ScaleX);
            drawingContext.DrawLine(pen, ToScreen(0, -unit), ToScreen(0, unit));
            drawingContext.DrawLine(pen, ToScreen(-unit, 0), ToScreen(unit, 0));
        }
    }
    #endregion

    #region Canvas Config

    public class GraphCanvasConfig : IXmlSerialize
    {
        public const string xmlTag = "canvasconfig";

        public Brush Background { get; set; }

        public GraphCanvasConfig()
        {
            Background = Brushes.Black;
        }

        public void Read(System.Xml.XmlElement node)
        {
            try
            {
                // A null node or one with another name is ignored. Any exception while reading is
                // swallowed, and the current background (black by default) is kept.
                if (node != null && node.Name == xmlTag)
                {
                    Background = XmlSerializeUtil.GetBrush(node, "background", Background);
                }
            }
            catch { }
        }

        public void Write(System.Xml.XmlTextWriter wr)
        {
            wr.WriteStartElement(xmlTag);
            XmlSerializeUtil.WriteAttribute(wr, "background", Background);
            wr.WriteEndElement();
        }
    }
    #endregion
}
