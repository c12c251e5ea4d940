using System;
using System.IO;
using System.Net;
using System.Reflection;
using System.Windows.Forms;
using SolraRia.Properties;

namespace SolraRia
{
    /// <summary>
    /// Asks the update address for the newest version and, when it is newer than the running one
    /// and the user agrees, fetches its file into the program's folder.
    /// </summary>
    public class Updater
    {
        /// <summary>
        /// The program's file name with its leading separator, as Main_Shown passes it.
        /// </summary>
        readonly string _appFile;

        public Updater(string appFile)
        {
            _appFile = appFile;
        }

        /// <summary>
        /// Runs on its own thread. The answer's first line is the newest version, its second the
        /// address of that version's file, fetched through the proxy list as the suggestions are.
        /// No answer, an unreadable one or an older or equal version shows nothing.
        /// </summary>
        public void CheckUpdate()
        {
            try
            {
                string[] answer = Globals.GetWebPageData(Settings.Default.updateurl, Settings.Default.proxylist)
                    .Split(new[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries);
                Version newest = new Version(answer[0].Trim());
                if (newest <= Assembly.GetExecutingAssembly().GetName().Version)
                    return;
                if (MessageBox.Show("SolraRia " + newest + " is available. Do you want to update now?", "Update", MessageBoxButtons.YesNo, MessageBoxIcon.Question) != DialogResult.Yes)
                    return;

                // The new file is fetched beside the running one first, so a failed download
                // leaves the program as it was; the running file is then kept aside as .old.
                string appPath = AppDomain.CurrentDomain.BaseDirectory.TrimEnd(Path.DirectorySeparatorChar) + _appFile;
                using (WebResponse response = Globals.CreateRequest(answer[1].Trim(), Settings.Default.proxylist).GetResponse())
                using (FileStream file = File.Create(appPath + ".new"))
                {
                    response.GetResponseStream().CopyTo(file);
                }
                File.Delete(appPath + ".old");
                File.Move(appPath, appPath + ".old");
                File.Move(appPath + ".new", appPath);
                MessageBox.Show("SolraRia " + newest + " has been downloaded. Please restart the program to use it.", "Update", MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
            catch (Exception)
            {
            }
        }
    }
}
