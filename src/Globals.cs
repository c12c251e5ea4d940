using System;
using System.IO;
using System.Net;
using SolraRia.Forms;

namespace SolraRia
{
    /// <summary>
    /// State and helpers shared by the forms: the open windows, the search's cancel flag, where the
    /// pages lie and the web requests made through the proxy list.
    /// </summary>
    public static class Globals
    {
        public enum SOFTWARE_VARIANT
        {
            PRO
        }

        /// <summary>
        /// Set by the Wait window's Cancel button; the search worker polls it between items.
        /// </summary>
        public static volatile bool cancelled;

        public static Wait Wait;
        public static GoogleChart GoogleChart;
        public static Setting Setting;
        public static ExportResult ExportResult;

        static readonly Random random = new Random();

        /// <summary>
        /// Full path of a page (or its images) in the Html folder beside the program.
        /// </summary>
        public static string GetFilePath(string name)
        {
            return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Html", name);
        }

        /// <summary>
        /// Fetches the address and returns the body. A failed request throws.
        /// </summary>
        public static string GetWebPageData(string url, string proxylist)
        {
            return Read(CreateRequest(url, proxylist));
        }

        /// <summary>
        /// Same as GetWebPageData, with the headers Walmart's autocomplete asks for.
        /// </summary>
        public static string GetKeywordWmart(string url, string proxylist)
        {
            HttpWebRequest request = CreateRequest(url, proxylist);
            request.Accept = "application/json";
            request.Referer = "https://www.walmart.com/";
            return Read(request);
        }

        /// <summary>
        /// A request through one proxy of the list (host:port, one a line), taken at random for each
        /// request as rotating proxies are used; an empty list connects directly.
        /// </summary>
        public static HttpWebRequest CreateRequest(string url, string proxylist)
        {
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);
            request.UserAgent = "Mozilla/5.0 (Windows NT 10.0; Win64; x64)";
            string[] proxies = (proxylist ?? "").Split(new[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries);
            if (proxies.Length == 0)
            {
                request.Proxy = null;
            }
            else
            {
                string proxy;
                lock (random)
                {
                    proxy = proxies[random.Next(proxies.Length)].Trim();
                }
                int colon = proxy.LastIndexOf(':');
                request.Proxy = new WebProxy(proxy.Substring(0, colon), int.Parse(proxy.Substring(colon + 1)));
            }
            return request;
        }

        static string Read(HttpWebRequest request)
        {
            using (WebResponse response = request.GetResponse())
            using (StreamReader reader = new StreamReader(response.GetResponseStream()))
            {
                return reader.ReadToEnd();
            }
        }
    }
}
