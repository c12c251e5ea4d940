using System;
using System.Windows.Forms;

namespace SolraRia.Forms
{
    /// <summary>
    /// Progress window of a search. The worker writes progress and progressBar through Invoke;
    /// Cancel only sets the flag the worker polls, and GetKeyword closes the window when the run
    /// ends, so the window has no close box of its own.
    /// </summary>
    public partial class Wait : Form
    {
        public Wait()
        {
            InitializeComponent();
        }

        private void cancel_Click(object sender, EventArgs e)
        {
            Globals.cancelled = true;
            progress.Text = "Cancelling...";
        }
    }
}
