/*
 * Keeps a list of graph items that always ends in one NewGraphItem placeholder row while items are
 * added through this class. Add and Read put that row back at the end, and Write leaves it out of
 * the saved XML.
 */
using System.Collections.ObjectModel;
using CommonUtils;
using System.Xml;

namespace Calculator
{
	public class GraphItemCollection : ObservableCollection<GraphItem>, IXmlSerialize
	{
		public const string xmlTag = "graphitems";

		// a new list starts with its "+" row
		public GraphItemCollection()
		{
			AddNewItem();
		}

		/// <summary>
		/// Hides rather than overrides the base Add, so calls made through an
		/// ObservableCollection&lt;GraphItem&gt; reference skip the placeholder handling.
		/// </summary>
		public new void Add(GraphItem item)
		{
			RemoveNewItem();
			base.Add(item);
			AddNewItem();
		}

		public void Read(XmlElement node)
		{
			try
			{
				if (node != null && node.Name == xmlTag)
				{
					this.Clear();
					foreach (XmlNode n in node.ChildNodes)
					{
						XmlElement e = n as XmlElement;
						if (e == null) continue;

						base.Add(new GraphItem(e));
					}
					AddNewItem();
				}
			}
			catch
			{
			}
		}

		public void Write(XmlTextWriter wr)
		{
			wr.WriteStartElement(xmlTag);
			foreach(IXmlSerialize item in this)
			{
				if (item is NewGraphItem) continue;
				item.Write(wr);
			}
			wr.WriteEndElement();
		}

		private void RemoveNewItem()
		{
			for (int i = Count - 1; i >= 0; i--)
			{
				if (this[i] is NewGraphItem) 
					RemoveAt(i);
			}
		}

		private void AddNewItem()
		{
			base.Add(new NewGraphItem());
		}
	}
}
