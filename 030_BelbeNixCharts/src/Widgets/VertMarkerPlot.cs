using System;
using System.Drawing;
using System.Runtime.Serialization;
using System.Security.Permissions;

using BelbeNix.BullCharts.Common;
using BelbeNix.Charts.Data;
using BelbeNix.Data;
using BelbeNix.Controls;
using BelbeNix.Collections;
using BelbeNix.Utils;

namespace BelbeNix.Charts.Widgets
{
	/// <summary>
	/// Summary description for VertMarkerPlot.
	/// </summary>
	[Serializable]
	public class VertMarkerPlot : Plot , ISerializable, IPropertyMultiPane
	{
		/// <summary>
		/// Draws a vertical line at every visible bar whose condition column holds a non-zero
		/// double; the data set must not be null.
		/// </summary>
		public VertMarkerPlot(FormulaDataSet formulaDataSet, int conditionColumn)
		{
			if ( formulaDataSet == null )
				throw new ArgumentNullException("formulaDataSet");

			_dataSet = formulaDataSet;
			_dataCol = conditionColumn;
		}

		public override void FlagRequiredColumns(DataSet ds, bool[] columns)
		{
			// Only the condition column of this plot's own data set is flagged, so other data sets
			// are left untouched.
			if ( ds == _dataSet )
			{
				FlagColumn(columns, _dataCol);
			}
		}

		//******** Serializable code ********
		/// <summary>
		/// Deserialization constructor.
		/// </summary>
		/// <param name="info"></param>
		/// <param name="context"></param>
		/// <exclude/>
		protected VertMarkerPlot(SerializationInfo info, StreamingContext context) : base(info, context)
		{
			Serialization.DeSerialize(this, info, context, typeof(VertMarkerPlot));
		}

		
		/// <summary>
		/// GetObjectData implementation for ISerializable.
		/// </summary>
		/// <param name="info"></param>
		/// <param name="context"></param>
		/// <exclude/>
		[SecurityPermissionAttribute(SecurityAction.Demand, SerializationFormatter=true)]
		public override void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			base.GetObjectData(info, context);
			Serialization.Serialize(this, info, context, typeof(VertMarkerPlot));
		}
		//***************************

		// for serialization
		private FormulaDataSet _dataSet;

		//***

		public Dash LineStyle
		{
			get
			{
				// A new Dash is built on each read, so changing the returned object does not
				// restyle the pen; assign the property instead.
				return new Dash() { DashPattern = Pen.DashPattern, DashStyle = Pen.DashStyle };
			}
			set
			{
				Pen.DashPattern = value.DashPattern;
				Pen.DashStyle = value.DashStyle;
			}
		}

		//  perhaps this should be a property of the plot info instead
		private string _extraToolTip;
		public string ExtraToolTip
		{
			get { return _extraToolTip; }
			set { _extraToolTip = value; }
		}
		/// <summary>
		/// Holds the date of the last marker drawn in the visible range, used by the tooltip when
		/// the cursor hit test finds no date.
		/// </summary>
		private DateTime lineDateTime;
		public override string ToolTip(Point cursor)
		{
			// Falls back to the last painted marker date only when the hit test returns
			// DateTime.MinValue.
			DateTime lineDate = HitTestDate( cursor );
			string lineDateString = "";

			if(lineDate != DateTime.MinValue)
			{
				lineDateString = lineDate.ToString(this.TimeAxis.FormatString ) + "\r\n";
			}
			else if(lineDateTime != DateTime.MinValue)
				lineDateString = lineDateTime.ToString(this.TimeAxis.FormatString ) + "\r\n";


			// The "<<date>>" token is removed from the heading here because the marker's date is
			// already shown on its own line.
			if(_extraToolTip != null && _extraToolTip.Length > 0)
				return ShortName.Replace( "<<date>>", "") + "\r\n" + lineDateString + _extraToolTip;
			else
				return ShortName.Replace( "<<date>>", "") + "\r\n" + lineDateString + "Vertical Marker";
		}

		public override AxisTagCollection AxisTags
		{
			get { return null; }
		}

		
		private bool _multiPane = false;
		public bool MultiPane
		{
			get
			{
				return _multiPane;
			}
			set
			{
				_multiPane = value;
			}
		}

		public override DataSet DataSet
		{
			get
			{
				return _dataSet;
			}
		}

		public override TitleInfoPointCollection TitleInfo
		{
			get
			{
				return null;
			}
		}

