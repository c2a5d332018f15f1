// Stands in for Unity's UnityEngine.UICharInfo: where a TextGenerator put one character.
namespace UnityEngine
{
    public struct UICharInfo
    {
        /// <summary>The left of the character at the top of its line, in the text's local pixels.</summary>
        public Vector2 cursorPos;

        public float charWidth;
    }
}
