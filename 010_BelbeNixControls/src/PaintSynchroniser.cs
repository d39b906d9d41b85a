using System.Collections;
using System.Windows.Forms;

namespace BelbeNix.Controls
{
	/// <summary>
	/// Keeps a group of controls painting together: when one paints, the others are made to paint
	/// their pending regions at once. The Hashtable is used as a set, and its values are always
	/// null.
	/// </summary>
	public class PaintSynchroniser
	{
		private bool syncAllPaints;
		private bool syncNextPaint;
		private bool paintingNow;
		private IDictionary controls;

		#region Constructors
		public PaintSynchroniser() : this(true)
		{
		}

		public PaintSynchroniser(bool syncAllPaints)
		{
			controls = new Hashtable();
			this.syncAllPaints = syncAllPaints;
			syncNextPaint = false;
			paintingNow = false;
		}
		#endregion
		#region Add/Remove
		/// <summary>
		/// Adding the same control twice makes Hashtable.Add throw before the handler is attached,
		/// so a control is never hooked twice.
		/// </summary>
		public void Add(Control control)
		{
			if ( control != null )
			{
				// Add control to list
				controls.Add( control, null );
 			
				// Add paint event
				control.Paint +=new System.Windows.Forms.PaintEventHandler(Control_OnPaint);
			}
		}

		public void Remove(Control control)
		{
			if ( control != null )
			{
				// Remove event
				control.Paint -=new System.Windows.Forms.PaintEventHandler(Control_OnPaint);
 			
				// Remove control from list
				controls.Remove( control );
			}
		}

		public int Count
		{
			get { return controls.Count; }
		}

		public void Clear()
		{
			foreach(Control control in controls.Keys)
			{
				control.Paint -=new System.Windows.Forms.PaintEventHandler(Control_OnPaint);
			}
 			
			controls.Clear();
		}
		#endregion
		#region SyncAllPaints
		public bool SyncAllPaints
		{
			get { return syncAllPaints; }
			set { syncAllPaints = value; }
		}

		public void SyncNextPaint()
		{
			// Set flag so the next paint that occurs will cause all other controls
			// to update at the same time
			syncNextPaint = true;
		}
		#endregion
		#region Invalidate
		public void Invalidate()
		{
			// Invalidate all the controls
			foreach(Control control in controls.Keys)
			{
				control.Invalidate();
			}
		}
		#endregion
		#region Update
		/// <summary>
		/// This only invalidates; the synced painting happens when the first invalidated control
		/// paints.
		/// </summary>
		public void Update()
		{
			// Update all the controls (must always invalidate for this as well)
			foreach(Control control in controls.Keys)
			{
				control.Invalidate();
			}
            
			// Remove any scheduled forced synced paint
			syncNextPaint = false;
		}
		#endregion
		#region Refresh
		/// <summary>
		/// Each Refresh paints at once, and the paintingNow guard keeps those paints from
		/// cascading.
		/// </summary>
		public void Refresh()
		{
			// Refresh all the controls (do not invalidate for this!)
			foreach(Control control in controls.Keys)
			{
				control.Refresh();
			}
			// Remove any scheduled forced synced paint
			syncNextPaint = false;
		}
		#endregion
		#region OnPaint
		private void Control_OnPaint(object sender, System.Windows.Forms.PaintEventArgs e)
		{
			// With SyncAllPaints off, only the first paint after SyncNextPaint is synchronised,
			// and then the flag clears.
			if ( !syncAllPaints && !syncNextPaint )
			{
				return;
			}
 			
			// Update on the other controls raises their Paint, which would otherwise sync back
			// into this handler.
			if ( paintingNow )
			{
				return;
			}
			paintingNow = true;

			//Update all other controls
			foreach(Control control in controls.Keys)
			{
				if ( control != sender )
				{
					// Update only repaints a control that already has an invalid region.
					control.Update();
            }
			}
			// Remove any scheduled forced synced paint
			syncNextPaint = false;
			paintingNow = false;
		}
		#endregion
	}
}
