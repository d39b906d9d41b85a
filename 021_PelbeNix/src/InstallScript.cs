/*
 * Checks for the WebView2 runtime and, when that check fails, runs a setup executable from the
 * running assembly's folder, waiting for it to exit. run restarts log.txt in the working
 * directory, and log appends timestamped lines to it.
 */
using System;
using System.IO;
using System.Reflection;
using System.Diagnostics;
using System.Threading;
using Microsoft.Web.WebView2.Core;

namespace PelbeNix
{

    public class InstallScript
    {

        public void run()
        {
            // Overwrites any earlier log, so each run keeps only its own entries.
            File.WriteAllText("log.txt", "InstallScript");
            CheckWebView2();
        }

        public void CheckWebView2()
        {
            bool setupNeeded = false;
            try {
                var version = CoreWebView2Environment.GetAvailableBrowserVersionString(null);
                if(version == null || version.Length == 0) {
                    // An empty or null version string is treated as runtime missing.
                    setupNeeded = true;
                } else {
                    log("webview2 Version:" + version);
                }
                log("Done");
            }
            catch (Exception ex) {
                ex.ToString();
                // A failed version query is treated the same as a missing runtime.
                setupNeeded = true;
            }
            if(setupNeeded) {
                runExe("MS WebView2 Runtime", "MSWebview2Setup.exe");
            }
        }

        void log (string txt)
        {
            // Each entry begins with a newline, so it lands below the header line written by run.
            File.AppendAllText("log.txt", "\n" + DateTime.Now + ": " + txt);
        }

        public void runExe(string processName, string exeFile)
        {
            Process p = new Process();
            try {
                var path = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
                path = path + "\\" + exeFile;
                // With no setup file there, nothing is launched or logged.
                if (File.Exists(path)) {
                    p.StartInfo.FileName = path;
                    p.Start();
                    // Checks every 100 ms, blocking the caller until the installer finishes.
                    while (!p.HasExited) {
                        Thread.Sleep(100);
                    }
                    var retVal = p.ExitCode;
                    p.Close();
                }
            }
            catch (Exception) {
            }
        }


    }
}
