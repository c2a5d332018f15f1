using UnityEngine;

namespace BasicOperation
{
    /// <summary>
    /// The up line of the position handle: from the ground (y = 0) below its object up to the
    /// object, redrawn when the object has moved.
    /// </summary>
    public class PositionCtrl
    {
        private Transform _target;
        private Vector3 _lastPosition;

        public Vector3 LineStart { get; private set; }
        public Vector3 LineEnd { get; private set; }

        public void SetTarget(Transform target)
        {
            _target = target;
            UpdateLineForce();
        }

        /// <summary>
        /// Redraws only when the object has moved since the last draw.
        /// </summary>
        public void UpdateLine()
        {
            if (_target != null && _target.position != _lastPosition)
            {
                UpdateLineForce();
            }
        }

        public void UpdateLineForce()
        {
            if (_target == null)
                return;
            _lastPosition = _target.position;
            LineEnd = _lastPosition;
            LineStart = new Vector3(_lastPosition.x, 0f, _lastPosition.z);
        }
    }
}
