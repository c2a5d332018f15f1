// Stands in for the hooked program window's message loop: the hidden object whose Update hands the window's queued
// messages to the hooked window procedure on the Unity stand-in's frame loop.
using UnityEngine;

namespace NativePlugins
{
    internal sealed class WindowMessagePump : MonoBehaviour
    {
        void Update()
        {
            AppWindow.Pump();
        }
    }
}
