using System;
using System.IO;
using System.Linq;
using SolraRia.Forms;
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
            folder = Path.Combine(app.Home, Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            app.Search("yoga", "amzus,ebayin,googleus");
        }

        string NewFile(string extension) => Path.Combine(folder, "export" + extension);

        [Fact]
        public void SortOrdersBySiteAndScoreBothWays()
        {
            var cases = new[] { ("EbayIN", "True", 3, true), ("EbayIN", "False", 3, false), ("score", "False", 5, true), ("score", "True", 5, false) };
            foreach (var (column, flag, cell, descending) in cases)
            {
                app.Ui(() => app.Main.Sort(column, flag));
                int[] values = app.Rows().Select(r => int.Parse(r[cell])).ToArray();
                Assert.Equal(descending ? values.OrderByDescending(v => v) : values.OrderBy(v => v), values);
                Assert.NotEqual(values.First(), values.Last());
            }
        }

        [Fact]
        public void SearchKeywordShowsRowsStartingWithText()
        {
            app.Search("yoga", "googleus");
            var rows = app.Rows();
            string prefix = string.Join(" ", rows[0][0].Split(' ').Take(2));
            app.Ui(() => app.Main.SearchKeyword(prefix));
            var shown = app.Rows().Select(r => r[0]).ToList();
            Assert.NotEmpty(shown);
            Assert.Equal(rows.Select(r => r[0]).Where(n => n.StartsWith(prefix)).OrderBy(n => n), shown.OrderBy(n => n));
            Assert.DoesNotContain("{websites}", app.Element("keywords"));
        }

        [Fact]
        public void ClearAsksAndEmptiesOnlyOnYes()
        {
            string table = app.Element("keywords");
            app.Call(app.Main.Clear);
            Assert.Equal("Do you really want to clear all data ?", app.Answer("No"));
            Assert.Equal(table, app.Element("keywords"));

            app.Call(app.Main.Clear);
            app.Answer("Yes");
            App.Until(() => app.Element("count") == "Total:0");
            Assert.Empty(app.Rows());
            app.Call(app.Main.Exportresult);
            Assert.Equal("Please search keyword first.", app.Answer("OK"));
            app.Call(() => app.Main.ExportCSV(""));
            Assert.Equal("Please Search the keyword first ?", app.Answer("OK"));
        }

        [Fact]
        public void ExportCsvWritesMatchingRowsWithOneColumnPerSite()
        {
            string file = NewFile(".csv");
            string word = app.Rows()[0][0].Split(' ').Last();
            app.Call(() => app.Main.ExportCSV(word));
            app.Save(file);
            App.Until(() => File.Exists(file) && new FileInfo(file).Length > 0);
            string[] lines = File.ReadAllLines(file);
            Assert.Equal("Keyword Name,SeedKeyword,AmazonUS,EbayIN,GoogleUS,Score", lines[0]);
            Assert.Equal(app.Rows().Count(r => r[0].Contains(word)), lines.Length - 1);
            Assert.All(lines.Skip(1), l => Assert.Contains(word, l.Split(',')[0]));
        }

        [Fact]
        public void ExportWindowWritesCsvTextAndHtml()
        {
            var rows = app.Rows();
            app.Call(app.Main.Exportresult);
            ExportResult window = app.Window<ExportResult>();
            App.Until(() => app.Page(window).Contains("ExportCSV(3)"));

            string csv = NewFile(".csv"), text = NewFile(".txt"), html = NewFile(".html");
            foreach (var (type, file) in new[] { (1, csv), (2, text), (3, html) })
            {
                app.Call(() => window.ExportCSV(type));
                app.Save(file);
                App.Until(() => File.Exists(file) && new FileInfo(file).Length > 0);
            }
            foreach (string file in new[] { csv, text })
            {
                string[] lines = File.ReadAllLines(file);
                Assert.Equal("Keyword Name,SeedKeyword,AmazonUS,EbayIN,GoogleUS,Score", lines[0]);
                Assert.Equal(rows.Count, lines.Length - 1);
            }
            var page = new HtmlAgilityPack.HtmlDocument();
            page.Load(html);
            Assert.Equal(new[] { "Keyword", "Seed Keyword", "AmazonUS", "EbayIN", "GoogleUS", "Score" },
                page.DocumentNode.SelectNodes("//th").Select(n => n.InnerText.Trim()));
            Assert.Equal(rows.Count, page.DocumentNode.SelectNodes("//tr[@class='tbltext']").Count);
            Assert.Null(page.DocumentNode.SelectSingleNode("//img"));
            Assert.DoesNotContain("{websites}", File.ReadAllText(html));

            app.Call(() => window.ExportCSV(1));
            app.Save(null);
            Assert.Equal(3, Directory.GetFiles(folder).Length);

            app.Call(window.Exit);
            Assert.Equal("Do you really want to cancel ?", app.Answer("No"));
            Assert.False(app.Ui(() => window.IsDisposed));
            app.Call(window.Exit);
            app.Answer("Yes");
            App.Until(() => window.IsDisposed);
        }
    }
}
