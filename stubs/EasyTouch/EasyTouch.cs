// Stands in for EasyTouch's HedgehogTeam.EasyTouch.EasyTouch: the gesture component, its static gesture events and
// the settings the code switches. Gestures come from touch screens; the Linux player has none, so the events are
// only subscribed to.
using System;
using UnityEngine;

namespace HedgehogTeam.EasyTouch
{
    public class EasyTouch : MonoBehaviour
    {
        public enum SwipeDirection
        {
            None,
            Left,
            Right,
            Up,
            Down,
            UpLeft,
            UpRight,
            DownLeft,
            DownRight,
            Other,
            All
        }

        public enum TwoFingerPickMethod
        {
            Finger,
            Average
        }

        public bool alwaysSendSwipe;

        private static bool enableTwist = true;
        private static bool enablePinch = true;
        private static TwoFingerPickMethod twoFingerPickMethod = TwoFingerPickMethod.Finger;

        public static event Action<Gesture> On_SimpleTap;
        public static event Action<Gesture> On_DoubleTap;
        public static event Action<Gesture> On_LongTapStart;
        public static event Action<Gesture> On_LongTapEnd;
        public static event Action<Gesture> On_SwipeStart;
        public static event Action<Gesture> On_Swipe;
        public static event Action<Gesture> On_SwipeEnd;
        public static event Action<Gesture> On_Pinch;
        public static event Action<Gesture> On_PinchIn;
        public static event Action<Gesture> On_PinchOut;
        public static event Action<Gesture> On_PinchEnd;
        public static event Action<Gesture> On_Twist;
        public static event Action<Gesture> On_TwistEnd;

        /// <summary>
        /// These switches are only stored in this stub and nothing reads them, whereas EasyTouch
        /// uses them to turn twist and pinch recognition on or off.
        /// </summary>
        public static void SetEnableTwist(bool enable)
        {
            enableTwist = enable;
        }

        public static void SetEnablePinch(bool enable)
        {
            enablePinch = enable;
        }

        public static void SetTwoFingerPickMethod(TwoFingerPickMethod pickMethod)
        {
            twoFingerPickMethod = pickMethod;
        }
    }
}
