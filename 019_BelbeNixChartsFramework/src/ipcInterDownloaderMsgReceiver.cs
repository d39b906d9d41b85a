/*
 * Receives text messages from a downloader process over a local IPC remoting channel and turns
 * them into calls on the main MDI form. createChannel must run first: it stores the form, opens
 * and registers the server channel, publishes the DownloaderRemoteObject singleton and attaches
 * this receiver to RemoteObjectForDownloader.Cache. Notify parses "action=command,argument"
 * strings, and unregisterChannel takes the channel down.
 */
using System;
using System.Collections;
using System.Security.Principal;
using System.Runtime.Serialization.Formatters;
using System.Windows.Forms;
using Microsoft.Win32;
using System.Management;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Ipc;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Lifetime;
using RemoteObjectForDownloader;

namespace BelbeNix.ChartsFramework
{
    public class ipcInterDownloaderMsgReceiver : IObserver
    {
        public FormMDI parentForm;
        public IpcServerChannel serverChannel;
        public void Notify(String msg)
        {
            // Lowercasing happens before the split, so "Action=RunAlert,Daily" gives name
            // "action", cmd "runalert" and the argument "daily" in lowercase.
            var tokens = msg.ToLower().Split('=');
            // A message without '=' is ignored.
            if (tokens.Length > 1)
            {
                var name = tokens[0];//action
                var param = tokens[1].Split(',');
                var cmd = param[0];//refresh_other_sec,runalert

                if (name == "action")
                {
                    if (cmd == "runalert")
                    {
                        // A runalert command with no argument after the comma does nothing.
                        if (param.Length > 1)
                            parentForm.runAlertScanByType(param[1]);
                    }
                    else if (cmd == "refresh_other_sec")
                    {
                        // Passes the command text "refresh_other_sec" itself, not any argument
                        // from the message.
                        parentForm.RefreshSymbolManager(cmd);
                    }
                }

            }
        }

        public void unregisterChannel()
        {
            // Expects createChannel to have set serverChannel.
            ChannelServices.UnregisterChannel(serverChannel); //unregister channel
            serverChannel = null;
        }

        public void createChannel(FormMDI form)
        {
            parentForm = form;

            IDictionary channelProperties = new Hashtable();
            channelProperties["portName"] = "localhost:9091";
            using (WindowsIdentity currentUser = WindowsIdentity.GetCurrent())
            {
                // Sets the current Windows user's name as the group allowed to connect to the
                // channel.
                channelProperties["authorizedGroup"] = currentUser.Name;
            }

            BinaryServerFormatterSinkProvider formatterProvider = new BinaryServerFormatterSinkProvider();
            // Low limits which types the binary formatter will deserialize from clients.
            formatterProvider.TypeFilterLevel = TypeFilterLevel.Low;

            serverChannel = new IpcServerChannel(channelProperties, formatterProvider);
            ChannelServices.RegisterChannel(serverChannel, false);

            foreach (string url in
            ((ChannelDataStore)serverChannel.ChannelData).ChannelUris)
            {
                System.Console.WriteLine("The channel URI is {0}.", url);
            }

            RemotingConfiguration.RegisterWellKnownServiceType(typeof(DownloaderRemoteObject), "RemoteObjectForDownloader.rem", WellKnownObjectMode.Singleton);
            RemoteObjectForDownloader.Cache.Attach(this);

            string[] urls = serverChannel.GetUrlsForUri("RemoteObjectForDownloader.rem");
            if (urls.Length > 0)
            {
                string objectUrl = urls[0];
                string objectUri;
                serverChannel.Parse(objectUrl, out objectUri);
            }

        }
    }

}
