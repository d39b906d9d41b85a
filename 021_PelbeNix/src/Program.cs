/*
 * Entry point that runs the WebView2 check once and discards any exception, so the process exits
 * quietly.
 */
using System;

namespace PelbeNix
{
    internal class Program
    {
        static void Main(string[] args)
        {
            try {
                InstallScript installScript = new InstallScript();
                installScript.run();
            } catch (System.Exception) {
            }
        }
    }
}
