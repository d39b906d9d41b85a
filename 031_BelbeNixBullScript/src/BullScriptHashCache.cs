/*
 * Stores result lists per expression key in a hashtable; a missing key reads as null.
 */
using System.Collections;

namespace BelbeNix.BullScript {
	public class BullScriptHashCache : IBullScriptCache {
		private Hashtable _table = new Hashtable();

		public ArrayList this[object expr] {
			get { return (ArrayList)_table[expr]; }
			set { _table[expr] = value; }
		}
	}
}
