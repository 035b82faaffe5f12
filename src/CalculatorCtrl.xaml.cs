/*
 * Hosts the calculator view: an input box, a variables box and a stack list of past results, all
 * bound to a shared CalcConfig. Enter, button clicks and the Return key route into DoCalculate,
 * which evaluates the input and appends an EquationParser to Config.Stack. Results can then be
 * pulled back into the input from the stack or from the function popup. Keyboard handlers move
 * focus between the three areas and turn a leading operator into a chain on the last answer.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using CommonUtils;

namespace Calculator
{
	/// <summary>
	/// Interaction logic for CalculatorCtrl.xaml
	/// </summary>
	public partial class CalculatorCtrl : UserControl
	{
		private CalcConfig m_config;
		private FunctionListPopup m_functionPopup;

		/// <summary>
		/// Assigning a config hands its two history lists to the boxes and makes it the
		/// DataContext, so XAML bindings follow the new instance; the value must not be null
		/// because the setter reads its members.
		/// </summary>
		public CalcConfig Config
		{
			get
			{
				return m_config;
			}
			set
			{
				m_config = value;
				
				m_input.History = m_config.InputHistory;
				m_variables.History = m_config.VariablesHistory;

				DataContext = Config;
			}
		}


		public CalculatorCtrl()
		{
			InitializeComponent();
			Config = new CalcConfig();
			this.Loaded += OnLoaded;
		}

		private void OnLoaded(object sender, RoutedEventArgs e)
		{
			m_input.Focus();
			ScrollToBottom();
		}

		private class KeyMapItem
		{
			public char Char { get; private set; }
			public Key Key { get; private set; }
			public bool IsShift { get; private set; }

			public KeyMapItem(char ch, Key key, bool isShift)
			{
				Char = ch;
				Key = key;
				IsShift = isShift;
			}

			/// <summary>
			/// Entries without Shift match on the key alone, whatever modifiers are held; the Shift
			/// entry needs Shift as the only modifier, so '^' comes from Shift+6 but not
			/// Ctrl+Shift+6.
			/// </summary>
			public bool Match(KeyEventArgs arg)
			{
				if (arg.Key != Key) return false;
				if (IsShift && arg.KeyboardDevice.Modifiers != ModifierKeys.Shift) return false;
				return true;
			}
		}

		/// <summary>
		/// Return on a stack row appends that row's value text to the input and moves the caret to
		/// the end, so an earlier result can be reused in the next expression.
		/// </summary>
		private void OnListboxPreviewKeyDown(object sender, KeyEventArgs e)
		{
			if (e.Key == Key.Return)
			{
				e.Handled = true;
				EquationParser item = m_stackView.SelectedItem as EquationParser;
				if (item != null) m_input.Text += item.ValueAsString;

				// Move focus back to the input box.
				m_input.Focus();
				m_input.CaretIndex = m_input.Text.Length;

				e.Handled = true;
			}
		}

		/// <summary>
		/// Return is not marked handled, so it still reaches the focused element. Alt combinations
		/// are read from SystemKey because WPF reports Key.System while Alt is held: Alt+1 focuses
		/// the selected stack row, Alt+2 the input, and Alt+3 the variables box.
		/// </summary>
		protected override void OnPreviewKeyDown(KeyEventArgs e)
		{
			if (e.Key == Key.Return)
			{
				// if the text box is focused, do calculation.
				if (m_variables.IsFocused)
				{
					CalFromVariables();
				}
				else
					OnEnter(null, null);
			}
			else if (e.Key == Key.Escape)
			{
				m_input.Focus();
			}
			else if (e.SystemKey == Key.D1 && e.KeyboardDevice.Modifiers == ModifierKeys.Alt)
			{
				ListBoxItem lbi = m_stackView.ItemContainerGenerator.ContainerFromItem(m_stackView.SelectedItem) as ListBoxItem;
				if (lbi != null) lbi.Focus();
				e.Handled = true;
			}
			else if (e.SystemKey == Key.D2 && e.KeyboardDevice.Modifiers == ModifierKeys.Alt)
			{
				m_input.Focus();
				e.Handled = true;
			}
			else if (e.SystemKey == Key.D3 && e.KeyboardDevice.Modifiers == ModifierKeys.Alt)
			{
				m_variables.Focus();
				e.Handled = true;
			}
			else
				base.OnPreviewKeyDown(e);
		}

		private void OnEnter(object sender, RoutedEventArgs e)
		{
			if (m_input.IsFocused)
			{

				DoCalculate(true);
			}
		}

		private void CalFromVariables()
		{
			DoCalculate(false);
		}

		private void OnCalculate(object sender, RoutedEventArgs e)
		{
			DoCalculate(true);
		}

		private void OnInsertFunction(object sender, RoutedEventArgs e)
		{
			if (m_functionPopup == null)
			{
				m_functionPopup = new FunctionListPopup();
				m_functionPopup.PlacementTarget = m_funcButton;
				m_functionPopup.Placement = PlacementMode.Bottom;
				m_functionPopup.Closed += FunctionPopupClosed;
			}

			m_functionPopup.Open(string.Empty);
		}

		private void FunctionPopupClosed(object sender, EventArgs e)
		{
			FunctionListPopup popup = sender as FunctionListPopup;
			if (popup == null || !popup.PopupResult) return;

			m_input.Text += popup.SelectedItem;

			m_input.CaretIndex = m_input.Text.Length - 1;
			m_input.Focus();
		}

		private void ScrollToBottom()
		{
			if (Config.Stack.Count > 0)
			{
				m_stackView.SelectedItem = Config.Stack[Config.Stack.Count - 1];
				m_stackView.ScrollToBottom();
			}

		}
		/// <summary>
		/// Each run seeds a fresh parser with the newest stack value as its last answer and
		/// evaluates the input against the variables text. Only on success is the parser pushed and
		/// both boxes recorded in history. An exception is shown in a message box and leaves the
		/// stack unchanged.
		/// </summary>
		private void DoCalculate(bool clearInput)
		{
			if (m_input.Text.Length == 0) return;

			EquationParser eq = new EquationParser();

			try
			{
				if (Config.Stack.Count > 0)
					eq.SetLastAnswer(Config.Stack[Config.Stack.Count - 1].Value);

				eq.Calculate(m_input.Text, m_variables.Text);
				Config.Stack.Add(eq);

				m_input.AddToHistory(m_input.Text, clearInput);
				m_variables.AddToHistory(m_variables.Text, false);

				ScrollToBottom();

			}
			catch (Exception e)
			{
				MessageBox.Show(e.Message);
			}

		}

		/// <summary>
		/// An operator typed into a blank or fully selected input starts a chain on the last
		/// result: numpad + replaces the text with "ans+", puts the caret at the end and swallows
		/// the key.
		/// </summary>
		private void OnInputKeyDown(object sender, KeyEventArgs e)
		{
			if (m_input.Text.Trim().Length > 0)
			{
				// only map key input when there is no text in input text
				if (m_input.SelectionLength != m_input.Text.Length)
					return;
			}

			if (e.Key == Key.RightShift) return;

			KeyMapItem[] items =
			{
                new KeyMapItem('+', Key.Add, false),
                new KeyMapItem('-', Key.Subtract, false),
                new KeyMapItem('*', Key.Multiply, false),
                new KeyMapItem('/', Key.Divide, false),
                new KeyMapItem('^', Key.D6, true),
            };
			KeyMapItem item = Array.Find(items, a => a.Match(e));
			if (item != null)
			{
				m_input.Text = "ans" + item.Char;
				m_input.CaretIndex = m_input.Text.Length;
				e.Handled = true;
			}
		}
	}
}
