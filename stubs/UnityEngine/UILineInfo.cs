// Stands in for Unity's UnityEngine.UILineInfo: one line laid out by a TextGenerator.
namespace UnityEngine
{
    public struct UILineInfo
    {
        public int startCharIdx;

        public int height;
    }
}
