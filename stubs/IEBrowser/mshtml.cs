// Stand-in for the mshtml COM interop (Microsoft.mshtml): the HTML document the stand-in
// AxSHDocVw.AxWebBrowser loads, with the DOM members the browser windows read (body, tags by
// name, attributes, inner text/HTML, nodes). A small tolerant parser builds the tree; there is
// no script engine.
using System;
using System.Collections.Generic;
using System.Net;
using System.Runtime.InteropServices;
using System.Text;
using System.Text.RegularExpressions;

namespace mshtml
{
	public interface IHTMLDOMNode
	{
		string nodeName { get; }
		object nodeValue { get; }
		IHTMLDOMNode parentNode { get; }
		IHTMLDOMNode firstChild { get; }
		IHTMLDOMNode nextSibling { get; }
		IHTMLDOMNode appendChild(IHTMLDOMNode newChild);
	}

	public interface IHTMLElement
	{
		string id { get; set; }
		string tagName { get; }
		string innerText { get; }
		string innerHTML { get; set; }
		IHTMLStyle style { get; }
		object getAttribute(string strAttributeName, int lFlags);
	}

	public interface IHTMLStyle
	{
		object backgroundColor { get; set; }
	}

	public interface IHTMLElementCollection
	{
		int length { get; }
		object item(object name, object index);
	}

	public interface IHTMLWindow2
	{
		object execScript(string code, string language);
	}

	public class HTMLDocumentClass : MsHtmlCustomization.ICustomDoc
	{
		internal readonly AxSHDocVw.AxWebBrowser browser;
		internal readonly HTMLGenericElementClass root;
		internal readonly HTMLGenericElementClass bodyElement;
		internal readonly string url;
		internal readonly string title;

		internal HTMLDocumentClass(AxSHDocVw.AxWebBrowser browser, string url, string source)
		{
			this.browser = browser;
			this.url = url;
			HTMLGenericElementClass top = new HTMLGenericElementClass(this, "HTML");
			HTMLParser.Parse(source, top);
			root = Find(top, "HTML") ?? top;
			root.parent = null;
			bodyElement = Find(root, "BODY");
			if (bodyElement == null)
			{
				bodyElement = new HTMLGenericElementClass(this, "BODY");
				foreach (IHTMLDOMNode node in root.children.ToArray())
				{
					if (node.nodeName != "HEAD" && node.nodeName != "TITLE")
						bodyElement.appendChild(node);
				}
				root.appendChild(bodyElement);
			}
			HTMLGenericElementClass t = Find(root, "TITLE");
			if (t != null && t.innerText.Trim().Length > 0)
				title = t.innerText.Trim();
		}

		public IHTMLElement body
		{
			get { return bodyElement; }
		}

		/// <summary>
		/// Always gives the body in this stub; in MSHTML it is the element that currently has
		/// focus, and the body only when nothing else does.
		/// </summary>
		public IHTMLElement activeElement
		{
			get { return bodyElement; }
		}

		public IHTMLWindow2 parentWindow
		{
			get { return new HTMLWindow(); }
		}

		public IHTMLElement createElement(string eTag)
		{
			return new HTMLGenericElementClass(this, eTag.ToUpperInvariant());
		}

		public IHTMLElementCollection getElementsByTagName(string v)
		{
			HTMLElementCollection found = new HTMLElementCollection();
			Collect(root, v.ToUpperInvariant(), found.items);
			return found;
		}

		public void focus()
		{
			browser.FocusView();
		}

		public void SetUIHandler(MsHtmlCustomization.IDocHostUIHandler pUIHandler)
		{
			browser.uiHandler = pUIHandler;
		}

		internal void Changed()
		{
			if (browser.Document == this)
				browser.ShowDocument();
		}

		private static HTMLGenericElementClass Find(HTMLGenericElementClass from, string tag)
		{
			List<HTMLGenericElementClass> found = new List<HTMLGenericElementClass>();
			Collect(from, tag, found);
			return found.Count > 0 ? found[0] : null;
		}

