using UtfUnknown;

namespace IdentifyEncoding
{
    /// <summary>
    /// Tells the encoding of a page's bytes; the detection is UTF.Unknown's.
    /// </summary>
    public class EncodingReadingWithlinkche
    {
        /// <summary>
        /// A name that Encoding.GetEncoding takes, "ASCII" for plain ASCII, and "无法识别的编码"
        /// when nothing is detected.
        /// </summary>
        public static string EncodingInfo(byte[] data)
        {
            DetectionResult result = CharsetDetector.DetectFromBytes(data);
            if (result.Detected == null)
                return "无法识别的编码";
            if (result.Detected.EncodingName == "ascii")
                return "ASCII";
            return result.Detected.EncodingName;
        }
    }
}
