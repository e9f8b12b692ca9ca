using System.Collections.Generic;

namespace CommonCollection
{
    /// <summary>
    /// The results of one page: one per plain rule, and per list its items' results.
    /// </summary>
    public class Html信息容器
    {
        public List<匹配结果类> 匹配结果列表 = new List<匹配结果类>();
        public List<List<List<匹配结果类>>> 匹配结果列表列表 = new List<List<List<匹配结果类>>>();
    }
}
