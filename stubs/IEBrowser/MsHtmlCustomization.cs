// Stand-in for the MsHtmlCustomization interop (the IDocHostUIHandler host interface of the IE
// browser): the types the browser windows name, and the handler calls the stand-in browser
// makes (context menu on right click, accelerator on key down, UI update after a change).
using System;

namespace MsHtmlCustomization
{
	public interface IDocHostUIHandler
	{
		void ShowContextMenu(uint dwContext, ref tagPOINT pPoint, object pCommandTarget, object HTMLTagElement);
		void TranslateAccelerator(ref tagMSG lpMsg, ref Guid pguidCmdGroup, uint nCmdID);
		void UpdateUI();
	}

	public interface ICustomDoc
	{
		void SetUIHandler(IDocHostUIHandler pUIHandler);
	}

	public interface IDataObject { }
	public interface IDropTarget { }
	public interface IOleCommandTarget { }
	public interface IOleInPlaceActiveObject { }
	public interface IOleInPlaceFrame { }
	public interface IOleInPlaceUIWindow { }

	public struct _DOCHOSTUIINFO { }
	public struct tagRECT { }

	public struct tagPOINT
	{
		public int x;
		public int y;
	}

	public struct tagMSG
	{
		public uint message;
		public uint wParam;
	}
}
