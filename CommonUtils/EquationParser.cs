/*
 * Parses text by recursive descent into nested Func<double> closures, so a parsed equation can be
 * computed again without parsing. Calculate first computes each "name=expression" assignment of
 * the variables text, then parses the equation into m_root and stores Value; CalcForVar reruns
 * m_root with one variable changed. The parse methods share m_text and m_pos, which each Parse
 * call resets. Every syntax error is a FormatException. EquationStack keeps a list of parsers as
 * xml; each parser stores its equation, variables and value as attributes.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Xml;

namespace CommonUtils
{
	/// <summary>
	/// Parses an expression once and computes it, with variables given as "x=2; y=3".
	/// </summary>
	public class EquationParser : IXmlSerialize
	{
		public const string xmlTag = "eq";

		/// <summary>
		/// One-argument functions, found by exact, case-sensitive name; log is base 10 and ln
		/// natural.
		/// </summary>
		private static readonly Dictionary<string, Func<double, double>> s_functions = new Dictionary<string, Func<double, double>>
		{
			{ "sqrt", Math.Sqrt },
			{ "sin", Math.Sin },
			{ "cos", Math.Cos },
			{ "tan", Math.Tan },
			{ "log", Math.Log10 },
			{ "ln", Math.Log },
		};

		private Dictionary<string, double> m_variables = new Dictionary<string, double>();
		private Func<double> m_root;
		/// <summary>
		/// Read only when "ans" is parsed, so it must be set before Calculate to have an effect.
		/// </summary>
		private double m_lastAnswer;

		// the text being parsed and the position in it
		private string m_text;
		private int m_pos;

		public string Equation { get; private set; }
		public string Variables { get; private set; }
		public double Value { get; private set; }

		public string ValueAsString
		{
			// G15 rounds away binary noise, so 0.1+0.2 shows as 0.3; Write keeps the exact value
			// with "R".
			get { return Value.ToString("G15", CultureInfo.InvariantCulture); }
		}

		public static IEnumerable<string> FunctionsList
		{
			get
			{
				foreach (string name in s_functions.Keys)
					yield return name + "()";
			}
		}

		public void SetLastAnswer(double value)
		{
			m_lastAnswer = value;
		}

		public void Calculate(string equation, string variables)
		{
			Equation = equation;
			Variables = variables;

			m_variables.Clear();
			// Both ';' and ',' separate assignments, so "x=2, y=3" works and a comma can't serve
			// as a decimal point.
			foreach (string assignment in variables.Split(';', ','))
			{
				if (assignment.Trim().Length == 0)
					continue;

				int eq = assignment.IndexOf('=');
				if (eq < 0)
					throw Error("Missing '=' in '{0}'", assignment.Trim());
				// Each right side is computed at once with the variables set so far, so "x=2;
				// y=x*3" gives y 6; a repeated name keeps its last value, and an error leaves the
				// variables partly filled.
				m_variables[assignment.Substring(0, eq).Trim()] = Parse(assignment.Substring(eq + 1))();
			}

			m_root = Parse(equation);
			Value = m_root();
		}

		// computes the parsed equation again with one variable changed
		public double CalcForVar(string name, double value)
		{
			// m_root reads only names that were variables when Calculate parsed the equation, so a
			// new name is stored but has no effect; m_root must come from a successful Calculate.
			m_variables[name] = value;
			return m_root();
		}

		#region Parsing
		/// <summary>
		/// Trailing spaces are taken by the Peek calls of the operator loops, so "1 " passes while
		/// "2 3" throws at the '3'; empty text throws as incomplete.
		/// </summary>
		private Func<double> Parse(string text)
		{
			m_text = text;
			m_pos = 0;

			// ParseSum stops at the first character that it can't take
			Func<double> result = ParseSum();
			if (m_pos < m_text.Length)
				throw Error("Unexpected '{0}' in '{1}'", m_text[m_pos], m_text);
			return result;
		}

		// sum := product (('+' | '-') product)*
		private Func<double> ParseSum()
		{
			Func<double> result = ParseProduct();
			while (Peek("+-"))
				result = Combine(result, m_text[m_pos++], ParseProduct());
			return result;
		}

		// product := unary (('*' | '/' | '%') unary)*
		private Func<double> ParseProduct()
		{
			Func<double> result = ParseUnary();
			while (Peek("*/%"))
				result = Combine(result, m_text[m_pos++], ParseUnary());
			return result;
		}

		// unary := ('-' | '+') unary | power
		private Func<double> ParseUnary()
		{
			if (Accept('-'))
			{
				Func<double> operand = ParseUnary();
				return () => -operand();
			}
			if (Accept('+'))
				return ParseUnary();
			return ParsePower();
		}

		// power := primary ('^' unary)?, so it is right-associative and binds tighter than unary minus
		private Func<double> ParsePower()
		{
			Func<double> result = ParsePrimary();
			if (Accept('^'))
				result = Combine(result, '^', ParseUnary());
			return result;
		}

		// primary := number | '(' sum ')' | function '(' sum ')' | name
		private Func<double> ParsePrimary()
		{
			if (Accept('('))
			{
				Func<double> inner = ParseSum();
				Expect(')');
				return inner;
			}

			int start = m_pos;
			if (Peek("0123456789."))
				return ParseNumber();

			// Names take letters, digits and '_', but a leading digit goes to ParseNumber, so "2x"
			// reads 2 and then fails at 'x'.
			while (m_pos < m_text.Length && (char.IsLetterOrDigit(m_text[m_pos]) || m_text[m_pos] == '_'))
				m_pos++;
			if (m_pos == start)
			{
				if (m_pos < m_text.Length)
					throw Error("Unexpected '{0}' in '{1}'", m_text[m_pos], m_text);
				throw Error("Incomplete expression '{0}'", m_text);
			}

			string name = m_text.Substring(start, m_pos - start);
			if (Accept('('))
			{
				Func<double, double> function;
				if (!s_functions.TryGetValue(name, out function))
					throw Error("Unknown function '{0}'", name);

				Func<double> argument = ParseSum();
				Expect(')');
				return () => function(argument());
			}

			// variables are looked up when computed, so that CalcForVar can change them
			if (m_variables.ContainsKey(name))
				return () => m_variables[name];

			// Reached only when no variable has the name, so a variable named pi or e hides the
			// constant.
			double constant;
			if (name == "pi")
				constant = Math.PI;
			else if (name == "e")
				constant = Math.E;
			else if (name == "ans")
				constant = m_lastAnswer;
			else
				throw Error("Unknown name '{0}'", name);
			return () => constant;
		}

		// digits with '.' as the decimal point and an optional exponent, such as 1.5E+20
		private Func<double> ParseNumber()
		{
			int start = m_pos;
			while (m_pos < m_text.Length && (char.IsDigit(m_text[m_pos]) || m_text[m_pos] == '.'))
				m_pos++;

			// mark lets an 'e' with no exponent digits after it be given back, so "2e" reads 2 and
			// leaves the 'e' unparsed.
			int mark = m_pos;
			if (m_pos < m_text.Length && char.ToLowerInvariant(m_text[m_pos]) == 'e')
			{
				m_pos++;
				if (m_pos < m_text.Length && (m_text[m_pos] == '+' || m_text[m_pos] == '-'))
					m_pos++;
				if (m_pos < m_text.Length && char.IsDigit(m_text[m_pos]))
				{
					while (m_pos < m_text.Length && char.IsDigit(m_text[m_pos]))
						m_pos++;
				}
				else
					m_pos = mark;
			}

			string text = m_text.Substring(start, m_pos - start);
			double value;
			if (!double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out value))
				throw Error("Bad number '{0}'", text);
			return () => value;
		}

		/// <summary>
		/// Operands are not checked: 1/0 gives infinity, 0/0 gives NaN, and -7%3 gives -1, taking
		/// the sign of the dividend.
		/// </summary>
		private static Func<double> Combine(Func<double> left, char op, Func<double> right)
		{
			switch (op)
			{
				case '+': return () => left() + right();
				case '-': return () => left() - right();
				case '*': return () => left() * right();
				case '/': return () => left() / right();
				case '%': return () => left() % right();
				default: return () => Math.Pow(left(), right());
			}
		}

		// skips spaces and tells whether the next character is one of chars
		private bool Peek(string chars)
		{
			while (m_pos < m_text.Length && char.IsWhiteSpace(m_text[m_pos]))
				m_pos++;
			// Whitespace is skipped even when false is returned, which is how spaces between
			// tokens get consumed.
			return m_pos < m_text.Length && chars.IndexOf(m_text[m_pos]) >= 0;
		}

		private bool Accept(char c)
		{
			if (!Peek(c.ToString()))
				return false;
			m_pos++;
			return true;
		}

		private void Expect(char c)
		{
			if (!Accept(c))
				throw Error("Missing '{0}' in '{1}'", c, m_text);
		}

		private static FormatException Error(string format, params object[] args)
		{
			return new FormatException(string.Format(format, args));
		}
		#endregion

		#region Xml
		/// <summary>
		/// Only the text and Value are restored; m_root stays unset until Calculate runs. A missing
		/// value attribute gives 0.
		/// </summary>
		public void Read(XmlElement node)
		{
			Equation = XmlSerializeUtil.GetString(node, "equation", string.Empty);
			Variables = XmlSerializeUtil.GetString(node, "variables", string.Empty);
			Value = double.Parse(XmlSerializeUtil.GetString(node, "value", "0"), CultureInfo.InvariantCulture);
		}

		public void Write(XmlTextWriter wr)
		{
			wr.WriteStartElement(xmlTag);
			XmlSerializeUtil.WriteAttribute(wr, "equation", Equation);
			XmlSerializeUtil.WriteAttribute(wr, "variables", Variables);
			XmlSerializeUtil.WriteAttribute(wr, "value", Value.ToString("R", CultureInfo.InvariantCulture));
			wr.WriteEndElement();
		}
		#endregion
	}

	/// <summary>
	/// The calculator's result stack, kept in the settings file.
	/// </summary>
	public class EquationStack : ObservableCollection<EquationParser>, IXmlSerialize
	{
		public const string xmlTag = "eqs";

		public void Read(XmlElement node)
		{
			// A null or wrongly named element leaves the stack as it was.
			if (node == null || node.Name != xmlTag)
				return;

			Clear();
			foreach (XmlNode n in node.ChildNodes)
			{
				XmlElement e = n as XmlElement;
				// Text and comment nodes are skipped; child element names are not checked.
				if (e == null) continue;

				EquationParser eq = new EquationParser();
				eq.Read(e);
				Add(eq);
			}
		}

		public void Write(XmlTextWriter wr)
		{
			wr.WriteStartElement(xmlTag);
			foreach (EquationParser eq in this)
				eq.Write(wr);
			wr.WriteEndElement();
		}
	}
}
