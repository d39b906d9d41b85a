/*
 * Draws five evenly spaced horizontal levels between the highest and lowest values of a data
 * range, with the middle level dashed. OnUpdateHandlePositions scans the rows from _startIndex up
 * to _endIndex and caches the extremes in _maxVal and _minVal. HitTestIndex and OnPaint both call
 * PrepareData first and then build the same five levels from those cached extremes, so a click
 * tests exactly the lines that are drawn. ToolTip reuses HitTestIndex to show the value of the
 * level under the cursor.
 */
using System;
using System.Drawing;

using BelbeNix.Utils;
using BelbeNix.Charts.Data;

namespace BelbeNix.Charts.Widgets
{
	[Serializable]
	public class QuadrantWidget : DataRangeWidget, System.Runtime.Serialization.ISerializable, IPropertyLabels
	{
		private bool _showLabels;
		private FontInfo _font;
	
		/// <summary>
		/// Not serialized: OnUpdateHandlePositions rebuilds both from the data, and they keep their
		/// previous values when no row in the range has data.
		/// </summary>
		[NonSerialized] private double _maxVal;
		[NonSerialized] private double _minVal;
		
		public QuadrantWidget()
			: base()			{}
			
		#region Serialization
		
		protected QuadrantWidget(System.Runtime.Serialization.SerializationInfo info,
			System.Runtime.Serialization.StreamingContext context)
			: base(info, context)
		{
			// The base constructor restores inherited state first; this class's own part is then
			// read through the helper, which is given this class's type.
			Serialization.DeSerialize(this, info, context, typeof(QuadrantWidget));
		}
	
		[System.Security.Permissions.SecurityPermissionAttribute(System.Security.Permissions.SecurityAction.Demand,
			SerializationFormatter=true)]
		public override void GetObjectData(System.Runtime.Serialization.SerializationInfo info,
			System.Runtime.Serialization.StreamingContext context)
		{
			base.GetObjectData(info, context);
			// Same order as the deserializing constructor: base state is written first, then this
			// class's part.
			Serialization.Serialize(this, info, context, typeof(QuadrantWidget));
		}
		
		#endregion
		
		#region Cosmetics
		
		public override string Name
		{
			get { return "Quadrant";			}
		}
				
		public bool ShowLabels
		{
			get { return _showLabels;			}
			set { _showLabels = value;			}
		}
				
		public FontInfo Font
		{
			get { return _font;					}
			set
			{
				// Rejecting null means _font is null only until a font is first assigned.
				if (value == null)
					throw new ArgumentNullException();
					
				_font = value;
			}
		}
		
		#endregion
		
		#region Common/Operations
				
		public override string ToolTip(Point cursor)
		{
			// Double.MinValue is the no-hit result of HitTestIndex; any other value is the level
			// under the cursor, shown in the value axis format.
			double curVal = HitTestIndex(cursor, Widget.DefaultHitRadius, false);
			
			if (curVal != Double.MinValue)
			{
				return string.Format("{0}\r\nValue: {1}", Name, curVal.ToString(ValueAxis.FormatString));
			}
			else
				return Name;
		}
		
		public override void OnUpdateHandlePositions()
		{
			object high = null;
			object low = null;
		
			DataSet ds = DataSet;
			// Both columns start as the widget's column. For an interval set plotted on Close, the
			// scan switches to High and Low, so the levels span each bar's full range rather than
			// closes only.
			int highCol = DataColumn;
			int lowCol = DataColumn;
			
			// Picky-deal for interval ds
			if (ds is IntervalDataSet && highCol == IntervalCol.Close)
			{
				highCol = IntervalCol.High;
				lowCol = IntervalCol.Low;
			}
			
			// Find max and min
			for (int i=_startIndex; i<_endIndex; i++)
			{
				// Null cells are skipped, so gaps in the data do not affect the extremes.
				object newHigh = ds[i, highCol];
				object newLow = ds[i, lowCol];
				
				if (newHigh != null)
				{
					// We're looking for highest high, so "<" for this test
					if (high == null || (double) high < (double) newHigh)
						high = newHigh;
				}
				
				if (newLow != null)
				{
					// We're looking for lowest low, so ">"
					if (low == null || (double) low > (double) newLow)
						low = newLow;
				}
			}
			
			// We need to have clean data for the widget, and for the axis
			// to fit itself, if auto-fit is on
			if (high != null)
			{
				// The extremes are stored only when at least one high was found. Both points are
				// then put at the midpoint: high 20 and low 10 give a Y of 15.
				_maxVal = (double) high;
				_minVal = (double) low;
				
				_start.Y = (_maxVal + _minVal)/2;
				_end.Y = _start.Y;
			}
		}

