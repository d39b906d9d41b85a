using System;
using System.Diagnostics;
using System.IO;
using Xunit;

namespace Tests.PelbeNix
{
    public class PelbeNixTests
    {
        // Without a WebView2 runtime the version probe fails, so nothing but the first line is
        // logged; no setup program lies beside it, and it still ends normally.
        [Fact]
        public void StartedItLogsProbesWebView2AndEndsNormally()
        {
            string exe = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../021_PelbeNix/bin/Debug/PelbeNix.exe");
            string workDir = Path.Combine(Path.GetTempPath(), "pelbenix-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(workDir);
            File.WriteAllText(Path.Combine(workDir, "log.txt"), "from the last run");

            ProcessStartInfo start = new ProcessStartInfo("mono", "\"" + Path.GetFullPath(exe) + "\"") { UseShellExecute = false, WorkingDirectory = workDir };
            using (Process p = Process.Start(start))
            {
                Assert.True(p.WaitForExit(60000));
                Assert.Equal(0, p.ExitCode);
            }
            Assert.Equal("InstallScript", File.ReadAllText(Path.Combine(workDir, "log.txt")));
        }
    }
}
