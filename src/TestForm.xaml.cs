using System.Linq.Expressions;
using System.Windows;
using System.Windows.Controls;

namespace Calculator
{
	/// <summary>
	/// Interaction logic for TestForm.xaml
	/// </summary>
	public partial class TestForm : UserControl
	{
		public TestForm()
		{
			// Nothing beyond loading the XAML.
			this.InitializeComponent();
		}
	}
}
