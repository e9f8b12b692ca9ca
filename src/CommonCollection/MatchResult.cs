namespace CommonCollection
{
    /// <summary>
    /// What one rule found: the rule's alias, the text ("" when nothing matched) and, inside a
    /// list, the list's name.
    /// </summary>
    public class 匹配结果类
    {
        public string 匹配别名;
        public string 匹配结果内容 = "";
        public string 列表名;
    }
}
