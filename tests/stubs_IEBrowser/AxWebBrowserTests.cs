using System;
using System.Collections.Generic;
using System.Net;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using AxSHDocVw;
using mshtml;
using Xunit;

namespace Tests.IEBrowser
{
    public class AxWebBrowserTests
    {
        // A web report window navigates to the service URL it builds, reads the page's <symbol>
        // tags when the document completes, and its back/forward/refresh/stop items act on it.
        [Fact]
        public void NavigatesAndTravelsThroughHistory()
        {
            SynchronizationContext.SetSynchronizationContext(new WindowsFormsSynchronizationContext());
            string root = "http://127.0.0.1:" + DownloadServer.Server.FreePort() + "/";
            using (HttpListener server = Serve(root, request => "<html><head><title>Report " + request.QueryString["s"] +
                "</title></head><body><p>Price of <symbol value=\"" + request.QueryString["s"] + "\">x</symbol></body></html>"))
            using (AxWebBrowser browser = new AxWebBrowser())
            {

                List<string> log = new List<string>();
                browser.BeforeNavigate2 += (s, e) => log.Add("before " + e.uRL);
                browser.NavigateComplete2 += (s, e) => log.Add("complete " + e.uRL);
                browser.TitleChange += (s, e) => log.Add("title " + e.text);
                browser.DocumentComplete += (s, e) => log.Add("symbol " + ((IHTMLElement)((HTMLDocumentClass)browser.Document)
                    .getElementsByTagName("symbol").item(0, 0)).getAttribute("value", 0));
                object none = null;
                browser.Navigate(root + "r.asp?id=u&s=BHP", ref none, ref none, ref none, ref none);
                Pump(log, 4);
                browser.Navigate(root + "r.asp?id=u&s=CBA", ref none, ref none, ref none, ref none);
                Pump(log, 8);
                browser.GoBack();
                Pump(log, 12);
                object level = 3;
                browser.Refresh2(ref level);
                Pump(log, 14);
                browser.GoForward();
                Pump(log, 18);
                browser.Navigate(root + "r.asp?id=u&s=NAB", ref none, ref none, ref none, ref none);
                browser.Stop();
                Pump(log, 20, 1);
                Assert.Throws<System.Runtime.InteropServices.COMException>(() => browser.GoForward());
                server.Stop();

                string bhp = root + "r.asp?id=u&s=BHP", cba = root + "r.asp?id=u&s=CBA";
                Assert.Equal(new[] {
                    "before " + bhp, "complete " + bhp, "title Report BHP", "symbol BHP",
                    "before " + cba, "complete " + cba, "title Report CBA", "symbol CBA",
                    "before " + bhp, "complete " + bhp, "title Report BHP", "symbol BHP",
                    "title Report BHP", "symbol BHP",
                    "before " + cba, "complete " + cba, "title Report CBA", "symbol CBA",
                    "before " + root + "r.asp?id=u&s=NAB" }, log);
            }
        }

        /// <summary>
        /// Serves, on a background thread, the page made for each request (text/html where it
        /// starts with &lt;html, else text/xml) until the listener stops.
        /// </summary>
        internal static HttpListener Serve(string root, Func<HttpListenerRequest, string> page)
        {
            HttpListener server = new HttpListener();
            server.Prefixes.Add(root);
            server.Start();
            new Thread(() =>
            {
                while (server.IsListening)
                {
                    HttpListenerContext c;
                    try { c = server.GetContext(); } catch (Exception) { return; }
                    string text = page(c.Request);
                    byte[] bytes = Encoding.UTF8.GetBytes(text);
                    c.Response.ContentType = text.StartsWith("<html") ? "text/html" : "text/xml";
                    try { c.Response.OutputStream.Write(bytes, 0, bytes.Length); c.Response.Close(); } catch (Exception) { }
                }
            }) { IsBackground = true }.Start();
            return server;
        }

        private static void Pump(List<string> log, int count, int seconds = 10)
        {
            DateTime end = DateTime.Now.AddSeconds(seconds);
            while (log.Count < count && DateTime.Now < end)
            {
                Application.DoEvents();
                Thread.Sleep(10);
            }
        }
    }
}
