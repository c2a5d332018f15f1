// Stands in for Unity's UnityEngine.Sprite: a rectangle of a texture (nothing is drawn).
namespace UnityEngine
{
    /// <summary>
    /// Create drops pivot, which Unity's Sprite.Create keeps as Sprite.pivot.
    /// </summary>
    public sealed class Sprite : Object
    {
        private Sprite()
        {
        }

        public Texture2D texture { get; private set; }

        public Rect rect { get; private set; }

        public Rect textureRect
        {
            get { return rect; }
        }

        public float pixelsPerUnit { get; private set; }

        public Vector4 border { get; private set; }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
        {
            return Create(texture, rect, pivot, 100f);
        }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit)
        {
            return new Sprite { texture = texture, rect = rect, pixelsPerUnit = pixelsPerUnit };
        }
    }
}
