/*
 * Plain holder pairing a url string with a name string.
 */
using System;

namespace NovelReader.Object
{
    public class 章节
    {
        public string url;
        public string name;
    }
}
