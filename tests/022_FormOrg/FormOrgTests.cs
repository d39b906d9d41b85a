using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using BelbeNix.BullScript.MSX;
using Xunit;

namespace Tests.FormOrg
{
    // FormOrg.exe runs from the folder of these tests, where it is built beside BullCharts.exe and
    // the main window of the tests runs, in an application domain of its own (so it is the entry
    // assembly), and each window it opens is read and answered from Application.Idle.
    public class FormOrgTests
    {
        internal static List<string> Run(bool acceptCopyright, params string[] args)
        {
            AppDomain domain = AppDomain.CreateDomain("FormOrg", null, AppDomain.CurrentDomain.SetupInformation);
            try
            {
                domain.SetData("accept", acceptCopyright);
                domain.DoCallBack(AnswerWindows);
                // Blocks until FormOrg's entry point returns, while the Idle handler answers each
                // window in the meantime.
                domain.ExecuteAssembly(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "FormOrg.exe"), args);
                return (List<string>)domain.GetData("shown");
            }
            finally
            {
                // Unloading in finally drops the domain's handler and static state even when
                // FormOrg throws.
                AppDomain.Unload(domain);
            }
        }

        static void AnswerWindows()
        {
            List<string> shown = new List<string>();
            AppDomain.CurrentDomain.SetData("shown", shown);
            Application.Idle += delegate
            {
                // The forms are copied to a list first because closing a form removes it from
                // Application.OpenForms during the loop.
                foreach (Form form in new List<Form>(System.Linq.Enumerable.Cast<Form>(Application.OpenForms)))
                {
                    if (!form.Visible || form.IsDisposed) continue;
                    FieldInfo text = form.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance);
                    if (text != null)
                    {
                        shown.Add((string)text.GetValue(form));
                        form.Close();
                    }
                    else
                    {
                        shown.Add("copyright: " + form.GetType().GetProperty("Message").GetValue(form, null));
                        form.DialogResult = (bool)AppDomain.CurrentDomain.GetData("accept") ? DialogResult.OK : DialogResult.Cancel;
                    }
                    AppDomain.CurrentDomain.SetData("shown", shown);
                }
            };
        }

        internal static string NewFolder(params string[] parts)
        {
            string dir = Path.Combine(Path.GetTempPath(), "formorg-" + Guid.NewGuid().ToString("N"), Path.Combine(parts));
            Directory.CreateDirectory(dir);
            return dir;
        }

        [Fact]
        public void ImportCopiesTheFunctionDllsWhereTheMainWindowLoadsThemOnceTheCopyrightIsAccepted()
        {
            string source = NewFolder("cd");
            string sourceDlls = Path.Combine(source, "External Function DLLs");
            Directory.CreateDirectory(sourceDlls);
            File.WriteAllText(Path.Combine(sourceDlls, "a.dll"), "a");
            File.WriteAllText(Path.Combine(sourceDlls, "b.dll"), "b");
            File.WriteAllText(Path.Combine(source, "~COPYRIGHT~.~~~"), "(c) the maker");

            List<string> declined = Run(false, "/Import", source);
            Assert.Equal(new[] { "copyright: (c) the maker" }, declined);
            Assert.False(File.Exists(Path.Combine(MsxDll.DllPath, "a.dll")));

            // The lowercase switch is expected to work as well, so the switch has to match
            // regardless of case.
            List<string> shown = Run(true, "/import", source);
            try
            {
                Assert.Equal(2, shown.Count);
                Assert.Contains("imported:\r\n", shown[1]);
                Assert.Contains("* a.dll\r\n", shown[1]);
                Assert.Contains("* b.dll\r\n", shown[1]);
                Assert.Equal("b", File.ReadAllText(Path.Combine(MsxDll.DllPath, "b.dll")));
            }
            finally
            {
                File.Delete(Path.Combine(MsxDll.DllPath, "a.dll"));
                File.Delete(Path.Combine(MsxDll.DllPath, "b.dll"));
            }
        }

        [Fact]
        public void WithoutAPathItShowsItsUsage()
        {
            List<string> shown = Run(true);
            Assert.Single(shown);
            Assert.Contains("Usage:\r\nformorg /Import path", shown[0]);
            Assert.DoesNotContain("You ran", shown[0]);

            shown = Run(true, "/Import");
            Assert.EndsWith("Usage:\r\nformorg /Import path\r\n\r\nYou ran:\r\nformorg /Import", shown[0]);
        }
    }
}
