// Stands in for EasyTouch's HedgehogTeam.EasyTouch.Gesture: what an EasyTouch event reports about a gesture.
namespace HedgehogTeam.EasyTouch
{
    public class Gesture
    {
        public int touchCount;
        public float deltaPinch;
        public EasyTouch.SwipeDirection swipe;
        public UnityEngine.Vector2 deltaPosition;
    }
}
