/*
 * Sits between the rotation handler and the RotationGuide on the same GameObject, which Start
 * fetches, and turns requests about the selected rotation circle into guide updates. CurRotCircle,
 * chosen by the handler from RotCircleSet, decides the direction of the guide line and the
 * direction passed to the ring. It also gates the SetRotGuideRing methods, which do nothing until
 * a circle has been selected. The accumulated angle lives in the guide's CurAngle: this class adds
 * to it, wraps it and reads it back. It also sets the sign of the ring's x scale, which DrawRing
 * keeps when it rescales.
 */
using UnityEngine;
using System.Collections.Generic;

namespace BasicOperation
{
    public class RotationHandleViewer : MonoBehaviour
    {
        /// <summary>
        /// The circle area which can be selected
        /// </summary>
        public List<RotationCircle> RotCircleSet;

        private RotationGuide _rotGuide;
        private RotationCircle _curRotCircle;

        public RotationGuide RotGuide
        {
            get { return _rotGuide; }
            set { _rotGuide = value; }
        }
        public RotationCircle CurRotCircle
        {
            get { return _curRotCircle; }
            set { _curRotCircle = value; }
        }

        void Start()
        {
            // RotationGuide must be on the same GameObject; without it, every method below that
            // checks _rotGuide does nothing.
            _rotGuide = gameObject.GetComponent<RotationGuide>();
        }

        public void Draw(GameObject obj)
        {
            if (obj != null)
            {
            }
        }
        // draw rotation auxiliary line
        public void DrawLineGuides(GameObject obj)
        {
            if (_curRotCircle != null && _rotGuide != null)
            {
                float radiusScale = _curRotCircle.GetRotAngle(obj);
                Vector3 dir = Vector3.zero;
                // Line direction per circle: Forward uses the target's right axis, while Right and
                // Up both use its negated forward axis.
                switch (_curRotCircle.Type)
                {
                    case GIZMOROTDIR.Forward:
                        dir = obj.transform.right.normalized;
                        break;
                    case GIZMOROTDIR.Right:
                        dir = -obj.transform.forward.normalized;
                        break;
                    case GIZMOROTDIR.Up:
                        dir = -obj.transform.forward.normalized;
                        break;
                }
                 // The line's length is the ring radius measured in RotationGuide times the
                 // selected circle's radius scale.
                 _rotGuide.DrawLines(obj.transform.position, dir, _rotGuide.RingRadius, _curRotCircle.RotCircleRadiusScale);
            }
        }
        // set the rotation angle
        public void ResetRingAngle()
        {
            if (_rotGuide != null)
            {
                _rotGuide.CurAngle = 0.0f;
            }
        }

        public void ResetRingProcess(float val)
        {
            if (_rotGuide != null)
            {
                _rotGuide.SetRingProcess(val);
            }
        }

        public void EnableGuide(bool benable)
        {
            if (_rotGuide != null)
            {
                // EnableLine(true) does nothing, so enabling only shows the ring; disabling also
                // destroys the guide lines.
                _rotGuide.EnableLine(benable);
                _rotGuide.EnableRing(benable);
            }
        }

        public void AddRingGuideAngle(float angle)
        {
            if (_rotGuide != null)
            {
                // Once the magnitude reaches 360, the next call zeroes the angle and drops its own
                // increment: at 355, adding 10 gives 365, and the following call resets to 0
                // instead of adding.
                if (Mathf.Abs(_rotGuide.CurAngle) >= 360.0f)
                {
                    _rotGuide.CurAngle = 0.0f;
                }
                else
                {
                    _rotGuide.CurAngle += angle;
                }
            }
        }

        public float GetRingGuideAngle()
        {
            // Returns 0 when no guide is attached.
            float a = 0.0f;

            if (_rotGuide != null)
            {
                a = _rotGuide.CurAngle;
            }

            return a;
        }

        public void SetRingGuideSize(GIZMOROTDIR hdir, float rdir)
        {
            // Overwrites the ring's x scale with rdir, which Rotate passes as +1 or -1; Forward
            // and Right use it as given and Up negates it. DrawRing later restores the magnitude
            // from the original scale while keeping this sign.
            switch (hdir)
            {
                case GIZMOROTDIR.Forward:
                    if (_rotGuide.RingObj != null)
                    {
                        Vector3 v3 = _rotGuide.RingObj.transform.localScale;
                        v3.x = rdir;
                        _rotGuide.RingObj.transform.localScale = v3;
                    }
                    break;
                case GIZMOROTDIR.Right:
                    if (_rotGuide.RingObj != null)
                    {
                        Vector3 v3 = _rotGuide.RingObj.transform.localScale;
                        v3.x = rdir;
                        _rotGuide.RingObj.transform.localScale = v3;
                    }
                    break;
                case GIZMOROTDIR.Up:
                    if (_rotGuide.RingObj != null)
                    {
                        Vector3 v3 = _rotGuide.RingObj.transform.localScale;
                        v3.x = -rdir;
                        _rotGuide.RingObj.transform.localScale = v3;
                    }
                    break;
            }
        }

        public void DrawRingGuide(GameObject obj, Vector3 objPos, Vector3 scaleFactor)
        {
            if (_curRotCircle != null && _rotGuide != null)
            {
                // tempDir stays Vector3.one if the type matches none of the cases.
                Vector3 tempDir = Vector3.one;
                switch (_curRotCircle.Type)
                {
                    case GIZMOROTDIR.Forward:
                        tempDir = obj.transform.forward;
                        break;
                    case GIZMOROTDIR.Right:
                        tempDir = obj.transform.right;
                        break;
                    case GIZMOROTDIR.Up:
                        tempDir = obj.transform.up;
                        break;
                }
                // The ring is placed at objPos rather than at the target's own position, and it is
                // scaled by scaleFactor.
                _rotGuide.DrawRing(objPos, obj.transform.eulerAngles, scaleFactor, tempDir);
            }
        }

        public void SetRotGuideRingRot(Vector3 rot)
        {
            // Rotation requests are ignored until a circle is selected; the ring is what gets
            // rotated, not the circle.
            if (_curRotCircle != null)
            {
                _rotGuide.RotateByEuler(rot);
            }
        }

        public void SetRotGuideRingQuaternion(Quaternion rot)
        {
            if (_curRotCircle != null)
            {
                _rotGuide.RotateByQuaternion(rot);
            }
        }

        public void SetRotGuideRingRotByAxis(ROTATION_HANDLE_DIR type, float angle)
        {
            if (_curRotCircle != null)
            {
                _rotGuide.RotateByAxis(type, angle);
            }
        }

        public void SetRotGuideRingRotByMatrix(Matrix4x4 mx)
        {
            if (_curRotCircle != null)
            {
                _rotGuide.RotateByMatrix(mx);
            }
        }

    }
}
