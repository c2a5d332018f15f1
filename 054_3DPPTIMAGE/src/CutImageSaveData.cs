/*
 * Holds a cut image's type tag, position and size as plain value fields.
 */
namespace _3DPPT_IMAGE
{
    public struct CutImageSaveData
    {
        public string type;
        public float x;
        public float y;
        public float width;
        public float height;
    }
}
