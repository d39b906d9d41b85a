using System;
using System.Collections;
using System.IO;
using System.Drawing;
using System.Xml;
using System.Windows.Forms;
using BelbeNix.Collections;
using BelbeNix.Controls;
using BelbeNix.Utils;
using BelbeNix.BullSignal;
using Path = BelbeNix.Utils.Path;
using MessageList = BelbeNix.Controls.MessageList;

namespace BelbeNix.BullScan
{
	/// <summary>
	/// Represents a strongly typed collection of <see cref="Scan"/>.
	/// </summary>
	public class ScanCollection : CollectionBase
	{
		/// <summary>
		/// Process-wide singleton; created and filled on first access to Scans under a lock, with
		/// the null check repeated inside the lock so only one thread loads.
		/// </summary>
		private static ScanCollection _scans;
		/// <summary>
		/// Set around file operations this class performs itself; nothing in the shown code reads
		/// it.
		/// </summary>
		private bool _ignore;

		private static string Ext
		{
			get
			{
				return Preferences.ScanFileExtension;
			}
		}

		private static string CustomPath
		{
			get
			{
				return Preferences.CustomScanPath;
			}
		}

		public static ScanCollection Scans
		{
			get
			{
				if (_scans == null)
				{
					lock(typeof(ScanCollection))
					{
						if (_scans == null)
						{
							ScanCollection scans = new ScanCollection();
							// Loading runs inside the lock, so the first caller blocks until every
							// scan file is read and any error dialog is closed.
							scans.LoadAllScans();
							_scans = scans;
						}
					}
				}
				return _scans;
			}
		}
		/// <summary>
		/// Adds a <see cref="Scan"/> with the specified value to the 
		/// <see cref="ScanCollection"/>.
		/// </summary>
		/// <param name="value">The <see cref="Scan"/> to add.</param>
		/// <returns>The index at which the new element was inserted.</returns>
		public int Add(Scan value)
		{
			return List.Add(value);
		}

		/// <summary>
		/// Gets or sets the <see cref="Scan"/> at the given index in this <see cref="ScanCollection"/>.
		/// </summary>
		public Scan this[int index]
		{
			get { return (Scan) List[index]; }
			set { List[index] = value; }
		}

		/// <summary>
		/// Inserts a <see cref="Scan"/> into the <see cref="ScanCollection"/> at the specified index.
		/// </summary>
		/// <param name="index">The zero-based index where <paramref name="value"/> should be inserted.</param>
		/// <param name="value">The <see cref="Scan"/> to insert.</param>
		/// <seealso cref="Add"/>
		public void Insert(int index, Scan value)
		{
			List.Insert(index, value);
		}

		/// <summary>
		/// Removes a specific <see cref="Scan"/> from the <see cref="ScanCollection"/>.
		/// </summary>
		/// <param name="value">The <see cref="Scan"/> to remove from the <see cref="ScanCollection"/>.</param>
		/// <exception cref="ArgumentException">
		/// <paramref name="value"/> is not found in the Collection. 
		/// </exception>
		public void Remove(Scan value)
		{
			List.Remove(value);
		}

		/// <summary>
		/// Copies the elements to a one-dimensional <see cref="Scan"/> instance beginning at the specified index.
		/// <seealso cref="ICollection"/>
		/// </summary>
		/// <param name="array">The one-dimensional <see cref="Scan"/> that is the destination of the values copied from <see cref="ScanCollection"/>. </param>
		/// <param name="index">The index in <paramref name="array"/> where copying begins. </param>
		/// <exception cref="ArgumentException">
		/// The destination array was created as type <see cref="Scan"/>, and the type of the <see cref="ScanCollection"/> is not <see cref="Scan"/> 
		/// or a type that can be converted to type <see cref="Scan"/>. 
		/// </exception>
		/// <exception cref="ArgumentNullException"><paramref name="array"/> is a null reference (<b>Nothing</b> in Visual Basic). </exception>
		/// <exception cref="ArgumentOutOfRangeException"><paramref name="index"/> is less than zero. </exception>
		/// <exception cref="ArgumentException">
		/// <para><paramref name="array"/> is multidimensional. </para>
		/// <para>-or-</para>
		/// <para>The number of elements in the source <see cref="ScanCollection"/> is greater than the available space from <paramref name="index"/> to the end of the destination <paramref name="array"/>. </para>
		/// <para>-or-</para>
		/// <para>The type of the source <see cref="ScanCollection"/> cannot be cast automatically to the type of the destination <paramref name="array"/>.</para>
		/// </exception>
		public void CopyTo(Scan[] array, int index)
		{
			List.CopyTo(array, index);
		}

