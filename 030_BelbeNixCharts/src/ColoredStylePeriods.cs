namespace BelbeNix.Charts
{
	using BelbeNix.Data;

	/// <summary>
	/// Period values a coloured style compares against; NONE is a style with no data period.
	/// </summary>
	public sealed class ColoredStylePeriods
	{
		private ColoredStylePeriods() {}

		public const Period NONE = Period.Empty;
	}
}
