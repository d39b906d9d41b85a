using System;
using System.Collections;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Runtime.Serialization;
using System.Security.Permissions;
using System.Windows.Forms;

using BelbeNix.BullCharts.Common;
using BelbeNix.Data;
using BelbeNix.Utils;

namespace BelbeNix.Charts.Widgets
{
	/// <summary>
	/// Provides storage and drawing for swing lines.
	/// </summary>
	[Serializable]
	public class SwingLineWidget : Widget, ISerializable, ICloneable, IPropertySwingLine, IPropertyLabels
	{
	
		private int _labelType;
		private FontInfo _font;
		private bool _showLabels;
		
		/// <summary>
		/// Serializable collection of clickpoints (x-Axis,y-Axis)
		/// </summary>
		protected ArrayList _points;
		/// <summary>
		/// Holds the state of the swingline during runtime, if the swingline is completed or not
		/// </summary>
		[NonSerialized]
		private bool _drawingCompleted;
		/// <summary>
		/// -1 means no handle is confirmed yet; FinaliseWidget then treats the line as having too
		/// few points.
		/// </summary>
		[NonSerialized]
		private int _lastConfirmedHandle = -1;
	
		/// <summary>
		/// Initialise a new instance.
		/// </summary>
		public SwingLineWidget() : base()
		{
			_points = new ArrayList();
		}

		/// <summary>
		/// Deserialize a swing-line.
		/// </summary>
		/// <param name="info"></param>
		/// <param name="context"></param>
		protected SwingLineWidget(SerializationInfo info, StreamingContext context) : base(info, context)
		{
			// Restore our fields
			Serialization.DeSerialize(this, info, context, typeof(SwingLineWidget));
			// A loaded line is always treated as finished, because the in-progress flag is not
			// serialized.
			_drawingCompleted = true;
		}

		/// <summary>
		/// Serialize a swing-line.
		/// </summary>
		/// <param name="info"></param>
		/// <param name="context"></param>
		[SecurityPermissionAttribute(SecurityAction.Demand, SerializationFormatter=true)]
		public override void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			base.GetObjectData(info, context);

			// Serialize our fields
			Serialization.Serialize(this, info, context, typeof(SwingLineWidget));
		}

		#region Properties
		/// <summary>
		/// Gets the number of handles that this widget requires.
		/// </summary>
		public override int Handles
		{
			get { return _points.Count; }
		}

		/// <summary>
		/// Gets the total number of handles of this swing line.
		/// </summary>
		public int TotalHandles
		{
			get { return Handles; }
		}
		/// <summary>
		/// Gets or Sets how we will be drawing our labels for this line
		/// </summary>
		public int LabelType
		{
			get{ return _labelType; }
			set{ _labelType= value; }
		}

		/// <summary>
		/// Implements the IPropertyLabels interface to set the font
		/// </summary>
		public FontInfo Font
		{
			get { return _font; }
			set
			{
				if (value == null)
				{
					throw new ArgumentNullException();
				}
				_font = value;
			}
		}

		/// <summary>
		/// Implements the IPropertyLabels interface to set weither or not the labels show
		/// </summary>
		public bool ShowLabels
		{
			get { return _showLabels; }
			set { _showLabels = value; }
		}

		/// <summary>
		/// Gets the VirtualPoint of where the swing line has been called to start from (Static)
		/// </summary>
		public VirtualPoint Start
		{
			get
			{
				if (_points.Count > 0)
					return (VirtualPoint) _points[0];
				return null;
			}
			
		}

		/// <summary>
		/// Gets the VirtualPoint of where the swing line has been called to end at (Dynamic)
		/// </summary>
		public VirtualPoint End
		{
			get
			{
				if (_points.Count > 0)
					return (VirtualPoint) _points[_points.Count - 1];
				return null;
			}
		}

		/// <summary>
		/// Name of the type of object.
		/// </summary>
		public override string Name
		{
			get { return "Swing Trendline"; }
		}

		/// <summary>
		/// Gets/Sets the state of the drawing, if it is done or not.
		/// </summary>
		public bool DrawingCompleted
		{
			get { return _drawingCompleted; }
			set { _drawingCompleted = value; }
		}

		/// <summary>
		/// Must be at least the number of points required for a preplacement preview to be drawn.
		/// </summary>
		public override int PrePlaceRequired
		{
			get
			{
				return 2;
			}
		}

