/*
 * Drives the program end to end from outside: each test starts a fresh copy through the start
 * script in a process of its own, sends page calls as lines on its standard input, reads the text
 * it prints, and answers its windows and message boxes through xdotool. Child owns that process,
 * its captured output and a throwaway home folder, and Dispose ends both processes and removes the
 * folder. Search must save the proxy in the Setting window before it starts the search. Tests run
 * one at a time, so a window found by its title belongs to the copy the current test started.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace SolraRia.Tests
{
    /// <summary>
    /// The program started as the README starts it (stubs/start), in a process of its own, since
    /// any close of Main ends its process. Its windows and dialogs are answered with the keyboard and
    /// the mouse (xdotool), as a person would.
    /// </summary>
    sealed class Child : IDisposable
    {
        public readonly string Home = Path.Combine(Path.GetTempPath(), "solraria-child-" + Guid.NewGuid().ToString("N"));
        readonly Process process;
        readonly StringBuilder output = new StringBuilder();
        readonly int port = App.FreePort();

        public Child()
        {
            var start = new ProcessStartInfo("bash", $"\"{Path.Combine(App.Root, "stubs", "start")}\"")
            { UseShellExecute = false, RedirectStandardInput = true, RedirectStandardOutput = true };
            start.EnvironmentVariables["SUGGEST_PORT"] = port.ToString();
            start.EnvironmentVariables["SOLRARIA_HOME"] = Home;
            // Removed from the inherited environment, so a value set where the tests run does not
            // reach the child.
            start.EnvironmentVariables.Remove("SOLRARIA_BROWSER_LOG");
            process = Process.Start(start);
            // Output events come on another thread while tests read Output, so both sides lock it;
            // the null Data that ends the stream appends an empty line.
            process.OutputDataReceived += (s, e) => { lock (output) output.AppendLine(e.Data); };
            process.BeginOutputReadLine();
            // The constructor returns only once the empty main page, ending in Total:0, has been
            // printed, and throws TimeoutException after 60 seconds.
            WaitFor("Total:0");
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

        /// <summary>Prints Main's page, as an empty line does, and gives its text once it has come.</summary>
        public string Page()
        {
            // Only output that comes after this point is searched, so a page printed earlier
            // cannot match.
            int from = Output.Length;
            Type("");
            Match page = null;
            // The lazy pattern runs from a line starting "== " to the first line that is exactly
            // Total and a number, for example "== Main" through "Total:3".
            App.Until(() => (page = Regex.Match(Output.Substring(from), @"^== .*?^Total:\d+$", RegexOptions.Multiline | RegexOptions.Singleline)).Success);
            return page.Value;
        }

        /// <summary>
        /// Saves the stand-in as the proxy list in the Setting window, typing it as a person does,
        /// then searches and gives Main's page once the total is there.
        /// </summary>
        public string Search(string seed, string codes)
        {
            Type("Setting()");
            // --sync waits for a window titled exactly Settings; the address is typed into the
            // field that has the focus.
            Xdotool($"search --sync --name \"^Settings$\" windowfocus %1 type 127.0.0.1:{port}");
            Xdotool("key Tab Return");
            // The Settings window must be gone before the search call is sent.
            App.Until(() => !Shown("Settings"));
            Type($"GetKeyword(\"{seed}\", \"{codes}\")");
            string page = null;
            // Each poll prints a new page and checks whether the total has left zero, allowing up
            // to 300 seconds.
            App.Until(() => !(page = Page()).EndsWith("Total:0"), 300);
            return page;
        }

        /// <summary>Types the file name into the open save dialog and presses Return, or Escape where path is null.</summary>
        public static void Save(string path)
        {
            Xdotool("search --sync --name \"^Export keyword List$\" windowfocus %1");
            System.Threading.Thread.Sleep(500);
            // Escape closes the dialog without a file, which the export test uses to check that a
            // cancelled save writes nothing.
            Xdotool(path == null ? "key Escape" : $"type \"{path}\"");
            if (path != null)
                Xdotool("key Return");
            App.Until(() => !Shown("Export keyword List"));
        }

        /// <summary>
        /// Clicks the button (Yes or No, or the one OK) of the message box of that title, with the
        /// mouse, as a person does.
        /// </summary>
        public static void Click(string title, string button)
        {
            System.Threading.Thread.Sleep(1500);
            // Where several windows carry the title, the last id that search prints is used.
            string window = Xdotool($"search --sync --name \"^{title}$\"").Trim().Split('\n').Last();
            var values = Xdotool("getwindowgeometry --shell " + window).Split('\n').Where(l => l.Contains("="))
                .ToDictionary(l => l.Split('=')[0], l => int.Parse(l.Split('=')[1]));
            // The button is found by offset from the box's centre, 20 pixels above its bottom
            // edge; with X=100, WIDTH=300, Y=200 and HEIGHT=120, Yes is clicked at (205, 300), No
            // at (295, 300) and OK at (250, 300).
            int x = values["X"] + values["WIDTH"] / 2 + (button == "Yes" ? -45 : button == "No" ? 45 : 0), y = values["Y"] + values["HEIGHT"] - 20;
            Xdotool($"mousemove {x} {y} sleep 0.3 click 1");
        }

        /// <summary>
        /// search prints nothing when no window has that exact title, so empty output means the
        /// window is not shown.
        /// </summary>
        public static bool Shown(string title) =>
            Xdotool($"search --name \"^{title}$\"") != "";

        /// <summary>Runs xdotool, given a minute at most, and gives what it printed.</summary>
        static string Xdotool(string args)
        {
            // timeout ends xdotool after 60 seconds, so a --sync search for a window that never
            // appears cannot block a test forever.
            var run = Process.Start(new ProcessStartInfo("timeout", "60 xdotool " + args)
            { UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true });
            string printed = run.StandardOutput.ReadToEnd();
            run.WaitForExit();
            return printed;
        }

        public bool Exited(int seconds) => process.WaitForExit(seconds * 1000);

        public int ExitCode => process.ExitCode;

        /// <summary>Ends the program and the suggestion stand-in that stubs/start started.</summary>
        public void Dispose()
        {
            if (!process.HasExited)
            {
                Process.Start("pkill", "-KILL -P " + process.Id).WaitForExit();
                if (!process.WaitForExit(10000))
                    process.Kill();
            }
            if (Directory.Exists(Home))
                Directory.Delete(Home, true);
        }
    }

    public class ProgramTests
    {
        [Fact]
        public void StartOpensMainWindowWithEmptyTable()
        {
            using (var child = new Child())
            {
                Assert.Contains("/Html/Main.html", child.Output);
                Assert.True(Child.Shown("SolraRia PRO"));
            }
        }

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void ExitAsksAndEndsWithCodeZeroOnYes(bool yes)
        {
            using (var child = new Child())
            {
                child.Type("exit()");
                Child.Click("Exit", yes ? "Yes" : "No");
                // On Yes the process must end within 30 seconds; on No it must still be running
                // after 2 seconds.
                Assert.Equal(yes, child.Exited(yes ? 30 : 2));
                if (yes)
                {
                    Assert.Equal(0, child.ExitCode);
                }
                else
                {
                    // An unknown call still gets a printed answer, which shows the program keeps
                    // reading input after No.
                    child.Type("Nothing()");
                    child.WaitFor("no open page offers Nothing");
                }
            }
        }

        [Fact]
        public void HelpLinkReachesDefaultBrowserOnlyForHttpAddress()
        {
            using (var child = new Child())
            {
                string log = Path.Combine(child.Home, "browser.log");
                child.Type("ShowLink(\"ftp://files.example/list\")");
                child.Type("ShowLink(\"not an address\")");
                child.Type("Support()");
                App.Until(() => File.Exists(log));
                // Only the support address reaches the log; the ftp link and the text that is no
                // address leave no line in it.
                Assert.Equal(new[] { "https://www.vendor.example/support/" }, File.ReadAllLines(log));
            }
        }

        [Fact]
        public void ClearAsksAndEmptiesOnlyOnYes()
        {
            using (var child = new Child())
            {
                string page = child.Search("yoga", "amzus,googleus");
                Assert.Contains(" | yoga | ", page);
                child.Type("Clear()");
                Child.Click("Clear Records", "No");
                // After No the printed page must match the one from before, row for row.
                Assert.Equal(page, child.Page());

                child.Type("Clear()");
                Child.Click("Clear Records", "Yes");
                string cleared = child.Page();
                Assert.EndsWith("Total:0", cleared);
                Assert.DoesNotContain(" | yoga | ", cleared);
                // With the table empty, both exports only show a message box answered by OK, and
                // no error is printed.
                child.Type("Exportresult()");
                Child.Click("Export Results", "OK");
                child.Type("ExportCSV(\"\")");
                Child.Click("Search keyword", "OK");
                Assert.DoesNotContain("error:", child.Output);
            }
        }

        [Fact]
        public void ExportWindowWritesCsvTextAndHtmlOfEveryRow()
        {
            using (var child = new Child())
            {
                string page = child.Search("yoga", "amzus,ebayin,googleus");
                // The row count is the number after the last colon, so "Total:12" gives 12.
                int rows = int.Parse(page.Substring(page.LastIndexOf(':') + 1));
                child.Type("Exportresult()");
                child.WaitFor("/Html/exportresult.html");

                string csv = Path.Combine(child.Home, "export.csv"), text = Path.Combine(child.Home, "export.txt"), html = Path.Combine(child.Home, "export.html");
                foreach (var (type, file) in new[] { (1, csv), (2, text), (3, html) })
                {
                    child.Type($"ExportCSV({type})");
                    Child.Save(file);
                    // The file must exist and hold data before the next export type is asked for.
                    App.Until(() => File.Exists(file) && new FileInfo(file).Length > 0);
                }
                foreach (string file in new[] { csv, text })
                {
                    string[] lines = File.ReadAllLines(file);
                    Assert.Equal("Keyword Name,SeedKeyword,AmazonUS,EbayIN,GoogleUS,Score", lines[0]);
                    // Each file has one header line and one line per row of the table.
                    Assert.Equal(rows, lines.Length - 1);
                }
                var table = new HtmlAgilityPack.HtmlDocument();
                table.Load(html);
                Assert.Equal(new[] { "Keyword", "Seed Keyword", "AmazonUS", "EbayIN", "GoogleUS", "Score" },
                    table.DocumentNode.SelectNodes("//th").Select(n => n.InnerText.Trim()));
                Assert.Equal(rows, table.DocumentNode.SelectNodes("//tr[@class='tbltext']").Count);
                Assert.Null(table.DocumentNode.SelectSingleNode("//img"));
                Assert.DoesNotContain("{websites}", File.ReadAllText(html));

                child.Type("ExportCSV(1)");
                Child.Save(null);
                // The cancelled save leaves the three files written earlier and adds none.
                Assert.Equal(3, Directory.GetFiles(child.Home, "export.*").Length);
                child.Type("Exit()");
                // Exit in the export window asks in a box titled Cancel; No must leave the window
                // open.
                Child.Click("Cancel", "No");
                Assert.True(Child.Shown("Export Results"));
                child.Type("Exit()");
                Child.Click("Cancel", "Yes");
                App.Until(() => !Child.Shown("Export Results"));
                Assert.DoesNotContain("error:", child.Output);
            }
        }
    }
}