		/// <summary>
		/// Determines whether a specified <see cref="Scan"/> is in the
		/// <see cref="ScanCollection"/>.
		/// </summary>
		/// <param name="value">
		/// The <see cref="Scan"/> to locate in the
		/// <see cref="ScanCollection"/>.
		/// </param>
		/// <returns>
		/// <see langword="true"/> if <paramref name="value"/> is found in the 
		/// <see cref="ScanCollection"/>; 
		/// otherwise, <see langword="false"/>.
		/// </returns>
		public bool Contains(Scan value)
		{
			return List.Contains(value);
		}

		/// <summary>
		/// Returns the zero-based index of the first occurrence of a
		/// <see cref="Scan"/> in the <see cref="ScanCollection"/>.
		/// </summary>
		/// <param name="value">The <see cref="Scan"/> to locate in the <see cref="ScanCollection"/>.</param>
		/// <returns>
		/// The zero-based index of the first occurrence of <paramref name="value"/> in the 
		/// <see cref="ScanCollection"/>, if found; otherwise, -1.
		/// </returns>
		public int IndexOf(Scan value)
		{
			return List.IndexOf(value);
		}

		/// <summary>
		/// Removing through List deletes the scan's custom file and hides the built-in of the same
		/// name or original name, so the scan does not reappear on the next load.
		/// </summary>
		protected override void OnRemove(int index, object value)
		{
			Scan scan = (Scan)value;
			_ignore = true;
			try
			{
				// The delete runs before the hide step; if it throws, the removal is aborted and
				// the built-in is left unhidden.
				File.Delete(ItemToPath(scan));
			}
			finally
			{
				_ignore = false;
			}
			// mark the matching built-in scan as hidden so it isn't loaded again
			try 
			{
				if (scan.Name != null && File.Exists(NameToBuiltInPath(scan.Name)))
					MarkBuiltInScanHidden(scan.Name);
				if (scan.OriginalName != null && File.Exists(NameToBuiltInPath(scan.OriginalName)))
					MarkBuiltInScanHidden(scan.OriginalName);
			}
			catch {}
		}
		/// <summary>
		/// Inserting through List writes the scan to disk at once; loading uses InnerList instead
		/// so it does not rewrite every file it reads.
		/// </summary>
		protected override void OnInsert(int index, object value)
		{
			SaveItem(ItemToPath((Scan)value), value);
		}
		private string ItemToPath(Scan scan)
		{
			// FileName will be null when it's brand new scan and hasn't been assigned
			// a file name yet
			// also, some built-in scans were resaved with square brackets instead of {}
			// for family attributes - the saving didn't apply the path to text
			// filename conversion so we ended up with scans both deserialized from
			// the built-in path and the user path, with the same name, but slightly
			// different filenames (square brackets, not converted to %XX characters)
			// the lines below check for the presence of a file name
			// AND whether it computes to be the same as the scan name
			if (scan.FileName != null && Path.FileNameToText(scan.FileName) == scan.Name)
				return scan.FileName;
			return NameToPath(scan.Name);
		}
		
		/// <summary>
		/// A renamed built-in keeps its built-in file under OriginalName, so that name is tried
		/// before the current one.
		/// </summary>
		private string ItemToBuiltInPath(Scan scan)
		{
			if (scan.OriginalName != null)
				return NameToBuiltInPath(scan.OriginalName);
			return NameToBuiltInPath(scan.Name);
		}

