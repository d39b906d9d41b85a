// Stands in for the activation web service WebActivationSystem/Activation.asmx (SOAP, namespace
// http://tempuri.org/, one operation Activate(productName, productKey, clientUniqueID)). It listens
// on 127.0.0.1 and refuses every key: the reply "<ticket>:<message>" never carries "OK". The
// client's fixed host name reaches it as an HTTP proxy (http_proxy=http://127.0.0.1:<port>).
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Security;
using System.Text;
using System.Threading;
using System.Xml;

namespace Stubs.ActivationService
{
	public class ActivationService
	{
		private const string Ns = "http://tempuri.org/";
		private readonly TcpListener _listener;
		private readonly List<string> _keys = new List<string>();

		public ActivationService(int port)
		{
			_listener = new TcpListener(IPAddress.Loopback, port);
		}

		/// <summary>
		/// The product keys sent so far.
		/// </summary>
		public string[] Keys
		{
			get { lock (_keys) return _keys.ToArray(); }
		}

		public void Start()
		{
			_listener.Start();
			Thread t = new Thread(Serve);
			t.IsBackground = true;
			t.Start();
		}

		public void Stop()
		{
			_listener.Stop();
		}

		private void Serve()
		{
			while (true)
			{
				TcpClient client;
				try { client = _listener.AcceptTcpClient(); }
				catch (Exception) { return; }
				using (client)
				{
					try { Answer(client.GetStream()); }
					catch (Exception e) { Console.Error.WriteLine(e.Message); }
				}
			}
		}

		// One HTTP/1.1 POST a connection: the headers, then Content-Length bytes of SOAP.
		private void Answer(NetworkStream stream)
		{
			StreamReader reader = new StreamReader(stream, Encoding.ASCII);
			int length = 0;
			string soapAction = null;
			string line;
			while (!String.IsNullOrEmpty(line = reader.ReadLine()))
			{
				int colon = line.IndexOf(':');
				if (colon < 0) continue;
				string name = line.Substring(0, colon).Trim().ToLowerInvariant();
				string value = line.Substring(colon + 1).Trim();
				if (name == "content-length") length = Int32.Parse(value);
				else if (name == "soapaction") soapAction = value;
			}
			char[] body = new char[length];
			for (int read = 0; read < length; )
				read += reader.Read(body, read, length - read);

			XmlDocument request = new XmlDocument();
			request.LoadXml(new string(body));
			XmlNode key = request.GetElementsByTagName("productKey", Ns).Item(0);
			if (soapAction != "\"" + Ns + "Activate\"" || key == null)
			{
				Reply(stream, "400 Bad Request", "");
				return;
			}
			lock (_keys) _keys.Add(key.InnerText);
			Console.WriteLine("Activate {0}: refused", key.InnerText);

			string result = String.Format(":The product key {0} is not valid.", key.InnerText);
			Reply(stream, "200 OK", "<?xml version=\"1.0\" encoding=\"utf-8\"?>"
				+ "<soap:Envelope xmlns:soap=\"http://schemas.xmlsoap.org/soap/envelope/\"><soap:Body>"
				+ "<ActivateResponse xmlns=\"" + Ns + "\"><ActivateResult>" + SecurityElement.Escape(result)
				+ "</ActivateResult></ActivateResponse></soap:Body></soap:Envelope>");
		}

		private static void Reply(NetworkStream stream, string status, string body)
		{
			byte[] content = Encoding.UTF8.GetBytes(body);
			byte[] head = Encoding.ASCII.GetBytes(String.Format(
				"HTTP/1.1 {0}\r\nContent-Type: text/xml; charset=utf-8\r\nContent-Length: {1}\r\nConnection: close\r\n\r\n",
				status, content.Length));
			stream.Write(head, 0, head.Length);
			stream.Write(content, 0, content.Length);
		}

		/// <summary>
		/// ActivationService.exe [port]: serves until the process is ended (port 8089 by default).
		/// </summary>
		static void Main(string[] args)
		{
			int port = args.Length > 0 ? Int32.Parse(args[0]) : 8089;
			new ActivationService(port).Start();
			Console.WriteLine("Activation service stand-in on 127.0.0.1:{0}", port);
			Thread.Sleep(Timeout.Infinite);
		}
	}
}
