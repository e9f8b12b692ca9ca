using System;
using System.Collections.Generic;
using System.Text;
using CommonCollection;
using FlashCollecter;
using NovelReader;
using SiteThiefWeb;

namespace ConsoleApplication1
{
    /// <summary>
    /// The start: one command a job.
    /// </summary>
    public class Program
    {
        const string 用法 = @"用法:
  get URL
  post URL                          (the query is the form)
  download URL FILE [PIECES]
  page URL TEMPLATE RULES [JUMPRULES]
  shelf add URL NAME | shelf update URL NAME | shelf delete URL | shelf list
  chapter LISTURL RULES INDEX";

        public static int Main(string[] args)
        {
            if (Console.OutputEncoding.CodePage != Encoding.UTF8.CodePage)
                Console.OutputEncoding = new UTF8Encoding(false);
            try
            {
                return 运行(args);
            }
            catch (Exception e)
            {
                Console.WriteLine(e.Message);
                return 1;
            }
        }

        static int 运行(string[] args)
        {
            string 命令 = args.Length > 0 ? args[0] : "";
            if (命令 == "get" && args.Length == 2)
                Console.WriteLine(WebToolkit.Get(args[1], Encoding.UTF8));
            else if (命令 == "post" && args.Length == 2)
                Console.WriteLine(WebToolkit.Post(args[1], Encoding.UTF8));
            else if (命令 == "download" && (args.Length == 3 || args.Length == 4))
                return 下载(args[1], args[2], args.Length == 4 ? int.Parse(args[3]) : 1);
            else if (命令 == "page" && (args.Length == 4 || args.Length == 5))
                Console.WriteLine(生成页面(args));
            else if (命令 == "shelf" && args.Length > 1)
                return 书架(args);
            else if (命令 == "chapter" && args.Length == 4)
                读章节(args[1], args[2], int.Parse(args[3]));
            else
            {
                Console.WriteLine(用法);
                return 1;
            }
            return 0;
        }

        static int 下载(string url, string 文件名, int 分块数量)
        {
            if (FlashDownloader.下载(url, 文件名, 分块数量))
            {
                Console.WriteLine("下载完成: " + 文件名);
                return 0;
            }
            Console.WriteLine("下载失败,没有写入文件: " + 文件名);
            return 1;
        }

        static string 生成页面(string[] args)
        {
            HTML处理器 处理器 = new HTML处理器();
            处理器.模版文件名 = args[2];
            处理器.采集规则类列表 = 采集规则类.读取采集规则配置文件(args[3]);
            if (args.Length == 5)
            {
                List<采集规则类> 跳转规则 = 采集规则类.读取采集规则配置文件(args[4]);
                处理器.跳转链接_采集规则 = 跳转规则.Count > 0 ? 跳转规则[0] : null;
            }
            return 处理器.GetHtml(args[1]);
        }

        static int 书架(string[] args)
        {
            BookShelf shelf = new BookShelf();
            string 操作 = args[1];
            if (操作 == "add" && args.Length == 4)
                shelf.AddBook(new BookData { Url = args[2], Name = args[3] });
            else if (操作 == "update" && args.Length == 4)
                shelf.UpdateBook(new BookData { Url = args[2], Name = args[3] });
            else if (操作 == "delete" && args.Length == 3)
                shelf.DeleteBook(args[2]);
            else if (操作 == "list" && args.Length == 2)
            {
                foreach (BookData book in shelf.BookList)
                    Console.WriteLine(book.Url + "\t" + book.Name);
            }
            else
            {
                Console.WriteLine(用法);
                return 1;
            }
            return 0;
        }

        /// <summary>
        /// Prints chapter INDEX of the list without the text it shares with its neighbours, then
        /// preloads the next chapters while waiting for Enter.
        /// </summary>
        static void 读章节(string 列表Url, string 规则, int 位置)
        {
            string 列表html = HTML处理器.下载页面(列表Url, null);
            Html信息容器 容器 = Extracter.Extract(列表html, 采集规则类.读取采集规则配置文件(规则));
            List<Dictionary<string, string>> 列表 = new List<Dictionary<string, string>>();
            foreach (List<匹配结果类> 项 in 容器.匹配结果列表列表[0])
            {
                Dictionary<string, string> 章节 = new Dictionary<string, string>();
                foreach (匹配结果类 结果 in 项)
                    章节[结果.匹配别名] = 结果.匹配结果内容;
                列表.Add(章节);
            }
            Dictionary<string, string>[] 章节列表 = 列表.ToArray();

            const int 三天 = 60 * 60 * 24 * 3;
            string url = 章节列表[位置]["Url"];
            string html = HTML处理器.下载页面(url, null, 三天);
            List<string> 干扰文本列表 = HTML处理器.Get在缓存网页中找出干扰文本列表(章节列表, 位置);
            Console.WriteLine(MatchContent.GetContent(url, html, 干扰文本列表));

            HTML处理器.预载网页调用(章节列表, 位置, 3);
            Console.WriteLine("预载后面的章节中,按回车键结束。");
            Console.ReadLine();
        }
    }
}
