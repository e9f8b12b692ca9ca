/*
 * Exercises the reader through Program.Main and direct calls. The shelf test runs its commands in
 * order, then checks the result twice: once through the list command's output and once by loading
 * a new BookShelf from the settings file. The chapter test expects story lines in the output and
 * none of five noise strings. The preload test starts its own site, waits for cache files whose
 * write times lie in the future, stops the site, and then reads a cached page back.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using CommonGet;
using NovelReader;
using WebSite;
using Xunit;

namespace ConsoleApplication1.Tests
{
    /// <summary>The bookshelf, a chapter without the site's noise, and preloading.</summary>
    public class ReaderTests : TestBase
    {
        [Fact]
        public void ShelfKeepsTheBooksInTheSettingsFile()
        {
            string output;
            Run(out output, "shelf", "add", "http://a/list", "甲");
            Run(out output, "shelf", "add", "http://b/list", "乙");
            Run(out output, "shelf", "add", "http://a/list", "again");
            Run(out output, "shelf", "update", "http://b/list", "丙");
            Assert.Equal(0, Run(out output, "shelf", "list"));
            // Removing \r lets the check hold whether lines end with \r\n or \n.
            Assert.Equal("http://a/list\t甲\nhttp://b/list\t丙\n", output.Replace("\r", ""));

            Run(out output, "shelf", "delete", "http://a/list");
            // A new BookShelf reads the settings file again, so this checks what delete saved
            // rather than what was printed.
            List<BookData> books = new BookShelf().BookList;
            Assert.Single(books);
            Assert.Equal("http://b/list", books[0].Url);
            Assert.Equal("丙", books[0].Name);
        }

        [Fact]
        public void ChapterPrintsItsOwnLinesWithoutTheNoise()
        {
            string output;
            // Exit code 0 means the command succeeded.
            Assert.Equal(0, Run(out output, "chapter", Url + "/book/Index.html", "list", "3"));
            Assert.Contains("第二天雨停了，老人把一包草药交到少年的手里。", output);
            Assert.Contains("回到村口的时候，他看见母亲正站在门前等着他。", output);
            Assert.DoesNotContain("本站最新网址", output);
            Assert.DoesNotContain("喜欢这本书", output);
            Assert.DoesNotContain("返回章节目录", output);
            Assert.DoesNotContain("广告位招租", output);
            Assert.DoesNotContain("统计代码", output);
        }

        [Fact]
        public void PreloadedChaptersAreReadFromTheCache()
        {
            Site site;
            // This test runs its own site so it can stop it later without touching the shared one
            // at Url.
            string url = StartSite(out site);
            Dictionary<string, string>[] chapters = new Dictionary<string, string>[4];
            for (int i = 0; i < 4; i++)
                chapters[i] = new Dictionary<string, string> { { "Url", url + "/book/" + (i + 1) + ".html" } };
            // With arguments 0 and 2, the assertions below expect entries 1 and 2 to be cached and
            // entries 0 and 3 not to be.
            HTML处理器.预载网页调用(chapters, 0, 2);

            string second = 预载页面.转换成本地路径(chapters[2]["Url"]);
            // Preloading runs in the background, so the test polls up to 100 times at 100 ms
            // (about 10 s) until entry 2's file exists with a future write time.
            for (int i = 0; i < 100 && !(File.Exists(second) && File.GetLastWriteTime(second) > DateTime.Now); i++)
                Thread.Sleep(100);
            // A preloaded file is marked by a write time more than two days ahead.
            Assert.True(File.GetLastWriteTime(预载页面.转换成本地路径(chapters[1]["Url"])) > DateTime.Now.AddDays(2));
            Assert.True(File.GetLastWriteTime(second) > DateTime.Now.AddDays(2));
            Assert.False(File.Exists(预载页面.转换成本地路径(chapters[0]["Url"])));
            Assert.False(File.Exists(预载页面.转换成本地路径(chapters[3]["Url"])));

            site.Stop();
            // With the site stopped, the page can only come from the local cache.
            Assert.Contains("半山腰的松树下坐着一位白发老人", HTML处理器.下载页面(chapters[1]["Url"], null));
        }
    }
}
