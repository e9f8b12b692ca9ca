using System;
using System.Collections.Generic;
using System.Text;
using System.Text.RegularExpressions;
using SiteThiefWeb;

namespace CommonCollection
{
    /// <summary>
    /// Applies extraction rules to HTML: cut between markers, then regular expressions.
    /// </summary>
    public class Matcher
    {
        /// <summary>
        /// The text between the first 开始 and the next 结尾, markers left out; an empty marker
        /// means the start or the end of the text, and a marker not found gives "".
        /// </summary>
        public static string CutFixate(string html, string 开始, string 结尾)
        {
            int 开始位置 = 0;
            if (!string.IsNullOrEmpty(开始))
            {
                开始位置 = html.IndexOf(开始, StringComparison.Ordinal);
                if (开始位置 < 0)
                    return "";
                开始位置 += 开始.Length;
            }
            int 结尾位置 = html.Length;
            if (!string.IsNullOrEmpty(结尾))
            {
                结尾位置 = html.IndexOf(结尾, 开始位置, StringComparison.Ordinal);
                if (结尾位置 < 0)
                    return "";
            }
            return html.Substring(开始位置, 结尾位置 - 开始位置);
        }

        public static List<string> 返回匹配的列表(string html, string 正则)
        {
            List<string> 列表 = new List<string>();
            foreach (Match m in new Regex(正则, RegexOptions.Singleline | RegexOptions.IgnoreCase).Matches(html))
            {
                列表.Add(m.Value);
            }
            return 列表;
        }

        public static 匹配结果类 MatchOne(string html, 采集规则类 rule)
        {
            匹配结果类 结果 = new 匹配结果类();
            结果.匹配别名 = rule.匹配别名;
            string text = CutFixate(html, rule.开始, rule.结尾);
            text = 正则匹配(text, rule.正则表达式, rule.替换结果格式, rule.组合结果格式, false);
            text = 正则匹配(text, rule.匹配多个的正则表达式, rule.匹配多个的替换结果格式, rule.匹配多个的组合结果格式, true);
            结果.匹配结果内容 = text;
            return 结果;
        }

        /// <summary>
        /// With a replace format every match is replaced; else the first match (every match,
        /// joined, with 匹配多个) is taken, shaped by the combine format where one is set.
        /// </summary>
        private static string 正则匹配(string text, string 正则, string 替换格式, string 组合格式, bool 匹配多个)
        {
            if (string.IsNullOrEmpty(正则))
                return text;
            Regex reg = new Regex(正则, RegexOptions.Singleline | RegexOptions.IgnoreCase);
            if (替换格式 != null)
                return reg.Replace(text, 替换格式);
            StringBuilder sb = new StringBuilder();
            foreach (Match m in reg.Matches(text))
            {
                sb.Append(string.IsNullOrEmpty(组合格式) ? m.Value : m.Result(组合格式));
                if (!匹配多个)
                    break;
            }
            return sb.ToString();
        }
    }
}
