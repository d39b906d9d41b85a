/*
 * Wraps a timer that drives a slide show. Each tick is re-raised as SlideShowTimerTicked, and
 * callers can start, stop, speed up or slow down the interval. Dispose must be called to release
 * the timer.
 */
using System;
using System.Windows.Forms;

using DevComponents.DotNetBar;
using BelbeNix.BullCharts.Common;

namespace BelbeNix.ChartsFramework
{
	/// <summary>
  /// Summary description for TimerController.
	/// </summary>
	public class TimerController
	{
    #region Events

    // Handler to Timer Event
    public event System.EventHandler SlideShowTimerTicked;

    #endregion Events

    #region Data members

    Timer _slideShowTimer;

    public bool TimerEnabled
    {
      get { return _slideShowTimer.Enabled; }
    }

    #endregion Data members

    #region Constructors and destructors

    public TimerController(int interval)
    {
      _slideShowTimer = new Timer();
      _slideShowTimer.Interval = interval;
      _slideShowTimer.Tick += new EventHandler(_slideShowTimer_Tick);
    }

    private void _slideShowTimer_Tick(object sender, EventArgs e)
    {
      if (SlideShowTimerTicked != null)
      {
        // Ticks with no subscribers are dropped; subscribers receive the timer itself as sender.
        SlideShowTimerTicked(sender, e);
      }
    }

    public bool Enabled
    {
      get { return _slideShowTimer.Enabled; }
      set { _slideShowTimer.Enabled = value; }
    }


    public void Faster()
    {
      // Each call shrinks the interval to three quarters, but only while it is above 300. Example:
      // 400 becomes 300, and 300 then stays; 301 becomes 225.
      if (_slideShowTimer.Interval > 300)
        _slideShowTimer.Interval = (_slideShowTimer.Interval*3) / 4;
    }

    public void Slower()
    {
      // Each call grows the interval by a third using integer division, with no upper limit.
      // Example: 300 becomes 400, then 533.
      _slideShowTimer.Interval = (_slideShowTimer.Interval*4) / 3;
    }

    public void Dispose()
    {
      _slideShowTimer.Dispose();
    }


    #endregion Constructors and destructors

  }
}
