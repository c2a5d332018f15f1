/*
 * Renders copies of an object into thumbnail PNGs, preview PNGs and a rotating GIF, using two JSON
 * configs read from streaming assets. The constructor loads a capture camera prefab from an asset
 * bundle, creates the GIF recorder and reads the camera rule and the GIF settings. If either
 * config is missing or too short, the instance stays disabled and DoSave returns at once. DoSave
 * wipes and recreates the output folder, then starts three independent pipelines, each on its own
 * clone of the object. The still-image pipelines clone the camera once per image size and destroy
 * their object clone when every image is written. The GIF pipeline reuses one recorder camera and
 * reports completion through SaveOverCB.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using LitJson;
using Capture.uGif;
using UniRx;

namespace Capture
{
    public class CaptureRuleAuto
    {
        /// <summary>
        /// GIF recorder created in the constructor; CaptureGIFDemoAuto reconfigures its camera,
        /// timing and save path before every recording.
        /// </summary>
        public CaptureToGIF captureDemo;

        /// <summary>
        /// The numeric values match the PositionType integers in the JSON configs, which are cast
        /// straight to this enum: 0 front, 1 side, 2 half-body front.
        /// </summary>
        public enum PosType
        {
            FULL_FRONT, //全身-正面
            FULL_SIDE, //全身-侧面
            HALF_FULL_FRONT, //半身-正面
        }

        private string CaptureRulePath
        {
            get
            {
                return string.Format("{0}/CaptureRule.json", Application.streamingAssetsPath);
            }
        }

        private string GifInfoPath
        {
            get
            {
                return string.Format("{0}/GIFInfo.json", Application.streamingAssetsPath);
            }
        }

        /// <summary>
        /// Loaded from CaptureRuleAuto.json; the constructor requires at least four shots, because
        /// entries 0 to 2 drive previews and entry 3 drives thumbnails.
        /// </summary>
        private CameraRuleAuto rule;
        private GifInfoAuto gifInfo;
        /// <summary>
        /// Set to true at the start of the constructor and cleared on any config failure; both
        /// DoSave overloads do nothing while it is false.
        /// </summary>
        private bool bInitOk = false;
        /// <summary>
        /// Shared by all three pipelines; each one reads it synchronously when it builds its folder
        /// names, so a later DoSave call does not affect captures already started.
        /// </summary>
        private string RootSavePath;

        /// <summary>
        /// Only the GIF pipeline invokes this, after the GIF is finished; the thumbnail and preview
        /// pipelines report nothing.
        /// </summary>
        public System.Action SaveOverCB = null;

        private string CaptureRulePathAuto
        {
            get
            {
                return Application.streamingAssetsPath + "/CaptureRuleAuto.json";
            }
        }
        private string GifInfoPathAuto
        {
            get
            {
                return Application.streamingAssetsPath + "/GIFInfoAuto.json";
            }
        }
        private string CaptureSaveRootPath
        {
            get
            {
                return string.Format("{0}/Logo", Application.streamingAssetsPath);
            }
        }

        /// <summary>
        /// Writes a default CaptureRuleAuto.json with four shots at FOV 60 and distance 2. Shots 1
        /// to 3 use the three position types and render square images from 320 to 1920 pixels. Shot
        /// 4 holds the five thumbnail sizes, from 60 to 1024.
        /// </summary>
        private void CreateJsonAuto()
        {

            CameraRuleAuto rule = new CameraRuleAuto();
            rule.listShot = new List<ShotCameraInfoAuto>();

            ShotCameraInfoAuto p1 = new ShotCameraInfoAuto();
            p1.Index = 1;
            p1.FOV = 60;
            p1.distance = 2;
            p1.PositionType = 0;
            p1.listRt = new List<Vector2>();
            p1.listRt.Add(new Vector2(320, 320));
            p1.listRt.Add(new Vector2(640, 640));
            p1.listRt.Add(new Vector2(1280, 1280));
            p1.listRt.Add(new Vector2(1920, 1920));
            rule.listShot.Add(p1);

            ShotCameraInfoAuto p2 = new ShotCameraInfoAuto();
            p2.Index = 2;
            p2.FOV = 60;
            p2.distance = 2;
            p2.PositionType = 1;
            p2.listRt = new List<Vector2>();
            p2.listRt.Add(new Vector2(320, 320));
            p2.listRt.Add(new Vector2(640, 640));
            p2.listRt.Add(new Vector2(1280, 1280));
            p2.listRt.Add(new Vector2(1920, 1920));
            rule.listShot.Add(p2);

            ShotCameraInfoAuto p3 = new ShotCameraInfoAuto();
            p3.Index = 3;
            p3.FOV = 60;
            p3.distance = 2;
            p3.PositionType = 2;
            p3.listRt = new List<Vector2>();
            p3.listRt.Add(new Vector2(320, 320));
            p3.listRt.Add(new Vector2(640, 640));
            p3.listRt.Add(new Vector2(1280, 1280));
            p3.listRt.Add(new Vector2(1920, 1920));
            rule.listShot.Add(p3);

            ShotCameraInfoAuto p4 = new ShotCameraInfoAuto();
            p4.Index = 4;
            p4.FOV = 60;
            p4.distance = 2;
            p4.PositionType = 2;
            p4.listRt = new List<Vector2>();
            p4.listRt.Add(new Vector2(60, 60));
            p4.listRt.Add(new Vector2(128, 128));
            p4.listRt.Add(new Vector2(256, 256));
            p4.listRt.Add(new Vector2(512, 512));
            p4.listRt.Add(new Vector2(1024, 1024));
            rule.listShot.Add(p4);

            string json = JsonMapper.ToJson(rule);
            using (StreamWriter sw = new StreamWriter(CaptureRulePathAuto))
            {
                sw.Write(json);
                sw.Close();
                sw.Dispose();
            }
        }

        /// <summary>
        /// Writes a default GIFInfoAuto.json: half-body front view at distance 2, rotating at 50
        /// degrees per second, recorded for 2 seconds at 5 frames per second.
        /// </summary>
        private void CreateGifJsonAuto()
        {
            GifInfoAuto rule = new GifInfoAuto();
            rule.FOV = 60;
            rule.RotateSpeed = 50;
            rule.distance = 2;
            rule.PositionType = 2;
            rule.frameRate = 5;
            rule.captureTime = 2;

            string json = JsonMapper.ToJson(rule);
            using (StreamWriter sw = new StreamWriter(GifInfoPathAuto))
            {
                sw.Write(json);
                sw.Close();
                sw.Dispose();
            }
        }



        /// <summary>
        /// Template camera cloned for each still image; clones inherit whatever objforCapture is
        /// set on it.
        /// </summary>
        public ShotForCapture captureCam = null;


        /// <summary>
        /// The asset bundle is unloaded with false, so the instantiated camera keeps the assets it
        /// uses. Config files are read without an existence check, so a missing file throws instead
        /// of only clearing bInitOk.
        /// </summary>
        public CaptureRuleAuto()
        {
            

            bInitOk = true;

            var assets = AssetBundle.LoadFromFile(Application.streamingAssetsPath + "/Capture/Capture.assetbundle");
            captureCam = GameObject.Instantiate(assets.LoadAsset<GameObject>("CaptureCamera")).GetComponent<ShotForCapture>();

            assets.Unload(false);

            captureDemo = CaptureFactory.CreateCapture<CaptureToGIF>();
            captureDemo.gifSavePath = Application.streamingAssetsPath + "/Logo/";




            string jsondata = File.ReadAllText(CaptureRulePathAuto);
            rule = JsonMapper.ToObject<CameraRuleAuto>(jsondata);
            if (rule == null) 
            {
                bInitOk = false;
                Debug.LogError("You Must config first：" + CaptureRulePathAuto);
            }
            else if (rule.listShot.Count < 4)
            {
                bInitOk = false;
                Debug.LogError("You Must config first： rule.listShot.Count < 4：" + CaptureRulePathAuto);
            }
            else
            {
                jsondata = File.ReadAllText(GifInfoPathAuto);
                gifInfo = JsonMapper.ToObject<GifInfoAuto>(jsondata);
                if (gifInfo == null)
                {
                    bInitOk = false;
                    Debug.LogError("You Must config first：" + GifInfoPathAuto);
                }
            }			
        }

        /// <summary>
        /// Each pipeline gets its own instantiated copy of the object, because each one changes
        /// layers and destroys its copy when it finishes. The copies made here are not destroyed by
        /// this method.
        /// </summary>
        public void DoSave(Transform objToCapture, string resName)
        {
            if (!bInitOk) return;


            CreateDir(string.Format("{0}/Logo/{1}", Application.streamingAssetsPath, resName));
            RootSavePath = string.Format("{0}/{1}", CaptureSaveRootPath, resName);
            CreateDir(RootSavePath);


            CaptureThumbAuto(GameObject.Instantiate(objToCapture.gameObject).transform, resName);
            CapturePreviewAuto(GameObject.Instantiate(objToCapture.gameObject).transform, resName);
            CaptureGIFDemoAuto(GameObject.Instantiate(objToCapture.gameObject).transform, resName);
        }

        /// <summary>
        /// Unlike the other overload, this writes into a caller-chosen root directory. CreateDir
        /// deletes everything already in that directory first.
        /// </summary>
        public void DoSave(string rootDir, Transform objToCapture, string resName, System.Action SaveOver = null)
        {
            if (!bInitOk) return;
            SaveOverCB = SaveOver;


            RootSavePath = rootDir;
            CreateDir(RootSavePath);


            CaptureThumbAuto(GameObject.Instantiate(objToCapture.gameObject).transform, resName);
            CapturePreviewAuto(GameObject.Instantiate(objToCapture.gameObject).transform, resName);
            CaptureGIFDemoAuto(GameObject.Instantiate(objToCapture.gameObject).transform, resName);
        }


        /// <summary>
        /// Filled by GetObjMiddle: the average of all world-space mesh vertices, and bounds that
        /// enclose every vertex.
        /// </summary>
        public Vector3 ObjMiddle = Vector3.zero;
        public Bounds ObjBounds = new Bounds();

        /// <summary>
        /// Each vertex counts once, so densely meshed parts pull the midpoint toward them. Bounds
        /// is a struct, so the new Bounds starts with zero size at the midpoint and Encapsulate
        /// grows it to every vertex.
        /// </summary>
        private void GetObjMiddle(Transform objforCapture)
        {
            ObjMiddle = Vector3.zero;
            List<Vector3> listV = new List<Vector3>();
            MeshFilter[] filters = objforCapture.GetComponentsInChildren<MeshFilter>();
            int pCount = 0;
            foreach (var mf in filters)
            {
                Vector3[] vts = mf.mesh.vertices;
                foreach (var vt in vts)
                {
                    Vector3 vTemp = mf.transform.localToWorldMatrix.MultiplyPoint(vt);
                    ObjMiddle += vTemp;
                    pCount++;


                    listV.Add(vTemp);

                }
            }

            ObjBounds = new Bounds();

            ObjMiddle = ObjMiddle / pCount;
            ObjBounds.center = ObjMiddle;
            listV.ForEach(a=> {
                ObjBounds.Encapsulate(a);
            });
            

        }

        

        /// <summary>
        /// Returns a copy placed at the world origin with no rotation; the source object is left
        /// unchanged.
        /// </summary>
        private Transform InstanceObjForCapture(Transform objToCapture)
        {
            Transform instanceObj = GameObject.Instantiate(objToCapture.gameObject).transform;
            instanceObj.position = Vector3.zero;
            instanceObj.rotation = Quaternion.identity;
            return instanceObj;
        }

        /// <summary>
        /// Recursively deletes an existing directory before recreating it, so earlier captures at
        /// that path are lost.
        /// </summary>
        private void CreateDir(string path)
        {
            if (Directory.Exists(path))
            {
                Directory.Delete(path, true);
            }
            Directory.CreateDirectory(path);
        }

        /// <summary>
        /// 自动设置相机位置
        /// </summary>
        /// <param name="type"></param>
        /// <param name="camera"></param>
        /// <param name="objforCapture"></param>
        /// <param name="distance"></param>
        private void AutoSetCameraTrans(PosType type, Transform camera, Transform objforCapture, float distance)
        {
            // A default Bounds starts with zero size at the origin, so the combined box always
            // includes the origin as well as each mesh's local-space bounds.
            Bounds bnd = new Bounds();
            MeshFilter[] filters = objforCapture.GetComponentsInChildren<MeshFilter>();
            foreach (var mf in filters)
            {
                bnd.Encapsulate(mf.mesh.bounds);
            }

            // Each direction uses the object's own axes, so the view turns with the object's
            // rotation.
            Vector3 v = Vector3.zero;
            switch (type)
            {
                case PosType.FULL_FRONT: //全身-正面

                    v = (objforCapture.forward + objforCapture.up).normalized;

                    break;
                case PosType.FULL_SIDE: //全身-侧面

                    v = objforCapture.right;


                    break;
                case PosType.HALF_FULL_FRONT: //半身-正面

                    v = (objforCapture.forward + objforCapture.right + objforCapture.up).normalized;


                    break;
            }

                    float intersectDis = 0;
            // The ray starts at the box center, so it starts inside the box. The camera is placed
            // along v at distance minus intersectDis from the center. For example, with distance 2
            // and intersectDis -0.5 it sits 2.5 units away. If the ray reports no hit, the camera
            // is not moved.
            if (bnd.IntersectRay(new Ray(bnd.center, v), out intersectDis))
            {
                distance += -intersectDis;

                camera.transform.position = bnd.center + v * distance;
                camera.transform.LookAt(objforCapture);

                Debug.Log("intersectDis：" + intersectDis);
            }
        }

        /// <summary>
        /// The capture cameras cull by a single layer, so every child must be moved to that layer
        /// or it will not appear in the image.
        /// </summary>
        private void SetObjLayer(Transform obj, int layer)
        {
            Transform[] transforms = obj.GetComponentsInChildren<Transform>();
            foreach (var t in transforms)
            {
                t.gameObject.layer = layer;
            }
        }

        /// <summary>
        /// 生成缩略图
        /// </summary>
        /// <param name="objToCapture"></param>
        public void GenerateThumb(Transform objToCapture, System.Action<Texture2D> createOver = null)
        {
            // Returns the texture through createOver without writing a file; the camera clone and
            // object copy are destroyed once the texture arrives.
            Transform thumbObj = GameObject.Instantiate(objToCapture);
            SetObjLayer(thumbObj, LayerMask.NameToLayer("Thumb"));

            // Uses the thumbnail shot entry, rendered at its third size, which is 256 by 256 in
            // the default config.
            ShotCameraInfoAuto cameraInfo = rule.listShot[3];

            {
                ShotForCapture captrueCamClone = GameObject.Instantiate(captureCam) as ShotForCapture;
                AutoSetCameraTrans(PosType.FULL_FRONT, captrueCamClone.transform, thumbObj, cameraInfo.distance);
                captrueCamClone.objforCapture = thumbObj;
                captrueCamClone.GetComponent<Camera>().fieldOfView = cameraInfo.FOV;
                captrueCamClone.GetComponent<Camera>().cullingMask = 1 << LayerMask.NameToLayer("Thumb");

                var v = cameraInfo.listRt[2];
                captrueCamClone.renderRT = RenderTexture.GetTemporary((int)v.x, (int)v.y, 24);


                var temp = captrueCamClone.BeginCaptureAuto();
                temp.Subscribe(tex =>
                {

                    GameObject.Destroy(captrueCamClone.gameObject);
                    GameObject.Destroy(thumbObj.gameObject);
                    if (createOver != null) createOver(tex);
                });


            }
        }

        /// <summary>
        /// Renders one PNG per size in shot entry 3, each size into its own Thumb_Size{i} folder.
        /// </summary>
        private void CaptureThumbAuto(Transform objToCapture, string resName)
        {

            SetObjLayer(objToCapture, LayerMask.NameToLayer("Thumb"));

            ShotCameraInfoAuto cameraInfo = rule.listShot[3];

            // Captured by every callback; the object copy is destroyed only when the last size has
            // been written. With the default five sizes, that is the fifth callback.
            int CompleteCount = 0;

            for (int i = 0; i < cameraInfo.listRt.Count; i++)
            {
                ShotForCapture captrueCamClone = GameObject.Instantiate(captureCam) as ShotForCapture;
                AutoSetCameraTrans(PosType.FULL_FRONT, captrueCamClone.transform, objToCapture, cameraInfo.distance);
                captrueCamClone.objforCapture = objToCapture;
                captrueCamClone.GetComponent<Camera>().fieldOfView = cameraInfo.FOV;
                captrueCamClone.GetComponent<Camera>().cullingMask = 1 << LayerMask.NameToLayer("Thumb");

                var v = cameraInfo.listRt[i];
                // The temporary render texture is owned by the clone from here on; its Capture
                // coroutine releases it after reading the pixels.
                captrueCamClone.renderRT = RenderTexture.GetTemporary((int)v.x, (int)v.y, 24);



                string sd = string.Format("{0}/Thumb_Size{1}", RootSavePath, i);
                CreateDir(sd);


                captrueCamClone.savePath = string.Format("{0}/Thumb_Size{1}_{2}.png", sd, i, resName);

                var temp = captrueCamClone.BeginCaptureAuto();
                temp.Subscribe(tex =>
                {
                    Debug.Log("tex:" + captrueCamClone.savePath);

                    byte[] bytes = tex.EncodeToPNG();
                    File.WriteAllBytes(captrueCamClone.savePath, bytes);
                    GameObject.Destroy(captrueCamClone.gameObject);

                    CompleteCount++;

                    if (CompleteCount == cameraInfo.listRt.Count)
                    {
                        GameObject.Destroy(objToCapture.gameObject);
                    }
                });
            }
        }

        /// <summary>
        /// Renders every size of shot entries 0 to 2 from each entry's configured angle into
        /// Preview_Camera{n}_Size{i} folders, then destroys the object copy after the last image.
        /// </summary>
        public void CapturePreviewAuto(Transform objToCapture, string resName)
        {
            SetObjLayer(objToCapture, LayerMask.NameToLayer("ShaderPic"));

            int CompleteCount = 0;

            // Callbacks run from a coroutine after the frame ends, so both loops finish first and
            // totalCount already holds the full total when they fire. With the default config that
            // total is 4 + 4 + 4 = 12.
            int totalCount = 0;
            for (int n = 0; n < 3; n++)
            {
                ShotCameraInfoAuto cameraInfo = rule.listShot[n];
                // Set on the template rather than on each clone, so every clone inherits it;
                // without it, BeginCaptureAuto would log an error and emit nothing.
                captureCam.objforCapture = objToCapture;

                totalCount += cameraInfo.listRt.Count;

                for (int i = 0; i < cameraInfo.listRt.Count; i++)
                {
                    ShotForCapture captrueCamClone = GameObject.Instantiate(captureCam) as ShotForCapture;
                    AutoSetCameraTrans((PosType)cameraInfo.PositionType, captrueCamClone.transform, objToCapture, cameraInfo.distance);
                    captrueCamClone.GetComponent<Camera>().fieldOfView = cameraInfo.FOV;
                    captrueCamClone.GetComponent<Camera>().cullingMask = 1 << LayerMask.NameToLayer("ShaderPic");

                    var v = cameraInfo.listRt[i];
                    captrueCamClone.renderRT = RenderTexture.GetTemporary((int)v.x, (int)v.y, 24);



                    string sd = string.Format("{0}/Preview_Camera{1}_Size{2}", RootSavePath, n, i);
                    CreateDir(sd);

                    captrueCamClone.savePath = string.Format("{0}/Preview_Camera{1}_Size{2}_{3}.png", sd, n, i, resName);
                    var temp = captrueCamClone.BeginCaptureAuto();
                    temp.Subscribe(tex =>
                    {
                        Debug.Log("tex:" + captrueCamClone.savePath);

                        byte[] bytes = tex.EncodeToPNG();
                        File.WriteAllBytes(captrueCamClone.savePath, bytes);
                        GameObject.Destroy(captrueCamClone.gameObject);

                        CompleteCount++;

                        if (CompleteCount == totalCount)
                        {
                            GameObject.Destroy(objToCapture.gameObject);
                        }
                    });
                }
            }
        }

        /// <summary>
        /// Uses the single recorder camera rather than clones, so a second GIF started before the
        /// first finishes would overwrite its settings.
        /// </summary>
        public void CaptureGIFDemoAuto(Transform objToCapture, string resName)
        {
            Camera cameraDemo = captureDemo.GetComponent<Camera>();
            AutoSetCameraTrans((PosType)gifInfo.PositionType, cameraDemo.transform, objToCapture, gifInfo.distance);

            SetObjLayer(objToCapture, LayerMask.NameToLayer("GIF"));
            cameraDemo.cullingMask = 1 << LayerMask.NameToLayer("GIF");
            cameraDemo.fieldOfView = gifInfo.FOV;

            string sd = string.Format("{0}/GIF", RootSavePath);
            CreateDir(sd);

            // RotateSelf turns the object by RotateSpeed times the frame delta each update, so the
            // GIF shows it spinning at that many degrees per second.
            objToCapture.gameObject.AddComponent<RotateSelf>().speed = gifInfo.RotateSpeed;

            captureDemo.captureTime = gifInfo.captureTime;
            captureDemo.frameRate = gifInfo.frameRate;
            captureDemo.gifSavePath = string.Format("{0}/gif_{1}.gif", sd, resName);

            // On completion the spinner and the object copy are destroyed, then SaveOverCB runs.
            captureDemo.Begin(null, () =>
            {
                GameObject.Destroy(objToCapture.GetComponent<RotateSelf>());
                GameObject.Destroy(objToCapture.gameObject);

                if (SaveOverCB != null) SaveOverCB();
            });
        }
    }

    //相机规则
    public class CameraRuleAuto
    {
        /// <summary>
        /// Shot entries in the order the capture methods index them: 0 to 2 for previews, 3 for
        /// thumbnails.
        /// </summary>
        public List<ShotCameraInfoAuto> listShot
        {
            get; set;
        }
    }

    public class ShotCameraInfoAuto
    {
        public int Index
        {
            get; set;
        }

        public float FOV
        {
            get; set;
        }

        public float distance
        {
            get; set;
        }

        public int PositionType //位置类型
        {
            get; set;
        }

        /// <summary>
        /// Each Vector2 gives the width and height of one render texture; the fractional parts are
        /// dropped.
        /// </summary>
        public List<Vector2> listRt
        {
            get; set;
        }
    }

    /// <summary>
    /// Settings for the GIF pipeline, read from GIFInfoAuto.json.
    /// </summary>
    public class GifInfoAuto
    {
        public float FOV
        {
            get; set;
        }

        public float distance
        {
            get; set;
        }

        public int PositionType //位置类型
        {
            get; set;
        }

        public float RotateType //旋转类型
        {
            get; set;
        }

        /// <summary>
        /// Degrees per second, because RotateSelf multiplies it by Time.deltaTime.
        /// </summary>
        public float RotateSpeed //速度
        {
            get; set;
        }

        public int frameRate
        {
            get; set;
        }

        /// <summary>
        /// Passed to the recorder together with frameRate.
        /// </summary>
        public float captureTime
        {
            get; set;
        }
    }
}
