/*
 * Entry point for rotating a target with a ring gizmo: it selects the rotation circle, orients the
 * guide ring once per drag, accumulates the angle and redraws the guide through the
 * RotationHandleViewer. Every method first checks IsEnable, which needs a viewer, a target and
 * bEnable set. SetRotCircle has to come before the rotation calls, because the viewer ignores them
 * until a circle is set. _bSetInitialRot lets the initial orientation apply only once between
 * calls to ResetRHRingGuide.
 */
using UnityEngine;

namespace BasicOperation
{
    /// <summary>
    /// rotation handler function (Rotation by Ring Handle)
    /// </summary>
    public class RotationHandler : MonoBehaviour
    {
        /// <summary>
        /// Set after the ring orientation is applied so that later SetRHRingGuideRot calls are
        /// ignored; only ResetRHRingGuide clears it.
        /// </summary>
        private bool _bSetInitialRot = false;

        [SerializeField]
        private GameObject _target;
        public RotationHandleViewer _viewer;
        public bool bEnable;

        public GameObject Target
        {
            get { return _target; }
            set { _target = value; }
        }

        // Update is called once per frame
        void Update()
        {
            if (IsEnable())
            {
                _viewer.Draw(_target);
            }
        }

        public void EnableRHRingGuide(bool benable)
        {
            if (IsEnable())
            {
                _viewer.EnableGuide(benable);
            }
        }

        public void SetRHRingGuideRot(GIZMOROTDIR dir)
        {
            if (IsEnable() && !_bSetInitialRot)
            {
                Quaternion rot = _target.transform.rotation;
                Vector3 right = _target.transform.right.normalized;
                Vector3 up = _target.transform.up.normalized;
                Vector3 forward = _target.transform.forward.normalized;
                Vector3 pos = _target.transform.position;
               
                switch (dir)
                {
                    case GIZMOROTDIR.Forward:
                        // Forward: the ring looks along the target's right axis, with the target's
                        // negated forward axis as up.
                        rot = Quaternion.LookRotation(_target.transform.right, -_target.transform.forward);
                        break;
                    case GIZMOROTDIR.Right:
                        // Right: looks along forward with negated right as up, then turns 90
                        // degrees about the ring's own y axis, since the multiplication is on the
                        // right.
                        rot = Quaternion.LookRotation(_target.transform.forward, -_target.transform.right);
                        rot *= Quaternion.Euler(0.0f, 90.0f, 0.0f);
                        break;
                    case GIZMOROTDIR.Up:
                        // Up: looks along forward with the target's up, then turns -90 degrees
                        // about its local y axis.
                        rot = Quaternion.LookRotation(_target.transform.forward, _target.transform.up);
                        rot *= Quaternion.Euler(0.0f, -90.0f, 0.0f);
                        break;
                }
                _viewer.SetRotGuideRingQuaternion(rot);
                _bSetInitialRot = true;
            }
        }
        public void ResetRHRingGuide(float progress = 0f, bool benable = true)
        {
            if (IsEnable())
            {
                // Clearing the flag lets the next SetRHRingGuideRot orient the ring again.
                _bSetInitialRot = false;
                _viewer.ResetRingAngle();
                _viewer.ResetRingProcess(progress);
                // With the defaults the ring is shown at progress 0; passing benable false hides
                // the ring and destroys the lines.
                _viewer.EnableGuide(benable);
            }
        }

        void AddRHRingGuideAngle(float angle)
        {
            if (IsEnable())
            {
                _viewer.AddRingGuideAngle(angle);
            }
        }

        void SetRHRingGuideMoveDir(GIZMOROTDIR hdir, float rdir)
        {
            if (IsEnable())
            {

                _viewer.SetRingGuideSize(hdir, rdir);
                
            }
        }

        public void DrawRHRingGuide(Vector3 pos, Vector3 scaleFactor)
        {
            if (IsEnable())
            {
                _viewer.DrawLineGuides(_target);
                // The lines are drawn before the ring; both take the target's current transform,
                // but the ring is placed at pos.
                _viewer.DrawRingGuide(_target, pos, scaleFactor);
            }
        }

        public void Rotate(GIZMOROTDIR dir, float speed)
        {
            if (!IsEnable()) return;

            // The sign comes from the angle this step would produce, before AddRingGuideAngle may
            // wrap it: 10 plus speed 5 gives 15 and -1, while -10 plus 5 gives -5 and +1, and
            // exactly 0 also gives +1.
            float curAngle = _viewer.GetRingGuideAngle() + speed;//add +
            float dirSign = curAngle > 0.0f ? -1.0f : 1.0f;// get the sign

            AddRHRingGuideAngle(speed); //add up the speed
            // The sign goes into the ring's x scale, mirroring the ring to match the direction of
            // rotation.
            SetRHRingGuideMoveDir(dir, dirSign); // move the plane
        }
        /// <summary>
        /// set the direct of the rotation circle
        /// </summary>
        public void SetRotCircle(GIZMOROTDIR dir)
        {
            if (IsEnable())
            {
                // RotCircleSet must hold at least three entries: index 0 is Forward, 2 is Right
                // and 1 is Up.
                switch (dir)
                {
                    case GIZMOROTDIR.Forward:
                        _viewer.CurRotCircle = _viewer.RotCircleSet[0];
                        break;
                    case GIZMOROTDIR.Right:
                        _viewer.CurRotCircle = _viewer.RotCircleSet[2];
                        break;
                    case GIZMOROTDIR.Up:
                        _viewer.CurRotCircle = _viewer.RotCircleSet[1];
                        break;
                }
            }
        }

        bool IsEnable()
        {
            bool b = false;
            if (_viewer != null && _target != null  && bEnable)
            {
                b = true;
            }
            return b;
        }
    }
}
