using System.Windows.Media;
using System.Xml;

namespace CommonUtils
{
	/// <summary>
	/// An object that reads and writes itself as an xml element.
	/// </summary>
	public interface IXmlSerialize
	{
		void Read(XmlElement node);
		void Write(XmlTextWriter wr);
	}

	/// <summary>
	/// Reads and writes attribute values; a missing attribute gives the default.
	/// </summary>
	public static class XmlSerializeUtil
	{
		public static string GetString(XmlElement node, string name, string defaultValue)
		{
			return node.HasAttribute(name) ? node.GetAttribute(name) : defaultValue;
		}

		public static bool GetBool(XmlElement node, string name, bool defaultValue)
		{
			return node.HasAttribute(name) ? bool.Parse(node.GetAttribute(name)) : defaultValue;
		}

		// a brush is kept as its colour text, such as #FF0000FF
		public static Brush GetBrush(XmlElement node, string name, Brush defaultValue)
		{
			return node.HasAttribute(name) ? (Brush)new BrushConverter().ConvertFromInvariantString(node.GetAttribute(name)) : defaultValue;
		}

		public static void WriteAttribute(XmlTextWriter wr, string name, string value)
		{
			wr.WriteAttributeString(name, value);
		}

		public static void WriteAttribute(XmlTextWriter wr, string name, bool value)
		{
			wr.WriteAttributeString(name, value.ToString());
		}

		public static void WriteAttribute(XmlTextWriter wr, string name, Brush value)
		{
			wr.WriteAttributeString(name, value.ToString());
		}
	}
}
