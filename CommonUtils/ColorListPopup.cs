/*
 * Fills a list box with one entry per public static property of the WPF Colors class, each a
 * swatch and its name, with a NamedColor kept in the entry's Tag for SelectedItem to read back.
 * SetColor picks an entry before opening, and OnOpened gives that entry the focus. A click on an
 * entry or Return closes with PopupResult true, Escape with false; OnOpened resets it to false, so
 * a popup closed any other way reports false.
 */
using System;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;

namespace CommonUtils
{
	public class NamedColor
	{
		public string Name { get; set; }
		public Brush Color { get; set; }
	}

	/// <summary>
	/// A popup list of the named colours, a swatch and a name each.
	/// </summary>
	public class ColorListPopup : Popup
	{
		private ListBox m_listBox = new ListBox();

		public bool PopupResult { get; private set; }

		public NamedColor SelectedItem
		{
			get
			{
				ListBoxItem lbi = m_listBox.SelectedItem as ListBoxItem;
				return lbi == null ? null : lbi.Tag as NamedColor;
			}
		}

		public ColorListPopup()
		{
			foreach (PropertyInfo property in typeof(Colors).GetProperties(BindingFlags.Public | BindingFlags.Static))
			{
				NamedColor item = new NamedColor();
				item.Name = property.Name;
				item.Color = new SolidColorBrush((Color)property.GetValue(null, null));

				StackPanel panel = new StackPanel();
				panel.Orientation = Orientation.Horizontal;
				panel.Children.Add(new Rectangle { Width = 16, Height = 12, Margin = new Thickness(0, 0, 4, 0), Fill = item.Color, Stroke = Brushes.Gray });
				panel.Children.Add(new TextBlock { Text = item.Name });

				ListBoxItem lbi = new ListBoxItem { Content = panel, Tag = item };
				lbi.PreviewMouseLeftButtonUp += OnItemClicked;
				m_listBox.Items.Add(lbi);
			}

			m_listBox.Height = 200;
			Child = m_listBox;
		}

		// selects the entry of that colour
		public void SetColor(Color color)
		{
			// Cleared first so a colour with no exact match, alpha included, leaves nothing
			// selected; where two names share a colour, the first one listed wins.
			m_listBox.SelectedItem = null;
			foreach (ListBoxItem lbi in m_listBox.Items)
			{
				if (((lbi.Tag as NamedColor).Color as SolidColorBrush).Color == color)
				{
					m_listBox.SelectedItem = lbi;
					m_listBox.ScrollIntoView(lbi);
					break;
				}
			}
		}

		private void Close(bool result)
		{
			PopupResult = result;
			IsOpen = false;
		}

		private void OnItemClicked(object sender, MouseButtonEventArgs e)
		{
			// The clicked entry is selected before closing so that SelectedItem reports it.
			m_listBox.SelectedItem = sender;
			Close(true);
		}

		protected override void OnOpened(EventArgs e)
		{
			PopupResult = false;
			base.OnOpened(e);

			ListBoxItem lbi = m_listBox.SelectedItem as ListBoxItem;
			if (lbi != null)
				lbi.Focus();
			else
				m_listBox.Focus();
		}

		protected override void OnPreviewKeyDown(KeyEventArgs e)
		{
			base.OnPreviewKeyDown(e);
			// Return gives true even when no entry is selected, and SelectedItem is then null.
			if (e.Key == Key.Escape)
				Close(false);
			else if (e.Key == Key.Return)
				Close(true);
		}
	}
}
