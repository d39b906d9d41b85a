namespace BelbeNix.BullScript
{
	/// <summary>
	/// A list entry that shows Text and carries a number.
	/// </summary>
	public class ListItem
	{
		public int Value;
		public string Text;

		public ListItem(int value, string text)
		{
			Value = value;
			Text = text;
		}

		public override string ToString()
		{
			return Text;
		}
	}
}
