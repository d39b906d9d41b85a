// Stand-in for the data server the data agent (001 DataAgent) reaches at
// belbenix_tcp://{Host}:{Port}/DataServer. Start: DataServer.exe <port> <users file> <prices folder>
using System;
using System.Net;
using System.Runtime.Remoting;
using System.Threading;
using System.Runtime.Remoting.Channels;
using BelbeNix.Connections.New.TcpChannel;

namespace BelbeNix.Stubs.DataServer
{
    public static class Program
    {
        /// <summary>
        /// Listens on 127.0.0.1:port through the project's own TCP channel (heartbeat on) until
        /// the process is stopped.
        /// </summary>
        public static int Main(string[] args)
        {
            if (args.Length < 3)
            {
                Console.Error.WriteLine("usage: DataServer.exe <port> <users file> <prices folder>");
                return 2;
            }
            BelbeNix.Connections.New.Tcp.TcpListener.BindAddress = IPAddress.Loopback;
            TcpServerChannel channel = new TcpServerChannel(int.Parse(args[0]), true);
            ChannelServices.RegisterChannel(channel, false);
            RemotingServices.Marshal(new DataServer(args[1], args[2]), "DataServer");
            Console.WriteLine("listening " + args[0]);
            Console.Out.Flush();
            Thread.Sleep(Timeout.Infinite);
            return 0;
        }
    }
}
