using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace CommonUtils.GraphicalCanvas
{
	/// <summary>
	/// One drawing on the surface, in drawing units (96 to a canvas unit, y down).
	/// </summary>
	public abstract class CanvasLayer
	{
		public virtual bool IsEnabled { get; set; }

		public abstract void OnRender(CanvasSurface surface, DrawingContext drawingContext);
	}

	/// <summary>
	/// Draws its layers through a view transform: scale, then translation to the viewport.
	/// </summary>
	public class CanvasSurface : FrameworkElement
	{
		private const double Unit = 96.0;

		public delegate void SurfaceMouseMoveDelegate(CanvasSurface surface, Point surfacePoint);
		public event SurfaceMouseMoveDelegate SurfaceMouseMove;

		private List<CanvasLayer> m_layers = new List<CanvasLayer>();
		private TranslateTransform m_translate = new TranslateTransform();
		private TransformGroup m_transform = new TransformGroup();

		public ScaleTransform ScaleTransform { get; private set; }

		// the visible area
		public FrameworkElement ViewPort
		{
			get { return this; }
		}

		public CanvasSurface()
		{
			ScaleTransform = new ScaleTransform();
			m_transform.Children.Add(ScaleTransform);
			m_transform.Children.Add(m_translate);
		}

		public void Clear()
		{
			m_layers.Clear();
		}

		public void AddLayer(CanvasLayer layer)
		{
			m_layers.Add(layer);
		}

		// a point of the viewport to canvas units, y up
		public Point ScreenToCanvas(Point point)
		{
			Point p = m_transform.Inverse.Transform(point);
			return new Point(p.X / Unit, -p.Y / Unit);
		}

		// moves that canvas point to the middle of the viewport
		public void SetToCenter(Point point)
		{
			m_translate.X = ActualWidth / 2 - point.X * Unit * ScaleTransform.ScaleX;
			m_translate.Y = ActualHeight / 2 + point.Y * Unit * ScaleTransform.ScaleY;
			InvalidateVisual();
		}

		// scales so that size canvas units fit the viewport, around the current centre
		public void ZoomToFit(Size size)
		{
			Point center = ScreenToCanvas(new Point(ActualWidth / 2, ActualHeight / 2));
			double scale = System.Math.Min(ActualWidth / size.Width, ActualHeight / size.Height) / Unit;
			ScaleTransform.ScaleX = scale;
			ScaleTransform.ScaleY = scale;
			SetToCenter(center);
		}

		protected override void OnRender(DrawingContext drawingContext)
		{
			// transparent, so that the mouse finds the surface
			Rect bounds = new Rect(RenderSize);
			drawingContext.DrawRectangle(Brushes.Transparent, null, bounds);

			drawingContext.PushClip(new RectangleGeometry(bounds));
			drawingContext.PushTransform(m_transform);
			foreach (CanvasLayer layer in m_layers)
			{
				if (layer.IsEnabled)
					layer.OnRender(this, drawingContext);
			}
			drawingContext.Pop();
			drawingContext.Pop();
		}

		protected override void OnMouseMove(MouseEventArgs e)
		{
			base.OnMouseMove(e);
			if (SurfaceMouseMove != null)
				SurfaceMouseMove(this, ScreenToCanvas(e.GetPosition(this)));
		}
	}

	/// <summary>
	/// Hosts one CanvasSurface over its Background.
	/// </summary>
	public class CanvasCtrl : Border
	{
		public CanvasSurface Surface { get; private set; }

		public CanvasCtrl()
		{
			Surface = new CanvasSurface();
			Child = Surface;
		}
	}
}
