using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using SolraRia.Forms;
using Xunit;

namespace SolraRia.Tests
{
    /// <summary>
    /// The running program for the tests of one collection: the suggestion stand-in as the proxy,
    /// its CA trusted through a throwaway XDG_CONFIG_HOME, the engine stand-in, and Main running
    /// on its own UI thread as Program starts it.
    /// </summary>
    public sealed class App : IDisposable
    {
        public static readonly string Root = FindRoot();
        public readonly string Home = Path.Combine(Path.GetTempPath(), "solraria-tests-" + Guid.NewGuid().ToString("N"));
        public readonly string Proxy;
        public Main Main;
        readonly Process server;
        readonly StringWriter serverLog = new StringWriter();

        public App()
        {
            Directory.CreateDirectory(Path.Combine(Home, "updates"));
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Path.Combine(Home, "config"));
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", Path.Combine(Home, "data"));
            Environment.SetEnvironmentVariable("MONO_BROWSER_ENGINE", "webkit");

            int port = FreePort();
            Proxy = "127.0.0.1:" + port;
            var listening = new ManualResetEventSlim();
            server = Process.Start(new ProcessStartInfo("dotnet",
                $"\"{Path.Combine(Root, "stubs", "suggest", "bin", "Debug", "net10.0", "suggest.dll")}\" --port {port} --state \"{Path.Combine(Home, "suggest")}\" --updates \"{Path.Combine(Home, "updates")}\"")
            { UseShellExecute = false, RedirectStandardOutput = true });
            server.OutputDataReceived += (s, e) =>
            {
                lock (serverLog)
                    serverLog.WriteLine(e.Data);
                if (e.Data != null && e.Data.Contains("listening"))
                    listening.Set();
            };
            server.BeginOutputReadLine();
            Assert.True(listening.Wait(60000), "the suggestion stand-in did not start");
            Process.Start(new ProcessStartInfo("cert-sync", $"--quiet --user \"{Path.Combine(Home, "suggest", "ca.crt")}\"")
            { UseShellExecute = false, RedirectStandardOutput = true }).WaitForExit();

            var ui = new Thread(() =>
            {
                Main = new Main();
                Application.Run(Main);
            });
            ui.SetApartmentState(ApartmentState.STA);
            ui.IsBackground = true;
            ui.Start();
            Until(() => Main != null && Main.IsHandleCreated && Ui(() => Browser(Main).Document?.GetElementById("count") != null));
            SetProxy(Proxy);
        }

        /// <summary>Saves the proxy list through the Setting window, as a person does.</summary>
        public void SetProxy(string list)
        {
            Call(Main.Setting);
            Setting setting = Window<Setting>();
            Ui(() =>
            {
                setting.Controls["proxylist"].Text = list;
                ((Button)setting.Controls["save"]).PerformClick();
            });
        }

        /// <summary>Runs a search as the page calls it and waits for it to end.</summary>
        public void Search(string seeds, string codes)
        {
            Globals.Wait = null;
            Call(() => Main.GetKeyword(seeds, codes));
            Until(() => Globals.Wait != null && Globals.Wait.IsDisposed && Ui(() => Main.Enabled), 300);
        }

        /// <summary>The cells of the result table's header, then of its rows, as the page shows them.</summary>
        public List<string> Headers() => Cells("//th").Select(c => c[0]).ToList();

        public List<string[]> Rows() => Cells("//tr");

        List<string[]> Cells(string xpath)
        {
            var html = new HtmlAgilityPack.HtmlDocument();
            html.LoadHtml(Element("keywords"));
            return (html.DocumentNode.SelectNodes(xpath) ?? Enumerable.Empty<HtmlAgilityPack.HtmlNode>())
                .Select(n => (n.Name == "tr" ? n.SelectNodes("td").ToArray() : new[] { n })
                    .Select(c => HtmlAgilityPack.HtmlEntity.DeEntitize(c.InnerText).Trim()).ToArray()).ToList();
        }

        /// <summary>Requests the stand-in has answered so far.</summary>
        public int Requests
        {
            get { lock (serverLog) return serverLog.ToString().Split('\n').Count(l => l.StartsWith("suggest: ")); }
        }

        public T Ui<T>(Func<T> call) => (T)Main.Invoke(call);

        public void Ui(Action call) => Main.Invoke(call);

        /// <summary>Makes a page call as the page's script does: on the UI thread, not waiting.</summary>
        public void Call(Action call) => Main.BeginInvoke(call);

        public static WebBrowser Browser(Form form) => form.Controls.OfType<WebBrowser>().Single();

        public string Page(Form form) => Ui(() => Browser(form).DocumentText);

        public string Element(string id) => Ui(() => Browser(Main).Document.GetElementById(id).InnerHtml);

        public static void Until(Func<bool> done, int seconds = 60)
        {
            var watch = Stopwatch.StartNew();
            while (!done())
            {
                if (watch.Elapsed.TotalSeconds > seconds)
                    throw new TimeoutException();
                Thread.Sleep(50);
            }
        }

        /// <summary>The open window of that type, once it is shown.</summary>
        public T Window<T>(Func<T, bool> match = null) where T : Form
        {
            T found = null;
            Until(() => (found = Ui(() => Application.OpenForms.OfType<T>().LastOrDefault(f => f.Visible && (match == null || match(f))))) != null);
            return found;
        }

        /// <summary>Answers the message box showing that text by its button, as a person would.</summary>
        public string Answer(string button)
        {
            Form box = Window<Form>(f => f.GetType().Name == "MessageBoxForm");
            string text = (string)box.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(box);
            box.Invoke((Action)(() => box.Controls.OfType<Button>().Single(b => b.Text.Replace("&", "") == button).PerformClick()));
            Until(() => box.IsDisposed || !Ui(() => box.Visible));
            return text;
        }

        /// <summary>
        /// Answers the open save dialog as a person would: types the file name and presses Save.
        /// </summary>
        public void Save(string path)
        {
            Form dialog = Window<Form>(f => f.Text == "Export keyword List");
            dialog.Invoke((Action)(() =>
            {
                List<Control> controls = All(dialog).ToList();
                controls.OfType<ComboBox>().First(c => c.GetType() == typeof(ComboBox) && c.DropDownStyle == ComboBoxStyle.DropDown).Text = path;
                controls.OfType<Button>().Single(b => b.Text.Replace("&", "") == "Save").PerformClick();
            }));
            Until(() => dialog.IsDisposed || !Ui(() => dialog.Visible));
        }

        static IEnumerable<Control> All(Control parent) =>
            parent.Controls.Cast<Control>().SelectMany(c => new[] { c }.Concat(All(c)));

        public void Dispose()
        {
            try { server.Kill(); } catch (InvalidOperationException) { }
            Directory.Delete(Home, true);
        }

        /// <summary>A loopback port nothing listens on now.</summary>
        public static int FreePort()
        {
            var free = new TcpListener(IPAddress.Loopback, 0);
            free.Start();
            int port = ((IPEndPoint)free.LocalEndpoint).Port;
            free.Stop();
            return port;
        }

        static string FindRoot()
        {
            string dir = AppDomain.CurrentDomain.BaseDirectory;
            while (!Directory.Exists(Path.Combine(dir, "stubs")))
                dir = Path.GetDirectoryName(dir.TrimEnd(Path.DirectorySeparatorChar));
            return dir;
        }
    }

    [CollectionDefinition("app")]
    public class AppCollection : ICollectionFixture<App>
    {
    }
}
