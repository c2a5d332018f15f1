/*
 * Holds the data of one slide track: a camera viewpoint and a pose for the object the slide is
 * displayed on, both read from JSON. CameraPointData and PPTPointData each parse nested {x,y,z}
 * objects through their own ParseVec3 copy, and SceneTrack groups the two parts and offers getters
 * that fall back to zero when a part is null.
 */
using Newtonsoft.Json.Linq;
using UnityEngine;
using Vector3 = UnityEngine.Vector3;

namespace PriviZo.PPTSceneModule
{
    public class CameraPointData
    {
        /// <summary>
        /// Position and Rotation are plain Vector3 values; Rotation is read as three separate
        /// numbers.
        /// </summary>
        public Vector3 Position;

        public Vector3 Rotation;

        public float FOV;

        public float ClippingPlaneNear = 0.01f;

        public float ClippingPlaneFar = 5000f;

        /// <summary>
        /// Missing keys keep their defaults, while a value that cannot be read as a float throws and stops
        /// the rest of the parse.
        /// </summary>
        public void Parse(JObject jObj)
        {
            if (jObj == null) return;

            // A missing Position or Rotation resets that vector to zero, and a missing axis
            // becomes 0. Example: {"Position":{"x":2}} gives (2,0,0).
            ParseVec3("Position", jObj, out Position);
            ParseVec3("Rotation", jObj, out Rotation);
            JToken jToken = null;
            if (jObj.TryGetValue("FOV", out jToken))
            {
                FOV = jToken.Value<float>();
            }
            else
            {
                // A missing FOV is only warned about; FOV keeps whatever value it held before this
                // call.
                Debug.LogWarning("## Uni Output ## cls:CameraPointData func:ParseVec3 info: Parse Fov Failed ");
            }

            // The clipping planes are reset to their defaults before each read, so a key absent
            // from this JSON never keeps a value from an earlier parse.
            ClippingPlaneNear = 0.01f;
            if (jObj.TryGetValue("ClippingPlaneNear", out jToken))
            {
                ClippingPlaneNear = jToken.Value<float>();
            }

            ClippingPlaneFar = 5000f;
            if (jObj.TryGetValue("ClippingPlaneFar", out jToken))
            {
                ClippingPlaneFar = jToken.Value<float>();
            }
            Debug.Log("## Uni Output ## cls:PPTPointData func:Parse info: Cam FOV " + FOV);
        }

        private void ParseVec3(string tag, JObject jObj, out Vector3 vec3)
        {
            JToken jToken = null;
            vec3 = Vector3.zero;
            if (jObj.TryGetValue(tag, out jToken))
            {
                // The value is re-parsed from its text, so it must be a JSON object; a bare number
                // or array makes JObject.Parse throw.
                JObject jPosition = JObject.Parse(jToken.ToString());
                if (jPosition.TryGetValue("x", out jToken))
                {
                    vec3.x = jToken.Value<float>();
                }
                if (jPosition.TryGetValue("y", out jToken))
                {
                    vec3.y = jToken.Value<float>();
                }
                if (jPosition.TryGetValue("z", out jToken))
                {
                    vec3.z = jToken.Value<float>();
                }
            }
            else
            {
                Debug.LogWarning(string.Format("## Uni Output ## cls:CameraPointData func:ParseVec3 info: Parse Vec3 {0} Failed ", tag));
            }
        }
    }

    /// <summary>
    /// The pose of the object the slide is displayed on. Missing keys give zero vectors, including
    /// Scale, which then becomes (0,0,0) rather than (1,1,1).
    /// </summary>
    public class PPTPointData
    {
        public Vector3 Position;

        public Vector3 Rotation;

        public Vector3 Scale;

        /// <summary>
        /// Unlike CameraPointData.Parse, this logs nothing when a key is missing.
        /// </summary>
        public void Parse (JObject jObj)
        {
            if (jObj == null) return;

            ParseVec3("Position", jObj, out Position);
            ParseVec3("Rotation", jObj, out Rotation);
            ParseVec3("Scale", jObj, out Scale);
        }

