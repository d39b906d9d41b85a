/*
 * Base user control for plot property editors. OnPlotChanged marks the editor as changed and
 * notifies PlotChanged listeners. CurrentApplyList chooses the targets of an edit: the whole
 * ApplyToList when ApplyToAll is set, otherwise a one-item list holding this editor's PlotInfo.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using BelbeNix.Controls;
using BelbeNix.Utils;

namespace BelbeNix.Charts.Widgets
{
    [DefaultEvent("PlotChanged")]
	public class PlotProps : System.Windows.Forms.UserControl
    {
        public bool _changed;
        private bool _applyToAll;
        private IList _applyToList;
        private System.ComponentModel.Container components = null;
        public event EventHandler PlotChanged;

        public PlotProps()
		{
			InitializeComponent();
            // Themes are applied after the designer layout, so they act on the controls it
            // creates.
            Themes.ApplyThemes(this);
		}

        /// <summary>
        /// Switches to font-based scaling with 6 by 13 design dimensions, so the layout scales with
        /// the font.
        /// </summary>
        public void setAutoScale()
        {
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
        }
		
		protected override void Dispose( bool disposing )
		{
			if(disposing && components != null)
			{
				components.Dispose();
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
            // 
            // PlotProps
            // 
            this.Name = "PlotProps";
            this.Size = new System.Drawing.Size(176, 208);

		}

		#endregion

        #region Properties
        public bool Changed
        {
            get { return this._changed; }
            set { _changed = value; }
        }

        /// <summary>
        /// Changed stays true after the event; nothing here clears it, so the owner resets it
        /// through the Changed setter.
        /// </summary>
        protected void OnPlotChanged(EventArgs e)
        {
            Changed = true;
            if (PlotChanged != null)
            {
                PlotChanged(this, e);
            }
        }

        public virtual PlotInfo PlotInfo
        {
            get { return null; }
        }

        public bool ApplyToAll
        {
            get { return _applyToAll; }
            set { _applyToAll = value; }
        }

        public IList ApplyToList
        {
            get { return _applyToList; }
            set { _applyToList = value; }
        }

        /// <summary>
        /// With the base PlotInfo, which returns null, the one-item list holds null. When
        /// ApplyToAll is set but ApplyToList was never assigned, the result is null.
        /// </summary>
        protected IList CurrentApplyList
        {
            get
            {
                if (_applyToAll)
                    return ApplyToList;
                ArrayList list = new ArrayList();
                list.Add(PlotInfo);
                return list;

            }
        }
        #endregion

    }
}