		private static void Collect(HTMLGenericElementClass from, string tag, List<HTMLGenericElementClass> found)
		{
			foreach (IHTMLDOMNode node in from.children)
			{
				HTMLGenericElementClass element = node as HTMLGenericElementClass;
				if (element == null)
					continue;
				if (tag == "*" || element.tagName == tag)
					found.Add(element);
				Collect(element, tag, found);
			}
		}
	}

	/// <summary>
	/// An element of the document (every tag, known or not).
	/// </summary>
	public class HTMLGenericElementClass : IHTMLElement, IHTMLDOMNode, IHTMLStyle
	{
		internal readonly HTMLDocumentClass document;
		internal readonly List<IHTMLDOMNode> children = new List<IHTMLDOMNode>();
		internal readonly Dictionary<string, string> attributes = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
		internal HTMLGenericElementClass parent;
		private readonly string tag;
		private object background;

		internal HTMLGenericElementClass(HTMLDocumentClass document, string tag)
		{
			this.document = document;
			this.tag = tag;
		}

		public string tagName { get { return tag; } }
		public string nodeName { get { return tag; } }
		public object nodeValue { get { return null; } }
		public IHTMLDOMNode parentNode { get { return parent; } }
		public IHTMLDOMNode firstChild { get { return children.Count > 0 ? children[0] : null; } }
		public IHTMLDOMNode nextSibling { get { return HTMLParser.Next(parent, this); } }

		public string id
		{
			get { return getAttribute("id", 0) as string; }
			set { attributes["id"] = value; }
		}

		/// <summary>
		/// lFlags is ignored here and the lookup is always case-insensitive; in MSHTML a flag of 1
		/// makes the attribute name match case-sensitively.
		/// </summary>
		public object getAttribute(string strAttributeName, int lFlags)
		{
			string value;
			return attributes.TryGetValue(strAttributeName, out value) ? value : null;
		}

		public IHTMLStyle style { get { return this; } }

		object IHTMLStyle.backgroundColor
		{
			get { return background; }
			set { background = value; document.Changed(); }
		}

		public IHTMLDOMNode appendChild(IHTMLDOMNode newChild)
		{
			HTMLGenericElementClass element = newChild as HTMLGenericElementClass;
			HTMLDOMTextNode text = newChild as HTMLDOMTextNode;
			HTMLGenericElementClass old = element != null ? element.parent : text.parent;
			if (old != null)
				old.children.Remove(newChild);
			if (element != null)
				element.parent = this;
			else
				text.parent = this;
			children.Add(newChild);
			document.Changed();
			return newChild;
		}

		public string innerText
		{
			get
			{
				StringBuilder text = new StringBuilder();
				foreach (IHTMLDOMNode node in children)
					HTMLParser.Render(node, text, null, tag == "PRE");
				return Regex.Replace(text.ToString(), "\r\n(\r\n)+", "\r\n\r\n").Trim();
			}
		}

		public string innerHTML
		{
			get
			{
				StringBuilder html = new StringBuilder();
				foreach (IHTMLDOMNode node in children)
					HTMLParser.Write(node, html);
				return html.ToString();
			}
			set
			{
				children.Clear();
				HTMLParser.Parse(value ?? "", this);
				document.Changed();
			}
		}
	}

	internal class HTMLDOMTextNode : IHTMLDOMNode
	{
		internal HTMLGenericElementClass parent;
		internal readonly string text;

		internal HTMLDOMTextNode(string text)
		{
			this.text = text;
		}

		public string nodeName { get { return "#text"; } }
		public object nodeValue { get { return text; } }
		public IHTMLDOMNode parentNode { get { return parent; } }
		public IHTMLDOMNode firstChild { get { return null; } }
		public IHTMLDOMNode nextSibling { get { return HTMLParser.Next(parent, this); } }

		public IHTMLDOMNode appendChild(IHTMLDOMNode newChild)
		{
			throw new COMException("A text node has no children.", unchecked((int)0x80004005));
		}
	}

