/*
 * Copies a list of files to paired destinations as a progress-reporting update task. Source entry
 * i goes to destination entry i. PerformStartupChecks reports whether the sources exist.
 * StartUpdate then copies them in order, raising StatusChanged after each copy and UpdateComplete
 * at the end.
 */
using System;
using System.IO;
using System.Collections;
using System.Windows.Forms;

using BelbeNix.Controls;
using BelbeNix.Utils;

namespace BelbeNix.DataManager
{
	public class FileCopyer : IUpdateTask
	{
		private ArrayList _sourceList;
		private ArrayList _destList;
		private string _message="";
		private string _report="";
		private int _percent;

		public event EventHandler StatusChanged;
		public event EventHandler UpdateComplete;
		public event ExceptionEventHandler ExceptionThrown;
		
		public FileCopyer(ArrayList source, ArrayList dest, string message, string report)
		{
			// Both lists must be the same length, since StartUpdate indexes both with one counter.
			if(source == null || dest == null || source.Count != dest.Count)
				throw new ArgumentException("File list error.");

			_sourceList = source;
			_destList = dest;

			//set our strings
			_message = message;
			_report = report;
		}

		public bool PerformStartupChecks()
		{
			//Search for whether the files exist
			foreach (string sourceName in _sourceList)
			{
				// One missing source fails the whole check; an empty list passes.
				if (! File.Exists(sourceName))
					return false;
			}

			return true;
		}

		/*		Public Methods		*/
		public void StartUpdate()
		{
			_percent = 0;

			try
			{
				//copy the file
				for(int i = 0; i < _sourceList.Count; i++)
				{
					string dirPath = System.IO.Path.GetDirectoryName((string) _destList[i]);
					if (!Directory.Exists(dirPath))
						Directory.CreateDirectory(dirPath);

					// Setting Normal attributes clears a read-only flag, so the overwriting copy
					// below can replace the file.
					if(File.Exists((string) _destList[i]))
						File.SetAttributes((string) _destList[i], FileAttributes.Normal);

					// A source whose name fails this check is skipped without notice and does not
					// advance the percentage.
					if(BelbeNix.Utils.Path.IsFileNameValid(System.IO.Path.GetFileNameWithoutExtension((string) _sourceList[i]),true))
					{
						File.Copy((string) _sourceList[i], (string) _destList[i], true);

						//update our percent complete status.
						_percent = (i+1)*100/_sourceList.Count;
						OnStatusChanged();
					}
				}				
			}
			catch(Exception e)
			{
				// The first failure ends the loop, so later files are not copied. If no
				// ExceptionThrown handler exists, this rethrows and UpdateComplete is never
				// raised.
				OnExceptionThrown(e);
			}

			OnUpdateComplete();
		}

		public void CancelUpdate()
		{}

		public bool CanBeCancelled
		{
			get {return true;}
		}

		public bool CancelButWaitTilFinish
		{
			get {return false;}
		}

		public int PercentComplete
		{
			get{return _percent;}
		}

		public string StatusText
		{
			get{return _message;}
		}

		public string Report
		{
			get{return _report;}
		}

		private void OnStatusChanged()
		{
			if(StatusChanged != null)
				StatusChanged(this, EventArgs.Empty);
		}

		private void OnUpdateComplete()
		{
			if(UpdateComplete != null)
				UpdateComplete(this, EventArgs.Empty);
		}

		private void OnExceptionThrown(Exception e)
		{
			if(ExceptionThrown != null)
				ExceptionThrown(this, new ExceptionEventArgs(e));
			else throw new ApplicationException("Error copying files", e);
		}
	}
}
