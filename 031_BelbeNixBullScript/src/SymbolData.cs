/*
 * Wraps an IntervalCollection and passes its indexer, count and enumerator straight through, while
 * building one SecurityData over itself only when first asked for, which Dispose releases.
 */
using System;
using System.Collections;

using BelbeNix.Data;
using BelbeNix.BullScript.MSX;

namespace BelbeNix.BullScript
{
public class SymbolData : IDisposable
{
  public IntervalCollection Intervals;
  private SecurityData _msxData;

  public SymbolData( IntervalCollection ic )
  {
    Intervals = ic;
  }

  public void Dispose()
  {
    if(_msxData != null)
    {
      _msxData.Dispose();
      _msxData = null;
    }
  }

  public SecurityData MsxData
  {
    get
    {
      // Created on first access; after Dispose clears the field, the next access builds a new one.
      if ( _msxData == null )
        _msxData = new SecurityData( this );
      return _msxData;
    }
  }

  public Interval this [int index]
  {
    get { return Intervals[index]; }
  }
  public int Count
  {
    get { return Intervals.Count; }
  }

  public IEnumerator GetEnumerator()
  {
    return Intervals.GetEnumerator();
  }
}
}
