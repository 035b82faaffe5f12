using System;

namespace CommonUtils
{
	/// <summary>
	/// The start-up self-test of EquationParser: throws at the first expression that comes out wrong.
	/// </summary>
	public class EquationUnitTest
	{
		public void UnitTest()
		{
			Check("1+2*3", "", 7);
			Check("(1+2)*3", "", 9);
			Check("-2^2", "", -4);
			Check("sqrt(16)+x", "x=2", 6);
			Check("ans*2", "", 10);
		}

		private static void Check(string equation, string variables, double expected)
		{
			EquationParser eq = new EquationParser();
			eq.SetLastAnswer(5);
			eq.Calculate(equation, variables);
			if (Math.Abs(eq.Value - expected) > 1e-12)
				throw new Exception(string.Format("EquationParser: '{0}' gave {1}, not {2}", equation, eq.Value, expected));
		}
	}
}
