using System.Collections.Generic;
using CommonCollection;
using CommonGet;
using ObmeTix.TemplateEngine;
using SiteThiefWeb;
using Xunit;

namespace ConsoleApplication1.Tests
{
    /// <summary>page: rule-based extraction and the template.</summary>
    public class PageTests : TestBase
    {
        [Fact]
        public void PageFollowsTheJumpLinkAndFillsTheTemplate()
        {
            string output;
            Assert.Equal(0, Run(out output, "page", Url + "/intro.html", "list.html", "list", "jump"));
            Assert.Contains("<title>山中记</title>", output);
            Assert.Contains("<li><a href=\"" + Url + "/book/1.html\">第一章 入山</a></li>", output);
            Assert.Contains("<li><a href=\"" + Url + "/book/2.html\">第二章 老人</a></li>", output);
            Assert.Contains("<li><a href=\"" + Url + "/book/3.html\">第三章 夜雨</a></li>", output);
            Assert.Contains("<li><a href=\"" + Url + "/book/4.html\">第四章 下山</a></li>", output);
        }

        [Fact]
        public void PageTakesACachedJumpTarget()
        {
            预载页面.保存HTML文件(预载页面.转换成本地路径(Url + "/book/Index.html"), "<h1>缓存的目录</h1><ul class=\"chapters\"><li><a href=\"9.html\">九</a></li></ul>", 60);
            string output;
            Assert.Equal(0, Run(out output, "page", Url + "/intro.html", "list.html", "list", "jump"));
            Assert.Contains("<title>缓存的目录</title>", output);
            Assert.Contains("<li><a href=\"" + Url + "/book/9.html\">九</a></li>", output);
        }

        [Fact]
        public void MatcherRules()
        {
            Assert.Equal("", Matcher.CutFixate("<b>x</b>", "<i>", "</b>"));
            Assert.Equal("", Matcher.CutFixate("<b>x</b>", "<b>", "</i>"));
            Assert.Equal("<b>x", Matcher.CutFixate("<b>x</b>", "", "</b>"));

            采集规则类 rule = new 采集规则类();
            rule.匹配别名 = "n";
            rule.开始 = "<ul>";
            rule.结尾 = "</ul>";
            rule.正则表达式 = "<LI>(.*?)</li>";
            rule.组合结果格式 = "[$1]";
            string html = "<p>1</p><ul><li>a</li><li>b</li></ul>";
            匹配结果类 result = Matcher.MatchOne(html, rule);
            Assert.Equal("n", result.匹配别名);
            Assert.Equal("[a]", result.匹配结果内容);

            rule.组合结果格式 = null;
            rule.正则表达式 = "z";
            Assert.Equal("", Matcher.MatchOne(html, rule).匹配结果内容);

            rule.正则表达式 = "</?li>";
            rule.替换结果格式 = "|";
            rule.匹配多个的正则表达式 = "\\w";
            rule.匹配多个的组合结果格式 = "$0.";
            Assert.Equal("a.b.", Matcher.MatchOne(html, rule).匹配结果内容);

            rule.匹配多个的替换结果格式 = "";
            Assert.Equal("||||", Matcher.MatchOne(html, rule).匹配结果内容);
        }

        [Fact]
        public void TemplaterLeavesOutAnEmptyListAndKeepsAnUndefinedName()
        {
            Html信息容器 page = new Html信息容器();
            匹配结果类 title = new 匹配结果类();
            title.匹配别名 = "title";
            title.匹配结果内容 = "T";
            page.匹配结果列表.Add(title);
            page.匹配结果列表列表.Add(new List<List<匹配结果类>>());
            Assert.Equal("T {other} ", Templater.GetHtml(page, "{title} {other} {items}<i>{x}</i>{/items}"));

            匹配结果类 item = new 匹配结果类();
            item.匹配别名 = "x";
            item.匹配结果内容 = "1";
            item.列表名 = "items";
            page.匹配结果列表列表.Add(new List<List<匹配结果类>> { new List<匹配结果类> { item } });
            Assert.Equal("<i>1T</i>", Templater.GetHtml(page, "{items}<i>{x}{TITLE}</i>{/items}"));
        }

        [Fact]
        public void UtilityRules()
        {
            Assert.True(Utility.ToBool("Yes"));
            Assert.True(Utility.ToBool(1));
            Assert.False(Utility.ToBool("2"));
            Assert.False(Utility.ToBool(null));
            Assert.True(Utility.IsValidVariableName("_a1"));
            Assert.True(Utility.IsValidVariableName("x"));
            Assert.False(Utility.IsValidVariableName("1a"));
        }
    }
}
