using BelbeNix.MetaStock.MSFL;

namespace BelbeNix.MetaStock
{
	/// <summary>
	/// The MetaStock file library results the MetaStock folder reader acts on.
	/// </summary>
	public sealed class MsflErrors
	{
		private MsflErrors() { }

		/// <summary>
		/// The folder is of another MetaStock version than the library writes.
		/// </summary>
		public const int EMetaStockVersionMismatch = (int)Errors.MSFL_ERR_UNRECOGNIZED_VERSION;

		/// <summary>
		/// Fewer info fields than the record has were asked for; the record read is still usable.
		/// </summary>
		public const int ESecInfoArraySizeTooSmall = (int)Errors.MSFL_ERR_INVALID_FUNC_PARMS;
	}
}
