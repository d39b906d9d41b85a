/*
 * Gathers SQL statements into one StringBuilder and sends them to the connection as a single
 * non-query command. This happens when the text grows past a length threshold or when Flush is
 * called. A command with parameters is first turned into plain SQL by swapping each parameter name
 * for a literal. Statements still under the threshold stay queued until Flush runs.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using BelbeNix.Common;

namespace BelbeNix.Data
{
	/// <summary>
	/// Utility class for batching sql commands into one large query.
	/// </summary>
	public class SqlCommandBuffer
	{
		/// <summary>
		/// Create SqlCommandBuffer with specified connection
		/// </summary>
		/// <param name="conn">The connection to use.</param>
		public SqlCommandBuffer(IDbConnection conn)
		{
			this.conn = conn;
			// A capacity of twice the threshold (2000 characters) leaves room for the statement
			// that pushes the text past 1000.
			queue  = new StringBuilder(threshold * 2);
		}

		/// <summary>
		/// Execute the sql statement
		/// </summary>
		/// <remarks>
		/// Does not currently support return data or parameters. Only supports Sql Server.
		/// </remarks>
		/// <param name="command"></param>
		public void Execute(IDbCommand command)
		{
			NumberFormatInfo nfi = NumberFormatInfo.InvariantInfo;

			string sql = command.CommandText;
			// Names are matched case-sensitively. Parameters without a name are skipped, and for a
			// repeated name only the first parameter's literal is used.
			Dictionary<string, string> literals = new Dictionary<string, string>(StringComparer.Ordinal);

			foreach (IDbDataParameter p in command.Parameters)
			{
				string literal;

				if (p.Value is DBNull)
					literal = "NULL";
				else
				{
					switch (p.DbType)
					{
						case DbType.Byte:
						case DbType.SByte:
						case DbType.Currency:
						case DbType.Decimal:
						case DbType.Double:
						case DbType.Int16:
						case DbType.Int32:
						case DbType.Int64:
						case DbType.Single:
						case DbType.UInt16:
						case DbType.UInt32:
						case DbType.UInt64:
						case DbType.VarNumeric:
							// Numbers are formatted with invariant culture, so 1.5 is written as
							// 1.5 and not 1,5.
							literal = ToNumericLiteral(p.Value, nfi);
							break;

						case DbType.AnsiString:
						case DbType.String:
						case DbType.AnsiStringFixedLength:
						case DbType.StringFixedLength:
							literal = ToStringLiteral(p.Value.ToString());
							break;

						case DbType.Date:
						case DbType.DateTime:
						case DbType.Time:
							// Dates are written to the whole second; fractional seconds are
							// dropped.
							literal = @"'" + ((DateTime)p.Value).ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture) + "'";	
							break;

						case DbType.Object:
							throw new ArgumentException("Can not process commands with object parameters.");	

						default:
							if (p.Value is byte[])
								literal = "X'" + BitConverter.ToString((byte[])p.Value).Replace("-", "") + "'";
							else
								literal = ToStringLiteral(p.Value.ToString());
							break;
					}
				}

				if (!string.IsNullOrEmpty(p.ParameterName) && !literals.ContainsKey(p.ParameterName))
					literals.Add(p.ParameterName, literal);
			}

			if (literals.Count > 0)
			{
				// Longer names come first. With @id and @id2, the text @id2 is then replaced whole
				// rather than @id matching and leaving a stray 2. The replacement runs in one
				// pass, so inserted literals are never scanned again.
				string pattern = string.Join("|", literals.Keys.OrderByDescending(k => k.Length).Select(k => Regex.Escape(k)));
				sql = Regex.Replace(sql, pattern, m => literals[m.Value]);
			}

			// While tran is null, the command's transaction is adopted. Once it is set, a command
			// with a different transaction throws before anything is queued.
			if (tran == null)
				tran = command.Transaction;
			else if (tran != command.Transaction)
				throw new ArgumentException("Command has a different transaction type");

			Execute(sql);
		}

		/// <summary>
		/// Execute the raw sql statement
		/// </summary>
		/// <param name="sqlQuery"></param>
		public void Execute(string sqlQuery)
		{
			queue.Append(sqlQuery);
	
			// The semicolon keeps the batched statements separate, and none is added when the
			// statement already ends with one.
			if (!sqlQuery.TrimEnd().EndsWith(";")) 
				queue.Append(";"); 

			if (queue.Length > threshold)
				Flush();
		}

		/// <summary>
		/// Execute all remaining commands.
		/// </summary>
		public void Flush()
		{
			if (queue.Length == 0)
				return;

			// When this check is false, nothing is sent, but Clear below still empties the queue.
			if (DButils.canAccessBullStore())
			{
				IDbCommand command = conn.CreateCommand();
				if (tran != null)
					command.Transaction = tran;

				command.CommandText = queue.ToString();
				command.ExecuteNonQuery( );	
			}

			Clear();

		}

		/// <summary>
		/// Clear all commands
		/// </summary>
		public void Clear()
		{
			queue.Length = 0;
			// Resetting tran lets the next batch adopt a new transaction.
			tran = null;
		}

		private static string ToNumericLiteral(object value, NumberFormatInfo nfi)
		{
			// Any other value is converted to decimal first, for example the string "12.5" becomes
			// 12.5m.
			if (!(value is byte || value is sbyte || value is short || value is ushort ||
				  value is int || value is uint || value is long || value is ulong ||
				  value is float || value is double || value is decimal))
				value = Convert.ToDecimal(value, nfi);

			return string.Format(nfi, "{0}", value);
		}

		private static string ToStringLiteral(string value)
		{
			return "'" + value.Replace("'", "''") + "'";
		}

		private IDbConnection	conn;
		private IDbTransaction tran;
		private StringBuilder	queue;
		private int				threshold	= 1000;

	}
}
