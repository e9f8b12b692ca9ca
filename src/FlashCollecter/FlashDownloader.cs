using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Threading;

namespace FlashCollecter
{
    /// <summary>
    /// Downloads a file in byte ranges, one DownloadPiece and thread each, and writes the pieces in
    /// order.
    /// </summary>
    public class FlashDownloader
    {
        /// <summary>
        /// False, and no file written, when a piece timed out.
        /// </summary>
        public static bool 下载(string url, string 文件名, int 分块数量)
        {
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);
            request.Method = "HEAD";
            int 文件长度;
            using (HttpWebResponse response = (HttpWebResponse)request.GetResponse())
            {
                文件长度 = (int)response.ContentLength;
            }

            List<DownloadPiece> 分块列表 = new List<DownloadPiece>();
            int 分块长度 = (文件长度 + 分块数量 - 1) / 分块数量;
            for (int 开始 = 0; 开始 < 文件长度; 开始 += 分块长度)
            {
                DownloadPiece 分块 = new DownloadPiece();
                分块.Url = url;
                分块.开始读取位置 = 开始;
                分块.结束读取位置 = Math.Min(开始 + 分块长度, 文件长度) - 1;
                分块.要读取字节长度 = 分块.结束读取位置 - 开始 + 1;
                分块.线程对象 = new Thread(分块.开始下载);
                分块.线程对象.Start();
                分块列表.Add(分块);
            }
            foreach (DownloadPiece 分块 in 分块列表)
            {
                分块.线程对象.Join();
            }
            if (分块列表.Exists(delegate(DownloadPiece 分块) { return 分块.下载超时; }))
                return false;

            using (FileStream fs = File.Create(文件名))
            {
                foreach (DownloadPiece 分块 in 分块列表)
                {
                    fs.Write(分块.文件分块, 0, 分块.文件分块.Length);
                }
            }
            return true;
        }
    }
}
