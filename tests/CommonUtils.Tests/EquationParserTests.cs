/*
 * Each test gets a fresh EquationParser from Calculate, so no state passes from one case to the
 * next. The theories check precedence, powers, functions, variables and ans. Bad input must throw
 * FormatException with a telling message. Results outside a function's domain come back as NaN or
 * infinity instead of throwing. CalcForVar and ValueAsString get tests of their own.
 */
using System;
using CommonUtils;
using Xunit;

namespace CommonUtils.Tests
{
	public class EquationParserTests
	{
		private static EquationParser Calculate(string equation, string variables)
		{
			EquationParser eq = new EquationParser();
			// The last answer is 10, so "ans/2" expects 5.
			eq.SetLastAnswer(10);
			eq.Calculate(equation, variables);
			return eq;
		}

		/// <summary>
		/// "2^3^2" expects 512, so powers group from the right: 3^2 is 9 and 2^9 is 512. "-2^2"
		/// expects -4, so the power binds tighter than the minus. "x=2; y=x+1" gives y 3 from the
		/// earlier x.
		/// </summary>
		[Theory]
		[InlineData("1+2*3", "", 7)]
		[InlineData("(1+2)*-3", "", -9)]
		[InlineData("2^3^2", "", 512)]
		[InlineData("-2^2", "", -4)]
		[InlineData("2^-1", "", 0.5)]
		[InlineData("7%4", "", 3)]
		[InlineData("1.5E+2 - 8/4", "", 148)]
		[InlineData("sqrt(16)+log(100)+ln(e)", "", 7)]
		[InlineData("cos(pi)+sin(0)+tan(0)", "", -1)]
		[InlineData("x*y", "x=2; y=x+1", 6)]
		[InlineData("a+b", "a=1,b=2", 3)]
		[InlineData("ans/2", "", 5)]
		public void Calculate_ComputesExpression(string equation, string variables, double expected)
		{
			// Both values are rounded to 12 decimals before comparing, which absorbs the small
			// error in results such as cos(pi).
			Assert.Equal(expected, Calculate(equation, variables).Value, 12);
		}

		[Theory]
		[InlineData("1+", "", "Incomplete")]
		[InlineData("2*(3", "", "Missing ')'")]
		[InlineData("2 3", "", "Unexpected '3'")]
		[InlineData("1.2.3", "", "Bad number")]
		[InlineData("foo+1", "", "Unknown name 'foo'")]
		[InlineData("bar(2)", "", "Unknown function 'bar'")]
		[InlineData("x", "x 2", "Missing '='")]
		public void Calculate_BadInput_ThrowsWithMessage(string equation, string variables, string message)
		{
			// the graph tab skips an equation that throws FormatException
			Exception e = Assert.Throws<FormatException>(() => Calculate(equation, variables));
			Assert.Contains(message, e.Message);
		}

		[Fact]
		public void Calculate_OutsideDomain_GivesNaNOrInfinity()
		{
			Assert.True(double.IsNaN(Calculate("sqrt(-1)", "").Value));
			Assert.True(double.IsPositiveInfinity(Calculate("1/0", "").Value));
		}

		[Fact]
		public void CalcForVar_ComputesAgainWithTheOtherVariablesKept()
		{
			// With y=3 kept, x=2 gives 4+3=7 and x=-3 gives 9+3=12. Value stays 1+3=4 afterwards.
			EquationParser eq = Calculate("x^2+y", "x=1; y=3");
			Assert.Equal(7, eq.CalcForVar("x", 2));
			Assert.Equal(12, eq.CalcForVar("x", -3));
			Assert.Equal(4, eq.Value);
		}

		[Fact]
		public void ValueAsString_IsReadBackByTheParser()
		{
			Assert.Equal("0.3", Calculate("0.1+0.2", "").ValueAsString);

			EquationParser big = Calculate("-1e20/3", "");
			// The allowed difference of 1e6 against about 6.7e19 is near 1.5e-14 relative, so the
			// text must keep almost full double precision.
			Assert.Equal(2 * big.Value, Calculate("2*" + big.ValueAsString, "").Value, 1e6);
		}

		[Fact]
		public void FunctionsList_NamesEveryFunctionWithParentheses()
		{
			Assert.Equal(new[] { "sqrt()", "sin()", "cos()", "tan()", "log()", "ln()" }, EquationParser.FunctionsList);
		}

		[Fact]
		public void UnitTest_PassesAtStart()
		{
			new EquationUnitTest().UnitTest();
		}
	}
}
