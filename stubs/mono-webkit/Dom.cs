// The DOM of the engine stand-in (see WebBrowser.cs): HtmlAgilityPack nodes behind the interfaces
// that Mono's HtmlDocument and HtmlElement call. Members nothing calls throw NotSupportedException.
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using HtmlAgilityPack;
using Mono.WebBrowser.DOM;

#pragma warning disable 67

namespace Mono.WebKit
{
    /// <summary>
    /// Lets Mono's HtmlDocument and HtmlElement read a page parsed by HtmlAgilityPack: Node wraps
    /// any node, Element adds markup, text and attribute access, and Document holds the parse and
    /// makes a new Element for each lookup, which Equals still matches by the wrapped node. Setting
    /// the document element's OuterHTML or calling Write hands the markup to the engine, which
    /// loads it as a new page.
    /// </summary>
    class Node : INode
    {
        protected readonly WebBrowser browser;
        internal readonly HtmlNode node;

        internal Node(WebBrowser browser, HtmlNode node)
        {
            this.browser = browser;
            this.node = node;
        }

        public override bool Equals(object obj) => obj is Node other && other.node == node;
        public override int GetHashCode() => node.GetHashCode();

        public string LocalName => node.Name;
        public NodeType Type => node.NodeType == HtmlNodeType.Text ? NodeType.Text : NodeType.Element;
        public string Value
        {
            get => node.NodeType == HtmlNodeType.Text ? node.InnerText : null;
            set => throw new NotSupportedException();
        }

        public INode AppendChild(INode child) => throw new NotSupportedException();
        /// <summary>
        /// Handlers are dropped and FireEvent does nothing in this stub, unlike a browser engine,
        /// which raises DOM events on the node.
        /// </summary>
        public void AttachEventHandler(string eventName, Delegate handler) { }
        public void AttachEventHandler(string eventName, EventHandler handler) { }
        public void DetachEventHandler(string eventName, Delegate handler) { }
        public void DetachEventHandler(string eventName, EventHandler handler) { }
        public void FireEvent(string eventName) { }
        public INode InsertBefore(INode newChild, INode refChild) => throw new NotSupportedException();
        public INode RemoveChild(INode child) => throw new NotSupportedException();
        public INode ReplaceChild(INode newChild, INode oldChild) => throw new NotSupportedException();
        public IntPtr AccessibleObject => IntPtr.Zero;
        public IAttributeCollection Attributes => throw new NotSupportedException();
        public INodeList ChildNodes => throw new NotSupportedException();
        public INode FirstChild => throw new NotSupportedException();
        public INode LastChild => throw new NotSupportedException();
        public INode Next => throw new NotSupportedException();
        public IDocument Owner => browser.Document;
        public INode Parent => throw new NotSupportedException();
        public INode Previous => throw new NotSupportedException();

        public event NodeEventHandler Click;
        public event NodeEventHandler DoubleClick;
        public event NodeEventHandler KeyDown;
        public event NodeEventHandler KeyPress;
        public event NodeEventHandler KeyUp;
        public event NodeEventHandler MouseDown;
        public event NodeEventHandler MouseEnter;
        public event NodeEventHandler MouseLeave;
        public event NodeEventHandler MouseMove;
        public event NodeEventHandler MouseOver;
        public event NodeEventHandler MouseUp;
        public event NodeEventHandler OnBlur;
        public event NodeEventHandler OnFocus;
    }

    class Element : Node, IElement
    {
        internal Element(WebBrowser browser, HtmlNode node) : base(browser, node)
        {
        }

        public string InnerHTML
        {
            get => node.InnerHtml;
            set => node.InnerHtml = value;
        }

        /// <summary>
        /// Setting it on the document element, as DocumentText does, loads a new page.
        /// </summary>
        public string OuterHTML
        {
            get => node.OuterHtml;
            set
            {
                if (node.NodeType != HtmlNodeType.Document)
                    throw new NotSupportedException();
                browser.Open("about:blank", value);
            }
        }

        public string InnerText
        {
            get => HtmlEntity.DeEntitize(node.InnerText);
            set => node.InnerHtml = HtmlDocument.HtmlEncode(value);
        }

        public string TagName => node.Name.ToUpperInvariant();
        public string GetAttribute(string name) => node.GetAttributeValue(name, null);
        public bool HasAttribute(string name) => node.Attributes.Contains(name);
        public void SetAttribute(string name, string value) => node.SetAttributeValue(name, value);

