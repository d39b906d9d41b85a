/*
 * Supplies shared cursors from one lazily created instance. The zoom-in and zoom-out cursors are
 * read from embedded .cur resources, and the move cursor is built by drawing an embedded bitmap
 * beside the system arrow. Two settable slots, Widget and BeforeSplitter, start as the default
 * cursor. The constructor loads everything, so the first read of Default does all the work.
 */
using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using BelbeNix.Controls;

namespace BelbeNix.Charts
{
	public class CursorManager : IDisposable
	{
		private static CursorManager _default;

		private Cursor _curZoomIn, _curZoomOut, _curMove, _curWidget, _curBeforeSplitter;

		public static CursorManager Default
		{
			get
			{
				// Double-checked creation: the second null test inside the lock stops two threads
				// that both passed the first test from building two instances.
				if(_default == null)
				{
					lock(typeof(CursorManager))
					{
						if(_default == null)
						{
							_default = new CursorManager();
						}
					}
				}
				return _default;
			}
		}

		private CursorManager()
		{
			//load zoom cursors
			using(Stream stream = GetType().Assembly.
									GetManifestResourceStream("BelbeNix.Charts.Cursors.ZoomIn.cur"))
			{
				_curZoomIn = new Cursor(stream);
			}
			using(Stream stream = GetType().Assembly.
									GetManifestResourceStream("BelbeNix.Charts.Cursors.ZoomOut.cur"))
			{
				_curZoomOut = new Cursor(stream);
			}
			
			//load move cursor
			CreateMoveCursor();

			//set default
			_curWidget = Cursors.Default;
			_curBeforeSplitter = Cursors.Default;
		}

		//implement dispose to release resources
		public void Dispose()
		{
			// Releases only the cursors created here; Widget and BeforeSplitter hold system
			// cursors or cursors assigned from outside.
			_curZoomIn.Dispose();
			_curZoomOut.Dispose();
			_curMove.Dispose();
		}

		public Cursor ZoomIn
		{
			get { return _curZoomIn; }
		}

		public Cursor ZoomOut
		{
			get { return _curZoomOut; }
		}

		public Cursor Move
		{
			get { return _curMove; }
		}

		public Cursor Widget
		{
			get { return _curWidget; }
			set { _curWidget = value; }
		}

		public Cursor BeforeSplitter
		{
			get { return _curBeforeSplitter; }
			set 
			{ 
				// Assigning HSplit is ignored, so the stored cursor keeps its previous value.
				if ( value != Cursors.HSplit )
				{
					_curBeforeSplitter = value; 
				}
			}
		}
#region "Create Cursor"
          /// <summary>
          /// SizeNESW is the fallback cursor. It stays in place on Win32Windows platforms, under Mono
          /// on Unix (whose Icon.FromHandle cannot read a cursor handle), or if building the
          /// composite cursor fails.
          /// </summary>
          public void CreateMoveCursor()
          {
       	    _curMove = Cursors.SizeNESW;
               if (System.Environment.OSVersion.Platform == PlatformID.Win32Windows || System.Environment.OSVersion.Platform == PlatformID.Unix)
               {
               	return;
               }
               try 
               {
               	Cursor cursor = Cursors.Arrow;
               	// The arrow is placed so its hotspot lands on canvas point (32,32); a hotspot at
               	// (1,1) starts the arrow at (31,31), and the bitmap is then drawn at (46,48),
               	// below and to the right.
               	Rectangle rect = new Rectangle(new Point(32, 32), cursor.Size);
               	Point hotSpot = User32.GetHotSpot(cursor);
               	rect.Offset(-hotSpot.X, -hotSpot.Y);               	               	
               	using(Stream stream = GetType().Assembly.GetManifestResourceStream("BelbeNix.Charts.Cursors.Move.bmp"))
               	{
               		using(Bitmap bitmap = new Bitmap(stream))
               		{
               			using(Bitmap canvas = new Bitmap(64, 64))
               			{
               				using(Graphics graphics = Graphics.FromImage(canvas))
								{
									bitmap.MakeTransparent();
									cursor.Draw(graphics, rect);
									graphics.DrawImage(bitmap, 46, 48);
									
									IntPtr handle = canvas.GetHicon();
									_curMove = new Cursor(handle);
								}
               			}
               		}
               	}
               }
               catch {}               
          }
#endregion
	}
}
