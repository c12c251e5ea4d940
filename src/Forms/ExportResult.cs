/*
 * Shows an export window whose page is loaded into an embedded browser, and writes keyword results
 * to a file when the page's script asks for it. The constructor supplies the keyword rows, the
 * selected sites and an HTML table template. Load exposes the form to the page, so the page's
 * script can call ExportCSV and Exit through window.external. ExportCSV asks for a file name, then
 * writes either comma-separated records or a standalone HTML page. In both formats the site list
 * decides which rank columns appear.
 */
using CsvHelper;
using Keywords;
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows.Forms;

namespace SolraRia.Forms
{
    [ComVisible(true)]
    public partial class ExportResult : Form
    {
        /// <summary>
        /// Keyword rows to export, one record or table row each; both branches of ExportCSV read
        /// it.
        /// </summary>
        List<Keyword> _finalcol;
        /// <summary>
        /// Selected sites. Each listed site adds one rank column, in the fixed order coded in
        /// ExportCSV, whatever the list order. Because only Contains is tested, a duplicate entry
        /// adds no extra column.
        /// </summary>
        List<WebSites> _websitelists;
        /// <summary>
        /// HTML template of the results table, used only by the HTML export. It must hold a {data}
        /// marker where the rows go; {websites} and the sort-arrow image markup are removed from
        /// it.
        /// </summary>
        string table;
        /// <summary>
        /// Leaves the keyword list, site list and table template null.
        /// </summary>
        public ExportResult()
        {
            InitializeComponent();
        }
        /// <summary>
        /// Sets only the site list; the keyword list and table template stay null.
        /// </summary>
        public ExportResult(List<WebSites> web)
        {
            _websitelists = web;
            InitializeComponent();
        }
        /// <summary>
        /// The only constructor that sets all three fields ExportCSV reads.
        /// </summary>
        public ExportResult(List<Keyword> finalcol, List<WebSites> web,string tbl)
        {
            _finalcol = finalcol;
            _websitelists = web;
            table = tbl;
            InitializeComponent();
        }

        /// <summary>
        /// ObjectForScripting is set before Navigate so the page can reach window.external as soon
        /// as it loads. The class's ComVisible attribute is what lets the browser expose this form
        /// to script.
        /// </summary>
        private void ExportResult_Load(object sender, EventArgs e)
        {
            exportresultBrowser1.ObjectForScripting = this;
            exportresultBrowser1.Navigate(Globals.GetFilePath("exportresult.html"));
        }

