/*
 * Describes one extraction rule and loads a list of rules from an XML file.
 */
using System.Collections.Generic;
using System.Xml;
using System.IO;
using System.Xml.Serialization;
using Common;
namespace SiteThiefWeb
{
    public class 采集规则类
    {
        /// <summary>
        /// A non-empty value makes Extracter run this rule on each list item along with same-named
        /// rules; null or empty means one whole-page match.
        /// </summary>
        public string 列表名称;
        public string 列表分离正则表达式;
        public string 列表开始;
        public string 列表结尾;
        
        
        public string 匹配别名;
        public string 开始;
        public string 结尾;
        public string 正则表达式;
        public string 组合结果格式;
        public string 替换结果格式;
        public string 匹配多个的正则表达式;
        public string 匹配多个的组合结果格式;
        public string 匹配多个的替换结果格式;

        public static List<采集规则类> 读取采集规则配置文件(string FileName)
        {
            List<采集规则类> 采集规则列表 = new List<采集规则类>();
            // FileName site reads config\site.xml under the current directory; a missing file
            // gives an empty list.
            string path = Directory.GetCurrentDirectory() + "\\config\\" + FileName + ".xml";
            if (File.Exists(path))
            {
                 XmlDocument doc = new XmlDocument();
                 doc.Load(path);
                 采集规则列表 = SerializeHelper.GetObject<List<采集规则类>>(doc);
                 return 采集规则列表;
            }
            else
                return 采集规则列表;
        }
    }
}
