using UnityEngine;

namespace BasicOperation
{
    /// <summary>
    /// Move handle helper (the move counterpart of RotationHandler): keeps the moved target and
    /// the guide line from where the move started to where the target is now.
    /// </summary>
    public class TranslateHandler : MonoBehaviour
    {
        [SerializeField]
        private GameObject _target;
        private Vector3 _guideStartPoint;
        private bool _guideEnabled;

        public GameObject Target
        {
            get { return _target; }
            set { _target = value; }
        }

        public Vector3 GuideStartPoint
        {
            get { return _guideStartPoint; }
        }

        public Vector3 GuideEndPoint
        {
            get { return _target != null ? _target.transform.position : _guideStartPoint; }
        }

        public bool IsGuideEnabled
        {
            get { return _guideEnabled; }
        }

        /// <summary>
        /// Starts the guide at the target's present position and shows it.
        /// </summary>
        public void SetTransLineGuideStartPoint()
        {
            if (_target != null)
            {
                _guideStartPoint = _target.transform.position;
                _guideEnabled = true;
            }
        }

        public void EnableTransLineGuide(bool enable)
        {
            _guideEnabled = enable;
        }
    }
}
