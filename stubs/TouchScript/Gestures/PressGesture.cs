// Stands in for TouchScript's TouchScript.Gestures.PressGesture: the press gesture component; with no touch input
// its StateChanged event is only subscribed to.
using System;
using TouchScript.Events;
using UnityEngine;

namespace TouchScript.Gestures
{
    public class PressGesture : MonoBehaviour
    {
        public event EventHandler<GestureStateChangeEventArgs> StateChanged;
    }
}
