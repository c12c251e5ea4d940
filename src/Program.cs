/*
 * Runs the Main form on an STA thread until it closes.
 */
using System;
using System.Windows.Forms;

namespace SolraRia
{
    static class Program
    {
        [STAThread]
        static void Main()
        {
            Application.Run(new Main());
        }
    }
}
