namespace NovelReader
{
    /// <summary>
    /// A book on the shelf: the address of its chapter list, which is its key, and its name.
    /// </summary>
    public class BookData
    {
        public string Url;
        public string Name;
    }
}
