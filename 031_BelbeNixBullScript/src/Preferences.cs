using System;
using System.Drawing;
using System.Windows.Forms;

namespace BelbeNix.BullScript
{
	public class Preferences
	{
		private static String DefAppName()
		{
			try 
            {
				// Application.ProductName can throw when no product information is available. The
				// fallback keeps this static initializer from failing.
				return Application.ProductName;
			}

            catch 
			{
				return "BullScript";
			}
		}

        /// <summary>
        /// The Application Name
        /// </summary>
        public static string AppName = DefAppName();

        /// <summary>
        /// The Application Icon
        /// If null, the default one is used
        /// </summary>
        public static Icon AppIcon = null;

        /// <summary>
        /// The Root Path of the key in the registry where preferences/custom
        /// indicators/expressions are stored
        /// </summary>
        public static string RegistryPath = @"Software\CydeTo\BullScript";

        /// <summary>
        /// The font that is used in the script editing window
        /// </summary>
        public static Font BullScriptFont = new Font("Courier New",11);
	}
}
