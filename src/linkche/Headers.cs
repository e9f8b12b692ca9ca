using System.Net;

namespace linkche
{
    /// <summary>
    /// The request headers a browser sends.
    /// </summary>
    public class Headers
    {
        public string Accept;
        public string AcceptLanguage;
        public string AcceptEncoding;
        public string UserAgent;
        public string Referer;

        /// <summary>
        /// The headers of a desktop Internet Explorer.
        /// </summary>
        public static Headers GetIEHeaders()
        {
            Headers h = new Headers();
            h.Accept = "image/gif, image/x-xbitmap, image/jpeg, image/pjpeg, application/x-shockwave-flash, */*";
            h.AcceptLanguage = "zh-cn";
            h.AcceptEncoding = "gzip, deflate";
            h.UserAgent = "Mozilla/4.0 (compatible; MSIE 6.0; Windows NT 5.1; SV1; .NET CLR 2.0.50727)";
            return h;
        }

        public static void SetHeaders(ref HttpWebRequest request, Headers h)
        {
            request.Accept = h.Accept;
            request.UserAgent = h.UserAgent;
            request.Referer = h.Referer;
            request.Headers["Accept-Language"] = h.AcceptLanguage;
            request.Headers["Accept-Encoding"] = h.AcceptEncoding;
        }
    }
}
