using System.IO;
using FlashCollecter;
using WebSite;
using Xunit;

namespace ConsoleApplication1.Tests
{
    /// <summary>get, post and download through Program.Main.</summary>
    public class CommandTests : TestBase
    {
        [Fact]
        public void GetPrintsTheBody()
        {
            string output;
            Assert.Equal(0, Run(out output, "get", Url + "/intro.html"));
            Assert.StartsWith("<html>", output);
            Assert.Contains("一个少年走进深山", output);

            Site site;
            string closed = StartSite(out site);
            site.Stop();
            Run(out output, "get", closed + "/intro.html");
            Assert.Equal("", output.Trim());
        }

        [Fact]
        public void PostSendsTheQueryAsTheForm()
        {
            string output;
            Assert.Equal(0, Run(out output, "post", Url + "/echo?name=abc&page=2"));
            Assert.Contains("HTTP/1.1 200", output);
            Assert.Contains("form: name=abc&page=2", output);
        }

        [Fact]
        public void DownloadInPiecesWritesTheServedFile()
        {
            string output;
            Assert.Equal(0, Run(out output, "download", Url + "/book/4.html", "4.html", "3"));
            Assert.Equal(File.ReadAllBytes(Path.Combine(System.AppDomain.CurrentDomain.BaseDirectory, "site", "book", "4.html")), File.ReadAllBytes("4.html"));
        }

        [Fact]
        public void DownloadOfAMissingPathWritesNoFile()
        {
            string output;
            Assert.Equal(1, Run(out output, "download", Url + "/book/none.html", "none.html", "3"));
            Assert.Contains("404", output);
            Assert.False(File.Exists("none.html"));
        }

        [Fact]
        public void APieceWhoseStreamEndsEarlyFails()
        {
            DownloadPiece piece = new DownloadPiece();
            piece.Url = Url + "/book/1.html";
            piece.结束读取位置 = 9999;
            piece.要读取字节长度 = 10000;
            piece.文件分块 = new byte[10000];
            Assert.Throws<IOException>(() => piece.下载文件指定位置的byte());
        }

        [Fact]
        public void NoCommandPrintsTheUsage()
        {
            string output;
            Assert.Equal(1, Run(out output));
            Assert.Contains("chapter LISTURL RULES INDEX", output);
        }
    }
}