		/// <summary>
		/// Names are converted to file-safe text before the extension is added, so a name with
		/// reserved characters still maps to one file.
		/// </summary>
		private string NameToPath(string name)
		{
			name = Path.TextToFileName(name);
			return System.IO.Path.Combine(CustomPath, name + "." + Ext);
		}
		private string NameToBuiltInPath(string name)
		{
			name = Path.TextToFileName(name);
			return System.IO.Path.Combine(Preferences.BuiltInScanPath, name + "." + Ext);
		}

		public void LoadAllScans()
		{
			Set scanNames = new Set();
			Scan scan;
			//keep a set of scan names being loaded
			//so we know which ones have errors, and not to 
			//load built-in scans with the same name
			ArrayList errors = new ArrayList();
			// A missing custom folder is created and there is nothing in it to read, so only
			// built-ins and the hidden list are loaded.
			if (!Directory.Exists(Preferences.CustomScanPath))
			{
				Directory.CreateDirectory(Preferences.CustomScanPath);
			}
			else
			{
				foreach (string pathToFile in Directory.GetFiles(Preferences.CustomScanPath, "*." + Ext))
				{
					//read in custom scans
					try
					{
						scan = Scan.Deserialize(pathToFile);
						if (scan == null) throw new ApplicationException("Scan could not be deserialized");
						// InnerList skips OnInsert, so loaded scans are not written back to disk.
						InnerList.Add(scan);
						if (!scanNames.Contains(scan.Name))
							scanNames.Add(scan.Name);
						// we don't need to check here whether OriginalName is already
						// in scanNames; if it is, there are extra files in the 
						// built-in scan path that are pointless -- this scan has Org name, so
						// it's obviously overriding the built-in directory
						if (scan.OriginalName != null && !scanNames.Contains(scan.OriginalName))
							scanNames.Add(scan.OriginalName);
					}
					catch (Exception e)
					{
						string name = System.IO.Path.GetFileNameWithoutExtension(pathToFile);
						try
						{
							// If the file name cannot be converted back to text, the raw file name
							// is shown in the error list instead.
							name = Path.FileNameToText(name);
						}
						catch {}
						MessageList.Message m = new MessageList.Message(name, e.Message);
						m.Icon = SystemIcons.Warning;
						errors.Add(m);
					}
				}
			}
			// keep track of which scan names are hidden
			// so we don't load them when reading the built-in directory
			foreach (string name in GetHiddenScans())
			{
				if (!scanNames.Contains(name))
					scanNames.Add(name);
			}
			if (Directory.Exists(Preferences.BuiltInScanPath))
			{
				foreach (string pathToFile in Directory.GetFiles(Preferences.BuiltInScanPath, "*." + Ext))
				{
					// read in built-in scans
					try
					{
						// The built-in's name comes from its file name, not its contents, so it
						// can be matched against loaded and hidden names before the file is read.
						string scanName = Path.FileNameToText(System.IO.Path.GetFileNameWithoutExtension(pathToFile));
						// check if scan was loaded already, skip if it was
						if (scanNames.Contains(scanName))
							continue;
						scan = Scan.Deserialize(pathToFile);
						if (scan == null) throw new ApplicationException("Scan could not be deserialized");
						//it's deserialized from the built-in directory -- it ought to have no file name
						scan.FileName = null;
						//it's also currently named the same as the file (the filename is used for the name)
						scan.OriginalName = scan.Name;
						InnerList.Add(scan);
					}
					catch (Exception e)
					{
						string name = System.IO.Path.GetFileNameWithoutExtension(pathToFile);
						try
						{
							name = Path.FileNameToText(name);
						}
						catch {}
						MessageList.Message m = new MessageList.Message(name, e.Message + "\r\nThis is a built-in scan.");
						m.Icon = SystemIcons.Warning;
						errors.Add(m);
					}
				}
			}
			//show an error dialog if necessary
			if (errors.Count > 0)
			{
				using (MessageListDialog dialog = new MessageListDialog())
				{
					dialog.Text = "Error Loading Scans";
					dialog.Title = "The following scans could not be loaded:";
					dialog.AddItems(errors);
					dialog.ShowDialog();
				}
			}
		}

