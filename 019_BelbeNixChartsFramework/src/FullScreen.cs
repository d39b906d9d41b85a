/*
 * Switches the main MDI window between its normal layout and a borderless window covering one
 * screen. Separately, it can stretch the window across the whole virtual desktop. Entering full
 * screen saves the tab visibility, window state, bounds and every bar's visibility, plus the
 * active child's state and location; leaving restores them from these fields. Enable and Disable
 * must therefore alternate, which the IsFullScreen setter ensures. Each transition runs inside a
 * pair of CallLockWindowUpdate calls so the window is not redrawn halfway.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

using DevComponents.DotNetBar;
using BelbeNix.BullCharts.Common;
using System.Collections;
using BelbeNix.Controls;
using BelbeNix.ChartsFramework.Data;


namespace BelbeNix.ChartsFramework
{
  /// <summary>
  /// Switches the main window into and out of full screen and multi-monitor modes.
  /// </summary>
  public class FullScreen
  {
    private AppRoot _appRoot;
    private bool _isFullScreen;
    private bool _tabsVisible;
    private FormWindowState _prevMdiWindowState;
    private FormWindowState _prevChildWindowState;
    /// <summary>
    /// Bar name mapped to its Visible flag as it was when full screen was entered; rebuilt on each
    /// entry.
    /// </summary>
    private IDictionary _barStates;
    private Size _prevMdiSize;
    private Point _prevMdiLocation;
    private Point _prevChildLocation;
    /// <summary>
    /// State and bounds saved before the window is stretched over the virtual screen; a later
    /// MultiMonitor call puts them back.
    /// </summary>
    private FormWindowState _winstateMM = FormWindowState.Maximized;
    private Rectangle _beforeMultiMonitor = Rectangle.Empty;

    public FullScreen(AppRoot appRoot)
    {
      _appRoot = appRoot;
      _isFullScreen = false;
      _barStates = new Hashtable();
    }

    public bool IsFullScreen
		{
			get { return _isFullScreen; }
			set
      {
        // Assigning the current value does nothing. This keeps Enable from running twice in a row,
        // which would overwrite the saved normal layout with full-screen values.
        if (_isFullScreen == value)
          return;
        _isFullScreen = value;

        if (_isFullScreen)
          EnableFullScreen();
        else
          DisableFullScreen();
      }
		}

    public void NewForm(Form frm)
		{
      if (IsFullScreen)
      {	
        // A child opened during full screen replaces the saved child state. DisableFullScreen
        // later applies that state to whichever child is active then.
        _prevChildWindowState = frm.WindowState;
        frm.WindowState = FormWindowState.Maximized;		
      }
		}

    private void EnableFullScreen()
    {
      FormMDI frm = _appRoot.FormMDI;
      Form child = frm.ActiveMdiChild;

      // Stop flicker        
      CallLockWindowUpdate(frm, true);

      // Save state
      _tabsVisible = frm.TabsVisible;
      _prevMdiWindowState = frm.WindowState;
      // Hashtable.Add throws on a duplicate key, so the entries from the previous entry into full
      // screen are cleared first.
      _barStates.Clear();
      foreach (Bar bar in frm.DotNetBar.Bars)
        _barStates.Add(bar.Name, bar.Visible);

      // Hide everything
      frm.SuspendLayout();
      frm.DotNetBar.SuspendLayout = true;
      frm.TabsVisible = false;
      foreach (Bar bar in frm.DotNetBar.Bars)
      {
        // The main menu keeps its visibility; barFullScreen is shown and every other bar is
        // hidden.
        if (bar.Name != "barMainMenu")
          bar.Visible = (bar.Name == "barFullScreen");
      }
      frm.SetItemText("MdiFullScreen", "Close Full Screen");

      // Save and Maximise child form
      if (child != null)
      {
        _prevChildLocation = child.Location;
        _prevChildWindowState = child.WindowState;
        child.WindowState = FormWindowState.Maximized;
      }
      else
      {
        _prevChildWindowState = FormWindowState.Normal;
        _prevChildLocation = new Point(0, 0);
      }

      // Save and maximise MDI form
      frm.WindowState = FormWindowState.Normal;
      _prevMdiSize = frm.Size;
      _prevMdiLocation = frm.Location;

      frm.FormBorderStyle = FormBorderStyle.None;
      // Screen.FromControl picks the screen holding most of the window, so on several monitors
      // only that one is covered.
      Screen screen = Screen.FromControl(frm);        
      frm.Size = screen.Bounds.Size;
      frm.Location = screen.Bounds.Location;

      // Clean up
      frm.DotNetBar.MdiSystemItemVisible = false;
      frm.DotNetBar.SuspendLayout = false;
      frm.ResumeLayout();
      frm.Focus();

			// Start redraw
			CallLockWindowUpdate(frm, false);
    }

    private void DisableFullScreen()
    {
      FormMDI frm = _appRoot.FormMDI;
      Form child = frm.ActiveMdiChild;

			// Stop flicker
			CallLockWindowUpdate(frm, true);
			if (child != null)
				child.SuspendLayout();
			frm.SuspendLayout();
      _appRoot.FormMDI.DotNetBar.SuspendLayout = true;

      // Restore MDI system
      frm.DotNetBar.MdiSystemItemVisible = true;

      // Restore MDI form
      frm.FormBorderStyle = FormBorderStyle.Sizable;
      // Bounds are applied before the saved state. A window restored as maximized therefore still
      // returns to these bounds when un-maximized later.
      frm.Size = _prevMdiSize;
      frm.Location= _prevMdiLocation;
      frm.WindowState = _prevMdiWindowState;
      frm.SetItemText("MdiFullScreen", "Full Screen");

      // restore bars
      foreach (string key in _barStates.Keys)
      {
        // A saved name with no matching bar returns null and is skipped.
        Bar bar = _appRoot.FormMDI.GetBar(key);
        if (bar != null)
          bar.Visible = (bool) _barStates[key];
      }
      _appRoot.FormMDI.DotNetBar.SuspendLayout = false;
      frm.ResumeLayout();
      frm.Focus();
      frm.TabsVisible = _tabsVisible;

      // restore child form
      if (child != null)
      {
        child.WindowState = _prevChildWindowState;
				child.Location = _prevChildLocation;
        frm.LastWindowState = _prevChildWindowState;
				child.ResumeLayout();
      }

      // Start update
			CallLockWindowUpdate(frm, false);
    }


		public void MultiMonitor()
		{
			FormMDI form = _appRoot.FormMDI;
      // Leaves full screen first, so the bounds read below are those of the normal window.
      IsFullScreen = false;

			// Lock the window
			CallLockWindowUpdate(form, true);
			// Temporarily change it to normal, if it was maximized.
			FormWindowState curWinState = form.WindowState;
			form.WindowState = FormWindowState.Normal;

			// If we are extending the desktop size from one monitor to two...
			Rectangle rectWin    = new Rectangle(form.Location, form.Size);
			Rectangle rectScreen = SystemInformation.VirtualScreen;
			bool atDualMonitorSize = false;
			// A Normal window exactly matching the virtual screen is taken as already stretched,
			// so this call reverses it. Example: two 1920x1080 monitors side by side give 0,0
			// 3840x1080. A first call saves 100,100 800x600 and stretches the window; a second
			// call finds the window equal to 0,0 3840x1080 and goes back to the saved rectangle
			// and state.
			if (rectWin == rectScreen && curWinState == FormWindowState.Normal) 
			{
				atDualMonitorSize = true;
				rectScreen = _beforeMultiMonitor;
			}
			else 
			{	// save previous size and state
				_beforeMultiMonitor = new Rectangle(form.Location, form.Size);
				_winstateMM = curWinState;
			}

			// Set it to span the entire desktop
			form.Size = rectScreen.Size;
			form.Location = rectScreen.Location;
			// Change back to the original state, if it was maximized.
			if (atDualMonitorSize) 
				form.WindowState = _winstateMM;

			// Unlock the window
			CallLockWindowUpdate(form, false);
		}

		private void CallLockWindowUpdate(Form form, bool lockUpdate)
		{
			// Follows the Win32 LockWindowUpdate convention: the form's handle locks drawing and a
			// zero handle unlocks it.
			BelbeNix.Controls.User32.LockWindowUpdate(
				lockUpdate?form.Handle:System.IntPtr.Zero);
		}
	}
}
