using UnityEngine;

namespace ResourceManager
{
    /// <summary>
    /// One thumbnail for the list view: the flag of the loader it comes from, its position and the number of
    /// resources in that list, and the texture.
    /// </summary>
    public class ThumbnailData
    {
        public int flag;
        public int index;
        public int count;
        public Texture2D texture;

        public ThumbnailData(int flag, int index, int count, Texture2D texture)
        {
            this.flag = flag;
            this.index = index;
            this.count = count;
            this.texture = texture;
        }
    }
}