		/// <summary>
		/// Gets the virtual points of this swingline
		/// </summary>
		public override VirtualPoint[] VirtualPoints
		{
			get
			{
				VirtualPoint[] points = new VirtualPoint[_points.Count];
				_points.CopyTo(points);
				return points;
			}
		}
		#endregion

		#region Methods

		/// <summary>
		/// Adds a handle to our swingline to prevent interaction with just the start and end point
		/// </summary>
		/// <param name="point">The vitual point to add</param>
		/// <returns>The index that this point has been added at</returns>
		public int AddHandle( VirtualPoint point )
		{
			_points.Add(point);
			// Handle names are numbered from 1, matching the position of the point after the add.
			point.Name = "Anchor #" + _points.Count.ToString();
			return _points.Count - 1;
		}

		/// <summary>
		/// Sets the parameters for the line as it is placed onto the chart
		/// </summary>
		/// <param name="points">A pre-filled list of virtual points to confirm</param>
		/// <returns>The index of the last handle of the pre-filled list of points, -1 on failure</returns>
		public override int PlaceOnPane(VirtualPoint[] points)
		{
			_points.Clear();
			int handleCount = 1;
			foreach (VirtualPoint point in points)
			{
				_points.Add( new VirtualPoint(point, "Anchor #" + handleCount.ToString()));
				++handleCount;
			}
			// Returns -1 when the array is empty.
			return _points.Count - 1;
		}

		/// <summary>
		/// Move the widget by a specified amount.
		/// </summary>
		/// <param name="deltaX"></param>
		/// <param name="deltaY"></param>
		public override void NudgeWidget(int deltaX, int deltaY)
		{
			foreach (VirtualPoint point in _points)
			{
				point.NudgeLeftRight(deltaX, TimeAxis);
				point.NudgeUpDown(deltaY, ValueAxis);
			}
		}


		
		/// <summary>
		/// Sets the anchor position for the whole object, dragging.
		/// </summary>
		public override void SetAnchor()
		{
			foreach (VirtualPoint point in _points)
			{
				point.SetAnchor();
			}
		}

		/// <summary>
		/// Drags the whole object. Start was anchored before this was called
		/// </summary>
		public override void MoveFromAnchor(int deltaX, int deltaY)
		{
			foreach (VirtualPoint point in _points)
			{
				point.MoveXFromAnchor( deltaX, TimeAxis );
				point.MoveYFromAnchor( deltaY, ValueAxis );
			}
		}

		/// <summary>
		/// Move a handle relative to the anchored position.
		/// </summary>
		/// <param name="handleIndex"></param>
		/// <param name="deltaX"></param>
		/// <param name="deltaY"></param>

		public override void MoveHandleFromAnchor(int handleIndex, int deltaX, int deltaY)
		{			
			// Indexes outside the range are ignored silently, not rejected.
			if(handleIndex > -1 && handleIndex < Handles)
			{
				((VirtualPoint) _points[handleIndex]).MoveXFromAnchor( deltaX, TimeAxis );
				((VirtualPoint) _points[handleIndex]).MoveYFromAnchor( deltaY, ValueAxis );
			}		
		}

		/// <summary>
		/// Sets the handle points to the required virtual point locations
		/// </summary>
		/// <param name="date">The required X location in time</param>
		/// <param name="value">The required Y location is value</param>
		/// <param name="handle">The handle to edit, must not be bigger than the amount of handles - 1</param>
		public override void MoveHandleTo( int handle, DateTime date, double value )
		{
			if (handle > -1 && handle < Handles)
			{
				VirtualPoint virtualPoint = (VirtualPoint)_points[handle];
				virtualPoint.X = date;
				virtualPoint.Y = value;
			}
		}

		/// <summary>
		/// Defines the cursor to be shown for a given handle.
		/// </summary>
		/// <param name="handle"></param>
		/// <returns></returns>
		public override Cursor HandleCursor( int handle )
		{
			// With snapping on, the cursor shows horizontal movement only.
			if(AlwaysSnap)
				return Cursors.SizeWE;
			
			return Cursors.SizeAll;
		}

		/// <summary>
		/// Gets the virtual position of the handle.
		/// </summary>
		/// <param name="handleIndex">Index of the handle based on 0.</param>
		/// <returns></returns>
		public override DatePrice HandleVirtualPos( int handleIndex )
		{
			if(handleIndex > -1 && handleIndex < Handles)
				return ((VirtualPoint) _points[handleIndex] ).DatePrice;
			return DatePrice.Empty;
		}


		#endregion

