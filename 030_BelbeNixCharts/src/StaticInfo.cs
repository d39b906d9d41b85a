using System.Windows.Forms;

namespace BelbeNix.Charts
{
    public sealed class StaticInfo
    {
        private static bool _testMode = false;
        private static bool _testModeLoaded = false;

        private StaticInfo()
        {
        }

        /// <summary>
        /// Determines if the chart is running in test mode.  This info doesn't normally won
        /// exist and the registry key "TestMode" should be created like so 
        /// "HKEY_CURRENT_USER\Bull Charts\TestMode" which should be a REG_DWORD with value 1.
        /// </summary>
        public static bool TestMode
        {
            get
            {
                // Double-checked loading: the registry is read at most once per process, and a
                // failed read leaves test mode off.
                if (!_testModeLoaded)
                {
                    lock (typeof(StaticInfo))
                    {
                        if (!_testModeLoaded)
                        {
                            // Marked as loaded before the read, so an exception is not retried on
                            // later calls.
                            _testModeLoaded = true;
                            try
                            {
                                Microsoft.Win32.RegistryKey key =
                                 Registry.GetBullChartsKey(false, true);
                                // A TestMode value that is not a DWORD makes the cast throw, and
                                // that failure is swallowed here.
                                if (key != null && key.GetValue("TestMode") != null)
                                    _testMode = ((int)key.GetValue("TestMode")) != 0;

                            }
                            catch
                            {
                                // Catch all.  Not sure if it can be acessed.
                            }
                        }
                    }
                }
                return _testMode;
            }
        }
    }
}
