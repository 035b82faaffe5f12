/*
 * Provides a popup that shows a list of strings and reports whether the user picked one. ListPopup
 * finds the ListBox named "m_listBox" inside its child, sets focus on opening, and records the
 * outcome in PopupResult when it closes. FunctionListPopup fills that list from
 * EquationParser.FunctionsList and uses a FunctionList control as its content, with the popup
 * itself as the data context.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Input;
using CommonUtils;

namespace Calculator
{
	/// <summary>
	/// Interaction logic for FunctionList.xaml
	/// </summary>
	public partial class FunctionList : UserControl
	{
		public FunctionList()
		{
			InitializeComponent();
		}
	}

	public class ListPopup : Popup
	{
		public bool PopupResult { get; protected set; }

		public static DependencyProperty SelectedItemProperty =
			DependencyProperty.Register("SelectedItem", typeof(string), typeof(ListPopup));
		public string SelectedItem
		{
			get { return (String)GetValue(SelectedItemProperty); }
			set { SetValue(SelectedItemProperty, value); }
		}


		private ObservableCollection<string> m_list;
		public ObservableCollection<string> List
		{
			get { return m_list; }
			set
			{
				m_list = value;
				// Setting the popup as its own DataContext lets the child's bindings reach List
				// and SelectedItem.
				DataContext = this;
			}
		}

		private ListBox m_listBox = null;

		public ListPopup()
		{
			SelectedItem = string.Empty;
			this.Loaded += OnLoaded;
		}

		/// <summary>
		/// The lookup runs on both the popup's and the child's Loaded event; the null guard turns
		/// later calls into no-ops once the list box is found. The handler is registered with
		/// handledEventsToo set to true, so clicks still arrive after the ListBox has handled them
		/// for selection.
		/// </summary>
		protected virtual void AttachListBox()
		{
			if (m_listBox != null) return;

			m_listBox = VisualTreeUtils.FindVisualChildByName<ListBox>(Child, "m_listBox");
			if (m_listBox != null)
			{
				m_listBox.AddHandler(UIElement.MouseLeftButtonDownEvent,
					new RoutedEventHandler(OnLeftButtonDown), true);
			}
		}

		private void OnLoaded(object sender, RoutedEventArgs e)
		{
			AttachListBox();
		}

		private void OnLeftButtonDown(object sender, RoutedEventArgs e)
		{
			// A click counts as a pick only when SelectedItem is non-empty.
			Close(SelectedItem.Length > 0);
		}

		/// <summary>
		/// Focus goes to the container of the list box's selected item, or else to the first
		/// entry's container, so the arrow keys work at once.
		/// </summary>
		public virtual void Open(string curText)
		{
			SelectedItem = curText;
			IsOpen = true;
			if (m_listBox != null)
			{
				m_listBox.Focus();

				ListBoxItem lbi = m_listBox.ItemContainerGenerator.ContainerFromItem(m_listBox.SelectedItem) as ListBoxItem;
				if (lbi != null) lbi.Focus();
				else if (List.Count > 0)
					lbi = m_listBox.ItemContainerGenerator.ContainerFromItem(List[0]) as ListBoxItem;

				if (lbi != null) lbi.Focus();
			}
		}

		public virtual void Close(bool result)
		{
			PopupResult = result;
			IsOpen = false; 

			UIElement ui = PlacementTarget;
			if (ui != null) ui.Focus();
		}

		/// <summary>
		/// PopupResult is reset on every opening, so a light dismiss (StaysOpen is false) ends with
		/// false.
		/// </summary>
		protected override void OnOpened(EventArgs e)
		{
			PopupResult = false;
			base.OnOpened(e);
		}

		protected override void OnPreviewKeyDown(KeyEventArgs e)
		{
			base.OnPreviewKeyDown(e);
			if (e.Key == Key.Escape)
			{
				Close(false);
			}
			else if (e.Key == Key.Return)
			{
				Close(true);
			}
		}

	}

	public class FunctionListPopup : ListPopup
	{
		public FunctionListPopup()
		{
			List = new ObservableCollection<string>();
			foreach (string f in EquationParser.FunctionsList)
				List.Add(f);

			Child = new FunctionList();
			(Child as FunctionList).DataContext = this;
			(Child as FunctionList).Loaded += OnListLoaded;
			Width = 100;
			Height = 150;

			StaysOpen = false;
		}

		private void OnListLoaded(object sender, RoutedEventArgs e)
		{
			AttachListBox();
		}

	}
}