		#region Hit Testing
		/// <summary>
		/// Tests a point to see if it is close enough to this swing line's drawn position for
		/// the user to interact with it.
		/// </summary>
		/// <param name="testPoint">The test point, in pane coordinates.</param>
		/// <param name="hitRadius">The maximum number of logical units that testPoint
		/// can be from this line's drawn position yet still be considered to be 'on'
		/// the line. eg. if the hit radius is 4, any point
		/// within 4 pixels (up or down or left or right) will be counted as a hit.</param>
		/// <param name="selected">Whether this bar is currently selected.</param>
		/// <returns>True if the testPoint is considered to be 'on' this drawing for the purposes
		/// of clicking and dragging etc., or false otherwise.</returns>
		public override bool HitTest(Point testPoint, int hitRadius, bool selected)
		{
			Point previousPoint = Point.Empty;
			// At least one point is needed, because _points[0] is read with no count check; with
			// one point no segment exists and nothing is hit.
			Point point = GetPosition((VirtualPoint) _points[0]);
			for (int i = 1; i < _points.Count; ++i)
			{
				previousPoint = point;
				point = GetPosition((VirtualPoint) _points[i]);

				if (Geometry.PointNearLine( previousPoint, point, testPoint, hitRadius, false, false ))
						return true;
			}	 
			
			return false;
		}
		/// <summary>
		/// Marks the last placed handle as confirmed.
		/// This is used when placing a point for a swing line during the drawing stage
		/// </summary>
		public void ConfirmLastHandle()
		{
			if(_points.Count > 0)
			_lastConfirmedHandle = _points.Count - 1;
		}

		/// <summary>
		/// Removes unconfirmed handles from the handles list and finalises the line preplacement
		/// </summary>
		public void FinaliseWidget()
		{
			// require at least 2 points
			if(_lastConfirmedHandle <= 0)
			{
				_points.Clear();
				return;
			}

			// Unconfirmed trailing preview points are removed, so the confirmed point becomes the
			// last one.
			while(_points.Count > _lastConfirmedHandle + 1)
				_points.RemoveAt(_lastConfirmedHandle + 1);
		}
		/// <summary>
		/// Gets the text shown as a tooltip to identify the object.
		/// </summary>
		/// <param name="cursor">The cursor position, in pixels.</param>
		/// <returns>The tool-tip, or string.Empty for no tip, or null to defer
		/// to the default tip (which is the name of the object?)</returns>
		public override string ToolTip(Point cursor)
		{
			Point  previousPoint = Point.Empty;
			Point  point = GetPosition((VirtualPoint) _points[0]);
			bool hit = false;
			int  i ;
			
			// top-left and bottom right are supplied.
			for (i = 1; i < _points.Count; ++i)
			{
				previousPoint = point;
				point = GetPosition((VirtualPoint) _points[i]);

				if (Geometry.PointNearLine( previousPoint, point, cursor, Widget.DefaultHitRadius, false, false ))
				{
					hit = true;
					break;
				}
			}	 

			// Away from every segment, the tooltip is only the name.
			if (!hit)
				return this.Name;

			// i is the first segment hit, so the figures describe that one swing, numbered from 1.
			VirtualPoint vp1 = (VirtualPoint) _points[i-1];
			VirtualPoint vp2 = (VirtualPoint) _points[i];

			int bars	= this.TimeAxis.TicksBetween( vp1.X, vp2.X, TimeDelta.Bars );
			int days	= this.TimeAxis.TicksBetween( vp1.X, vp2.X, TimeDelta.Calendar );
			double delta		= vp2.Y - vp1.Y;

			string s = this.Name + " #" + i.ToString() + "\r\n";
			
			s += string.Format("Cursor: {0} \r\n", this.ValueAxis.TransformPosition( cursor.Y ).ToString( this.ValueAxis.FormatString));
			s += string.Format("Date: {0} \r\n\r\n", this.TimeAxis.TransformPosition( cursor.X ).ToString( this.TimeAxis.FormatString));
			

			s += string.Format("Start: {0} at {1}\r\n", vp1.X.ToString( this.TimeAxis.FormatString), vp1.Y.ToString(ValueAxis.FormatString));
			s += string.Format("End: {0} at {1}\r\n", vp2.X.ToString( this.TimeAxis.FormatString), vp2.Y.ToString(ValueAxis.FormatString));
			s += "\r\n";
			s += "Bars: " + bars.ToString() + "\r\n";

			if (TimeAxis.Period == Period.Days)
				s +=  "Calendar days: " + days.ToString()  + "\r\n";
			
			s += "Change: " + delta.ToString( this.ValueAxis.FormatString ) + "\r\n";

			// Skipped for a zero start price, which would divide by zero, and for no change.
			if(vp1.Y != 0.0 && delta != 0.0)
			{
				double percentchange	= delta / vp1.Y;
				s += "% Change: " + percentchange.ToString("P") + "\r\n";
				
				if(bars > 0)
				{
					double gradient		= delta / bars;
					s += "Gradient: " + gradient.ToString("N4") + "/bar\r\n";

					// add the annual change where available

					// calculate number of years
					bool bUseCalendar = true;
					double years = 0.0;
					PeriodUnit pu	= PeriodInfo.GetUnit( this.TimeAxis.Period );
					int pq			= PeriodInfo.GetQuantity( this.TimeAxis.Period );

					// second to week
					switch(pu)
					{
						case PeriodUnit.Second:
						case PeriodUnit.Minute:
						case PeriodUnit.Hour:
							bUseCalendar = false;
							break;
						case PeriodUnit.Day:
							// Daily charts use calendar days; other periods convert bar count
							// times period size. Example: 26 bars of 2-week periods make 1.0 year.
							years = (double) days / 365.25;
							break;
						case PeriodUnit.Week:
							years = (double) (bars * pq) / 52.0;
							break;
						case PeriodUnit.Month:
							years = (double) (bars * pq) / 12.0;
							break;
						case PeriodUnit.Year:
							years = (double) bars * pq;
							break;
						default:
							bUseCalendar = false;
							break;
					}

					// only report percent change for positive starting points
					if(bUseCalendar && years > 0 )  
					{
						// Compound annual rate. Example: 10 to 12.1 over 2 years gives (1.21)^0.5
						// - 1 = 10%. A negative price ratio gives NaN.
						double annualPercentChange	= Math.Pow( vp2.Y / vp1.Y, 1/years ) - 1;
						s += "% Annual change: " + annualPercentChange.ToString("P") + "\r\n";
					}
				}
			}

			// added angle calculation
			if (vp1.X != vp2.X || vp1.Y != vp2.Y)
			{
				Point p1 = GetPosition(vp1);
				Point p2 = GetPosition(vp2);
				// Screen Y is flipped, so a line rising on screen has a positive angle.
				double aOff = Math.Atan2( (double) (p1.Y - p2.Y), (double) (p2.X -p1.X) ) * 180 / Math.PI;
				s += string.Format("Angle: {0:N1}°\r\n", aOff);
			}

			// Removes the final line break, so the tooltip has no trailing blank line.
			if(s.EndsWith("\r\n"))
				s = s.Substring(0, s.Length - "\r\n".Length );	
			
			return s;
		}
		#endregion

