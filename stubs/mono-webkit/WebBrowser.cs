// Stand-in for the browser engine behind Mono's WebBrowser control (Gecko under Mono, which Debian
// no longer ships; IE on Windows). Mono loads it as the assembly mono-webkit when
// MONO_BROWSER_ENGINE=webkit. It reads a page (a path or a file: address) into a DOM parsed with
// HtmlAgilityPack and raises the load events the control needs; it draws nothing and runs no
// JavaScript. In place of the page's script it reads window.external calls typed on standard input,
// one a line, such as GetKeyword("yoga\nmat", "amzus,wlt") or ExportCSV(3), and makes each on the
// UI thread on the ObjectForScripting of the last-loaded page still open that has a public method of
// that name. It prints the page's text, a line per row or block, when a page has loaded and when an
// empty line is typed.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows.Forms;
using HtmlAgilityPack;
using Mono.WebBrowser;
using Mono.WebBrowser.DOM;

#pragma warning disable 67

namespace Mono.WebKit
{
    public class WebBrowser : IWebBrowser, INavigation
    {
        /// <summary>The engines that have loaded a page, the last-loaded last.</summary>
        static readonly List<WebBrowser> pages = new List<WebBrowser>();
        static Thread reader;

        System.Windows.Forms.WebBrowser control;
        Document document;

        public bool Load(IntPtr handle, int width, int height)
        {
            control = (System.Windows.Forms.WebBrowser)Control.FromHandle(handle);
            document = new Document(this, "about:blank", "<html><head></head><body></body></html>");
            lock (pages)
            {
                if (reader == null)
                {
                    reader = new Thread(ReadCalls) { IsBackground = true };
                    reader.Start();
                }
            }
            return true;
        }

        public IDocument Document => document;
        public INavigation Navigation => this;
        public bool Initialized => true;
        public bool Offline { get; set; }
        public IWindow Window => null;

        public void Go(string url)
        {
            Open(url, null);
        }

        public void Go(string url, LoadFlags flags)
        {
            Open(url, null);
        }

        /// <summary>
        /// Loads a page later on the UI thread, as a real engine does: from the file the address
        /// names, or from html where that is given. A reload is done before this returns, keeps
        /// the page's place among the loaded pages and prints nothing.
        /// </summary>
        internal void Open(string url, string html, bool reload = false)
        {
            Uri uri = Path.IsPathRooted(url) ? new Uri(Path.GetFullPath(url)) : new Uri(url);
            MethodInvoker load = () =>
            {
                var started = new LoadStartedEventArgs(uri.AbsoluteUri, "");
                LoadStarted?.Invoke(this, started);
                if (started.Cancel)
                    return;
                document = new Document(this, uri.AbsoluteUri, html ?? File.ReadAllText(uri.LocalPath));
                LoadCommited?.Invoke(this, new LoadCommitedEventArgs(uri.AbsoluteUri));
                ProgressChanged?.Invoke(this, new Mono.WebBrowser.ProgressChangedEventArgs(1, 1));
                if (!reload)
                {
                    lock (pages)
                    {
                        pages.Remove(this);
                        pages.Add(this);
                    }
                }
                LoadFinished?.Invoke(this, new LoadFinishedEventArgs(uri.AbsoluteUri));
                if (!reload)
                    Print();
            };
            if (reload)
                load();
            else
                control.BeginInvoke(load);
        }

        void Print()
        {
            Console.WriteLine("== " + document.Url);
            Console.WriteLine(document.Text());
            Console.Out.Flush();
        }

        /// <summary>
        /// Reads the typed calls until standard input ends; a failed call prints its error.
        /// </summary>
        static void ReadCalls()
        {
            string line;
            while ((line = Console.In.ReadLine()) != null)
            {
                try
                {
                    WebBrowser page;
                    if (line.Trim() == "")
                    {
                        lock (pages)
                            page = pages.LastOrDefault(p => !p.control.IsDisposed);
                        page?.control.Invoke((MethodInvoker)page.Print);
                        continue;
                    }
                    Match call = Regex.Match(line, @"^\s*(?:window\.external\.)?(\w+)\s*\((.*)\)\s*;?\s*$");
                    if (!call.Success)
                        throw new FormatException("not a call: " + line);
                    string name = call.Groups[1].Value;
                    List<object> args = Arguments(call.Groups[2].Value);
                    MethodInfo method = null;
                    lock (pages)
                    {
                        page = Enumerable.Reverse(pages).FirstOrDefault(p =>
                            !p.control.IsDisposed && p.control.ObjectForScripting != null &&
                            (method = p.control.ObjectForScripting.GetType().GetMethods()
                                .FirstOrDefault(m => m.Name == name && m.GetParameters().Length == args.Count)) != null);
                    }
                    if (page == null)
                        throw new MissingMethodException("no open page offers " + name + " with " + args.Count + " arguments");
                    object[] values = method.GetParameters()
                        .Select((p, i) => Convert.ChangeType(args[i], p.ParameterType, CultureInfo.InvariantCulture)).ToArray();
                    object target = page.control.ObjectForScripting;
                    page.control.Invoke((MethodInvoker)(() => method.Invoke(target, values)));
                }
                catch (System.Exception e)
                {
                    while (e is TargetInvocationException && e.InnerException != null)
                        e = e.InnerException;
                    Console.WriteLine("error: " + e.Message);
                }
            }
        }

