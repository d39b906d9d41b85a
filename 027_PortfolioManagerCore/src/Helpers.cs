/*
 * Colors numeric grid cells by the sign of their value and exposes the two SQLite connection
 * strings the model classes open: one for portfolio records and one for market data.
 */
namespace PortfolioManager.Core {
	using System.Data.SQLite;
	using System.Drawing;
	using Xceed.Grid;
	using BelbeNix.Common;
	using BelbeNix.Data;

	public static class XceedGridHelper {
		public static void ColorDecimalCell(Cell cell) {
			if (cell == null || cell.Value == null) {
				return;
			}

			// The cast unboxes, so the cell must hold a boxed decimal; a cell holding an int or
			// double throws InvalidCastException.
			var cellValue = (decimal)cell.Value;
			if (cellValue > 0) {
				cell.ForeColor = Color.DarkGreen;
			}
			else if (cellValue < 0) {
				cell.ForeColor = Color.Red;
			}
			else {
				cell.ForeColor = Color.Black;
			}
		}

		public static void ColorInt32Cell(Cell cell) {
			if (cell == null || cell.Value == null) {
				return;
			}

			var cellValue = (int)cell.Value;
			if (cellValue > 0) {
				cell.ForeColor = Color.DarkGreen;
			}
			else if (cellValue < 0) {
				cell.ForeColor = Color.Red;
			}
			else {
				cell.ForeColor = Color.Black;
			}
		}
	}

	public static class Settings {
		public static string PortfolioDSN {
			get { return DButils.DataSource(false, "BullUser"); }
		}

		public static string BullStoreDSN {
			get { return DButils.DataSource(false, "BullStore"); }
		}

	}
}
