/*
 * Owns the on-screen guide for a ring rotation gizmo: a ring plane loaded from a prefab and two
 * Vectrosity lines. Start builds the ring as a hidden child and records its original scale, the
 * material of its first child and a radius taken from that child's bounds. Callers then show or
 * hide the ring, turn it through one of the Rotate methods, and call DrawRing each step. DrawRing
 * turns the accumulated _curAngle into a texture offset and rescales the ring, keeping the sign
 * each scale axis already has. Every ring method does nothing while _ringObj is null, which is the
 * case before Start has run.
 */
using UnityEngine;
using Vectrosity;




namespace BasicOperation
{
    public class RotationGuide : MonoBehaviour
    {
        /// <summary>
        /// Accumulated rotation in degrees, read by DrawRing to set the progress; other classes add
        /// to it and reset it through CurAngle.
        /// </summary>
        private float _curAngle = 0; // rotation degree    
        private VectorLine _firstLine;
        private VectorLine _secondLine;
        public Color LineColor;
        public Material LineMat;

        // plane component
        private GameObject _ringObj;
        private Material _ringProgressObjMt;
        private float _ringRadius;
   
        private Vector3 _oriRingScale;
        /// <summary>
        /// properties
        /// </summary>
        public float CurAngle
        {
            get { return _curAngle; }
            set { _curAngle = value; }
        }
        public GameObject RingObj
        {
            get { return _ringObj; }
            set { _ringObj = value; }
        }
        public float RingRadius
        {
            get { return _ringRadius; }
        }

        void Start()
        {
            InitRing();
        }

        void InitRing()
        {
            // ResourceLoader loads the object(prefab) from the resource folder
            var rotringObj = ResourceLoader.Instance.GetAsset<GameObject>(Configuration.PFB_RotRing);
            _ringObj = (GameObject)Instantiate(rotringObj);
            _ringObj.transform.SetParent(this.transform, false);
            // Kept so DrawRing can rescale from the prefab's scale instead of compounding earlier
            // scale factors.
            _oriRingScale = _ringObj.transform.localScale;
            // get the material (_ringProgressObjMt) of the plane (_ringObj),
            // and set the progress according to the angle
            GameObject ringProgress = _ringObj.transform.GetChild(0).gameObject;
            MeshRenderer ringRenderer = ringProgress.GetComponent<MeshRenderer>();
            // Renderer.material returns an instance for this renderer, so changing its offset
            // affects only this ring's progress texture.
            _ringProgressObjMt = ringRenderer.material;
            
            // calculate the radius of the ring
            Vector3 ringsize = ringRenderer.bounds.extents;
            // Half the width of the progress child's world bounds along x, measured once here;
            // later scaling or rotating does not update it.
            _ringRadius = ringsize.x;
            // The ring stays hidden until EnableRing(true) is called.
            _ringObj.SetActive(false);
        }
        /// <summary>
        /// Rotation function
        /// </summary>
        public void RotateByEuler(Vector3 rot)
        {
            if (_ringObj != null)
            {
                _ringObj.transform.eulerAngles = rot;
            }
        }

        public void RotateByQuaternion(Quaternion rot)
        {
            if (_ringObj != null)
            {
                _ringObj.transform.rotation = rot;
            }
        }

        public void RotateByMatrix(Matrix4x4 mx)
        {
            if (_ringObj != null)
            {
                Vector3 v = _ringObj.transform.position;
                // Only the world position is transformed by the matrix; the ring's orientation is
                // left as it was.
                v = mx.MultiplyPoint(v); // apply Rotation Matrix
                _ringObj.transform.position = v;
            }
        }

