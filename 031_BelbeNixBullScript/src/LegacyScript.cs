using System;

namespace BelbeNix.BullScript
{
	/// <summary>
	/// Older saved indicators carried their horizontal shift (bars) and vertical shift (percent) as
	/// two extra arguments after the formula's own. ConvertLegacyScript takes them off the argument
	/// list and hands them back, so the caller can put them on its adjuster.
	/// </summary>
	public sealed class LegacyScript
	{
		private LegacyScript()
		{
		}

		public static void ConvertLegacyScript(Parser parser, ref string name, ref object[] args, out int hozShift, out decimal vertShift)
		{
			hozShift = 0;
			vertShift = 0;
			if (parser == null || args == null)
				return;
			Formula formula = parser[name];
			if (formula == null)
				return;
			int count = formula.GetArguments().Length;
			if (args.Length != count + 2)
				return;

			hozShift = Convert.ToInt32(args[count]);
			vertShift = Convert.ToDecimal(args[count + 1]);
			object[] own = new object[count];
			Array.Copy(args, own, count);
			args = own;
		}
	}
}
