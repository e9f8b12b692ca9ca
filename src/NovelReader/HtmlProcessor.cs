/*
 * Fetches web pages for a novel reader, either from a file cache on disk or over HTTP, and turns
 * them into output HTML. GetHtml loads a template, gets the page through 下载页面, extracts fields
 * with the rule list and fills the template. 下载页面 may follow one link matched by a rule, then
 * rewrites relative links to absolute ones. A second path, Fix下载网页, runs 下载Html on worker threads;
 * each HTML处理器 instance keeps its own request, response, status and html in fields that the
 * polling thread reads. Static helpers also preload chapter pages in the background and compare
 * neighbouring cached chapters to find repeated interference text.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Net;
using System.IO;
using System.IO.Compression;
using System.Threading;
using CommonGet;
using System.Web.Security;
using System.Windows.Forms;
using SiteThiefWeb;
using CommonCollection;
namespace NovelReader
{
    /// <summary>
    /// 生成HTML的辅助类
    /// </summary>
    public class HTML处理器
    {
        public string URL匹配正则;
        public string 模版文件名;
        /// <summary>
        /// Optional rule; when set, 下载页面 looks in the first page for a link to follow and returns
        /// that page instead.
        /// </summary>
        public 采集规则类 跳转链接_采集规则;

        /// <summary>
        /// 生成HTML
        /// </summary>
        /// <param name="url">需要生成的HTML页面的地质</param>
        /// <returns></returns>
        public string GetHtml(string url)
        {
            // The template is read before the download, so a missing template file throws before
            // any network request is made.
            string html = 取模版html(模版文件名);

            string html2 = 下载页面(url, 跳转链接_采集规则);

            // Fields are pulled with the rules in 采集规则类列表, which callers fill before calling
            // GetHtml.
            Html信息容器 html信息容器 = Extracter.Extract(html2, 采集规则类列表);

            return Templater.GetHtml(html信息容器, html);
        }

        public static string 取模版html(string 模版文件名)
        {
            // The path is the working directory plus \Template\ plus the name, e.g.
            // C:\app\Template\book.htm, so it depends on Environment.CurrentDirectory at call
            // time.
            return System.IO.File.ReadAllText(Environment.CurrentDirectory + "\\Template\\" + 模版文件名, Encoding.UTF8);
        }

        /// <summary>
        /// 下载页面
        /// </summary>
        public static string 下载页面(string url, 采集规则类 跳转链接_采集规则)
        {
            // url2 tracks the address of the page actually returned, so the relative links at the
            // end are resolved against the redirect target when one was followed.
            string url2 = url;

            //下载index页面
            string html = "";

            //看看本地缓存中是否存在，如果存在，从本地加载，如果不存在，则从远程下载
            string strFromLocalCache = 从本地缓存中取HTML(url);

            // On a cache hit the redirect rule is not applied; the cached text for url is used as
            // is.
            if (strFromLocalCache == null)
            {
                网页类 html2 = WebHttp.获取HTMLobjWithIE(url);
                // Any status other than 200 throws, and the second fetch below keeps the same
                // rule.
                if (html2.RedirectStatusCode == 200)
                {
                    html = html2.Html;

                    if (跳转链接_采集规则 != null)
                    {
                        匹配结果类 m = Matcher.MatchOne(html, 跳转链接_采集规则);
                        // An empty match means there is no link to follow, and the first page is
                        // kept.
                        if (m.匹配结果内容.Length > 0)
                        {
                            // The redirect target is used as found, since paths and queries can be
                            // case-sensitive.
                            string url3 = m.匹配结果内容;

                            //再看看本地缓存中是否存在，如果存在，从本地加载，如果不存在，则从远程下载
                            strFromLocalCache = 从本地缓存中取HTML(url3);
                            // A cache hit for the redirect target is used in place of the first page.
                            if (strFromLocalCache == null)
                            {
                                html2 = WebHttp.获取HTMLobjWithIE(url3);
                                if (html2.RedirectStatusCode == 200)
                                {
                                    html = html2.Html;
                                    url2 = url3;
                                }
                                else
                                {
                                    throw new Exception("发生跳转，但是再次欲请求的网页出错！");
                                }
                            }
                            else
                            {
                                html = strFromLocalCache;
                                url2 = url3;
                            }
                        }
                    }
                    
                }
                else
                {
                    throw new Exception("请求的网页出错！");
                }
            }
            else
            {
                html = strFromLocalCache;
            }

            // Quotes are repaired first. Then directory-relative links are made absolute against
            // the page's folder, and root-relative links against the site root, both taken from
            // url2.
            html = 网页类.修复HTML的引号(html);
            html = 网页类.HTML相对目录转换成绝对地址(html, URL类.GetUrl当前目录(url2));
            html = 网页类.HTML相对首页转换成绝对地址(html, URL类.GetUrl根目录(url2));
            return html;
        }

        /// <summary>
        /// 下载页面
        /// </summary>
        public static string 下载页面(string url, 采集规则类 跳转链接_采集规则, int 缓存时间)
        {
            //下载index页面
            string html = 下载页面(url, 跳转链接_采集规则);
            //把index页面保存到本地文件
            预载页面.保存HTML文件(预载页面.转换成本地路径(url), html, 缓存时间);

            // The file is saved under the path of the requested url even when a redirect was
            // followed, so the saved content is keyed by the original address; 缓存时间 is passed
            // through unchanged.
            return html;
        }


        #region 以下两对下载方法已经过优化，把它修改为异步多线程方法
        /// <summary>
        /// Requires the url field to be set. This instance never downloads itself; it only starts
        /// separate HTML处理器 workers that do.
        /// </summary>
        public string Fix下载网页()
        {
            // Raises the process-wide per-host connection limit, so parallel workers are not
            // queued behind one another.
            System.Net.ServicePointManager.DefaultConnectionLimit = 255;
            if (url == null)
            {
                return null;
            }

            //否则下载网页信息
            string html = null;
            //设置启动线程的时间
            double 间隔毫秒 = 2000;
            // Set to now, so the first worker can start almost at once; each later start waits
            // 间隔毫秒 (2000 ms) after the previous one.
            DateTime 下次开始日期 = DateTime.Now;

            //正在下载的线程数量
            int 下载线程数量 = 1;

            //正在下载的线程
            List<Thread> 线程列表 = new List<Thread>();
            List<HTML处理器> 处理器列表 = new List<HTML处理器>();

            // Polls every 100 ms until any worker reports status 200 with a non-null html, or until
            // every worker has ended without one; then null is returned.
            while (true)
            {
                // With 下载线程数量 at 1, this becomes true once that single worker has been started and
                // its thread is no longer alive.
                bool 都已结束 = 处理器列表.Count == 下载线程数量 && !线程列表.Exists(delegate(Thread t) { return t.IsAlive; });
                //判断有没有正确下载的结果
                foreach (HTML处理器 w in 处理器列表)
                {
                    if (w.StatusCode == 200)
                    {
                        html = w.html;
                    }
                }

                if (html != null || 都已结束)
                {
                    break;
                }

                //判断是否达大下次启动线程的日期和线程数
                TimeSpan ts = (DateTime.Now).Subtract(下次开始日期);
                // Example: 下载线程数量 is 1, so after one worker starts, the count check blocks any
                // more however long the wait lasts; a count of 3 would start workers at about 0 s,
                // 2 s and 4 s.
                if (ts.TotalSeconds > 0 && 处理器列表.Count < 下载线程数量)
                {
                    //更新下次启动的日期
                    下次开始日期 = DateTime.Now.AddMilliseconds(间隔毫秒);

                    HTML处理器 处理器1 = new HTML处理器();
                    // Each worker gets its own HTML处理器, so its request, response, StatusCode and
                    // html fields are not shared with other workers.
                    处理器1.url = url;

                    Thread 线程1 = new Thread(处理器1.下载Html);
                    // Background threads do not keep the process alive if the caller exits while a
                    // download hangs.
                    线程1.IsBackground = true;
                    线程1.Start();

                    处理器列表.Add(处理器1);
                    线程列表.Add(线程1);
                }

                Thread.Sleep(100);
            }

            //放弃终止下载
            for (int i = 0; i < 线程列表.Count; i++)
            {
                // Workers still running after the loop ends are aborted; exceptions thrown by
                // Abort are ignored.
                if (线程列表[i].IsAlive)
                {
                    try
                    {
                        线程列表[i].Abort();
                    }
                    catch { }
                }
            }

            处理器列表 = null;
            线程列表 = null;

            return html;
        }


        /// <summary> 远程下载Html </summary>
        private void 下载Html()
        {
            // The trimmed, scheme-prefixed address is written back to the field.
            url = TrimUrl(url);

            myRequest = (HttpWebRequest)WebRequest.Create(url);
            // Expect100Continue false skips the 100-Continue handshake; ConnectionLimit applies to
            // this host's service point.
            myRequest.ServicePoint.Expect100Continue = false;
            myRequest.ServicePoint.ConnectionLimit = 100;

            // HttpWebRequest follows redirects itself, so StatusCode reflects the final response.
            myRequest.AllowAutoRedirect = true;

            try
            {
                // Error statuses such as 404 make GetResponse throw a WebException, which lands in
                // the catch and sets -1.
                myResponse = (HttpWebResponse)myRequest.GetResponse();
                StatusCode = (int)myResponse.StatusCode;
                // A non-200 response returns at once; finally closes the connection.
                if (StatusCode != 200) return;

                responseStream = GetStream(myResponse);

                // Non-HTML content leaves html null even with status 200, and the polling loop
                // does not accept that as a result.
                if (myResponse.ContentType.ToLower().Contains("text/html"))
                {
                    html = ReturnHtmlStringFromStream(myResponse, responseStream);
                }
            }
            catch (Exception)
            {
                // Status -1 marks a failed download (transport or decoding) so the polling loop
                // does not treat it as success.
                StatusCode = -1;
            }
            finally
            {
                关闭连接();
            }
        }

        //关闭连接
        private void 关闭连接()
        {
            // Each resource is closed in its own try so a failure on one does not skip the others;
            // a field is set to null only after its close succeeds.
            if (responseStream != null)
            {
                try
                {
                    responseStream.Close();
                    responseStream = null;
                }
                catch { }
            }

            if (myResponse != null)
            {
                try
                {
                    myResponse.Close();
                    myResponse = null;
                }
                catch { }
            }

            if (myRequest != null)
            {
                try
                {
                    myRequest.Abort();
                    myRequest = null;
                }
                catch { }
            }
        }
        #endregion

        public static string GetHtml2(string url)
        {
            // Standalone fetch with no cache, decompression or charset detection; the body is
            // always read as UTF-8.
            System.Net.HttpWebRequest request = (HttpWebRequest)System.Net.WebRequest.Create(url);
            request.Accept = "*/*";
            request.UserAgent = "Mozilla/5.0 (Windows; U; Windows NT 5.1; zh-CN; Windows ME) Opera 8.52";
            try
            {
                System.Net.WebResponse response = request.GetResponse();
                Stream stream = response.GetResponseStream();
                StreamReader reader = new StreamReader(stream, Encoding.UTF8);
                string htmlText = reader.ReadToEnd();
                reader.Close();
                stream.Close();
                response.Close();
                return htmlText ;
            }
            catch (Exception)
            {
                // Any failure returns this fixed text instead of throwing, so callers must compare
                // against it to detect an error.
                return "下载失败！";
            }
        }

        private System.Net.HttpWebRequest myRequest = null;
        private System.Net.HttpWebResponse myResponse = null;
        private System.IO.Stream responseStream = null;
        public List<采集规则类> 采集规则类列表 = new List<采集规则类>();
        public string url = null;
        public int StatusCode = 0;
        public string html = null;
        public double 下载用时 = 0;

        /// <summary>
        /// 修改字符串中URL格式
        /// </summary>
        /// <param name="url">原（待修改）字符串</param>
        /// <returns>修改后的字符串</returns>
        private static string TrimUrl(string url)
        {
            url = url.Trim();
            if (url.IndexOf("http://", 0) != 0 && url.IndexOf("https://", 0) != 0)
              url = String.Format("http://{0}", url);
            return url;
        }

        /// <summary>
        /// 获取网页解压缩的数据流
        /// </summary>
        /// <param name="myResponse">响应对象引用</param>
        /// <returns>数据流</returns>
        private Stream GetStream(System.Net.HttpWebResponse myResponse)
        {
            // ContentEncoding is compared case-insensitively; any value other than gzip or deflate
            // returns the raw stream.
            if (myResponse.ContentEncoding.ToLower() == "gzip")//如果使用了GZip则先解压
                return new GZipStream(myResponse.GetResponseStream(), CompressionMode.Decompress);
            else if (myResponse.ContentEncoding.ToLower() == "deflate")//如果使用了deflate解压
                return new DeflateStream(myResponse.GetResponseStream(), CompressionMode.Decompress);
            return myResponse.GetResponseStream();
        }

        /// <summary>
        /// 返回Html文件流对象中的数据字符串
        /// </summary>
        /// <param name="myResponse">网络请求回应对象</param>
        /// <param name="responseStream">数据流对象</param>
        /// <returns>静态html文件</returns>
        private string ReturnHtmlStringFromStream(System.Net.HttpWebResponse myResponse, Stream responseStream)
        {
            // A header charset of iso-8859-1 is treated as unspecified; e.g. 'ISO-8859-1' lowers
            // to 'iso-8859-1' and becomes 'utf-8'.
            string characterSet = myResponse.CharacterSet.ToLower();//获取网页编码
            if (characterSet == "iso-8859-1")//如果没有指定编码默认使用utf-8
                characterSet = "utf-8";
            byte[] data = GetByte(responseStream);

            string bomType = IdentifyEncoding.EncodingReadingWithlinkche.EncodingInfo(data);
            // Only when byte sniffing reports plain ASCII is the header charset trusted; big5
            // pages instead read the charset declared inside the HTML, or keep big5 without one.
            if (bomType == "ASCII")
            {
                if (characterSet.ToLower().Contains("big5"))
                {
                    bomType = 取Html文本中的编码名(data) ?? characterSet;
                }
                else
                {
                    bomType = characterSet;
                }
            }

            // An unknown encoding name throws here; inside 下载Html that exception sets StatusCode
            // to -1.
            Encoding encoding = Encoding.GetEncoding(bomType);
            string strHtml = encoding.GetString(data);
            return strHtml;
        }

        /// <summary>
        /// 对数据流
        /// </summary>
        /// <param name="stream">服务器请求的数据流</param>
        /// <returns>二进制字节流</returns>
        private byte[] GetByte(Stream stream)
        {
            // Reads one byte at a time until end of stream (-1), so the whole body is held in
            // memory, decompressed when GetStream wrapped it.
            List<byte> lists = new List<byte>();
            while (true)
            {
                int by = stream.ReadByte();
                if (by == -1) break;
                lists.Add((byte)by);
            }
            return lists.ToArray();
        }

        private string 取Html文本中的编码名(Byte[] data)
        {
            // The bytes are decoded as big5 only to search the text for a charset declaration.
            Encoding big5 = Encoding.GetEncoding("big5");
            string strHtml = big5.GetString(data);
            int charsetIndex = strHtml.IndexOf("charset=");

            string charset = null;
            // A match at index 0 is treated as absent. Example: '...charset=gb2312">' skips the 8
            // characters of 'charset=' and stops at the quote, giving 'gb2312'.
            if (charsetIndex > 0)
            {
                charsetIndex += 8;
                int charsetEndIndex = strHtml.IndexOfAny(new char[] { ' ', '"', ';', '>', '\''}, charsetIndex);
                charset = strHtml.Substring(charsetIndex, charsetEndIndex - charsetIndex);
            }
            return charset;
        }

         /// <summary>
        /// 从本地缓存中取页面的HTML
        /// </summary>
        /// <param name="url"></param>
        /// <returns>返回HTML。没有就返回null</returns>
        private static string 从本地缓存中取HTML(string url)
        {
            // The path mapping is shared with 预载页面, so pages saved by the three-argument 下载页面 or
            // by the preload thread are found here.
            string 文件路径 = 预载页面.转换成本地路径(url);

            if (System.IO.File.Exists(文件路径))
            {
                System.IO.FileInfo fi = new System.IO.FileInfo(文件路径);
                // A file counts as fresh only while its last-write time lies in the future; once
                // that moment passes, null is returned and callers download again.
                TimeSpan ts = fi.LastWriteTime.Subtract(DateTime.Now);
                if (ts.TotalSeconds > 0)
                {
                    return System.IO.File.ReadAllText(文件路径, Encoding.UTF8);
                }
            }
            return null;
        }

        #region


        /// <summary>
        /// 异步预载章节列表网页在本地
        /// </summary>
        public static void 预载网页调用(Dictionary<string, string>[] 章节列表, int UseingPosition, int CacheCount)
        {
            // Returns at once; the preload runs on a background thread that does not keep the
            // process alive.
            预载页面 预载类 = new 预载页面();
            预载类.章节列表 = 章节列表;
            预载类.UseingPosition = UseingPosition;
            预载类.CacheCount = CacheCount;

            预载类.FileOvertime_Second = 60 * 60 * 24 * 3;//缓存过期时间3天

            Thread 缓存下载线程 = new Thread(预载类.异步预载章节列表网页在本地);

            缓存下载线程.IsBackground = true;
            缓存下载线程.Start();
        }


        /// <summary>
        /// 在缓存网页中找出干扰文本列表
        /// </summary>
        /// <param name="章节列表"></param>
        /// <param name="UseingPosition"></param>
        /// <returns></returns>
        internal static List<string> Get在缓存网页中找出干扰文本列表(Dictionary<string, string>[] 章节列表, int UseingPosition)
        {
            // Text blocks shared by the current chapter and a neighbour are taken as interference
            // text. The result is the union of blocks common to current and next and to current
            // and previous, without duplicates.
            List<string> 干扰文本列表 = new List<string>();

            string[] Content1 = null;
            string[] Content2 = null;
            string[] Content3 = null;

            string ContentText = "";

            int UseingPosition2 = UseingPosition;//使用中的章节下标
            // UseingPosition must be a valid index, and each entry needs a 'Url' key. The current
            // chapter is read only from disk with no freshness check; if it is absent, Content1
            // stays null and every comparison returns an empty list.
            string url = 章节列表[UseingPosition2]["Url"].Trim();
            string FilePath = 预载页面.转换成本地路径(url);
            //如果存在返回，取本地缓存
            if (System.IO.File.Exists(FilePath))
            {
                ContentText = System.IO.File.ReadAllText(FilePath);
                Content1 = MatchContent.GetSplitContentList(url, ContentText);
            }

            UseingPosition2 = UseingPosition + 1;
            if (UseingPosition2 < 章节列表.Length)
            {
                //获取当前章节的下一章
                url = 章节列表[UseingPosition2]["Url"].Trim();
                FilePath = 预载页面.转换成本地路径(url);

                // Neighbours missing from disk are downloaded without a redirect rule and saved
                // with a cache time of 259200 seconds, so this call can block on the network.
                if (System.IO.File.Exists(FilePath))
                {
                    ContentText = System.IO.File.ReadAllText(FilePath);
                }
                else
                {
                    ContentText = 下载页面(url, null, 60 * 60 * 24 * 3);
                }
                Content2 = MatchContent.GetSplitContentList(url, ContentText);

                干扰文本列表 = 取两列表相同的部份(Content1, Content2);
            }

            // Matches from the previous chapter are appended only when the next chapter has not
            // already produced them.
            UseingPosition2 = UseingPosition - 1;
            if (UseingPosition2 >= 0)
            { 
                //获取当前章节的上一章
                url = 章节列表[UseingPosition2]["Url"].Trim();
                FilePath = 预载页面.转换成本地路径(url);

                if (System.IO.File.Exists(FilePath))
                {
                    ContentText = System.IO.File.ReadAllText(FilePath);
                }
                else
                {
                    ContentText = 下载页面(url, null, 60 * 60 * 24 * 3);
                }
                Content3 = MatchContent.GetSplitContentList(url, ContentText);
                List<string> ts = 取两列表相同的部份(Content1, Content3);

                foreach (string t in ts)
                {
                    if (判断不重复(干扰文本列表, t))
                    {
                        干扰文本列表.Add(t);
                    }
                }
            }
            return 干扰文本列表;
        }

        //找出两个列表相同的部份
        private static List<string> 取两列表相同的部份(string[] 列表1, string[] 列表2)
        {
            List<string> 两列表相同的部份 = new List<string>();
            // A null list gives an empty result, never null.
            if (列表1 == null || 列表2 == null)
            {
                return 两列表相同的部份;
            }

            // Both sides are trimmed before comparing, and order follows 列表2. Example: 列表1 {' ad
            // ', 'x'} and 列表2 {'ad', 'y', 'ad'} give ['ad'].
            foreach (string Content2 in 列表2)
            {
                string Content22 = Content2.Trim();
                foreach (string Content1 in 列表1)
                {
                    if (Content1.Trim() == Content22)
                    {
                        if (判断不重复(两列表相同的部份, Content22))
                        {
                            两列表相同的部份.Add(Content2.Trim());
                        }
                    }
                }
            }

            return 两列表相同的部份;
        }

        /// <summary>
        /// 判断新加的文本内容在老的数组中不存在
        /// </summary>
        /// <param name="Response干扰文本列表">老的数组</param>
        /// <param name="Content2">新加的文本</param>
        /// <returns></returns>
        private static bool 判断不重复(List<string> Response干扰文本列表, string Content2)
        {
            // Linear ordinal comparison; true means Content2 is absent, so each check costs time
            // proportional to the list length.
            for (int i = 0; i < Response干扰文本列表.Count; i++)
            {
                if (Response干扰文本列表[i] == Content2)
                {
                    return false;
                }
            }
            return true;
        }

        #endregion
    }
}
