/*
 * Draws a text label for each row of its DataSet in the current index range. Each label is placed
 * at the row's time on the time axis and at its value column on the value axis. The text comes
 * from a text column: a string is used as it is, and a double is formatted with the value axis
 * format string. Vertical placement can follow the data or be pinned near the top or bottom of the
 * pane. Font, alignment and pane mode are edited through the TextPlotInfo that CreatePlotInfo
 * returns.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Runtime.Serialization;

using BelbeNix.Charts.Data;
using BelbeNix.Utils;

namespace BelbeNix.Charts.Widgets
{
	[Serializable]
	public class TextPlot : Plot, ISerializable
	{
		readonly DataSet _dataSet = null;
		readonly int _textCol = -1;
		/// <summary>
		/// Takes the values in PaneVerAlignmentModes: 0 data, 1 top, 2 bottom.
		/// </summary>
		int paneVertAlignMode = 0;
		StringAlignment _horzAlign = StringAlignment.Near;
		StringAlignment _vertAlign = StringAlignment.Near;
		private FontInfo _font = new FontInfo("Arial", 10);

		public TextPlot(DataSet dataSet, int textCol, int posCol)
		{
			this._dataSet = dataSet;
			// The position column goes into the inherited _dataCol, which OnPaint reads for the y
			// value.
			this._dataCol = posCol;
			this._textCol = textCol;
		}

		public override void FlagRequiredColumns(DataSet ds, bool[] columns)
		{
			// Flags nothing when asked about a different data set, since this plot reads only its
			// own.
			if (ds == _dataSet)
			{
				FlagColumn(columns, _dataCol);
				FlagColumn(columns, _textCol);
			}
		}

		#region Serialisation

		/// <summary>Specific Constructor for de-serialisation</summary>
		/// <param name="info"></param>
		/// <param name="context"></param>
		protected TextPlot(SerializationInfo info, StreamingContext context)
			: base(info, context)
		{
			// The base fields are restored first, then the helper fills in the fields declared on
			// TextPlot.
			Serialization.DeSerialize(this, info, context, typeof(TextPlot));
		}

		/// <summary>Serialises an object, or graph of objects with the given root</summary>
		/// <param name="info"></param>
		/// <param name="context"></param>
		[System.Security.Permissions.SecurityPermissionAttribute(System.Security.Permissions.SecurityAction.Demand, SerializationFormatter = true)]
		public override void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			base.GetObjectData(info, context);
			Serialization.Serialize(this, info, context, typeof(TextPlot));
		}

		#endregion


		#region Interaction

		public override DataSet DataSet
		{
			get { return _dataSet; }
		}

		public FontInfo Font
		{
			get { return _font; }
			set { _font = value; }
		}

		public StringAlignment HorzAlignment
		{
			get { return _horzAlign; }
			set { _horzAlign = value; }
		}

		public StringAlignment VertAlignment
		{
			get { return _vertAlign; }
			set { _vertAlign = value; }
		}

		/// <summary>
		/// Values of PaneVerAlignmentMode: at the data value, at the top or at the bottom of the pane.
		/// </summary>
		public sealed class PaneVerAlignmentModes
		{
			public const int Data = 0;
			public const int Top = 1;
			public const int Bottom = 2;
		}

		public int PaneVerAlignmentMode
		{
			get { return paneVertAlignMode; }
			set { paneVertAlignMode = value; }
		}

		public override TitleInfoPointCollection TitleInfo
		{
			// Null, so text plots add no title entries.
			get { return null; }
		}

		#endregion


		#region Paint

		protected override void OnPaint(DrawInfo di)
		{
			Graphics g = di.Graphics;

			string formatString = ValueAxis.FormatString;

			// The data is prepared before any row is read.
			_dataSet.PrepareData();
			using (Brush brush = di.CreateBrush(Pen.Color))
				using (Font font = di.CreateFont(Font))
					using (StringFormat format = new StringFormat())
					{
						format.Alignment = _horzAlign;
						format.LineAlignment = _vertAlign;

						// An out-of-range window draws nothing; returning here still disposes the
						// brush, font and format. For example, _start 0 and _end 5 with only 3
						// rows gives no labels at all.
						if (_start < 0 || _end > _dataSet.Data.Count)
							return;

						for (int i = _start; i < _end; i++)
						{
							DateTime dt = (DateTime)_dataSet[i, _timeCol];

							object val = _dataSet[i, _dataCol];
							object text = _dataSet[i, _textCol];
							// Rows missing either the value or the text are skipped.
							if (val != null && text != null)
							{
								int x = TimeAxis.TransformTime(dt);
								int y = ValueAxis.TransformValue((double)val);

								string textString;
								// Text that is neither a string nor a double is skipped by the
								// continue.
								if (text is string)
									textString = (string)text;
								else if (text is double)
									textString = ((double)text).ToString(formatString);
								else continue;

								// Mode 1 pins y 20 pixels below the top and mode 2 pins it 20
								// pixels above the bottom. Any y at or past the bottom is pulled
								// back the same way. With a draw area from 10 to 200, top mode
								// gives 30 and bottom mode gives 180.
								if (paneVertAlignMode == 1)
									y = Pane.DrawArea.Top + 20;
								else if (paneVertAlignMode == 2)
									y = Pane.DrawArea.Bottom - 20;
								// make sure in area
								if (y >= Pane.DrawArea.Bottom)
									y = Pane.DrawArea.Bottom - 20;

								// x and y are an anchor point, and the format's alignments decide
								// on which side of it the text falls.
								g.DrawString(textString, font, brush, x, y, format);
							}
						}
					}
		}

		#endregion


		#region Hit

		/// <summary>
		/// Always -1, so labels never take part in hit testing.
		/// </summary>
		public override int HitTestIndex(Point testPoint, int hitRadius) { return -1; }

		#endregion


		public override PlotInfo CreatePlotInfo()
		{
			return new TextPlotInfo(this);
		}
	}
}