	internal class HTMLElementCollection : IHTMLElementCollection
	{
		internal readonly List<HTMLGenericElementClass> items = new List<HTMLGenericElementClass>();

		public int length { get { return items.Count; } }

		/// <summary>
		/// The index argument is ignored and only the id attribute is matched, giving the first
		/// match or null; MSHTML also matches the name attribute and returns a collection when
		/// several elements match.
		/// </summary>
		public object item(object name, object index)
		{
			if (name is int)
				return (int)name >= 0 && (int)name < items.Count ? items[(int)name] : null;
			return items.Find(e => string.Equals(e.id, name as string, StringComparison.OrdinalIgnoreCase));
		}
	}

	internal class HTMLWindow : IHTMLWindow2
	{
		/// <summary>
		/// Always throws in this stub; MSHTML runs the code in the named script language within the
		/// page's window.
		/// </summary>
		public object execScript(string code, string language)
		{
			throw new COMException("No script engine is available to run " + language + ".", unchecked((int)0x80020101));
		}
	}

	/// <summary>
	/// Reads HTML into element trees, writes it back and renders it as plain text.
	/// </summary>
	internal static class HTMLParser
	{
		private static readonly string[] Void = { "AREA", "BASE", "BR", "COL", "EMBED", "HR", "IMG", "INPUT", "LINK", "META", "PARAM", "SOURCE", "WBR" };
		private static readonly string[] Raw = { "SCRIPT", "STYLE", "TITLE", "TEXTAREA" };
		private static readonly string[] Hidden = { "SCRIPT", "STYLE", "HEAD", "TITLE" };
		private static readonly string[] Block = { "P", "DIV", "TR", "LI", "UL", "OL", "TABLE", "CENTER", "PRE", "FORM", "HR",
			"BLOCKQUOTE", "H1", "H2", "H3", "H4", "H5", "H6" };
		private static readonly Regex StartTag = new Regex(@"\G<([A-Za-z][^\s/>]*)((?:\s*[^\s=/>]+(?:\s*=\s*(?:""[^""]*""|'[^']*'|[^\s>]*))?|\s*/(?!>))*)\s*(/?)>");
		private static readonly Regex Attribute = new Regex(@"([^\s=/>]+)(?:\s*=\s*(?:""([^""]*)""|'([^']*)'|([^\s>]*)))?");
		private static readonly Regex EndTag = new Regex(@"\G</([A-Za-z][^\s>]*)[^>]*>");

		internal static void Parse(string html, HTMLGenericElementClass into)
		{
			List<HTMLGenericElementClass> open = new List<HTMLGenericElementClass> { into };
			int i = 0;
			while (i < html.Length)
			{
				HTMLGenericElementClass top = open[open.Count - 1];
				int lt = html.IndexOf('<', i);
				if (lt < 0)
					lt = html.Length;
				if (lt > i)
					AddText(top, WebUtility.HtmlDecode(html.Substring(i, lt - i)));
				if (lt >= html.Length)
					break;
				Match m;
				if (string.CompareOrdinal(html, lt, "<!--", 0, 4) == 0)
				{
					int end = html.IndexOf("-->", lt + 4, StringComparison.Ordinal);
					i = end < 0 ? html.Length : end + 3;
				}
				else if (lt + 1 < html.Length && (html[lt + 1] == '!' || html[lt + 1] == '?'))
				{
					int end = html.IndexOf('>', lt);
					i = end < 0 ? html.Length : end + 1;
				}
				else if ((m = EndTag.Match(html, lt)).Success)
				{
					string name = m.Groups[1].Value.ToUpperInvariant();
					int at = open.FindLastIndex(e => e.tagName == name);
					if (at > 0)
						open.RemoveRange(at, open.Count - at);
					i = lt + m.Length;
				}
				else if ((m = StartTag.Match(html, lt)).Success)
				{
					HTMLGenericElementClass element = new HTMLGenericElementClass(into.document, m.Groups[1].Value.ToUpperInvariant());
					foreach (Match a in Attribute.Matches(m.Groups[2].Value))
						element.attributes[a.Groups[1].Value] = WebUtility.HtmlDecode(a.Groups[2].Value + a.Groups[3].Value + a.Groups[4].Value);
					top.children.Add(element);
					element.parent = top;
					i = lt + m.Length;
					if (Array.IndexOf(Raw, element.tagName) >= 0)
					{
						int end = html.IndexOf("</" + element.tagName, i, StringComparison.OrdinalIgnoreCase);
						if (end < 0)
							end = html.Length;
						string text = html.Substring(i, end - i);
						AddText(element, element.tagName == "SCRIPT" || element.tagName == "STYLE" ? text : WebUtility.HtmlDecode(text));
						i = end;
					}
					else if (m.Groups[3].Length == 0 && Array.IndexOf(Void, element.tagName) < 0)
						open.Add(element);
				}
				else
				{
					AddText(top, "<");
					i = lt + 1;
				}
			}
		}