		public override bool IsMarker
		{
			get
			{
				return true;
			}
		}
		protected override void OnPaint( DrawInfo di )
		{
			System.Drawing.Graphics g = di.Graphics;

			// PrepareData runs before Count is read, so an empty result is found only after the
			// data has been prepared.
			_dataSet.PrepareData();
			if ( _dataSet.Count == 0 )
				return;

			// In multi-pane mode OnPaintMultiPane draws the markers instead, so drawing here as
			// well would show each line twice.
			if (this._multiPane == true )
				return;

			int clientTop = this.Pane.DrawArea.Top;
			int clientBottom = this.Pane.DrawArea.Bottom;

			using ( Pen pen = di.CreatePen(Pen ) )
			{
				// Scans only the visible window from _start to _end; _end is exclusive.
				for ( int i = _start; i < _end; i++ )
				{
					if ( MarkerAtIndex(i) )
					{
						DateTime lineDate = (DateTime) _dataSet[i,_timeCol];
						//save for tooltip
						lineDateTime = lineDate;
						int linePos = TimeAxis.TransformTime( lineDate );

						// at this point we have the x pixel position of the line, and the y range to draw the line
						g.DrawLine( pen, linePos, clientTop, linePos, clientBottom );

						if ( this.ShortName.Length > 0 )  //display Date
						{
							//since this is likely to the first plot on the chart, need a stock font
							System.Drawing.Font fontDate  = new Font("Arial", 11, FontStyle.Regular);
							
							// ShortName "left|right" draws the left part to the left of the line
							// and the right part to its right, both at the pane bottom. With "Buy
							// <<date>>|EOD", "Buy 3-Mar-21" ends 2 px left of the line and "EOD"
							// starts 2 px right of it.
							string displayString = ShortName;

							//trade date and eod settlement flags use '|' character to delineate left and right strings
							//if this is not a two-part msg then use [0] field, else test left or right as specified
							string [] subStrings = displayString.Split('|');
							if ( subStrings != null && subStrings.Length >= 1 ) //date or eod msg
							{
								displayString = subStrings[0];
								// The token check ignores case but Replace matches case, so a
								// token such as "<<DATE>>" passes the check yet is left unchanged.
								if ( displayString.ToLower().IndexOf("<<date>>") > -1)
								{	//replace my date marker with the line date
									displayString = displayString.Replace( "<<date>>", lineDate.ToString("d-MMM-yy"));
								}
								SizeF sizeDateText = g.MeasureString( displayString, fontDate );
								g.DrawString( displayString, fontDate, di.CreateBrush(pen.Color), (float) linePos - (sizeDateText.Width+ 2), clientBottom - (sizeDateText.Height + 2), StringFormat.GenericDefault);
							}

							//now handle condition where we have a two-part string where first part is justtified right and second part is left justified
							if ( subStrings != null && subStrings.Length > 1 )
							{
								displayString = subStrings[1];
								if ( displayString.ToLower().IndexOf("<<date>>") > -1)
								{	//replace my date marker with the line date
									displayString = displayString.Replace( "<<date>>", lineDate.ToString("d-MMM-yy"));
								}
								SizeF sizeDateText = g.MeasureString( displayString, fontDate );

								StringFormat sfLeft = StringFormat.GenericDefault; //left justify this part
								sfLeft.Alignment = StringAlignment.Near;
								g.DrawString( displayString, fontDate, di.CreateBrush(pen.Color), (float) linePos + 2, clientBottom - (sizeDateText.Height + 2), sfLeft);
							}
							fontDate.Dispose();
						}
					}
				}
			}
		}

		/// <summary>
		/// Returns the first visible marker bar within hitRadius pixels of the point horizontally,
		/// or -1 when there is none; the vertical position is not tested.
		/// </summary>
		public override int HitTestIndex( Point testPoint, int hitRadius )
		{
			_dataSet.PrepareData();
			if ( _dataSet.Count == 0 )
				return -1;

			int clientTop = this.Pane.DrawArea.Top;
			int clientBottom = this.Pane.DrawArea.Bottom;

			for ( int i = _start; i < _end; i++ )
			{
				if ( MarkerAtIndex(i) )
				{
					DateTime lineDate = (DateTime) _dataSet[i,_timeCol];
					int linePos = TimeAxis.TransformTime( lineDate );

					if ( Math.Abs(testPoint.X - linePos ) <= hitRadius )
						return i;
				}
			}
			return -1;
		}