        private void ParseVec3(string tag, JObject jObj, out Vector3 vec3)
        {
            JToken jToken = null;
            vec3 = Vector3.zero;
            if (jObj.TryGetValue(tag, out jToken))
            {
                JObject jPosition = JObject.Parse(jToken.ToString());
                if (jPosition.TryGetValue("x", out jToken))
                {
                    vec3.x = jToken.Value<float>();
                }
                if (jPosition.TryGetValue("y", out jToken))
                {
                    vec3.y = jToken.Value<float>();
                }
                if (jPosition.TryGetValue("z", out jToken))
                {
                    vec3.z = jToken.Value<float>();
                }
            }
        }
    }

    /// <summary>
    /// PPT轨道
    /// </summary>
    public class SceneTrack
    {
        /// <summary>
        /// PPT拍摄对象坐标(运动目标)
        /// </summary>
        public PPTPointData PPTPoint = new PPTPointData();

        /// <summary>
        /// 相机观察点坐标
        /// </summary>
        public CameraPointData CamPoint = new CameraPointData(); 


        public SceneTrack()
        {

        }

        /// <summary>
        /// Only the camera's position, rotation and FOV are set here; the clipping planes keep
        /// their field defaults of 0.01 and 5000.
        /// </summary>
        public SceneTrack(Vector3 camPos, Vector3 camRot, float fov, Vector3 pptPointPos, Vector3 pptPointRot, Vector3 pptPointScale)
        {
           
            CamPoint.Position = camPos;
            CamPoint.Rotation = camRot;
            CamPoint.FOV = fov;
            PPTPoint.Position = pptPointPos;
            PPTPoint.Rotation = pptPointRot;
            PPTPoint.Scale = pptPointScale;
        }

        /// <summary>
        /// The getters return zero when PPTPoint or CamPoint has been set to null, because these
        /// are public fields.
        /// </summary>
        public Vector3 GetPPTPointPos()
        {
            Vector3 point = Vector3.zero;
            if (PPTPoint != null)
            {
                point = PPTPoint.Position;
            }
            return point;
        }

        public Vector3 GetPPTPointRot()
        {
            Vector3 point = Vector3.zero;
            if (PPTPoint != null)
            {
                point = PPTPoint.Rotation;
            }
            return point;
        }

        public Vector3 GetPPTPointScale()
        {
            Vector3 point = Vector3.zero;
            if (PPTPoint != null)
            {
                point = PPTPoint.Scale;
            }
            return point;
        }


        
        public Vector3 GetCameraPos()
        {
            Vector3 point = Vector3.zero;
            if (CamPoint != null)
            {
                point = CamPoint.Position;
            }
            return point;
        }

        public Vector3 GetCameraRot()
        {
            Vector3 point = Vector3.zero;
            if (CamPoint != null)
            {
                point = CamPoint.Rotation;
            }
            return point;
        }

        /// <summary>
        /// Returns 0 when CamPoint is null.
        /// </summary>
        public float GetCameraFOV()
        {
            float fov = 0;
            if (CamPoint != null)
            {
                fov = CamPoint.FOV;
            }

            return fov;
        }


        /// <summary>
        /// Builds a new vector from the three scale components unchanged, so the result equals
        /// GetPPTPointScale; zero is returned when PPTPoint is null.
        /// </summary>
        public Vector3 GetPPTPointScaleWithRatio() {
            Vector3 point = Vector3.zero;
            if (this.PPTPoint != null) {
                float xRatio = (float)this.PPTPoint.Scale.x;
                float yRatio = (float)this.PPTPoint.Scale.y;
                float zRatio = (float)this.PPTPoint.Scale.z;
                point = new Vector3( xRatio, yRatio, zRatio);
            }
            return point;
        }
    }


}
