/*
 * Clears the intraday-data cache held by BullStore, either silently or after asking the user
 * through message boxes. PromptClearCache checks for a database first, confirms with a Yes/No
 * dialog, then calls ClearCache and reports the outcome to the user.
 */
using System;
using System.Data;
using System.Windows.Forms;

using BelbeNix.BullSignal;

namespace BelbeNix.DataManager
{
    public class CacheManager
    {
        public static void ClearCache()
        {
            // With no database there is nothing to clear, so the call returns without touching the
            // store.
            if (!BullStore.DatabaseAvailable())
                return;

            // The cache lives in its own SQLite store; the store's ClearCache empties it.
            try
            {
                // Any exception from the store is swallowed here, so callers never see a failure
                // from this call.
                BullStore.ClearCache();
            }
            catch {}
        }

        public static void PromptClearCache()
        {
            if ( !BullStore.DatabaseAvailable() )
            {
                MessageBox.Show( "You don't have a database installed.\r\nYou don't need to clear your cache.",
                    Preferences.AppName, MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }

            // Only a Yes answer goes on to clear; any other result leaves the cache untouched.
            if (MessageBox.Show("Are you sure you want to clear\r\nyour cache of intraday data?",
                Preferences.AppName + " - Clear Cache?", MessageBoxButtons.YesNo, MessageBoxIcon.Exclamation)
                == DialogResult.Yes)
            {
                try
                {
                    ClearCache();
                    MessageBox.Show("Your cache has been cleared", 
                        Preferences.AppName, MessageBoxButtons.OK, MessageBoxIcon.Information);
                }
                catch (Exception ex)
                {
                    MessageBox.Show("Your cache could not be cleared:\r\n" + ex.Message, Preferences.AppName,
                        MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }
        }
    }
}
