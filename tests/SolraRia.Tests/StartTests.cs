/*
 * Checks the main form's navigation and the Google chart window. After a search, About replaces
 * the results page, and Deshbord must bring back the same count and rows. GoogleChart must embed a
 * keyword containing quotes and angle brackets in escaped form and close when its only button is
 * clicked.
 */
using System.Linq;
using System.Windows.Forms;
using SolraRia.Forms;
using Xunit;

namespace SolraRia.Tests
{
    [Collection("app")]
    public class StartTests
    {
        readonly App app;

        public StartTests(App app)
        {
            this.app = app;
        }

        [Fact]
        public void AboutThenDeshbordShowsResultsAgain()
        {
            app.Search("mat", "googleau");
            string count = app.Element("count");
            var rows = app.Rows();
            app.Call(app.Main.About);
            // The null-conditional waits out the time before the browser has a document.
            App.Until(() => app.Ui(() => App.Browser(app.Main).Document?.Url.AbsolutePath.EndsWith("/about.html") == true));
            // The about page has no keywords element, proving the results page was replaced.
            Assert.Null(app.Ui(() => App.Browser(app.Main).Document.GetElementById("keywords")));
            app.Call(app.Main.Deshbord);
            App.Until(() => app.Ui(() => App.Browser(app.Main).Document?.GetElementById("keywords") != null));
            Assert.Equal(count, app.Element("count"));
            Assert.Equal(rows, app.Rows());
        }

        [Fact]
        public void GoogleChartEmbedsKeywordEscapedAndCloses()
        {
            app.Call(() => app.Main.GoogleChart("yoga \"mat\" <b>"));
            GoogleChart chart = app.Window<GoogleChart>();
            App.Until(() => app.Page(chart).Contains("comparisonItem"));
            string page = app.Page(chart);
            Assert.Contains("yoga \\u0022mat\\u0022 \\u003cb\\u003e", page);
            Assert.DoesNotContain("<b>", page);
            app.Ui(() => chart.Controls.OfType<Button>().Single().PerformClick());
            Assert.True(app.Ui(() => chart.IsDisposed));
        }
    }
}
