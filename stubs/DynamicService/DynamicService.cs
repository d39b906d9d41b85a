// Stands in for the BullChartsDynamic.asmx web service (LoginV2, getQuotes, getPerformance,
// getLastQuoteDateTime) on 127.0.0.1. Its sign-in is a subscription check, so the stand-in refuses
// it: LoginV2 gives no session, and every data request, which needs one, gets the service's error
// message, after which the program reads its prices from its own stores.
using System;
using System.Net;
using System.Text;

namespace DynamicService
{
    public sealed class DynamicService : IDisposable
    {
        private readonly HttpListener listener = new HttpListener();

        public DynamicService(int port)
        {
            Url = "http://127.0.0.1:" + port + "/";
            listener.Prefixes.Add(Url);
            listener.Start();
            listener.BeginGetContext(Serve, null);
        }

        /// <summary>
        /// The address to put in the registry value DynamicServer of the BullCharts key.
        /// </summary>
        public string Url { get; private set; }

        private void Serve(IAsyncResult result)
        {
            HttpListenerContext context;
            try
            {
                context = listener.EndGetContext(result);
                listener.BeginGetContext(Serve, null);
            }
            catch (Exception)
            {
                return;
            }
            string method = context.Request.Url.AbsolutePath.Substring(context.Request.Url.AbsolutePath.LastIndexOf('/') + 1);
            string reply = method == "LoginV2"
                ? "<?xml version=\"1.0\" encoding=\"utf-8\"?><string xmlns=\"http://tempuri.org/\">Failed</string>"
                : "{\"message\":\"Session is not valid\"}";
            byte[] body = Encoding.ASCII.GetBytes(reply);
            context.Response.ContentType = method == "LoginV2" ? "text/xml" : "application/json";
            context.Response.OutputStream.Write(body, 0, body.Length);
            context.Response.Close();
        }

        public void Dispose()
        {
            listener.Close();
        }

        /// <summary>
        /// Runs the stand-in on the port given (8733 when none) until the process is stopped.
        /// </summary>
        public static void Main(string[] args)
        {
            using (DynamicService service = new DynamicService(args.Length > 0 ? int.Parse(args[0]) : 8733))
            {
                Console.WriteLine("BullChartsDynamic stand-in at " + service.Url);
                System.Threading.Thread.Sleep(System.Threading.Timeout.Infinite);
            }
        }
    }
}
