/*
 * Helpers that search the WPF visual tree depth first and scroll a list box to its last item.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace CommonUtils
{
	public static class VisualTreeUtils
	{
		// the first descendant of type T with that name, else null
		public static T FindVisualChildByName<T>(DependencyObject parent, string name) where T : FrameworkElement
		{
			for (int i = 0; i < VisualTreeHelper.GetChildrenCount(parent); i++)
			{
				DependencyObject child = VisualTreeHelper.GetChild(parent, i);
				T found = child as T;
				// A match is returned before its own descendants are searched; otherwise each
				// child's subtree is searched in full before the next sibling.
				if (found == null || found.Name != name)
					found = FindVisualChildByName<T>(child, name);
				if (found != null)
					return found;
			}
			return null;
		}

		public static void ScrollToBottom(this ListBox listBox)
		{
			if (listBox.Items.Count > 0)
				listBox.ScrollIntoView(listBox.Items[listBox.Items.Count - 1]);
		}
	}
}
