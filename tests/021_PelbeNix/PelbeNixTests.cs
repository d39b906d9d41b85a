/*
 * Copies the built PelbeNix output into a fresh temporary folder, emits a small
 * MSWebview2Setup.exe beside it, and runs PelbeNix under mono from a work subfolder. The emitted
 * program writes a file named "setup ran" into its working folder, so finding that file shows the
 * setup was launched. The log.txt seeded beforehand must end up holding only "InstallScript",
 * which shows the log is rewritten rather than appended to.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Reflection.Emit;
using Xunit;

namespace Tests.PelbeNix
{
    public class PelbeNixTests
    {
        // Without a WebView2 runtime the version probe fails, so nothing but the first line is
        // logged and the setup program beside PelbeNix.exe is run (here one that leaves a mark in
        // the working folder); then it ends normally.
        [Fact]
        public void StartedItLogsAndRunsTheWebView2SetupBesideItself()
        {
            string bin = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../021_PelbeNix/bin/Debug");
            string install = Path.Combine(Path.GetTempPath(), "pelbenix-" + Guid.NewGuid().ToString("N"));
            string workDir = Path.Combine(install, "work");
            Directory.CreateDirectory(workDir);
            foreach (string file in Directory.GetFiles(bin))
                File.Copy(file, Path.Combine(install, Path.GetFileName(file)));
            // Old content is written here first so the final whole-file comparison can tell a
            // rewritten log from an appended one.
            File.WriteAllText(Path.Combine(workDir, "log.txt"), "from the last run");

            AssemblyBuilder setup = AppDomain.CurrentDomain.DefineDynamicAssembly(new AssemblyName("MSWebview2Setup"), AssemblyBuilderAccess.Save, install);
            TypeBuilder type = setup.DefineDynamicModule("MSWebview2Setup.exe", "MSWebview2Setup.exe").DefineType("Setup");
            MethodBuilder main = type.DefineMethod("Main", MethodAttributes.Public | MethodAttributes.Static, typeof(void), Type.EmptyTypes);
            ILGenerator il = main.GetILGenerator();
            il.Emit(OpCodes.Ldstr, "setup ran");
            il.Emit(OpCodes.Ldstr, "");
            // The file name is relative, so the file lands in whatever working folder the setup
            // process is given.
            il.Emit(OpCodes.Call, typeof(File).GetMethod("WriteAllText", new[] { typeof(string), typeof(string) }));
            il.Emit(OpCodes.Ret);
            // Save needs the type completed by CreateType first.
            type.CreateType();
            setup.SetEntryPoint(main);
            setup.Save("MSWebview2Setup.exe");

            ProcessStartInfo start = new ProcessStartInfo("mono", "\"" + Path.Combine(install, "PelbeNix.exe") + "\"") { UseShellExecute = false, WorkingDirectory = workDir };
            // Mono's IOMAP setting lets paths with backslashes or a different letter case resolve
            // on a case-sensitive file system.
            start.EnvironmentVariables["MONO_IOMAP"] = "all";
            using (Process p = Process.Start(start))
            {
                Assert.True(p.WaitForExit(60000));
                Assert.Equal(0, p.ExitCode);
            }
            Assert.Equal("InstallScript", File.ReadAllText(Path.Combine(workDir, "log.txt")));
            Assert.True(File.Exists(Path.Combine(workDir, "setup ran")));
        }
    }
}
