/*
 * Downloads one HTTP byte range of a URL into a byte array. The caller sets Url, the start and end
 * positions and the byte count, then calls 开始下载. That method sizes the array and makes up to two
 * attempts. Each attempt asks for the range from the first byte not yet saved, so a retry resumes
 * instead of starting over.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Net;
using System.IO;
namespace FlashCollecter
{
    public class DownloadPiece
    {

        public bool Is下载完成 = false;
        public bool 下载超时 = false;
        public Thread 线程对象;
        public string Url;
        public int 开始读取位置;
        public int 结束读取位置;
        public int 要读取字节长度;
        public byte[] 文件分块;
        private int 保存的块的索引位置;
        internal void 开始下载()
        {
            Is下载完成 = false;
            文件分块 = new byte[要读取字节长度];
            保存的块的索引位置 = 0;
            // i starts at 1. A first failure sleeps one second and retries with i at 0; a second
            // failure makes i -1 and sets 下载超时, so there are two attempts in all.
            for (int i = 1; true; i--)
            {
                if (i < 0)
                {
                    下载超时 = true;
                    break;
                }
                try
                {
                    下载文件指定位置的byte();
                    Is下载完成 = true;
                }
                catch (Exception e)
                {
                    Console.WriteLine(e.Message);
                    Thread.Sleep(1000);
                    continue;
                }
                break;
            }
        }
        public void 下载文件指定位置的byte()
        {            
            
            HttpWebRequest httpWebRequest = (HttpWebRequest)WebRequest.Create(Url);
            httpWebRequest.ServicePoint.Expect100Continue = false; 
            // AddRange gives inclusive bounds: start 0 and end 1023 ask for bytes 0 to 1023, and
            // after 500 saved bytes a retry asks for 500 to 1023.
            httpWebRequest.AddRange(开始读取位置 + 保存的块的索引位置, 结束读取位置);
            HttpWebResponse httpWebResponse = (HttpWebResponse)httpWebRequest.GetResponse();
            Stream webStream = httpWebResponse.GetResponseStream();
            try
            {
                int statuscode = (int)httpWebResponse.StatusCode;
                // Only 206 Partial Content is read; any other status fails this attempt, as does a
                // stream that ends before the range is read.
                if (statuscode == 206)
                {
                    int buflength = 4096;
                    int readLen = 0;
                    while (true)
                    {
                        // Capping each read at the bytes still wanted keeps Read from writing past
                        // the end of 文件分块.
                        if (要读取字节长度 < buflength)
                        {
                            buflength = 要读取字节长度;
                        }
                        readLen = webStream.Read(文件分块, 保存的块的索引位置, buflength);
                        保存的块的索引位置 += readLen;
                        要读取字节长度 -= readLen;
                        if (!(readLen > 0 && 要读取字节长度 != 0))
                        { break; }
                    }
                    if (要读取字节长度 != 0)
                    { throw new IOException("数据流提前结束,还差 " + 要读取字节长度 + " 字节"); }
                }
                else
                { throw new WebException("服务器没有返回分块,状态码 " + statuscode); }
            }
            finally
            {
                webStream.Close();
                httpWebResponse.Close();
            }
        }
    }
}
