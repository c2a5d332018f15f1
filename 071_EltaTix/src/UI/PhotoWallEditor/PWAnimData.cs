using System;

namespace EltaTix.UI.PhotoWallEditor
{
    /// <summary>
    /// One photo-wall style of PWAnimStyleData's table: the tab of the style dialog it is listed under, its
    /// thumbnail and GIF preview (paths under StreamingAssets) and the index of its explanation text.
    /// </summary>
    [Serializable]
    public class PWAnimData
    {
        public PhotoItemParentType photoItemParentType;
        public string tumbpath;
        public string gifpath;
        public int PWanimExplainIndex;
    }
}
