// Stands in for Unity's UnityEngine.CharacterInfo: the metrics of one character of a font at one size.
namespace UnityEngine
{
    public struct CharacterInfo
    {
        /// <summary>How far the pen moves after this character, in pixels.</summary>
        public int advance { get; set; }
    }
}
