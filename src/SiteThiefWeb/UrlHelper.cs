using System;

namespace SiteThiefWeb
{
    /// <summary>
    /// Parts of an address; one given without a scheme counts as http.
    /// </summary>
    public class URL类
    {
        /// <summary>
        /// "http://host[:port]/"
        /// </summary>
        public static string GetUrl根目录(string url)
        {
            Uri uri = 取Uri(url);
            return uri.Scheme + "://" + uri.Authority + "/";
        }

        /// <summary>
        /// The address up to the last "/" of its path, "/" included, the query left out.
        /// </summary>
        public static string GetUrl当前目录(string url)
        {
            Uri uri = 取Uri(url);
            string path = uri.AbsolutePath;
            return uri.Scheme + "://" + uri.Authority + path.Substring(0, path.LastIndexOf('/') + 1);
        }

        public static string 去除首字符斜线(string s)
        {
            return s.StartsWith("/") ? s.Substring(1) : s;
        }

        private static Uri 取Uri(string url)
        {
            url = url.Trim();
            return new Uri(url.Contains("://") ? url : "http://" + url);
        }
    }
}
