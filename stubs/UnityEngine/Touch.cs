// Stands in for Unity's UnityEngine.Touch: one finger on a touch screen (this desktop player reports none; scripts build their own).
namespace UnityEngine
{
    public struct Touch
    {
        public int fingerId { get; set; }
        public Vector2 position { get; set; }
        public Vector2 rawPosition { get; set; }
        public TouchPhase phase { get; set; }
        public TouchType type { get; set; }
        public float deltaTime { get; set; }
        public float radius { get; set; }
        public float radiusVariance { get; set; }
    }
}
