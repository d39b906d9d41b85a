/*
 * Builds labelled input controls for a formula's user arguments and turns their contents back into
 * argument values. Assigning Formula rebuilds every child control from the formula's argument
 * cache, with optional rows for a price plot data set, the output to use and a show-markers check
 * box; DataSets, ShowOutputs, ShowMarkerOutputs, ShowMarkerOption and SelectedOutput are only read
 * during that rebuild, so they must be set first. The Arguments getter parses each control by its
 * kind and marks bad entries with shared error objects, which ValidateArgs turns into a message.
 * The Arguments setter loads saved values back, and control events feed the four public events.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Data;
using System.Windows.Forms;

using BelbeNix.Common;
using BelbeNix.Controls;
using BelbeNix.Data;

namespace BelbeNix.BullScript {
	using Utils = BelbeNix.Common.Utils;
	public partial class ArgumentEditor : System.Windows.Forms.UserControl {
		public event EventHandler ArgumentChanged;
		public event EventHandler DataSetChanged;
		public event EventHandler SelectedOutputChanged;
		public event EventHandler MarkerCheckedChanged;
		private CheckBox _chkShowMarkers;
		private Label lblPlots;
		private ComboBox cmbPlots;
		private bool _showMarkerOption = false;
		private bool _markerChecked = false;
		private bool _showOutputs = false;
		private bool _showMarkerOutputs = false;
		private Label lblDataSets;
		private DisplayOrderBox cmbDataSets;
		/// <summary>
		/// Index of the chosen formula output, not a position in the output combo box; it picks the
		/// initial selection when the list is built and is updated when the user picks another
		/// item.
		/// </summary>
		private int _selectedOutput = 0;
		/// <summary>
		/// Set only when the output list is built with a matching item or when the user changes the
		/// selection, so it stays null while no output row has been shown.
		/// </summary>
		private string _selectedOutputName = null;
		private Formula _formula = null;
		/// <summary>
		/// One input control per argument in the formula's argument cache, in the same order, so
		/// index i here matches cache index i in Arguments and ValidateArgs.
		/// </summary>
		private Control[] _argControls = null;
		private Parser _parser = null;
		/// <summary>
		/// Set by any argument edit and cleared after the Arguments setter has loaded values.
		/// </summary>
		private bool _argsChanged = false;
		/// <summary>
		/// Assigning this field directly skips the date picker format refresh that the Period
		/// setter performs.
		/// </summary>
		public BelbeNix.Data.Period _period = BelbeNix.Data.Period.Day;
		private ICollection _dataSets = null;
		private object _dataSet = null;
		private System.ComponentModel.Container components = null;

		/// <summary>
		/// Placed in the Arguments result in place of a value; ValidateArgs detects them by their
		/// ArgumentError type, and callers can tell the two apart by reference.
		/// </summary>
		public static readonly object ArgumentInvalid = new ArgumentError();
		public static readonly object ArgumentOutOfRange = new ArgumentError();
		public class ArgumentError {
			public ArgumentError() { }
		}

		public ArgumentEditor() {
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();
			BelbeNix.Controls.Themes.ApplyThemes(this);
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing) {
			if(disposing)
				if(components != null)
					components.Dispose();
			base.Dispose(disposing);
		}

		#region Component Designer generated code
		/// <summary>
		/// This method is required for Windows.Forms Designer support.
		/// Do not change the method contents inside the source code editor.
		/// </summary>
		private void InitializeComponent() {
			this.AutoScroll = true;
			this.Name = "ArgumentEditor";
			this.Size = new System.Drawing.Size(240, 184);
		}
		#endregion

		public bool ShowMarkerOption {
			get { return _showMarkerOption; }
			set { _showMarkerOption = value; }
		}
		/// <summary>
		/// Keeps the stored flag and mirrors it into the check box while one exists; a newly built
		/// check box also copies this flag.
		/// </summary>
		public bool MarkerChecked {
			get { return _markerChecked; }
			set {
				_markerChecked = value;
				if (_chkShowMarkers != null)
					_chkShowMarkers.Checked = value;
			}
		}
		/// <summary>
		/// True only when the last rebuild created the show-markers check box, which needs
		/// ShowMarkerOption and a formula with markers.
		/// </summary>
		public bool MarkerOptionVisible {
			get { return _chkShowMarkers != null; }
		}
		public bool ShowOutputs {
			get { return _showOutputs; }
			set { _showOutputs = value; }
		}
		public bool ShowMarkerOutputs {
			get { return _showMarkerOutputs; }
			set { _showMarkerOutputs = value; }
		}
		[ReadOnly(true)]
		public int SelectedOutput {
			get { return _selectedOutput; }
			set { _selectedOutput = value; }
		}
		public string SelectedOutputName {
			get { return _selectedOutputName; }
		}
		/// <summary>
		/// Only a real change refreshes the format of existing date pickers; new pickers read
		/// Period while they are built.
		/// </summary>
		[ReadOnly(true)]
		public BelbeNix.Data.Period Period {
			get { return _period; }
			set {
				if (_period != value) {
					_period = value;
					ChangeDateTimePickerFormat();
				}
			}
		}
		[DefaultValue(null)]
		public Parser Parser {
			get { return _parser; }
			set { _parser = value; }
		}

		[DefaultValue(false)]
		public bool ArgumentsChanged {
			get { return _argsChanged; }
			set { _argsChanged = value; }
		}
		[DefaultValue(null)]
		public Formula Formula {
			get { return _formula; }
			// Every assignment, even of the same formula or null, disposes and rebuilds all child
			// controls, discarding what the user typed.
			set {
				_formula = value;
				UpdateArgumentList();
			}
		}

		/// <summary>
		/// Returns the currently selected arguments, or null if no argument controls exist.
		/// </summary>
		[DefaultValue(null)]
		public object[] Arguments {
			get {
				// In the designer, or before a formula has built any controls, there is nothing to
				// read and callers receive null.
				if (DesignMode || _argControls == null)
					return null;
				// The cache supplies each argument's type and bounds, in the same order as the
				// controls built from it.
				UserArgument[] cache = _formula.GetArgumentCache();

				object[] arguments = new object[_argControls.Length];
				for (int i = 0; i < _argControls.Length; i++) {
					// Text boxes hold strings or numbers and date pickers give a DateTime; every
					// other control is a combo box, built for both expression and enum arguments.
					if (_argControls[i] is TextBox) {
						if (cache[i].Type == ArgumentType.String) {
							arguments[i] = ((TextBox) _argControls[i]).Text;
						} else {
							// Whole numbers stay ints: "12" gives the int 12, while "2.5" fails
							// Int32.Parse and becomes the double 2.5. Text that neither parser
							// accepts yields ArgumentInvalid, and a value too large even for a
							// double yields ArgumentOutOfRange.
							try {
								double val;
								// Try to parse as int first
								try {
									arguments[i] = Int32.Parse(((TextBox) _argControls[i]).Text);
									val = (int)arguments[i];
								} catch {
									// Then try to parse as double
									val = Double.Parse(((TextBox) _argControls[i]).Text);
									arguments[i] = val;
								}
								// With bounds 1 and 100, an entry of "250" parses to 250 and is
								// replaced by ArgumentOutOfRange.
								if (val < (double)cache[i].MinValue
									|| val > (double)cache[i].MaxValue)
									arguments[i] = ArgumentOutOfRange;
							} catch (FormatException) {
								arguments[i] = ArgumentInvalid;
							} catch (OverflowException) {
								arguments[i] = ArgumentOutOfRange;
							}
						}
					} else if (_argControls[i] is DateTimePicker) {
						arguments[i] = ((DateTimePicker) _argControls[i]).Value;
					} else {
						// Both combo kinds produce an ExpressionArgument whose Display keeps the
						// item text and whose Formula drops spaces and apostrophes, so an item "a
						// b'c" gives Formula "abc".
						string option = ((ComboBox) _argControls[i]).SelectedItem.ToString();
						ExpressionArgument expressionArgument = new ExpressionArgument();
						expressionArgument.Display = option;
						expressionArgument.Formula = option.Replace(" ", "").Replace("'", "");
						arguments[i] = expressionArgument;
					}
				}
				return arguments;
			}
			set {
				// Values can only be loaded into controls built from a formula, and their count
				// must match its argument cache.
				if (_formula == null)
					throw new System.InvalidOperationException("You must set Formula first.");
				if (_formula.GetArgumentCache().Length != value.Length)
					throw new System.ArgumentException("You have passed the wrong number of arguments.");

				for (int i = 0; i < value.Length; i++) {
					TextBox textBox = _argControls[i] as TextBox;
					ComboBox comboBox = _argControls[i] as ComboBox;
					DateTimePicker picker = _argControls[i] as DateTimePicker;

					// A value whose ToString throws, such as a null entry, leaves the box showing
					// "0".
					if (textBox != null) {
						try {
							textBox.Text = value[i].ToString();
						} catch {
							textBox.Text = "0";
						}
					}
					// Only a DateTime strictly between DateTime.MinValue and MaxValue with a year
					// of at least 100 is shown; anything else, including a value that fails the
					// cast, falls back to today.
					if (picker != null) {
						try {
							if (((DateTime) value[i] > DateTime.MinValue && (DateTime) value[i] < DateTime.MaxValue) && ((DateTime) value[i]).Year >= 100)
								picker.Value = (DateTime) value[i];
							else
								picker.Value = DateTime.Today;
						} catch {
							picker.Value = DateTime.Today;
						}
					}
					if (comboBox != null) {
						try {
							ExpressionArgument selected = null;
							// Values arrive as an ExpressionArgument, a plain string or an enum;
							// for an enum its integer value picks the combo item whose text
							// becomes the display.
							if (value[i] is ExpressionArgument) {
								selected = (ExpressionArgument) value[i];
							} else if (value[i] is string) {
								selected = new ExpressionArgument((string) value[i]);
							} else if (value[i] != null && value[i].GetType().IsEnum) {
								selected = new ExpressionArgument(value[i].ToString());
								selected.Display = comboBox.Items[(int) value[i]].ToString();
							}

							if (selected != null) { //suppose the values[i] is the same as dialog, we only need to know display, like "Compare To" field.
								// Matching is first by exact display text, then by item text with
								// spaces and apostrophes removed, which is the form the getter
								// writes to Formula. The loop has no break, so the last match
								// wins, and an unmatched non-empty display is added as a new item
								// and selected.
								int index = comboBox.Items.IndexOf(selected.Display);
								if (index != -1) {
									comboBox.SelectedIndex = index;
								} else if (selected.Display != null && selected.Display != "") {
									bool find = false;
									for (int item = 0; item < comboBox.Items.Count; item++) {
										if (selected.Display == comboBox.Items[item].ToString().Replace(" ", "").Replace("'", "")) {
											comboBox.SelectedIndex = item;
											find = true;
										}
									}
									if (!find)
										comboBox.SelectedIndex = comboBox.Items.Add(selected.Display);
								}
							}
						} catch {
							// Any failure while matching falls back to the first item when the
							// list has one.
							if (comboBox.Items.Count > 0)
								comboBox.SelectedIndex = 0;
						}
					}
				}

				// Filling the controls above raises their change events, which set the flag;
				// clearing it last makes loaded values count as unchanged.
				_argsChanged = false;
			}
		}

		[DefaultValue(null)]
		public ICollection DataSets {
			get { return _dataSets; }
			set { _dataSets = value; }
		}

		/// <summary>
		/// Once DataSets was given and the combo box exists, the live selection is returned;
		/// otherwise the value last assigned is.
		/// </summary>
		public object DataSet {
			get {
				if (_dataSets == null || cmbDataSets == null)
					return _dataSet;
				return cmbDataSets.SelectedObject;
			}
			set {
				_dataSet = value;
				if (cmbDataSets != null)
					cmbDataSets.SelectedObject = value;
			}
		}

		/// <summary>
		/// Returns a message for the first argument marked invalid or out of range, or null when
		/// none is. With description "Length", minimum 1 and maximum 100 the second line reads
		/// "Please enter a valid value between 1 and 100."; a bound left at double.MinValue or
		/// MaxValue counts as open, and with both open only the first line remains. Any exception
		/// while building it gives a generic message.
		/// </summary>
		public string ValidateArgs() {
			object[] args = Arguments;
			for (int i = 0; i < args.Length; i++) {
				if (args[i] is ArgumentError) {
					try {
						UserArgument argument = _formula.GetArguments()[i];
						string errorMessage = "There was a problem with your \"{0}\" parameter.\r\n";
						if ((double)argument.MaxValue != double.MaxValue) {
							if ((double)argument.MinValue != double.MinValue)
								errorMessage += "Please enter a valid value between {1} and {2}.";
							else
								errorMessage += "Please enter a valid value less than {2}.";
						} else if ((double)argument.MinValue != double.MinValue) {
							errorMessage += "Please enter a valid number greater than {1}.";
						}
						errorMessage = string.Format(errorMessage, argument.Description, argument.MinValue, argument.MaxValue);
						return errorMessage;
					} catch {
						return "There was a problem with one of your indicator parameters.";
					}
				}
			}
			return null;
		}

		/// <summary>
		/// Lays rows out top to bottom, advancing y past each: the data set and output rows take 24
		/// pixels each, each argument row its padding plus its control's height, and the marker
		/// check box comes last.
		/// </summary>
		private void UpdateArgumentList() {
			this.SuspendLayout();

			// Clear alone only detaches children, so they are disposed first.
			for (int i = this.Controls.Count - 1; i >= 0; i--)
				if (this.Controls[i] != null)
					this.Controls[i].Dispose();
			this.Controls.Clear();
			// Inputs are 124 pixels wide, or on scaled displays as wide as the sample text
			// measured in the current font; they sit at the right edge with a 20 pixel gap, and
			// labels get the width to their left.
			int controlWidth = 124;
			if (Utils.dpiScale > 1) {
				var txtWidth = TextRenderer.MeasureText("Elastic Volume Weighted", this.Font).Width;
				controlWidth = txtWidth;
			}
			int txtX = this.Width - (controlWidth + 20);
			int labelWidth = this.Width - (controlWidth + 20);
			int y = 0;

			if (_dataSets != null) {
				lblDataSets = new Label();
				lblDataSets.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
				lblDataSets.Location = new Point(0, y + 3);
				lblDataSets.Size = new Size(labelWidth, 16);
				lblDataSets.Text = "Price plot:";

				cmbDataSets = new DisplayOrderBox();
				cmbDataSets.Anchor = AnchorStyles.Top | AnchorStyles.Right;
				cmbDataSets.DropDownStyle = ComboBoxStyle.DropDownList;
				cmbDataSets.Location = new Point(txtX, y);
				cmbDataSets.Size = new Size(controlWidth, 16);
				cmbDataSets.SelectedIndexChanged += new EventHandler(cmbDataSets_SelectedIndexChanged);

				this.Controls.Add(lblDataSets);
				this.Controls.Add(cmbDataSets);

				cmbDataSets.Populate(_dataSets, _dataSet);

				y += 24;
			}

			// Without a formula only the data set row is built.
			if (_formula == null) {
				this.ResumeLayout();
				return;
			}

			// The output row appears only when ShowOutputs is set and there is a choice: more than
			// one plot, or marker outputs requested.
			if (_showOutputs && (_formula.Plots > 1 || _showMarkerOutputs)) {
				lblPlots = new Label();
				lblPlots.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
				lblPlots.Location = new Point(0, y + 3);
				lblPlots.Size = new Size(labelWidth, 16);
				lblPlots.Text = _showMarkerOutputs ? (_formula.Target == "ribbon" ? "Ribbon State:" : "Marker:") : "Use Result:";

				cmbPlots = new ComboBox();
				cmbPlots.Anchor = AnchorStyles.Top | AnchorStyles.Right;
				cmbPlots.DropDownStyle = ComboBoxStyle.DropDownList;
				cmbPlots.Location = new Point(txtX, y);
				cmbPlots.Size = new Size(controlWidth, 16);
				cmbPlots.SelectedIndexChanged += new EventHandler(cmbPlots_SelectedIndexChanged);

				this.Controls.Add(lblPlots);
				this.Controls.Add(cmbPlots);

				// Normal mode lists plain plots; marker mode lists marker plots, or every output
				// when the target is a ribbon. Each item keeps its output index, so the combo
				// position and output index can differ.
				for (int i = 0; i < _formula.Outputs; i++) {
					if ((_formula.IsNormalPlot(i) && !_showMarkerOutputs) || ((_formula.Target == "ribbon" || _formula.IsMarkerPlot(i)) && _showMarkerOutputs)) {
						string name = _formula.GetPlotAttributes(i)["name"];
						if (name == null) name = "Result #" + (i + 1);

						// The selection handler is already attached, so selecting here raises
						// SelectedOutputChanged during the rebuild.
						int itemIndex = cmbPlots.Items.Add(new ListItem(i, name));
						if (i == _selectedOutput) {
							cmbPlots.SelectedIndex = itemIndex;
							_selectedOutputName = name;
						}
					}
				}
				// If SelectedOutput names no listed output, the first listed one is chosen.
				if (cmbPlots.SelectedIndex == -1 && cmbPlots.Items.Count > 0)
					cmbPlots.SelectedIndex = 0;

				y += 24;
			}


			// A null cache is treated as no arguments.
			UserArgument[] args = _formula.GetArgumentCache();
			if (args == null)
				args = new UserArgument[0];

			_argControls = new Control[args.Length];
			if (args != null) {
				int height = 0;
				int vPad = 5;

				// Padding scales with the display: a scale of 1.5 turns 5 into Math.Ceiling(7.5) =
				// 8.
				if (Utils.dpiScale > 1)
					vPad = (int)Math.Ceiling(Utils.dpiScale * vPad);


				for (int i = 0; i < args.Length; i++) {
					height = vPad;

					Label lblArg = new Label();
					lblArg.AutoSize = true;
					lblArg.Location = new Point(0, y + 3);
					lblArg.Size = new Size(labelWidth, 15);
					lblArg.Text = args[i].Description + ":";
					lblArg.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
					this.Controls.Add(lblArg);

					if (args[i].Type == ArgumentType.Expression) {
						ComboBox comboBox = new ComboBox();
						comboBox.DropDownStyle = ComboBoxStyle.DropDownList;
						comboBox.Location = new Point(txtX, y);
						comboBox.Size = new Size(controlWidth, 16);
						comboBox.Anchor = AnchorStyles.Top | AnchorStyles.Right;
						comboBox.Items.Add("Open");
						comboBox.Items.Add("Close");
						comboBox.Items.Add("High");
						comboBox.Items.Add("Low");
						comboBox.Items.Add("Volume");
						comboBox.Items.Add("Value");
						comboBox.Items.Add("Trades");
						comboBox.SelectedIndexChanged += new EventHandler(ComboBox_ArgumentChanged);
						// FindString does a case-insensitive prefix match on the default text;
						// with no match, index 1, Close, is used. The handler is attached first,
						// so this initial selection raises ArgumentChanged and sets
						// ArgumentsChanged.
						int selectedIndex = comboBox.FindString(args[i].DefaultValue as string);
						if (selectedIndex == -1)
							selectedIndex = 1;
						comboBox.SelectedIndex = selectedIndex;

						_argControls[i] = comboBox;
						this.Controls.Add(comboBox);
						height += comboBox.Size.Height;
					}

					// Value-based combo box
					else if (args[i].IsEnum) {
						ComboBox comboBox = new ComboBox();
						comboBox.DropDownStyle = ComboBoxStyle.DropDownList;
						comboBox.Location = new Point(txtX, y);
						comboBox.Size = new Size(controlWidth, 16);
						comboBox.Anchor = AnchorStyles.Top | AnchorStyles.Right;
						comboBox.MaxDropDownItems = 10;

						foreach (string option in args[i].Options)
							comboBox.Items.Add(option);

						// A numeric or enum default is used directly as the item index; the
						// handler is attached afterwards, so the default does not count as an
						// edit.
						if (args[i].DefaultValue is double)
							comboBox.SelectedIndex = (int)(double)args[i].DefaultValue;
						else if (args[i].DefaultValue is int)
							comboBox.SelectedIndex = (int)args[i].DefaultValue;
						else if (args[i].DefaultValue is Enum)
							comboBox.SelectedIndex = (int)args[i].DefaultValue;
						else
							comboBox.SelectedIndex = 0;

						comboBox.SelectedIndexChanged += new EventHandler(ComboBox_ArgumentChanged);
						_argControls[i] = comboBox;
						this.Controls.Add(comboBox);
						height += comboBox.Size.Height;
					}

					// Date-based time picker
					else if (args[i].Type == ArgumentType.Date) {
						DateTimePicker dateTimePicker = new DateTimePicker();
						dateTimePicker.Location = new Point(txtX, y);
						dateTimePicker.Size = new Size(controlWidth, 16);
						dateTimePicker.Anchor = AnchorStyles.Top | AnchorStyles.Right;

						// Day and longer periods show a short date; shorter periods use the custom
						// format for that period.
						if (Period >= Period.Day) {
							dateTimePicker.Format = DateTimePickerFormat.Short;
						} else {
							dateTimePicker.Format = DateTimePickerFormat.Custom;
							dateTimePicker.CustomFormat = PeriodInfo.DatePickerFormat(Period);
						}

						// Bounds left at DateTime.MinValue or MaxValue are treated as open.
						if ((DateTime) args[i].MinValue != DateTime.MinValue)
							dateTimePicker.MinDate = (DateTime) args[i].MinValue;
						if ((DateTime) args[i].MaxValue != DateTime.MaxValue)
							dateTimePicker.MaxDate = (DateTime) args[i].MaxValue;
						// A default earlier than the minimum is raised to it, and the change is
						// written back into the cached argument.
						if ((DateTime) args[i].DefaultValue < dateTimePicker.MinDate)
							args[i].DefaultValue = dateTimePicker.MinDate;
						dateTimePicker.Value = (DateTime) args[i].DefaultValue;
						dateTimePicker.ValueChanged += new EventHandler(Date_ArgumentChanged);

						_argControls[i] = dateTimePicker;
						this.Controls.Add(dateTimePicker);
						height += dateTimePicker.Size.Height;
					}

					// String-based text box
					else if (args[i].Type == ArgumentType.String) {
						TextBox textBox = new TextBox();
						textBox.Location = new Point(txtX, y);
						textBox.Size = new Size(controlWidth, 16);
						textBox.Anchor = AnchorStyles.Top | AnchorStyles.Right;
						textBox.Text = args[i].DefaultValue.ToString();
						textBox.TextChanged += new EventHandler(TextBox_ArgumentChanged);
						textBox.MaxLength = 15;
						_argControls[i] = textBox;
						this.Controls.Add(textBox);
						height += textBox.Size.Height;
					} else {
						// Any remaining type gets the same text box as strings, but Arguments
						// parses its text as a number; entries are limited to 15 characters.
						TextBox textBox = new TextBox();
						textBox.Location = new Point(txtX, y);
						textBox.Size = new Size(controlWidth, 16);
						textBox.Anchor = AnchorStyles.Top | AnchorStyles.Right;
						textBox.Text = args[i].DefaultValue.ToString();
						textBox.TextChanged += new EventHandler(TextBox_ArgumentChanged);
						textBox.MaxLength = 15;
						_argControls[i] = textBox;
						this.Controls.Add(textBox);
						height += textBox.Size.Height;
					}

					y += height;
				}
			}

			// Otherwise the field is cleared, so MarkerOptionVisible reports false and
			// MarkerChecked no longer touches the box disposed at the start of the rebuild.
			if (ShowMarkerOption && _formula.HasMarker) {
				_chkShowMarkers = new CheckBox();
				int height = _chkShowMarkers.Font.Height;
				int pad = 6;
				int vPad = 3;

				if (Utils.dpiScale > 1)
					vPad = (int)Math.Ceiling(Utils.dpiScale * vPad);

				_chkShowMarkers.Text = "Show markers for this indicator";
				// The stored flag is applied before the handler is attached, so building does not
				// raise MarkerCheckedChanged.
				_chkShowMarkers.Checked = MarkerChecked;
				_chkShowMarkers.Location = new Point(0, y + vPad);
				_chkShowMarkers.Size = new Size(labelWidth, height + pad);
				_chkShowMarkers.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
				_chkShowMarkers.CheckedChanged += new EventHandler(showMarkers_CheckedChanged);
				_chkShowMarkers.FlatStyle = FlatStyle.System;
				this.Controls.Add(_chkShowMarkers);

				y += 24;
			} else
				_chkShowMarkers = null;

			this.ResumeLayout();
		}

		/// <summary>
		/// Applies the rebuild's Period-based format rule to pickers that already exist.
		/// </summary>
		private void ChangeDateTimePickerFormat() {
			if (_argControls != null) {
				for (int i = 0; i < _argControls.Length; i++) {
					if (_argControls[i] is DateTimePicker) {
						if (Period >= Period.Day) {
							((DateTimePicker) _argControls[i]).Format = DateTimePickerFormat.Short;
						} else {
							((DateTimePicker) _argControls[i]).Format = DateTimePickerFormat.Custom;
							((DateTimePicker) _argControls[i]).CustomFormat = PeriodInfo.DatePickerFormat(Period);
						}
					}
				}
			}
		}

		protected override void OnPaint(System.Windows.Forms.PaintEventArgs e) {
			base.OnPaint(e);

			// In the designer the control shows only a framed placeholder caption.
			if (DesignMode) {
				e.Graphics.Clear(this.BackColor);
				e.Graphics.DrawRectangle(Pens.Black, 0, 0, this.Width - 1, this.Height - 1);
				e.Graphics.DrawString("Argument Editor", this.Font, Brushes.Black, 0f, 0f);
			}
		}

		/// <summary>
		/// The ListItem stored while building maps the chosen row back to its output index and
		/// name.
		/// </summary>
		private void cmbPlots_SelectedIndexChanged(object sender, EventArgs e) {
			ListItem item = (ListItem) cmbPlots.SelectedItem;
			_selectedOutput = item.Value;
			_selectedOutputName = item.Text;
			OnSelectedOutputChanged(EventArgs.Empty);
		}
		private void cmbDataSets_SelectedIndexChanged(object sender, EventArgs e) {
			OnDataSetChanged(EventArgs.Empty);
		}
		private void TextBox_ArgumentChanged(object sender, EventArgs e) {
			// The sender must be one of the current argument controls; a text box outside that
			// array throws.
			int index = -1;
			for (int i = 0; i < _argControls.Length; i++) {
				if (sender == _argControls[i]) {
					index = i;
					break;
				}
			}
			if (index == -1)
				throw new BullScriptException("Internal Error");
			OnArgumentChanged(EventArgs.Empty);
		}

		private void ComboBox_ArgumentChanged(object sender, EventArgs e) {
			OnArgumentChanged(EventArgs.Empty);
		}

		private void Date_ArgumentChanged(object sender, EventArgs e) {
			OnArgumentChanged(EventArgs.Empty);
		}

		private void showMarkers_CheckedChanged(object sender, EventArgs e) {
			_markerChecked = _chkShowMarkers.Checked;
			OnMarkerCheckedChanged(EventArgs.Empty);
		}

		protected virtual void OnArgumentChanged(EventArgs e) {
			// Set before handlers run, so a handler reading ArgumentsChanged sees true.
			_argsChanged = true;
			if (ArgumentChanged != null)
				ArgumentChanged(this, e);
		}
		protected virtual void OnMarkerCheckedChanged(EventArgs e) {
			if (MarkerCheckedChanged != null)
				MarkerCheckedChanged(this, e);
		}
		protected virtual void OnDataSetChanged(EventArgs e) {
			if (DataSetChanged != null)
				DataSetChanged(this, e);
		}
		protected virtual void OnSelectedOutputChanged(EventArgs e) {
			if (SelectedOutputChanged != null)
				SelectedOutputChanged(this, e);
		}
	}
}