        public void RotateByAxis(ROTATION_HANDLE_DIR type, float angle)
        {
            if (_ringObj != null)
            {
                Vector3 v = _ringObj.transform.eulerAngles;
                // Only DIR_RIGHT changes anything, replacing the x Euler angle; the other cases
                // write the current angles back unchanged.
                switch (type)
                {
                    case ROTATION_HANDLE_DIR.DIR_FRONT:
                        break;
                    case ROTATION_HANDLE_DIR.DIR_RIGHT:
                        v.x = angle;
                        break;
                    case ROTATION_HANDLE_DIR.DIR_UP:
                        break;
                }
                _ringObj.transform.eulerAngles = v;
            }    
        }
        /// <summary>
        ///  show the rotation angle with plane progress
        /// </summary>
        public void SetRingProcess(float val)
        {
            if (_ringObj != null && _ringProgressObjMt != null)
            {
                // Only the y offset moves, scrolling the progress texture vertically; x is kept.
                Vector2 v = _ringProgressObjMt.mainTextureOffset;
                v.y = val;
                _ringProgressObjMt.mainTextureOffset = v;
            }
        }

        public void EnableLine(bool benable)
        {
            // Only hiding acts: the lines are destroyed here and recreated by the next DrawLines,
            // so passing true changes nothing.
            if (!benable)
            {
                if (null != _firstLine)
                {
                    _firstLine.active = false;
                    VectorLine.Destroy(ref _firstLine);
                }

                if (null != _secondLine)
                {
                    _secondLine.active = false;
                    VectorLine.Destroy(ref _secondLine);
                }
            }
        }

        public void EnableRing(bool benable)
        {
            if (_ringObj != null)
            {
                _ringObj.SetActive(benable);
            }
        }
        /// <summary>
        /// Draw the ring
        /// </summary>
        public void DrawRing(Vector3 pos, Vector3 rot, Vector3 scaleFactor, Vector3 dir)
        {
            if (_ringObj != null)
            {
                // set the rotation angle
                float dAngle = Mathf.Abs(_curAngle) * 0.5f;
                dAngle = dAngle / 360f;
                SetRingProcess(dAngle);

                // scale the plane size
                Vector3 tempScale = _ringObj.transform.localScale;
                // The current sign of each axis is carried over so that the mirroring set by
                // SetRingGuideSize survives the rescale; a zero component counts as negative.
                float signDirX = tempScale.x > 0.0f ? 1.0f : -1.0f;
                float signDirY = tempScale.y > 0.0f ? 1.0f : -1.0f;
                float signDirZ = tempScale.z > 0.0f ? 1.0f : -1.0f;

                // The magnitude comes from the original scale times scaleFactor: an original x of
                // 1, a factor of 2 and a current x of -1 give -2.
                tempScale.x = _oriRingScale.x * scaleFactor.x * signDirX;
                tempScale.y = _oriRingScale.y * scaleFactor.y * signDirY;
                tempScale.z = _oriRingScale.z * scaleFactor.z * signDirZ;

                _ringObj.transform.localScale = tempScale;

                // set the position of the plane
                _ringObj.transform.position = pos;
            }
        }

        public void DrawLines(Vector3 point, Vector3 dir, float radius, float scale)
        {
            // draw the first line
            Vector3 p1 = point;
            Vector3 pDir = dir;
            // End of the second line, radius times scale along dir: a radius of 0.5 and a scale of
            // 1.2 put it 0.6 units from point.
            Vector3 p2 = point + (radius * scale) * pDir;
            Vector3[] pos = new Vector3[2];

            pos[0] = point;
            // Each call destroys the previous lines before creating new ones, so at most one line
            // of each kind exists at a time.
            if (null != _firstLine)
            {
                _firstLine.active = false;
                VectorLine.Destroy(ref _firstLine);
            }
            pos[1] = p1;
            // The same pos array serves both lines, with pos[1] replaced between the two
            // constructor calls.
            _firstLine = new VectorLine("RotGuideLine01", pos, LineMat, 1.0f, LineType.Continuous);


            if (null != _secondLine)
            {
                _secondLine.active = false;
                VectorLine.Destroy(ref _secondLine);
            }
            pos[1] = p2;
            _secondLine = new VectorLine("RotGuideLine02", pos, LineMat, 1.5f, LineType.Continuous);
        }
    }
}