        public IElement AppendChild(IElement child) => throw new NotSupportedException();
        public void Blur() { }
        public void Focus() { }
        public IElementCollection GetElementsByTagName(string id) => throw new NotSupportedException();
        public void ScrollIntoView(bool alignWithTop) { }
        public IElementCollection All => throw new NotSupportedException();
        public IElementCollection Children => throw new NotSupportedException();
        /// <summary>
        /// Sizes and offsets are always 0 here because nothing is laid out, unlike a rendering
        /// engine.
        /// </summary>
        public int ClientHeight => 0;
        public int ClientWidth => 0;
        public Stream ContentStream => null;
        public bool Disabled { get; set; }
        public int OffsetHeight => 0;
        public int OffsetLeft => 0;
        public IElement OffsetParent => null;
        public int OffsetTop => 0;
        public int OffsetWidth => 0;
        public string OuterText { get => InnerText; set => throw new NotSupportedException(); }
        public int ScrollHeight => 0;
        public int ScrollLeft { get; set; }
        public int ScrollTop { get; set; }
        public int ScrollWidth => 0;
        public string Style { get => GetAttribute("style"); set => SetAttribute("style", value); }
        public int TabIndex { get; set; }
    }

    class Document : Node, IDocument
    {
        static readonly string[] blocks = { "p", "div", "tr", "table", "h1", "h2", "h3", "h4", "li", "ul", "br", "form", "body" };

        readonly HtmlDocument html;

        internal Document(WebBrowser browser, string url, string text) : this(browser, url, Parse(text))
        {
        }

        Document(WebBrowser browser, string url, HtmlDocument html) : base(browser, html.DocumentNode)
        {
            this.html = html;
            Url = url;
        }

        static HtmlDocument Parse(string text)
        {
            var html = new HtmlDocument();
            html.LoadHtml(text);
            return html;
        }

        public string Url { get; }

        public string Title
        {
            get => HtmlEntity.DeEntitize(html.DocumentNode.SelectSingleNode("//title")?.InnerText ?? "");
            // Setting the title throws in this stub, whereas a browser DOM lets a page change its
            // title.
            set => throw new NotSupportedException();
        }

        public IElement DocumentElement => new Element(browser, html.DocumentNode);

        public IElement Body
        {
            get
            {
                HtmlNode body = html.DocumentNode.SelectSingleNode("//body");
                return body == null ? null : new Element(browser, body);
            }
        }

        public IElement GetElementById(string id)
        {
            HtmlNode found = html.DocumentNode.Descendants().FirstOrDefault(n => n.Id == id);
            return found == null ? null : new Element(browser, found);
        }

        /// <summary>Runs no script.</summary>
        public string InvokeScript(string script) => null;

        /// <summary>
        /// The page's text as a person reads it: a line per row or block, the cells of a row
        /// joined by " | " (blocks inside a cell do not break it); scripts, styles and the head left out.
        /// </summary>
        internal string Text()
        {
            var sb = new StringBuilder();
            Text(html.DocumentNode, sb, false);
            return string.Join("\n", sb.ToString().Split('\n')
                .Select(line => string.Join(" | ", line.Split('\t')
                    .Select(cell => Regex.Replace(cell, @"\s+", " ").Trim()).Where(cell => cell != "")))
                .Where(line => line != ""));
        }

        static void Text(HtmlNode node, StringBuilder sb, bool inCell)
        {
            if (node.NodeType == HtmlNodeType.Text)
            {
                sb.Append(Regex.Replace(HtmlEntity.DeEntitize(node.InnerText), @"[\t\n]", " "));
                return;
            }
            if (node.NodeType == HtmlNodeType.Comment || node.Name == "script" || node.Name == "style" || node.Name == "head")
                return;
            bool cell = node.Name == "td" || node.Name == "th";
            bool block = !inCell && blocks.Contains(node.Name);
            if (block)
                sb.Append('\n');
            foreach (HtmlNode child in node.ChildNodes)
                Text(child, sb, inCell || cell);
            if (cell)
                sb.Append('\t');
            if (block)
                sb.Append('\n');
        }

        public IAttribute CreateAttribute(string name) => throw new NotSupportedException();
        public IElement CreateElement(string tagName) => throw new NotSupportedException();
        public IElement GetElement(int x, int y) => null;
        public IElementCollection GetElementsByTagName(string id) => throw new NotSupportedException();
        public void Write(string text) => browser.Open("about:blank", text);
        public IElement Active => null;
        public string ActiveLinkColor { get; set; }
        public IElementCollection Anchors => throw new NotSupportedException();
        public IElementCollection Applets => throw new NotSupportedException();
        public string BackColor { get; set; }
        public string Background { get; set; }
        public string Charset { get; set; } = "utf-8";
        public string Cookie { get; set; } = "";
        public IDocumentType DocType => null;
        /// <summary>
        /// Domain is always empty and Cookie starts empty, unlike a browser, which gives the page's
        /// host and its stored cookies.
        /// </summary>
        public string Domain => "";
        public string ForeColor { get; set; }
        public IElementCollection Forms => throw new NotSupportedException();
        public IElementCollection Images => throw new NotSupportedException();
        public IDOMImplementation Implementation => throw new NotSupportedException();
        public string LinkColor { get; set; }
        public IElementCollection Links => throw new NotSupportedException();
        public IStylesheetList Stylesheets => throw new NotSupportedException();
        public string VisitedLinkColor { get; set; }
        public IWindow Window => null;

        public event EventHandler LoadStopped;
    }
}
