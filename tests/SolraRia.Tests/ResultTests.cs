/*
 * Checks the results grid after a search: sorting a site column or the score both ways, narrowing
 * rows to a keyword prefix, and exporting matching rows to CSV. The constructor gives each test
 * instance its own new folder under the app's home. It then runs a "yoga" search on three sources,
 * so every test starts from that result set. The "app" collection gives all these tests one shared
 * App and keeps them from running in parallel.
 */
using System;
using System.IO;
using System.Linq;
using Xunit;

namespace SolraRia.Tests
{
    [Collection("app")]
    public class ResultTests
    {
        readonly App app;

        readonly string folder;

        public ResultTests(App app)
        {
            this.app = app;
            // The "N" format gives 32 hex digits with no hyphens, so each instance writes into a
            // folder no other instance uses.
            folder = Path.Combine(app.Home, Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            app.Search("yoga", "amzus,ebayin,googleus");
        }

        string NewFile(string extension) => Path.Combine(folder, "export" + extension);

        [Fact]
        public void SortOrdersBySiteAndScoreBothWays()
        {
            // Each case holds the column, the flag passed to Sort, that column's cell index in a
            // row, and whether the values must then be descending. The flag-to-direction mapping
            // is stated per case and differs between EbayIN and score.
            var cases = new[] { ("EbayIN", "True", 3, true), ("EbayIN", "False", 3, false), ("score", "False", 5, true), ("score", "True", 5, false) };
            foreach (var (column, flag, cell, descending) in cases)
            {
                app.Ui(() => app.Main.Sort(column, flag));
                int[] values = app.Rows().Select(r => int.Parse(r[cell])).ToArray();
                Assert.Equal(descending ? values.OrderByDescending(v => v) : values.OrderBy(v => v), values);
                // An all-equal column passes either order check, so the first and last values must
                // differ for the sort to be proven.
                Assert.NotEqual(values.First(), values.Last());
            }
        }

        [Fact]
        public void SearchKeywordShowsRowsStartingWithText()
        {
            app.Search("yoga", "googleus");
            var rows = app.Rows();
            // The first two words of the first row's name; a one-word name gives just that word.
            string prefix = string.Join(" ", rows[0][0].Split(' ').Take(2));
            app.Ui(() => app.Main.SearchKeyword(prefix));
            var shown = app.Rows().Select(r => r[0]).ToList();
            Assert.NotEmpty(shown);
            // Both sides are sorted, so this checks which names are shown and not their order.
            Assert.Equal(rows.Select(r => r[0]).Where(n => n.StartsWith(prefix)).OrderBy(n => n), shown.OrderBy(n => n));
            Assert.DoesNotContain("{websites}", app.Element("keywords"));
        }

        [Fact]
        public void ExportCsvWritesMatchingRowsWithOneColumnPerSite()
        {
            string file = NewFile(".csv");
            // The last word of the first row's name, so at least one row matches the export.
            string word = app.Rows()[0][0].Split(' ').Last();
            app.Call(() => app.Main.ExportCSV(word));
            app.Save(file);
            // The file is polled until it exists and is not empty, since it may be written after
            // Save returns.
            App.Until(() => File.Exists(file) && new FileInfo(file).Length > 0);
            string[] lines = File.ReadAllLines(file);
            Assert.Equal("Keyword Name,SeedKeyword,AmazonUS,EbayIN,GoogleUS,Score", lines[0]);
            // The header takes one line, so the remaining lines must equal the grid rows whose
            // name contains the word.
            Assert.Equal(app.Rows().Count(r => r[0].Contains(word)), lines.Length - 1);
            Assert.All(lines.Skip(1), l => Assert.Contains(word, l.Split(',')[0]));
        }
    }
}
