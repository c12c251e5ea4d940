using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace SolraRia.Tests
{
    /// <summary>
    /// The program started as the README starts it (stubs/start), in a process of its own, since
    /// any close of Main ends its process. Its dialogs are answered with keys, as a person would.
    /// </summary>
    sealed class Child : IDisposable
    {
        readonly Process process;
        readonly StringBuilder output = new StringBuilder();
        readonly string home = Path.Combine(Path.GetTempPath(), "solraria-child-" + Guid.NewGuid().ToString("N"));

        public Child()
        {
            int port = App.FreePort();
            var start = new ProcessStartInfo("bash", $"\"{Path.Combine(App.Root, "stubs", "start")}\"")
            { UseShellExecute = false, RedirectStandardInput = true, RedirectStandardOutput = true };
            start.EnvironmentVariables["SUGGEST_PORT"] = port.ToString();
            start.EnvironmentVariables["SOLRARIA_HOME"] = home;
            process = Process.Start(start);
            process.OutputDataReceived += (s, e) => { lock (output) output.AppendLine(e.Data); };
            process.BeginOutputReadLine();
        }

        public string Output
        {
            get { lock (output) return output.ToString(); }
        }

        public void Type(string line)
        {
            process.StandardInput.WriteLine(line);
            process.StandardInput.Flush();
        }

        public void WaitFor(string text) => App.Until(() => Output.Contains(text));

        /// <summary>
        /// Clicks the left (Yes) or right (No) button of the two-button message box of that title,
        /// with the mouse, as a person does.
        /// </summary>
        public static void Click(string title, bool yes)
        {
            System.Threading.Thread.Sleep(1500);
            var search = Process.Start(new ProcessStartInfo("xdotool", $"search --sync --name \"^{title}$\"")
            { UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true });
            string window = search.StandardOutput.ReadToEnd().Trim().Split('\n').Last();
            var geometry = Process.Start(new ProcessStartInfo("xdotool", "getwindowgeometry --shell " + window)
            { UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true });
            var values = geometry.StandardOutput.ReadToEnd().Split('\n').Where(l => l.Contains("="))
                .ToDictionary(l => l.Split('=')[0], l => int.Parse(l.Split('=')[1]));
            geometry.WaitForExit();
            int x = values["X"] + values["WIDTH"] / 2 + (yes ? -45 : 45), y = values["Y"] + values["HEIGHT"] - 20;
            Process.Start(new ProcessStartInfo("xdotool", $"mousemove {x} {y} sleep 0.3 click 1") { UseShellExecute = false, RedirectStandardError = true }).WaitForExit();
        }

        public bool Exited(int seconds) => process.WaitForExit(seconds * 1000);

        public int ExitCode => process.ExitCode;

        public void Dispose()
        {
            if (!process.HasExited)
                process.Kill();
            if (Directory.Exists(home))
                Directory.Delete(home, true);
        }
    }

    public class ProgramTests
    {
        [Fact]
        public void StartOpensMainWindowWithEmptyTable()
        {
            using (var child = new Child())
            {
                child.WaitFor("Total:0");
                Assert.Contains("/Html/Main.html", child.Output);
                var search = Process.Start(new ProcessStartInfo("xdotool", "search --name \"^SolraRia PRO$\"") { UseShellExecute = false, RedirectStandardOutput = true });
                search.WaitForExit();
                Assert.Equal(0, search.ExitCode);
            }
        }

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void ExitAsksAndEndsWithCodeZeroOnYes(bool yes)
        {
            using (var child = new Child())
            {
                child.WaitFor("Total:0");
                child.Type("exit()");
                Child.Click("Exit", yes);
                Assert.Equal(yes, child.Exited(yes ? 30 : 2));
                if (yes)
                {
                    Assert.Equal(0, child.ExitCode);
                }
                else
                {
                    child.Type("Nothing()");
                    child.WaitFor("no open page offers Nothing");
                }
            }
        }
    }
}
