/*
 * Downloads a web page over HTTP and packs the result into a 网页类 object. The static 获取HTMLobj
 * makes a fresh WebHttp and calls GetHtmlInfo with redirects turned off. On a 301 or 302 it
 * follows the Location target itself a bounded number of times, recording both the first and the
 * final status. GetHtmlInfo and GetHtml share the same body handling: GetStream unwraps gzip or
 * deflate, GetByte reads the stream once into bytes, and ReturnHtmlStringFromStream picks an
 * encoding before decoding. Both record a success or error message in 网页访问状态, which 获取HTMLobj
 * copies onto its result.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Net;
using System.IO;
using System.IO.Compression;





namespace SiteThiefWeb
{
    /// <summary>
    /// Instances hold per-download state (url, 网页下载结果, 网页访问状态 and the redirect fields), while the
    /// static helpers create their own instance for each call.
    /// </summary>
    public class WebHttp
    {
        /// <summary>
        /// 返回当前网页数据，使用IE兼容的代理头
        /// </summary>
        /// <param name="url">URL</param>
        /// <returns>网页类</returns>
        public static 网页类 获取HTMLobjWithIE(string url)
        {
            // The Referer is set to the root of the requested URL, so the request looks as if it
            // came from that site's front page.
            linkche.Headers header = linkche.Headers.GetIEHeaders();
            header.Referer = URL类.GetUrl根目录(url);//将源地址根目录添加到头部来源
            //下载页面
            return 获取HTMLobj(url, header);
        }

        /// <summary>
        /// Reads the url field, so url must be set first; the result goes into 网页下载结果. The download
        /// runs through the static 获取HTMLobj on a separate instance, so this instance's 网页访问状态 is
        /// not updated.
        /// </summary>
        public void 获取HTMLobjWithIE()
        {
            linkche.Headers header = linkche.Headers.GetIEHeaders();
            header.Referer = URL类.GetUrl根目录(url);//将源地址根目录添加到头部来源
            //下载页面
            this.网页下载结果 = 获取HTMLobj(url, header);
        }

       
        /// <summary>
        /// 返回当前网页数据
        /// </summary>
        /// <param name="p_url">URL</param>
        /// <returns>网页类</returns>
        public static 网页类 获取HTMLobjWithGoogle(string p_url)
        {
            // Uses the same IE header set as 获取HTMLobjWithIE but leaves the Referer unset.
            linkche.Headers header = linkche.Headers.GetIEHeaders();           

            return 获取HTMLobj(p_url, header);
        }


        /// <summary>
        /// 返回当前网页数据
        /// </summary>
        /// <param name="p_url"></param>
        /// <param name="headers"></param>
        /// <returns></returns>
        public static 网页类 获取HTMLobj(string p_url, linkche.Headers headers)
        {
            // A fresh instance keeps AutoRedirect false, so 3xx answers come back to this method
            // rather than being followed inside the request.
            WebHttp webHttp = new WebHttp();                 

            网页类 HTMLobj = new 网页类(p_url);

            linkche.RetInfo info 
                =webHttp.GetHtmlInfo(p_url,headers);
            if(info.状态码==200)
            {
                HTMLobj.RedirectStatusCode = info.状态码;
                HTMLobj.OriginalStatusCode = info.状态码;
                HTMLobj.Html = info.Html;

            }else if(info.状态码==301 || info.状态码==302)
            {
                HTMLobj.OriginalStatusCode = info.状态码;
                int b=0;
                // b is tested before it is incremented, so the loop runs with b from 0 through 5:
                // at most six follow-up requests. It stops early once a reply is no longer 301 or
                // 302. OriginalStatusCode keeps the first 3xx and RedirectStatusCode gets the last
                // status.
                while(b++<=5  && (info.状态码==301 || info.状态码==302))
		        {
		            ///如果获取过程中出现301或者302访问错误的话就使用这个地址
                    //重新抓取网页,替换自动转向的网页
                    // 抓取实际的网页
                    info = webHttp.GetHtmlInfo(info.url, headers);
		        }
                HTMLobj.RedirectStatusCode = info.状态码;

                HTMLobj.Html = info.Html;
                
            }else
            {
                 // Any other value, including a WebException status stored by GetHtmlInfo, gives
                 // an empty page with that value in both status fields.
                 HTMLobj.RedirectStatusCode = info.状态码;
                HTMLobj.OriginalStatusCode = info.状态码;
                HTMLobj.Html = "";
            }

            HTMLobj.网页访问状态信息 = webHttp.网页访问状态;


            return HTMLobj;
            
        }

        /// <summary>
        /// These two fields and AutoRedirect are read and written only by GetHtml; -1 means no
        /// status has been recorded yet.
        /// </summary>
        int OriginalStatusCode = -1;//网页的初始访问状态-1为不存在,200为访问正常
        int RedirectStatusCode = -1;//网页的经过跳转后访问状态,-1为不存在

        /// <summary>
        /// 自动重定向
        /// </summary>
        bool AutoRedirect = false;

      

        /// <summary>
        /// 请求的URL
        /// </summary>
        public string url="";

        public 网页类 网页下载结果 = null;

        /// <summary>
        /// Holds "成功" after a successful request or the WebException message after a failure; it is
        /// overwritten by each request.
        /// </summary>
        string 网页访问状态 = null;

        /// <summary>
        /// 返回网页信息
        /// </summary>
        /// <param name="url"></param>
        /// <returns></returns>
        public linkche.RetInfo GetHtmlInfo(string url, linkche.Headers h)
        {
            linkche.RetInfo RetData = new linkche.RetInfo();
            url = TrimUrl(url);
               
            HttpWebRequest myRequest = null;
            HttpWebResponse myResponse = null;
            Stream responseStream = null;                

            myRequest = (HttpWebRequest)WebRequest.Create(url);
            // Stops the request from sending an Expect: 100-continue header and waiting for the
            // server's interim reply.
            myRequest.ServicePoint.Expect100Continue = false;
            //处理请求的报头部分
            linkche.Headers.SetHeaders(ref myRequest, h); 


            try
            {
                #region 处理响应 

                #region 确定是否自动重定

                // With redirects off, a 301 or 302 response is returned as is, so its Location
                // header can be read below.
                myRequest.AllowAutoRedirect = AutoRedirect;

                myResponse = (HttpWebResponse)myRequest.GetResponse();

                RetData.状态码 = (int)myResponse.StatusCode;                                

                if (myResponse.Headers["Location"] != null)
                {
                    //获取服务器重定向的目标URL
                    string NewLocation = myResponse.Headers["Location"];

                    ///如果这个URL是一个不包含有域名的URL的话
                    if (NewLocation.ToLower().Contains("http://") == false && NewLocation.ToLower().Contains("https://") == false)
                    {

                        // A leading slash means the target is relative to the site root: the slash
                        // is dropped and the root from URL类.GetUrl根目录 is prefixed. Otherwise the
                        // target is joined to the current directory of the requested URL.
                        int index = NewLocation.IndexOf("/");
                        if (index == 0)//以斜线开头的URL
                        {
                            NewLocation = URL类.去除首字符斜线(NewLocation);

                            //获取根目录URL
                            NewLocation = URL类.GetUrl根目录(url) + NewLocation;
                        }
                        else//一般处理
                        {
                            //获取当前目录                    
                            NewLocation = URL类.GetUrl当前目录(url) + NewLocation;
                        }
                    }
                    // RetData.url is only set when the response carries a Location header.
                    RetData.url = NewLocation;
                }

                #endregion

                responseStream = GetStream(myResponse);

                string html = "";
                // Responses that are not text/html keep an empty Html, but their status code is
                // still returned.
                if (myResponse.ContentType.ToLower().Contains("text/html"))
                {
                    html = ReturnHtmlStringFromStream(myResponse, responseStream);                    
                }
                RetData.Html = html;

                responseStream.Close();
                myResponse.Close();

               
                网页访问状态 = "成功";
                #endregion
            }
            catch (WebException e)
            {
                //处理异常情况
                RetData.状态码 = (int)e.Status;
                // The WebException status, not an HTTP code, is stored, and the message is kept in
                // 网页访问状态, so the caller sees a failed status and gives an empty page.
                网页访问状态 = e.Message;
                // Cleanup runs inside its own empty catch, so an error while closing cannot escape
                // and RetData is still returned with the failure status.
                try
                {                    
                    if (e.Response != null)
                    {
                        e.Response.Close();
                    }
                    if (responseStream != null)
                    {
                        responseStream.Close();
                    }
                    if (myResponse != null)
                    {
                        myResponse.Close();
                    }
                    myRequest.Abort();
                }
                catch
                {
                    //nothing to 处理
                }
            }

            return RetData;

        }

        /// <summary>
        /// 获取页面
        /// </summary>
        /// <param name="url"></param>
        /// <returns></returns>
        public string GetHtml(string url,linkche.Headers h)
        {
            // Unlike GetHtmlInfo, this returns only the text and keeps the status in the instance
            // fields, which changes how later calls on the same instance behave.
            url = TrimUrl(url);

            string html = "";
            HttpWebRequest myRequest = null;
            HttpWebResponse myResponse = null;
            Stream responseStream = null;


            myRequest = (HttpWebRequest)WebRequest.Create(url);
            myRequest.ServicePoint.Expect100Continue = false;
            //处理请求的报头部分
            linkche.Headers.SetHeaders(ref myRequest, h);


            try
            {
                #region 处理响应

                myRequest.AllowAutoRedirect = AutoRedirect;

                myResponse = (HttpWebResponse)myRequest.GetResponse();



                // The first call, with AutoRedirect false, records OriginalStatusCode. If that is
                // not 200 and no redirect status exists yet, AutoRedirect turns on. Example: a 302
                // on the first call sets Original=302 and enables redirects, so the next call
                // follows them and stores its status in RedirectStatusCode.
                if (AutoRedirect == true)
                {
                    RedirectStatusCode = (int)myResponse.StatusCode;
                }
                else
                {
                    OriginalStatusCode = (int)myResponse.StatusCode;
                }


                if (RedirectStatusCode == -1 && OriginalStatusCode != 200)
                {
                    AutoRedirect = true;
                }


                responseStream = GetStream(myResponse);                

                if (myResponse.ContentType.ToLower().Contains("text/html"))
                {
                    html = ReturnHtmlStringFromStream(myResponse,responseStream);
                }
                

                responseStream.Close();
                myResponse.Close();

                网页访问状态 = "成功";
                #endregion
            }
            catch (WebException e)
            {
                网页访问状态 = e.Message;

                try
                {

                   
                    if (e.Response != null)
                    {
                        e.Response.Close();
                    }
                    if (responseStream != null)
                    {
                        responseStream.Close();
                    }
                    if (myResponse != null)
                    {
                        myResponse.Close();
                    }
                    myRequest.Abort();
                }
                catch
                {
                    //nothing to 处理
                }
            }

            // The result is an empty string when the request failed or the content was not
            // text/html.
            return html;
        }


        /// <summary>
        /// 对输入的URL进行检查
        /// </summary>
        /// <param name="url"></param>
        /// <returns></returns>
        static string TrimUrl(string url)
        {
            url = url.Trim();
            //-----检查URl是否有http://开头
            if (url.IndexOf("http://", 0) != 0 && url.IndexOf("https://", 0) != 0)
            {
                url = string.Format("http://{0}", url);
            }

            return url;
        }

       

        /// <summary>
        /// 获取Html
        /// </summary>
        /// <param name="myResponse"></param>
        /// <param name="responseStream"></param>
        /// <returns></returns>
        string ReturnHtmlStringFromStream(HttpWebResponse myResponse, Stream responseStream)
        {
            // The header charset is only a fallback used below when byte detection fails.
            string character = myResponse.CharacterSet.ToLower();//从网页头部获取
            //-----如果报头没有说明网页代码的属性的话

            if (character == "iso-8859-1")
            {
                character = "gb2312";
            }

            byte[] databyte = GetByte(responseStream);//注意只能读取一次数据流

            //----------取得网页二进制流的编码格式----------//
            string ecod = IdentifyEncoding.EncodingReadingWithlinkche.EncodingInfo(databyte);
            // Byte detection comes first; the header charset is only a fallback, and for the
            // gb2312 case the meta charset in the page itself is searched, keeping gb2312 without one.
            if (ecod == "无法识别的编码")
            {
                if (character.ToLower().Contains("gb2312"))
                { 
                       ecod = 取Html文本中的编码名(databyte) ?? character; 
                }
                else
                { 
                      ecod = character; 
                }
            }
            //--------------------转换页面编码方式---------------//
            System.Text.Encoding c = System.Text.Encoding.GetEncoding(ecod);
            // The whole body is decoded in one go from the byte array read above.
            string html= c.GetString(databyte);

            return html;
        }

        /// <summary>
        /// 返回域名对的请求流
        /// </summary>
        /// <param name="myResponse"></param>
        /// <returns></returns>
        Stream GetStream(HttpWebResponse myResponse)
        {
            Stream responseStream=null;
            // Compressed bodies are wrapped in decompression streams, so GetByte and the encoding
            // detection see the decoded bytes.
            if(myResponse.ContentEncoding.ToLower()=="gzip")
            {
                responseStream = new GZipStream(myResponse.GetResponseStream(), CompressionMode.Decompress);                
            }else if(myResponse.ContentEncoding.ToLower()=="deflate")
            {
                responseStream = new DeflateStream(myResponse.GetResponseStream(), CompressionMode.Decompress);
            }else
            {
                responseStream = myResponse.GetResponseStream();
            }

            return responseStream;
        }

        /// <summary>
        /// 取流中的所有HTML数据
        /// </summary>
        /// <param name="stream"></param>
        /// <returns></returns>
        byte[] GetByte(Stream stream)
        {
            // Reads one byte at a time until ReadByte returns -1 at end of stream; an empty body
            // gives an empty array.
            List<byte> databyte = new List<byte>();
            while (true)
            {
                int n = stream.ReadByte();
                if (n == -1) { break; }
                databyte.Add((byte)n);
            }
            return databyte.ToArray();
        }

        /// <summary>
        /// 取文本中的编码名
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        string 取Html文本中的编码名(byte[] data)
        {
            // Code page 936 (GBK) is used only to turn the bytes into text that can be searched
            // for the ASCII marker "charset=".
            System.Text.Encoding c = System.Text.Encoding.GetEncoding(936);//采用中文编码转换

            string strHtml = c.GetString(data);

            int charsetIndex = strHtml.IndexOf("charset=");
            string code = null;
            // A match at position 0 is ignored along with no match at all. Example: for
            // charset=utf-8" the scan starts 8 characters past the marker and stops at the quote,
            // giving "utf-8".
            if (charsetIndex > 0)
            {
                charsetIndex += 8;
                int endCode = strHtml.IndexOfAny(new char[] { ' ', '\"', ';', '>', '\'' }, charsetIndex);
                code = strHtml.Substring(charsetIndex, endCode - charsetIndex);
            }

            // null tells ReturnHtmlStringFromStream to fall back to the header charset.
            return code;
        }
    }
}
