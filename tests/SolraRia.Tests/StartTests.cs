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
        public void StartShowsMainPage()
        {
            Assert.Equal("SolraRia PRO", app.Ui(() => app.Main.Text));
            Assert.EndsWith("/Html/Main.html", app.Ui(() => App.Browser(app.Main).Url.AbsolutePath));
            Assert.Equal("Total:0", app.Element("count"));
            Assert.NotNull(app.Ui(() => App.Browser(app.Main).Document.GetElementById("keywords")));
        }

        [Fact]
        public void AboutThenDeshbordReturnsToMainPage()
        {
            app.Call(app.Main.About);
            App.Until(() => app.Ui(() => App.Browser(app.Main).Document?.Url.AbsolutePath.EndsWith("/about.html") == true));
            Assert.Null(app.Ui(() => App.Browser(app.Main).Document.GetElementById("keywords")));
            app.Call(app.Main.Deshbord);
            App.Until(() => app.Ui(() => App.Browser(app.Main).Document?.GetElementById("keywords") != null));
            Assert.Equal("Total:0", app.Element("count"));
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