		public string CreateName(string defaultName)
		{
			// Case-insensitive, so "Scan" and "scan" count as the same name.
			Hashtable names = new Hashtable(CaseInsensitiveHashCodeProvider.Default, CaseInsensitiveComparer.Default);
			foreach (Scan scan in this)
			{
				if (!names.Contains(scan.Name))
					names.Add(scan.Name, null);
			}
			if (!names.Contains(defaultName)) return defaultName;
			// Numbering starts at 2, for example "New Scan", then "New Scan 2", "New Scan 3".
			int i = 1;
			string name;
			do
			{
				i = i + 1;
				name = defaultName + " " + i.ToString();
			} while (names.Contains(name));
			return name;
		}
		public void Rename(Scan value, string newName)
		{
			if (value.Name == newName) return;
			// Only a scan already in the list has a file that can be renamed.
			if (!InnerList.Contains(value)) throw new InvalidOperationException("List doesn't contain item yet");
			string currentPath = ItemToPath(value);
			string pathForNewName = NameToPath(newName);
			// A built-in being renamed for the first time takes its old name as OriginalName; the
			// built-in then stays hidden and its custom copy can still be restored.
			if (value.OriginalName == null && File.Exists(ItemToBuiltInPath(value)))
				// rename scans copy the built-in copy to the presets directory
				// with the old name as the original name
				// this preserves the hiding of the original, and also allows the new built-in
				// scan to appear
				value.OriginalName = value.Name;
			// When old and new names map to the same path, saving and then deleting would remove
			// the only copy, so nothing is written to disk.
			if (currentPath != pathForNewName)
			{
				string name = value.Name;
				try
				{
					_ignore = true;
					value.Name = newName;
					// The new file is written before the old one is deleted so a failed write does
					// not lose the scan; the name is put back if anything throws. A name that differs
					// only in letter case may be the same file, so that file is moved to the new name
					// first and not deleted.
					if (string.Compare(currentPath, pathForNewName, true) == 0 && File.Exists(currentPath))
						File.Move(currentPath, pathForNewName);
					SaveItem(pathForNewName, value);
					if (string.Compare(currentPath, pathForNewName, true) != 0)
						File.Delete(currentPath);
				}
				catch (Exception e)
				{
					value.Name = name;
					// "throw e" resets the stack trace to this line.
					throw e;
				}
				finally
				{
					_ignore = false;
				}
			}
		}
		public void SaveChanges(Scan value)
		{
			if (!InnerList.Contains(value)) throw new InvalidOperationException("List doesn't contain item yet");
			SaveItem(ItemToPath(value), value);
		}
		public void AddStream(Stream s, string fileName)
		{
			Scan newScan = Scan.Deserialize(s, null);
			// if a filename was passed in, the filename overrides the scan name
			if (fileName != null)
				newScan.Name = Path.FileNameToText(System.IO.Path.GetFileNameWithoutExtension(fileName));
			Scan scan = null;
			foreach (Scan s2 in this)
			{
				// Duplicates are matched ignoring case, as in CreateName.
				if (s2.Name.ToLower() == newScan.Name.ToLower())
				{
					scan = s2;
					break;
				}
			}
			if (scan != null)
			{
				if (MessageBox.Show("There is already a scan called " + newScan.Name + ".\r\nWould you like to replace it?", Preferences.AppName, MessageBoxButtons.OKCancel, MessageBoxIcon.Information) == DialogResult.OK)
				{
					// Remove deletes the old file and may hide a built-in before the imported scan
					// is added and saved.
					Remove(scan);
				}
				else
					return;
			}
			Add(newScan);
		}
		/// <summary>
		/// Get the FileInfo for the file that would be used by the Save As dialog
		/// </summary>
		public virtual FileInfo GetFileInfo(Scan value)
		{
			if (!InnerList.Contains(value)) return null;
			try
			{
				string path = ItemToPath(value);
				// fall back to the built-in file when there is no custom file
				if (!File.Exists(path))
					path = ItemToBuiltInPath(value);
				// Points at the built-in file when the scan has no custom file yet.
				return new FileInfo(path);
			}
			catch
			{
				return null;
			}
		}
		private void SaveItem(string path, object value)
		{
			try
			{
				Scan scan = (Scan)value;
				using (StreamWriter sw = new StreamWriter(path, false))
				{
					// Saved as tab-indented XML, one tab per level.
					XmlTextWriter w = new XmlTextWriter(sw);
					w.Formatting = System.Xml.Formatting.Indented;
					w.Indentation = 1;
					w.IndentChar = '\t';
					w.WriteStartDocument();
					scan.Serialize(w);
					w.WriteEndDocument();
				}
			}
			catch
			{
				throw;
			}
		}
		private ICollection GetHiddenScans()
		{
			Hashtable names = new Hashtable();
			try
			{
				string path = System.IO.Path.Combine(Preferences.CustomScanPath, "hiddenscans.txt");
				if (File.Exists(path))
				{
					using (TextReader tr = new StreamReader(path))
					{
						// Blank lines and repeated names are skipped; read errors give an empty or
						// partial list.
						while (tr.Peek() > -1)
						{
							string line = tr.ReadLine();
							if (line.Length > 0 && !names.Contains(line))
								names.Add(line, null);
						}
					}
				}
			}
			catch {}
			return names.Keys;
		}
		private void MarkBuiltInScanHidden(string name)
		{
			// check to see if this scan has been hidden previously
			foreach (string scanName in GetHiddenScans())
			{
				// The match is case-sensitive, although the loader's name set may not be.
				if (name == scanName)
					return;
			}
			// if not, hide it by adding it to the file hiddenscans.txt
			try
			{
				string path = System.IO.Path.Combine(Preferences.CustomScanPath, "hiddenscans.txt");
				// Append mode creates the file when it does not exist.
				using (FileStream fs = File.Open(path, FileMode.Append))
				{
					using (StreamWriter sw = new StreamWriter(fs))
					{
						sw.WriteLine(name);
					}
				}
			}
			catch {}
		}
		
