/*
 * Checks keyword search end to end: the result table built from seeds and sources, refusal of
 * empty input, cancelling mid-run, use of a saved proxy, and the numbering done by the
 * total-keyword methods. Expected rebuilds the table by calling the same per-site fetchers on the
 * form and ranking with its GetRank, then the grid is compared with it cell by cell. app.Requests
 * is read before and after calls to show whether they made requests.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Windows.Forms;
using Keywords;
using SolraRia.Forms;
using Xunit;

namespace SolraRia.Tests
{
    [Collection("app")]
    public class SearchTests
    {
        readonly App app;

        public SearchTests(App app)
        {
            this.app = app;
        }

        /// <summary>
        /// The rows the worker should build: every seed on every site, ranked by position in each
        /// second-level list of the site's own fetcher, the first seed of a name kept.
        /// </summary>
        List<(string name, string seed, Dictionary<string, int> ranks)> Expected(string[] seeds, params (string site, Func<string, List<string>> fetch)[] sites)
        {
            var rows = new List<(string name, string seed, Dictionary<string, int> ranks)>();
            // Reflection reaches Main's private _mainkeyword field so it can be set to each seed
            // before that seed's fetches.
            FieldInfo mainkeyword = typeof(Main).GetField("_mainkeyword", BindingFlags.NonPublic | BindingFlags.Instance);
            // Sites form the outer loop, so rows are added in first-seen order across sites. A
            // name found again keeps its first seed and only gains that site's rank.
            foreach (var (site, fetch) in sites)
                foreach (string seed in seeds)
                {
                    mainkeyword.SetValue(app.Main, seed);
                    foreach (string first in fetch(seed))
                    {
                        // Each first-level suggestion is fetched again, and positions in that
                        // second-level list are what get ranked.
                        List<string> second = fetch(first);
                        // Positions are 1-based; for an 8-item list, the first item gets
                        // GetRank(8, 1).
                        for (int j = 1; j <= second.Count; j++)
                        {
                            var row = rows.FirstOrDefault(r => r.name == second[j - 1]);
                            // A missing name gives the default tuple with a null name. The tuple
                            // holds the dictionary by reference, so setting ranks below updates
                            // the stored row either way.
                            if (row.name == null)
                                rows.Add(row = (second[j - 1], seed, new Dictionary<string, int>()));
                            // A name repeated within one site keeps the rank of its last position.
                            row.ranks[site] = app.Main.GetRank(second.Count, j);
                        }
                    }
                }
            return rows;
        }

        [Fact]
        public void SearchRanksAndScoresTwoSeedsOnEachKindOfSite()
        {
            // Expected gets only "yoga" and "mat", so the row count check also requires the
            // trailing empty line to add no rows.
            app.Search("yoga\r\nmat\r\n", "wlt,amzuk,ebayin,bingau,googleus");

            Main m = app.Main;
            var expected = Expected(new[] { "yoga", "mat" },
                ("Walmart", t => m.GetWalmartKeyword(t)), ("AmazonUK", t => m.GetAmazonKeyword(t, "uk")),
                ("EbayIN", t => m.GetEbayKeyword(t, "in")), ("BingAU", t => m.GetBingKeyword(t, "au")),
                ("GoogleUS", t => m.GetGoogleKeyword(t, "us")));
            // Rank cells are expected in this order, which is not the header order.
            string[] cellOrder = { "AmazonUK", "EbayIN", "BingAU", "GoogleUS", "Walmart" };

            Assert.Equal(new[] { "Keyword", "Seed Keyword", "Walmart", "AmazonUK", "EbayIN", "BingAU", "GoogleUS", "Score" }, app.Headers());
            List<string[]> rows = app.Rows();
            Assert.Equal(expected.Count, rows.Count);
            Assert.Equal("Total:" + expected.Count, app.Element("count"));
            // Every site must rank at least one row, so a site that returned nothing cannot pass
            // with all-zero cells.
            foreach (var site in cellOrder)
                Assert.Contains(expected, r => r.ranks.ContainsKey(site));
            for (int i = 0; i < rows.Count; i++)
            {
                // A site that did not return a name counts as 0 for it.
                var ranks = cellOrder.Select(s => expected[i].ranks.TryGetValue(s, out int r) ? r : 0).ToArray();
                var cells = new List<string> { expected[i].name.Trim(), expected[i].seed };
                cells.AddRange(ranks.Select(r => r.ToString()));
                // Integer division of the five ranks; ranks 10, 0, 7, 0, 4 sum to 21 and give a
                // score of 4.
                cells.Add((ranks.Sum() / 5).ToString());
                Assert.Equal(cells, rows[i]);
            }
        }

        [Fact]
        public void EmptySeedOrNoSourceOnlyShowsMessage()
        {
            int requests = app.Requests;
            // An empty seed and an empty source give the same message and make no request.
            app.Call(() => app.Main.GetKeyword("", "googleus"));
            Assert.Equal("Please enter seed keyword and select source.", app.Answer("OK"));
            app.Call(() => app.Main.GetKeyword("yoga", ""));
            Assert.Equal("Please enter seed keyword and select source.", app.Answer("OK"));
            Assert.Equal(requests, app.Requests);
        }

        [Fact]
        public void CancelShowsWhatWasCollectedAndClosesWait()
        {
            // Cleared so the wait below only sees the dialog opened by this search.
            Globals.Wait = null;
            app.Call(() => app.Main.GetKeyword("yoga\nmat\nbag", "googleus,googleuk"));
            // Waiting for the progress bar to pass 1 lets some results exist before the cancel.
            App.Until(() => Globals.Wait != null && app.Ui(() => Globals.Wait.Visible && Globals.Wait.progressBar.Value > 1));
            app.Ui(() => Globals.Wait.Controls.OfType<Button>().Single(b => b.Text == "Cancel").PerformClick());
            App.Until(() => Globals.Wait.IsDisposed && app.Ui(() => app.Main.Enabled));

            // Only GoogleUS has a column, so a cancelled run adds no column for the source it
            // never reached.
            Assert.Equal(new[] { "Keyword", "Seed Keyword", "GoogleUS", "Score" }, app.Headers());
            int rows = app.Rows().Count;
            Assert.InRange(rows, 1, 199);
            Assert.Equal("Total:" + rows, app.Element("count"));
        }

        [Fact]
        public void SavedProxyListIsUsedByNextRequest()
        {
            // Port 1 on the loopback address, where requests through the proxy are expected to
            // fail.
            app.SetProxy("127.0.0.1:1");
            try
            {
                Assert.Throws<WebException>(() => app.Main.GetGoogleKeyword("yoga", "us"));
                // Under the same failing proxy, Google throws while Bing returns an empty list.
                Assert.Empty(app.Main.GetBingKeyword("yoga", "us"));
            }
            finally
            {
                // Restored in finally so later tests in the shared App use the working proxy.
                app.SetProxy(app.Proxy);
            }
            int requests = app.Requests;
            Assert.All(app.Main.GetGoogleKeyword("yoga", "us"), s => Assert.StartsWith("yoga ", s));
            // Exactly one request is counted for the call made after restoring.
            App.Until(() => app.Requests == requests + 1);
        }

        [Fact]
        public void TotalsNumberSecondLevelSuggestions()
        {
            // Sequential: the counter moves on for every item, repeats included, and a name keeps
            // its first number.
            var expected = new Dictionary<string, int>();
            // The counter starts at 1 and is not reset between first-level items.
            int i = 1;
            foreach (string first in app.Main.GetBingKeyword("yoga", "in"))
                foreach (string second in app.Main.GetBingKeyword(first, "in"))
                {
                    if (!expected.ContainsKey(second.Trim()))
                        expected.Add(second.Trim(), i);
                    i++;
                }
            // Ordered by key so dictionary order does not matter.
            Assert.Equal(expected.OrderBy(e => e.Key), app.Main.GetBingTotalkeyword("yoga", "in").OrderBy(e => e.Key));

            // Parallel: every trimmed second-level name, numbered by the counter when first added.
            List<string> names = app.Main.GetGoogleKeyword("mat", "uk").SelectMany(f => app.Main.GetGoogleKeyword(f, "uk")).ToList();
            Dictionary<string, int> totals = app.Main.GetGoogleTotalkeyword("mat", "uk");
            // Only the name set is compared exactly; the numbers are checked against a range of 1
            // to the number of fetched names, repeats included.
            Assert.Equal(names.Select(n => n.Trim()).Distinct().OrderBy(n => n), totals.Keys.OrderBy(n => n));
            Assert.All(totals.Values, v => Assert.InRange(v, 1, names.Count));
        }
    }
}
