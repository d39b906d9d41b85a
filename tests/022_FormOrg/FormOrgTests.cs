using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using Xunit;

namespace Tests.FormOrg
{
    // FormOrg.exe runs from a copy of its install folder, in an application domain of its own (so it
    // is the entry assembly), and each window it opens is read and answered from Application.Idle.
    public class FormOrgTests
    {
        static readonly string Exe = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../022_FormOrg/bin/Debug/FormOrg.exe");

        static List<string> Run(string installDir, bool acceptCopyright, params string[] args)
        {
            File.Copy(Exe, Path.Combine(installDir, "FormOrg.exe"), true);
            AppDomain domain = AppDomain.CreateDomain("FormOrg", null, AppDomain.CurrentDomain.SetupInformation);
            try
            {
                domain.SetData("accept", acceptCopyright);
                domain.DoCallBack(AnswerWindows);
                domain.ExecuteAssembly(Path.Combine(installDir, "FormOrg.exe"), args);
                return (List<string>)domain.GetData("shown");
            }
            finally
            {
                AppDomain.Unload(domain);
            }
        }

        static void AnswerWindows()
        {
            List<string> shown = new List<string>();
            AppDomain.CurrentDomain.SetData("shown", shown);
            Application.Idle += delegate
            {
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

        static string NewFolder(params string[] parts)
        {
            string dir = Path.Combine(Path.GetTempPath(), "formorg-" + Guid.NewGuid().ToString("N"), Path.Combine(parts));
            Directory.CreateDirectory(dir);
            return dir;
        }

        [Fact]
        public void ImportCopiesTheFunctionDllsOnceTheCopyrightIsAccepted()
        {
            string install = NewFolder("BullCharts");
            Directory.CreateDirectory(Path.Combine(install, "External Function DLLs"));
            string source = NewFolder("cd");
            string sourceDlls = Path.Combine(source, "External Function DLLs");
            Directory.CreateDirectory(sourceDlls);
            File.WriteAllText(Path.Combine(sourceDlls, "a.dll"), "a");
            File.WriteAllText(Path.Combine(sourceDlls, "b.dll"), "b");
            File.WriteAllText(Path.Combine(source, "~COPYRIGHT~.~~~"), "(c) the maker");

            List<string> declined = Run(install, false, "/Import", source);
            Assert.Equal(new[] { "copyright: (c) the maker" }, declined);
            Assert.Empty(Directory.GetFiles(Path.Combine(install, "External Function DLLs")));

            List<string> shown = Run(install, true, "/import", source);
            Assert.Equal(2, shown.Count);
            Assert.Contains("imported:\r\n", shown[1]);
            Assert.Contains("* a.dll\r\n", shown[1]);
            Assert.Contains("* b.dll\r\n", shown[1]);
            Assert.Equal("b", File.ReadAllText(Path.Combine(install, "External Function DLLs", "b.dll")));
        }

        [Fact]
        public void WithoutAPathItShowsItsUsage()
        {
            string install = NewFolder("BullCharts");
            List<string> shown = Run(install, true);
            Assert.Single(shown);
            Assert.Contains("Usage:\r\nformorg /Import path", shown[0]);
            Assert.DoesNotContain("You ran", shown[0]);

            shown = Run(install, true, "/Import");
            Assert.EndsWith("Usage:\r\nformorg /Import path\r\n\r\nYou ran:\r\nformorg /Import", shown[0]);
        }
    }
}
