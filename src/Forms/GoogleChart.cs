/*
 * Shows a Google Trends twelve-month time-series widget for one keyword in an embedded browser.
 * The constructor supplies the keyword, Load builds the page as a string with the keyword escaped,
 * and the close button closes the form.
 */
using System;
using System.Windows.Forms;
using System.Security.Permissions;
using System.Runtime.InteropServices;
using System.Text;

namespace SolraRia.Forms
{
    [ComVisible(true)]
    [PermissionSet(SecurityAction.Demand, Name = "FullTrust")]
    public partial class GoogleChart : Form
    {
        /// <summary>
        /// May be null when the parameterless constructor is used; both insertions into the page
        /// are then empty.
        /// </summary>
        public string _Keyword;
        public GoogleChart()
        {
            InitializeComponent();
        }

        public GoogleChart(string keyword)
        {
            InitializeComponent();
            _Keyword = keyword;
        }

        private void GoogleChartBrowser1_DocumentCompleted(object sender, WebBrowserDocumentCompletedEventArgs e)
        {
        }

        private void GoogleChart_Load(object sender, EventArgs e)
        {
            // Drop, the context menu and browser shortcuts are turned off, and script errors from
            // the remote widget are not shown as dialogs.
            GoogleChartBrowser1.AllowWebBrowserDrop = false;
            GoogleChartBrowser1.IsWebBrowserContextMenuEnabled = false;
            GoogleChartBrowser1.WebBrowserShortcutsEnabled = false;
            GoogleChartBrowser1.ScriptErrorsSuppressed = true;
            GoogleChartBrowser1.ObjectForScripting = this;

            // The keyword is inserted twice, both times inside JavaScript string literals. In the
            // explore query it is URL-encoded first, so &, #, + and = stay part of the term.
            string keyword = JsString(_Keyword);
            string query = Uri.EscapeDataString(_Keyword ?? "");
            string html = @"<!DOCTYPE html>
<html lang=""en"" xmlns=""http://www.w3.org/1999/xhtml"">
<head>   
    <meta http-equiv=""X-UA-Compatible"" content=""IE=edge"">
 <meta charset=""utf-8"" />
<meta http-equiv=""x-ua-compatible"" content=""IE=9"" />
    <meta name=""viewport"" content=""width=device-width, initial-scale=1"">
</head>
<body class=""bgcolor""><style>iframe{height:500px}</style>
    <script type=""text/javascript"" src=""https://ssl.gstatic.com/trends_nrtr/1386_RC02/embed_loader.js""></script>
    <script type=""text/javascript"">
        trends.embed.renderExploreWidget(""TIMESERIES"", { ""comparisonItem"": [{ ""keyword"": """ + keyword + @""", ""geo"": """", ""time"": ""today 12-m"" }], ""category"": 0, ""property"": """" }, { ""exploreQuery"": ""q=" + query + @"&date=today 12-m"", ""guestPath"": ""https://trends.google.com:443/trends/embed/"" });
    </script> 
</body>
</html>";

            // DocumentText loads the markup straight from the string, so no file on disk is
            // involved.
            GoogleChartBrowser1.DocumentText = html;
        }

        private void close_Click(object sender, EventArgs e)
        {
            Close();
        }

        private static string JsString(string value)
        {
            if (value == null)
                return "";
            var sb = new StringBuilder(value.Length);
            foreach (char c in value)
            {
                if (c == '\\')
                    sb.Append("\\\\");
                else if (c == '"' || c == '\'' || c == '<' || c == '>' || c == '&' || c < 0x20 || c == '\u2028' || c == '\u2029')
                    sb.AppendFormat("\\u{0:x4}", (int)c);
                else
                    sb.Append(c);
            }
            return sb.ToString();
        }
    }
}