		#region Drawing
		/// <summary>
		/// Implements the actual drawing of this object when Paint has been requested.
		/// </summary>
		/// <param name="di"></param>
		protected override void OnPaint(DrawInfo di)
		{
			Graphics g = di.Graphics;

			g.SmoothingMode = SmoothingMode.AntiAlias;
			using(Pen p = di.CreatePen(Pen))
			{
				Point previousPoint = Point.Empty;
				// Like HitTest, at least one point is required.
				Point  point = GetPosition((VirtualPoint) _points[0]);

				for (int i = 1; i < _points.Count; ++i)
				{
					Font f = di.CreateFont( Font);
					Brush b = di.CreateBrush(Pen.Color);

					previousPoint = point;
					point = GetPosition((VirtualPoint) _points[i]);
					
					// Show Labels if neccissary
					if (_showLabels)
							if(previousPoint.Y < point.Y)
								g.DrawString(getLabel(i), f, b, point);
							else
								g.DrawString(getLabel(i), f, b, new Point(point.X,point.Y - 20));

					// Start Line Draw
					g.DrawLine(p, previousPoint, point);
					f.Dispose();
					b.Dispose();
				}
			}
			g.SmoothingMode = SmoothingMode.None;
		}

		private string getLabel(int num)
		{
			string label = "";
			// If we have labelled more than 26 swings, truncate the values
			// back down to their respective lettered values
			if (_labelType >= 4 && num > 26)
			{
				num = num % 26;
				if (num == 0)
					num = 26;
			}
			switch (_labelType)
			{
				case 0:
					label = "(" + NumberToRoman(num) + ")";
					break;
				case 1:
					label = NumberToRoman(num);
					break;
				case 2:
					label = "(" + num + ")";
					break;
				case 3:
					label = "" + num;
					break;
				case 4:
					// 65 and 97 are the codes of 'A' and 'a', so num 1 gives the first letter.
					label = "(" + NumberToCharater(65 + num - 1) + ")";
					break;
				case 5:
					label = "" + NumberToCharater(65 + num - 1);
					break;
				case 6:
					label = "(" + NumberToCharater(97 + num - 1) + ")";
					break;
				case 7:
					label = "" + NumberToCharater(97 + num - 1);
					break;
				default:
					break;
			}
			return label;
		}

