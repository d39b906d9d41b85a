/*
 * Capability interfaces for chart widgets: each exposes one setting or action, such as borders,
 * arrows, extension, opacity, levels or several pens. A widget implements only the ones it
 * supports, and callers can test for them with an is check. IPropertyNoValueScale has no members
 * and serves only as a marker.
 */
using System.Drawing;
using System.Security;
using System.Drawing.Drawing2D;
using System.Xml.Serialization;
using System.Security.Permissions;
using System.Windows.Forms;

using BelbeNix.Data;
using BelbeNix.Utils;
using BelbeNix.Controls;
using BelbeNix.Charts.Data;

using BelbeNix.BullCharts.Common;

namespace BelbeNix.Charts.Widgets
{
#pragma warning disable 0618

	#region IPropertyTextBox

	public interface IPropertyTextBox
	{
		bool ShowBorder { get; set; }

		bool ShowBackground { get; set; }

		System.Drawing.Color BorderColor { get; set;  }

		System.Drawing.Color BackgroundColor { get; set; }
	}

	#endregion

	#region IPairStyle

	public interface IPairColorStyle
	{
		Color FirstColor { get; set; }

		Color SecondColor { get; set; }
	}
	#endregion

	#region IPropertyExtendForward

	public interface IPropertyExtendForward
	{
		bool ExtendForward { get; set; }
	}

	#endregion

	#region IPropertyExtendBackward

	public interface IPropertyExtendBackward
	{
		bool ExtendBackward { get; set; }
	}

	#endregion

	#region IPropertyIncludeStartBar

	public interface IPropertyIncludeStartBar
	{
		bool IncludeStartBar { get; set; }
	}
	#endregion

	#region IPropertyLabels

	public interface IPropertyLabels
	{
		bool ShowLabels { get; set; }

		FontInfo Font { get; set; }
	}
	#endregion

	#region IPropertyBeginArrow

	public interface IPropertyBeginArrow
	{
		bool BeginArrow { get; set; }
	}

	#endregion

	#region IPropertyEndArrow

	public interface IPropertyEndArrow
	{
		bool EndArrow { get; set; }
	}

	#endregion

	#region IPropertyNoValueScale

	/// <summary>
	/// Marks a widget that is not tied to a value scale, so its properties dialog shows no scale choice.
	/// </summary>
	public interface IPropertyNoValueScale
	{
	}

	#endregion

	#region IPropertyFlipHorz

	public interface IPropertyFlipHorz
	{
		void FlipHorizontal();
	}

	#endregion

	#region IPropertyFlipVert

	public interface IPropertyFlipVert
	{
		void FlipVertical();
	}

	#endregion

	#region IPropertyOpacity

	public interface IPropertyOpacity
	{
		int Opacity { get; set; }
	}

	#endregion

	#region IPropertyLevels

	public interface IPropertyLevels
	{
		string LevelName { get; }

		LevelCollection LevelCollection { get; set; }

		bool HasNonLevelItems { get; }

		/// <summary>
		/// LevelCategory is one of Percent, Fixed or Ratio.
		/// </summary>
		LevelCategory LevelCategory { get; }
	}

	#endregion

	#region IPropertyMultiPen

	/// <summary>
	/// WormaldTriangleWidget implements this with three pens; its Pens setter throws
	/// ArgumentException for an array of another length, and PenName returns an empty string for
	/// any index but 0, 1 or 2.
	/// </summary>
	public interface IPropertyMultiPen
	{
		PenInfo[] Pens { get; set; }

		string PenName(int i);

	}

	#endregion

	#region IPropertyMultiPane

	public interface IPropertyMultiPane
	{
		bool MultiPane { get; set; }

		void OnPaintMultiPane(DrawInfo di);
	}

	#endregion

	#region IPropertyTickType

	public interface IPropertyTickType
	{
		/// <summary>
		/// TimeDelta is Bars, Calendar or Month, the same unit that ITimeAxis.AddTicks and
		/// TicksBetween take.
		/// </summary>
		TimeDelta TickType { get; set; }
	}

	#endregion

	#region IPropertyRotate45
	public interface IPropertyRotate45
	{
		Point Rotate45(int handleIndex, Point point);	// snap a retracement or all to a 45 degree multiple
	}

	#endregion

	#region IPropertySwingLine

	/// <summary>
	/// Lets a caller add handles one VirtualPoint at a time, read how many exist, confirm the last
	/// one and finalise the widget; DrawingCompleted is settable so the finished state can be
	/// recorded.
	/// </summary>
	public interface IPropertySwingLine
	{
		bool DrawingCompleted { get; set; }

		int TotalHandles { get; }

		int AddHandle(VirtualPoint point);

		void ConfirmLastHandle();

		void FinaliseWidget();
	}
	#endregion
}
