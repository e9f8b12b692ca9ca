/*
 * Keeps the saved books in memory and mirrors them to 配置.xml in the working directory. The
 * constructor reads that file once if it exists. AddBook, UpdateBook and DeleteBook find entries
 * by Url, and after a change they call 同步到配置文件, which serializes the whole list and overwrites the
 * file.
 */
using Common;
using System.Collections.Generic;
using System.IO;
using System.Xml;

namespace NovelReader
{
    /// <summary>
    /// 书架类,管理保存的小说配置
    /// </summary>
    public class BookShelf        
    {
        

          /// <summary>
        /// 书架
        /// </summary>
        public List<BookData> BookList
        {
            get { return bookList; }
            set { bookList = value; }
        }
        /// <summary>
        /// The constructor replaces this initial empty list in both of its branches.
        /// </summary>
        List<BookData> bookList = new List<BookData>();
       
        public BookShelf()
        {
            // The path depends on the process's current directory, so the file is looked for
            // wherever the program was started; 同步到配置文件 builds the same path.
            string path = Directory.GetCurrentDirectory() + "\\配置.xml";
            if (File.Exists(path))
            {
                XmlDocument Doc = new XmlDocument();
                Doc.Load(path);
                this.BookList = Common.SerializeHelper.GetObject<List<BookData>>(Doc);
            }
            else
            {
                this.BookList = new List<BookData>();
            }
        }

        /// <summary>
        /// 添加一篇小说
        /// </summary>
        /// <param name="bookdata"></param>
        public void AddBook(BookData bookdata)
        {
            // Url is the identity. If an entry with the same Url exists, the new data is dropped
            // and the file is not rewritten.
            foreach (BookData data in BookList)
            {
                if (data.Url == bookdata.Url)
                    return;
            }
            BookList.Add(bookdata);


            同步到配置文件();
        }

    /// <summary>
        /// 更新
        /// </summary>
        /// <param name="bookdata"></param>
        public void UpdateBook(BookData bookdata)
        {
            int count = BookList.Count;
            // Every entry whose Url matches is replaced, not just the first. The file is rewritten
            // even when nothing matched.
            for (int i = 0; i < count; i++)
            {
                if (BookList[i].Url == bookdata.Url)
                {
                    BookList[i] = bookdata;
                }
            }
            同步到配置文件();
        }              

        /// <summary>
        /// 删除一本小说
        /// </summary>
        /// <param name="ChapterListUrl"></param>
        public void DeleteBook(string ChapterListUrl)
        {
            int count = BookList.Count;
            for (int i = 0; i < count; i++)
            {
                if (BookList[i].Url == ChapterListUrl)
                {
                    BookList.Remove(BookList[i]);
                    同步到配置文件();
                    // The break is required because count was taken before the removal; continuing
                    // would index past the shortened list.
                    break;
                }
            }
        }
        /// <summary>
        /// 将所有的小说信息保存到配置文件
        /// </summary>
        public void 同步到配置文件()
        {

            string path = Directory.GetCurrentDirectory() + "\\配置.xml";
            // The entire list is written each time, so the file always equals the in-memory list.
            XmlDocument Doc = SerializeHelper.GetXmlDoc(BookList);

            Doc.Save(path);
        }
        
    }
}