		//Function to convert an int into its alphbetical value
		public string NumberToCharater(int number)
		{
			char c = (char)number;
			return c.ToString();
		}

		//Function to convert an int into its roman numeral equivalent		
		public string NumberToRoman(int number)
		{			
			// 0 gives "N"; values above 3999 cannot be written with these numerals and throw.
			if ((number < 0) || (number > 3999)) 
				throw new ArgumentException("Value must be in the range 0 - 3,999.");
			if (number == 0) 
				return "N";
    
			// The subtractive pairs (CM, XC and so on) are placed so a greedy pass gives standard
			// numerals. Example: 14 gives X then IV.
			int[] values = new int[] {1000, 900, 500, 400, 100, 90, 50, 40, 10, 9, 5, 4, 1};
			string[] numerals = new string[] {"M", "CM", "D", "CD", "C", "XC", "L", "XL", "X", "IX", "V", "IV", "I"};
    
			System.Text.StringBuilder sb = new System.Text.StringBuilder(20);
			// Loop through each of the values to diminish the number
			for (int i = 0; i < 13; i++) 
			    while (number >= values[i]) 
			    {
			        number -= values[i];
			        sb.Append(numerals[i]);
			    }
			return sb.ToString();
		}
				
		#endregion

		#region ICloneable Members

		/// <summary>
		/// Creates an exact duplicate of this widget. Used for copy/paste functionality.
		/// </summary>
		/// <returns></returns>
		public override object Clone()
		{
			SwingLineWidget IL = (SwingLineWidget) this.MemberwiseClone();
			// Each point is copied so moving the copy does not move the original's handles.
			IL._points = new ArrayList();
			foreach (VirtualPoint point in this._points)
			{
				IL._points.Add(new VirtualPoint( point ));
			}
			IL.Pen = this.Pen.Clone();	// Important!
			return IL;
		}

		#endregion
		/// <summary>
		/// Return an array of points same length as WidgetHandleCount with where each
		/// points will need to be when placed.  All points will have been virtualized
		/// from the screen pixel coords.
		/// </summary>
		/// <param name="mouse">Where the user has clicked to PlaceOnPanel this widget</param>
		/// <returns>Returns the array of points WidgetHandleCount long</returns>
		public override Point[] PreplacePoints_For_Copy_Paste(Point mouse)
		{
			Point[] point = new Point[_points.Count];
			// Other handles keep their pixel offsets from the first handle, so the pasted shape
			// matches the original at the current scale.
			point[0] = mouse; // First handle is always where user has clicked

			Point startPoint = GetPosition((VirtualPoint) _points[0]);
			for( int i = 1; i < _points.Count; ++i )
			{
				Point lastChartPoint	= GetPosition((VirtualPoint) _points[i]);
				int diffX = lastChartPoint.X - startPoint.X;  // diff between both points
				int diffY = lastChartPoint.Y - startPoint.Y;

				point[i] = new Point(mouse.X + diffX, mouse.Y + diffY);
			}

			return point;
		}


		/// <summary>
		/// Gets the factory default setting for a particular setting.
		/// </summary>
		/// <param name="setting">The setting for which to retrieve the factory default.</param>
		/// <returns>The factory default value for setting.</returns>
		public override object GetFactoryDefaultSetting(Setting setting)
		{
			switch (setting)
			{			
				case BelbeNix.BullCharts.Common.Setting.ShowLabels:
					return false;
				case BelbeNix.BullCharts.Common.Setting.LabelType:
					return 0;
				default:
					return base.GetFactoryDefaultSetting (setting);
			}
		}

		protected override void LoadDefaults()
		{
			base.LoadDefaults();
			// Only the label style is read from saved defaults; ShowLabels and the font are not
			// loaded here.
			_labelType = (int) Defaults.GetDefault(DefaultsRegKey, DefaultsRegKey, Setting.LabelType, typeof(int), GetFactoryDefaultSetting(Setting.LabelType));
		}
	}
}
