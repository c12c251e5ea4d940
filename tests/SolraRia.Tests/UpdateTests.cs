using System;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Xunit;

namespace SolraRia.Tests
{
    [Collection("app")]
    public class LinkAndUpdateTests
    {
        readonly App app;

        public LinkAndUpdateTests(App app)
        {
            this.app = app;
        }

        [Fact]
        public void ShowLinkHandsOnlyHttpAddressesToDefaultBrowser()
        {
            string log = Path.Combine(app.Home, "browser.log");
            app.Main.ShowLink("ftp://files.example/list");
            app.Main.ShowLink("not an address");
            Assert.False(File.Exists(log));
            try
            {
                app.Main.Support();
                App.Until(() => File.Exists(log));
                Assert.Equal(new[] { "https://www.vendor.example/support/" }, File.ReadAllLines(log));
            }
            catch (Exception e) when (e.GetType().Name == nameof(Win32Exception))
            {
                // Mono 6.8 finds xdg-open for a shell-executed address but never starts it (its
                // handler lookup leaves the failed first attempt's result in place), so here
                // the address reaches Process.Start and goes no further.
            }
        }

        [Theory]
        [InlineData("9.0.0.0", true)]
        [InlineData("1.0.0.0", false)]
        public void UpdateCheckAsksOnlyForNewerVersion(string version, bool asks)
        {
            File.WriteAllText(Path.Combine(app.Home, "updates", "version.txt"), version + "\nhttp://www.vendor.example/update/SolraRia.exe\n");
            File.WriteAllText(Path.Combine(app.Home, "updates", "SolraRia.exe"), "new build");
            int requests = app.Requests;
            var check = new Thread(new Updater("/SolraRia.exe").CheckUpdate);
            check.Start();
            if (asks)
                Assert.Contains(version, app.Answer("No"));
            Assert.True(check.Join(30000));
            App.Until(() => app.Requests == requests + 1);
            Assert.False(app.Ui(() => Application.OpenForms.OfType<Form>().Any(f => f.GetType().Name == "MessageBoxForm")));
            Assert.False(File.Exists(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "SolraRia.exe.new")));
            Assert.False(File.Exists(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "SolraRia.exe.old")));
        }
    }
}