		// Used by HitTest to check if the cursor is close to our widget
		public override bool HitTest(Point testPoint, int hitRadius, bool selected)
		{
			return HitTestIndex(testPoint, hitRadius, selected) != Double.MinValue;
		}		
		
		public double HitTestIndex(Point testPoint, int hitRadius, bool selected)
		{
			PrepareData();

			// The span runs between the screen x of both points and is widened to the pane edge on
			// each side that is set to extend.
			int x0 = TimeAxis.TransformTime(_start.X);
			int x1 = TimeAxis.TransformTime(_end.X);
			
			if (ExtendBackward && x0 > TimeAxis.PhysicalLeft)
				x0 = TimeAxis.PhysicalLeft;
				
			if (ExtendForward && x1 < TimeAxis.PhysicalRight)
				x1 = TimeAxis.PhysicalRight;
			
			// For each level
			for (int i=0; i<=4; i++)
			{
				// Level i runs from min at i = 0 to max at i = 4: with min 10 and max 20 the
				// levels are 10, 12.5, 15, 17.5 and 20. The first level within hitRadius wins, and
				// its value is returned.
				double curVal = ((4-i) * _minVal + i * _maxVal)/4.0;
				int y0 = ValueAxis.TransformValue(curVal);
				
				if (Geometry.PointNearHLine(x0, x1, y0, testPoint, hitRadius))
					return curVal;
			}
			
			return Double.MinValue;
		}
														
		#endregion
		
		#region Widget Drawing
		
		protected override void OnPaint(DrawInfo di)
		{
			Graphics g = di.Graphics;
			// Anti-aliasing is on for the levels and is reset to None after the pens and font are
			// disposed.
			g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;
			
			using (Pen curPen = di.CreatePen(Pen))
			{
				using (Font curFont = di.CreateFont(Font))
				{
					using (Brush fontBrush = new SolidBrush(curPen.Color))
					{
						using (Pen maxPen = di.CreatePen(Pen))
						{
							// A second pen with a 3-3 dash marks the middle level (i == 2), which
							// is the average of max and min.
							maxPen.DashPattern = new float[] {3, 3};
			
							// Prepare the data
							PrepareData();
	
							int x0 = TimeAxis.TransformTime(_start.X);
							int x1 = TimeAxis.TransformTime(_end.X);
							
							if (ExtendBackward && x0 > TimeAxis.PhysicalLeft)
								x0 = TimeAxis.PhysicalLeft;
								
							if (ExtendForward && x1 < TimeAxis.PhysicalRight)
								x1 = TimeAxis.PhysicalRight;
							
							// For each level
							for (int i=0; i<=4; i++)
							{
								double curVal = ((4-i) * _minVal + i * _maxVal)/4.0;
								int y0 = ValueAxis.TransformValue(curVal);
								
								DrawLine(di, curVal, (i == 2 ? maxPen : curPen), curFont, fontBrush);
							}
						}
						
					}
				}
			}
			
			g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.None;
		}		
		
		/// <summary>
		/// Does the actual drawing of widget
		/// </summary>
		private void DrawLine(DrawInfo di, double yVirt, Pen p, Font curFont, Brush fontBrush)
		{
			// Compute devices points
			int x0 = TimeAxis.TransformTime(_start.X);
			int x1 = TimeAxis.TransformTime(_end.X);
			// The ends are ordered with Min and Max before extending, so the extension works
			// whichever point is later.
			int xLeft = Math.Min(x0, x1);
			int xRight = Math.Max(x0, x1);
			int y0 = ValueAxis.TransformValue(yVirt);
			
			// Text labels, if applicable
			if (_showLabels)
			{
				StringFormat sf = new StringFormat();
				
				// The label position comes from the unextended ends, before xLeft and xRight are
				// pushed out to the pane edges.
				int xText = Geometry.LabelPosition(sf, x0, x1, ExtendBackward, ExtendForward, "");
				
				di.DrawString(yVirt.ToString(ValueAxis.FormatString), curFont,
					fontBrush, xText, y0, sf, this.Pane.BackColor);
			}
			
			// Check for Ext animations
			if (ExtendBackward && xLeft > TimeAxis.PhysicalLeft)
				xLeft = TimeAxis.PhysicalLeft;
				
			if (ExtendForward && xRight < TimeAxis.PhysicalRight)
				xRight = TimeAxis.PhysicalRight;
			
			// Draw
			di.Graphics.DrawLine(p, xLeft, y0, xRight, y0);
		}
		
		#endregion

		#region Settings
		
		public override object GetFactoryDefaultSetting(BelbeNix.BullCharts.Common.Setting setting)
		{
			// Quadrant levels default to not snapping; every other setting falls back to the base
			// class.
			if (setting == BelbeNix.BullCharts.Common.Setting.AlwaysSnap)
				return false;
			
			return base.GetFactoryDefaultSetting (setting);
		}
		
		#endregion

	}
}
