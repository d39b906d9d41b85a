/*
 * Static helpers for checking whether a URL's host lies in given domains, and for copying security
 * symbols to the clipboard one per line. Others load a binary-serialized object from a file or
 * stream, and write a Security as an XML element. The file loader converts the file before opening
 * it. It reports an open failure and a deserialization failure as ApplicationException messages
 * for the user.
 */
using System;

using BelbeNix.BullCharts.Common;
using System.Runtime.Serialization;
using System.IO;
using System.Xml;
using BelbeNix.Controls;
using System.Text;
using System.Windows.Forms;

namespace BelbeNix.ChartsFramework
{
	/// <summary> Misc utility functions + properties.
	/// </summary>
	public sealed class Misc
	{
    private Misc()
    {}

    /// <summary>True when the address is absolute and its host is one of the domains or lies below one.</summary>
    public static bool IsHostIn(string url, params string[] domains)
    {
      Uri uri;
      // Relative or malformed addresses give false. The host is lower-cased but the domains are
      // not, so domains must be passed in lower case. Example: news.example.com matches
      // example.com through the dot suffix, while badexample.com does not.
      if (!Uri.TryCreate(url, UriKind.Absolute, out uri)) return false;
      string host = uri.Host.ToLower();
      foreach (string domain in domains)
        if (host == domain || host.EndsWith("." + domain)) return true;
      return false;
    }

    // Clipboardable
    public static void CopySecuritiesToClipboard(SecurityList securities)
    {
      // A null or empty list leaves the clipboard unchanged.
      if (securities == null || securities.Count == 0) return;

      StringBuilder sb = new StringBuilder();
      foreach (Security sec in securities)
      {
        sb.Append(sec.Symbol);
        // Every symbol, including the last, ends with CRLF.
        sb.Append("\r\n");
      }
      Clipboard.SetDataObject(sb.ToString());
    }

    public static object LoadSerialiseObject(string filename)
    {
      Stream s = null;

      try
      {
        // Convert old .bull format files first
        FileConverter.ConvertBullChartFile(filename);

        s = new FileStream(filename, System.IO.FileMode.Open, System.IO.FileAccess.Read, System.IO.FileShare.Read);
      }
      catch
      {
        // A conversion failure and an open failure give the same message, and the original
        // exception is dropped.
        throw new System.ApplicationException("A problem was encountered while trying to load this file.");
      }

      object o;
      try
      {
        // The stream is closed in finally even when deserialization throws, and that exception
        // still reaches the caller.
        o = LoadSerialiseObject(s);
      }
      finally
      {
        if (s != null)
          s.Close();
      }
      return o;
    }
    public static object LoadSerialiseObject(Stream s)
    {
      if (s == null)
        return null;
      
      IFormatter formatter = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
      // The binder is set before Deserialize, so each type named in the stream is resolved through
      // SafeBinder.
      formatter.Binder = new SafeBinder();

      Object o = null;
      try
      {
        o = formatter.Deserialize(s); 
      }
      catch
      {
        throw new System.ApplicationException("This is not a valid BullCharts file.");
      }

      return o;
    }

    public static void SerializeSecurity(XmlWriter writer, Security security)
    {
      writer.WriteStartElement("Security");
      writer.WriteAttributeString("symbol", security.Symbol);
      // The colour is stored as its index in the application colour list. IndexOf gives -1 for a
      // colour not in the list, and -1 is written as it is.
      int colorIndex = AppRoot.Root.ColorList.IndexOf(security.DisplayColor.ToArgb());
      writer.WriteAttributeString("color", colorIndex.ToString());
      writer.WriteAttributeString("comment", security.Comment);
      security.SerializeLocation(writer);
      writer.WriteEndElement();
    }

	}
}
