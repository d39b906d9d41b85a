/*
 * An interval request that asks the user to pick its data instead of loading a known symbol.
 * RunRequest shows MetaStockOpenDialog.PromptIntervalCollection, owned by DialogOwner. A null
 * result cancels the request. Otherwise the request adopts the chosen symbol, then either delivers
 * the data and completes, or fails when the collection is empty.
 */
using System;
using System.Windows.Forms;
using BelbeNix.Data;
using BelbeNix.BullSignal;
using BelbeNix.BullSignal.Interval;

namespace BelbeNix.MetaStock {
	/// <summary>
	/// Summary description for PromptingIntervalRequest.
	/// </summary>
	public class PromptingIntervalRequest : IntervalRequest {
		private IWin32Window m_dialogOwner;

		public IWin32Window DialogOwner {
			get { return m_dialogOwner; }
			set {
				CheckNotStarted("DialogOwner");
				m_dialogOwner = value;
			}
		}

		protected override void RunRequest() {
			if (Cancelled) return;
			MSSymbolRef symRef;
			IntervalCollection l = MetaStockOpenDialog.PromptIntervalCollection(
				m_dialogOwner, null, out symRef);
			if (l == null) {
				Cancel();
				return;
			}
			ChangeSymbol(symRef.Symbol);

			if (l.Count > 0) {
				OnNewIntervalData(new NewIntervalDataEventArgs(l));
				OnSnapshotComplete(EventArgs.Empty);
			}
			else {
				OnFail(new SymbolFailEventArgs(l.Symbol));
			}
		}

		public override void Cancel() {
			base.Cancel ();
		}
	}
}
