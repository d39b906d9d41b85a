using System;
using System.Drawing;
using System.Windows.Forms;
using BelbeNix.Data;

namespace BelbeNix.Charts
{
	/// <summary>
	/// Period (<see cref="BelbeNix.Data.Period"/>) selector combo box
	/// </summary>
	public class PeriodBox : ComboBox
	{
		#region Members
		private bool hasTick;
		private bool hasIntraday = true;
		#endregion

		#region Constructors
		/// <summary>
		/// Creates new instance of PeriodBox class.
		/// </summary>
		public PeriodBox()
		{
			// DropDownList limits Text to one of the listed items, which CurrentPeriod parses.
			DropDownStyle = ComboBoxStyle.DropDownList;
		}
		#endregion

		#region Properties
		/// <summary>
		/// Enables or disables tick <see cref="BelbeNix.Data.Period">periods</see> selection.
		/// </summary>
		public bool HasTick
		{
			get  { return hasTick;  }
			set  { hasTick = value; }
		}

		/// <summary>
		/// Enables or disables intraday <see cref="BelbeNix.Data.Period">periods</see> selection.
		/// </summary>
		public bool HasIntraday
		{
			get { return hasIntraday; }
			set { hasIntraday = value; }
		}

		/// <summary>
		/// Gets or sets current period selection.
		/// </summary>
		public Period CurrentPeriod
		{
			get
			{
				return PeriodInfo.Parse(Text);
			}
			set
			{
				// When the period is not in the list, the current selection is left unchanged.
				// FindString matches by prefix.
				int index = -1;
				string periodText = PeriodInfo.ToString(value);
				index = FindString(periodText);
				if (index != -1) 
					SelectedIndex = index;
			}
		}
		#endregion

		#region Methods
		/// <summary>
		/// Fills combobox with list of the periods which can be selected by the used.
		/// </summary>
		public void Populate()
		{
			// The order is tick, then intraday, then daily and longer. OnDrawItem relies on Hour2
			// being the last intraday entry.
			Items.Clear();
			if (hasTick)
				Items.Add("Tick");
			if (hasIntraday) 
				Items.AddRange(
					new object[] {
						PeriodInfo.ToString(Period.Minute1), 
						PeriodInfo.ToString(Period.Minute2), 
						PeriodInfo.ToString(Period.Minute5), 
						PeriodInfo.ToString(Period.Minute10), 
						PeriodInfo.ToString(Period.Minute15), 
						PeriodInfo.ToString(Period.Minute30), 
						PeriodInfo.ToString(Period.Hour1),
						PeriodInfo.ToString(Period.Hour2)
					});
			Items.AddRange(
				new object[] {
					PeriodInfo.ToString(Period.Daily),
					PeriodInfo.ToString(Period.Weekly),
					PeriodInfo.ToString(Period.Monthly),
					PeriodInfo.ToString(Period.Quarterly),
					PeriodInfo.ToString(Period.Yearly)
				});
		}
		#endregion

		#region Event handlers
		/// <seealso cref="ComboBox.OnDrawItem">See more</seealso>
		protected override void OnDrawItem(DrawItemEventArgs e)
		{
			Graphics graphics = e.Graphics;
			// Disabled items get a plain control-coloured background and grey text.
			if (Enabled) {
				e.DrawBackground();
			} else {
				using (Brush itemBrush = new SolidBrush(SystemColors.Control)) {
					graphics.FillRectangle(itemBrush, e.Bounds);
				}
			}
			if (e.Index != -1) {
				Color color = Enabled ? e.ForeColor : Color.FromKnownColor(KnownColor.ControlDark);
				string value = Items[e.Index].ToString();
				using (Brush valueBrush = new SolidBrush(color)) {
					graphics.DrawString(value, e.Font, valueBrush,
						e.Bounds);
				}
				// Draws a separator under the Hour2 entry, between intraday and daily periods. It
				// is only drawn when the item's top edge lies between 50 and 150 pixels.
				if (value == PeriodInfo.ToString(Period.Hour2)) {
					if ((e.Bounds.Y > 50) && (e.Bounds.Y < 150)) {
						int Y = e.Bounds.Bottom - 1;
						graphics.DrawLine(Pens.Black, e.Bounds.Left, Y, e.Bounds.Right, Y);
					}
				}
			}
			e.DrawFocusRectangle();
		}
		#endregion
	}
}
