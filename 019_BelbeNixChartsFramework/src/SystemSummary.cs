/*
 * Gathers application, data source, Windows and hardware details into one text report of
 * tab-separated label and value lines. GetSystemSummary appends each line inside its own
 * try/catch, so a failing probe drops only that line, and it returns a fixed error message only if
 * building the report itself fails. The Windows name comes from Environment.OSVersion, the service
 * pack from the native GetVersionEx call, and, for newer NT versions, the ProductName value read
 * through Registry. Memory, processors and disks come from WMI queries. The helpers catch their
 * own errors and return null, partial or empty collections, zero or false instead.
 */
using System;
using System.Collections.Specialized;
using System.Globalization;
using System.Management;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Security;
using System.Security.Permissions;
using System.Text;
using BelbeNix.Charts;
using BelbeNix.ChartsFramework.Data;

namespace BelbeNix.ChartsFramework
{
    public sealed class SystemSummary
    {
        /// <summary>
        /// Native call that fills the struct passed by reference; the caller must set
        /// dwOSVersionInfoSize first.
        /// </summary>
        [DllImport("kernel32.Dll")]
        internal static extern short GetVersionEx(ref OSVERSIONINFO o);

        /// <summary>
        /// Sequential ANSI layout of five ints followed by a fixed inline character buffer,
        /// matching the native structure GetVersionEx fills.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
        internal struct OSVERSIONINFO
        {
            public int dwOSVersionInfoSize;
            public int dwMajorVersion;
            public int dwMinorVersion;
            public int dwBuildNumber;
            public int dwPlatformId;
            /// <summary>
            /// ByValTStr with SizeConst 128 marshals an inline 128-character buffer rather than a
            /// pointer.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 128)] // OsVserion.ServicePack
			public string szCSDVersion;
        }	// size - 148

        #region Interface

        private SystemSummary()
        {
        }

        /// <summary>
        /// Appends the service pack, or " (No SP)" when it is empty, after a space; for example
        /// "Windows XP" becomes "Windows XP  (No SP)" with two spaces. A failed service-pack lookup
        /// leaves just the name.
        /// </summary>
        public static string GetWindowsVersionEx()
        {
            string action = GetWindowsVersion();
            try
            {
                string service = GetServicePack();

                if (service == null || service.Length == 0)
                    service = " (No SP)";

                action += " " + service;
            }
            catch { }

            return action;
        }

        /// <summary>
        /// Sets the struct size before the call, as GetVersionEx requires, and returns an empty
        /// string when no service pack text comes back.
        /// </summary>
        public static string GetServicePack()
        {
            OSVERSIONINFO osVersionInfo = new OSVERSIONINFO();

            osVersionInfo.dwOSVersionInfoSize = Marshal.SizeOf(typeof(OSVERSIONINFO));

            GetVersionEx(ref osVersionInfo);

            if (osVersionInfo.szCSDVersion == null || osVersionInfo.szCSDVersion.Length == 0)
                return "";

            return osVersionInfo.szCSDVersion;
        }

        /// <summary>
        /// Win9x systems are named from the minor version (0, 10, 90), NT 3 and 4 have fixed names,
        /// and NT 5 and later read ProductName under the CurrentVersion key. Unmatched cases and
        /// any exception end with Environment.OSVersion's own string.
        /// </summary>
        public static string GetWindowsVersion()
        {
            OperatingSystem os = Environment.OSVersion;

            try
            {
                PlatformID pid = os.Platform;

                switch (pid)
                {
                    case PlatformID.Win32Windows:

                        switch (os.Version.Minor)
                        {
                            case 0:
                                return "Windows 95";
                            case 10:
                                if (os.Version.Revision.ToString() == "2222A")
                                    return "Windows 98 Second Edition";
                                else
                                    return "Windows 98";
                            case 90:
                                return "Windows ME";
                        }
                        break;
                    case PlatformID.Win32NT:

                        switch (os.Version.Major)
                        {
                            case 3:
                                return "Windows NT 3.51";
                            case 4:
                                return "Windows NT 4.0";
                            case 5: // (WinNT 5.1.2600 is Windows XP, WinNT 5.0.2195 is Windows 2K).
                            default:
                                return Registry.GetString(true, @"SOFTWARE\Microsoft\Windows NT\CurrentVersion",
                                                          "ProductName");
                        }
                        break;
                }
            }
            catch { }

            return os.ToString();
        }

