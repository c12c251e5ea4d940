using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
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
            Environment.SetEnvironmentVariable("PATH", Path.Combine(Root, "stubs", "browser") + ":" + Environment.GetEnvironmentVariable("PATH"));
            Environment.SetEnvironmentVariable("SOLRARIA_BROWSER_LOG", Path.Combine(Home, "browser.log"));

            var free = new TcpListener(IPAddress.Loopback, 0);
            free.Start();
            int port = ((IPEndPoint)free.LocalEndpoint).Port;
            free.Stop();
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

        public void Dispose()
        {
            try { server.Kill(); } catch (InvalidOperationException) { }
            Directory.Delete(Home, true);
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