        /// <summary>
        /// Splits a comma-separated argument list of string literals (with the usual escapes) and
        /// numbers.
        /// </summary>
        static List<object> Arguments(string text)
        {
            var args = new List<object>();
            int i = 0;
            while (true)
            {
                while (i < text.Length && char.IsWhiteSpace(text[i]))
                    i++;
                if (i >= text.Length)
                    return args;
                if (text[i] == '"' || text[i] == '\'')
                {
                    char quote = text[i++];
                    var sb = new StringBuilder();
                    while (text[i] != quote)
                    {
                        char c = text[i++];
                        if (c == '\\')
                        {
                            c = text[i++];
                            switch (c)
                            {
                                case 'n': c = '\n'; break;
                                case 'r': c = '\r'; break;
                                case 't': c = '\t'; break;
                                case 'u': c = (char)int.Parse(text.Substring(i, 4), NumberStyles.HexNumber); i += 4; break;
                            }
                        }
                        sb.Append(c);
                    }
                    i++;
                    args.Add(sb.ToString());
                }
                else
                {
                    int end = text.IndexOf(',', i);
                    if (end < 0)
                        end = text.Length;
                    args.Add(double.Parse(text.Substring(i, end - i), CultureInfo.InvariantCulture));
                    i = end;
                }
                while (i < text.Length && char.IsWhiteSpace(text[i]))
                    i++;
                if (i < text.Length && text[i] != ',')
                    throw new FormatException("expected , at " + text.Substring(i));
                i++;
            }
        }

        public void Resize(int width, int height) { }
        public void Activate() { }
        public void Deactivate() { }
        public void FocusIn(FocusOption focus) { }
        public void FocusOut() { }
        public void Shutdown() { }
        public void ExecuteScript(string script) { }
        public void Render(byte[] data) => Render(Encoding.UTF8.GetString(data));
        public void Render(string html) => Open("about:blank", html);
        public void Render(string html, string uri, string contentType) => Open(uri, html);

        public bool Back() => false;
        public bool Forward() => false;
        public void Go(int index) { }
        public void Go(int index, bool relative) { }
        public void Home() { }
        // Mono's WebBrowser reloads from Control.Refresh, which the toolkit also calls to repaint (as
        // when the form is enabled again after a dialog, whose caller then reads the Document); this
        // engine draws nothing, so it loads the page again as it stands, at once.
        public void Reload() => Open(document.Url, document.DocumentElement.OuterHTML, true);
        public void Reload(ReloadOption option) => Reload();
        public void Stop() { }
        public bool CanGoBack => false;
        public bool CanGoForward => false;
        public int HistoryCount => 0;

        public event AlertEventHandler Alert;
        public event ContextMenuEventHandler ContextMenuShown;
        public event CreateNewWindowEventHandler CreateNewWindow;
        public event EventHandler Focus;
        public event NodeEventHandler KeyDown;
        public event NodeEventHandler KeyPress;
        public event NodeEventHandler KeyUp;
        public event LoadCommitedEventHandler LoadCommited;
        public event LoadFinishedEventHandler LoadFinished;
        public event LoadStartedEventHandler LoadStarted;
        public event NodeEventHandler MouseClick;
        public event NodeEventHandler MouseDoubleClick;
        public event NodeEventHandler MouseDown;
        public event NodeEventHandler MouseEnter;
        public event NodeEventHandler MouseLeave;
        public event NodeEventHandler MouseMove;
        public event NodeEventHandler MouseUp;
        public event NavigationRequestedEventHandler NavigationRequested;
        public event Mono.WebBrowser.ProgressChangedEventHandler ProgressChanged;
        public event SecurityChangedEventHandler SecurityChanged;
        public event StatusChangedEventHandler StatusChanged;
    }
}
