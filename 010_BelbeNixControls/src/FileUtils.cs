using System;
using System.IO;
using System.Windows.Forms;
using System.Collections;

namespace BelbeNix.Controls
{
	/// <summary>
	/// File & Directory utilities.
	/// </summary>
	public class FileUtils
	{
		private FileUtils() {}

		/// <summary>
		/// Sorting the files which is now sorted by name
		/// only, not by its sequential number like 
		///		1.xbps
		///		2.xbps
		///		10.xbps 
		/// after sorted 
		///		1.xbps
		///		10.xbps
		///		2.xbps *
		/// but the sequential is important in backtrace mode.
		/// the files should be sorted in its sequential order
		/// this method is writeen for it.
		/// </summary>
		/// <param name="files">sorted by sorter</param>
		/// <returns>sorted by sequential number order</returns>
		public static string[] GetSortedFiles(string[] files)
		{
			// Null or a single file is returned as given.
			if (files == null || files.Length < 2)
				return files;

			int size = files.Length;
			string[] ext = new string[size];
			string[] fileNames = new string[size];
			string extension;

			for (int i=0; i<size; i++)
			{
				ext[i] = Path.GetExtension(files[i]);
				// The base name is the text before the extension; names without one stay whole.
				fileNames[i] = files[i].Substring(0, files[i].Length - ext[i].Length);
			}

			extension = ext[0];
			for (int i=1; i<size; i++)
			{
				// Names with mixed extensions are returned in their original order.
				if (extension != ext[i])
				{
					// this method can process the files with same extension only
					return files;
				}
			}
			
			// Shorter base names first, so 2 comes before 10; names of one length sort as text.
			// The result is a new array and the input array is left unchanged.
			Array.Sort(fileNames, delegate(string a, string b)
			{
				return a.Length != b.Length ? a.Length - b.Length : string.Compare(a, b);
			});

			// combine filename+extension		
			for (int i=0; i<size; i++)
				fileNames[i] = fileNames[i] + extension;

			return fileNames;			
		}

		/// <summary>
		/// Does nothing unless both folders exist. Existing files are overwritten, the pattern
		/// applies at every level, and subfolders are created even when no file in them matches.
		/// </summary>
		public static void CopyDirectory(string source, string dest, string filePattern)
		{
			if (!Directory.Exists(source) || !Directory.Exists(dest)) 
				return;

			string[] files = null;
			if (filePattern == null || filePattern.Length == 0)
				files = Directory.GetFiles(source);
			else
				files = Directory.GetFiles(source, filePattern);
			foreach (string fileName in files)
				File.Copy(fileName, Path.Combine(dest, Path.GetFileName(fileName)), true);

			// Copy directories recursively
			foreach (string sourceDirectory in Directory.GetDirectories(source))
			{
				string destDirectoryName = Path.Combine(dest, Path.GetFileName(sourceDirectory));
				if (!Directory.Exists(destDirectoryName))
				{
					Directory.CreateDirectory(destDirectoryName);
				}
				CopyDirectory(sourceDirectory, destDirectoryName, filePattern);
			}
		}

		/// <summary>
		/// Appends to the caller's list without clearing it; folders are walked depth first.
		/// </summary>
		public static void GetAllFiles(string directory, string filePattern, IList list)
		{
			if (!Directory.Exists(directory) || list == null) 
				return;

			string[] files = null;
			if (filePattern == null || filePattern.Length == 0)
				files = Directory.GetFiles(directory);
			else
				files = Directory.GetFiles(directory, filePattern);
			foreach (string fileName in files)
				list.Add(fileName);

			// Collect files of subdirectories recursively
			foreach (string sourceDirectory in Directory.GetDirectories(directory))
			{
				GetAllFiles(sourceDirectory, filePattern, list);
			}
		}

		/// <summary>
		/// Total bytes of all matching files under the folder; 0 if the folder is missing.
		/// </summary>
		public static long GetFileSize(string directory, string filePattern)
		{
			if (!Directory.Exists(directory)) 
				return 0;

			System.Collections.ArrayList list = new System.Collections.ArrayList();
			GetAllFiles(directory, filePattern, list);
			long totalSize = 0;
			foreach (string file in list)
				if (File.Exists(file))
				{
					FileInfo info = new FileInfo(file);
					totalSize += info.Length;
				}

			return totalSize;
		}

		public static long GetFileSize(string filename)
		{
			if (!File.Exists(filename)) 
				return 0;

			return new FileInfo(filename).Length;
		}

		/// <summary>
		/// Case-insensitive comparison, so the extension must include its dot: ("chart", ".xbps")
		/// gives "chart.xbps", and "a.XBPS" is unchanged.
		/// </summary>
		public static string ForceFileExtension(string filename, string extension)
		{
			if (filename == null || filename == string.Empty || filename.Length == 0)
				return filename;

			if (Path.GetExtension(filename.ToLower()) != extension.ToLower())
				filename += extension;

			return filename;
		}

		/// <summary>
		/// File name followed directly by its last write time. Any error returns an empty string.
		/// </summary>
		public static string GetFileTimeStamp(string filename)
		{
			string str = "";

			try
			{
				str = filename +
				File.GetLastWriteTime(filename).ToString("yyyyMMdd hh:mm:ss");
			}
			catch
			{
			}

			return str;
		}
	}
}
