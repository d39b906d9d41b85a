/*
 * Runs InstdApp.exe under Mono twice against one fresh registry folder and checks the BCINSTD
 * value it keeps there. The first run finds no value and must store the upper-case hex MD5 of
 * today's date written as yyyyMMdd. The value is then overwritten by hand, and the second run must
 * leave it unchanged. Both runs share the folder, so the second run sees what the first wrote.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Xml.Linq;
using Xunit;

namespace Tests.InstdApp
{
    public class InstdAppTests
    {
        static readonly string Exe = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../005_InstdApp/bin/Debug/InstdApp.exe");

        // Starts InstdApp.exe with Mono's machine registry (HKLM) kept in the given folder.
        static void Start(string registry)
        {
            ProcessStartInfo start = new ProcessStartInfo("mono", "\"" + Exe + "\"") { UseShellExecute = false };
            start.EnvironmentVariables["MONO_REGISTRY_PATH"] = registry;
            using (Process p = Process.Start(start))
            {
                // WaitForExit returns false if the process is still running after 60 s, which
                // fails the test instead of hanging it.
                Assert.True(p.WaitForExit(60000), "InstdApp did not close by itself");
                Assert.Equal(0, p.ExitCode);
            }
        }

        [Fact]
        public void WritesTheDateHashWhenMissingAndLeavesItWhenPresent()
        {
            // A GUID-named folder means the first run always starts with no stored value.
            string registry = Path.Combine(Path.GetTempPath(), "instdapp-" + Guid.NewGuid().ToString("N"));
            string values = Path.Combine(registry, "LocalMachine/software/elromex/values.xml");

            Start(registry);
            XDocument doc = XDocument.Load(values);
            XElement value = doc.Descendants("value").Single(v => (string)v.Attribute("name") == "BCINSTD");
            // Hashes the eight UTF-8 bytes of a date such as 20240516; X2 renders each byte as two
            // upper-case hex digits, 32 characters in all.
            byte[] md5 = MD5.Create().ComputeHash(Encoding.UTF8.GetBytes(DateTime.Today.ToString("yyyyMMdd")));
            Assert.Equal(string.Concat(md5.Select(b => b.ToString("X2"))), value.Value);

            value.Value = "FROM AN EARLIER DAY";
            doc.Save(values);
            Start(registry);
            // Single() also checks that the file still holds exactly one value element, so the
            // second run added nothing.
            Assert.Equal("FROM AN EARLIER DAY", XDocument.Load(values).Descendants("value").Single().Value);
        }
    }
}
