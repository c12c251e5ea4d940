/*
 * Runs the keyword search from a page hosted in the embedded WebBrowser: the page calls this
 * form's public methods through window.external, and the form answers by rewriting the page's
 * table. A search turns the chosen source codes into WebSites values. A thread-pool task then
 * visits each site in selection order, expands every seed two levels deep and ranks the
 * second-level suggestions by position into the shared _finalcol list. The UI thread scores each
 * entry and renders rows into the working table template, which Sort, DocumentCompleted and the
 * export form reuse. The fetch helpers read _mainkeyword, so the worker sets it before every
 * fetch.
 */
using CsvHelper;
using Functions;
using HtmlAgilityPack;
using SolraRia.Forms;
using SolraRia;
using SolraRia.Properties;
using Keywords;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace SolraRia
{
    [Serializable, System.Runtime.InteropServices.ComVisible(true)]
    public partial class Main : Form
    {
        int max = 100;
        int rank = 1;
        ObservableCollection<Keyword> _KeywordsObj;
        CancellationTokenSource cancelToken;
        /// <summary>
        /// Not read: SearchKeyword's prefix filter, like the search, sort, render and export paths,
        /// works on _finalcol.
        /// </summary>
        List<Keyword> _maincol = new List<Keyword>();
        /// <summary>
        /// Shared result list with one Keyword per distinct suggestion text. Each entry holds a
        /// rank for every site that returned it, the seed that first produced it and, once
        /// rendered, its score. The worker thread appends to it during a search, and the UI-thread
        /// methods read it afterwards. Sort replaces the field with a reordered copy, so code must
        /// read the field each time rather than keep an earlier reference.
        /// </summary>
        List<Keyword> _finalcol = new List<Keyword>();
        Progress<double> progressOperation;
        bool _LetClose = true;
        /// <summary>
        /// Seeds from the last search, one per line of the text the page passed in; the worker
        /// walks the whole list once for every selected site.
        /// </summary>
        List<string> _keywordlist;
        /// <summary>
        /// Sites chosen for the last search, in the order their codes appeared. That order sets the
        /// worker's visiting order and the order of the header cells. Membership decides which rank
        /// cells the row builders and the CSV export emit, and Count is the divisor GetScore uses.
        /// </summary>
        List<WebSites> _websitelists;
        /// <summary>
        /// Seed currently being expanded. GetAmazonKeyword, GetWalmartKeyword and GetEbayKeyword
        /// keep only response pieces that contain this text, so it must hold the seed before they
        /// are called. The Google and Bing fetchers do not read it.
        /// </summary>
        string _mainkeyword;
        /// <summary>
        /// t, together with f, which defaults to false, is turned into text with ToString inside
        /// each site header's sort links, giving the strings "True" and "False" that Sort compares
        /// against.
        /// </summary>
        bool t = true;
        bool f;
        public string sort = "false";
       
        /// <summary>
        /// Working copy of tbltmp for the current results. Each visited site replaces the
        /// {websites} placeholder with its header cell followed by a fresh placeholder, so headers
        /// build up in visiting order. The field keeps that trailing placeholder and {data}; every
        /// render fills them on a copy, so Sort and DocumentCompleted can render again from the
        /// same template.
        /// </summary>
        private string table = "";
        private string keys = "";

        /// <summary>
        /// Base markup for the results: a header table inside a horizontal scroll pane and a body
        /// table inside a vertical scroll pane. {websites} marks where site header cells go,
        /// between Seed Keyword and Score, and {data} marks where the rows go. The Score header
        /// sends "False" from its up arrow and "True" from its down arrow, the reverse of the site
        /// headers, because Sort reads the flag the other way round for the score column.
        /// </summary>
        private string tbltmp = "<div class='pane-hScroll'><div class='test'><table>\r\n                            <thead>\r\n                            <th>\r\n                             Keyword\r\n                            </th>\r\n                            <th>\r\n                               Seed Keyword\r\n                            </th>\r\n                               {websites}\r\n                              <th>\r\n                              Score <a href='#' onclick =" +
                                    "'window.external.Sort(\"score\",\"False\");'> <img src='Images/arrowtop.png' class='arrowtop'/></a>" +
                                    "<a href='#' onclick ='window.external.Sort(\"score\",\"True\");'> <img src='Images/arrowbtm.png' class='arrowbtm' /></a>\r\n" +
                                "                            </th>\r\n                            </thead>\r\n                        </table>\r\n                       </div>\r\n                     <div class='pane-vScroll'>\r\n                            <table>\r\n                                <tbody>\r\n                                   {data}\r\n                                </tbody>\r\n                            </table>\r\n                        </div></div>";

        bool IsStopped;

        public object richTextBox { get; private set; }

        public Main()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Runs once when the form loads. ObjectForScripting is assigned before the page loads so
        /// the page's scripts can reach this form's public methods through window.external. The
        /// class carries ComVisible because the WebBrowser control needs a COM-visible object for
        /// scripting.
        /// </summary>
        private void Main_Load(object sender, EventArgs e)
        {
            webBrowser1.ObjectForScripting = this;
            webBrowser1.Navigate(Globals.GetFilePath("Main.html"));
            // Appends the name of the PRO member of Globals.SOFTWARE_VARIANT to the window title.
            this.Text = "SolraRia " + Globals.SOFTWARE_VARIANT.PRO.ToString();

        }

        /// <summary>
        /// Called from the page to show the about page in the same control. The loaded document
        /// replaces the results page. DocumentCompleted then renders nothing unless the new page
        /// has an element with id keywords.
        /// </summary>
        public void About()
        {
            webBrowser1.Navigate(Globals.GetFilePath("about.html"));
        }

        /// <summary>
        /// Called from the page to return to the results page. Reloading Main.html brings back an
        /// empty table, and DocumentCompleted then re-renders _finalcol into it, so results survive
        /// a trip through the about page. ObjectForScripting is assigned again before navigating so
        /// the reloaded page can call back.
        /// </summary>
        public void Deshbord()
        {
            webBrowser1.ObjectForScripting = this;
            webBrowser1.Navigate(Globals.GetFilePath("Main.html"));
        }

        /// <summary>
        /// Turns a suggestion's 1-based position into a rank value, given the length of its list.
        /// The operators bind as maxscore - score + ((1 / maxscore) * 100), and the integer
        /// division 1 / maxscore is 0 whenever maxscore is above 1. On a list of 10, position 1
        /// gives 9 and position 10 gives 0, while a list of one gives 1 - 1 + 100 = 100. The worker
        /// only calls it inside a loop over that list, so maxscore is at least 1.
        /// </summary>
        public int GetRank(int maxscore, int score)
        {
            return maxscore - score + 1 / maxscore * 100;
        }

        /// <summary>
        /// Computes a keyword's score and stores it on the entry at index in _finalcol, so the
        /// caller must pass the keyword's position in that list. Sort and the export later order
        /// and print this stored value without recomputing it.
        /// </summary>
        public int GetScore(Keyword keyword, int count, int index)
        {
            // Sums all seventeen per-site ranks and divides by count, the number of selected
            // sites, using integer division. With AmazonUS at 7, EbayUS at 4, the other fields at
            // 0 and two sites selected, the score is 11 / 2 = 5. A keyword missing from a selected
            // site is still divided by the full count: the same ranks with three sites selected
            // give 11 / 3 = 3.
            var itemscore = (keyword.AmazonRank + keyword.AmazonRankAU + keyword.AmazonRankIN + keyword.AmazonRankUK + keyword.AmazonRankUS + keyword.BingRankAU + keyword.BingRankIN + keyword.BingRankUS + keyword.EbayRankAU + keyword.EbayRankIN + keyword.EbayRankUK + keyword.EbayRankUS + keyword.GoogleRankAU + keyword.GoogleRankIN + keyword.GoogleRankUK + keyword.GoogleRankUS + keyword.WalmartRank) / count;
            _finalcol[index].Score = itemscore;

            return itemscore;
        }

        /// <summary>
        /// Encodes text for placement between HTML tags; null becomes an empty string, so row
        /// building never fails on a missing name or seed.
        /// </summary>
        private static string HtmlText(string value)
        {
            return System.Net.WebUtility.HtmlEncode(value ?? "");
        }

        /// <summary>
        /// Prepares text for a JavaScript string literal inside a single-quoted onclick attribute.
        /// Backslashes are doubled first, so the backslashes added before quotes are not doubled
        /// again. The result is then HTML-encoded because the browser decodes the attribute value
        /// before it runs the script. Input a"b becomes a\&amp;quot;b, which the browser decodes to
        /// a\"b, so the script receives the string a"b.
        /// </summary>
        private static string ScriptText(string value)
        {
            return System.Net.WebUtility.HtmlEncode((value ?? "").Replace("\\", "\\\\").Replace("\"", "\\\"").Replace("'", "\\'"));
        }

        /// <summary>
        /// Entry point the page calls with the seed text and a comma-separated list of source
        /// codes. It checks the input, resets per-run state and awaits the private overload that
        /// fills _finalcol. It then renders rows, updates the total and closes the progress window.
        /// Because the method is async void, exceptions cannot reach the page; the catch blocks
        /// write the message into the progress window, then re-enable the form and close that window.
        /// </summary>
        public async void GetKeyword(string keyword, string selected)
        {
            // A null or empty seed text or an empty source list only shows a message; nothing is
            // reset, fetched or rendered.
            if (string.IsNullOrEmpty(keyword) || selected == "")
            {
                if (MessageBox.Show("Please enter seed keyword and select source.", "Search Keyword", MessageBoxButtons.OK, MessageBoxIcon.Asterisk) == DialogResult.OK)
                {

                }
            }
            else if (keyword != null && selected != "")
            {
                // Clears the shared cancel flag so a cancel left over from an earlier run does not
                // stop this one at its first check.
                Globals.cancelled = false;
                _KeywordsObj = new ObservableCollection<Keyword>();
                cancelToken = new CancellationTokenSource();

                // Each non-empty line becomes one seed, without its line end ("\n" or "\r\n"); the
                // worker runs every seed against every selected site.
                _keywordlist = keyword.Split(new[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries).ToList();
                // The order of the codes in selected decides the site visiting order and therefore
                // the header order.
                _websitelists = GetWebsiteList(selected);

                // Drops the previous results so ranks from an earlier run cannot merge into this
                // one through the name lookup in the worker.
                _finalcol.Clear();
                // Disabling the form stops clicks in the page from calling Sort, Clear or the
                // export methods while the worker thread is writing to _finalcol and table.
                this.Enabled = false;
                try
                {
                    // The list the overload returns is not used. The rows below are built from
                    // _finalcol, so partial results from a cancelled or failed run are rendered as
                    // well.
                    await GetKeyword(cancelToken.Token, progressOperation);
                    string bodydata = "";
                    var keywords = webBrowser1.Document.GetElementById("keywords");
                    var index = 0;
                    // index follows the item's position so GetScore stores the score on the same
                    // entry; it must advance exactly once per item.
                    foreach (var item in _finalcol)
                    {
                        // Builds one row: a keyword link, the seed, one rank cell for each site
                        // present in _websitelists, tested in a fixed site order, and the score.
                        // The link passes the ScriptText form of the name to GoogleChart, while
                        // the visible name and the seed go through HtmlText.
                        bodydata = bodydata + "<tr class='tbltext'><td> <a href='#' onclick='window.external.GoogleChart(\"" + ScriptText(item.KeywordName) + "\");' class='googlechart' > " + HtmlText(item.KeywordName) + "</a></td><td class='w10'>" + HtmlText(item.SeedKeyword) + "</td>" +
                           (_websitelists.Contains(WebSites.AmazonUK) ? " <td class='w10'>  <div>" + item.AmazonRankUK + "</div></td>" : "")
                            + (_websitelists.Contains(WebSites.AmazonUS) ? " <td class='w10'>" + item.AmazonRankUS + "</td>" : "")

                            + (_websitelists.Contains(WebSites.AmazonAU) ? " <td class='w10'>" + item.AmazonRankAU + "</td>" : "")

                            + (_websitelists.Contains(WebSites.AmazonIN) ? " <td class='w10'>" + item.AmazonRankIN + "</td>" : "")
                              + (_websitelists.Contains(WebSites.EbayUS) ? " <td class='w10'>" + item.EbayRankUS + "</td>" : "")
                            + (_websitelists.Contains(WebSites.EbayUK) ? " <td class='w10'>" + item.EbayRankUK + "</td>" : "")
                            + (_websitelists.Contains(WebSites.EbayAU) ? " <td class='w10'>" + item.EbayRankAU + "</td>" : "")
                            + (_websitelists.Contains(WebSites.EbayIN) ? " <td class='w10'>" + item.EbayRankIN + "</td>" : "")

                            + (_websitelists.Contains(WebSites.BingUS) ? " <td class='w10'>" + item.BingRankUS + "</td>" : "")
                            + (_websitelists.Contains(WebSites.BingAU) ? " <td class='w10'>" + item.BingRankAU + "</td>" : "")
                            + (_websitelists.Contains(WebSites.BingIN) ? " <td class='w10'>" + item.BingRankIN + "</td>" : "")

                            + (_websitelists.Contains(WebSites.GoogleUS) ? " <td class='w10'>" + item.GoogleRankUS + "</td>" : "")
                            + (_websitelists.Contains(WebSites.GoogleUK) ? " <td class='w10'>" + item.GoogleRankUK + "</td>" : "")
                            + (_websitelists.Contains(WebSites.GoogleAU) ? " <td class='w10'>" + item.GoogleRankAU + "</td>" : "")
                            + (_websitelists.Contains(WebSites.GoogleIN) ? " <td class='w10'>" + item.GoogleRankIN + "</td>" : "")

                            + (_websitelists.Contains(WebSites.Walmart) ? " <td class='w10'>" + item.WalmartRank + "</td>" : "") +
                            "<td class='w10'> " + GetScore(item, _websitelists.Count, index) + " </td></tr>";
                        index++;
                    }
                    // Puts the filled markup into the page's keywords element. Replacing
                    // {websites} with an empty string drops the placeholder left after the last
                    // header cell, while the table field keeps it for later renders.
                    keywords.InnerHtml = table.Replace("{data}", bodydata).Replace("{websites}", "");
                    // The total counts every collected entry, whether the run finished, was
                    // cancelled or failed part way.
                    webBrowser1.Document.GetElementById("count").InnerHtml = "Total:" + _finalcol.Count.ToString();



                    // Calls the page's own resize and tablscroll script functions after the table
                    // is replaced, so they work on the new markup.
                    webBrowser1.Document.InvokeScript("resize");
                    webBrowser1.Document.InvokeScript("tablscroll");
                    // The Wait form is updated through Invoke, as the worker does. Setting the bar
                    // to its maximum shows completion, then the main form is re-enabled and the
                    // progress window closed.
                    Globals.Wait.Invoke((MethodInvoker)(() =>
                    {
                        Globals.Wait.progress.Text = "Operation Completed";
                        Globals.Wait.progressBar.Maximum = 100;
                        Globals.Wait.progressBar.Value = 100;
                        this.Enabled = true;
                        Globals.Wait.Close();
                    }));
                }

                catch (System.OperationCanceledException ex)
                {
                    // Writes the exception message into the progress window's text, then re-enables
                    // the main form and closes the progress window, as a finished run does.
                    Globals.Wait.Invoke((MethodInvoker)(() =>
                    {
                        Globals.Wait.progress.Text = "Operation cancelled" + ex.Message;
                        this.Enabled = true;
                        Globals.Wait.Close();
                    }));
                }
                catch (Exception ex)
                {
                    Globals.Wait.Invoke((MethodInvoker)(() => { Globals.Wait.progress.Text = "Operation cancelled" + ex.Message; this.Enabled = true; Globals.Wait.Close(); }));

                }
                finally
                {
                    // Disposes this run's token source; the next run creates a new one.
                    cancelToken.Dispose();

                }
            }


        }

        /// <summary>
        /// Shows the progress window, then on a thread-pool task visits every selected site and
        /// expands every seed two levels deep. Second-level suggestions are collected and ranked in
        /// _finalcol. Because the loops run off the UI thread, every progress update goes through
        /// Invoke, and cancellation is seen by polling Globals.cancelled between items.
        /// </summary>
        private async Task<List<Keyword>> GetKeyword(CancellationToken ct, IProgress<double> progress)
        {
            // The progress window is created and shown here, on the UI thread, before the task
            // starts, because the worker's Invoke calls need a form whose window handle already
            // exists.
            Globals.Wait = new SolraRia.Forms.Wait();
            Globals.Wait.Owner = this;
            Globals.Wait.Show();
            // Restarts the working template from tbltmp so header cells from an earlier search do
            // not carry over.
            table = tbltmp;
            try
            {
                // Everything in the lambda runs on a thread-pool thread. An exception thrown there
                // comes out at this await and is handled by the catch below.
                return await Task.Run<List<Keyword>>(() =>
                {


                    // With no seed list nothing is fetched, and the list returned is _finalcol as
                    // the caller left it.
                    if (_keywordlist != null)
                    {

                        // Sites are visited one at a time in selection order. A keyword found on a
                        // later site updates the entry an earlier site created instead of adding a
                        // second one.
                        foreach (var item in _websitelists)
                        {
                            switch (item)
                            {
                                // Every case follows the same steps. It skips the site if a cancel
                                // is already set, then adds its header cell. For each seed it
                                // fetches first-level suggestions, fetches suggestions for each of
                                // those, and ranks the second-level ones by their 1-based position
                                // j within their own list. The first-level suggestions are never
                                // added as entries. A cancel seen inside the suggestion loops
                                // returns _finalcol with whatever has been collected.
                                case WebSites.AmazonUK:
                                    // This break leaves the switch, so a cancel made before this
                                    // site starts skips it. The loop moves on to the next site,
                                    // which skips itself the same way.
                                    if (Globals.cancelled)
                                    {
                                        break;
                                    }
                                    // The header cell ends with a new {websites} placeholder so
                                    // the next site's header is inserted after it. Its links call
                                    // Sort with this site's enum name, "True" for the up arrow and
                                    // "False" for the down arrow.
                                    string headAmazonUK = "<th class='w10'>  " + item.ToString() + " <a href='#' onclick='window.external.Sort(\"" + item + "\",\"" + t.ToString() + "\");'> <img src='Images/arrowtop.png' class='arrowtop'/></a> <a href='#' onclick='window.external.Sort(\"" + item + "\",\"" + f.ToString() + "\");'> <img src='Images/arrowbtm.png'class='arrowbtm'class='arrowbtm' /></a> </th>{websites}";
                                    table = table.Replace("{websites}", headAmazonUK);
                                    foreach (var seed in _keywordlist)
                                    {
                                        // This check stops the remaining seeds for this site; the
                                        // outer loop then reaches the next site, which skips
                                        // itself on its own check.
                                        if (Globals.cancelled)
                                        {
                                            break;
                                        }
                                        // Must be set before the fetches below, because
                                        // GetAmazonKeyword keeps only pieces containing this seed.
                                        // The second-level fetch is therefore filtered by the seed
                                        // too, not by the first-level term it expands.
                                        _mainkeyword = seed;
                                        // First-level suggestions for the seed; they serve only as
                                        // terms for the next fetch.
                                        List<String> list = GetAmazonKeyword(seed, "uk");

                                        foreach (var res in list)
                                        {
                                            // In this case the cancel check sits before each
                                            // second-level fetch. Returning from the lambda ends
                                            // the whole task with the partial list.
                                            if (Globals.cancelled)
                                            {
                                                return _finalcol;
                                            }
                                            // j restarts at 1 for each first-level suggestion, so
                                            // a rank compares positions within one second-level
                                            // list only.
                                            int j = 1;
                                            // Second-level suggestions; every one of them is
                                            // ranked and stored.
                                            List<string> subdata = GetAmazonKeyword(res, "uk");
                                            foreach (var re in subdata)
                                            {
                                                // Invoke blocks until the UI thread has run the
                                                // update, so the closure reads j before the j++
                                                // below changes it. Maximum is set before Value, and
                                                // j never exceeds subdata.Count, so Value stays
                                                // within the bar's range.
                                                Globals.Wait.Invoke((MethodInvoker)(() =>
                                                {
                                                    Globals.Wait.progress.Text = "Fetching Keywords from Amazon UK..\nKeyword: " + re + "\nSeed Keyword: " + seed;
                                                    Globals.Wait.progressBar.Maximum = subdata.Count;
                                                    Globals.Wait.progressBar.Value = j;
                                                }));
                                                Keyword keyword = new Keyword();
                                                // Entries are matched by exact, case-sensitive name
                                                // through a linear scan of _finalcol, so each lookup
                                                // grows slower as more keywords are collected.
                                                var index = _finalcol.FindIndex(x => x.KeywordName == re);
                                                if (index >= 0)
                                                {
                                                    // An already collected name only gets this site's
                                                    // rank. Its seed stays the one that first produced
                                                    // it. If the name turns up in several second-level
                                                    // lists for the same site, the last list processed
                                                    // sets the rank.
                                                    _finalcol[index].AmazonRankUK = GetRank(subdata.Count, j);
                                                }
                                                else
                                                {
                                                    // A name not yet collected becomes a new entry with
                                                    // this site's rank and the current seed.
                                                    keyword.KeywordName = re;
                                                    keyword.AmazonRankUK = GetRank(subdata.Count, j);
                                                    keyword.SeedKeyword = seed;
                                                    _finalcol.Add(keyword);
                                                }


                                                j++;

                                            }

                                        }
                                    }
                                    break;
                                // Same steps as AmazonUK with region us and AmazonRankUS. The seed
                                // loop has no cancel check here, and the check sits in the
                                // innermost loop, before each progress update.
                                case WebSites.AmazonUS:
                                    if (Globals.cancelled)
                                    {
                                        break;
                                    }
                                    string headAmazonUS = "<th class='w10'><div>" + item.ToString() + "<a href='#' onclick='window.external.Sort(\"" + item + "\",\"" + t.ToString() + "\");'> <img src='Images/arrowtop.png' class='arrowtop' /></a> <a href='#' onclick='window.external.Sort(\"" + item + "\",\"" + f.ToString() + "\");'> <img src='Images/arrowbtm.png'class='arrowbtm' /></a></div></th>{websites}";
                                    table = table.Replace("{websites}", headAmazonUS);
                                    foreach (var seed in _keywordlist)
                                    {
                                        _mainkeyword = seed;
                                        List<String> list = GetAmazonKeyword(seed, "us");

                                        foreach (var res in list)
                                        {
                                            int j = 1;
                                            List<string> subdata = GetAmazonKeyword(res, "us");
                                            foreach (var re in subdata)
                                            {
                                                if (Globals.cancelled)
                                                {
                                                    return _finalcol;
                                                }
                                                Globals.Wait.Invoke((MethodInvoker)(() =>
                                                {
                                                    Globals.Wait.progress.Text = "Fetching Keywords from Amazon US..\nKeyword: " + re + "\nSeed Keyword: " + seed;
                                                    Globals.Wait.progressBar.Maximum = subdata.Count;
                                                    Globals.Wait.progressBar.Value = j;
                                                }));
                                                Keyword keyword = new Keyword();
                                                var index = _finalcol.FindIndex(x => x.KeywordName == re);
                                                if (index >= 0)
                                                {
                                                    _finalcol[index].AmazonRankUS = GetRank(subdata.Count, j);
                                                }
                                                else
                                                {
                                                    keyword.KeywordName = re;
                                                    keyword.AmazonRankUS = GetRank(subdata.Count, j);
                                                    keyword.SeedKeyword = seed;
                                                    _finalcol.Add(keyword);
                                                }


                                                j++;

                                            }
                                        }
                                    }
                                    break;
                                // Same steps with region au, storing AmazonRankAU; cancel checks
                                // sit in the seed loop and the innermost loop.
                                case WebSites.AmazonAU:
                                    if (Globals.cancelled)
                                    {
                                        break;
                                    }
                                    string headAmazonAU = "<th class='w10'><div>" + item.ToString() + "<a href='#' onclick='window.external.Sort(\"" + item + "\",\"" + t.ToString() + "\");'> <img src='Images/arrowtop.png' class='arrowtop' /></a> <a href='#' onclick='window.external.Sort(\"" + item + "\",\"" + f.ToString() + "\");'> <img src='Images/arrowbtm.png'class='arrowbtm' /></a></div></th>{websites}";
                                    table = table.Replace("{websites}", headAmazonAU);
                                    foreach (var seed in _keywordlist)
                                    {
                                        if (Globals.cancelled)
                                        {
                                            break;
                                        }
                                        _mainkeyword = seed;
                                        List<String> list = GetAmazonKeyword(seed, "au");

                                        foreach (var res in list)
                                        {
                                            int j = 1;
                                            List<string> subdata = GetAmazonKeyword(res, "au");
                                            foreach (var re in subdata)
                                            {
                                                if (Globals.cancelled)
                                                {
                                                    return _finalcol;
                                                }
                                                Globals.Wait.Invoke((MethodInvoker)(() =>
                                                {
                                                    Globals.Wait.progress.Text = "Fetching Keywords from Amazon AU..\nKeyword: " + re + "\nSeed Keyword: " + seed;
                                                    Globals.Wait.progressBar.Maximum = subdata.Count;
                                                    Globals.Wait.progressBar.Value = j;
                                                }));
                                                Keyword keyword = new Keyword();
                                                var index = _finalcol.FindIndex(x => x.KeywordName == re);
                                                if (index >= 0)
                                                {
                                                    _finalcol[index].AmazonRankAU = GetRank(subdata.Count, j);
                                                }
                                                else
                                                {
                                                    keyword.KeywordName = re;
                                                    keyword.AmazonRankAU = GetRank(subdata.Count, j);
                                                    keyword.SeedKeyword = seed;
                                                    _finalcol.Add(keyword);
                                                }


                                                j++;

                                            }

                                        }
                                    }
                                    break;

                                // Same steps with region in, storing AmazonRankIN.
                                case WebSites.AmazonIN:
                                    if (Globals.cancelled)
                                    {
                                        break;
                                    }
                                    string headAmazonIN = "<th class='w10'><div>" + item.ToString() + "<a href='#' onclick='window.external.Sort(\"" + item + "\",\"" + t.ToString() + "\");'> <img src='Images/arrowtop.png' class='arrowtop' /></a> <a href='#' onclick='window.external.Sort(\"" + item + "\",\"" + f.ToString() + "\");'> <img src='Images/arrowbtm.png'class='arrowbtm' /></a></div></th>{websites}";
                                    table = table.Replace("{websites}", headAmazonIN);
                                    foreach (var seed in _keywordlist)
                                    {
                                        if (Globals.cancelled)
                                        {
                                            break;
                                        }
                                        _mainkeyword = seed;
                                        List<String> list = GetAmazonKeyword(seed, "in");

                                        foreach (var res in list)
                                        {
                                            int j = 1;
                                            List<string> subdata = GetAmazonKeyword(res, "in");
                                            foreach (var re in subdata)
                                            {
                                                if (Globals.cancelled)
                                                {
                                                    return _finalcol;
                                                }
                                                Globals.Wait.Invoke((MethodInvoker)(() =>
                                                {
                                                    Globals.Wait.progress.Text = "Fetching Keywords from Amazon IN..\nKeyword: " + re + "\nSeed Keyword: " + seed;
                                                    Globals.Wait.progressBar.Maximum = subdata.Count;
                                                    Globals.Wait.progressBar.Value = j;
                                                }));
                                                Keyword keyword = new Keyword();
                                                var index = _finalcol.FindIndex(x => x.KeywordName == re);
                                                if (index >= 0)
                                                {
                                                    _finalcol[index].AmazonRankIN = GetRank(subdata.Count, j);
                                                }
                                                else
                                                {
                                                    keyword.KeywordName = re;
                                                    keyword.AmazonRankIN = GetRank(subdata.Count, j);
                                                    keyword.SeedKeyword = seed;
                                                    _finalcol.Add(keyword);
                                                }


                                                j++;

                                            }

                                        }
                                    }
                                    break;
                                // Bing cases use GetBingKeyword, which does not filter by the
                                // seed, so second-level lists can hold names that do not contain
                                // it.
                                case WebSites.BingUS:

                                    if (Globals.cancelled)
                                    {
                                        break;
                                    }
                                    string headBingUS = "<th class='w10'><div>" + item.ToString() + "<a href='#' onclick='window.external.Sort(\"" + item + "\",\"" + t.ToString() + "\");'> <img src='Images/arrowtop.png' class='arrowtop' /></a> <a href='#' onclick='window.external.Sort(\"" + item + "\",\"" + f.ToString() + "\");'> <img src='Images/arrowbtm.png'class='arrowbtm' /></a></div></th>{websites}";
                                    table = table.Replace("{websites}", headBingUS);
                                    foreach (var seed in _keywordlist)
                                    {
                                        if (Globals.cancelled)
                                        {
                                            break;
                                        }
                                        _mainkeyword = seed;
                                        // An empty list from a failed Bing fetch simply produces
                                        // no entries for this seed.
                                        List<String> list = GetBingKeyword(seed, "us");

                                        foreach (var res in list)
                                        {
                                            int j = 1;
                                            List<string> subdata = GetBingKeyword(res, "us");
                                            foreach (var re in subdata)
                                            {
                                                if (Globals.cancelled)
                                                {
                                                    return _finalcol;
                                                }
                                                Globals.Wait.Invoke((MethodInvoker)(() =>
                                                {
                                                    Globals.Wait.progress.Text = "Fetching Keywords from Bing US..\nKeyword: " + re + "\nSeed Keyword: " + seed;
                                                    Globals.Wait.progressBar.Maximum = subdata.Count;
                                                    Globals.Wait.progressBar.Value = j;
                                                }));
                                                Keyword keyword = new Keyword();
                                                var index = _finalcol.FindIndex(x => x.KeywordName == re);
                                                if (index >= 0)
                                                {
                                                    _finalcol[index].BingRankUS = GetRank(subdata.Count, j);
                                                }
                                                else
                                                {
                                                    keyword.KeywordName = re;
                                                    keyword.BingRankUS = GetRank(subdata.Count, j);
                                                    keyword.SeedKeyword = seed;
                                                    _finalcol.Add(keyword);
                                                }


                                                j++;

                                            }

                                        }
                                    }
                                    break;
                                // Same Bing steps for region au, storing BingRankAU.
                                case WebSites.BingAU:
                                    if (Globals.cancelled)
                                    {
                                        break;
                                    }
                                    string headBingAU = "<th class='w10'><div>" + item.ToString() + "<a href='#' onclick='window.external.Sort(\"" + item + "\",\"" + t.ToString() + "\");'> <img src='Images/arrowtop.png' class='arrowtop' /></a> <a href='#' onclick='window.external.Sort(\"" + item + "\",\"" + f.ToString() + "\");'> <img src='Images/arrowbtm.png'class='arrowbtm' /></a></div></th>{websites}";
                                    table = table.Replace("{websites}", headBingAU);
                                    foreach (var seed in _keywordlist)
                                    {
                                        if (Globals.cancelled)
                                        {
                                            break;
                                        }
                                        _mainkeyword = seed;
                                        List<String> list = GetBingKeyword(seed, "au");

                                        foreach (var res in list)
                                        {
                                            int j = 1;
                                            List<string> subdata = GetBingKeyword(res, "au");
                                            foreach (var re in subdata)
                                            {
                                                if (Globals.cancelled)
                                                {
                                                    return _finalcol;
                                                }
                                                Globals.Wait.Invoke((MethodInvoker)(() =>
                                                {
                                                    Globals.Wait.progress.Text = "Fetching Keywords from Bing AU..\nKeyword: " + re + "\nSeed Keyword: " + seed;
                                                    Globals.Wait.progressBar.Maximum = subdata.Count;
                                                    Globals.Wait.progressBar.Value = j;
                                                }));

                                                Keyword keyword = new Keyword();
                                                var index = _finalcol.FindIndex(x => x.KeywordName == re);
                                                if (index >= 0)
                                                {
                                                    _finalcol[index].BingRankAU = GetRank(subdata.Count, j);
                                                }
                                                else
                                                {
                                                    keyword.KeywordName = re;
                                                    keyword.BingRankAU = GetRank(subdata.Count, j);
                                                    keyword.SeedKeyword = seed;
                                                    _finalcol.Add(keyword);
                                                }


                                                j++;

                                            }

                                        }
                                    }
                                    break;
                                // Same Bing steps for region in, storing BingRankIN.
                                case WebSites.BingIN:
                                    if (Globals.cancelled)
                                    {
                                        break;
                                    }
                                    string headBingIN = "<th class='w10'><div>" + item.ToString() + "<a href='#' onclick='window.external.Sort(\"" + item + "\",\"" + t.ToString() + "\");'> <img src='Images/arrowtop.png' class='arrowtop' /></a> <a href='#' onclick='window.external.Sort(\"" + item + "\",\"" + f.ToString() + "\");'> <img src='Images/arrowbtm.png'class='arrowbtm' /></a></div></th>{websites}";
                                    table = table.Replace("{websites}", headBingIN);
                                    foreach (var seed in _keywordlist)
                                    {
                                        if (Globals.cancelled)
                                        {
                                            break;
                                        }
                                        _mainkeyword = seed;
                                        List<String> list = GetBingKeyword(seed, "in");

                                        foreach (var res in list)
                                        {
                                            int j = 1;
                                            List<string> subdata = GetBingKeyword(res, "in");
                                            foreach (var re in subdata)
                                            {
                                                if (Globals.cancelled)
                                                {
                                                    return _finalcol;
                                                }
                                                Globals.Wait.Invoke((MethodInvoker)(() =>
                                                {
                                                    Globals.Wait.progress.Text = "Fetching Keywords from Bing IN..\nKeyword: " + re + "\nSeed Keyword: " + seed;
                                                    Globals.Wait.progressBar.Maximum = subdata.Count;
                                                    Globals.Wait.progressBar.Value = j;
                                                }));
                                                Keyword keyword = new Keyword();
                                                var index = _finalcol.FindIndex(x => x.KeywordName == re);
                                                if (index >= 0)
                                                {
                                                    _finalcol[index].BingRankIN = GetRank(subdata.Count, j);
                                                }
                                                else
                                                {
                                                    keyword.KeywordName = re;
                                                    keyword.BingRankIN = GetRank(subdata.Count, j);
                                                    keyword.SeedKeyword = seed;
                                                    _finalcol.Add(keyword);
                                                }


                                                j++;

                                            }

                                        }
                                    }
                                    break;
                                // Google cases use GetGoogleKeyword, which has no exception
                                // handling of its own. Any failure while fetching or parsing ends
                                // the whole task through this method's catch.
                                case WebSites.GoogleUS:
                                    if (Globals.cancelled)
                                    {
                                        break;
                                    }
                                    string headGoogleUS = "<th class='w10'><div>" + item.ToString() + "<a href='#' onclick='window.external.Sort(\"" + item + "\",\"" + t.ToString() + "\");'> <img src='Images/arrowtop.png' class='arrowtop' /></a> <a href='#' onclick='window.external.Sort(\"" + item + "\",\"" + f.ToString() + "\");'> <img src='Images/arrowbtm.png'class='arrowbtm' /></a></div></th>{websites}";
                                    table = table.Replace("{websites}", headGoogleUS);
                                    foreach (var seed in _keywordlist)
                                    {
                                        if (Globals.cancelled)
                                        {
                                            break;
                                        }
                                        _mainkeyword = seed;
                                        List<String> list = GetGoogleKeyword(seed, "us");

                                        foreach (var res in list)
                                        {
                                            int j = 1;
                                            List<string> subdata = GetGoogleKeyword(res, "us");
                                            foreach (var re in subdata)
                                            {
                                                if (Globals.cancelled)
                                                {
                                                    return _finalcol;
                                                }
                                                Globals.Wait.Invoke((MethodInvoker)(() =>
                                                {
                                                    Globals.Wait.progress.Text = "Fetching Keywords from Google US..\nKeyword: " + re + "\nSeed Keyword: " + seed;
                                                    Globals.Wait.progressBar.Maximum = subdata.Count;
                                                    Globals.Wait.progressBar.Value = j;
                                                }));
                                                Keyword keyword = new Keyword();
                                                var index = _finalcol.FindIndex(x => x.KeywordName == re);
                                                if (index >= 0)
                                                {
                                                    _finalcol[index].GoogleRankUS = GetRank(subdata.Count, j);
                                                }
                                                else
                                                {
                                                    keyword.KeywordName = re;
                                                    keyword.GoogleRankUS = GetRank(subdata.Count, j);
                                                    keyword.SeedKeyword = seed;
                                                    _finalcol.Add(keyword);
                                                }


                                                j++;

                                            }

                                        }
                                    }
                                    break;
                                // Same Google steps for region uk, storing GoogleRankUK.
                                case WebSites.GoogleUK:
                                    if (Globals.cancelled)
                                    {
                                        break;
                                    }
                                    string headGoogleUK = "<th class='w10'><div>" + item.ToString() + "<a href='#' onclick='window.external.Sort(\"" + item + "\",\"" + t.ToString() + "\");'> <img src='Images/arrowtop.png' class='arrowtop' /></a> <a href='#' onclick='window.external.Sort(\"" + item + "\",\"" + f.ToString() + "\");'> <img src='Images/arrowbtm.png'class='arrowbtm' /></a></div></th>{websites}";
                                    table = table.Replace("{websites}", headGoogleUK);
                                    foreach (var seed in _keywordlist)
                                    {
                                        if (Globals.cancelled)
                                        {
                                            break;
                                        }
                                        _mainkeyword = seed;
                                        List<String> list = GetGoogleKeyword(seed, "uk");

                                        foreach (var res in list)
                                        {
                                            int j = 1;
                                            List<string> subdata = GetGoogleKeyword(res, "uk");
                                            foreach (var re in subdata)
                                            {
                                                if (Globals.cancelled)
                                                {
                                                    return _finalcol;
                                                }
                                                Globals.Wait.Invoke((MethodInvoker)(() =>
                                                {
                                                    Globals.Wait.progress.Text = "Fetching Keywords from Google UK..\nKeyword: " + re + "\nSeed Keyword: " + seed;
                                                    Globals.Wait.progressBar.Maximum = subdata.Count;
                                                    Globals.Wait.progressBar.Value = j;
                                                }));
                                                Keyword keyword = new Keyword();
                                                var index = _finalcol.FindIndex(x => x.KeywordName == re);
                                                if (index >= 0)
                                                {
                                                    _finalcol[index].GoogleRankUK = GetRank(subdata.Count, j);
                                                }
                                                else
                                                {
                                                    keyword.KeywordName = re;
                                                    keyword.GoogleRankUK = GetRank(subdata.Count, j);
                                                    keyword.SeedKeyword = seed;
                                                    _finalcol.Add(keyword);
                                                }


                                                j++;

                                            }

                                        }
                                    }
                                    break;
                                // Same Google steps for region au, storing GoogleRankAU.
                                case WebSites.GoogleAU:
                                    if (Globals.cancelled)
                                    {
                                        break;
                                    }
                                    string headGoogleAU = "<th class='w10'><div>" + item.ToString() + "<a href='#' onclick='window.external.Sort(\"" + item + "\",\"" + t.ToString() + "\");'> <img src='Images/arrowtop.png' class='arrowtop' /></a> <a href='#' onclick='window.external.Sort(\"" + item + "\",\"" + f.ToString() + "\");'> <img src='Images/arrowbtm.png'class='arrowbtm' /></a></div></th>{websites}";
                                    table = table.Replace("{websites}", headGoogleAU);
                                    foreach (var seed in _keywordlist)
                                    {
                                        if (Globals.cancelled)
                                        {
                                            break;
                                        }
                                        _mainkeyword = seed;
                                        List<String> list = GetGoogleKeyword(seed, "au");

                                        foreach (var res in list)
                                        {
                                            int j = 1;
                                            List<string> subdata = GetGoogleKeyword(res, "au");
                                            foreach (var re in subdata)
                                            {
                                                if (Globals.cancelled)
                                                {
                                                    return _finalcol;
                                                }
                                                Globals.Wait.Invoke((MethodInvoker)(() =>
                                                {
                                                    Globals.Wait.progress.Text = "Fetching Keywords from Google AU..\nKeyword: " + re + "\nSeed Keyword: " + seed;
                                                    Globals.Wait.progressBar.Maximum = subdata.Count;
                                                    Globals.Wait.progressBar.Value = j;
                                                }));
                                                Keyword keyword = new Keyword();
                                                var index = _finalcol.FindIndex(x => x.KeywordName == re);
                                                if (index >= 0)
                                                {
                                                    _finalcol[index].GoogleRankAU = GetRank(subdata.Count, j);
                                                }
                                                else
                                                {
                                                    keyword.KeywordName = re;
                                                    keyword.GoogleRankAU = GetRank(subdata.Count, j);
                                                    keyword.SeedKeyword = seed;
                                                    _finalcol.Add(keyword);
                                                }


                                                j++;

                                            }

                                        }
                                    }
                                    break;
                                // Same Google steps for region in, storing GoogleRankIN.
                                case WebSites.GoogleIN:
                                    if (Globals.cancelled)
                                    {
                                        break;
                                    }
                                    string headGoogleIN = "<th class='w10'><div>" + item.ToString() + "<a href='#' onclick='window.external.Sort(\"" + item + "\",\"" + t.ToString() + "\");'> <img src='Images/arrowtop.png' class='arrowtop' /></a> <a href='#' onclick='window.external.Sort(\"" + item + "\",\"" + f.ToString() + "\");'> <img src='Images/arrowbtm.png'class='arrowbtm' /></a></div></th>{websites}";
                                    table = table.Replace("{websites}", headGoogleIN);
                                    foreach (var seed in _keywordlist)
                                    {
                                        if (Globals.cancelled)
                                        {
                                            break;
                                        }
                                        _mainkeyword = seed;
                                        List<String> list = GetGoogleKeyword(seed, "in");

                                        foreach (var res in list)
                                        {
                                            int j = 1;
                                            List<string> subdata = GetGoogleKeyword(res, "in");
                                            foreach (var re in subdata)
                                            {
                                                if (Globals.cancelled)
                                                {
                                                    return _finalcol;
                                                }
                                                Globals.Wait.Invoke((MethodInvoker)(() =>
                                                {
                                                    Globals.Wait.progress.Text = "Fetching Keywords from Google IN..\nKeyword: " + re + "\nSeed Keyword: " + seed;
                                                    Globals.Wait.progressBar.Maximum = subdata.Count;
                                                    Globals.Wait.progressBar.Value = j;
                                                }));
                                                Keyword keyword = new Keyword();
                                                var index = _finalcol.FindIndex(x => x.KeywordName == re);
                                                if (index >= 0)
                                                {
                                                    _finalcol[index].GoogleRankIN = GetRank(subdata.Count, j);
                                                }
                                                else
                                                {
                                                    keyword.KeywordName = re;
                                                    keyword.GoogleRankIN = GetRank(subdata.Count, j);
                                                    keyword.SeedKeyword = seed;
                                                    _finalcol.Add(keyword);
                                                }


                                                j++;

                                            }

                                        }
                                    }
                                    break;
                                // Walmart takes no region. GetWalmartKeyword filters by
                                // _mainkeyword like the Amazon fetcher, so _mainkeyword is set
                                // before it as well.
                                case WebSites.Walmart:
                                    if (Globals.cancelled)
                                    {
                                        break;
                                    }
                                    string headWalmart = "<th class='w10'><div>" + item.ToString() + "<a href='#' onclick='window.external.Sort(\"" + item + "\",\"" + t.ToString() + "\");'> <img src='Images/arrowtop.png' class='arrowtop' /></a> <a href='#' onclick='window.external.Sort(\"" + item + "\",\"" + f.ToString() + "\");'> <img src='Images/arrowbtm.png'class='arrowbtm' /></a></div></th>{websites}";
                                    table = table.Replace("{websites}", headWalmart);
                                    foreach (var seed in _keywordlist)
                                    {
                                        if (Globals.cancelled)
                                        {
                                            break;
                                        }
                                        _mainkeyword = seed;
                                        List<String> list = GetWalmartKeyword(seed);

                                        foreach (var res in list)
                                        {
                                            int j = 1;
                                            List<string> subdata = GetWalmartKeyword(res);
                                            foreach (var re in subdata)
                                            {
                                                if (Globals.cancelled)
                                                {
                                                    return _finalcol;
                                                }
                                                Globals.Wait.Invoke((MethodInvoker)(() =>
                                                {
                                                    Globals.Wait.progress.Text = "Fetching Keywords from Walmart..\nKeyword: " + re + "\nSeed Keyword: " + seed;
                                                    Globals.Wait.progressBar.Maximum = subdata.Count;
                                                    Globals.Wait.progressBar.Value = j;
                                                }));
                                                Keyword keyword = new Keyword();
                                                var index = _finalcol.FindIndex(x => x.KeywordName == re);
                                                if (index >= 0)
                                                {
                                                    _finalcol[index].WalmartRank = GetRank(subdata.Count, j);
                                                }
                                                else
                                                {
                                                    keyword.KeywordName = re;
                                                    keyword.WalmartRank = GetRank(subdata.Count, j);
                                                    keyword.SeedKeyword = seed;
                                                    _finalcol.Add(keyword);
                                                }


                                                j++;

                                            }

                                        }
                                    }
                                    break;
                                // eBay cases pass the region code matching the case to
                                // GetEbayKeyword, which also filters by _mainkeyword.
                                case WebSites.EbayUS:
                                    if (Globals.cancelled)
                                    {
                                        break;
                                    }
                                    string headEbayUS = "<th class='w10'><div>" + item.ToString() + "<a href='#' onclick='window.external.Sort(\"" + item + "\",\"" + t.ToString() + "\");'> <img src='Images/arrowtop.png' class='arrowtop' /></a> <a href='#' onclick='window.external.Sort(\"" + item + "\",\"" + f.ToString() + "\");'> <img src='Images/arrowbtm.png'class='arrowbtm' /></a></div></th>{websites}";
                                    table = table.Replace("{websites}", headEbayUS);
                                    foreach (var seed in _keywordlist)
                                    {
                                        if (Globals.cancelled)
                                        {
                                            break;
                                        }
                                        _mainkeyword = seed;
                                        List<String> list = GetEbayKeyword(seed, "us");

                                        foreach (var res in list)
                                        {
                                            int j = 1;
                                            List<string> subdata = GetEbayKeyword(res, "us");
                                            foreach (var re in subdata)
                                            {
                                                if (Globals.cancelled)
                                                {
                                                    return _finalcol;
                                                }
                                                Globals.Wait.Invoke((MethodInvoker)(() =>
                                                {
                                                    Globals.Wait.progress.Text = "Fetching Keywords from Ebay US..\nKeyword: " + re + "\nSeed Keyword: " + seed;
                                                    Globals.Wait.progressBar.Maximum = subdata.Count;
                                                    Globals.Wait.progressBar.Value = j;
                                                }));
                                                Keyword keyword = new Keyword();
                                                var index = _finalcol.FindIndex(x => x.KeywordName == re);
                                                if (index >= 0)
                                                {
                                                    _finalcol[index].EbayRankUS = GetRank(subdata.Count, j);
                                                }
                                                else
                                                {
                                                    keyword.KeywordName = re;
                                                    keyword.EbayRankUS = GetRank(subdata.Count, j);
                                                    keyword.SeedKeyword = seed;
                                                    _finalcol.Add(keyword);
                                                }


                                                j++;

                                            }

                                        }
                                    }
                                    break;
                                // Same eBay steps for region uk, storing EbayRankUK.
                                case WebSites.EbayUK:
                                    if (Globals.cancelled)
                                    {
                                        break;
                                    }
                                    string headEbayUK = "<th class='w10'><div>" + item.ToString() + "<a href='#' onclick='window.external.Sort(\"" + item + "\",\"" + t.ToString() + "\");'> <img src='Images/arrowtop.png' class='arrowtop' /></a> <a href='#' onclick='window.external.Sort(\"" + item + "\",\"" + f.ToString() + "\");'> <img src='Images/arrowbtm.png'class='arrowbtm' /></a></div></th>{websites}";
                                    table = table.Replace("{websites}", headEbayUK);
                                    foreach (var seed in _keywordlist)
                                    {
                                        if (Globals.cancelled)
                                        {
                                            break;
                                        }
                                        _mainkeyword = seed;
                                        List<String> list = GetEbayKeyword(seed, "uk");

                                        foreach (var res in list)
                                        {
                                            int j = 1;
                                            List<string> subdata = GetEbayKeyword(res, "uk");
                                            foreach (var re in subdata)
                                            {
                                                if (Globals.cancelled)
                                                {
                                                    return _finalcol;
                                                }
                                                Globals.Wait.Invoke((MethodInvoker)(() =>
                                                {
                                                    Globals.Wait.progress.Text = "Fetching Keywords from Ebay UK..\nKeyword: " + re + "\nSeed Keyword: " + seed;
                                                    Globals.Wait.progressBar.Maximum = subdata.Count;
                                                    Globals.Wait.progressBar.Value = j;
                                                }));
                                                Keyword keyword = new Keyword();
                                                var index = _finalcol.FindIndex(x => x.KeywordName == re);
                                                if (index >= 0)
                                                {
                                                    _finalcol[index].EbayRankUK = GetRank(subdata.Count, j);
                                                }
                                                else
                                                {
                                                    keyword.KeywordName = re;
                                                    keyword.EbayRankUK = GetRank(subdata.Count, j);
                                                    keyword.SeedKeyword = seed;
                                                    _finalcol.Add(keyword);
                                                }


                                                j++;

                                            }

                                        }
                                    }
                                    break;
                                // Same eBay steps for region au, storing EbayRankAU.
                                case WebSites.EbayAU:
                                    if (Globals.cancelled)
                                    {
                                        break;
                                    }
                                    string headEbayAU = "<th class='w10'><div>" + item.ToString() + "<a href='#' onclick='window.external.Sort(\"" + item + "\",\"" + t.ToString() + "\");'> <img src='Images/arrowtop.png' class='arrowtop' /></a> <a href='#' onclick='window.external.Sort(\"" + item + "\",\"" + f.ToString() + "\");'> <img src='Images/arrowbtm.png'class='arrowbtm' /></a></div></th>{websites}";
                                    table = table.Replace("{websites}", headEbayAU);
                                    foreach (var seed in _keywordlist)
                                    {
                                        if (Globals.cancelled)
                                        {
                                            break;
                                        }
                                        _mainkeyword = seed;
                                        List<String> list = GetEbayKeyword(seed, "au");

                                        foreach (var res in list)
                                        {
                                            int j = 1;
                                            List<string> subdata = GetEbayKeyword(res, "au");
                                            foreach (var re in subdata)
                                            {
                                                if (Globals.cancelled)
                                                {
                                                    return _finalcol;
                                                }
                                                Globals.Wait.Invoke((MethodInvoker)(() =>
                                                {
                                                    Globals.Wait.progress.Text = "Fetching Keywords from Ebay AU..\nKeyword: " + re + "\nSeed Keyword: " + seed;
                                                    Globals.Wait.progressBar.Maximum = subdata.Count;
                                                    Globals.Wait.progressBar.Value = j;
                                                }));
                                                Keyword keyword = new Keyword();
                                                var index = _finalcol.FindIndex(x => x.KeywordName == re);
                                                if (index >= 0)
                                                {
                                                    _finalcol[index].EbayRankAU = GetRank(subdata.Count, j);
                                                }
                                                else
                                                {
                                                    keyword.KeywordName = re;
                                                    keyword.EbayRankAU = GetRank(subdata.Count, j);
                                                    keyword.SeedKeyword = seed;
                                                    _finalcol.Add(keyword);
                                                }


                                                j++;

                                            }

                                        }
                                    }
                                    break;
                                // Same eBay steps for region in, storing EbayRankIN.
                                case WebSites.EbayIN:
                                    if (Globals.cancelled)
                                    {
                                        break;
                                    }
                                    string headEbayIN = "<th class='w10'><div>" + item.ToString() + "<a href='#' onclick='window.external.Sort(\"" + item + "\",\"" + t.ToString() + "\");'> <img src='Images/arrowtop.png' class='arrowtop' /></a> <a href='#' onclick='window.external.Sort(\"" + item + "\",\"" + f.ToString() + "\");'> <img src='Images/arrowbtm.png'class='arrowbtm' /></a></div></th>{websites}";
                                    table = table.Replace("{websites}", headEbayIN);
                                    foreach (var seed in _keywordlist)
                                    {
                                        if (Globals.cancelled)
                                        {
                                            break;
                                        }
                                        _mainkeyword = seed;
                                        List<String> list = GetEbayKeyword(seed, "in");

                                        foreach (var res in list)
                                        {
                                            int j = 1;
                                            List<string> subdata = GetEbayKeyword(res, "in");
                                            foreach (var re in subdata)
                                            {
                                                if (Globals.cancelled)
                                                {
                                                    return _finalcol;
                                                }
                                                Globals.Wait.Invoke((MethodInvoker)(() =>
                                                {
                                                    Globals.Wait.progress.Text = "Fetching Keywords from Ebay IN..\nKeyword: " + re + "\nSeed Keyword: " + seed;
                                                    Globals.Wait.progressBar.Maximum = subdata.Count;
                                                    Globals.Wait.progressBar.Value = j;
                                                }));
                                                Keyword keyword = new Keyword();
                                                var index = _finalcol.FindIndex(x => x.KeywordName == re);
                                                if (index >= 0)

                                                {
                                                    _finalcol[index].EbayRankIN = GetRank(subdata.Count, j);
                                                }
                                                else
                                                {
                                                    keyword.KeywordName = re;
                                                    keyword.EbayRankIN = GetRank(subdata.Count, j);
                                                    keyword.SeedKeyword = seed;
                                                    _finalcol.Add(keyword);
                                                }


                                                j++;

                                            }

                                        }
                                    }
                                    break;



                            }
                        }

                    }

                    // Reached when every site has finished, or when a cancel leaves the loops
                    // through break; the shared list itself is returned.
                    return _finalcol;
                });


            }
            catch
            {
                // Any exception from the task ends up here. The token source is disposed and null
                // is returned, and the caller still renders whatever _finalcol holds.
                cancelToken.Dispose();

                return null;
            }
        }

        /// <summary>
        /// Called from the header sort links with a WebSites enum name, or "score", and a flag
        /// string. It replaces _finalcol with a sorted copy and re-renders the whole table from the
        /// working template. The return value goes back to the calling script and is always empty.
        /// </summary>
        public string Sort(string column, string orderby)
        {
            var bodydata = "";
            var keywords = webBrowser1.Document.GetElementById("keywords");
            // A name that matches no case leaves the order unchanged but still re-renders. OrderBy
            // and OrderByDescending are stable, so entries with equal values keep their previous
            // relative order.
            switch (column)
            {
                case "AmazonUK":
                    // For site columns, "False" sorts ascending and any other string sorts
                    // descending. The up-arrow link sends "True", so it shows the highest ranks
                    // first.
                    if (orderby == "False")
                    {
                        _finalcol = _finalcol.OrderBy(si => si.AmazonRankUK).ToList();
                    }
                    else
                    {
                        _finalcol = _finalcol.OrderByDescending(si => si.AmazonRankUK).ToList();
                    }
                    break;
                case "AmazonUS":
                    if (orderby == "False")
                    {
                        _finalcol = _finalcol.OrderBy(si => si.AmazonRankUS).ToList();
                    }
                    else
                    {
                        _finalcol = _finalcol.OrderByDescending(si => si.AmazonRankUS).ToList();
                    }
                    break;
                case "AmazonAU":
                    if (orderby == "False")
                    {
                        _finalcol = _finalcol.OrderBy(si => si.AmazonRankAU).ToList();
                    }
                    else
                    {
                        _finalcol = _finalcol.OrderByDescending(si => si.AmazonRankAU).ToList();
                    }
                    break;
                case "AmazonIN":
                    if (orderby == "False")
                    {
                        _finalcol = _finalcol.OrderBy(si => si.AmazonRankIN).ToList();
                    }
                    else
                    {
                        _finalcol = _finalcol.OrderByDescending(si => si.AmazonRankIN).ToList();
                    }
                    break;
                case "EbayUS":
                    if (orderby == "False")
                    {
                        _finalcol = _finalcol.OrderBy(si => si.EbayRankUS).ToList();
                    }
                    else
                    {
                        _finalcol = _finalcol.OrderByDescending(si => si.EbayRankUS).ToList();
                    }
                    break;
                case "EbayUK":
                    if (orderby == "False")
                    {
                        _finalcol = _finalcol.OrderBy(si => si.EbayRankUK).ToList();
                    }
                    else
                    {
                        _finalcol = _finalcol.OrderByDescending(si => si.EbayRankUK).ToList();
                    }
                    break;
                case "EbayAU":
                    if (orderby == "False")
                    {
                        _finalcol = _finalcol.OrderBy(si => si.EbayRankAU).ToList();
                    }
                    else
                    {
                        _finalcol = _finalcol.OrderByDescending(si => si.EbayRankAU).ToList();
                    }
                    break;
                case "EbayIN":
                    if (orderby == "False")
                    {
                        _finalcol = _finalcol.OrderBy(si => si.EbayRankIN).ToList();
                    }
                    else
                    {
                        _finalcol = _finalcol.OrderByDescending(si => si.EbayRankIN).ToList();
                    }
                    break;
                case "GoogleUS":
                    if (orderby == "False")
                    {
                        _finalcol = _finalcol.OrderBy(si => si.GoogleRankUS).ToList();
                    }
                    else
                    {
                        _finalcol = _finalcol.OrderByDescending(si => si.GoogleRankUS).ToList();
                    }
                    break;
                case "GoogleUK":
                    if (orderby == "False")
                    {
                        _finalcol = _finalcol.OrderBy(si => si.GoogleRankUK).ToList();
                    }
                    else
                    {
                        _finalcol = _finalcol.OrderByDescending(si => si.GoogleRankUK).ToList();
                    }
                    break;
                case "GoogleAU":
                    if (orderby == "False")
                    {
                        _finalcol = _finalcol.OrderBy(si => si.GoogleRankAU).ToList();
                    }
                    else
                    {
                        _finalcol = _finalcol.OrderByDescending(si => si.GoogleRankAU).ToList();
                    }
                    break;
                case "GoogleIN":
                    if (orderby == "False")
                    {
                        _finalcol = _finalcol.OrderBy(si => si.GoogleRankIN).ToList();
                    }
                    else
                    {
                        _finalcol = _finalcol.OrderByDescending(si => si.GoogleRankIN).ToList();
                    }
                    break;
                case "BingUS":
                    if (orderby == "False")
                    {
                        _finalcol = _finalcol.OrderBy(si => si.BingRankUS).ToList();
                    }
                    else
                    {
                        _finalcol = _finalcol.OrderByDescending(si => si.BingRankUS).ToList();
                    }
                    break;
                case "BingAU":
                    if (orderby == "False")
                    {
                        _finalcol = _finalcol.OrderBy(si => si.BingRankAU).ToList();
                    }
                    else
                    {
                        _finalcol = _finalcol.OrderByDescending(si => si.BingRankAU).ToList();
                    }
                    break;
                case "BingIN":
                    if (orderby == "False")
                    {
                        _finalcol = _finalcol.OrderBy(si => si.BingRankIN).ToList();
                    }
                    else
                    {
                        _finalcol = _finalcol.OrderByDescending(si => si.BingRankIN).ToList();
                    }
                    break;
                case "Walmart":
                    if (orderby == "False")
                    {
                        _finalcol = _finalcol.OrderBy(si => si.WalmartRank).ToList();
                    }
                    else
                    {
                        _finalcol = _finalcol.OrderByDescending(si => si.WalmartRank).ToList();
                    }
                    break;
                // The score column reads the flag the other way round: "False", sent by its up
                // arrow, sorts descending. Both up arrows therefore put the highest values first.
                case "score":
                    if (orderby == "False")
                    {
                        _finalcol = _finalcol.OrderByDescending(si => si.Score).ToList();
                    }
                    else
                    {
                        _finalcol = _finalcol.OrderBy(si => si.Score).ToList();
                    }
                    break;
            }

            // Rows print each entry's stored Score, set by GetScore during the last full render;
            // sorting never changes it.
            foreach (var item in _finalcol)
            {

                bodydata = bodydata + "<tr class='tbltext'><td> <a href='#' onclick='window.external.GoogleChart(\"" + ScriptText(item.KeywordName) + "\");' class='googlechart' > " + HtmlText(item.KeywordName) + "</a></td><td class='w10'>" + HtmlText(item.SeedKeyword) + "</td>" +
                           (_websitelists.Contains(WebSites.AmazonUK) ? " <td class='w10'> <div>" + item.AmazonRankUK + "</div></td>" : "")
                            + (_websitelists.Contains(WebSites.AmazonUS) ? " <td class='w10'>" + item.AmazonRankUS + "</td>" : "")

                            + (_websitelists.Contains(WebSites.AmazonAU) ? " <td class='w10'>" + item.AmazonRankAU + "</td>" : "")

                            + (_websitelists.Contains(WebSites.AmazonIN) ? " <td class='w10'>" + item.AmazonRankIN + "</td>" : "")
                              + (_websitelists.Contains(WebSites.EbayUS) ? " <td class='w10'>" + item.EbayRankUS + "</td>" : "")
                            + (_websitelists.Contains(WebSites.EbayUK) ? " <td class='w10'>" + item.EbayRankUK + "</td>" : "")
                            + (_websitelists.Contains(WebSites.EbayAU) ? " <td class='w10'>" + item.EbayRankAU + "</td>" : "")
                            + (_websitelists.Contains(WebSites.EbayIN) ? " <td class='w10'>" + item.EbayRankIN + "</td>" : "")

                            + (_websitelists.Contains(WebSites.BingUS) ? " <td class='w10'>" + item.BingRankUS + "</td>" : "")
                            + (_websitelists.Contains(WebSites.BingAU) ? " <td class='w10'>" + item.BingRankAU + "</td>" : "")
                            + (_websitelists.Contains(WebSites.BingIN) ? " <td class='w10'>" + item.BingRankIN + "</td>" : "")

                            + (_websitelists.Contains(WebSites.GoogleUS) ? " <td class='w10'>" + item.GoogleRankUS + "</td>" : "")
                            + (_websitelists.Contains(WebSites.GoogleUK) ? " <td class='w10'>" + item.GoogleRankUK + "</td>" : "")
                            + (_websitelists.Contains(WebSites.GoogleAU) ? " <td class='w10'>" + item.GoogleRankAU + "</td>" : "")
                            + (_websitelists.Contains(WebSites.GoogleIN) ? " <td class='w10'>" + item.GoogleRankIN + "</td>" : "")

                            + (_websitelists.Contains(WebSites.Walmart) ? " <td class='w10'>" + item.WalmartRank + "</td>" : "") +

                            "<td class='w10'> " + item.Score + " </td></tr>";
            }
            // Renders into a copy of the template, leaving table with its placeholders for the
            // next call.
            keywords.InnerHtml = table.Replace("{data}", bodydata).Replace("{websites}", "");
            webBrowser1.Document.GetElementById("count").InnerHtml = "Total:" + _finalcol.Count.ToString();



            webBrowser1.Document.InvokeScript("resize");
            webBrowser1.Document.InvokeScript("tablscroll");
            return "";
        }

        /// <summary>
        /// Maps the comma-separated codes from the page to WebSites values and keeps their order;
        /// for example "amzus,wlt" gives AmazonUS then Walmart. Codes must match exactly, and an
        /// unknown code is skipped. A repeated code adds the site twice, which makes the worker
        /// visit it twice.
        /// </summary>
        public List<WebSites> GetWebsiteList(string selected)
        {
            List<WebSites> list = new List<WebSites>();
            var selectedlist = selected.Split(',');
            foreach (var item in selectedlist)
            {
                switch (item)
                {
                    case "amzuk":
                        list.Add(WebSites.AmazonUK);
                        break;
                    case "amzus":
                        list.Add(WebSites.AmazonUS);
                        break;
                    case "amzau":
                        list.Add(WebSites.AmazonAU);
                        break;
                    case "amzin":
                        list.Add(WebSites.AmazonIN);
                        break;
                    case "ebayus":
                        list.Add(WebSites.EbayUS);
                        break;
                    case "ebayuk":
                        list.Add(WebSites.EbayUK);
                        break;
                    case "ebayau":
                        list.Add(WebSites.EbayAU);
                        break;
                    case "ebayin":
                        list.Add(WebSites.EbayIN);
                        break;
                    case "googleus":
                        list.Add(WebSites.GoogleUS);
                        break;
                    case "googleuk":
                        list.Add(WebSites.GoogleUK);
                        break;
                    case "googleau":
                        list.Add(WebSites.GoogleAU);
                        break;
                    case "googlein":
                        list.Add(WebSites.GoogleIN);
                        break;
                    case "bingus":
                        list.Add(WebSites.BingUS);
                        break;
                    case "bingau":
                        list.Add(WebSites.BingAU);
                        break;
                    case "bingin":
                        list.Add(WebSites.BingIN);
                        break;
                    case "wlt":
                        list.Add(WebSites.Walmart);
                        break;
                }
            }
            return list;
        }

        /// <summary>
        /// Opens a new chart window for the clicked keyword. Only the latest window is kept in
        /// Globals.GoogleChart; earlier ones stay open.
        /// </summary>
        public void GoogleChart(string key)
        {
            Globals.GoogleChart = new Forms.GoogleChart(key);
            Globals.GoogleChart.Show();
        }

        /// <summary>
        /// Asks for confirmation, then empties the page table and the count and drops the results.
        /// The page is rebuilt from tbltmp, so the site headers disappear, while the table field
        /// still holds the last search's headers.
        /// </summary>
        public void Clear()
        {
            if (MessageBox.Show("Do you really want to clear all data ?", "Clear Records", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
            {
                webBrowser1.Document.GetElementById("keywords").InnerHtml = tbltmp.Replace("{data}", "").Replace("{websites}", "");

                webBrowser1.Document.GetElementById("count").InnerHtml = "Total:0" ;
                
                _finalcol.Clear();
            }

        }

        /// <summary>
        /// Lists search results (_finalcol) whose names start with the given text, using the
        /// culture-sensitive, case-sensitive StartsWith overload. Each row has fixed cells for the
        /// Amazon UK, eBay US, Bing US, Walmart and Google US ranks, with the typed text in the
        /// second column. The rows are rendered into the base template, its {websites} placeholder
        /// blanked.
        /// </summary>
        public void SearchKeyword(string keyword)
        {
            string bodydata = "";
            List<string> containlist = new List<string>();
            var keywords = webBrowser1.Document.GetElementById("keywords");

            if (keyword != null && !string.IsNullOrEmpty(keyword))
            {
                var contains = _finalcol.Where(x => x.KeywordName.StartsWith(keyword)).ToList();

                foreach (var item in contains)
                {
                    bodydata = bodydata + "<tr class='tbltext'><td class='w20'>" + item.KeywordName + "</td><td class='w10'>" + keyword + "</td>" +
                     " <td class='w10'>" + item.AmazonRankUK + "</td>" +
                     "<td class='w10'>" + item.EbayRankUS + "</td>" +
                      "<td class='w10'>" + item.BingRankUS + "</td>" +
                       "<td class='w10'>" + item.WalmartRank + "</td>" +
                        "<td class='w10'>" + item.GoogleRankUS + "</td>" +
                        "<td></td>" + "<td></td>" + "</tr>";
                }
                keywords.InnerHtml = tbltmp.Replace("{data}", bodydata).Replace("{websites}", "");

            }
            else
            {
                // With null or empty text every entry is listed, and the second column shows that
                // empty value.
                foreach (var item in _finalcol)
                {
                    bodydata = bodydata + "<tr class='tbltext'><td class='w20'>" + item.KeywordName + "</td><td class='w10'>" + keyword + "</td>" +
                     " <td class='w10'>" + item.AmazonRankUK + "</td>" +
                     "<td class='w10'>" + item.EbayRankUS + "</td>" +
                      "<td class='w10'>" + item.BingRankUS + "</td>" +
                       "<td class='w10'>" + item.WalmartRank + "</td>" +
                        "<td class='w10'>" + item.GoogleRankUS + "</td>" +
                        "<td></td>" + "<td></td>" + "</tr>";
                }
                keywords.InnerHtml =tbltmp.Replace("{data}",bodydata ).Replace("{websites}", "");
            }
        }

        #region Amazon

        /// <summary>
        /// Expands a seed two levels with GetAmazonKeyword and maps each trimmed second-level
        /// suggestion to the counter value at the time it is first added. Both levels run in nested
        /// Parallel.ForEach loops, so the map and the counter are updated under a lock, and the
        /// result still depends on _mainkeyword through the fetcher.
        /// </summary>
        public Dictionary<string, int> AmazonTotalkeyword(string keyword, string region)
        {

            Dictionary<string, int> keywordlist = new Dictionary<string, int>();
            List<string> list = GetAmazonKeyword(keyword, region);
            int i = 1;
            Parallel.ForEach(list, res =>
            {
                Parallel.ForEach(GetAmazonKeyword(res, region), re =>
                {

                    // Trimming before the lookup folds names that differ only by the spaces the
                    // fetcher leaves where quotes were.
                    lock (keywordlist)
                    {
                        if (!keywordlist.ContainsKey(re.Trim()))
                        {
                            keywordlist.Add(re.Trim(), i);
                        }
                        i++;
                    }
                });
            });
            return keywordlist;
        }

        /// <summary>
        /// Fetches Amazon's completion response for one term in one region and splits it into
        /// candidate suggestions. Spaces in the term become plus signs; no other encoding is
        /// applied. An unrecognised region leaves the body empty and yields an empty list. Only
        /// pieces containing _mainkeyword are kept, so the caller must set that field first.
        /// </summary>
        public List<string> GetAmazonKeyword(string keyword, string region)
        {
            List<string> _suggestion = new List<string>();
            string body = "";
            // The proxy list is read from Settings.Default on every call, so a changed setting
            // applies from the next request on.
            var proxylist = Settings.Default.proxylist;
            if (region == "uk")
            {
                body = Globals.GetWebPageData(
                    "https://completion.amazon.co.uk/search/complete?method=completion&mkt=3&r=39V0RV3S6F2R94EG3H85&s=257-7584911-9423936&c=&p=Gateway&l=en_GB&b2b=0&fresh=0&sv=desktop&client=amazon-search-ui&x=String&search-alias=aps&ks=83&q=" +
                    keyword.Replace(" ", "+") + "&qs=&cf=1&fb=1&sc=1&", proxylist);
            }

            if (region == "us")
            {
                body = Globals.GetWebPageData(
                    "https://completion.amazon.com/search/complete?method=completion&mkt=1&r=ZKCG1JGC4N7BK2WST16D&s=144-3184130-8127535&c=A2G7ICA6T5661X&p=Gateway&l=en_US&b2b=0&fresh=0&sv=desktop&client=amazon-search-ui&x=String&search-alias=aps&ks=83&q=" +
                    keyword.Replace(" ", "+") + "&qs=&cf=1&fb=1&sc=1&", proxylist);
            }

            if (region == "in")
            {
                body = Globals.GetWebPageData(
                    "https://completion.amazon.co.uk/search/complete?method=completion&mkt=44571&r=EVAMJQWG7ZVSZTEM2H1J&s=261-3287233-3998149&c=&p=Gateway&l=en_IN&b2b=0&fresh=0&sv=desktop&client=amazon-search-ui&x=String&search-alias=aps&ks=83&q=" +
                    keyword.Replace(" ", "+") + "&qs=&cf=1&fb=1&sc=1&", proxylist);
            }

            if (region == "au")
            {
                body = Globals.GetWebPageData(
                    "https://completion.amazon.co.jp/search/complete?method=completion&mkt=111172&r=GJP7PCXK2YSBXRQMM70Y&s=358-6594538-2681854&c=&p=Gateway&l=en_AU&b2b=0&fresh=0&sv=desktop&client=amazon-search-ui&x=String&search-alias=aps&ks=69&q=" +
                    keyword.Replace(" ", "+") + "&qs=&cf=1&fb=1&sc=1&", proxylist);
            }
            // The response is not parsed. Every character in the pattern's set (commas,
            // semicolons, tabs, carriage returns, colons, square brackets, equals signs, braces,
            // parentheses and the other listed characters) and every pair of newlines becomes a
            // comma. Non-breaking spaces then become ordinary spaces.
            Regex strip = new Regex(@"[,;\t\r]|[\n]{2}|[:]|[[]|[=]|[{}]|[]]|[1]|[()]");
            string res = strip.Replace(body, ",").Replace("\u00a0", " ");

            // After the split on commas, empty pieces are dropped and only pieces containing the
            // current seed survive, which also discards response keys and other fields that lack
            // it.
            foreach (string part in res.Split(',').Where(x => !string.IsNullOrEmpty(x) && x.Contains(_mainkeyword)))
            {
                // Quotes become spaces rather than being removed, so the piece "yoga mat bag" with
                // its quotes yields ' yoga mat bag ' with a space at each end. The Totalkeyword
                // methods and the CSV export trim names, but the search worker stores them as
                // returned.
                _suggestion.Add(part.Replace('"', ' '));
            }
            return _suggestion;
        }

        #endregion Amazon

        #region Walmart

        /// <summary>
        /// Same two-level expansion and numbering as AmazonTotalkeyword, using GetWalmartKeyword.
        /// </summary>
        public Dictionary<string, int> GetWallmartTotalkeyword(string keyword)
        {

            Dictionary<string, int> keywordlist = new Dictionary<string, int>();
            List<string> list = GetWalmartKeyword(keyword);
            int i = 1;
            Parallel.ForEach(list, res =>
            {
                Parallel.ForEach(GetWalmartKeyword(res), re =>
                {

                    lock (keywordlist)
                    {
                        if (!keywordlist.ContainsKey(re.Trim()))
                        {
                            keywordlist.Add(re.Trim(), i);
                        }
                        i++;
                    }
                });
            });
            return keywordlist;
        }

        /// <summary>
        /// Fetches Walmart's autocomplete response through Globals.GetKeywordWmart instead of
        /// GetWebPageData. It splits the response with the same pattern as the Amazon fetcher and
        /// filters by _mainkeyword. The term is appended to the path as given.
        /// </summary>
        public List<string> GetWalmartKeyword(string keyword)
        {
            List<string> _suggestion = new List<string>();
            var proxylist = Settings.Default.proxylist;

            var bodydata = Globals.GetKeywordWmart(
                "https://www.walmart.com/search/autocomplete/v1/0/" + keyword ?? "", proxylist);
            Regex strip = new Regex(@"[,;\t\r]|[\n]{2}|[:]|[[]|[=]|[{}]|[]]|[1]|[()]");
            string res = strip.Replace(bodydata, ",").Replace("\u00a0", " ");

            foreach (string part in res.Split(',').Where(x => !string.IsNullOrEmpty(x) && x.Contains(_mainkeyword)))
            {
                _suggestion.Add(part.Replace('"', ' '));
            }
            return _suggestion;
        }

        #endregion Walmart

        #region Ebay

        /// <summary>
        /// Sequential version of the two-level expansion. The counter advances for every
        /// second-level item, duplicates included, and a name keeps the value of its first
        /// appearance. If the seed gives [a, b], a gives [x, y] and b gives [y, z], the result is
        /// x→1, y→2, z→4, because the repeated y still moved the counter on.
        /// </summary>
        public Dictionary<string, int> EbayTotalkeyword(string keyword, string region)
        {

            Dictionary<string, int> keywordlist = new Dictionary<string, int>();
            List<string> list = GetEbayKeyword(keyword, region);
            int i = 1;

            foreach (var res in list)
            {

                foreach (var re in GetEbayKeyword(res, region))
                {
                    if (!keywordlist.ContainsKey(re.Trim()))
                    {
                        keywordlist.Add(re.Trim(), i);
                    }
                    i++;
                }

            }

            return keywordlist;
        }

        /// <summary>
        /// Fetches eBay's suggestion response for one region and splits and filters it like the
        /// Amazon fetcher. The us region uses its own host; the other regions share a host and
        /// differ only in the sId value. The term is appended without encoding, and an unrecognised
        /// region yields an empty list.
        /// </summary>
        public List<string> GetEbayKeyword(string keyword, string region)
        {
            List<string> _suggestion = new List<string>();
            string body = "";
            var proxylist = Settings.Default.proxylist;
            if (region == "us")
            {
                body = Globals.GetWebPageData(
                    "https://autosug.ebay.com/autosug?kwd=" + keyword + "&_jgr=1&sId=0&_ch=0&callback=nil", proxylist);
            }

            if (region == "uk")
            {
                body = Globals.GetWebPageData(
                    "https://autosug.ebaystatic.com/autosug?kwd=" + keyword + "&_jgr=1&sId=3&_ch=0&callback=nil", proxylist);
            }

            if (region == "au")
            {
                body = Globals.GetWebPageData(
                    "https://autosug.ebaystatic.com/autosug?kwd=" + keyword + "&_jgr=1&sId=15&_ch=0&callback=nil", proxylist);
            }

            if (region == "in")
            {
                body = Globals.GetWebPageData(
                    "https://autosug.ebaystatic.com/autosug?kwd=" + keyword + "&_jgr=1&sId=203&_ch=0&callback=nil", proxylist);
            }
            Regex strip = new Regex(@"[,;\t\r]|[\n]{2}|[:]|[[]|[=]|[{}]|[]]|[()]");
            string res = strip.Replace(body, ",").Replace("\u00a0", " ");

            foreach (string part in res.Split(',').Where(x => !string.IsNullOrEmpty(x) && x.Contains(_mainkeyword)))
            {
                _suggestion.Add(part.Replace('"', ' '));
            }
            return _suggestion;
        }

        #endregion Ebay

        #region Bing

        /// <summary>
        /// Sequential two-level expansion with GetBingKeyword, numbered like EbayTotalkeyword. Any
        /// exception stops the expansion, and the entries gathered before it are still returned.
        /// </summary>
        public Dictionary<string, int> GetBingTotalkeyword(string keyword, string region)
        {

            Dictionary<string, int> keywordlist = new Dictionary<string, int>();
            List<string> list = GetBingKeyword(keyword, region);
            int i = 1;
            try
            {
                foreach (var res in list)
                {
                    foreach (var re in GetBingKeyword(res, region))
                    {
                        if (!keywordlist.ContainsKey(re.Trim()))
                        {
                            keywordlist.Add(re.Trim(), i);
                        }
                        i++;
                    }
                }

            }
            catch
            {

            }
            return keywordlist;
        }

        /// <summary>
        /// Builds the Bing suggestion URL for one market and returns the text of every li element
        /// in the returned HTML, in document order. Unlike the marketplace fetchers it does not
        /// filter by _mainkeyword, and the term is appended without encoding.
        /// </summary>
        public List<string> GetBingKeyword(string keyword, string region)
        {

            try
            {
                string url = "";
                if (region == "us")
                {
                    url = "https://www.bing.com/AS/Suggestions?pt=page.home&mkt=en-gb&qry=" + keyword + "&cp=6&cvid=B916154F35B74440A4B2EA30AD051013";
                }
                if (region == "au")
                {
                    url = "https://www.bing.com/AS/Suggestions?pt=page.home&mkt=en-au&qry=" + keyword + "&cp=4&css=1&cvid=FA8C088D4CBB4F688935E2163981F6F2";
                }
                if (region == "in")
                {
                    url = "https://www.bing.com/AS/Suggestions?pt=page.home&mkt=en-in&qry=" + keyword + "&cp=5&cvid=94A01535E61243B98852CA792A50CD00";

                }
                string body;
                // The proxy list is read from Settings.Default on each call, as in the other
                // fetchers.
                var proxylist = Settings.Default.proxylist;
                body = Globals.GetWebPageData(url, proxylist);

                HtmlAgilityPack.HtmlDocument doc = new HtmlAgilityPack.HtmlDocument();
                doc.LoadHtml(body);
                // SelectNodes returns null when the page has no li element, and the Select call
                // then throws. The catch turns that, like any fetch or parse failure, into an
                // empty list.
                return doc.DocumentNode.SelectNodes("//li").Select(p => p.InnerText).ToList();

            }
            catch
            {
                return new List<string>();
            }
        }

        #endregion Bing

        #region Google

        /// <summary>
        /// Two-level expansion with GetGoogleKeyword in nested Parallel.ForEach loops, keyed and
        /// numbered like AmazonTotalkeyword.
        /// </summary>
        public Dictionary<string, int> GetGoogleTotalkeyword(string keyword, string region)
        {

            Dictionary<string, int> keywordlist = new Dictionary<string, int>();
            List<string> list = GetGoogleKeyword(keyword, region);
            int i = 1;
            Parallel.ForEach(list, res =>
            {
                Parallel.ForEach(GetGoogleKeyword(res, region), re =>
                {

                    lock (keywordlist)
                    {
                        if (!keywordlist.ContainsKey(re.Trim()))
                        {
                            keywordlist.Add(re.Trim(), i);
                        }
                        i++;
                    }
                });
            });
            return keywordlist;
        }

        /// <summary>
        /// Fetches Google's suggestion response for one term and region and cuts the suggestion
        /// array out by position. The term is passed through URLEncode. There is no exception
        /// handling, so a failed request or a body too short for the cuts below throws to the
        /// caller.
        /// </summary>
        public List<string> GetGoogleKeyword(string keyword, string region)
        {
            string url = "";
            if (region == "in")
            {
                url = "http://suggestqueries.google.com/complete/search?output=firefox&client=firefox&hl==en-IN&q=" + keyword.URLEncode();
            }

            if (region == "us")
            {
                url = "http://suggestqueries.google.com/complete/search?output=firefox&client=firefox&hl==en-US&q=" + keyword.URLEncode();
            }

            if (region == "uk")
            {
                url = "http://suggestqueries.google.com/complete/search?output=firefox&client=firefox&hl==en-UK&q=" + keyword.URLEncode();
            }

            if (region == "au")
            {
                url = "http://suggestqueries.google.com/complete/search?output=firefox&client=firefox&hl==en-AU&q=" + keyword.URLEncode();
            }
            string body;
            var proxylist = Settings.Default.proxylist;
            body = Globals.GetWebPageData(url, proxylist);
            // Keeps what follows the first ",[" and then drops the last two characters. For
            // ["shoe",["shoes","shoe rack"]] this leaves "shoes","shoe rack". The quotes are
            // removed next, and splitting on commas gives shoes and shoe rack.
            body = body.Substring(body.IndexOf(",[") + 2);
            body = body.Substring(0, body.Length - 2);
            body = body.Replace("\"", "");
            return body.Split(new string[] { "," }, StringSplitOptions.RemoveEmptyEntries).ToList();
        }

        #endregion Google

        #region export

        /// <summary>
        /// Called from the page with a filter text. It writes the collected keywords whose names
        /// contain that text to a CSV file the user picks, and shows a message instead when there
        /// are no results. word must not be null, because string.Contains throws on null. The
        /// string returned to the page is built only from the separators appended to sb.
        /// </summary>
        public string ExportCSV(string word)
        {
            StringBuilder sb = new StringBuilder();
            if (_finalcol.Count == 0)
            {
                if (MessageBox.Show("Please Search the keyword first ?", "Search keyword", MessageBoxButtons.OK, MessageBoxIcon.Asterisk) == DialogResult.OK)
                {
                }
            }
            else
            {
                // Cancelling the dialog leaves FileName empty, and the checks below rely on that
                // to skip writing.
                SaveFileDialog save = new SaveFileDialog
                {
                    Title = "Export keyword List",
                    Filter = "CSV File | *.csv",
                    DefaultExt = "*.csv",
                    OverwritePrompt = true
                };
                save.ShowDialog(this);
                // Where is lazy, so the filter runs while the rows are being written, against
                // _finalcol as it is at that moment.
                var data = _finalcol.Where(f => f.KeywordName.Contains(word));

                if (save.FileName == "")
                {
                    DialogResult = DialogResult.Cancel;
                }
                if (!string.IsNullOrEmpty(save.FileName))
                {
                    // Opening the writer replaces an existing file; the dialog's OverwritePrompt
                    // has already asked the user.
                    StreamWriter sw = new StreamWriter(save.FileName);
                    CsvWriter writer = new CsvWriter(sw);
                    // The header block and the row block test the sites in the same sequence, so
                    // each value lands under its own header. That sequence puts GoogleAU before
                    // GoogleUK, unlike the page table. A change to one block must be mirrored in
                    // the other.
                    writer.WriteField("Keyword Name");
                    sb.Append(",");

                    writer.WriteField("SeedKeyword");
                    sb.Append(",");

                    if (_websitelists.Contains(WebSites.AmazonUK))
                    {
                        writer.WriteField("AmazonUK");
                        sb.Append(",");
                    }

                    if (_websitelists.Contains(WebSites.AmazonUS))
                    {
                        writer.WriteField("AmazonUS");
                        sb.Append(",");
                    }
                    if (_websitelists.Contains(WebSites.AmazonAU))
                    {
                        writer.WriteField("AmazonAU");
                        sb.Append(",");
                    }
                    if (_websitelists.Contains(WebSites.AmazonIN))
                    {
                        writer.WriteField("AmazonIN");
                        sb.Append(",");
                    }
                    if (_websitelists.Contains(WebSites.EbayUS))
                    {
                        writer.WriteField("EbayUS");
                        sb.Append(",");
                    }
                    if (_websitelists.Contains(WebSites.EbayUK))
                    {
                        writer.WriteField("EbayUK");
                        sb.Append(",");
                    }
                    if (_websitelists.Contains(WebSites.EbayAU))
                    {
                        writer.WriteField("EbayAU");
                        sb.Append(",");
                    }
                    if (_websitelists.Contains(WebSites.EbayIN))
                    {
                        writer.WriteField("EbayIN");
                        sb.Append(",");
                    }
                    if (_websitelists.Contains(WebSites.BingUS))
                    {
                        writer.WriteField("BingUS");
                        sb.Append(",");
                    }
                    if (_websitelists.Contains(WebSites.BingAU))
                    {
                        writer.WriteField("BingAU");
                        sb.Append(",");
                    }
                    if (_websitelists.Contains(WebSites.BingIN))
                    {
                        writer.WriteField("BingIN");
                        sb.Append(",");
                    }
                    if (_websitelists.Contains(WebSites.GoogleUS))
                    {
                        writer.WriteField("GoogleUS");
                        sb.Append(",");
                    }
                    if (_websitelists.Contains(WebSites.GoogleAU))
                    {
                        writer.WriteField("GoogleAU");
                        sb.Append(",");
                    }
                    if (_websitelists.Contains(WebSites.GoogleUK))
                    {
                        writer.WriteField("GoogleUK");
                        sb.Append(",");
                    }
                    if (_websitelists.Contains(WebSites.GoogleIN))
                    {
                        writer.WriteField("GoogleIN");
                        sb.Append(",");
                    }
                    if (_websitelists.Contains(WebSites.Walmart))
                    {
                        writer.WriteField("Walmart");
                        sb.Append(",");
                    }
                    writer.WriteField("Score");
                    sb.Append(",");
                    // Ends the header record before the data rows start.
                    writer.NextRecord();
                    foreach (Keyword item in data)
                    {
                        // Names are trimmed here, dropping the spaces left where the fetchers
                        // replaced quotes; seeds are written as stored.
                        writer.WriteField(item.KeywordName.Trim());
                        sb.Append("");
                        writer.WriteField(item.SeedKeyword);
                        sb.Append(",");
                        if (_websitelists.Contains(WebSites.AmazonUK))
                        {
                            writer.WriteField(item.AmazonRankUK);
                            sb.Append(",");
                        }
                        if (_websitelists.Contains(WebSites.AmazonUS))
                        {
                            writer.WriteField(item.AmazonRankUS);
                            sb.Append(",");
                        }

                        if (_websitelists.Contains(WebSites.AmazonAU))
                        {
                            writer.WriteField(item.AmazonRankAU);
                            sb.Append(",");
                        }
                        if (_websitelists.Contains(WebSites.AmazonIN))
                        {
                            writer.WriteField(item.AmazonRankIN);
                            sb.Append(",");
                        }
                        if (_websitelists.Contains(WebSites.EbayUS))
                        {
                            writer.WriteField(item.EbayRankUS);
                            sb.Append(",");
                        }
                        if (_websitelists.Contains(WebSites.EbayUK))
                        {
                            writer.WriteField(item.EbayRankUK);
                            sb.Append(",");
                        }
                        if (_websitelists.Contains(WebSites.EbayAU))
                        {
                            writer.WriteField(item.EbayRankAU);
                            sb.Append(",");
                        }
                        if (_websitelists.Contains(WebSites.EbayIN))
                        {
                            writer.WriteField(item.EbayRankIN);
                            sb.Append(",");
                        }
                        if (_websitelists.Contains(WebSites.BingUS))
                        {
                            writer.WriteField(item.BingRankUS);
                            sb.Append(",");
                        }
                        if (_websitelists.Contains(WebSites.BingAU))
                        {
                            writer.WriteField(item.BingRankAU);
                            sb.Append(",");
                        }
                        if (_websitelists.Contains(WebSites.BingIN))
                        {
                            writer.WriteField(item.BingRankIN);
                            sb.Append(",");
                        }
                        if (_websitelists.Contains(WebSites.GoogleUS))
                        {
                            writer.WriteField(item.GoogleRankUS);
                            sb.Append(",");
                        }
                        if (_websitelists.Contains(WebSites.GoogleAU))
                        {
                            writer.WriteField(item.GoogleRankAU);
                            sb.Append(",");
                        }
                        if (_websitelists.Contains(WebSites.GoogleUK))
                        {
                            writer.WriteField(item.GoogleRankUK);
                            sb.Append(",");
                        }
                        if (_websitelists.Contains(WebSites.GoogleIN))
                        {
                            writer.WriteField(item.GoogleRankIN);
                            sb.Append(",");
                        }
                        if (_websitelists.Contains(WebSites.Walmart))
                        {
                            writer.WriteField(item.WalmartRank);
                            sb.Append(",");
                        }
                        // Writes the score stored during the last render; it is not recomputed for
                        // export.
                        writer.WriteField(item.Score);
                        writer.NextRecord();
                    }
                    writer.Dispose();
                    sw.Close();
                }
                DialogResult = DialogResult.Cancel;
            }
            return sb.ToString();
        }

        #endregion export

        #region common

        /// <summary>
        /// Opens a link in the system's default handler (through xdg-open on Unix, where Mono's
        /// shell-execute of an address fails), but only when it parses as an absolute http or https
        /// URI. Anything else, including relative paths and other schemes, is ignored without a
        /// message.
        /// </summary>
        public void ShowLink(string link)
        {
            Uri uri;
            if (Uri.TryCreate(link, UriKind.Absolute, out uri) &&
                (uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps))
            {
                if (Environment.OSVersion.Platform == PlatformID.Unix)
                    Process.Start("xdg-open", uri.AbsoluteUri);
                else
                    Process.Start(uri.AbsoluteUri);
            }
        }

        /// <summary>
        /// These handlers open fixed help and product links through ShowLink, so they pass the same
        /// scheme check.
        /// </summary>
        public void Valtevia()
        {
            ShowLink("http://www.vendor.example/");
        }

        public void Support()
        {
            ShowLink("https://www.vendor.example/support/");
        }

        public void Training()
        {
            ShowLink("https://www.youtube.com/watch?v=HWLuJ-TO6s8");
        }

        /// <summary>
        /// Asks before quitting. Close raises Main_FormClosing, and that ends the process; it comes
        /// first because under Mono, ending the process from inside Application.Exit's closing of
        /// the forms hangs.
        /// </summary>
        public void exit()
        {
            if (MessageBox.Show("Do you really want to exit ?", "Exit", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
            {
                Close();
                Application.Exit();
            }
        }

        /// <summary>
        /// Opens a new settings window and keeps it in Globals.Setting; each fetcher reads
        /// Settings.Default.proxylist afresh on every request.
        /// </summary>
        public void Setting()
        {
            Globals.Setting = new Setting();
            Globals.Setting.Show();
        }

        /// <summary>
        /// Guarded like ExportCSV: with no results only a message appears. Otherwise the export
        /// window receives the current results list, the selected sites and the working table
        /// template, placeholders included.
        /// </summary>
        public void Exportresult()
        {
            if (_finalcol.Count == 0)
            {
                MessageBox.Show("Please search keyword first.", "Export Results", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                return;
            }
            Globals.ExportResult = new Forms.ExportResult(_finalcol, _websitelists, table);
            Globals.ExportResult.Show();
        }

        #endregion common

        /// <summary>
        /// Any close of the main form ends the process at once with exit code 0. This also stops a
        /// running fetch task and the updater thread without waiting for them.
        /// </summary>
        private void Main_FormClosing(object sender, FormClosingEventArgs e)
        {
            Environment.Exit(0);
        }

        /// <summary>
        /// Starts the update check once the window is first shown, on its own thread so the UI is
        /// not held up by it.
        /// </summary>
        private void Main_Shown(object sender, EventArgs e)
        {
            // Passes the executable's file name with its leading separator: for C:\Apps\Tool.exe
            // the value is \Tool.exe, for /opt/apps/Tool.exe it is /Tool.exe.
            string _currentAppFilepath = Application.ExecutablePath.Substring(Application.ExecutablePath.LastIndexOf(Path.DirectorySeparatorChar));
            Thread t = new Thread(new Updater(_currentAppFilepath).CheckUpdate);
            t.Start();
        }

        /// <summary>
        /// Runs whenever a page finishes loading in the control, including after Deshbord reloads
        /// Main.html. If there are results and the page has a keywords element, it rebuilds the
        /// rows from _finalcol and the working template. Scores are recomputed and stored just as
        /// in the search render.
        /// </summary>
        private void webBrowser1_DocumentCompleted(object sender, WebBrowserDocumentCompletedEventArgs e)
        {
            if (_finalcol.Count > 0)
            {
                string bodydata = "";
                var keywords = webBrowser1.Document.GetElementById("keywords");

                // The about page, or any page without this element, is left untouched.
                if (keywords != null)
                {
                    var index = 0;
                    foreach (var item in _finalcol)
                    {
                        bodydata = bodydata + "<tr class='tbltext'><td> <a href='#' onclick='window.external.GoogleChart(\"" + ScriptText(item.KeywordName) + "\");' class='googlechart' > " + HtmlText(item.KeywordName) + "</a></td><td class='w10'>" + HtmlText(item.SeedKeyword) + "</td>" +
                            (_websitelists.Contains(WebSites.AmazonUK) ? " <td class='w10'>  <div>" + item.AmazonRankUK + "</div></td>" : "")
                             + (_websitelists.Contains(WebSites.AmazonUS) ? " <td class='w10'>" + item.AmazonRankUS + "</td>" : "")

                             + (_websitelists.Contains(WebSites.AmazonAU) ? " <td class='w10'>" + item.AmazonRankAU + "</td>" : "")

                             + (_websitelists.Contains(WebSites.AmazonIN) ? " <td class='w10'>" + item.AmazonRankIN + "</td>" : "")
                               + (_websitelists.Contains(WebSites.EbayUS) ? " <td class='w10'>" + item.EbayRankUS + "</td>" : "")
                             + (_websitelists.Contains(WebSites.EbayUK) ? " <td class='w10'>" + item.EbayRankUK + "</td>" : "")
                             + (_websitelists.Contains(WebSites.EbayAU) ? " <td class='w10'>" + item.EbayRankAU + "</td>" : "")
                             + (_websitelists.Contains(WebSites.EbayIN) ? " <td class='w10'>" + item.EbayRankIN + "</td>" : "")

                             + (_websitelists.Contains(WebSites.BingUS) ? " <td class='w10'>" + item.BingRankUS + "</td>" : "")
                             + (_websitelists.Contains(WebSites.BingAU) ? " <td class='w10'>" + item.BingRankAU + "</td>" : "")
                             + (_websitelists.Contains(WebSites.BingIN) ? " <td class='w10'>" + item.BingRankIN + "</td>" : "")

                             + (_websitelists.Contains(WebSites.GoogleUS) ? " <td class='w10'>" + item.GoogleRankUS + "</td>" : "")
                             + (_websitelists.Contains(WebSites.GoogleUK) ? " <td class='w10'>" + item.GoogleRankUK + "</td>" : "")
                             + (_websitelists.Contains(WebSites.GoogleAU) ? " <td class='w10'>" + item.GoogleRankAU + "</td>" : "")
                             + (_websitelists.Contains(WebSites.GoogleIN) ? " <td class='w10'>" + item.GoogleRankIN + "</td>" : "")

                             + (_websitelists.Contains(WebSites.Walmart) ? " <td class='w10'>" + item.WalmartRank + "</td>" : "") +
                             "<td class='w10'> " + GetScore(item, _websitelists.Count, index) + " </td></tr>";
                        index++;
                    }
                    // As in the search render, the trailing {websites} placeholder is dropped only
                    // in the rendered copy.
                    keywords.InnerHtml = table.Replace("{data}", bodydata).Replace("{websites}", "");
                    webBrowser1.Document.GetElementById("count").InnerHtml = "Total:" + _finalcol.Count.ToString();

                    webBrowser1.Document.InvokeScript("resize");
                    webBrowser1.Document.InvokeScript("tablscroll");
                }
            }
        }
    }
}
