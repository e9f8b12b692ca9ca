/*
 * Sends hand-built HTTP/1.1 requests over a raw TCP socket and returns the reply as text. ParseURL
 * splits the URL into host, port, path and query. Get or Post formats a request from those parts,
 * and GetResponse connects, sends it and reads until the server closes. Get keeps only the text
 * after the blank line that ends the headers.
 */
using System.Net.Sockets;
using System.Text;

namespace ConsoleApplication1
{
    class WebToolkit
    {

        //分析URL
        private static UrlInfo ParseURL(string url)
        {
            UrlInfo URLData = new UrlInfo();
            string[] s = null;
            URLData.Host = "";
            URLData.Port = 80;
            URLData.File = "/";
            URLData.Body = "";
            int p = url.ToLower().IndexOf("http://");
            if (p != -1)
            {
                url = url.Substring(7);
                p = url.IndexOf("/");
                if (p == -1)
                {
                    URLData.Host = url;
                }
                else
                {
                    URLData.Host = url.Substring(0, p);
                    url = url.Substring(p);
                    p = URLData.Host.IndexOf(":");
                    if (p != -1)
                    {
                        s = URLData.Host.Split(':');
                        URLData.Host = s[0];
                        // A port that does not parse leaves Port at 0, since TryParse sets its
                        // output to 0 on failure.
                        int.TryParse(s[1], out URLData.Port);//端口赋值
                    }
                    p = url.IndexOf("?");
                    if (p == -1)
                    {
                        URLData.File = url;
                    }
                    else
                    {
                        s = url.Split('?');
                        URLData.File = s[0];
                        URLData.Body = s[1];
                    }
                }
            }
            return URLData;
        }

        private static string GetResponse(string host, int port, string body, Encoding encode)
        {
            string res = string.Empty;
            byte[] msg = System.Text.Encoding.ASCII.GetBytes(body);
            byte[] bytes = new byte[1024];
            int bytesLen = 0;
            Socket socket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
            // Any failure to connect, send or receive is swallowed, so the caller gets whatever
            // text arrived before it, possibly none.
            try
            {
                socket.Connect(host, port);
                if (socket.Connected)
                {
                    socket.Send(msg, msg.Length, SocketFlags.None);
                    // Receive returns 0 once the server closes the connection, which the
                    // Connection: close header asks for, so that ends the loop.
                    while ((bytesLen = socket.Receive(bytes, bytes.Length, SocketFlags.None)) > 0)
                    {
                        res += encode.GetString(bytes, 0, bytesLen);
                    }
                }
                socket.Close();
            }
            catch { }
            finally { if (socket != null) socket.Dispose(); }
            return res;
        }

        /// <summary>
        /// Get 响应
        /// </summary>
        /// <param name="url">响应URL</param>	
        /// <param name="encode">网页编码</param>		
        /// <returns></returns>
        public static string Get(string url, Encoding encode)
        {
            UrlInfo info = ParseURL(url);
            string body = string.Format("GET {0}?{1} HTTP/1.1\r\n"
                + "Accept: */*\r\nAccept-Language: zh-cn\r\n"
                + "User-Agent: Nozilla/4.0 (Compatible; "
                + "MSIE 6.0; Windows NT 5.1; .NET CLR 1.0.3705; .NET CLR 1.1.4322;)\r\n"
                + "Host: {2}:{3}\r\nConnection: Close\r\n\r\n", info.File, info.Body, info.Host, info.Port);//Get 头信息
            string res = GetResponse(info.Host, info.Port, body, encode); //获取源码
            //获取响应体文本; with no full response head, as when the connection failed, the body is empty
            int p = res.IndexOf("\r\n\r\n");
            res = p == -1 ? string.Empty : res.Substring(p + 4);
            return res;
        }


        public static string Post(string url, Encoding encode)
        {
            UrlInfo info = ParseURL(url);
            // The query part becomes the form body, with Content-Length set to its character
            // count; the whole reply is returned, headers included.
            string body = string.Format("POST {0} HTTP/1.1\r\n"
                + "Host: {1}:{2}\r\nContent-Length: {3}\r\n"
                + "Content-Type: application/x-www-form-urlencoded\r\n"
                + "Accept-Language: zh-cn\r\nConnection: close\r\n\r\n{4}", info.File, info.Host, info.Port, info.Body.Length, info.Body);
            return GetResponse(info.Host, info.Port, body, encode);
        }
        private struct UrlInfo
        {///Url信息
            public string Host;
            public int Port;
            public string File;
            public string Body;
        }
    }
}
