// Stands in for Unity's UnityEngine.TextGenerationSettings: what a TextGenerator lays text out with.
namespace UnityEngine
{
    public struct TextGenerationSettings
    {
        public int fontSize;

        public float lineSpacing;

        public bool richText;

        public float scaleFactor;

        public TextAnchor textAnchor;

        internal VerticalWrapMode verticalOverflow;

        internal HorizontalWrapMode horizontalOverflow;

        public Vector2 generationExtents;

        public Vector2 pivot;
    }
}
