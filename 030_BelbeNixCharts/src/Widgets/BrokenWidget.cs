/*
 * Represents a line study shown as "Unloadable Line Study", and it is built only through
 * deserialization, since its one constructor is the protected serialization one. It has no points
 * and no handles, never reports a hit, paints nothing and ignores every move or nudge. That lets
 * it sit in a chart without being edited.
 */
using System;
using System.Drawing;
using System.Runtime.Serialization;
using System.Windows.Forms;
using BelbeNix.BullCharts.Common;

namespace BelbeNix.Charts.Widgets
{
	
	[Serializable]
	public class BrokenWidget : Widget, ISerializable
	{
		protected BrokenWidget(SerializationInfo info, StreamingContext context) : base(info, context)
		{
		}

		[System.Security.Permissions.SecurityPermission(System.Security.Permissions.SecurityAction.Demand, SerializationFormatter=true)]
		public override void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			// Only the base data is written, because this class has no fields of its own.
			base.GetObjectData (info, context);
		}

		public override string Name {get {return "Unloadable Line Study";}}
	
		public override int PrePlaceRequired {get {return 0;}}
		public override bool CanSnapToData {get {return false;}}
		public override VirtualPoint[] VirtualPoints {get {return null;}}
		public override int PlaceOnPane(VirtualPoint[] points)
		{
			// It cannot be placed on a pane, so placement always throws.
			throw new System.InvalidOperationException();
		}
		
		public override int Handles {get {return 0;}}
		public override bool HitTest(Point testPoint, int hitRadius, bool selected)
		{
			return false;
		}
		public override Cursor HandleCursor(int handle)
		{
			return Cursors.Default;
		}
		public override Point HandlePosition(int handleIndex)
		{
			return Point.Empty;
		}
		public override void NudgeWidget(int deltaX, int deltaY) {}
		public override void MoveHandleFromAnchor(int handleIndex, int deltaX, int deltaY){}
		public override void MoveFromAnchor(int deltaX, int deltaY) {}
		public override void SetAnchor() {}

		protected override void OnPaint(DrawInfo di)
		{

		}

	}
}
