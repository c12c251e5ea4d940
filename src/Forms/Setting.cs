using System;
using System.Windows.Forms;
using SolraRia.Properties;

namespace SolraRia.Forms
{
    /// <summary>
    /// Shows the proxy list, one host:port a line, and saves it to Settings; the fetchers read it
    /// again on their next request.
    /// </summary>
    public partial class Setting : Form
    {
        public Setting()
        {
            InitializeComponent();
            proxylist.Text = Settings.Default.proxylist;
        }

        private void save_Click(object sender, EventArgs e)
        {
            Settings.Default.proxylist = proxylist.Text;
            Settings.Default.Save();
            Close();
        }
    }
}
