// Stands in for TouchScript's TouchScript.Events.GestureStateChangeEventArgs: what a gesture's StateChanged event
// reports.
using System;

namespace TouchScript.Events
{
    public class GestureStateChangeEventArgs : EventArgs
    {
    }
}