        /// <summary>
        /// Takes TotalPhysicalMemory from the first Win32_ComputerSystem result and turns bytes
        /// into MB, adding 1 to the truncated quotient: 8,589,934,592 bytes / 1,048,576 = 8192
        /// gives "8193 MB". Returns null when the query fails or returns nothing.
        /// </summary>
        public static string GetRamInfo()
        {
            try
            {
                ManagementObjectSearcher mos = new ManagementObjectSearcher(
                    new ObjectQuery("SELECT * FROM Win32_ComputerSystem"));

                foreach (ManagementObject queryObj in mos.Get())
                {
                    ulong ram = (ulong)queryObj["TotalPhysicalMemory"] / 1048576 + 1;

                    return String.Format("{0} MB", ram);
                }
            }
            catch { }

            return null;
        }

        /// <summary>
        /// One "Name Speed MHz" line per Win32_Processor instance; on error, the lines gathered so
        /// far are returned.
        /// </summary>
        public static StringCollection GetProcessors()
        {
            StringCollection ret = new StringCollection();

            try
            {
                ManagementObjectSearcher mos = new ManagementObjectSearcher(
                    new ObjectQuery("SELECT * FROM Win32_Processor"));

                foreach (ManagementObject queryObj in mos.Get())
                {
                    ret.Add(String.Format("{0} {1} MHz", queryObj["Name"], queryObj["CurrentClockSpeed"]));
                }

                return ret;
            }
            catch { }

            return ret;
        }