		/// <summary>
		/// Draws each marker across every pane through DrawMultiPaneVertLine, while the labels are
		/// placed on this plot's own pane.
		/// </summary>
		public void OnPaintMultiPane( DrawInfo di )
		{
			System.Drawing.Graphics g = di.Graphics;

			_dataSet.PrepareData();
			if ( _dataSet.Count == 0 )
				return;

			using ( Pen pen = di.CreatePen(Pen ) )
			{
				for ( int i = _start; i < _end; i++ )
				{
					if ( MarkerAtIndex(i) )
					{
						DateTime lineDate = (DateTime) _dataSet[i,_timeCol];
						//save for tooltip
						lineDateTime = lineDate;
						int linePos = TimeAxis.TransformTime( lineDate );

						// at this point we have the x pixel position of the line, and the y range to draw the line
						DrawMultiPaneVertLine( di, linePos, pen );


						int clientTop = this.Pane.DrawArea.Top;
						int clientBottom = this.Pane.DrawArea.Bottom;

						if ( this.ShortName.Length > 0 )  //display Date
						{
							//check here if date string contains our formula name.
							//if so test to see that prepared code contains formula name $ true
							//if not skip drawing since this date marker is for other formula and not for this
							bool bDrawMe = true;
							// When ShortName contains the formula name, the label is drawn only if
							// the formula script assigns name= followed by that name, with or
							// without a quote. Spaces are removed and the text lowered first, so
							// "Name = X" and "name=x" both match.
							if ( this.ShortName.IndexOf( this._dataSet.FormulaName) > -1 )
							{ //only convert to lower if string contains our formula name (since code always by formula name)
								//must look for both $ var o=Name(false or false) and $Var o = Name(false or false) formats
								string prepCode = _dataSet.Formula.Script.ToLower().Replace(" ", "");
								string testString = "name=" + this._dataSet.FormulaName.ToLower();
								if ( prepCode.IndexOf(testString) == -1 )
								{
									testString = "name=\"" + this._dataSet.FormulaName.ToLower();
									if ( prepCode.IndexOf(testString) == -1 )
										bDrawMe = false;
								}
							}
							// Skipping here also skips the labels for the rest of this bar; the
							// vertical line has already been drawn.
							if ( bDrawMe == false )
								continue;

							System.Drawing.Font fontDate  = new Font("Arial", 11, FontStyle.Regular);
							
							string displayString = ShortName;
							//trade date and eod settlement flags use '|' character to delineate left and right strings
							//if this is not a two-part msg then use [0] field, else test left or right as specified
							string [] subStrings = displayString.Split('|');
							if ( subStrings != null && subStrings.Length >= 1 ) //date or eod msg
							{
								displayString = subStrings[0];
								if ( displayString.ToLower().IndexOf("<<date>>") > -1)
								{	//replace my date marker with the line date
									displayString = displayString.Replace( "<<date>>", lineDate.ToString("d-MMM-yy"));
								}
								SizeF sizeDateText = g.MeasureString( displayString, fontDate );
								g.DrawString( displayString, fontDate, di.CreateBrush(pen.Color), (float) linePos - (sizeDateText.Width+ 2), clientBottom - (sizeDateText.Height + 2), StringFormat.GenericDefault);
							}

							//now handle condition where we have a two-part string where first part is justtified right and second part is left justified
							if ( subStrings != null && subStrings.Length > 1 )
							{
								displayString = subStrings[1];
								if ( displayString.ToLower().IndexOf("<<date>>") > -1)
								{	//replace my date marker with the line date
									displayString = displayString.Replace( "<<date>>", lineDate.ToString("d-MMM-yy"));
								}
								SizeF sizeDateText = g.MeasureString( displayString, fontDate );

								StringFormat sfLeft = StringFormat.GenericDefault; //left justify this part
								sfLeft.Alignment = StringAlignment.Near;
								g.DrawString( displayString, fontDate, di.CreateBrush(pen.Color), (float) linePos + 2, clientBottom - (sizeDateText.Height + 2), sfLeft);
							}
							fontDate.Dispose();
						}
					}
				}
			}

		}

		public override void PaintHandles(DrawInfo di)
		{
			// Handles sit halfway down the pane, level with the point HandleYPos gives on the
			// value axis.
			int yPos = (this.Pane.DrawArea.Top + this.Pane.DrawArea.Bottom )/2;

			for ( int i = _start; i < _end; i++ )
			{
				if ( MarkerAtIndex(i) )
				{
					DateTime lineDate = (DateTime) _dataSet[i,_timeCol];
					int linePos = TimeAxis.TransformTime( lineDate );

					PaintHandle(di, new Point(linePos, yPos));
				}
			}
		}

		public override PlotInfo CreatePlotInfo()
		{
			return new VertMarkerPlotInfo(this);
		}

		protected override Range GetValueRange(int startIndex, int endIndex)
		{
			// no need to calculate anything
			return null;
		}

		private bool MarkerAtIndex( int index )
		{
			object o = _dataSet[index, _dataCol];
			// Anything that is not a double, such as a null or a missing value, means no marker;
			// so does exactly 0.0.
			if (  ( ! ( o is double ) ) || ((double) o ) == 0.0)
				return false;
			return true;
		}
		protected override double HandleYPos(DataSet dataSet, int index)
		{
			// Handles are centred on the value axis because a marker has no price value of its
			// own.
			return (ValueAxis.MinValue + ValueAxis.MaxValue)/2;  // middle of chart
		}

		public override object GetFactoryDefaultSetting(Setting setting)
		{
			// Setting.None defaults to true; every other setting uses the base class default.
			if ( setting == Setting.None )
				return true;
			return base.GetFactoryDefaultSetting( setting );
		}
	}
}
