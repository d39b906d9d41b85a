// Stand-in for the IE browser ActiveX wrapper (AxInterop.SHDocVw: AxSHDocVw.AxWebBrowser and its
// DWebBrowserEvents2 event types). There is no HTML engine here: the control loads the address
// itself (http, https, file; about:blank), builds an mshtml.HTMLDocumentClass from it, shows the
// page's text in a read-only text box, keeps the travel history and raises the navigation events
// in the order the browser raises them.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Net;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using MsHtmlCustomization;
using mshtml;
using SHDocVw;

namespace AxSHDocVw
{
	public delegate void DWebBrowserEvents2_BeforeNavigate2EventHandler(object sender, DWebBrowserEvents2_BeforeNavigate2Event e);
	public delegate void DWebBrowserEvents2_NavigateComplete2EventHandler(object sender, DWebBrowserEvents2_NavigateComplete2Event e);
	public delegate void DWebBrowserEvents2_DocumentCompleteEventHandler(object sender, DWebBrowserEvents2_DocumentCompleteEvent e);
	public delegate void DWebBrowserEvents2_NavigateErrorEventHandler(object sender, DWebBrowserEvents2_NavigateErrorEvent e);
	public delegate void DWebBrowserEvents2_NewWindow2EventHandler(object sender, DWebBrowserEvents2_NewWindow2Event e);
	public delegate void DWebBrowserEvents2_TitleChangeEventHandler(object sender, DWebBrowserEvents2_TitleChangeEvent e);
	public delegate void DWebBrowserEvents2_ProgressChangeEventHandler(object sender, DWebBrowserEvents2_ProgressChangeEvent e);
	public delegate void DWebBrowserEvents2_WindowClosingEventHandler(object sender, DWebBrowserEvents2_WindowClosingEvent e);

	/// <summary>
	/// The IE control's BeforeNavigate2 event also carries pDisp, flags, targetFrameName, postData
	/// and headers; this stub gives only uRL and cancel.
	/// </summary>
	public class DWebBrowserEvents2_BeforeNavigate2Event
	{
		public object uRL;
		public bool cancel;
		public DWebBrowserEvents2_BeforeNavigate2Event(object uRL) { this.uRL = uRL; }
	}

	public class DWebBrowserEvents2_NavigateComplete2Event
	{
		public object uRL;
		public DWebBrowserEvents2_NavigateComplete2Event(object uRL) { this.uRL = uRL; }
	}

	public class DWebBrowserEvents2_TitleChangeEvent
	{
		public string text;
		public DWebBrowserEvents2_TitleChangeEvent(string text) { this.text = text; }
	}

	public class DWebBrowserEvents2_NewWindow2Event
	{
		public object ppDisp;
	}

	/// <summary>
	/// In the IE control, DocumentComplete hands back pDisp and uRL, and NavigateError also gives
	/// the frame, statusCode and cancel; these stub event classes carry no data at all.
	/// </summary>
	public class DWebBrowserEvents2_DocumentCompleteEvent { }
	public class DWebBrowserEvents2_NavigateErrorEvent { }
	public class DWebBrowserEvents2_ProgressChangeEvent { }
	public class DWebBrowserEvents2_WindowClosingEvent { }

	public class AxWebBrowser : Control, ISupportInitialize
	{
		private readonly TextBox view = new TextBox();
		private readonly List<string> history = new List<string>();
		private readonly List<KeyValuePair<int, HTMLGenericElementClass>> spans = new List<KeyValuePair<int, HTMLGenericElementClass>>();
		private int historyIndex = -1;
		private int serial;
		private WebRequest request;
		private HTMLDocumentClass document;
		internal IDocHostUIHandler uiHandler;

		public event DWebBrowserEvents2_BeforeNavigate2EventHandler BeforeNavigate2;
		public event DWebBrowserEvents2_NavigateComplete2EventHandler NavigateComplete2;
		public event DWebBrowserEvents2_DocumentCompleteEventHandler DocumentComplete;
		public event DWebBrowserEvents2_NavigateErrorEventHandler NavigateError;
		/// <summary>
		/// The IE control raises NewWindow2, ProgressChange and WindowClosing; nothing in this stub
		/// raises them, so their handlers never run.
		/// </summary>
		public event DWebBrowserEvents2_NewWindow2EventHandler NewWindow2;
		public event DWebBrowserEvents2_TitleChangeEventHandler TitleChange;
		public event DWebBrowserEvents2_ProgressChangeEventHandler ProgressChange;
		public event DWebBrowserEvents2_WindowClosingEventHandler WindowClosing;

		public AxWebBrowser()
		{
			view.Multiline = true;
			view.ReadOnly = true;
			view.ScrollBars = ScrollBars.Vertical;
			view.BorderStyle = BorderStyle.None;
			view.BackColor = Color.White;
			view.Dock = DockStyle.Fill;
			view.ContextMenu = new ContextMenu();
			view.GotFocus += delegate(object sender, EventArgs e) { OnGotFocus(e); };
			view.MouseUp += view_MouseUp;
			view.KeyDown += view_KeyDown;
			view.KeyUp += delegate { UpdateUI(); };
			Controls.Add(view);
		}

