/*
 * Wraps a RichTextBoxEx with a DotNetBar formatting toolbar for editing rich-text notes. Toolbar
 * buttons and the Ctrl+B/I/U/A shortcuts act on the current selection. rtfNotes_SelectionChanged
 * then copies the selection's font, alignment and colour back into the toolbar. The colour box and
 * font-size combo are created only when their container items load, so both fields are null until
 * then. Text edits, and style toggles on a non-empty selection, are reported through
 * NotesPropertyChanged.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace BelbeNix.Controls
{
	/// <summary>
	/// Summary description for NotesEditor.
	/// </summary>
	public class NotesEditor : System.Windows.Forms.UserControl
	{
		private System.Windows.Forms.Label label5;
		private RichTextBoxEx rtfNotes;
		private System.Windows.Forms.ImageList barImages;
		private DevComponents.DotNetBar.Bar barFormatting;
		private DevComponents.DotNetBar.ButtonItem bCut;
		private DevComponents.DotNetBar.ButtonItem bCopy;
		private DevComponents.DotNetBar.ButtonItem bPaste;
		private DevComponents.DotNetBar.ButtonItem bUndo;
		private DevComponents.DotNetBar.ButtonItem bRedo;
		private DevComponents.DotNetBar.ButtonItem bBold;
		private DevComponents.DotNetBar.ButtonItem bItalics;
		private DevComponents.DotNetBar.ButtonItem bUnderline;
		private DevComponents.DotNetBar.ButtonItem bAlignLeft;
		private DevComponents.DotNetBar.ButtonItem bAlignCenter;
		private DevComponents.DotNetBar.ButtonItem bAlignRight;
		private DevComponents.DotNetBar.ButtonItem bFont;
		private DevComponents.DotNetBar.ControlContainerItem ccFontSize;
		private DevComponents.DotNetBar.ControlContainerItem ccColor;
		private System.Windows.Forms.FontDialog fontDialog;
		private System.ComponentModel.IContainer components;
		private ColorBox _colorBox;
		private System.Windows.Forms.ComboBox _cmbFontSize;
		/// <summary>
		/// Set while the combo text is changed from code, so _cmbFontSize_TextChanged returns early
		/// instead of applying that size back to the selection.
		/// </summary>
		private bool _suppressFontSize;

		/// <summary>
		/// Raised by PropertyChanged after every text change and after a style toggle with a
		/// non-empty selection.
		/// </summary>
		public System.EventHandler NotesPropertyChanged;

		public NotesEditor()
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();
		}

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Component Designer generated code
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            this.components = new System.ComponentModel.Container();
            System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(NotesEditor));
            this.label5 = new System.Windows.Forms.Label();
            this.rtfNotes = new BelbeNix.Controls.RichTextBoxEx();
            this.barImages = new System.Windows.Forms.ImageList(this.components);
            this.barFormatting = new DevComponents.DotNetBar.Bar();
            this.bCut = new DevComponents.DotNetBar.ButtonItem();
            this.bCopy = new DevComponents.DotNetBar.ButtonItem();
            this.bPaste = new DevComponents.DotNetBar.ButtonItem();
            this.bUndo = new DevComponents.DotNetBar.ButtonItem();
            this.bRedo = new DevComponents.DotNetBar.ButtonItem();
            this.bBold = new DevComponents.DotNetBar.ButtonItem();
            this.bItalics = new DevComponents.DotNetBar.ButtonItem();
            this.bUnderline = new DevComponents.DotNetBar.ButtonItem();
            this.bAlignLeft = new DevComponents.DotNetBar.ButtonItem();
            this.bAlignCenter = new DevComponents.DotNetBar.ButtonItem();
            this.bAlignRight = new DevComponents.DotNetBar.ButtonItem();
            this.bFont = new DevComponents.DotNetBar.ButtonItem();
            this.ccFontSize = new DevComponents.DotNetBar.ControlContainerItem();
            this.ccColor = new DevComponents.DotNetBar.ControlContainerItem();
            this.fontDialog = new System.Windows.Forms.FontDialog();
            this.SuspendLayout();

            // 
            // label5
            // 
            this.label5.Location = new System.Drawing.Point(0, 8);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(48, 16);
            this.label5.TabIndex = 7;
            this.label5.Text = "Notes:";

            // 
            // RtfNotes
            // 
            this.rtfNotes.AcceptsTab = true;
            this.rtfNotes.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.rtfNotes.Location = new System.Drawing.Point(0, 31);
            this.rtfNotes.Name = "rtfNotes";
            this.rtfNotes.Size = new System.Drawing.Size(608, 258);
            this.rtfNotes.TabIndex = 13;
            this.rtfNotes.Text = "";
            this.rtfNotes.KeyDown += new System.Windows.Forms.KeyEventHandler(this.rtfNotes_KeyDown);
            this.rtfNotes.TextChanged += new System.EventHandler(this.rtfNotes_TextChanged);
            this.rtfNotes.LinkClicked += new System.Windows.Forms.LinkClickedEventHandler(this.rtfNotes_LinkClicked);
            this.rtfNotes.SelectionChanged += new System.EventHandler(this.rtfNotes_SelectionChanged);

            // 
            // barImages
            // 
            this.barImages.ColorDepth = System.Windows.Forms.ColorDepth.Depth8Bit;
            this.barImages.ImageSize = new System.Drawing.Size(16, 16);
            this.barImages.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("barImages.ImageStream")));
            this.barImages.TransparentColor = System.Drawing.Color.FromArgb(((int)(((byte)(204)))), ((int)(((byte)(204)))), ((int)(((byte)(204)))));

            // 
            // barFormatting
            // 
            this.barFormatting.Style = DevComponents.DotNetBar.eDotNetBarStyle.OfficeXP;
            this.barFormatting.BackColor = System.Drawing.SystemColors.Control;
            this.barFormatting.BackgroundImageAlpha = ((byte)(255));
            this.barFormatting.Font = new System.Drawing.Font("Tahoma", 11F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.World);
            this.barFormatting.Images = this.barImages;
            this.barFormatting.Items.AddRange(new DevComponents.DotNetBar.BaseItem[] {
									this.bCut,
									this.bCopy,
									this.bPaste,
									this.bUndo,
									this.bRedo,
									this.bBold,
									this.bItalics,
									this.bUnderline,
									this.bAlignLeft,
									this.bAlignCenter,
									this.bAlignRight,
									this.bFont,
									this.ccFontSize,
									this.ccColor});
            this.barFormatting.Location = new System.Drawing.Point(88, 3);
            this.barFormatting.Name = "barFormatting";
            this.barFormatting.PaddingBottom = 0;
            this.barFormatting.PaddingTop = 0;
            this.barFormatting.Size = new System.Drawing.Size(441, 22);
            this.barFormatting.TabIndex = 14;
            this.barFormatting.TabStop = false;
            this.barFormatting.Text = "Formatting";
            this.barFormatting.RecalcSize();

            // 
            // bCut
            // 
            this.bCut.BeginGroup = true;
            this.bCut.ImageIndex = 6;
            this.bCut.Name = "bCut";
            this.bCut.Text = "";
            this.bCut.Tooltip = "Cut";
            this.bCut.Click += new System.EventHandler(this.bCut_Click);

            // 
            // bCopy
            // 
            this.bCopy.ImageIndex = 7;
            this.bCopy.Name = "bCopy";
            this.bCopy.Text = "Copy";
            this.bCopy.Tooltip = "Copy";
            this.bCopy.Click += new System.EventHandler(this.bCopy_Click);

            // 
            // bPaste
            // 
            this.bPaste.ImageIndex = 8;
            this.bPaste.Name = "bPaste";
            this.bPaste.Text = "Paste";
            this.bPaste.Tooltip = "Paste";
            this.bPaste.Click += new System.EventHandler(this.bPaste_Click);

            // 
            // bUndo
            // 
            this.bUndo.BeginGroup = true;
            this.bUndo.ImageIndex = 9;
            this.bUndo.Name = "bUndo";
            this.bUndo.Text = "Undo";
            this.bUndo.Tooltip = "Undo";
            this.bUndo.Click += new System.EventHandler(this.bUndo_Click);

            // 
            // bRedo
            // 
            this.bRedo.ImageIndex = 10;
            this.bRedo.Name = "bRedo";
            this.bRedo.Text = "Redo";
            this.bRedo.Tooltip = "Redo";
            this.bRedo.Click += new System.EventHandler(this.bRedo_Click);

            // 
            // bBold
            // 
            this.bBold.BeginGroup = true;
            this.bBold.ImageIndex = 0;
            this.bBold.Name = "bBold";
            this.bBold.Text = "Bold";
            this.bBold.Tooltip = "Bold";
            this.bBold.Click += new System.EventHandler(this.FontStyleButton_Click);

            // 
            // bItalics
            // 
            this.bItalics.ImageIndex = 1;
            this.bItalics.Name = "bItalics";
            this.bItalics.Text = "Italics";
            this.bItalics.Tooltip = "Italics";
            this.bItalics.Click += new System.EventHandler(this.FontStyleButton_Click);

            // 
            // bUnderline
            // 
            this.bUnderline.ImageIndex = 2;
            this.bUnderline.Name = "bUnderline";
            this.bUnderline.Text = "Underline";
            this.bUnderline.Tooltip = "Underline";
            this.bUnderline.Click += new System.EventHandler(this.FontStyleButton_Click);

            // 
            // bAlignLeft
            // 
            this.bAlignLeft.BeginGroup = true;
            this.bAlignLeft.ImageIndex = 3;
            this.bAlignLeft.Name = "bAlignLeft";
            this.bAlignLeft.Text = "Align Left";
            this.bAlignLeft.Tooltip = "Align Left";
            this.bAlignLeft.Click += new System.EventHandler(this.AlignButton_Click);

            // 
            // bAlignCenter
            // 
            this.bAlignCenter.ImageIndex = 4;
            this.bAlignCenter.Name = "bAlignCenter";
            this.bAlignCenter.Text = "Align Centre";
            this.bAlignCenter.Tooltip = "Align Centre";
            this.bAlignCenter.Click += new System.EventHandler(this.AlignButton_Click);

            // 
            // bAlignRight
            // 
            this.bAlignRight.ImageIndex = 5;
            this.bAlignRight.Name = "bAlignRight";
            this.bAlignRight.Text = "Align Right";
            this.bAlignRight.Tooltip = "Align Right";
            this.bAlignRight.Click += new System.EventHandler(this.AlignButton_Click);

            // 
            // bFont
            // 
            this.bFont.BeginGroup = true;
            this.bFont.Name = "bFont";
            this.bFont.Text = "Font";
            this.bFont.Tooltip = "Font";
            this.bFont.Click += new System.EventHandler(this.bFont_Click);

            // 
            // ccFontSize
            // 
            this.ccFontSize.AllowItemResize = true;
            this.ccFontSize.Control = null;
            this.ccFontSize.MenuVisibility = DevComponents.DotNetBar.eMenuVisibility.VisibleAlways;
            this.ccFontSize.Name = "ccFontSize";
            this.ccFontSize.RecentlyUsed = false;
            this.ccFontSize.Text = "Size";
            this.ccFontSize.ContainerLoadControl += new System.EventHandler(this.ccFontSize_ContainerLoadControl);

            // 
            // ccColor
            // 
            this.ccColor.AllowItemResize = true;
            this.ccColor.Control = null;
            this.ccColor.MenuVisibility = DevComponents.DotNetBar.eMenuVisibility.VisibleAlways;
            this.ccColor.Name = "ccColor";
            this.ccColor.RecentlyUsed = false;
            this.ccColor.Text = "Color";
            this.ccColor.ContainerLoadControl += new System.EventHandler(this.ccColor_ContainerLoadControl);

            // 
            // NotesEditor
            // 
            this.Controls.Add(this.barFormatting);
            this.Controls.Add(this.rtfNotes);
            this.Controls.Add(this.label5);
            this.Name = "NotesEditor";
            this.Size = new System.Drawing.Size(608, 288);
            this.ResumeLayout(false);
        }
		#endregion

		public Color BarFormattingBackColor
		{
			get { return barFormatting.BackColor; }
			set { barFormatting.BackColor = value; }
		}

		/// <summary>
		/// Plain text of the notes; use Rtf to keep the formatting.
		/// </summary>
		public string NotesText
		{
			set { rtfNotes.Text = value; }
			get { return rtfNotes.Text;	}
		}

		public string Rtf
		{
			set { rtfNotes.Rtf = value; }
			get { return rtfNotes.Rtf; }
		}

		/// <summary>
		/// Toggles the clicked button, then builds the combined style from all three style buttons.
		/// A uniform selection font is replaced directly; a null SelectionFont (mixed fonts) goes
		/// to ChangeFontStyle.
		/// </summary>
		private void FontStyleButton_Click(object sender, EventArgs e)
		{
			DevComponents.DotNetBar.ButtonItem button = sender as DevComponents.DotNetBar.ButtonItem;
			if(button != null)
			{
				button.Checked = !button.Checked;
				FontStyle style = FontStyle.Regular;
				style |= bBold.Checked ? FontStyle.Bold : 0;
				style |= bItalics.Checked ? FontStyle.Italic : 0;
				style |= bUnderline.Checked ? FontStyle.Underline : 0;
				if(rtfNotes.SelectionLength > 0)
				{
					PropertyChanged();
				}
				if(rtfNotes.SelectionFont != null)
				{
					rtfNotes.SelectionFont = new Font(rtfNotes.SelectionFont, style);
				}
				else
				{
					ChangeFontStyle(style);
				}
				rtfNotes.Focus();
			}
		}

		/// <summary>
		/// Toggles one style flag per character of the selection. The selection is copied as RTF
		/// into a temporary box and edited character by character. For example, with Bold and "ab"
		/// where only 'a' is bold, 'a' loses bold and 'b' gains it. The result is written back and
		/// the original selection restored.
		/// </summary>
		public void ChangeFontStyle(FontStyle style)
		{
			// Only a single flag is accepted; a combination such as Bold|Italic, or Regular (0),
			// throws.
			if(style != FontStyle.Bold && style != FontStyle.Italic && style != FontStyle.Strikeout && style != FontStyle.Underline)
			{
				throw new InvalidProgramException("Invalid style parameter to ChangeFontStyle");
			}

			int prStart = rtfNotes.SelectionStart;
			int prLength = rtfNotes.SelectionLength;
			int prSelStart = 0;
			int prSelLength = prLength;

			using(RichTextBox tbTemp = new RichTextBox())
			{
				tbTemp.Rtf = rtfNotes.SelectedRtf;
				for (int i = 0; i < prSelLength; ++i)
				{
					tbTemp.Select(prSelStart + i, 1);
					if ((tbTemp.SelectionFont.Style & style) == 0)
					{
						tbTemp.SelectionFont = new Font(tbTemp.SelectionFont, tbTemp.SelectionFont.Style | style);
					}
					else
					{
						tbTemp.SelectionFont = new Font(tbTemp.SelectionFont, tbTemp.SelectionFont.Style & ~(style));
					}
				}
				// Reselects the whole edited range so that SelectedRtf returns all of it.
				tbTemp.Select(prSelStart, prSelLength);
				rtfNotes.SelectedRtf = tbTemp.SelectedRtf;
				this.rtfNotes.Select(prStart, prLength);
			}
		}

		private void AlignButton_Click(object sender, EventArgs e)
		{
			// Behaves like a radio group: only the clicked alignment button stays checked.
			if(sender is DevComponents.DotNetBar.ButtonItem)
			{
				bAlignLeft.Checked = sender == bAlignLeft;
				bAlignRight.Checked = sender == bAlignRight;
				bAlignCenter.Checked = sender == bAlignCenter;
				if (bAlignRight.Checked)
				{
					rtfNotes.SelectionAlignment = HorizontalAlignment.Right;
				}
				if (bAlignCenter.Checked)
				{
					rtfNotes.SelectionAlignment = HorizontalAlignment.Center;
				}
				if (bAlignLeft.Checked)
				{
					rtfNotes.SelectionAlignment = HorizontalAlignment.Left;
				}
				rtfNotes.Focus();
			}
		}

		private void bUndo_Click(object sender, EventArgs e)
		{
			rtfNotes.Undo();
		}

		private void bRedo_Click(object sender, EventArgs e)
		{
			rtfNotes.Redo();
		}

		private void bCut_Click(object sender, EventArgs e)
		{
			rtfNotes.Cut();
			// Marks Paste as available after content reaches the clipboard.
			bPaste.Checked = true;
		}

		private void bCopy_Click(object sender, EventArgs e)
		{
			rtfNotes.Copy();
			bPaste.Checked = true;
		}

		private void bPaste_Click(object sender, EventArgs e)
		{
			rtfNotes.Paste();
		}

		private void rtfNotes_TextChanged(object sender, EventArgs e)
		{
			bUndo.Enabled = rtfNotes.CanUndo;
			bRedo.Enabled = rtfNotes.CanRedo;
			PropertyChanged();
		}

		private void rtfNotes_KeyDown(object sender, KeyEventArgs e)
		{
			// Matches only when Control is the sole modifier, so Ctrl+Shift+B is ignored.
			if(e.Modifiers == Keys.Control)
			{
				if(e.KeyCode == Keys.B)
				{
					// Goes through the button handler so the toolbar state and the text change
					// together.
					FontStyleButton_Click(bBold, System.EventArgs.Empty);
					e.Handled = true;
				}
				if(e.KeyCode == Keys.I)
				{
					FontStyleButton_Click(bItalics, System.EventArgs.Empty);
					e.Handled = true;
				}
				if(e.KeyCode == Keys.U)
				{
					FontStyleButton_Click(bUnderline, System.EventArgs.Empty);
					e.Handled = true;
				}
				if(e.KeyCode == Keys.A)
				{
					rtfNotes.SelectAll();
					e.Handled = true;
				}
			}
		}

		private void rtfNotes_SelectionChanged(object sender, EventArgs e)
		{
			// SelectionFont is null when the selection mixes fonts, so the style buttons are
			// cleared.
			if(rtfNotes.SelectionFont != null)
			{
				bBold.Checked = rtfNotes.SelectionFont.Bold;
				bItalics.Checked = rtfNotes.SelectionFont.Italic;
				bUnderline.Checked = rtfNotes.SelectionFont.Underline;
			}
			else
			{
				bBold.Checked = false;
				bItalics.Checked = false;
				bUnderline.Checked = false;
			}
			bAlignLeft.Checked = (rtfNotes.SelectionAlignment == HorizontalAlignment.Left);
			bAlignCenter.Checked = (rtfNotes.SelectionAlignment == HorizontalAlignment.Center);
			bAlignRight.Checked = (rtfNotes.SelectionAlignment == HorizontalAlignment.Right);

			// Cut and Copy are enabled only with a non-empty selection.
			bCut.Enabled = (rtfNotes.SelectionLength > 0);
			bCopy.Enabled = (rtfNotes.SelectionLength > 0);

			// Null until ccColor_ContainerLoadControl has run.
			if(_colorBox != null)
			{
				_colorBox.Color = rtfNotes.SelectionColor;
			}

			// The guard stops the combo text update from resizing the selection again.
			_suppressFontSize = true;
			if(_cmbFontSize != null && rtfNotes.SelectionFont != null)
			{
				_cmbFontSize.Text = rtfNotes.SelectionFont.Size.ToString();
			}
			_suppressFontSize = false;
		}

		private void rtfNotes_LinkClicked(object sender, System.Windows.Forms.LinkClickedEventArgs e)
		{
			try
			{
				using(System.Diagnostics.Process process = new System.Diagnostics.Process())
				{
					string url = e.LinkText;
					if (!url.StartsWith("http") && !url.StartsWith("mailto") && !url.StartsWith("ftp"))
    				{
    					url = "http://" + url;
    				}
					process.StartInfo.FileName = url;
					// Shell execute lets the OS open the URL with its default handler; any failure
					// is swallowed.
					process.StartInfo.UseShellExecute = true;
					process.StartInfo.RedirectStandardOutput = false;
					process.Start();
				}
			}
			catch
			{
				// allow failure
			}
		}

		private void ccColor_ContainerLoadControl(object sender, System.EventArgs e)
		{
			DevComponents.DotNetBar.ControlContainerItem ci = sender as DevComponents.DotNetBar.ControlContainerItem;
			if(ci == null)
			{
				return;
			}
			// Created when the toolbar asks the container to load its control; black until the
			// selection changes.
			_colorBox = new ColorBox();
			_colorBox.Color = Color.Black;
			_colorBox.Size = new Size(48, 22);
			_colorBox.ColorChanged += new EventHandler(_colorBox_ColorChanged);
			ci.Control = _colorBox;
		}

		private void ccFontSize_ContainerLoadControl(object sender, System.EventArgs e)
		{
			DevComponents.DotNetBar.ControlContainerItem ci = sender as DevComponents.DotNetBar.ControlContainerItem;
			if(ci == null)
			{
				return;
			}
			_cmbFontSize = new ComboBox();
			_cmbFontSize.Size = new Size(48, 22);
			_cmbFontSize.Items.AddRange(new object[] { 8, 9, 10, 11, 12, 14, 16, 18, 20, 22, 24, 26, 28, 36, 48, 72 } );
			// The handler is attached before the initial text is set, so setting "9" runs
			// _cmbFontSize_TextChanged once.
			_cmbFontSize.TextChanged += new EventHandler(_cmbFontSize_TextChanged);
			_cmbFontSize.Text = "9"; // set initial value
			ci.Control = _cmbFontSize;
		}

		private void _colorBox_ColorChanged(object sender, EventArgs e)
		{
			rtfNotes.SelectionColor = _colorBox.Color;
			rtfNotes.Focus();
		}

		/// <summary>
		/// Applies the typed or picked size to the selection. Parse errors, rejected sizes, and a
		/// null SelectionFont (mixed fonts) all end in the empty catch, leaving the text unchanged.
		/// </summary>
		private void _cmbFontSize_TextChanged(object sender, EventArgs e)
		{
			if(_suppressFontSize)
			{
				return;
			}
			_suppressFontSize = true;
			try
			{
				float size = float.Parse(_cmbFontSize.Text);
				if(!MathUtils.IsNormalFloat(size))
				{
					throw new Exception();
				}
				rtfNotes.SelectionFont = new Font(rtfNotes.SelectionFont.FontFamily, size, rtfNotes.SelectionFont.Style);
			}
			catch
			{
			}
			_suppressFontSize = false;
		}

		private void bFont_Click(object sender, EventArgs e)
		{
			// The dialog opens with the current font and colour, but only the font is applied
			// back.
			fontDialog.Font = rtfNotes.SelectionFont;
			fontDialog.Color = rtfNotes.SelectionColor;
			if(fontDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
			{
				rtfNotes.SelectionFont = fontDialog.Font;
				// grr - no selection changed event on font change
				this.rtfNotes_SelectionChanged(rtfNotes, EventArgs.Empty);
			}
		}

		private void PropertyChanged()
		{
			if(NotesPropertyChanged != null)
			{
				NotesPropertyChanged(this, EventArgs.Empty);
			}
		}

		/// <summary>
		/// Unknown names, including "Paste", are ignored.
		/// </summary>
		public void SetEnabled(string itemName, bool enabled)
		{
			switch(itemName)
			{
				case "Cut": bCut.Enabled = enabled; break;
				case "Copy": bCopy.Enabled = enabled; break;
				case "Redo": bRedo.Enabled = enabled; break;
				case "Undo": bUndo.Enabled = enabled; break;
				case "Bold": bBold.Enabled = enabled; break;
				case "Italics": bItalics.Enabled = enabled; break;
				case "Underline": bUnderline.Enabled = enabled; break;
				case "AlignRight": bAlignRight.Enabled = enabled; break;
				case "AlignLeft": bAlignLeft.Enabled = enabled; break;
				case "AlignCenter": bAlignCenter.Enabled = enabled; break;
				case "Font": bFont.Enabled = enabled; break;
			}
		}

		public void AppendText(string text)
		{
			rtfNotes.AppendText(text);
		}
	}
}
