/*
 * Checks the updater against a version file placed in the app's updates folder: a higher version
 * must prompt and a lower one must not. CheckUpdate runs on its own thread because it can block on
 * a message box, which the test answers "No". Afterwards one request must have been made, no
 * message box may remain, and no .new or .old executable may sit beside the test binaries.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Xunit;

namespace SolraRia.Tests
{
    [Collection("app")]
    public class UpdateTests
    {
        readonly App app;

        public UpdateTests(App app)
        {
            this.app = app;
        }

        [Theory]
        [InlineData("9.0.0.0", true)]
        [InlineData("1.0.0.0", false)]
        public void UpdateCheckAsksOnlyForNewerVersion(string version, bool asks)
        {
            // The first line is the offered version, the second the download address.
            File.WriteAllText(Path.Combine(app.Home, "updates", "version.txt"), version + "\nhttp://www.vendor.example/update/SolraRia.exe\n");
            File.WriteAllText(Path.Combine(app.Home, "updates", "SolraRia.exe"), "new build");
            int requests = app.Requests;
            var check = new Thread(new Updater("/SolraRia.exe").CheckUpdate);
            check.Start();
            if (asks)
                Assert.Contains(version, app.Answer("No"));
            // The check thread must finish within 30 seconds.
            Assert.True(check.Join(30000));
            App.Until(() => app.Requests == requests + 1);
            Assert.False(app.Ui(() => Application.OpenForms.OfType<Form>().Any(f => f.GetType().Name == "MessageBoxForm")));
            Assert.False(File.Exists(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "SolraRia.exe.new")));
            Assert.False(File.Exists(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "SolraRia.exe.old")));
        }
    }
}
