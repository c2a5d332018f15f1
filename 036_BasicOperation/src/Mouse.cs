using UnityEngine;

namespace BasicOperation
{
    /// <summary>
    /// The mouse state a gizmo reads each frame: whether a button is held, and the cursor movement since
    /// the last frame.
    /// </summary>
    public class Mouse
    {
        private Vector3 _previousPosition;

        public bool IsMouseButtonDown { get; private set; }

        public Vector3 CursorOffsetSinceLastFrame { get; private set; }

        public void UpdateInfoForCurrentFrame()
        {
            IsMouseButtonDown = Input.GetMouseButton(0) || Input.GetMouseButton(1) || Input.GetMouseButton(2);
            Vector3 position = Input.mousePosition;
            CursorOffsetSinceLastFrame = position - _previousPosition;
            _previousPosition = position;
        }
    }
}
