/*
 * Holds one page-animation resource record as public fields on a BaseData subclass; Tags starts as
 * a two-slot array, while the other arrays start null.
 */
using PriviZo.DataProvider.BaseData;
using System;

namespace EltaTix
{
    public class PageAniData:BaseData
    {
        public string Folder;

        public string Name;

        public string Guid;

        public DateTime UpdateTime;

        public string Cover;

        public bool IsHead;

        public int Index;

        public string[] Icons;

        public string[] Tags = new string[2];

        public string LoadType;

        public string Preview;

        public string[] Effects;
    }
}
