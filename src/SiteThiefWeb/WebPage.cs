using System.Text.RegularExpressions;

namespace SiteThiefWeb
{
    /// <summary>
    /// A downloaded page with its status codes, and the helpers that clean a page's HTML.
    /// </summary>
    public class 网页类
    {
        public string Url;
        public string Html = "";
        public int OriginalStatusCode = -1;//网页的初始访问状态,-1为不存在
        public int RedirectStatusCode = -1;//网页经过跳转后的访问状态,-1为不存在
        public string 网页访问状态信息;

        public 网页类(string url)
        {
            Url = url;
        }

        /// <summary>
        /// href and src values in single quotes or in none get double quotes.
        /// </summary>
        public static string 修复HTML的引号(string html)
        {
            html = Regex.Replace(html, @"\b(href|src)\s*=\s*'([^']*)'", "$1=\"$2\"", RegexOptions.IgnoreCase);
            return Regex.Replace(html, @"\b(href|src)\s*=\s*([^""'\s>]+)", "$1=\"$2\"", RegexOptions.IgnoreCase);
        }

        /// <summary>
        /// A double-quoted href or src with no scheme that starts with neither "/" nor "#" gets
        /// 当前目录 in front.
        /// </summary>
        public static string HTML相对目录转换成绝对地址(string html, string 当前目录)
        {
            return Regex.Replace(html, @"\b(href|src)=""(?![a-z][a-z0-9+.\-]*:|/|#)", "$1=\"" + 当前目录.Replace("$", "$$"), RegexOptions.IgnoreCase);
        }

        /// <summary>
        /// A double-quoted href or src that starts with a single "/" gets 根目录 in its place.
        /// </summary>
        public static string HTML相对首页转换成绝对地址(string html, string 根目录)
        {
            return Regex.Replace(html, @"\b(href|src)=""/(?!/)", "$1=\"" + 根目录.Replace("$", "$$"), RegexOptions.IgnoreCase);
        }

        public static string 消除script内容和注释(string html)
        {
            html = Regex.Replace(html, @"<script\b.*?</script\s*>", "", RegexOptions.Singleline | RegexOptions.IgnoreCase);
            return Regex.Replace(html, "<!--.*?-->", "", RegexOptions.Singleline);
        }
    }
}
