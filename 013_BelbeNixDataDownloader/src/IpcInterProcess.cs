/*
 * Opens an IPC remoting server channel, publishes BcRemoteObject as a singleton under
 * 'RemoteObject.rem', and attaches itself to Cache as an observer. Notify passes the message
 * 'updateLogin' to the controller's login refresh and passes every other message to its settings
 * dialog, both through the controller's from-another-thread methods.
 */
using RemoteObjects;
using System;
using System.Collections;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Ipc;

namespace BelbeNix.Data.Downloader
{
    public class IpcInterProcess : IObserver
    {
        public delegate void InvokeDelegate();

        public Controller controller;

        public void Notify(string msg)
        {
            if (msg == "updateLogin")
            {
                controller.refreshLoginDetailsFromAnotherThread();
            }
            else
            {
                controller.ShowSettingsDialogFromAnotherThread();
            }
        }

        public void createChannel(Controller con)
        {
            // Set first because Notify dereferences controller once this object is attached as an
            // observer.
            controller = con;

            IpcServerChannel channel;
            try
            {
                channel = new IpcServerChannel("localhost:9090");
            }
            catch (Exception)
            {
                // If the first channel cannot be created, a second one is built from a property
                // table with a different port name and exclusiveAddressUse set to false.
                IDictionary properties = new Hashtable();
                properties["portName"] = "LiveConnectMediaPlayer";
                properties["exclusiveAddressUse"] = false;
                channel = new IpcServerChannel(properties, null);
            }

            // The false argument registers the channel without remoting security.
            ChannelServices.RegisterChannel(channel, false);

            foreach (var item in ((ChannelDataStore)channel.ChannelData).ChannelUris)
            {
                System.Console.WriteLine("The channel URI is {0}.", item);
            }

            RemotingConfiguration.RegisterWellKnownServiceType(
                typeof(BcRemoteObject),
                "RemoteObject.rem",
                WellKnownObjectMode.Singleton);

            Cache.Attach(this);

            var uris = channel.GetUrlsForUri("RemoteObject.rem");
            if (uris.Length > 0)
            {
                string u = uris[0];

                string objectUri;
                channel.Parse(u, out objectUri);
            }
        }
    }
}
