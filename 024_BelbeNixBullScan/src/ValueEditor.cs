/*
 * Edits one operand of a comparison as a WinForms control: a price or chart field, a fundamental,
 * a plain number, an indicator output, an indicator signal, or a BullScript expression, each with
 * an optional bars-ago offset and arithmetic adjustment. The cmbType choice drives
 * UpdateValueType, which shows the matching editors and refills cmbValue. The Value getter then
 * reads those controls into an IValue, and the setter pushes an IValue back into them. Indicator
 * arguments picked in the parameter dialog are cached with the formula name they belong to, and
 * are reused only while that formula is still selected. Parser must be set before any indicator or
 * signal type is shown, because the formula list is read from it.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing;
using BelbeNix.Controls;
using BelbeNix.BullCharts.Common;
using BelbeNix.Data;
using BelbeNix.BullScript;
using BelbeNix.Common;

namespace BelbeNix.BullScan
{
	/// <summary>
	/// A UserControl to edit a value used in comparison checks. This control can be 
	/// used to select numbers, BullScript, indicators, or indicator signals.
	/// </summary>
	[DefaultEvent("ValueChanged")]
	public class ValueEditor : UserControl
	{
		/// <summary>
		/// ChangeType is set after InitializeComponent because it selects an item in cmbChange,
		/// which only then holds its five entries; the same setter also disables txtChangeBy.
		/// </summary>
		public ValueEditor()
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();

			// Set initial control state.
			ChangeType = ChangeType.None;

			// Theme the control.
			Themes.ApplyThemes(this);
		}

		#region Class Instance Members

		/// <summary>
		/// Source of formulae for the indicator list, Formula lookups, PopulateBullScriptInfo and
		/// script checks.
		/// </summary>
		BullScript.Parser _parser;
		/// <summary>
		/// True while UpdateValueType clears and refills cmbValue, so cmbValue_SelectedIndexChanged
		/// skips the in-between selections and only reacts to the final one.
		/// </summary>
		bool _ignoreEvent;

		/// <summary>
		/// Name of the formula that _argList, _resultIndex and _resultName were built for; they are
		/// applied only while this equals FormulaName, so switching indicators never carries stale
		/// arguments across.
		/// </summary>
		string _argOwner;
		object[] _argList = null;
		int _resultIndex;
		string _resultName;

		#endregion 
        private System.Windows.Forms.Button cmdValue;
        private System.Windows.Forms.ComboBox cmbValue;
        private System.Windows.Forms.ComboBox cmbType;
        private System.Windows.Forms.TextBox txtNumericValue;
        private System.Windows.Forms.TextBox txtBullScriptValue;
        private System.Windows.Forms.ToolTip toolTip;
        private System.Windows.Forms.Label lblOver;
        private System.Windows.Forms.Label lblTicks;
        private System.Windows.Forms.NumericUpDown numTicks;
        private System.Windows.Forms.ImageList imageList;
        private System.Windows.Forms.Panel panelName;
        private Label lblName;
        private System.Windows.Forms.TextBox txtName;
        private System.Windows.Forms.Panel panelBarsAgo;
        private System.Windows.Forms.Label lblDaysAgo;
        private System.Windows.Forms.NumericUpDown numDaysAgo;
        private System.Windows.Forms.Label lblOf;
        private System.Windows.Forms.Panel panelModify;
        private System.Windows.Forms.CheckBox chkPercent;
        private System.Windows.Forms.TextBox txtChangeBy;
        private System.Windows.Forms.ComboBox cmbChange;
        private System.Windows.Forms.Label label1;
        private System.ComponentModel.IContainer components;

		#region Properties

		/// <summary>
		/// Get or set the parser used to look up indicators and check BullScript.
		/// </summary>
		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public BullScript.Parser Parser
		{
			get { return _parser; }
			set
			{
				if (value == null)
				{
					throw new ArgumentNullException("Parser");
				}
				_parser = value;
			}
		}

		/// <summary>
		/// Get the value represented by this control.
		/// </summary>
		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public IValue Value
		{
			get
			{
				// Get the user chosen value into an IValue-derived object.
				IValue value = null;

				// Throws through the ValueType getter if cmbType has no selection.
				switch (ValueType)
				{
					case ValueType.Price:
						// Ticks are kept only while numTicks is visible, which
						// cmbValue_SelectedIndexChanged allows just for fields that use ticks;
						// otherwise 0 is stored.
						value = new PriceValue
									{ 
										Field = PriceFieldUtils.Parse(cmbValue.Text),
										Ticks = numTicks.Visible ? (int) numTicks.Value : 0
									};
						break;

                    case ValueType.Fundamental:
                        value = new FundamentalValue
                                    {Field = FundamentalValue.Parse(cmbValue.Text)};
                        break;

					// Unparseable text, or a number that MathUtils.IsNormalDouble rejects, quietly
					// becomes 0.0; for example "abc" gives 0.0. The user is warned only in
					// ValidateChanges.
					case ValueType.Number:
						var numVal = new NumberValue();

						try
						{
							double num = double.Parse(txtNumericValue.Text);
							if (!MathUtils.IsNormalDouble(num))
							{
								throw new Exception();
							}

							numVal.Number = num;
						}
						catch
						{
							numVal.Number = 0.0;
						}
						value = numVal;
						break;

					case ValueType.Indicator:
					case ValueType.Marker:
						var indVal = new IndicatorValue();

						// Copy the name of the indicator so that we don't trigger a parser load.
						indVal.IndicatorName = FormulaName;
						indVal.Name = txtName.Text;

						// Set the argument info if this is the correct indicator.
						if (indVal.IndicatorName == _argOwner)
						{
							indVal.Arguments = _argList;
							indVal.ResultIndex = _resultIndex;
							indVal.OutputName = _resultName;
						}

						// Needs Parser to be set.
						indVal.PopulateBullScriptInfo(Parser);
						value = indVal;
						break;

					case ValueType.BullScript:
						value = new BullScriptValue
									{
										UserBullScript = txtBullScriptValue.Text,
										Name = txtName.Text
									};
						break;
				}

				// Set any modifying values.
				if (value is ModifyableValue)
				{
					ModifyableValue val = value as ModifyableValue;
					val.DaysAgo = (int) numDaysAgo.Value;
					val.Percent = chkPercent.Checked;
					val.ChangeType = ChangeType;
					try
					{
						double num = double.Parse(txtChangeBy.Text);
						if (!MathUtils.IsNormalDouble(num))
						{
							throw new Exception();
						}

						val.ChangeAmount = num;
					}
					catch (Exception)
					{
						// Just assume these are default values - because there is no way
						// to know how much the user actually wanted to adjust this value by.
						val.ChangeType = ChangeType.None;
						val.ChangeAmount = 0.0;
					}
				}

				return value;
			}
			// Order matters here. Setting ValueType fires cmbType_SelectedIndexChanged only when
			// the index actually changes, so UpdateValueType is also called directly to cover an
			// unchanged index. Because UpdateValueType resets ChangeType and selects default
			// items, the specific selection and the modifiers are applied after it.
			set
			{
				// Set the underlying value for this control.
				if (value == null)
				{
					return;
				}

				if (value is PriceValue)
				{
					ValueType = ValueType.Price;
					UpdateValueType();

					var val = (PriceValue) value;
					// IndexOf gives -1 for a name not in the list, which clears the selection.
					cmbValue.SelectedIndex = cmbValue.Items.IndexOf(PriceFieldUtils.ToString(val.Field));
					// numTicks accepts 1 to 9999, and NumericUpDown throws for a value outside its
					// range, so a Ticks of 0 leaves the current value in place.
					if (val.Ticks >= numTicks.Minimum) numTicks.Value = val.Ticks;
				}

                if (value is FundamentalValue)
                {
                    ValueType = ValueType.Fundamental;
                    UpdateValueType();

                    var val = (FundamentalValue)value;
                    cmbValue.SelectedIndex = cmbValue.Items.IndexOf(FundamentalValue.ToString(val.Field));
                }
				else if (value is IndicatorValue)
				{
					var val = (IndicatorValue) value;
					ValueType = val.IsMarker ? ValueType.Marker : ValueType.Indicator;
					UpdateValueType();

					txtName.Text = val.Name;
					// Shown explicitly because UpdateValueType shows the name panel for Indicator
					// and BullScript only, not for Marker.
					panelName.Visible = true;

					try
					{
						// The Parser indexer can throw for an unknown name; the catch then keeps
						// the default formula from UpdateValueType. Setting SelectedIndex runs
						// cmbValue_SelectedIndexChanged, which writes default arguments, so the
						// saved arguments must be copied after it to survive.
						Formula formula = Parser[val.IndicatorName];
						cmbValue.SelectedIndex = cmbValue.Items.IndexOf(formula);

						_argOwner = FormulaName;
						_argList = val.Arguments;
						_resultIndex = val.ResultIndex;
						_resultName = val.OutputName;
					}
					catch
					{
						// Ignore if the indicator name doesn't exist.
					}
				}
				else if (value is BullScriptValue)
				{
					ValueType = ValueType.BullScript;
					UpdateValueType();

					txtBullScriptValue.Text = ((BullScriptValue) value).UserBullScript;
					txtName.Text = ((BullScriptValue)value).Name;
					panelName.Visible = true;
				}
				else if (value is NumberValue)
				{
					ValueType = ValueType.Number;
					UpdateValueType();

					// The custom format prints up to 18 decimals with no exponent and drops
					// trailing zeros: 2.50 gives "2.5" and 1000 gives "1000".
					txtNumericValue.Text = ((NumberValue) value).Number.ToString("0.##################");
				}

				if (value is ModifyableValue)
				{
					ModifyableValue val = value as ModifyableValue;
					// DaysAgo must lie within numDaysAgo's 0 to 9999 range, or NumericUpDown
					// throws.
					numDaysAgo.Value = val.DaysAgo;
					ChangeType = val.ChangeType;
					// ToString and the getter's double.Parse both use the current culture, so the
					// round trip matches.
					txtChangeBy.Text = val.ChangeAmount.ToString();
					chkPercent.Checked = val.Percent;
				}

				// Refreshed here because the numeric controls raise no change event when the
				// assigned value equals the current one.
				lblDaysAgo.Text = numDaysAgo.Value == 1 ? "bar ago" : "bars ago";
				lblTicks.Text = numTicks.Value == 1 ? "bar" : "bars";
			}
		}

		/// <summary>
		/// Get or set the control's value type.
		/// </summary>
		public ValueType ValueType
		{
			// Index 3 is "Is an indicator signal" only while ShowMarkers is true; without it,
			// Fundamental moves to 3 and BullScript to 4. A SelectedIndex of -1 reaches the throw.
			get
			{
				if (ShowMarkers)
				{
					switch (cmbType.SelectedIndex)
					{
						case 0:
							return ValueType.Price;
						case 1:
							return ValueType.Number;
						case 2:
							return ValueType.Indicator;
						case 3:
							return ValueType.Marker;
						case 4:
							return ValueType.Fundamental;
						case 5:
							return ValueType.BullScript;
					}
				}
				else
				{
					switch (cmbType.SelectedIndex)
					{
						case 0:
							return ValueType.Price;
						case 1:
							return ValueType.Number;
						case 2:
							return ValueType.Indicator;
						case 3:
							return ValueType.Fundamental;
						case 4:
							return ValueType.BullScript;
					}
				}

				throw new ApplicationException("Unknown type of value");
			}
			// With ShowMarkers false, Marker has no slot and falls to the default case, which
			// throws.
			set
			{
				if (ShowMarkers)
				{
					switch (value)
					{
						case ValueType.Price:
							cmbType.SelectedIndex = 0;
							break;
						case ValueType.Number:
							cmbType.SelectedIndex = 1;
							break;
						case ValueType.Indicator:
							cmbType.SelectedIndex = 2;
							break;
						case ValueType.Marker:
							cmbType.SelectedIndex = 3;
							break;
                        case ValueType.Fundamental:
                            cmbType.SelectedIndex = 4;
                            break;
						case ValueType.BullScript:
							cmbType.SelectedIndex = 5;
							break;
						default:
							throw new ApplicationException("Unknown type of value");
					}
				}
				else
				{
					switch (value)
					{
						case ValueType.Price:
							cmbType.SelectedIndex = 0;
							break;
						case ValueType.Number:
							cmbType.SelectedIndex = 1;
							break;
						case ValueType.Indicator:
							cmbType.SelectedIndex = 2;
							break;
						case ValueType.Fundamental:
							cmbType.SelectedIndex = 3;
							break;
						case ValueType.BullScript:
							cmbType.SelectedIndex = 4;
							break;
						default:
							throw new ApplicationException("Unknown type of value");
					}
				}
			}
		}

		/// <summary>
		/// Starts true to match the six cmbType items added by InitializeComponent.
		/// </summary>
		bool _showMarkers = true;
		public bool ShowMarkers
		{
			get { return _showMarkers; }
			set
			{
				if (_showMarkers == value)
				{
					return;
				}

				_showMarkers = value;

				// The item counts make this idempotent, and inserting at 3 restores the designer's
				// order.
				if (_showMarkers && cmbType.Items.Count == 5)
				{
					cmbType.Items.Insert(3, "Is an indicator signal");
				}
				else if (!_showMarkers && cmbType.Items.Count == 6)
				{
					cmbType.Items.RemoveAt(3);
				}
			}
		}

		/// <summary>
		/// Placed in front of the user's script only in ValidateChanges and in the ScriptHelper
		/// dialog; null is stored as "".
		/// </summary>
		string _scriptValidationPrefix = "";
		public string ScriptValidationPrefix
		{
			get { return _scriptValidationPrefix; }
			set
			{
				if (value == null)
				{
					_scriptValidationPrefix = "";
					return;
				}
				_scriptValidationPrefix = value;
			}
		}

		/// <summary>
		/// Internal helper property to get the Formula object for the selected indicator.
		/// </summary>
		Formula Formula
		{
			// Returns null for non-indicator types, for no selection, and for any exception from
			// the lookup.
			get
			{
				string name = FormulaName;
				if (name == null || name.Length == 0)
				{
					return null;
				}

				try
				{
					return Parser[name];
				}
				catch
				{
					return null;
				}	
			}
		}

		string FormulaName
		{
			get
			{
				// Returns "" rather than null. For indicators the name is the selected item's
				// ToString, and it is compared against _argOwner.
				if ((ValueType != ValueType.Indicator && ValueType != ValueType.Marker) ||
					cmbValue.SelectedIndex == -1)
				{
					return "";
				}

				return cmbValue.Items[cmbValue.SelectedIndex].ToString();
			}
		}

		ChangeType ChangeType
		{
			// Relies on cmbChange's item order (Unchanged, Plus, Minus, Multiplied by, Divided by)
			// matching the ChangeType values 0 to 4.
			get { return (ChangeType) cmbChange.SelectedIndex; }
			set
			{
				// Assigning the index that is already selected raises no event, so txtChangeBy is
				// enabled or disabled here directly as well.
				cmbChange.SelectedIndex = (int) value;
				txtChangeBy.Enabled = value != ChangeType.None;
			}
		}

		#endregion

		#region Protected Members

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
                if (components != null)
                {
                    components.Dispose();
                }
			}
			base.Dispose(disposing);
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			// Draw a red border if we're in design mode (this will be hidden by overlapping controls).
			if (DesignMode)
			{
				// Width - 1 and Height - 1 keep the right and bottom edges inside the client area.
				e.Graphics.DrawRectangle(Pens.Red, 0, 0, Width - 1, Height - 1);
			}
			base.OnPaint(e);
		}

		#endregion 

		#region Private Members

		#region Event Handlers

		void cmbType_SelectedIndexChanged(object sender, EventArgs e)
		{
			UpdateValueType();
			OnValueChanged(EventArgs.Empty);
		}

		void cmbValue_SelectedIndexChanged(object sender, EventArgs e)
		{
			// Skipped while UpdateValueType repopulates the list.
			if (_ignoreEvent)
			{
				return;
			}

			if (ValueType == ValueType.Indicator || ValueType == ValueType.Marker)
			{
				try
				{
					// A null Formula makes the next call throw, and the catch then disables the
					// button with a generic tooltip.
					Formula formula = Formula;
					UserArgument[] user = formula.GetArguments();

					// Figure out where the outputs go so we can enable the button properly.
					int plots = ValueType == ValueType.Marker ? formula.MarkerCount : formula.Plots;
					if (formula.Target == "ribbon") plots = formula.Plots;
					cmdValue.Enabled = (user.Length > 0 || plots > 1);

					// Set defaults.
					_resultIndex = 0;

					// The first output of the wanted kind becomes the default; if none matches,
					// index 0 is kept.
					for (int i = 0; i < formula.Outputs; i++)
					{
						if (ValueType == ValueType.Marker && formula.IsMarkerPlot(i))
						{
							_resultIndex = i;
							break;
						}
						if (ValueType == ValueType.Indicator && formula.IsNormalPlot(i))
						{
							_resultIndex = i;
							break;
						}
					}

					// Get the name of the plot.
					if (ValueType == ValueType.Marker || formula.Plots > 1)
					{
						_resultName = formula.GetPlotAttributes(_resultIndex)["name"];
					}
					else
					{
						_resultName = null;
					}

					// Get default arguments.
					_argList = new object[user.Length];
					for (int i = 0; i < user.Length; ++i)
					{
						UserArgument arg = user[i];

						// An enum argument stores the option itself, not its index; a default
						// boxed as a double is unboxed first. For example 2.0 gives index 2, which
						// gives Options[2].
						if (arg.IsEnum)
						{
							int defaultIndex = arg.DefaultValue is double
									? (int) (double) arg.DefaultValue
									: (int) arg.DefaultValue;

							_argList[i] = arg.Options[defaultIndex];
						}
						else if (arg.Type == ArgumentType.PriceField)
						{
							// PriceField arguments always default to "Close", whatever their
							// DefaultValue is.
							_argList[i] = "Close";
						}
						else
						{
							_argList[i] = arg.DefaultValue;
						}
					}
					
					// The owner is recorded after the defaults are built, tying the cache to this
					// formula.
					_argOwner = FormulaName;
					toolTip.SetToolTip(cmdValue, "Edit the parameters for: " + _argOwner);
				}
				catch
				{
					toolTip.SetToolTip(cmdValue, "Edit the parameters for this indicator.");
					cmdValue.Enabled = false;
				}
			}


			// OPTIONAL TICKS: HIDE LBLOVER, NUMTICKS, AND LBLTICKS IF NEEDED
			if (ValueType == ValueType.Price && cmbValue.SelectedIndex != -1)
			{
				string itemTxt = cmbValue.Items[cmbValue.SelectedIndex] as string;
				// A non-string item, or a field that doesn't use ticks, hides the tick controls.
				bool   showTicks = itemTxt != null && PriceFieldUtils.UsesTicks(PriceFieldUtils.Parse(itemTxt));
				
				lblOver.Visible  = showTicks;
				numTicks.Visible = showTicks;
				lblTicks.Visible = showTicks;
			}

            // Date and text fundamentals cannot be adjusted, and static ones have no bars-ago
            // offset.
            if (ValueType == ValueType.Fundamental)
            {
                var field = FundamentalValue.Parse(cmbValue.Items[cmbValue.SelectedIndex] as string);
                panelModify.Enabled = !FundamentalValue.IsDate(field) && !FundamentalValue.IsString(field);
                panelBarsAgo.Enabled = !FundamentalValue.IsStatic(field);
            }

			OnValueChanged(EventArgs.Empty);
		}

		void cmdValue_Click(object sender, EventArgs e)
		{
			switch (ValueType)
			{
				case ValueType.BullScript:
					// The script is written back only when the dialog returns OK; the using block
					// disposes the dialog either way.
					using (var help = new ScriptHelper())
					{
						help.Script = txtBullScriptValue.Text;
						help.ShowName = false;
						help.WholeFormula = false;
						help.Parser = Parser;
						help.ScriptValidationPrefix = ScriptValidationPrefix;

						if (help.ShowDialog(ParentForm) == DialogResult.OK)
						{
							txtBullScriptValue.Text = help.Script;
							OnValueChanged(EventArgs.Empty);
						}
					}
					break;

				case ValueType.Indicator:
				case ValueType.Marker:
					using (var arguments = new IndicatorArguments())
					{
						// Set up the arguments editor.
						ArgumentEditor editor = arguments.ArgumentEditor;

						// The following doesn't give exactly the right values, but, so far, it's good enough.
						editor.Period = Period.Daily;
						// The previous output is preselected only when the cache belongs to the
						// current formula.
						if (_argOwner == FormulaName)
						{
							editor.SelectedOutput = _resultIndex;
						}
						editor.ShowMarkerOutputs = ValueType == ValueType.Marker;

						editor.Parser = Parser;
						editor.Formula = Formula;

						// Cached arguments are passed on only if the argument count still matches
						// the formula; for example, a cache of 2 values against a formula now
						// taking 3 is left out.
						if (_argOwner == FormulaName && _argList != null && editor.Formula.GetArguments().Length == _argList.Length)
						{
							editor.Arguments = _argList;
						}

						// Show the argument editing dialog.
						if (arguments.ShowDialog(ParentForm) == DialogResult.OK)
						{
							// Taking OK replaces the whole cache and ties it to the current
							// formula.
							_argOwner = FormulaName;
							_argList = editor.Arguments;
							_resultIndex = editor.SelectedOutput;

							// Add the name of the plot if needed.
							if (Formula.Plots > 1 || ValueType == ValueType.Marker)
							{
								_resultName = editor.SelectedOutputName;
							}
							else
							{
								_resultName = null;
							}

							OnValueChanged(EventArgs.Empty);
						}
					}
					break;
			}
		}

		void cmbChange_SelectedIndexChanged(object sender, EventArgs e)
		{
			txtChangeBy.Enabled = ChangeType != ChangeType.None;
			// Percent is unavailable for "Divided by" and for no change; its checked state is
			// kept.
			chkPercent.Enabled = ChangeType != ChangeType.None && ChangeType != ChangeType.Divide;

			OnValueChanged(EventArgs.Empty);
		}

		void numDaysAgo_ValueChanged(object sender, EventArgs e)
		{
			// Singular only at exactly 1.
			lblDaysAgo.Text = numDaysAgo.Value == 1 ? "bar ago" : "bars ago";
			PropertyChanged();
		}

		void numTicks_ValueChanged(object sender, EventArgs e)
		{
			// Also wired to TextChanged, so the label follows typing before the value is
			// committed.
			lblTicks.Text = numTicks.Value == 1 ? "bar" : "bars";
			PropertyChanged();
		}

		void cmbType_KeyPress(object sender, KeyPressEventArgs e)
		{
			char key = e.KeyChar;

			switch (key.ToString().ToUpper())
			{
				case "P":
					cmbType.SelectedIndex = 0;
					break;
				case "N":
					cmbType.SelectedIndex = 1;
					break;
				case "I":
					cmbType.SelectedIndex = 2;
					break;
				case "B":
					ValueType = ValueType.BullScript;
					break;
				default:
					return;
			}

			e.Handled = true;
		}

		/// <summary>
		/// Shared by the text, checkbox and numeric handlers, so every such edit raises
		/// ValueChanged.
		/// </summary>
		void PropertyChanged()
		{
			OnValueChanged(EventArgs.Empty);
		}

		void PropertyChanged(object sender, EventArgs e)
		{
			PropertyChanged();
		}

		#endregion 

		/// <summary>
		/// Rebuilds the editors for the current ValueType and resets the modifier choice. The Value
		/// setter and cmbType_SelectedIndexChanged both call it before applying their own
		/// selections.
		/// </summary>
		void UpdateValueType()
		{
			ValueType type = ValueType;
			txtBullScriptValue.Visible = (type == ValueType.BullScript);
			panelName.Visible = (type == ValueType.BullScript || type == ValueType.Indicator);
			txtNumericValue.Visible = (type == ValueType.Number);

			// Default selector values.
			cmbValue.Visible = false;

			// Show the correct value editor.
			switch (type)
			{
				case ValueType.Number:
					cmdValue.Visible = false;
					break;

				case ValueType.BullScript:
					cmdValue.Text = "Editor";
					cmdValue.Enabled = true;
					toolTip.SetToolTip(cmdValue, "Use the BullScript editor to make some BullScript.");
					cmdValue.Visible = true;
					break;

				case ValueType.Indicator:
				case ValueType.Marker:
					_ignoreEvent = true;
					cmdValue.Text = "Parameters";

					toolTip.SetToolTip(cmdValue, "Edit the parameters for this indicator.");
					toolTip.SetToolTip(cmbValue, "Select the indicator to be used.");
					cmdValue.Visible = true;

					// Populate the combo with the currently available formulae.
					cmbValue.Sorted = true;
					cmbValue.Items.Clear();

					Formula defaultValue = null;

					// Parser must be set here; a null Parser is not caught.
					foreach (string name in Parser.Formulae)
					{
						Formula formula = Parser[name];

						// Don't add formulae that aren't a description.
						if (formula.Description != name)
						{
							continue;
						}

						// Don't add 'indicator' and 'continuation' formulae.
						if (formula.FormulaType != FormulaType.Indicator &&
							formula.FormulaType != FormulaType.Continuation)
						{
							continue;
						}

						// Indicators list every non-ribbon formula, while signals list formulae
						// that have markers or are ribbons.
						bool include;
						if (type == ValueType.Indicator)
						{
							include = formula.Target != "ribbon";
						}
						else
						{
							include = formula.HasMarker || formula.Target == "ribbon";
						}

						if (!include)
						{
							continue;
						}

						cmbValue.Items.Add(formula);
						// "Moving Average" is preferred as the default; otherwise the first item
						// in sorted order is chosen.
						if (name == "Moving Average")
						{
							defaultValue = formula;
						}
					}
					// Cleared before the selection below, so that selection runs
					// cmbValue_SelectedIndexChanged and builds default arguments.
					_ignoreEvent = false;

					// Select the option we found above.
					if (defaultValue != null)
					{
						cmbValue.SelectedIndex = cmbValue.Items.IndexOf(defaultValue);
					}
					else if (cmbValue.Items.Count > 0)
					{
						// Just select the first thing further down the alphabet.
						cmbValue.SelectedIndex = 0;
					}

					cmbValue.Visible = true;
					break;

				case ValueType.Price:
					_ignoreEvent = true;

					toolTip.SetToolTip(cmbValue, "Select the information to be used for comparison.");
					cmdValue.Visible = false;

					cmbValue.Sorted = false;
					cmbValue.Items.Clear();

					// PercentGain is never offered as a price field; a field with two names is
					// offered once.
					foreach (PriceField field in Enum.GetValues(typeof(PriceField)))
					{
						if (field == PriceField.PercentGain || cmbValue.Items.Contains(PriceFieldUtils.ToString(field)))
							continue;

						cmbValue.Items.Add(PriceFieldUtils.ToString(field));
					}

					_ignoreEvent = false;

					// Setting the index runs cmbValue_SelectedIndexChanged, but the tick controls
					// are hidden again below; they reappear only on a later selection of a field
					// that uses ticks.
					cmbValue.SelectedIndex = cmbValue.Items.IndexOf("Close");
					cmbValue.Visible = true;
					break;

                case ValueType.Fundamental:
                    _ignoreEvent = true;

                    toolTip.SetToolTip(cmbValue, "Select the information to be used for comparison.");
                    cmdValue.Visible = false;

                    cmbValue.Sorted = false;
                    cmbValue.Items.Clear();

                    foreach (var field in Enum.GetValues(typeof(FundamentalValue.FundField)))
                    {
                        cmbValue.Items.Add(FundamentalValue.ToString((FundamentalValue.FundField)field));
                    }

                    _ignoreEvent = false;
                    // A missing "Market Cap" item gives index -1, which leaves nothing selected.
                    cmbValue.SelectedIndex = cmbValue.Items.IndexOf("Market Cap");
				    cmbValue.Visible = true;
                    break;

			}

			// Hide optional tick values.
			lblOver.Visible = false;
			numTicks.Visible = false;
			lblTicks.Visible = false;

			// Set the change panel visibility.
			bool showChange = type != ValueType.Number;
			// Numbers get no bars-ago offset and no adjustment.
			panelBarsAgo.Enabled = showChange;
			panelModify.Enabled = showChange;
			// Reset on every rebuild, which is why the Value setter applies the modifiers after
			// calling this method.
			ChangeType = ChangeType.None;

			// Raised on every rebuild, so one Value assignment can raise it twice.
			if (ValueTypeChanged != null)
			{
				ValueTypeChanged(this, EventArgs.Empty);
			}
		}

		#endregion
		#region Events

		public event EventHandler ValueTypeChanged;

		public event EventHandler ValueChanged;

		/// <summary>
		/// Raise the ValueChanged event.
		/// </summary>
		/// <param name="e">Event arguments.</param>
		protected void OnValueChanged(EventArgs e)
		{
			// Raised only if something has subscribed.
			if (ValueChanged != null)
			{
				ValueChanged(this, e);
			}
		}

		#endregion
		#region Methods
        /// <summary>
        /// The six cmbType items must stay in the order the ValueType mapping expects when
        /// ShowMarkers is true. numTicks runs from 1 to 9999 starting at 10, and numDaysAgo runs
        /// from 0 to 9999.
        /// </summary>
        private void InitializeComponent() {
            this.components = new System.ComponentModel.Container();
            this.cmdValue = new System.Windows.Forms.Button();
            this.cmbValue = new System.Windows.Forms.ComboBox();
            this.cmbType = new System.Windows.Forms.ComboBox();
            this.txtNumericValue = new System.Windows.Forms.TextBox();
            this.txtBullScriptValue = new System.Windows.Forms.TextBox();
            this.toolTip = new System.Windows.Forms.ToolTip(this.components);
            this.numTicks = new System.Windows.Forms.NumericUpDown();
            this.numDaysAgo = new System.Windows.Forms.NumericUpDown();
            this.txtChangeBy = new System.Windows.Forms.TextBox();
            this.cmbChange = new System.Windows.Forms.ComboBox();
            this.lblOver = new System.Windows.Forms.Label();
            this.lblTicks = new System.Windows.Forms.Label();
            this.imageList = new System.Windows.Forms.ImageList(this.components);
            this.panelName = new System.Windows.Forms.Panel();
            this.txtName = new System.Windows.Forms.TextBox();
            this.lblName = new System.Windows.Forms.Label();
            this.panelBarsAgo = new System.Windows.Forms.Panel();
            this.lblDaysAgo = new System.Windows.Forms.Label();
            this.lblOf = new System.Windows.Forms.Label();
            this.panelModify = new System.Windows.Forms.Panel();
            this.chkPercent = new System.Windows.Forms.CheckBox();
            this.label1 = new System.Windows.Forms.Label();
            ((System.ComponentModel.ISupportInitialize)(this.numTicks)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numDaysAgo)).BeginInit();
            this.panelName.SuspendLayout();
            this.panelBarsAgo.SuspendLayout();
            this.panelModify.SuspendLayout();
            this.SuspendLayout();
            // 
            // cmdValue
            // 
            this.cmdValue.Location = new System.Drawing.Point(228, 30);
            this.cmdValue.Name = "cmdValue";
            this.cmdValue.Size = new System.Drawing.Size(77, 21);
            this.cmdValue.TabIndex = 21;
            this.cmdValue.Text = "Parameters";
            this.cmdValue.Visible = false;
            this.cmdValue.Click += new System.EventHandler(this.cmdValue_Click);
            // 
            // cmbValue
            // 
            this.cmbValue.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbValue.Location = new System.Drawing.Point(0, 30);
            this.cmbValue.MaxDropDownItems = 15;
            this.cmbValue.Name = "cmbValue";
            this.cmbValue.Size = new System.Drawing.Size(208, 21);
            this.cmbValue.TabIndex = 14;
            this.cmbValue.SelectedIndexChanged += new System.EventHandler(this.cmbValue_SelectedIndexChanged);
            // 
            // cmbType
            // 
            this.cmbType.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbType.Items.AddRange(new object[] {
            "Is a price or chart field",
            "Is a number",
            "Is an indicator",
            "Is an indicator signal",
            "Is a fundamental",
            "Uses BullScript"});
            this.cmbType.Location = new System.Drawing.Point(51, 2);
            this.cmbType.Name = "cmbType";
            this.cmbType.Size = new System.Drawing.Size(130, 21);
            this.cmbType.TabIndex = 13;
            this.toolTip.SetToolTip(this.cmbType, "Select what type of value is being compared.");
            this.cmbType.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.cmbType_KeyPress);
            this.cmbType.SelectedIndexChanged += new System.EventHandler(this.cmbType_SelectedIndexChanged);
            // 
            // txtNumericValue
            // 
            this.txtNumericValue.Location = new System.Drawing.Point(0, 30);
            this.txtNumericValue.MaxLength = 15;
            this.txtNumericValue.Name = "txtNumericValue";
            this.txtNumericValue.Size = new System.Drawing.Size(208, 20);
            this.txtNumericValue.TabIndex = 22;
            this.txtNumericValue.Text = "0";
            this.toolTip.SetToolTip(this.txtNumericValue, "Enter the number that should be used for comparison. Eg 1000.");
            this.txtNumericValue.Visible = false;
            this.txtNumericValue.TextChanged += new System.EventHandler(this.PropertyChanged);
            // 
            // txtBullScriptValue
            // 
            this.txtBullScriptValue.Location = new System.Drawing.Point(0, 30);
            this.txtBullScriptValue.Name = "txtBullScriptValue";
            this.txtBullScriptValue.Size = new System.Drawing.Size(208, 20);
            this.txtBullScriptValue.TabIndex = 23;
            this.txtBullScriptValue.Text = "(H+L)/2";
            this.toolTip.SetToolTip(this.txtBullScriptValue, "Enter a simple BullScript expression. The result will be used in the comparison. " +
        "Eg: (H+L)/2");
            this.txtBullScriptValue.Visible = false;
            this.txtBullScriptValue.TextChanged += new System.EventHandler(this.PropertyChanged);
            // 
            // numTicks
            // 
            this.numTicks.Location = new System.Drawing.Point(250, 30);
            this.numTicks.Maximum = new decimal(new int[] {
            9999,
            0,
            0,
            0});
            this.numTicks.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.numTicks.Name = "numTicks";
            this.numTicks.Size = new System.Drawing.Size(46, 20);
            this.numTicks.TabIndex = 26;
            this.toolTip.SetToolTip(this.numTicks, "From how many bars ago should this value be used? (Usually zero)");
            this.numTicks.Value = new decimal(new int[] {
            10,
            0,
            0,
            0});
            this.numTicks.TextChanged += new System.EventHandler(this.numTicks_ValueChanged);
            this.numTicks.ValueChanged += new System.EventHandler(this.numTicks_ValueChanged);
            // 
            // numDaysAgo
            // 
            this.numDaysAgo.Location = new System.Drawing.Point(16, 0);
            this.numDaysAgo.Maximum = new decimal(new int[] {
            9999,
            0,
            0,
            0});
            this.numDaysAgo.Name = "numDaysAgo";
            this.numDaysAgo.Size = new System.Drawing.Size(46, 20);
            this.numDaysAgo.TabIndex = 19;
            this.toolTip.SetToolTip(this.numDaysAgo, "From how many bars ago should this value be used? (Usually zero)");
            this.numDaysAgo.TextChanged += new System.EventHandler(this.numDaysAgo_ValueChanged);
            this.numDaysAgo.ValueChanged += new System.EventHandler(this.numDaysAgo_ValueChanged);
            // 
            // txtChangeBy
            // 
            this.txtChangeBy.Location = new System.Drawing.Point(104, 0);
            this.txtChangeBy.Name = "txtChangeBy";
            this.txtChangeBy.Size = new System.Drawing.Size(60, 20);
            this.txtChangeBy.TabIndex = 29;
            this.txtChangeBy.Text = "0";
            this.toolTip.SetToolTip(this.txtChangeBy, "By how much is the value to be adjusted?");
            this.txtChangeBy.TextChanged += new System.EventHandler(this.PropertyChanged);
            // 
            // cmbChange
            // 
            this.cmbChange.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbChange.ItemHeight = 13;
            this.cmbChange.Items.AddRange(new object[] {
            "Unchanged",
            "Plus",
            "Minus",
            "Multiplied by",
            "Divided by"});
            this.cmbChange.Name = "cmbChange";
            this.cmbChange.Size = new System.Drawing.Size(84, 21);
            this.cmbChange.TabIndex = 28;
            this.toolTip.SetToolTip(this.cmbChange, "What type of adjustment should be made to this value before it is compared?");
            this.cmbChange.SelectedIndexChanged += new System.EventHandler(this.cmbChange_SelectedIndexChanged);
            // 
            // lblOver
            // 
            this.lblOver.Location = new System.Drawing.Point(225, 32);
            this.lblOver.Name = "lblOver";
            this.lblOver.Size = new System.Drawing.Size(32, 16);
            this.lblOver.TabIndex = 24;
            this.lblOver.Text = "over";
            // 
            // lblTicks
            // 
            this.lblTicks.Location = new System.Drawing.Point(294, 32);
            this.lblTicks.Name = "lblTicks";
            this.lblTicks.Size = new System.Drawing.Size(32, 16);
            this.lblTicks.TabIndex = 25;
            this.lblTicks.Text = "bars";
            // 
            // imageList
            // 
            this.imageList.ColorDepth = System.Windows.Forms.ColorDepth.Depth8Bit;
            this.imageList.ImageSize = new System.Drawing.Size(1, 1);
            this.imageList.TransparentColor = System.Drawing.Color.Transparent;
            // 
            // panelName
            // 
            this.panelName.Controls.Add(this.txtName);
            this.panelName.Controls.Add(this.lblName);
            this.panelName.Location = new System.Drawing.Point(190, 0);
            this.panelName.Name = "panelName";
            this.panelName.Size = new System.Drawing.Size(130, 24);
            this.panelName.TabIndex = 28;
            this.panelName.Visible = false;
            // 
            // txtName
            // 
            this.txtName.Location = new System.Drawing.Point(37, 0);
            this.txtName.Name = "txtName";
            this.txtName.Size = new System.Drawing.Size(80, 20);
            this.txtName.TabIndex = 1;
            this.txtName.Text = "";
            this.txtName.TextChanged += new System.EventHandler(this.PropertyChanged);
            // 
            // lblName
            // 
            this.lblName.Location = new System.Drawing.Point(0, 3);
            this.lblName.Name = "lblName";
            this.lblName.Size = new System.Drawing.Size(40, 16);
            this.lblName.TabIndex = 0;
            this.lblName.Text = "Name:";
            // 
            // panelBarsAgo
            // 
            this.panelBarsAgo.Controls.Add(this.lblDaysAgo);
            this.panelBarsAgo.Controls.Add(this.numDaysAgo);
            this.panelBarsAgo.Controls.Add(this.lblOf);
            this.panelBarsAgo.Location = new System.Drawing.Point(0, 59);
            this.panelBarsAgo.Name = "panelBarsAgo";
            this.panelBarsAgo.Size = new System.Drawing.Size(122, 21);
            this.panelBarsAgo.TabIndex = 29;
            // 
            // lblDaysAgo
            // 
            this.lblDaysAgo.Location = new System.Drawing.Point(64, 3);
            this.lblDaysAgo.Name = "lblDaysAgo";
            this.lblDaysAgo.Size = new System.Drawing.Size(50, 16);
            this.lblDaysAgo.TabIndex = 20;
            this.lblDaysAgo.Text = "bars ago";
            // 
            // lblOf
            // 
            this.lblOf.Location = new System.Drawing.Point(0, 3);
            this.lblOf.Name = "lblOf";
            this.lblOf.Size = new System.Drawing.Size(16, 16);
            this.lblOf.TabIndex = 18;
            this.lblOf.Text = "of ";
            // 
            // panelModify
            // 
            this.panelModify.Controls.Add(this.chkPercent);
            this.panelModify.Controls.Add(this.txtChangeBy);
            this.panelModify.Controls.Add(this.cmbChange);
            this.panelModify.Location = new System.Drawing.Point(124, 59);
            this.panelModify.Name = "panelModify";
            this.panelModify.Size = new System.Drawing.Size(196, 21);
            this.panelModify.TabIndex = 30;
            // 
            // chkPercent
            // 
            this.chkPercent.Location = new System.Drawing.Point(168, 5);
            this.chkPercent.Name = "chkPercent";
            this.chkPercent.Size = new System.Drawing.Size(32, 16);
            this.chkPercent.TabIndex = 30;
            this.chkPercent.Text = "%";
            this.chkPercent.CheckedChanged += new System.EventHandler(this.PropertyChanged);
            // 
            // label1
            // 
            this.label1.Location = new System.Drawing.Point(-2, 5);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(53, 16);
            this.label1.TabIndex = 31;
            this.label1.Text = "Category:";
            // 
            // ValueEditor
            // 
            this.Controls.Add(this.label1);
            this.Controls.Add(this.panelModify);
            this.Controls.Add(this.panelBarsAgo);
            this.Controls.Add(this.panelName);
            this.Controls.Add(this.numTicks);
            this.Controls.Add(this.cmbType);
            this.Controls.Add(this.lblTicks);
            this.Controls.Add(this.lblOver);
            this.Controls.Add(this.cmdValue);
            this.Controls.Add(this.cmbValue);
            this.Controls.Add(this.txtNumericValue);
            this.Controls.Add(this.txtBullScriptValue);
            this.Name = "ValueEditor";
            this.Size = new System.Drawing.Size(320, 80);
            ((System.ComponentModel.ISupportInitialize)(this.numTicks)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numDaysAgo)).EndInit();
            this.panelName.ResumeLayout(false);
            this.panelBarsAgo.ResumeLayout(false);
            this.panelModify.ResumeLayout(false);
            this.ResumeLayout(false);

        }
        #endregion 

		#region IValueEditor Members

		/// <summary>
		/// Validate the user input.
		/// </summary>
		/// <param name="name">Name of the control being validated.</param>
		/// <returns>True if the validation succeeded, false otherwise.</returns>
		public bool ValidateChanges(string name)
		{
			// Shows a message that includes name and returns false at the first failure. Only
			// numbers and BullScript are checked by type; the change amount is checked for every
			// type.
			switch (ValueType)
			{
				case ValueType.Number:
					try
					{
						double num = double.Parse(txtNumericValue.Text);
						if (!MathUtils.IsNormalDouble(num))
						{
							throw new Exception();
						}
					}
					catch
					{
						MessageBox.Show("Please enter a valid number for the " + name + " value.");
						return false;
					}
					break;

				case ValueType.BullScript:
					// Check the userscript.
					string script = ScriptValidationPrefix + txtBullScriptValue.Text;

					// A non-null result is the error text; the prefix is checked together with the
					// user's script.
					string error = ScriptBuilder.CheckUserScript(Parser, script, true, false);
					if (error != null)
					{
						MessageBox.Show("There is a problem with the BullScript for the " + name + " value:\r\n" + error);
						return false;
					}
					break;
			}

			// Check the change amount.
			if (panelModify.Enabled && cmbChange.SelectedIndex > 0)
			{
				try
				{
					double num = double.Parse(txtChangeBy.Text);
					if (!MathUtils.IsNormalDouble(num))
					{
						throw new Exception();
					}
				}
				catch
				{
					MessageBox.Show("Please enter a valid number for the " + name + " value modifier.");
					return false;
				}
			}

			// All is well.
			return true;
		}

		#endregion
	}
}
