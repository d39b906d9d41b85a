using System;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Ipc;
using System.Runtime.Serialization.Formatters;

using BelbeNix;
using System.Runtime.Remoting.Messaging;
using RemoteObjects;

namespace BelbeNix.ChartsFramework
{
    /// <summary>
    /// Client side of the IPC link to the downloader. It is set up lazily on the first message.
    /// </summary>
    public static class IpcChannelClient
    {
        public static IpcChannel channel;
        
        public static BcRemoteObject service;

        /// <summary>
        /// The number of times that the channel has tried sending a message
        /// </summary>
        private static int errorCount;

        /// <summary>
        /// Opens an IPC channel and connects with the remote object
        /// </summary>
        public static void init()
        {
            channel = new IpcChannel();
            // Registering the same channel twice throws. init only runs while channel is null, but
            // it is assigned before registration, so a failed init is not retried.
            ChannelServices.RegisterChannel(channel, false);

            // Makes new BcRemoteObject instances act as proxies to the object at this IPC URL.
            RemotingConfiguration.RegisterWellKnownClientType(new WellKnownClientTypeEntry(typeof(BcRemoteObject), "ipc://localhost:9090/RemoteObject.rem"));

            //the code below is not necessary, but it is useful for debugging purposes
            string objectUrl;
            IMessageSink messageSink = channel.CreateMessageSink("ipc://localhost:9090/RemoteObject.rem", null, out objectUrl);
            Console.WriteLine("The URI of the message sink is {0}.", objectUrl);
            if (messageSink != null)
            {
                Console.WriteLine("The type of the message sink is {0}.", messageSink.GetType().ToString());
            }
            service = new RemoteObjects.BcRemoteObject();
        }

        /// <summary>
        /// Tells the downloader to update the login details for the currently selected profile
        /// </summary>
        public static void updateLoginDetails()
        {
            SendMessage("updateLogin");
        }

        /// <summary>
        /// Tells the downloader to open its settings dialog
        /// </summary>
        public static void openBcDownloaderSettingsDialog()
        {
            // An empty message asks the downloader to open its settings dialog.
            SendMessage("");
        }

        /// <summary>
        /// Sends a message to the BullCharts downloader
        /// </summary>
        /// <param name="msg"></param>
        public static void SendMessage(string msg)
        {
            // Tries the send again after a 1-second pause. errorCount is never reset, so after
            // five failures in total, across all calls, each later failure stops after one
            // attempt.
            while (true)
            {
                try
                {
                    //makes sure that the channel is initialised
                    if (channel == null)
                    {
                        init();
                    }
                    service.SetMessage(msg);
                    break;
                }
                catch (Exception)
                {
                    errorCount++;
                    if (errorCount >= 5)
                    {
                        break;
                    }
                    System.Threading.Thread.Sleep(1000);
                }
            }
        }
    }
}
