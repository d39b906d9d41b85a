// Stands in for Windows' regedit.exe as the backup dialog (019 FormBackup, 020 RegistryKeyExporter) starts it:
// "/e FILE KEY" writes KEY with its subkeys and values to a .reg file, "/s FILE" imports such a file silently.
// Strings and DWORDs, the kinds the program's settings use; other kinds are written as strings.
using System;
using System.IO;
using System.Text;
using Microsoft.Win32;

namespace Regedit
{
	public static class Program
	{
		private const string Header = "Windows Registry Editor Version 5.00";

		public static int Main(string[] args)
		{
			if (args.Length == 3 && args[0].ToLower() == "/e")
			{
				string name = args[2].TrimEnd('\\');
				using (RegistryKey key = Root(ref name).OpenSubKey(name))
				{
					if (key == null)
						return 1;
					StringBuilder text = new StringBuilder(Header + "\r\n");
					Export(key, args[2].TrimEnd('\\'), text);
					File.WriteAllText(args[1], text.ToString(), Encoding.Unicode);
				}
				return 0;
			}
			if (args.Length == 2 && args[0].ToLower() == "/s")
			{
				Import(File.ReadAllLines(args[1]));
				return 0;
			}
			Console.Error.WriteLine("usage: regedit /e FILE KEY | regedit /s FILE");
			return 1;
		}

		/// <summary>
		/// Takes the root (HKEY_CURRENT_USER or HKEY_LOCAL_MACHINE) off the full key name.
		/// </summary>
		private static RegistryKey Root(ref string name)
		{
			int slash = name.IndexOf('\\');
			string root = slash < 0 ? name : name.Substring(0, slash);
			name = slash < 0 ? "" : name.Substring(slash + 1);
			return root.ToUpper() == "HKEY_LOCAL_MACHINE" ? Registry.LocalMachine : Registry.CurrentUser;
		}

		private static void Export(RegistryKey key, string fullName, StringBuilder text)
		{
			text.Append("\r\n[" + fullName + "]\r\n");
			foreach (string value in key.GetValueNames())
			{
				text.Append(value == "" ? "@" : Quote(value)).Append('=');
				if (key.GetValueKind(value) == RegistryValueKind.DWord)
					text.Append("dword:" + ((int)key.GetValue(value)).ToString("x8"));
				else
					text.Append(Quote(key.GetValue(value).ToString()));
				text.Append("\r\n");
			}
			foreach (string sub in key.GetSubKeyNames())
				using (RegistryKey child = key.OpenSubKey(sub))
					Export(child, fullName + "\\" + sub, text);
		}

		private static string Quote(string s)
		{
			return "\"" + s.Replace("\\", "\\\\").Replace("\"", "\\\"") + "\"";
		}

		private static void Import(string[] lines)
		{
			RegistryKey key = null;
			foreach (string line in lines)
			{
				if (line.StartsWith("[") && line.EndsWith("]"))
				{
					if (key != null)
						key.Close();
					string name = line.Substring(1, line.Length - 2);
					key = Root(ref name).CreateSubKey(name);
				}
				else if (key != null && (line.StartsWith("\"") || line.StartsWith("@=")))
				{
					int at = 0;
					string name = line[0] == '@' ? "" : Unquote(line, ref at);
					string data = line.Substring(line.IndexOf('=', at) + 1);
					if (data.StartsWith("dword:"))
						key.SetValue(name, Convert.ToInt32(data.Substring(6), 16), RegistryValueKind.DWord);
					else
					{
						at = 0;
						key.SetValue(name, Unquote(data, ref at));
					}
				}
			}
			if (key != null)
				key.Close();
		}

		/// <summary>
		/// Reads the quoted string that starts at s[at], undoing the \\ and \" escapes; at ends after its closing quote.
		/// </summary>
		private static string Unquote(string s, ref int at)
		{
			StringBuilder text = new StringBuilder();
			for (at++; s[at] != '"'; at++)
				text.Append(s[at] == '\\' ? s[++at] : s[at]);
			at++;
			return text.ToString();
		}
	}
}
