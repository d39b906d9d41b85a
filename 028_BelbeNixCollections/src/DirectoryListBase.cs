using System;
using System.IO;
using System.Collections;
using System.Reflection;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;


namespace BelbeNix.Collections
{
	/// <summary>
	/// This class stores a directory with items that implement IDirectoryItem.  Each
	/// item is stored in a single file in the specified directory.  It also allows you to
	/// listen for the changes that happen in the directory. It will notify the parent when someone has
	/// added/changed/removed/renamed the fileS in your directory
	/// </summary>
	public abstract class DirectoryListBase : CollectionBase
	{
		#region Public Events Members
		public event EventHandler ChangesDetected;

		public bool ListenForChanges
		{
			get	{return _listen;}
			set
			{
			}
		}

		private void StopListener()
		{
			if (_listener != null)
			{
				_listener.Changed -= new FileSystemEventHandler(OnChanged);
				_listener.Created -= new FileSystemEventHandler(OnChanged);
				_listener.Deleted -= new FileSystemEventHandler(OnChanged);
				_listener.Renamed -= new RenamedEventHandler(OnRenamed);
				_listener = null;
			}
		}
		
		private void ReCreateListener()
		{
			if (_listen)
			{
				StopListener();
				try
				{
					_listener = new FileSystemWatcher(_path, "*." +  Extension);
					_listener.Changed += new FileSystemEventHandler(OnChanged);
					_listener.Created += new FileSystemEventHandler(OnChanged);
					_listener.Deleted += new FileSystemEventHandler(OnChanged);
					_listener.Renamed += new RenamedEventHandler(OnRenamed);
					_listener.NotifyFilter = NotifyFilters.FileName|NotifyFilters.LastWrite;
					_listener.IncludeSubdirectories = false;
					_listener.EnableRaisingEvents = true;
				}
				catch
				{
					_listen = false;	// bad path
					_listener = null;
				}
			}
		}

		protected void OnChanged(object source, FileSystemEventArgs e)
		{
			if(!_ignore && ChangesDetected != null)
				ChangesDetected(this, EventArgs.Empty);
		}

		public void OnRenamed(object source, RenamedEventArgs e)
		{
			if (!_ignore  && ChangesDetected != null)
				ChangesDetected(this, EventArgs.Empty);
		}
		#endregion Public Events Members

		#region Properties
		protected string Extension
		{
			get	{return _extension;}
			set
			{
				if (_extension == value) return;
				_extension = value;
				ReloadAllItems();
				ReCreateListener();
			}
		}

		protected string Path
		{
			get	{return _path;}
			set
			{
				if (_path == value) return;
				_path = value;
				ReloadAllItems();
				ReCreateListener();
			}
		}
		#endregion Properties

		#region Protected Override Members
		protected override void OnClear()
		{
			_ignore = true;
			try
			{
				// we can't use the _list.Clear() since, we might still want the data
				foreach (object obj in InnerList)
				{
					File.Delete(ItemToPath(obj));
				}
			}
			finally
			{
				_ignore = false;
			}
		}

		protected override void OnRemove(int index, object value)
		{
			// delete the item
			_ignore = true;
			try
			{
				File.Delete(ItemToPath(value));
			}
			finally
			{
				_ignore = false;
			}
		}

		protected override void OnInsert(int index, object value)
		{
			SaveItem(ItemToPath(value), value);
		}
		#endregion Protected Override Members

		#region Private Members
		private string ItemToPath(object obj)
		{	// get the path and filename of the item
			IDirectoryItem item = (IDirectoryItem)obj;
			if (item.FileName != null
				&& Utils.Path.FileNameToText(item.FileName) == item.Name)
				return item.FileName;
			else
				return NameToPath(item.Name);
		}

		private string NameToPath(string name)
		{
			name = Utils.Path.TextToFileName(name);
			return System.IO.Path.Combine(Path, name + "." + Extension);
		}

		public void ReloadAllItems()
		{
			InnerList.Clear();
			if (Path == null || Extension == null)
				return;
			string[] files = Directory.GetFiles(Path, "*." + Extension);
			foreach (string file in files)
			{
				try
				{
					InnerList.Add(LoadItem(file));
				}
				catch
				{
					// problem loading a file, skip it and move on
				}
			}
		}

		public void SaveChanges(IDirectoryItem value)
		{
			/*
			 * You won't want to call this all the time.  This will be useful
			 * if you want to save the information that's in the object without
			 * renaming it (which will cause the NameChanged event to fire).
			 */
			if (!InnerList.Contains(value))
				throw new System.InvalidOperationException("List doesn't contain item yet");
			SaveItem(ItemToPath(value), value);
		}

