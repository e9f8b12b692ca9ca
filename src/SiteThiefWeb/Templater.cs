using System;
using System.Collections.Generic;
using System.Text;
using System.Text.RegularExpressions;
using CommonCollection;
using ObmeTix.TemplateEngine;

namespace SiteThiefWeb
{
    /// <summary>
    /// Fills a template with a page's results: {别名} takes a result, and a block
    /// {列表名}…{/列表名} is repeated for each item of that list.
    /// </summary>
    public class Templater
    {
        public static string GetHtml(Html信息容器 html信息容器, string 模版)
        {
            VariableScope 页面 = 填入(new VariableScope(), html信息容器.匹配结果列表);
            string html = Regex.Replace(模版, @"\{([^{}/\s]+)\}(.*?)\{/\1\}", delegate(Match m)
            {
                StringBuilder sb = new StringBuilder();
                foreach (List<匹配结果类> 项 in 取列表(html信息容器, m.Groups[1].Value))
                {
                    sb.Append(替换变量(m.Groups[2].Value, 填入(new VariableScope(页面), 项)));
                }
                return sb.ToString();
            }, RegexOptions.Singleline);
            return 替换变量(html, 页面);
        }

        private static VariableScope 填入(VariableScope scope, List<匹配结果类> 结果列表)
        {
            foreach (匹配结果类 结果 in 结果列表)
            {
                scope[结果.匹配别名] = 结果.匹配结果内容;
            }
            return scope;
        }

        /// <summary>
        /// The items of the list with that name; none when it is missing.
        /// </summary>
        private static List<List<匹配结果类>> 取列表(Html信息容器 html信息容器, string 列表名)
        {
            foreach (List<List<匹配结果类>> 列表 in html信息容器.匹配结果列表列表)
            {
                if (列表.Count > 0 && 列表[0].Count > 0 && 列表[0][0].列表名 == 列表名)
                    return 列表;
            }
            return new List<List<匹配结果类>>();
        }

        /// <summary>
        /// A name that is not defined is left as written.
        /// </summary>
        private static string 替换变量(string html, VariableScope scope)
        {
            return Regex.Replace(html, @"\{([^{}/\s]+)\}", delegate(Match m)
            {
                string name = m.Groups[1].Value;
                return scope.IsDefined(name) ? Convert.ToString(scope[name]) : m.Value;
            });
        }
    }
}
