/*
 * Reduces a page's HTML to the pieces worth keeping, joined with <br />. GetSplitContentList runs
 * the HTML through 网页类 helpers given the source URL's directory and root, keeps the inside of
 * <body>, strips a fixed set of patterns and splits on <br />. GetContent then drops short pieces
 * and unwanted ones.
 */
using System;
using System.Collections.Generic;
using SiteThiefWeb;
using System.Text.RegularExpressions;

namespace NovelReader
{
    public class MatchContent
    {
        public static string GetContent(string 源URL链接, string html_source, List<string> 文章页中干扰的文本列表)
        {
            string new_html_source = "";
            string[] strList = GetSplitContentList(源URL链接, html_source);
            for (int i = 0 ; i < strList.Length; ++i)
            {
                string val = strList[i].Trim();
                // Pieces under 10 characters after trimming are dropped. A listed text must equal
                // the trimmed piece exactly, though a kept piece is appended untrimmed.
                if (val.Length < 10)
                    continue;
                bool bIsFind = false;
                for (int j = 0; j < 文章页中干扰的文本列表.Count; j++)
                {
                    if (文章页中干扰的文本列表[j] == val)
                    {
                        bIsFind = true;
                    }

                }
                if (!bIsFind)
                {
                    new_html_source += strList[i] + "<br />";
                }
            }
            return new_html_source;
        }
        public static string[] GetSplitContentList(string 源URL链接,string html_source)
        {
            string html = html_source;
            html = 网页类.修复HTML的引号(html);
            html = 网页类.HTML相对目录转换成绝对地址(html, URL类.GetUrl当前目录(源URL链接));
            html = 网页类.HTML相对首页转换成绝对地址(html, URL类.GetUrl根目录(源URL链接));
            html = 网页类.消除script内容和注释(html);
            html = 取body(html);

            html = 正则替换指定字符(html, "<div\\s+?class=\"read_chapterDetail\">", "<div>");
            html = 正则替换指定字符(html, "此对话框", "");
            html = 正则替换指定字符(html, "<table(.*?)>", "");
            // Removes a background attribute but keeps the rest of its tag: <td background="a.gif"
            // width=1> becomes <td  width=1>.
            html = 正则替换指定字符(html, "background=(\".*?\")(.*?)>", "$2>");
            html = 正则替换指定字符(html, "<div align=\"center\">(.*?)</tr>", "");
            html = 正则替换指定字符(html, "<form(.*?)</form>", "");
            
            
            return html.Split(new string[] { "<br />" },StringSplitOptions.RemoveEmptyEntries);
        }
        private static string 正则替换指定字符(string html,string 正则,string 替换字符)
        {
            Regex reg = new Regex(正则, RegexOptions.Singleline | RegexOptions.IgnoreCase);
            return reg.Replace(html, 替换字符);
        }
        private static string 取body(string html)
        {
            // Singleline lets the body span lines, and the lazy group stops at the first </body>;
            // without a match the whole HTML is returned.
            Regex reg = new Regex(@"<body(?:.*?)>(.*?)</body>", RegexOptions.Singleline | RegexOptions.IgnoreCase);
            if (reg.IsMatch(html))
            {
                return reg.Match(html).Groups[1].ToString();
            }
            else
                return html;
        }
    }
}
