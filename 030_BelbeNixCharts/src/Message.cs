using System.Windows.Forms;
using BelbeNix.Charts;

namespace BelbeNix.Charts
{
	public sealed class Message
	{
		private Message()
		{
		
		}

        /// <summary>
        /// Displays the specified message to the user as an error requiring action.
        /// </summary>
        /// <param name="message">The message</param>

        public static bool PropError(string message)
        {
            // Always returns false so that callers can report the failure and return in one
            // statement.
            MessageBox.Show(message, Preferences.AppName, MessageBoxButtons.OK, MessageBoxIcon.Warning); // We need to reset something so we need the user to acknowledge some change.
            return false;
        }
	}
}
