/*
 * Applies extraction rules to one HTML page and collects the results in a Html信息容器. Rules without
 * a 列表名称 are matched once against the whole page. Rules sharing a 列表名称 are grouped, and the list
 * bounds and splitting pattern come from the first rule of each group. The cut text is split into
 * items, and every rule of the group is matched against each item.
 */
using CommonCollection;
using System.Collections.Generic;

namespace SiteThiefWeb
{
    public class Extracter
    {
        internal static Html信息容器 Extract(string html, List<采集规则类> 采集规则列表)
        {
            Html信息容器 htmlres = new Html信息容器();
            Dictionary<string, List<采集规则类>> 匹配别名_采集规则字典 = new Dictionary<string, List<采集规则类>>();
            foreach (采集规则类 采集规则 in 采集规则列表)
            {
                if (采集规则.列表名称 != null&&采集规则.列表名称.Length>0)
                {
                    if (!匹配别名_采集规则字典.ContainsKey(采集规则.列表名称))
                    {
                        List<采集规则类> lst采集规则 = new List<采集规则类>();
                        匹配别名_采集规则字典.Add(采集规则.列表名称, lst采集规则);
                    }
                    匹配别名_采集规则字典[采集规则.列表名称].Add(采集规则);
                }
                else
                {
                    匹配结果类 匹配结果 = Matcher.MatchOne(html, 采集规则);
                    htmlres.匹配结果列表.Add(匹配结果);
                }
            }

            // Nested by group, then item, then one result per rule in the group's rule order.
            List<List<List<匹配结果类>>> 匹配结果列表列表 = new List<List<List<匹配结果类>>>();
            foreach (KeyValuePair<string, List<采集规则类>> kv in 匹配别名_采集规则字典)
            {
                List<List<匹配结果类>> 匹配结果列表 = new List<List<匹配结果类>>();
                //匹配完节点列表的开始和结尾
                
                string html匹配到的节点列表 = Matcher.CutFixate(html, kv.Value[0].列表开始, kv.Value[0].列表结尾);
                //分离节点列表
                List<string> str列表节点列表 = Matcher.返回匹配的列表(html匹配到的节点列表, kv.Value[0].列表分离正则表达式);
                foreach (string str列表节点 in str列表节点列表)
                {
                    List<匹配结果类> html匹配结果列表 = new List<匹配结果类>();
                    foreach (采集规则类 采集规则 in kv.Value)
                    {
                        匹配结果类 匹配结果 = Matcher.MatchOne(str列表节点, 采集规则);
                        // Tags each item result with its group name, which results of whole-page
                        // rules do not get.
                        匹配结果.列表名 = kv.Key;
                        html匹配结果列表.Add(匹配结果);
                    }
                    匹配结果列表.Add(html匹配结果列表);
                }
                匹配结果列表列表.Add(匹配结果列表);
            }
            htmlres.匹配结果列表列表 = 匹配结果列表列表;
            return htmlres;
        }
    }
}