		public Scan RestoreOriginal(Scan scan)
		{
			string fileName = ItemToBuiltInPath(scan);
			if (!File.Exists(fileName))
			{
				System.Windows.Forms.MessageBox.Show("Could not find original file", Preferences.AppName, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
				return null;
			}
			Scan newScan;
			try
			{
				newScan = Scan.Deserialize(fileName);
				if (newScan == null) throw new ApplicationException("Scan file was empty");
			}
			catch (Exception e)
			{
				System.Windows.Forms.MessageBox.Show("Could not load original scan:\r\n" + e.Message, Preferences.AppName, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
				return null;
			}
			if (MessageBox.Show("Are you sure you want to restore this scan?\r\nAny changes you have made will be lost.", Preferences.AppName, MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.No)
				return null;
			// Changed on InnerList, so OnRemove does not hide the built-in and OnInsert does not
			// copy it to the custom folder.
			InnerList.Add(newScan);
			InnerList.Remove(scan);
			// Deleting the custom file lets the built-in load again next time, since it was never
			// added to the hidden list.
			File.Delete(ItemToPath(scan));
			return newScan;
		}
		public bool IsModifiedBuiltInScan(Scan scan)
		{
			// this function is used to test whether the restore menu item should appear
			if (!IsOrWasBuiltInScan(scan)) return false;
			// A built-in counts as modified once it has a file of its own in the custom folder.
			return File.Exists(ItemToPath(scan));
		}
		public bool IsOrWasBuiltInScan(Scan scan)
		{
			// also tests whether the scan was deleted from the presets directory
			return File.Exists(ItemToBuiltInPath(scan));
		}
	}
}
