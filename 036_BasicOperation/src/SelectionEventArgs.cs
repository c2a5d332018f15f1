using System;

namespace BasicOperation
{
    /// <summary>
    /// Raised by EditorObjectSelection after its list of selected objects changed.
    /// </summary>
    public class SelectionEventArgs : EventArgs
    {
    }
}
