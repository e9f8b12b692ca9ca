/*
 * Checks the download helpers and HTML string helpers against the shared site. The 获取HTMLobjWithIE
 * calls report the original and post-redirect status codes, and return empty Html for a missing or
 * empty page. 获取HTMLobjWithGoogle must decode a GBK chapter. Fix下载网页 reports failure with null and
 * GetHtml2 with a fixed message. The 网页类 and URL类 helpers quote attributes, make relative links
 * absolute, and strip scripts and comments.
 */
using System.Threading.Tasks;
using NovelReader;
using SiteThiefWeb;
using Xunit;

namespace ConsoleApplication1.Tests
{
    /// <summary>Page download: redirects, gzip and charsets, and the HTML and URL helpers.</summary>
    public class WebHttpTests : TestBase
    {
        [Fact]
        public void ARedirectIsFollowedAndAMissingOrEmptyPageIsEmpty()
        {
            // redirect.html answers 302, and the followed target answers 200; the page keeps both
            // codes.
            网页类 page = WebHttp.获取HTMLobjWithIE(Url + "/redirect.html");
            Assert.Equal(302, page.OriginalStatusCode);
            Assert.Equal(200, page.RedirectStatusCode);
            Assert.Contains("第一章 入山", page.Html);

            page = WebHttp.获取HTMLobjWithIE(Url + "/book/none.html");
            // A missing page gives a non-200 code and empty Html rather than an exception.
            Assert.NotEqual(200, page.RedirectStatusCode);
            Assert.Equal("", page.Html);

            page = WebHttp.获取HTMLobjWithIE(Url + "/empty.html");
            Assert.Equal(200, page.RedirectStatusCode);
            Assert.Equal("", page.Html);
        }

        [Fact]
        public void TheGbkChapterDecodes()
        {
            网页类 page = WebHttp.获取HTMLobjWithGoogle(Url + "/book/4.html");
            Assert.Equal(200, page.OriginalStatusCode);
            Assert.Contains("第二天雨停了，老人把一包草药交到少年的手里。", page.Html);
        }

        [Fact]
        public async Task TheOtherDownloadersFetchAPage()
        {
            HTML处理器 处理器 = new HTML处理器();
            处理器.url = Url + "/book/1.html";
            Assert.Contains("清晨的雾气还没有散去", 处理器.Fix下载网页());
            处理器.url = Url + "/plain.html?charset=big5";
            Assert.Contains("A plain ASCII page.", 处理器.Fix下载网页());
            处理器.url = Url + "/book/none.html";
            // The call runs on a task raced against a 10 s delay, so a hang fails the test instead
            // of blocking it. Assert.Same checks that the download finished first, and it must
            // then return null.
            Task<string> failed = Task.Run(() => 处理器.Fix下载网页());
            Assert.Same(failed, await Task.WhenAny(failed, Task.Delay(10000)));
            Assert.Null(await failed);
            Assert.Contains("清晨的雾气还没有散去", HTML处理器.GetHtml2(Url + "/book/1.html"));
            // On failure, GetHtml2 returns this fixed message instead of null.
            Assert.Equal("下载失败！", HTML处理器.GetHtml2(Url + "/book/none.html"));

            WebHttp http = new WebHttp();
            http.url = Url + "/book/4.html";
            // The instance form takes its address from url and stores the page in 网页下载结果.
            http.获取HTMLobjWithIE();
            Assert.Contains("回到村口的时候", http.网页下载结果.Html);
            Assert.Contains("回到村口的时候", new WebHttp().GetHtml(Url + "/book/4.html", linkche.Headers.GetIEHeaders()));
        }

        [Fact]
        public void LinksAreQuotedAndMadeAbsolute()
        {
            string html = "<a href='a.html'>1</a><a href=b.html>2</a><img src=\"c.png\"><a href=\"/d.html\">"
                + "<a href=\"http://x.org/e\"><a href=\"#f\"><a href=\"//cdn.org/g\">";
            // Single-quoted and unquoted values become double-quoted, as the expected a.html and
            // b.html links show.
            html = 网页类.修复HTML的引号(html);
            html = 网页类.HTML相对目录转换成绝对地址(html, URL类.GetUrl当前目录("h.org:81/book/list.html?page=2"));
            html = 网页类.HTML相对首页转换成绝对地址(html, URL类.GetUrl根目录("h.org:81/book/list.html?page=2"));
            Assert.Equal("<a href=\"http://h.org:81/book/a.html\">1</a><a href=\"http://h.org:81/book/b.html\">2</a>"
                + "<img src=\"http://h.org:81/book/c.png\"><a href=\"http://h.org:81/d.html\">"
                + "<a href=\"http://x.org/e\"><a href=\"#f\"><a href=\"//cdn.org/g\">", html);
            // A bare host gains a trailing slash.
            Assert.Equal("http://h.org/", URL类.GetUrl当前目录("http://h.org"));
            Assert.Equal("a/b", URL类.去除首字符斜线("/a/b"));
            // Script removal ignores case, spans lines, and drops contents that contain tag-like
            // text. Multi-line comments go too.
            Assert.Equal("<p>x</p><p>y</p>", 网页类.消除script内容和注释("<p>x</p><SCRIPT type=\"t\">var a = '<p>';\n</script><!-- c\n --><p>y</p>"));
        }
    }
}
