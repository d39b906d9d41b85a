/*
 * Lets the user load, restore or save defaults for the form's own settings and for each checked
 * entry in its list. Every such action runs the base version first, then applies the same action
 * to each checked ListView item whose Tag is a DefaultItem. The assigned DefaultList fills the
 * ListView, both when it is set and whenever the base list is refreshed. Loading or restoring sets
 * a flag that callers read through ReplaceCurrentSettings.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using BelbeNix.BullScript;
using BelbeNix.BullCharts.Common;

namespace BelbeNix.Charts.Widgets
{
	public class RibbonDefaults : IndicatorDefaults
	{
		RibbonPane _ribbonPane;
		DefaultList _defaultList;
		bool _replaceCurrentSettings;
		private System.ComponentModel.IContainer components;
		#region Public members

		public RibbonPane RibbonPane
		{
			get 
			{ 
				return _ribbonPane; 
			}
			set 
			{
				// Once set, the pane can't go back to null, though it is null until first
				// assigned.
				if ( value == null ) 
					throw new ArgumentNullException( "RibbonPane" );
				_ribbonPane = value; 
			}
		}
		public DefaultList DefaultList
		{
			get 
			{ 
				return _defaultList; 
			}
			set 
			{
				// The new list fills the ListView at once with true, while later refreshes pass
				// false.
				_defaultList = value;
				_defaultList.PopulateListView( ListView, true );
			}
		}
		public bool ReplaceCurrentSettings
		{
			get { return _replaceCurrentSettings; }
		}

		#endregion

		#region Base Class Overrides

		protected override void PopulateDefaultList()
		{
			base.PopulateDefaultList ();
			// The check lets a refresh run before any DefaultList has been assigned.
			if ( _defaultList != null )
				_defaultList.PopulateListView( ListView, false );
		}

		public override void LoadCustomDefaults()
		{
			base.LoadCustomDefaults();
			// The flag is set here and in RestoreDefaultSettings, and nothing in this class clears
			// it.
			_replaceCurrentSettings = true;
			foreach ( ListViewItem listItem in ListView.Items )
			{
				// Unchecked items and tags of other types are skipped.
				if ( listItem.Checked && listItem.Tag is DefaultItem  )
					((DefaultItem)listItem.Tag).LoadCustomDefaults();
			}
		}
		public override void RestoreDefaultSettings()
		{
			base.RestoreDefaultSettings ();
			_replaceCurrentSettings = true;
			foreach ( ListViewItem listItem in ListView.Items )
			{
				if ( listItem.Checked && listItem.Tag is DefaultItem )
					((DefaultItem)listItem.Tag).RestoreDefaultSettings();
			}
		}
		public override void SaveAsDefaultSettings()
		{
			// Saving leaves ReplaceCurrentSettings unchanged.
			base.SaveAsDefaultSettings();
			foreach ( ListViewItem listItem in ListView.Items )
			{
				if ( listItem.Checked && listItem.Tag is DefaultItem )
					((DefaultItem)listItem.Tag).SaveAsDefaultSettings();
			}
		}
		protected override void SetText()
		{
			// Without an ArgumentEditor the caption stays as it was.
			if ( ArgumentEditor != null )
				Text = ArgumentEditor.Formula.Name + " Default Settings";
		}

		#endregion

		#region Helper functions

		/// <summary>
		/// Gives an empty string when the plot yields no PlotInfo.
		/// </summary>
		string GetStyledPlotName( StyledPlot plot )
		{
			PlotInfo plotInfo = plot.CreatePlotInfo();
			if ( plotInfo == null )
				return "";
			return plotInfo.ToString();
		}

		#endregion

		#region Constructors

		public RibbonDefaults() : base()
		{
			InitializeComponent();
		}
		#endregion

		#region Designer generated code

		/// <summary>
		/// This method is required for Windows Forms designer support.
		/// Do not change the method contents inside the source code editor. The Forms designer might
		/// not be able to load this method if it was changed manually.
		/// </summary>
		private void InitializeComponent()
		{
			// 
			// IndicatorPlotDefaults
			//
			this.SuspendLayout();
			this.ClientSize = new System.Drawing.Size(384, 319);
			this.Name = "IndicatorPlotDefaults";
			this.ShowInTaskbar = false;
			this.ResumeLayout( false );
		}
		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			// The base disposal runs whether or not disposing is true.
			if(disposing)
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}
		#endregion
	}
}
