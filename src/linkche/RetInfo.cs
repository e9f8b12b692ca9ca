namespace linkche
{
    /// <summary>
    /// One response: its status, the redirect's target and the page.
    /// </summary>
    public class RetInfo
    {
        public int 状态码;
        public string url;
        public string Html;
    }
}
