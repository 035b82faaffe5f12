/*
 * The main window runs the equation self-test at startup, loads a CalcConfig from "mycfg.xml"
 * beside the executable, and shares that one instance with the calculator and graph controls. On
 * closing it writes the whole config back under a "calcRoot" element.
 */
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Shapes;
using CommonUtils;
using System.Xml;

namespace Calculator
{
	/// <summary>
	/// Interaction logic for MainWindow.xaml
	/// </summary>
	public partial class MainWindow : Window
	{
		public CalcConfig Config { get; set; }

		private string CfgFilename
		{
			get
			{
				string dir = System.IO.Path.GetDirectoryName(
					System.Reflection.Assembly.GetExecutingAssembly().Location);
				return System.IO.Path.Combine(dir, "mycfg.xml");
			}
		}
		public MainWindow()
		{
			InitializeComponent();

			// run unit test.
			EquationUnitTest test = new EquationUnitTest();
			test.UnitTest();

			// create calculate config.
			Config = new CalcConfig();

			if (System.IO.File.Exists(CfgFilename))
			{
				try
				{
					XmlDocument doc = new XmlDocument();
					// Setting a null resolver stops the loader from fetching any external DTDs or
					// entities the file refers to.
					doc.XmlResolver = null;
					doc.Load(CfgFilename);

					XmlElement root = doc["calcRoot"];
					// Any load or parse error is ignored, so the defaults from the new CalcConfig
					// stay in effect.
					Config.Read(root);
				}
				catch
				{
					// ignore all.
				}
			}

			m_calculatorCtrl.Config = Config;
			m_graphCtrl.Config = Config;
		}

		protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
		{
			// The file is rewritten on each close as indented UTF-8, with the same "calcRoot" root
			// element that the constructor reads.
			XmlTextWriter wr = new XmlTextWriter(CfgFilename, Encoding.UTF8);
			wr.Formatting = Formatting.Indented;
			wr.WriteStartElement("calcRoot");

			Config.Write(wr);

			wr.WriteEndElement();
			wr.Close();

			base.OnClosing(e);
		}
	}
}
