/*
 * Plain pair of a name string and a value string.
 */
namespace NovelReader
{
    public class 静态配置变量
    {
        public string Name;
        public string Value;
    }
}
