/*
 * Draws a fan of lines from the leftmost of two points, one for each visible level in a percentage
 * LevelCollection, each aimed at a point on the vertical through the rightmost point. HitTestIndex
 * and OnPaint compute the same fan endpoints, and ToolTip and HitTest both go through
 * HitTestIndex. The display name given at construction also selects the factory-default levels and
 * the defaults key, so one class serves several named fan tools.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using System.Runtime.Serialization;
using System.Security.Permissions;

using BelbeNix.Utils;

namespace BelbeNix.Charts.Widgets
{

	[Serializable]
	public class FanWidget : BasicLineWidget, ISerializable, IPropertyLevels, IPropertyExtendForward
	{

		#region Fields

		/// <summary>
		/// Display name; it also decides the defaults key and which built-in level set
		/// GetFactoryDefaultSetting returns.
		/// </summary>
		string _name = "Fans";

		LevelCollection _levels;

		bool _extendForward = false;

		#endregion

		#region Constructors

		public FanWidget(string name, string defTemplateName, LevelCollection defTemplate)
		{
			_name = name;

			// create level collection
			_levels = LevelTemplates.GetDefaultTemplate(this, LevelCategory, defTemplateName, defTemplate);

			// load last used settings
			LoadDefaults();
		}

		protected FanWidget(SerializationInfo info, StreamingContext context)
			:
			base(info, context)
		{
			// Set before DeSerialize runs, so it stays true unless the stream assigns it.
			_extendForward = true;

			Serialization.DeSerialize(this, info, context, typeof(FanWidget));
		}

		[SecurityPermissionAttribute(SecurityAction.Demand, SerializationFormatter = true)]
		public override void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			base.GetObjectData(info, context);
			Serialization.Serialize(this, info, context, typeof(FanWidget));
		}

		#endregion

		#region ICloneable Members

		public override object Clone()
		{
			FanWidget widget = (FanWidget) base.Clone();
			// The level collection is cloned as well, so edits to the copy's levels don't change
			// this widget.
			widget._levels = _levels.Clone();
			return widget;
		}

		#endregion

		#region Widget Members

		public override string Name
		{
			get
			{
				return _name;
			}
		}

		public LevelCollection LevelCollection
		{
			get
			{
				return _levels;
			}
			set
			{
				_levels = value;
			}
		}

		public string LevelName
		{
			get
			{
				return "Fan Line";
			}
		}

		public bool HasNonLevelItems
		{
			get
			{
				return false;
			}
		}

		public LevelCategory LevelCategory
		{
			get
			{
				return LevelCategory.Percent;
			}
		}

		public bool ExtendForward
		{
			get
			{
				return _extendForward;
			}
			set
			{
				_extendForward = value;
			}
		}

		public override string ToolTip(Point cursor)
		{
			int index = HitTestIndex(cursor, DefaultHitRadius, false);

			// The range check also turns away the int.MaxValue baseline hit, which then shows only
			// the name.
			if (index >= 0 && index < _levels.Count)
				return string.Format("{0}\r\nLevel: {1:N1}%", Name, _levels[index].Level);

			return Name;
		}

		public override bool HitTest(Point testPoint, int hitRadius, bool selected)
		{
			return !(HitTestIndex(testPoint, hitRadius, selected) == -1);
		}

		public int HitTestIndex(Point testPoint, int hitRadius, bool selected)
		{
			Point start = GetPosition(_start);
			Point end = GetPosition(_end);
			Point temp;

			// Orders the points so start is the left one; the fan always opens rightward.
			if (end.X < start.X)
			{
				temp = end;
				end = start;
				start = temp;
			}

			// index counts hidden levels too, so it stays aligned with positions in _levels.
			int index = 0;
			foreach (LevelItem level in _levels)
			{
				if (level.Visible)
				{
					double l = level.Level;
					// Interpolates Y between start (0%) and end (100%) at end.X; e.g. start
					// (0,200), end (100,100) and level 50 give (100,150).
					temp = new Point(end.X, (int) (end.Y * l / 100.0 + start.Y * (1.0 - l / 100.0)));
					if (Geometry.PointNearLine(start, temp, testPoint, hitRadius, false, ExtendForward))
						return index;
				}
				++index;
			}

			// When selected, the start-end baseline is also hittable and is reported as
			// int.MaxValue.
			if (selected && Geometry.PointNearLine(start, end, testPoint,
				hitRadius, false, false))
				return int.MaxValue;

			return -1;
		}

		public override void PaintHandles(DrawInfo di)
		{
			Graphics g = di.Graphics;

			bool showLine = true;
			// The baseline handle line is skipped if any level, visible or not, sits at exactly
			// 100, since that fan line already covers it.
			foreach (object o in _levels)
			{
				if (((LevelItem) o).Level == 100)
					showLine = false;
			}

			if (showLine)
			{
				Point start = GetPosition(_start);
				Point end = GetPosition(_end);
				using (Pen pen = di.CreateHandlePen())
					g.DrawLine(pen, start, end);
			}

			base.PaintHandles(di);
		}

		protected override void OnPaint(DrawInfo di)
		{
			Graphics g = di.Graphics;

			Point start = GetPosition(_start);
			Point end = GetPosition(_end);
			Point temp;

			if (end.X < start.X)
			{
				temp = end;
				end = start;
				start = temp;
			}

			// Plot-area bounds that extended rays are carried out to.
			Rectangle bounds = Rectangle.FromLTRB(TimeAxis.PhysicalLeft, ValueAxis.PhysicalTop,
				TimeAxis.PhysicalRight, ValueAxis.PhysicalBottom);

			_levels.UpdateColor(Pen.Color);

			g.SmoothingMode = SmoothingMode.AntiAlias;
			foreach (LevelItem level in _levels)
			{
				if (level.Visible)
				{
					double l = level.Level;
					temp = new Point(end.X, (int) (end.Y * l / 100.0 + start.Y * (1.0 - l / 100.0)));
					if (ExtendForward)
						temp = Geometry.ExtendRayToBoundary(start, temp, bounds);

					using (Pen pen = di.CreatePen(level.Pen))
						g.DrawLine(pen, start, temp);
				}
			}
			g.SmoothingMode = SmoothingMode.None;
		}

		#endregion

		#region Defaults

		public override string DefaultsRegKey
		{
			get
			{
				// Spaces are removed, e.g. "Mini Fibonacci" becomes "MiniFibonacci".
				return _name.Replace(" ", "");
			}
		}

		public override object GetFactoryDefaultSetting(BullCharts.Common.Setting setting)
		{
			switch (setting)
			{
				case BullCharts.Common.Setting.ExtendForward:
					return true;
				case BullCharts.Common.Setting.LevelItems:
					// Built-in levels depend on the display name; any other name gets a
					// LevelCollection built with no arguments.
					if (_name == "Mini Fibonacci")
						return new LevelCollection(LevelCollection.MiniFibLevels);
					else if (_name == "Speed & Resistance Lines")
						return new LevelCollection(LevelCollection.SRLevels);
					else
						return new LevelCollection();

				default:
					return base.GetFactoryDefaultSetting(setting);
			}
		}

		#endregion
	}

}
