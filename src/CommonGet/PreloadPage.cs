using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using NovelReader;

namespace CommonGet
{
    /// <summary>
    /// The page cache under Cache\ of the working directory, and the preloading of the chapters
    /// after the one being read.
    /// </summary>
    public class 预载页面
    {
        public Dictionary<string, string>[] 章节列表;
        public int UseingPosition;
        public int CacheCount;
        public int FileOvertime_Second;

        /// <summary>
        /// One file a URL, named by the MD5 of the URL.
        /// </summary>
        public static string 转换成本地路径(string url)
        {
            byte[] hash = MD5.Create().ComputeHash(Encoding.UTF8.GetBytes(url));
            return Path.Combine(Path.Combine(Directory.GetCurrentDirectory(), "Cache"), BitConverter.ToString(hash).Replace("-", "") + ".html");
        }

        /// <summary>
        /// The file's write time is set to now plus 缓存时间 seconds: it is the expiry stamp.
        /// </summary>
        public static void 保存HTML文件(string path, string html, int 缓存时间)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllText(path, html, Encoding.UTF8);
            File.SetLastWriteTime(path, DateTime.Now.AddSeconds(缓存时间));
        }

        /// <summary>
        /// Fetches and caches the CacheCount chapters after UseingPosition that are not freshly
        /// cached; a chapter that fails is skipped.
        /// </summary>
        public void 异步预载章节列表网页在本地()
        {
            for (int i = UseingPosition + 1; i < 章节列表.Length && i <= UseingPosition + CacheCount; i++)
            {
                string url = 章节列表[i]["Url"].Trim();
                string path = 转换成本地路径(url);
                if (File.Exists(path) && File.GetLastWriteTime(path) > DateTime.Now)
                    continue;
                try
                {
                    HTML处理器.下载页面(url, null, FileOvertime_Second);
                }
                catch (Exception)
                {
                }
            }
        }
    }
}
