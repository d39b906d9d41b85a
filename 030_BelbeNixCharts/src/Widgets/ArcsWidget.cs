/*
 * Draws concentric arcs or full circles centred on the line's end point, one for each visible
 * level. Each radius is that level's percentage of the start-to-end distance. The two points come
 * from BasicLineWidget; this class adds the level collection, the choice between arcs and circles,
 * and a display name that also picks the factory-default levels. In arc mode only the half facing
 * the start point is drawn, and hit testing rejects points on the other half to match.
 * HitTestIndex returns the index of the level hit, or int.MaxValue for the start-to-end line, and
 * both ToolTip and HitTest build on it.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Runtime.Serialization;
using BelbeNix.BullCharts.Common;
using BelbeNix.Utils;

namespace BelbeNix.Charts.Widgets
{
	[Serializable]
	public class ArcsWidget : BasicLineWidget, ISerializable, IPropertyLevels
	{
		LevelCollection _levels;
		bool _circles;
		string _name = "Arcs";

		public ArcsWidget(string name, bool circles, string defTemplateName, LevelCollection defTemplate)
		{
			_name = name;
			_circles = circles;
			_levels = LevelTemplates.GetDefaultTemplate(this, LevelCategory, defTemplateName, defTemplate);
			LoadDefaults();
		}

		protected ArcsWidget(SerializationInfo info, StreamingContext context) : base(info, context)
		{
			Serialization.DeSerialize(this, info, context, typeof(ArcsWidget));
		}
		
		[System.Security.Permissions.SecurityPermission(System.Security.Permissions.SecurityAction.Demand, SerializationFormatter=true)]
		public override void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			base.GetObjectData (info, context);
			Serialization.Serialize(this, info, context, typeof(ArcsWidget));
		}

		public override object Clone()
		{
			ArcsWidget o = (ArcsWidget)base.Clone();
			// The copy gets its own level collection, so editing its levels leaves this widget's
			// levels unchanged.
			o._levels = _levels.Clone();
			return o;
		}

		public override string Name {get {return _name;}}
		public LevelCollection LevelCollection {get {return _levels;} set {_levels = value;}}
		public string LevelName {get {return _circles ? "Circle" : "Arc";}}
		public bool HasNonLevelItems {get{return false;}}
		public LevelCategory LevelCategory {get{return LevelCategory.Percent;}}
		public bool Circles {get{return _circles;} set {_circles = value;}}

		public override string ToolTip(Point cursor)
		{
			int l = HitTestIndex(cursor, DefaultHitRadius, false);
			// int.MaxValue (the guide line) and -1 both fall outside this range, so only a level
			// hit shows a percentage.
			if(l >= 0 && l < _levels.Count)
				return string.Format("{0}\r\nLevel: {1:N1}%", Name, _levels[l].Level);
			return Name;
		}

		public override bool HitTest(Point testPoint, int hitRadius, bool selected)
		{
			return (HitTestIndex(testPoint, hitRadius, selected) != -1);
		}
		public int HitTestIndex(Point testPoint, int hitRadius, bool selected)
		{
			Point p1 = GetPosition(_start);
			Point p2 = GetPosition(_end);

			// In arc mode, a point on the far side of the centre from the start, vertically,
			// cannot touch a drawn arc. It misses at once, even when it lies on the guide line.
			if(!_circles && (p2.Y - testPoint.Y)*(p2.Y-p1.Y) < 0)
				return -1;

			int rad = (int)Geometry.Distance(p1, p2);
			int minusrad = (p1.Y-p2.Y > 0 ? 1 : -1);
			int testdist = (int)Geometry.Distance(p2, testPoint);
			int testd2 = testdist * testdist;
			// The ring test uses squared distances. With rad 200, level 50 and hitRadius 3, the
			// radii are 97 and 103; a point 100 px from the centre gives 10000, which lies between
			// 9409 and 10609, so it hits.
			if(_circles || minusrad * (testPoint.Y - p2.Y) > 0)
			{
				int i = 0;
				foreach(LevelItem item in _levels)
				{
					if(item.Visible)
					{
						double val = item.Level;
						int r1 = (int)(rad * val / 100) - hitRadius;
						int r2 = (int)(rad * val / 100) + hitRadius;
						r1 *= r1;
						r2 *= r2;
						if(r1 <= testd2 && testd2 <= r2)
							return i;
					}
					// The index also counts hidden levels, so it can be used on _levels directly.
					i++;
				}
			}
			if(selected)
			{
				// When the widget is selected, the start-to-end guide line also counts as a hit.
				// It is reported as int.MaxValue so it cannot be mistaken for a level.
				if(Geometry.PointNearLine(p1, p2, testPoint, hitRadius, false, false))
					return int.MaxValue;
			}
			return -1;
		}

		public override void PaintHandles(DrawInfo di)
		{
			Graphics graphics = di.Graphics;
			graphics.SmoothingMode = SmoothingMode.AntiAlias;

			Point p1 = GetPosition(_start);
			Point p2 = GetPosition(_end);

			using (Pen pen = di.CreateHandlePen())
				graphics.DrawLine(pen, p1, p2);
 			graphics.SmoothingMode = SmoothingMode.None;

			base.PaintHandles(di);
		}
		
		protected override void OnPaint(DrawInfo di)
		{
			Graphics graphics = di.Graphics;
			Point p1 = GetPosition(_start);
			Point p2 = GetPosition(_end);
			int rad = (int)Geometry.Distance(p1, p2);
			int d;

			// GDI+ angles run clockwise from the positive X axis. Starting at 0 with a 180-degree
			// sweep draws the lower half, and starting at 180 draws the upper half, so each arc
			// opens toward the start point.
			int sA = _circles || p1.Y > p2.Y ? 0 : 180;
			int eA = _circles ? 360 : 180;

			_levels.UpdateColor(Pen.Color);

			foreach (LevelItem item in _levels)
			{
				if(item.Visible)
				{
					double val = item.Level;
					// This is the diameter of the bounding square, which is centred on the end
					// point. A zero or negative result, as from a zero level or a start equal to
					// the end, draws nothing.
					d = (int)(2 * rad * val / 100);
					if(d > 0)
					{
						using (Pen pen = di.CreatePen(item.Pen))
						{
							graphics.SmoothingMode = SmoothingMode.AntiAlias;
							graphics.DrawArc(pen, p2.X-d/2, p2.Y-d/2, d, d, sA, eA);
							graphics.SmoothingMode = SmoothingMode.None;
						}
					}
				}
			}
		}

		public override object GetFactoryDefaultSetting(Setting setting)
		{
			if(setting == Setting.DefaultLevels)
			{
				// Fibonacci arcs and circles share one level set. Any name not listed gets an
				// empty collection.
				if(_name == "Fibonacci Arcs")
					return new LevelCollection(LevelCollection.MiniFibLevels);
				else if(_name == "Fibonacci Circles")
					return new LevelCollection(LevelCollection.MiniFibLevels);
				else if(_name == "Concentric Circles")
					return new LevelCollection(LevelCollection.QuadLevels, true);
				return new LevelCollection();
			}
			return base.GetFactoryDefaultSetting (setting);
		}

		public override string DefaultsRegKey
		{
			get 
			{
				// Circle widgets keep their saved defaults under a key of their own, separate from
				// arcs.
				return _circles ? "Circles" : base.DefaultsRegKey;
			}
		}
	}
}
