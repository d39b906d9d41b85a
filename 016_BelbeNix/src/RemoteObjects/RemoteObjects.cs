using System;
using System.Collections.Generic;

// The local IPC objects of the data downloader and the charting program (.NET Remoting over IPC):
// each program hosts one object and sends messages to the other's.
namespace RemoteObjects
{
	/// <summary>
	/// Receives the messages the charting program sends to the data downloader.
	/// </summary>
	public interface IObserver
	{
		void Notify(string msg);
	}

	/// <summary>
	/// The observers in the downloader's process; a message set on its remote object goes to each.
	/// </summary>
	public static class Cache
	{
		internal static readonly ObserverList<IObserver> Observers = new ObserverList<IObserver>((o, msg) => o.Notify(msg));

		public static void Attach(IObserver observer)
		{
			Observers.Attach(observer);
		}
	}

	/// <summary>
	/// The downloader's object at ipc://localhost:9090/RemoteObject.rem.
	/// </summary>
	public class BcRemoteObject : MessageObject
	{
		public void SetMessage(string message)
		{
			Cache.Observers.Notify(message);
		}
	}

	/// <summary>
	/// A hosted singleton that lives as long as its process.
	/// </summary>
	public abstract class MessageObject : MarshalByRefObject
	{
		public override object InitializeLifetimeService()
		{
			return null;
		}
	}

	internal class ObserverList<T>
	{
		private readonly List<T> observers = new List<T>();
		private readonly Action<T, string> notify;

		public ObserverList(Action<T, string> notify)
		{
			this.notify = notify;
		}

		public void Attach(T observer)
		{
			lock (observers)
			{
				if (!observers.Contains(observer))
					observers.Add(observer);
			}
		}

		public void Notify(string msg)
		{
			T[] list;
			lock (observers)
				list = observers.ToArray();
			foreach (T observer in list)
				notify(observer, msg);
		}
	}
}

namespace RemoteObjectForDownloader
{
	/// <summary>
	/// Receives the messages the data downloader sends to the charting program.
	/// </summary>
	public interface IObserver
	{
		void Notify(string msg);
	}

	/// <summary>
	/// The observers in the charting program's process.
	/// </summary>
	public static class Cache
	{
		internal static readonly RemoteObjects.ObserverList<IObserver> Observers = new RemoteObjects.ObserverList<IObserver>((o, msg) => o.Notify(msg));

		public static void Attach(IObserver observer)
		{
			Observers.Attach(observer);
		}
	}

	/// <summary>
	/// The charting program's object at ipc://localhost:9091/RemoteObjectForDownloader.rem.
	/// </summary>
	public class DownloaderRemoteObject : RemoteObjects.MessageObject
	{
		public void SetMessage(string message)
		{
			Cache.Observers.Notify(message);
		}
	}
}