		public void BeginInit() { }
		public void EndInit() { }

		/// <summary>The browser's automation object (what a new window hands back in ppDisp).</summary>
		public object Application
		{
			get { return this; }
		}

		/// <summary>The loaded page (an mshtml.HTMLDocumentClass), null before the first navigation.</summary>
		public object Document
		{
			get { return document; }
		}

		/// <summary>
		/// The IE control uses Flags, TargetFrameName, PostData and Headers, sending a POST when
		/// PostData is given; this stub ignores all four and always loads the URL through Go with a
		/// default request.
		/// </summary>
		public void Navigate(string URL, ref object Flags, ref object TargetFrameName, ref object PostData, ref object Headers)
		{
			Go(URL, -1);
		}

		public void GoBack()
		{
			Travel(historyIndex - 1);
		}

		public void GoForward()
		{
			Travel(historyIndex + 1);
		}

		/// <summary>
		/// The IE control chooses how fully to reload from Level; this stub ignores Level and
		/// always reloads the current address, leaving the history as it is.
		/// </summary>
		public void Refresh2(ref object Level)
		{
			if (document != null)
				Load(document.url, historyIndex, true);
		}

		public void Stop()
		{
			serial++;
			WebRequest pending = request;
			request = null;
			if (pending != null)
				pending.Abort();
		}

		/// <summary>
		/// The IE control passes cmdexecopt, pvaIn and pvaOut on to the command; this stub ignores
		/// them, and any enabled command other than select-all and copy reloads the page.
		/// </summary>
		public void ExecWB(OLECMDID cmdID, OLECMDEXECOPT cmdexecopt, ref object pvaIn, ref object pvaOut)
		{
			if ((QueryStatusWB(cmdID) & OLECMDF.OLECMDF_ENABLED) == 0)
				throw new COMException("The command is not available.", unchecked((int)0x80040100));
			if (cmdID == OLECMDID.OLECMDID_SELECTALL)
				view.SelectAll();
			else if (cmdID == OLECMDID.OLECMDID_COPY)
				view.Copy();
			else
			{
				object level = RefreshConstants.REFRESH_COMPLETELY;
				Refresh2(ref level);
			}
		}

		/// <summary>
		/// Select-all, copy (of a selection) and refresh are what a text view can do; printing,
		/// editing and the rest report not enabled.
		/// </summary>
		public OLECMDF QueryStatusWB(OLECMDID cmdID)
		{
			bool enabled = document != null && (cmdID == OLECMDID.OLECMDID_SELECTALL || cmdID == OLECMDID.OLECMDID_REFRESH
				|| (cmdID == OLECMDID.OLECMDID_COPY && view.SelectionLength > 0));
			return enabled ? OLECMDF.OLECMDF_ENABLED : 0;
		}

		private void Travel(int index)
		{
			if (index < 0 || index >= history.Count)
				throw new COMException("There is no page to go to in the history.", unchecked((int)0x80004005));
			Go(history[index], index);
		}

		/// <summary>Asks BeforeNavigate2, then loads (travelTo: the history entry, -1 for a new one).</summary>
		private void Go(string url, int travelTo)
		{
			DWebBrowserEvents2_BeforeNavigate2Event e = new DWebBrowserEvents2_BeforeNavigate2Event(url);
			if (BeforeNavigate2 != null)
				BeforeNavigate2(this, e);
			if (!e.cancel && !IsDisposed)
				Load(url, travelTo, false);
		}

		/// <summary>
		/// Starts loading; about:blank completes at once, other addresses on a worker thread,
		/// completing on the thread that asked (its synchronization context).
		/// </summary>
		private void Load(string url, int travelTo, bool refresh)
		{
			Stop();
			int mine = serial;
			if (url == "about:blank")
			{
				Complete(mine, url, "", null, travelTo, refresh);
				return;
			}
			WebRequest req;
			try
			{
				req = WebRequest.Create(url);
			}
			catch (Exception ex)
			{
				Complete(mine, url, null, ex, travelTo, refresh);
				return;
			}
			request = req;
			SynchronizationContext context = SynchronizationContext.Current;
			ThreadPool.QueueUserWorkItem(delegate
			{
				string page = null, final = url;
				Exception error = null;
				try
				{
					using (WebResponse response = req.GetResponse())
					{
						if (response.ResponseUri != null && response.ResponseUri != req.RequestUri)
							final = response.ResponseUri.AbsoluteUri;
						page = Read(response);
					}
				}
				catch (WebException ex)
				{
					error = ex;
					if (ex.Response != null)
						page = Read(ex.Response);
				}
				catch (Exception ex)
				{
					error = ex;
				}
				SendOrPostCallback done = delegate { Complete(mine, final, page, error, travelTo, refresh); };
				if (context != null)
					context.Post(done, null);
				else
					done(null);
			});
		}