        /// <summary>
        /// The int from the page is cast to ExportType. A value other than Csv, Text or Html shows
        /// no dialog, leaves FileName empty and writes nothing. The returned string holds only
        /// commas: 3 plus N for the header and 1 plus N per row, where N is the number of selected
        /// sites. For example, 2 sites and 3 keywords give 5 + 9 = 14 commas.
        /// </summary>
        public string ExportCSV(int exportType)
        {
            // Cancelling the dialog leaves FileName empty, and both write branches below are then
            // skipped.
            SaveFileDialog export = new SaveFileDialog();

            ExportType exportFileType = (ExportType)exportType;
            switch (exportFileType)
            {
                case ExportType.Csv:
                    export.Title = "Export keyword List";
                    export.Filter = "CSV File | *.csv";
                    export.DefaultExt = "*.csv";
                    export.OverwritePrompt = true;
                    export.ShowDialog(this);
                    break;

                // Text export still goes through CsvWriter below, so the .txt file receives the
                // same comma-separated content as a CSV export.
                case ExportType.Text:
                    export.Title = "Export keyword List";
                    export.Filter = "Text File | *.txt";
                    export.DefaultExt = "*.txt";
                    export.OverwritePrompt = true;
                    export.ShowDialog(this);
                    break;
                case ExportType.Html:
                    export.Title = "Export keyword List";
                    export.Filter = "Html File | *.html";
                    export.DefaultExt = "*.html";
                    export.OverwritePrompt = true;
                    export.ShowDialog(this);
                    break;
            }

            StringBuilder js = new StringBuilder();

            // Handles both Csv and Text; Html takes the next branch.
            if (!string.IsNullOrEmpty(export.FileName) && exportFileType != ExportType.Html)
            {
                System.IO.StreamWriter file = new System.IO.StreamWriter(export.FileName);
                var csv = new CsvWriter(file);
                // Header order is Keyword Name, SeedKeyword, one column per selected site in the
                // order below, then Score. Each data record must follow exactly this order.
                csv.WriteField("Keyword Name");
                js.Append(",");
                csv.WriteField("SeedKeyword");
                js.Append(",");
                
                if (_websitelists.Contains(WebSites.AmazonUK))
                    { csv.WriteField("AmazonUK"); js.Append(","); }
                if (_websitelists.Contains(WebSites.AmazonUS))
                    { csv.WriteField("AmazonUS"); js.Append(","); }
                if (_websitelists.Contains(WebSites.AmazonAU))
                    { csv.WriteField("AmazonAU"); js.Append(","); }
                if (_websitelists.Contains(WebSites.AmazonIN))
                    { csv.WriteField("AmazonIN"); js.Append(","); }
                if (_websitelists.Contains(WebSites.EbayUS))
                    { csv.WriteField("EbayUS"); js.Append(","); }
                if (_websitelists.Contains(WebSites.EbayUK))
                    { csv.WriteField("EbayUK"); js.Append(","); }
                if (_websitelists.Contains(WebSites.EbayAU))
                    { csv.WriteField("EbayAU"); js.Append(","); }
                if (_websitelists.Contains(WebSites.EbayIN))
                    { csv.WriteField("EbayIN"); js.Append(","); }
                if (_websitelists.Contains(WebSites.BingUS))
                    { csv.WriteField("BingUS"); js.Append(","); }
                if (_websitelists.Contains(WebSites.BingAU))
                    { csv.WriteField("BingAU"); js.Append(","); }
                if (_websitelists.Contains(WebSites.BingIN))
                    { csv.WriteField("BingIN"); js.Append(","); }
                if (_websitelists.Contains(WebSites.GoogleUS))
                    { csv.WriteField("GoogleUS"); js.Append(","); }
                if (_websitelists.Contains(WebSites.GoogleAU))
                    { csv.WriteField("GoogleAU"); js.Append(","); }
                if (_websitelists.Contains(WebSites.GoogleUK))
                    { csv.WriteField("GoogleUK"); js.Append(","); }
                if (_websitelists.Contains(WebSites.GoogleIN))
                    { csv.WriteField("GoogleIN"); js.Append(","); }
                if (_websitelists.Contains(WebSites.Walmart))
                    { csv.WriteField("Walmart"); js.Append(","); }
                csv.WriteField("Score"); js.Append(",");
                csv.NextRecord();
                // One record per keyword. KeywordName is trimmed, but SeedKeyword is written as
                // stored.
                foreach (var val in _finalcol)
                {
                    csv.WriteField(val.KeywordName.Trim());
                    js.Append("");
                    csv.WriteField(val.SeedKeyword);
                    js.Append(",");
                    if (_websitelists.Contains(WebSites.AmazonUK))
                    { csv.WriteField(val.AmazonRankUK); js.Append(","); }
                    if (_websitelists.Contains(WebSites.AmazonUS))
                    { csv.WriteField(val.AmazonRankUS); js.Append(","); }
                    if (_websitelists.Contains(WebSites.AmazonAU))
                    { csv.WriteField(val.AmazonRankAU); js.Append(","); }
                    if (_websitelists.Contains(WebSites.AmazonIN))
                    { csv.WriteField(val.AmazonRankIN); js.Append(","); }
                    if (_websitelists.Contains(WebSites.EbayUS))
                    { csv.WriteField(val.EbayRankUS); js.Append(","); }
                    if (_websitelists.Contains(WebSites.EbayUK))
                    { csv.WriteField(val.EbayRankUK); js.Append(","); }
                    if (_websitelists.Contains(WebSites.EbayAU))
                    { csv.WriteField(val.EbayRankAU); js.Append(","); }
                    if (_websitelists.Contains(WebSites.EbayIN))
                    { csv.WriteField(val.EbayRankIN); js.Append(","); }
                    if (_websitelists.Contains(WebSites.BingUS))
                    { csv.WriteField(val.BingRankUS); js.Append(","); }
                    if (_websitelists.Contains(WebSites.BingAU))
                    { csv.WriteField(val.BingRankAU); js.Append(","); }
                    if (_websitelists.Contains(WebSites.BingIN))
                    { csv.WriteField(val.BingRankIN); js.Append(","); }
                    if (_websitelists.Contains(WebSites.GoogleUS))
                    { csv.WriteField(val.GoogleRankUS); js.Append(","); }
                    if (_websitelists.Contains(WebSites.GoogleAU))
                    { csv.WriteField(val.GoogleRankAU); js.Append(","); }
                    if (_websitelists.Contains(WebSites.GoogleUK))
                    { csv.WriteField(val.GoogleRankUK); js.Append(","); }
                    if (_websitelists.Contains(WebSites.GoogleIN))
                    { csv.WriteField(val.GoogleRankIN); js.Append(","); }
                    if (_websitelists.Contains(WebSites.Walmart))
                    { csv.WriteField(val.WalmartRank); js.Append(","); }
                    // Score closes each record, and no comma is added to js for it.
                    csv.WriteField(val.Score); 
                    csv.NextRecord();
                }
                csv.Dispose();
                // The file now holds the header plus one record per keyword; an empty keyword list
                // gives a header-only file.
                file.Close();
            }
            else if (!string.IsNullOrEmpty(export.FileName) && exportFileType == ExportType.Html)
            {
                // Page shell for the saved file. It links Bootstrap and jQuery from CDNs, so its
                // styling and script load only with network access. On load and on resize,
                // resize() sets the .pane-vScroll height to the window height minus 150; an
                // 800-pixel window gives 650px. It also widens that pane to follow horizontal
                // scrolling. {data} receives the finished table.
                var simpleTable = @"<html><head>
                    <link href='https://stackpath.bootstrapcdn.com/bootstrap/4.1.0/css/bootstrap.min.css' rel='stylesheet' />
                    <script src='https://cdnjs.cloudflare.com/ajax/libs/jquery/3.3.1/jquery.min.js'> </script>
              <style>
           table {
            border-collapse: collapse;
            background: white;
            table-layout: fixed;
            width: 100%;
        }

        th:first-child {
            width: 219px;
        }

        th, td:first-child {
            width: 220px;
        }

        th, td {
            padding: 8px 16px;
            border: 1px solid #ddd;
            width: 244px;
            overflow: hidden;
            text-overflow: ellipsis;
            white-space: nowrap;
        }

        th {
            background: #324761;
            color: #fff;
            line-height: 1;
        }

        .pane {
            background: #eee;
        }

        .pane-hScroll {
            overflow: auto;
            width: 99%;
        }

        .pane-vScroll {
            overflow-y: auto;
            overflow-x: hidden;
        }

        .pane--table2 {
            width: 400px;
            overflow-x: scroll;
        }

            .pane--table2 th, .pane--table2 td {
                width: auto;
                min-width: 160px;
            }

            .pane--table2 tbody {
                overflow-y: scroll;
                overflow-x: hidden;
                display: block;
                height: 200px;
            }

            .pane--table2 thead {
                display: table-row;
            }

        .pane-vScroll {
            overflow-y: auto;
            overflow-x: hidden;
            height: 280px;
            border-bottom: 5px solid;
        }

        tr:nth-child(even) {
            background-color: #eee;
        }

        tr:nth-child(odd) {
            background-color: #fff;
        }
    </style>
<script type='text/javascript'>
function resize() {
         $('.pane-hScroll').scroll(function () {
        $('.pane-vScroll').width($('.pane-hScroll').width() + $('.pane-hScroll').scrollLeft());
    });
        var screenHeight = window.innerHeight;
        var total = 150;
        var remain = (screenHeight - total);
        $('.pane-vScroll').css('height', remain + 'px');
    }
</script>
                </head>
                   <body onload='resize();' onresize='resize();'> 
                  <div class='container-fluid'>
                 {data}
               </div>
  </body></html>";
                // Rows are accumulated as one string. Keyword and seed text are HTML-encoded,
                // while rank and score values are inserted as their plain string form.
                string val = "";
                foreach (var co in _finalcol)
                {
                    // Cell order must match the header columns in table, or values land under the
                    // wrong site.
                    val = val + "<tr class='tbltext'><td class='w20'> " + System.Net.WebUtility.HtmlEncode(co.KeywordName) + "</td>" + "<td class='w10'>" + System.Net.WebUtility.HtmlEncode(co.SeedKeyword) + "</td>"+

                               (_websitelists.Contains(WebSites.AmazonUK)?" <td class='w10'>" + co.AmazonRankUK + "</td>":"") +
                               (_websitelists.Contains(WebSites.AmazonUS) ? " <td class='w10'>" + co.AmazonRankUS + "</td>" : "") +
                               (_websitelists.Contains(WebSites.AmazonAU) ? " <td class='w10'>" + co.AmazonRankAU + "</td>" : "") +
                               (_websitelists.Contains(WebSites.AmazonIN) ?" <td class='w10'>" + co.AmazonRankIN + "</td>":"") +
                               (_websitelists.Contains(WebSites.EbayUS) ?" <td class='w10'>" + co.EbayRankUS + "</td>":"") +
                               (_websitelists.Contains(WebSites.EbayUK) ?" <td class='w10'>" + co.EbayRankUK + "</td>":"") +
                               (_websitelists.Contains(WebSites.EbayAU) ? " <td class='w10'>" + co.EbayRankAU + "</td>":"") +
                               (_websitelists.Contains(WebSites.EbayIN) ?" <td class='w10'>" + co.EbayRankIN + "</td>":"") +
                               (_websitelists.Contains(WebSites.BingUS) ? " <td class='w10'>" + co.BingRankUS + "</td>":"") +
                               (_websitelists.Contains(WebSites.BingAU) ?" <td class='w10'>" + co.BingRankAU + "</td>":"") +
                               (_websitelists.Contains(WebSites.BingIN) ?" <td class='w10'>" + co.BingRankIN + "</td>":"") +
                               (_websitelists.Contains(WebSites.GoogleUS) ?" <td class='w10'>" + co.GoogleRankUS + "</td>":"") +
                               (_websitelists.Contains(WebSites.GoogleUK) ?" <td class='w10'>" + co.GoogleRankUK + "</td>":"") +
                               (_websitelists.Contains(WebSites.GoogleAU) ?" <td class='w10'>" + co.GoogleRankAU + "</td>":"") +
                               (_websitelists.Contains(WebSites.GoogleIN) ? " <td class='w10'>" + co.GoogleRankIN + "</td>":"") +
                               (_websitelists.Contains(WebSites.Walmart) ?" <td class='w10'>" + co.WalmartRank + "</td>":"") +
                               @"<td class='w10'>" + co.Score + "</td></tr>";
                }

                // Replace matches exact text, so each spacing variant of the sort-arrow markup is
                // listed separately. {websites} is blanked out. The rows fill table first, then
                // the whole table goes into the page shell.
                var t = table.Replace("{data}", val).Replace("{websites}", "").Replace("<img src='Images/arrowtop.png' class='arrowtop'/>", "").
                    Replace("<img src='Images/arrowbtm.png' class='arrowbtm' />", "").Replace("<img src='Images/arrowbtm.png'class='arrowbtm'class='arrowbtm' />", "")
                    .Replace("<img src='Images/arrowtop.png' class='arrowtop' />", "").Replace("<img src='Images/arrowbtm.png'class='arrowbtm' />", "");
                // Only the shell's {data} marker is replaced; the rest of the shell is written
                // unchanged.
                var content = simpleTable.Replace("{data}", t);
                // This StreamWriter constructor overwrites an existing file. The save dialog has
                // already asked the user to confirm any overwrite.
                System.IO.StreamWriter file = new System.IO.StreamWriter(export.FileName);
                file.WriteLine(content);
                file.Flush();
                file.Close();
            }
            // Set whether or not anything was written. If the form was opened with ShowDialog,
            // setting DialogResult also closes it.
            DialogResult = DialogResult.Cancel;
            return js.ToString();
        }

        /// <summary>
        /// Called from the page. The form closes only when the user answers Yes; No leaves it open.
        /// </summary>
        public void Exit()
        {
            if (MessageBox.Show("Do you really want to cancel ?", "Cancel", MessageBoxButtons.YesNo, MessageBoxIcon.Asterisk) == DialogResult.Yes)
            {
                Close();
            }
        }

        private void exportresultBrowser1_DocumentCompleted(object sender, WebBrowserDocumentCompletedEventArgs e)
        {
        }
    }
}