        /// <summary>
        /// Lists only DriveType 3, WMI's local disk type, with sizes divided by 2^30 and shown to
        /// two decimals: 500,107,862,016 bytes shows as 465.76GB. The caption is followed by a
        /// backslash, as in "C:\ 465.76GB (120.00GB Free)".
        /// </summary>
        public static StringCollection GetLocalDisks()
        {
            StringCollection ret = new StringCollection();

            try
            {
                ManagementObjectSearcher mos = new ManagementObjectSearcher(
                    new ObjectQuery("SELECT * FROM Win32_LogicalDisk"));

                foreach (ManagementObject queryObj in mos.Get())
                {
                    if ((uint)queryObj["DriveType"] == 3)
                    {
                        float size = (float)((ulong)queryObj["Size"]) / (1024f * 1024f * 1024f);
                        float free = (float)((ulong)queryObj["FreeSpace"]) / (1024f * 1024f * 1024f);

                        ret.Add(String.Format("{0}\\ {1:N2}GB ({2:N2}GB Free)", queryObj["Caption"], size, free));
                    }
                }
            }
            catch { }

            return ret;
        }
        /// <summary>
        /// A trailing backslash is stripped so "C:\" becomes "C:", the form of the WMI DeviceID
        /// key; the bound object's FreeSpace in bytes is returned, or 0 on any error.
        /// </summary>
        public static ulong GetDiskFreeSize(string drive)
        {
            try
            {
                if (drive.EndsWith(@"\") && drive.Length > 0) // Strip back-slashes
                    drive = drive.Substring(0, drive.Length - 1);

                ManagementObject queryObj = new ManagementObject("win32_logicaldisk.deviceid=\"" + drive + "\"");
                    queryObj.Get();

                return (ulong)queryObj["FreeSpace"];
            }
            catch { }

            return 0;
        }

        /// <summary>
        /// Uses the same lookup as GetDiskFreeSize but tests for DriveType 3. A
        /// NotImplementedException falls back to DriveInfo and a fixed drive type, and any other
        /// error gives false.
        /// </summary>
        public static bool IsLocalDisk(string drive)
        {
            try
            {
                if (drive.EndsWith(@"\") && drive.Length > 0) // Strip back-slashes
                    drive = drive.Substring(0, drive.Length - 1);

                ManagementObject queryObj = new ManagementObject("win32_logicaldisk.deviceid=\"" + drive + "\"");
                queryObj.Get();

                return (uint)queryObj["DriveType"] == 3;
            }
            // Mono has no WMI; there the drive type comes from the file system.
            catch (NotImplementedException) { return new System.IO.DriveInfo(drive).DriveType == System.IO.DriveType.Fixed; }
            catch { }

            return false;
        }

        /// <summary>
        /// Lines have the form "label:\tvalue" with CRLF endings and are grouped under upper-case
        /// headings for the application, DATA, WINDOWS and SYSTEM.
        /// </summary>
        public static string GetSystemSummary()
        {
            StringBuilder sb = new StringBuilder();

            try
            {
                sb.Append(Preferences.AppName.ToUpper() + "\r\n");

                try
                {
                    sb.Append(Preferences.AppName + " version:\t" + System.Windows.Forms.Application.ProductVersion + "\r\n");
                }
                catch
                {
                }

                try
                {
                    sb.Append("Charts.dll version:\t" + typeof(Chart).Assembly.GetName().Version + "\r\n");
                }
                catch
                {
                }

                try
                {
                    sb.Append("BullScan.dll version:\t" + typeof(BullScan.Scan).Assembly.GetName().Version + "\r\n");
                }
                catch
                {
                }

                try
                {
                    System.Diagnostics.FileVersionInfo ver = System.Diagnostics.FileVersionInfo.GetVersionInfo(
                    typeof(DevComponents.DotNetBar.DotNetBarManager).Assembly.CodeBase.Replace("file:///", ""));


                    sb.Append("DotNetBar version:\t" + ver.FileVersion + "\r\n");
                }
                catch
                {
                    try
                    {
                        sb.Append("DotNetBar version:\t" + typeof(DevComponents.DotNetBar.DotNetBarManager).Assembly.GetName().Version + "*\r\n");
                    }
                    catch
                    {
                    }
                }

                try
                {
                    sb.Append(Preferences.AppName + " path:\t" + System.Windows.Forms.Application.StartupPath + "\r\n");
                }
                catch
                {
                }

                try
                {
                    sb.Append("Last workspace:\t" + Preferences.LastWorkspacePath + "\r\n");
                }
                catch
                {
                }

                try
                {
                    string path = FormBrowserWebView2.WebConfigPath;

                    // The web config path is reported as "Default" when it equals the default
                    // path.
                    if (path == FormBrowserWebView2.DefaultWebConfigPath)
                        sb.Append("Web config path:\tDefault\r\n");
                    else
                        sb.Append("Web config path:\t" + path + "\r\n");
                }
                catch
                {
                }

                sb.Append("\r\nDATA\r\n");

                try
                {
                    sb.Append(SourceManager.DataSource.GetAboutText());
                }
                catch
                {
                }

                sb.Append("\r\nWINDOWS\r\n");

                try
                {
                    sb.Append("Windows version:\t" + GetWindowsVersionEx() + "\r\n");
                }
                catch
                {
                }

                try
                {
                    sb.Append(".Net CLR version:\t" + Environment.Version.ToString() + "\r\n");
                }
                catch
                {
                }

                try
                {
                    sb.Append("Internet Explorer:\t" + Registry.GetString(true, @"SOFTWARE\Microsoft\Internet Explorer", "Version") + "\r\n");
                }
                catch
                {
                }

                try
                {
                    string jvm = Registry.GetString(true, @"SOFTWARE\JAVASOFT\JAVA RUNTIME ENVIRONMENT", "CurrentVersion");

                    // A missing Java CurrentVersion value is reported as "Default"; otherwise the
                    // version is prefixed with "Sun ".
                    if (jvm == null)
                        jvm = "Default";
                    else
                        jvm = "Sun " + jvm;

                    sb.Append("Java VM version:\t" + jvm + "\r\n");
                }
                catch
                {
                }

                try
                {
                    CultureInfo ci = CultureInfo.CurrentCulture;
                    sb.Append(String.Format("Current culture:\t{0} ({1})\r\n", ci.EnglishName, ci.ToString()));
                }
                catch
                {
                }

                sb.Append("\r\nSYSTEM\r\n");

                try
                {
                    // A null from GetRamInfo leaves this line with an empty value instead of
                    // failing.
                    sb.Append("Total memory:\t" + GetRamInfo() + "\r\n");
                }
                catch
                {
                }

                try
                {
                    foreach (string proc in GetProcessors())
                    {
                        sb.Append("Processor:\t" + proc + "\r\n");
                    }
                }
                catch
                {
                }

                try
                {
                    foreach (string disk in GetLocalDisks())
                    {
                        sb.Append("Hard disk:\t" + disk + "\r\n");
                    }
                }
                catch
                {
                }

                try
                {
                    // Adds one line per screen with its pixel width and height.
                    foreach (System.Windows.Forms.Screen screen in System.Windows.Forms.Screen.AllScreens)
                    {
                        sb.Append(String.Format("Display device:\t{0}x{1}\r\n", screen.Bounds.Width, screen.Bounds.Height));
                    }
                }
                catch
                {
                }

                return sb.ToString();
            }
            catch
            {
                return "Error in loading system information";
            }
        }

        #endregion Interface
    }
}
