/*
 * Gives an SQL error number a name, so callers compare against a constant rather than a bare
 * literal.
 */
using System;

namespace PortfolioManager.Core.Exception
{
	public static class SqlErrorCodes
	{
		public const int UNIQUE_KEY_VIOLATION = 2601;
	}
}