		private static string Read(WebResponse response)
		{
			string type = response.ContentType ?? "";
			Encoding encoding = Encoding.UTF8;
			int at = type.IndexOf("charset=", StringComparison.OrdinalIgnoreCase);
			if (at >= 0)
			{
				try { encoding = Encoding.GetEncoding(type.Substring(at + 8).Trim('"', ' ', ';')); }
				catch (ArgumentException) { }
			}
			string text;
			using (StreamReader reader = new StreamReader(response.GetResponseStream(), encoding, true))
				text = reader.ReadToEnd();
			if (type.StartsWith("text/", StringComparison.OrdinalIgnoreCase) && type.IndexOf("html", StringComparison.OrdinalIgnoreCase) < 0)
				text = "<pre>" + WebUtility.HtmlEncode(text) + "</pre>";
			return text;
		}

		private void Complete(int mine, string url, string page, Exception error, int travelTo, bool refresh)
		{
			if (mine != serial || IsDisposed)
				return;
			request = null;
			if (error != null)
			{
				if (NavigateError != null)
					NavigateError(this, new DWebBrowserEvents2_NavigateErrorEvent());
				if (mine != serial || IsDisposed)
					return;
				if (page == null)
					page = "<p>The page " + WebUtility.HtmlEncode(url) + " could not be displayed.</p><p>" + WebUtility.HtmlEncode(error.Message) + "</p>";
			}
			document = new HTMLDocumentClass(this, url, page);
			if (!refresh)
			{
				if (travelTo < 0)
				{
					history.RemoveRange(historyIndex + 1, history.Count - historyIndex - 1);
					history.Add(url);
					travelTo = history.Count - 1;
				}
				historyIndex = travelTo;
			}
			ShowDocument();
			if (!refresh && NavigateComplete2 != null)
				NavigateComplete2(this, new DWebBrowserEvents2_NavigateComplete2Event(url));
			if (mine != serial || IsDisposed)
				return;
			if (TitleChange != null)
				TitleChange(this, new DWebBrowserEvents2_TitleChangeEvent(document.title ?? url));
			if (mine != serial || IsDisposed)
				return;
			if (DocumentComplete != null)
				DocumentComplete(this, new DWebBrowserEvents2_DocumentCompleteEvent());
			UpdateUI();
		}

		/// <summary>Shows the document's text (and its body's background colour).</summary>
		internal void ShowDocument()
		{
			StringBuilder text = new StringBuilder();
			spans.Clear();
			HTMLParser.Render(document.bodyElement, text, spans, false);
			view.Text = text.ToString();
			object back = document.bodyElement.style.backgroundColor;
			Color color = Color.White;
			try
			{
				if (back != null)
					color = ColorTranslator.FromHtml(back.ToString());
			}
			catch (Exception) { }
			view.BackColor = color;
		}

		internal void FocusView()
		{
			view.Focus();
		}

		private void UpdateUI()
		{
			if (uiHandler != null)
				uiHandler.UpdateUI();
		}

		/// <summary>
		/// A right click asks the UI handler for the context menu, naming the element under the
		/// mouse (4 = text selection menu, 0 = default menu).
		/// </summary>
		private void view_MouseUp(object sender, MouseEventArgs e)
		{
			UpdateUI();
			if (e.Button != MouseButtons.Right || uiHandler == null || document == null)
				return;
			int at = view.GetCharIndexFromPosition(e.Location);
			HTMLGenericElementClass element = document.bodyElement;
			foreach (KeyValuePair<int, HTMLGenericElementClass> span in spans)
			{
				if (span.Key <= at)
					element = span.Value;
			}
			Point screen = view.PointToScreen(e.Location);
			tagPOINT point = new tagPOINT { x = screen.X, y = screen.Y };
			try
			{
				uiHandler.ShowContextMenu(view.SelectionLength > 0 ? 4u : 0u, ref point, null, element);
			}
			catch (Exception) { }
		}

		/// <summary>A key down goes to the UI handler first; S_OK from it means it handled the key.</summary>
		private void view_KeyDown(object sender, KeyEventArgs e)
		{
			if (uiHandler == null)
				return;
			tagMSG msg = new tagMSG { message = 0x100, wParam = (uint)e.KeyCode };
			Guid group = Guid.Empty;
			bool handled = true;
			try
			{
				uiHandler.TranslateAccelerator(ref msg, ref group, 0);
			}
			catch (Exception ex)
			{
				handled = ex is COMException && ((COMException)ex).ErrorCode == 0;
			}
			if (handled)
				e.Handled = e.SuppressKeyPress = true;
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
				Stop();
			base.Dispose(disposing);
		}
	}
}
