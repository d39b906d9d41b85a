/*
 * Holds an editable set of horizontal-line settings: a value, a pen and visibility. It is built
 * either from a HorzLineWidget or from a given value and pen. The pen can never be null, because
 * the setter rejects it.
 */
#region Using directives

using System;
using System.Drawing;
using System.Windows.Forms;

using BelbeNix.Controls;
using BelbeNix.Utils;

#endregion

namespace BelbeNix.Charts.Widgets
{
	public class TempHorzProps
	{
		#region Variable Decalarations
		private double	_value;
		private	PenInfo	_pen		= null;
		private bool _visible;
		#endregion
		
		#region Construction
		public TempHorzProps (HorzLineWidget horzWidget)
		{
			// The widget's pen reference is taken as is, so edits to it affect the widget until
			// CopyFrom replaces it with a clone.
			Pen = horzWidget.Pen;
			Value = horzWidget.Value;
			Visible = horzWidget.Visible;
		}

		public TempHorzProps (double value, PenInfo pen)
		{
			this.Pen = pen;
			this.Value = value;
			this.Visible = true;
		}
		#endregion
		
		#region Public Properties
		public PenInfo Pen
		{
			get
			{
				return _pen;
			}
			set
			{
				if (value == null)
				{
					throw new ArgumentNullException("Pen");
				}
				
				_pen = value;
			}
		}
		
		public double Value
		{
			get
			{
				return _value;
			}
			set
			{
				_value = value;
			}
		}
		
		public bool Visible
		{
			get
			{
				return _visible;
			}
			set
			{
				_visible = value;
			}
		}
		#endregion
		
		#region Public Methods
		/// <summary>
		/// Copying onto itself is skipped. Otherwise the pen is cloned so the two objects do not
		/// share it, visibility is copied, and Value is left unchanged.
		/// </summary>
		public void CopyFrom(TempHorzProps copy)
		{
			if (this == copy) { return; }
			Pen = copy.Pen.Clone();
			this.Visible = copy.Visible;
		}
		#endregion

		#region Overriden methods
		public override string ToString()
		{
			// The value is formatted with the current culture's default number format.
			return _value.ToString();
		}
		#endregion
		}
}
