/*
 * HistoryList holds one box's entries, written as a "list" element of "item" children and read
 * back from child elements. HistoryTextBox keeps an index into an assigned HistoryList, which must
 * be set before keys or AddToHistory are used; Up and Down move the index and show that entry, or
 * empty text past the newest.
 */
using System.Collections.Generic;
using System.Windows.Controls;
using System.Windows.Input;
using System.Xml;

namespace CommonUtils
{
	/// <summary>
	/// The entries of one input box, newest last.
	/// </summary>
	public class HistoryList : List<string>
	{
		public void Read(XmlElement node)
		{
			if (node == null)
				return;

			Clear();
			foreach (XmlNode n in node.ChildNodes)
			{
				// Any child element's text is taken, whatever its name.
				if (n is XmlElement)
					Add(n.InnerText);
			}
		}

		public void Write(XmlTextWriter wr, string name)
		{
			wr.WriteStartElement("list");
			wr.WriteAttributeString("name", name);
			foreach (string text in this)
				wr.WriteElementString("item", text);
			wr.WriteEndElement();
		}
	}

	/// <summary>
	/// A text box whose Up and Down keys step through its history.
	/// </summary>
	public class HistoryTextBox : TextBox
	{
		private HistoryList m_history;

		// the entry shown; History.Count when none is
		private int m_index;

		public HistoryList History
		{
			get { return m_history; }
			set
			{
				m_history = value;
				// The index starts past the newest entry, so the first Up shows the newest.
				m_index = m_history.Count;
			}
		}

		public void AddToHistory(string text, bool clear)
		{
			// Empty text and a repeat of the newest entry are skipped; the index resets either
			// way.
			if (text.Length > 0 && (History.Count == 0 || History[History.Count - 1] != text))
				History.Add(text);
			m_index = History.Count;

			if (clear)
				Text = string.Empty;
		}

		protected override void OnPreviewKeyDown(KeyEventArgs e)
		{
			if (e.Key == Key.Up || e.Key == Key.Down)
			{
				// With two entries, Up three times shows entries 1, 0, 0; Down twice then shows
				// entry 1 and empty text.
				if (e.Key == Key.Up && m_index > 0)
					m_index--;
				else if (e.Key == Key.Down && m_index < History.Count)
					m_index++;

				Text = m_index < History.Count ? History[m_index] : string.Empty;
				CaretIndex = Text.Length;
				e.Handled = true;
			}
			else
				base.OnPreviewKeyDown(e);
		}
	}
}
