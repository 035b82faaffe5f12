/*
 * Models one plotted equation with its variables text, colour and enabled flag, and notifies
 * bindings when these change. It is saved to and loaded from a "graphitem" XML element through
 * XmlSerializeUtil, which uses the same attribute names in both directions. NewGraphItem marks the
 * placeholder row of a graph list.
 */
using System.Text;
using System.Windows.Media;
using CommonUtils;
using System.ComponentModel;
using System.Xml;

namespace Calculator
{
	public class GraphItem : IXmlSerialize, System.ComponentModel.INotifyPropertyChanged
	{
		private System.Windows.Media.Brush m_color;

		public bool IsSelected { get; set; }

		/// <summary>
		/// The indicator to enable/disable this graph item.
		/// </summary>
		private bool m_isEnabled = false;
		/// <summary>
		/// Raises a notification only when the value actually changes; Equation and GraphColor
		/// notify on every set.
		/// </summary>
		public bool IsEnabled
		{
			get { return m_isEnabled; }
			set
			{
				if (m_isEnabled != value)
				{
					m_isEnabled = value;
					NotifyChange("IsEnabled");
				}
			}
		}

		private string m_equation = string.Empty;
		public string Equation
		{
			get { return m_equation; }
			set 
			{ 
				m_equation = value;
				NotifyChange("Equation");
			}
		}

		public string Vars { get; set; }

		public System.Windows.Media.Brush GraphColor
		{
			get { return m_color; }
			set
			{
				m_color = value;
				NotifyChange("GraphColor");
			}
		}

		public GraphItem()
		{
			GraphColor = Brushes.Beige;
		}

		/// <summary>
		/// Only this path skips the Beige default, so the colour comes from the element, which
		/// defaults to blue.
		/// </summary>
		public GraphItem(XmlElement node)
		{
			Read(node);
		}

		/// <summary>
		/// Missing attributes fall back to enabled, empty text and blue. Any exception is
		/// swallowed, so fields read before the failure keep their new values.
		/// </summary>
		public void Read(System.Xml.XmlElement node)
		{
			try
			{
				if (node != null && node.Name == "graphitem")
				{
					IsEnabled = XmlSerializeUtil.GetBool(node, "enable", true);
					Equation = XmlSerializeUtil.GetString(node, "eq", string.Empty);
					Vars = XmlSerializeUtil.GetString(node, "vars", string.Empty);
					GraphColor = XmlSerializeUtil.GetBrush(node, "color", Brushes.Blue);
				}
			}
			catch
			{
			}
		}

		public void Write(XmlTextWriter wr)
		{
			wr.WriteStartElement("graphitem");
			XmlSerializeUtil.WriteAttribute(wr, "enable", IsEnabled);
			XmlSerializeUtil.WriteAttribute(wr, "eq", Equation);
			XmlSerializeUtil.WriteAttribute(wr, "vars", Vars);
			XmlSerializeUtil.WriteAttribute(wr, "color", GraphColor);
			wr.WriteEndElement();
		}

		#region Notification
		private void NotifyChange(string property)
		{
			if (PropertyChanged != null)
				PropertyChanged(this, new PropertyChangedEventArgs(property));
		}
		public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
		#endregion
	}

	/// <summary>
	/// Adds no members; its type alone identifies the placeholder row.
	/// </summary>
	public class NewGraphItem : GraphItem
	{
		public NewGraphItem()
		{
		}
	}
}
