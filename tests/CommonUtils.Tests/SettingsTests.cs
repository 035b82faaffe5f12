/*
 * Writes the result stack and two history lists under one calcRoot element, as the settings file
 * holds them. It loads that text into an XmlDocument and reads each part back. The second test
 * checks that Read given null leaves a stack or list as it was.
 */
using System.IO;
using System.Xml;
using CommonUtils;
using Xunit;

namespace CommonUtils.Tests
{
	// the result stack and the histories go through mycfg.xml as MainWindow and CalcConfig take them
	public class SettingsTests
	{
		[Fact]
		public void StackAndHistories_SurviveTheSettingsFile()
		{
			EquationStack stack = new EquationStack();
			EquationParser eq = new EquationParser();
			eq.Calculate("x/3", "x=1");
			stack.Add(eq);
			eq = new EquationParser();
			eq.Calculate("2^10", "");
			stack.Add(eq);

			// The second entry holds <, & and quotes, which the writer has to escape and the
			// reader has to restore.
			HistoryList inputs = new HistoryList { "1+1", "x<2 & \"y\"" };
			HistoryList variables = new HistoryList();

			StringWriter text = new StringWriter();
			XmlTextWriter wr = new XmlTextWriter(text);
			wr.WriteStartElement("calcRoot");
			inputs.Write(wr, "inputhistory");
			variables.Write(wr, "variablehistory");
			stack.Write(wr);
			wr.WriteEndElement();
			wr.Close();

			XmlDocument doc = new XmlDocument();
			doc.LoadXml(text.ToString());
			XmlElement cfg = doc["calcRoot"];

			EquationStack readStack = new EquationStack();
			// The stack's section is found as the element named eqs.
			readStack.Read(cfg["eqs"]);
			// The list starts with "old" but must equal inputs after reading, so Read replaces the
			// contents rather than appending to them.
			HistoryList readInputs = new HistoryList { "old" };
			readInputs.Read(cfg.SelectSingleNode("list[@name='inputhistory']") as XmlElement);
			HistoryList readVariables = new HistoryList();
			readVariables.Read(cfg.SelectSingleNode("list[@name='variablehistory']") as XmlElement);

			Assert.Equal(2, readStack.Count);
			Assert.Equal("x/3", readStack[0].Equation);
			Assert.Equal("x=1", readStack[0].Variables);
			// The check is exact, so the value read back must be the same double as 1.0/3.
			Assert.Equal(1.0 / 3, readStack[0].Value);
			Assert.Equal("1024", readStack[1].ValueAsString);
			Assert.Equal(inputs, readInputs);
			Assert.Empty(readVariables);
		}

		[Fact]
		public void Read_MissingSection_KeepsWhatIsThere()
		{
			EquationStack stack = new EquationStack { new EquationParser() };
			HistoryList history = new HistoryList { "1+1" };

			// Null is what the lookup with "as XmlElement" gives when a section is missing from
			// the file.
			stack.Read(null);
			history.Read(null);

			Assert.Single(stack);
			Assert.Single(history);
		}
	}
}