		public void Rename(IDirectoryItem value, string newName)
		{
			/*
			 * This will change the name of the item and also save its changes.  You will want
			 * to use this most of the time, since it will allow you to work with the orginal
			 * file.
			 */
			if (value.Name == newName) return;

			if (!InnerList.Contains(value))
				throw new System.InvalidOperationException("List doesn't contain item yet");
			// Find old path and new path
			string oldPath = ItemToPath(value);
			string newPath = NameToPath(newName);

			/* If the new path is equal to the old path, then there is nothing to do
			 * and we leave.
			 */
			if (oldPath == newPath)
				return;

			/*
			 * Change the name of the item, save a copy of the old name, then
			 * try to save the item to the new path in case an exception is thrown
			 */
			string oldName = value.Name;
			try
			{
				value.Name = newName;
				SaveItem(newPath, value);

				// We were successful if we reached this point, so delete the old file
				_ignore = true;
				File.Delete(oldPath);
			}
			catch (Exception e)
			{
				// Something failed, restore the old name and throw it up
				value.Name = oldName;
				throw e;
			}
			finally
			{
				_ignore = false;
			}
		}
		#endregion Private Members

		#region Load and Save Item
		protected virtual object LoadItem(string path)
		{
			object o;

			using ( Stream _stream = new FileStream(path, FileMode.Open, FileAccess.Read) )
			{
				// Create an instance of the BinaryFormatter that reads only the items' own types
				IFormatter formatter = new BinaryFormatter();
				formatter.Binder = new ItemBinder();
				// Deserialize the item from the file and close the file stream
				o = formatter.Deserialize(_stream);
			}
			return o;
		}

		protected virtual void SaveItem(string path, object value)
		{
			IgnoreFileChanges = true;
			try
			{
				// Create an instance of the BinaryFormatter to format the serialization
				IFormatter formatter = new BinaryFormatter();
				// Create a filestream
				using (Stream _stream = new FileStream(path, FileMode.OpenOrCreate, FileAccess.Write))
				{
					// Serialize the item
					formatter.Serialize(_stream, value);
					// Close the stream
					_stream.Close();
				}
			}
			finally
			{
				IgnoreFileChanges = false;
			}
		}
		#endregion Load and Save Item

		#region Protected Members
		protected bool IgnoreFileChanges
		{
			get {return _ignore;}
			set {_ignore = value;}
		}
		#endregion Protected Members

		#region Methods
		public virtual FileInfo GetFileInfo(object value)
		{	//if we don't have the value return null;
			if (!this.InnerList.Contains(value))
				return null;

			try
			{
				return new FileInfo(ItemToPath(value));
			}
			catch
			{
				return null;
			}
		}
		#endregion Methods

		#region Fields
		private FileSystemWatcher _listener;
		private string _path;
		private string _extension;
		private bool _listen;
		private bool _ignore;
		#endregion Fields
	}

	#region ItemBinder
	/// <summary>
	/// Lets a saved item bring back only the project's own types and the plain values and
	/// collections they are built from.
	/// </summary>
	public class ItemBinder : SerializationBinder
	{
		public override Type BindToType(string assemblyName, string typeName)
		{
			Type type = Assembly.Load(assemblyName).GetType(typeName, true);

			if(!IsPermittedType(type))
				throw new SerializationException("Type '" + typeName + "' is not permitted in a saved item.");

			return type;
		}

		/// <summary>
		/// The project's own types (BelbeNix, BellaTor), enums, the System.Drawing values (Color,
		/// Point, Size...), and mscorlib's basic values, collections (with their comparers) and the
		/// holder that a saved Type comes back through. Saved charts and workspaces are read with
		/// the same rule.
		/// </summary>
		public static bool IsPermittedType(Type type)
		{
			if(type.IsArray)
				return IsPermittedType(type.GetElementType());

			if(typeof(Delegate).IsAssignableFrom(type))
				return false;

			if(type.IsGenericType)
			{
				foreach(Type argument in type.GetGenericArguments())
				{
					if(!IsPermittedType(argument))
						return false;
				}
			}

			string ns = type.Namespace;

			if(ns != null && (ns == "BelbeNix" || ns.StartsWith("BelbeNix.", StringComparison.Ordinal) || ns == "BellaTor" || ns.StartsWith("BellaTor.", StringComparison.Ordinal)))
				return true;

			if(type.IsEnum)
				return true;

			if(type.Assembly == typeof(System.Drawing.Color).Assembly)
				return type.IsValueType;

			if(type.Assembly == typeof(System.Collections.Specialized.StringCollection).Assembly)
				return ns == "System.Collections.Specialized";

			if(type.Assembly != typeof(object).Assembly)
				return false;

			if(type.IsPrimitive || type == typeof(string) || type == typeof(decimal) || type == typeof(DateTime) || type == typeof(TimeSpan) || type == typeof(Guid))
				return true;

			if(type.IsGenericType && type.GetGenericTypeDefinition() == typeof(Nullable<>))
				return true;

			if(type.FullName == "System.UnitySerializationHolder")
				return true;

			// a SortedList's default comparer carries the culture's CompareInfo
			return ns == "System.Collections" || ns == "System.Collections.Generic" || ns == "System.Collections.ObjectModel" || type == typeof(System.Globalization.CompareInfo);
		}
	}
	#endregion
}
