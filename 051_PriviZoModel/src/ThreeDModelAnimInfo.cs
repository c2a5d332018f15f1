/*
 * Serializable records describing a model's animations: one info object per model with a default
 * item and a list of items, each item holding a title, local path, identifier and download path.
 */
using PriviZo.DataProvider.BaseData;
using System.Collections.Generic;

namespace PriviZo.Model
{
    [System.Serializable]
    public class ThreeDModelAnimInfo
    {
        public string modelIdentifier;
        public string modelTitle;
        public string modelPhysicPath;//模型物理地址
        public ThreeDModelAnimItemInfo defaultAnimItem;
        public List<ThreeDModelAnimItemInfo> animItems;
        public int totalAnimNum;

        public ThreeDModelAnimInfo() { }

        public ThreeDModelAnimInfo(string identifier, string title)
        {
            // Only this constructor creates animItems; the parameterless one leaves it null.
            animItems = new List<ThreeDModelAnimItemInfo>();
            modelIdentifier = identifier;
            modelTitle = title;
        }
    }

    [System.Serializable]
    public class ThreeDModelAnimItemInfo
    {
        private static string _PATHHEAD = "file://";
        public string title;
        public string physicPath;
        public string identifier;
        public string downloadPath;

        public ThreeDModelAnimItemInfo() { }

        public ThreeDModelAnimItemInfo(string title, string physicPath, string identifier, string downloadPath)
        {
            this.title = title;
            // Forward slashes become backslashes, e.g. 'anim/walk.ab' is stored as 'anim\walk.ab';
            // a null physicPath throws here.
            physicPath = physicPath.Replace("/", "\\");
            this.physicPath = physicPath;
            this.identifier = identifier;
            this.downloadPath = downloadPath;
        }
    }
}
