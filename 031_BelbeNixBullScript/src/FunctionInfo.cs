using System.Collections;

namespace BelbeNix.BullScript
{
	/// <summary>
	/// What a scan learned while running a formula on a symbol: the symbols it could not load and
	/// the number of bars it went through.
	/// </summary>
	public class FunctionInfo
	{
		public ArrayList InvalidSymbols;
		public int BarCounter;
	}
}