		private static void AddText(HTMLGenericElementClass parent, string text)
		{
			if (text.Length == 0)
				return;
			HTMLDOMTextNode node = new HTMLDOMTextNode(text);
			node.parent = parent;
			parent.children.Add(node);
		}

		internal static IHTMLDOMNode Next(HTMLGenericElementClass parent, IHTMLDOMNode node)
		{
			if (parent == null)
				return null;
			int at = parent.children.IndexOf(node);
			return at + 1 < parent.children.Count ? parent.children[at + 1] : null;
		}

		internal static void Write(IHTMLDOMNode node, StringBuilder html)
		{
			HTMLDOMTextNode text = node as HTMLDOMTextNode;
			if (text != null)
			{
				string p = text.parent == null ? "" : text.parent.tagName;
				html.Append(p == "SCRIPT" || p == "STYLE" ? text.text : WebUtility.HtmlEncode(text.text));
				return;
			}
			HTMLGenericElementClass element = (HTMLGenericElementClass)node;
			html.Append('<').Append(element.tagName);
			foreach (KeyValuePair<string, string> a in element.attributes)
				html.Append(' ').Append(a.Key).Append("=\"").Append(WebUtility.HtmlEncode(a.Value)).Append('"');
			html.Append('>');
			if (Array.IndexOf(Void, element.tagName) >= 0)
				return;
			html.Append(element.innerHTML).Append("</").Append(element.tagName).Append('>');
		}

		/// <summary>
		/// Appends the node's text as a page shows it; <paramref name="spans"/> (if given)
		/// gets each text piece's start offset and the element holding it.
		/// </summary>
		internal static void Render(IHTMLDOMNode node, StringBuilder text, List<KeyValuePair<int, HTMLGenericElementClass>> spans, bool pre)
		{
			HTMLDOMTextNode piece = node as HTMLDOMTextNode;
			if (piece != null)
			{
				string s = pre ? piece.text.Replace("\r\n", "\n").Replace("\n", "\r\n") : Regex.Replace(piece.text, @"\s+", " ");
				if (!pre && (text.Length == 0 || text[text.Length - 1] == '\n' || text[text.Length - 1] == ' '))
					s = s.TrimStart();
				if (spans != null)
					spans.Add(new KeyValuePair<int, HTMLGenericElementClass>(text.Length, piece.parent));
				text.Append(s);
				return;
			}
			HTMLGenericElementClass element = (HTMLGenericElementClass)node;
			string tag = element.tagName;
			if (Array.IndexOf(Hidden, tag) >= 0)
				return;
			bool block = Array.IndexOf(Block, tag) >= 0;
			if (tag == "BR" || (block && text.Length > 0 && text[text.Length - 1] != '\n'))
				text.Append("\r\n");
			if (tag == "TD" || tag == "TH")
				text.Append('\t');
			foreach (IHTMLDOMNode child in element.children)
				Render(child, text, spans, pre || tag == "PRE");
			if (block && text.Length > 0 && text[text.Length - 1] != '\n')
				text.Append("\r\n");
		}
	}
}
