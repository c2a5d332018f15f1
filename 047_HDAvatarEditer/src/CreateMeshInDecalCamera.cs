/*
 * Drives an offscreen orthographic camera that bakes decals into a render texture and feeds that
 * texture into a skinned mesh's material. Callers either call one of the Init overloads directly
 * or enqueue batches of RenderDecalInfo through AddRenderQueue. Update dequeues one batch only
 * when no render is in progress, and the busy flag stays set until RenderFinished deactivates the
 * camera. Each decal is a child object carrying a DecalRender and is kept in DecalInCamera by
 * name, so adding, deleting and the Change* edits all go through that dictionary.
 * SetBackGroundDecal puts the target's original texture on a quad behind the decals, and
 * ReCoverTex later writes that texture back onto the target material.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using System;


namespace HDAvatarEditer
{
    public class CreateMeshInDecalCamera : MonoBehaviour
    {   
        /// <summary>
        ///相机视口的宽度，长度。暂时不用去写
        /// </summary>
        public float width = 100;        
        public float height = 100;
        /// <summary>
        /// 指向DecalCamera
        /// </summary>
        public Camera CurrentCamera = null;   //current container
        //指向DecalMesh
        public GameObject MeshObj = null;
        /// <summary>
        ///渲染目标物体，比如身体或者什么
        /// </summary>
        public GameObject RenderTargetObj = null;
        /// <summary>
        /// 当前DecalCamera中的背景mesh的渲染器
        /// </summary>
        public MeshRenderer BGQuadRender = null;
        public Mesh mesh;
        public Material mat;
        public DecalRender.DECALTYPE CameraType;
        /// <summary>
        /// Decal Mat的值
        /// </summary>
        public Material DecalMat = null;
        #region 几个关键的值
        /// <summary>
        /// 当前Decal相机的渲染宽度，一般是4096
        /// </summary>
        public float DecalResolutionRadio = 4096f;
        /// <summary>
        /// 保存当前渲染对象的 Decal贴图
        /// </summary>
        private RenderTexture Rtex;
        /// <summary>
        ///根据MeshObj 实例化出来的对象
        /// </summary>
        private GameObject MeshObjInst = null;
        /// <summary>
        /// 当前Renderer中存的背景图Texture，这个必须每次都赋值，因为不赋值就显示灰色了
        /// </summary>
        private Texture BGTex = null;
        /// <summary>
        /// 在相机里面所有的Decal物体,因为已经在相机里面渲染完成了，所以可以把Decal已经渲染完成的DecalRender组件修改一下
        /// 然后Init一下DecalCamera即可。  
        /// </summary>
        public Dictionary<string, DecalRender> DecalInCamera = new Dictionary<string, DecalRender>();
        /// <summary>
        /// 原始BgTex 用于将mat设置为 null 的时候recover
        /// </summary>
        private Texture OrginTex = null;
        /// <summary>
        /// Shader property name on the target material that received Rtex; ReCoverTex writes
        /// OrginTex back under this name.
        /// </summary>
        private string OrginTexName;

        /// <summary>
        /// 材质的index
        /// </summary>
        private int MatIndexForTarget = 0;
        #endregion
        /// <summary>
        /// Render type of the decals now in the camera. An empty string means none yet, and a
        /// change of type in Init deletes every decal in the camera.
        /// </summary>
        private string type = "";
        /// <summary>
        /// 背景贴图列表，当前使用的对象
        /// 正面侧脸， 肤色，五官，肤色，五官等
        /// </summary>
        public Dictionary<int, Texture> BGTexList = new Dictionary<int, Texture>();
        /// <summary>
        /// 上一个值
        /// </summary>
        public Dictionary<int, Texture> BGOldTexList = new Dictionary<int, Texture>();
        /// <summary>
        /// 是否正在渲染
        /// </summary>
        private bool isRenderingDecal = false;
        /// <summary>
        /// Pending batches. Update takes at most one per frame, and only while isRenderingDecal is
        /// false.
        /// </summary>
        private Queue<List<RenderDecalInfo>> RenderDecalInfos = new Queue<List<RenderDecalInfo>>();    //背景贴法，   
        //UI 显示出给技术美术用的
        public Texture2D textarget = null;

        /// <summary>
        /// Set in Awake, so with several instances the last one to wake is the one held here. Init
        /// reads it only to decide whether to call CreateDecalCamera.ShowQuad.
        /// </summary>
        public static CreateMeshInDecalCamera DecalCameraInst = null;
        private void Awake()
        {            
            DecalCameraInst = this;
        }

        /// <summary>
        /// 丢缓存队列里面去把
        /// </summary>
        /// <param name="ListInfo"></param>
        public void AddRenderQueue(List<RenderDecalInfo> ListInfo)
        {
            // The list is queued by reference, and the batch Init empties it once processed, so
            // the caller's list ends up empty.
            RenderDecalInfos.Enqueue(ListInfo);
        }


        /// <summary>
        ///按渲染信息列表初始化Camera并渲染
        /// </summary>
        /// <param name="ListInfo"></param>
        public void Init(List<RenderDecalInfo> ListInfo)
        {
            // Calls CreateDecalCamera.ShowQuad only when the background quad is hidden; the
            // SetActive below enables the quad either way.
            if(!BGQuadRender.gameObject.activeSelf)
            {
                if(DecalCameraInst != null)
                {
                    CreateDecalCamera.ShowQuad();
                }
            }
            BGQuadRender.gameObject.SetActive(true);
            // Every entry reconfigures the same camera and target, so after the loop the last
            // entry's settings are in effect, while decals from all entries have been added.
            for (int i = 0; i < ListInfo.Count; i++)
            {            
                // Restricts the camera to a single layer: RenderLayer 8 gives mask 1 << 8 = 256.
                CurrentCamera.cullingMask = 1 << ListInfo[i].RenderLayer;
                DecalResolutionRadio = ListInfo[i].ResolutionRadio;
                //camera Init
                Rtex = ListInfo[i].decalRenderTex;
                CurrentCamera.orthographic = true;
                CurrentCamera.orthographicSize = 1;
                // A square viewport of the resolution, e.g. 4096 gives a 4096x4096 pixel rect.
                // With orthographicSize 1 and a square aspect, the view spans -1..1 on both axes,
                // the range DecalRender builds its vertices in.
                CurrentCamera.pixelRect = new Rect(0, 0, DecalResolutionRadio, DecalResolutionRadio);
                CurrentCamera.targetTexture = Rtex;
                //Target Init
                RenderTargetObj = ListInfo[i].RenderTarget;
                // A missing target stops the batch. The flag is cleared so Update can start the
                // next batch, and the remaining entries and the list itself are left as they are.
                if(RenderTargetObj == null)
                {
                    Debug.Log("RenderTargetObj is null in Init!");
                    isRenderingDecal = false;
                    return;
                }
                // The target needs a SkinnedMeshRenderer, and materialIndex must lie within its
                // material array. Because these are shared materials, the texture set below shows
                // on every renderer using that material.
                Material[] mats = RenderTargetObj.GetComponent<SkinnedMeshRenderer>().sharedMaterials;
                var TargetMat = mats[ListInfo[i].materialIndex];//第一个对象的texture
                //Background 
                BGTex = ListInfo[i].originBGTex;    //用原始背景
                if (type == "")
                {
                    type = ListInfo[i].renderType;
                }
                // Values are copied into a list first because DeleteDecal removes entries, and
                // removing while enumerating the dictionary would throw.
                if (type != ListInfo[i].renderType)     //如果类型发生变化，那么把之前的都给清除掉
                {
                    List<DecalRender> InCamera = DecalInCamera.Values.ToList<DecalRender>();
                    foreach (var item in InCamera)
                    {
                        DeleteDecal(item.DecalName);
                    }
                    type = ListInfo[i].renderType;
                }
                // The target's TexName slot now samples Rtex, and the original texture moves onto
                // the background quad so the baked result still shows it under the decals. The
                // index and name are kept for ReCoverTex.
                if (BGTex != null)
                {
                    TargetMat.SetTexture(ListInfo[i].TexName, Rtex);
                    SetBackGroundDecal(BGTex);
                    MatIndexForTarget = ListInfo[i].materialIndex;
                    OrginTexName = ListInfo[i].TexName;
                }
                else
                {
                    Debug.Log("BGTex is null!");
                }
                //Decal Data Modify 
                ModifyDecal(ListInfo[i].modifiertype, ListInfo[i].decalData);
            }
            ListInfo.Clear();
            // Parks the camera rig 1,000,000 units above the main camera. This needs Camera.main
            // and a parent transform on the decal camera.
            CurrentCamera.transform.parent.localPosition = Camera.main.transform.position + new Vector3(0, 1000000f, 0);
            // isRenderingDecal stays true after this, so the queue waits until RenderFinished is
            // called.
            CurrentCamera.gameObject.SetActive(true);
        }
        /// <summary>
        ///   修改类型  
        ///   1 对内部修改 包括余光 和mesh  
        ///   2 Camera外部Target修改 ，Shader修改  Init Camera  
        /// </summary>
        /// <param name="ResolutionRadio"> DecalCamera size </param>
        /// <param name="renderType">Decal Type</param>
        /// <param name="RenderTarget">Render 对象</param>
        /// <param name="originBGTex">渲染Mesh上面的Material背景。 用这个来渲染</param>
        /// <param name="decalRenderTex">Decal的RenderTexture</param>
        /// <param name="TexName">原始的Texture Name _MaterialName</param>
        /// <param name="RenderLayer">camera的RenderLayer</param>
        /// <param name="isReInit">是否重新初始化Camera</param>
        /// <param name="materialIndex">Material 序号</param>
        /// <param name="targetdisplay">Camera TargetDisplay </param>
        /// <param name="modifyType">更改DecalData的数据类型，比如Add Delete之类的</param>
        /// <param name="decalData">具体的decalData数据</param>
        public void Init(float ResolutionRadio, string renderType, GameObject RenderTarget, Texture originBGTex, RenderTexture decalRenderTex, string TexName, int RenderLayer, bool isReInit, int materialIndex = 0, int targetdisplay = 1, MODIFYDECALTYPE modifyType = MODIFYDECALTYPE.None, DecalRenderData decalData = null)
        {
            // Unlike the batch form, this single-decal Init sets the camera object's layer instead
            // of its culling mask, and added decals copy that layer. It also moves the background
            // quad to RenderLayer. It does not reposition or activate the camera and does not
            // touch isRenderingDecal.
            if (!BGQuadRender.gameObject.activeSelf)
            {
                if (DecalCameraInst != null)
                {
                    CreateDecalCamera.ShowQuad();
                }
            }
            CurrentCamera.gameObject.layer = RenderLayer;
            DecalResolutionRadio = ResolutionRadio;
            //camera Init
            Rtex = decalRenderTex;
            CurrentCamera.orthographic = true;
            CurrentCamera.orthographicSize = 1;            
            CurrentCamera.pixelRect = new Rect(0, 0, DecalResolutionRadio, DecalResolutionRadio);
            CurrentCamera.targetTexture = Rtex;
            //Target Init
            RenderTargetObj = RenderTarget;
            Material[] mats = RenderTargetObj.GetComponent<SkinnedMeshRenderer>().sharedMaterials;
            var TargetMat = mats[materialIndex];//第一个对象的texture

            //Background 
            BGTex = originBGTex;    //用原始背景
            if(type == "")
            {
                type = renderType;
            }
            if(type != renderType)     //如果类型发生变化，那么把之前的都给清除掉
            {
                List<DecalRender> InCamera = DecalInCamera.Values.ToList<DecalRender>();
                foreach(var item in InCamera)
                {
                    DeleteDecal(item.DecalName);
                }
                type = renderType;
                Debug.Log("decaltype_"+type);
            }

            if (BGTex != null)
            {
                TargetMat.SetTexture(TexName, Rtex);
                SetBackGroundDecal(BGTex);
                // The background quad joins RenderLayer, the layer the camera object and new
                // decals also get in this overload.
                BGQuadRender.gameObject.layer = RenderLayer;
                MatIndexForTarget = materialIndex;
                OrginTexName = TexName;
            }
            else
            {
                Debug.Log("BGTex is null!");
            }
            //Decal Data Modify
            ModifyDecal(modifyType, decalData);
        }
        /// <summary>
        /// reset init camera by target
        /// </summary>
        public void ResetInitInfo(GameObject RenderTarget, string TexName, int materialIndex = 0)
        {
        }
        //修改Decal
        public void ModifyDecal(MODIFYDECALTYPE type, DecalRenderData data)
        {
            // The modify type is ignored; every call with data re-adds the decal, replacing any
            // existing one of the same name.
            gameObject.SetActive(true);
            // With no data, only the activation above happens, which is what an Init call without
            // decalData amounts to here.
            if (data == null)
            {
                return;
            }
            AddNewDecalToCamera(data);
        }
        public void RenderFinished()
        {
            // Acts only while a queued batch is in progress. Deactivating the camera stops it
            // rendering into Rtex, and clearing the flag lets Update dequeue the next batch.
            if (isRenderingDecal)
            {
                CurrentCamera.gameObject.SetActive(false);
                isRenderingDecal = false;
            }
        }
        public void ChangeDecalAlpha(DecalRenderData data)
        {
            // An unknown name does nothing; the same holds for the other Change* methods.
            if (DecalInCamera.ContainsKey(data.DecalName))
            {
                DecalRender decalre;
                DecalInCamera.TryGetValue(data.DecalName, out decalre);
                if (decalre != null)
                {
                    decalre.SetDecalAlpha(data.AlphaValue);
                }
            }
        }
        /// <summary>
        /// 更新高光颜色
        /// </summary>
        /// <param name="data"></param>
        public void ChangeHightLightColor(DecalRenderData data)
        {
            if (data.decaltype == DecalRender.DECALTYPE.Decal)   //Decal类型不修改高光
            {
                return;
            }
            if (DecalInCamera.ContainsKey(data.DecalName))
            {
                DecalRender decalre;
                DecalInCamera.TryGetValue(data.DecalName, out decalre);
                if (decalre != null)
                {
                    decalre.SetDecalAlpha(data.HightLightColorAtten);
                }
            }
        }

        /// <summary>
        /// DecalRender rebuilds the vertices from the initial ones, so the data's scale, rotation
        /// and move are absolute values, not steps added to the previous edit.
        /// </summary>
        public void ChangeDecalTransform(DecalRenderData data)
        {
            if (DecalInCamera.ContainsKey(data.DecalName))
            {
                DecalRender decalre;
                DecalInCamera.TryGetValue(data.DecalName, out decalre);
                if (decalre != null)
                {
                    decalre.DoRenderDecal(data);
                }
            }
        }
        /// <summary>
        /// DecalRender ignores colour for Specu decals.
        /// </summary>
        public void ChangeDecalColor(DecalRenderData data)
        {
            if (DecalInCamera.ContainsKey(data.DecalName))
            {
                DecalRender decalre;
                DecalInCamera.TryGetValue(data.DecalName, out decalre);
                if (decalre != null)
                {
                    decalre.SetDecalColor(data.DecalColor);
                }
            }
        }
        /// <summary>
        /// 添加Decal到Camera里面进行渲染。
        /// </summary>
        /// <param name="decal"></param>
        public void AddNewDecalToCamera(DecalRenderData decal)
        {
            // Replacement uses Destroy, which removes the old object at the end of the frame, so
            // for the rest of this frame the old and new objects share the name.
            if (DecalInCamera.ContainsKey(decal.DecalName))   //如果已经包含了，先删除， 不然就是同样的mesh了
            {
                DecalRender oldDr;
                DecalInCamera.TryGetValue(decal.DecalName, out oldDr);
                DecalInCamera.Remove(decal.DecalName);
                Destroy(oldDr.gameObject);
            }
            // MeshObj is cloned as the carrier and parented at this object's origin; DecalRender
            // then builds its quad on it.
            MeshObjInst = Instantiate(MeshObj);
            MeshObjInst.layer = gameObject.layer;
            MeshObjInst.name = decal.DecalName;
            MeshObjInst.transform.parent = this.transform;
            MeshObjInst.transform.localPosition = Vector3.zero;
            DecalRender decalRender = MeshObjInst.AddComponent<DecalRender>();
            // This layer wins over the one copied from this object above, so the decal ends up on
            // the camera object's layer.
            decalRender.gameObject.layer = CurrentCamera.gameObject.layer;
            // InitDecal must run before DoRenderDecal, because the transform step reads the
            // initial vertices that InitDecal stores.
            decalRender.InitDecal(decal);
            decalRender.DoRenderDecal(decal);
            RenderTexture.active = Rtex;
            DecalInCamera.Add(decal.DecalName, decalRender);
            RenderTexture.active = null;
        }
        public void SetBackGroundDecal(Texture tex)
        {
            if (tex == null || BGQuadRender == null)
                return;
            Material[] mats = BGQuadRender.sharedMaterials;
            Material matcopy = null;
            // Instantiate appends "(Clone)" to names, so the asset material is copied only on the
            // first call, and later calls reuse and edit the same copy.
            if (!mats[0].name.EndsWith("(Clone)"))
            {
                matcopy = Instantiate(mats[0]);
            }
            else { matcopy = mats[0];  }
            matcopy.SetTexture("_MainTex", tex);
            mats[0] = matcopy;
            BGQuadRender.sharedMaterials = mats;
            // Remembered so ReCoverTex can put this texture back on the target material.
            OrginTex = tex;
        }
        //刷新DecalCamera：清空当前DecalCamera中所有的Decal
        public void RefreshDecalCamera()
        {

            // Same copy-then-delete pattern as in Init, for the same reason.
            List<DecalRender> InCamera = DecalInCamera.Values.ToList<DecalRender>();
            foreach (var item in InCamera)
            {
                DeleteDecal(item.DecalName);
            }
        }
        /// <summary>
        /// 从CurrentCamera里面删除当前的decal
        /// </summary>
        /// <param name="decalName"></param>
        public void DeleteDecal(string decalName)
        {
            // DestroyImmediate removes the object at once, unlike the deferred Destroy used when a
            // decal is replaced.
            if (DecalInCamera.ContainsKey(decalName))
            {
                DecalRender omr;
                DecalInCamera.TryGetValue(decalName, out omr);
                DecalInCamera.Remove(decalName);                
                DestroyImmediate(omr.gameObject);
            }
        }
        public void AddDecal(string decalName, DecalRender decalRender)
        {
            // A name already present keeps its existing renderer, and the one passed in is not
            // stored; AddNewDecalToCamera replaces instead.
            if (!DecalInCamera.ContainsKey(decalName))
            {
                DecalInCamera.Add(decalName, decalRender);
            }
        }
        /// <summary>
        /// 把渲染目标材质上的贴图恢复为原始贴图
        /// </summary>
        public void ReCoverTex()
        {
            // Nothing is restored before an Init has set a target. After one, the TexName slot
            // gets back the texture last given to SetBackGroundDecal.
            if (RenderTargetObj == null)
                return;
            Material[] mats = RenderTargetObj.GetComponent<SkinnedMeshRenderer>().sharedMaterials;
            var TargetMat = mats[MatIndexForTarget];//第一个对象的texture
            TargetMat.SetTexture(OrginTexName, OrginTex);
        }
        void Update()
        {
            // One batch at a time: nothing is dequeued until RenderFinished, or an Init that hits
            // a null target, clears the flag.
            if (isRenderingDecal == true)
            {
                return;
            }
            if (RenderDecalInfos == null || RenderDecalInfos.Count == 0)
                return;
            if (CurrentCamera != null)
            {
                CurrentCamera.gameObject.SetActive(true);
            }
            // Set before Init so that a batch failing on a null target can clear it again inside
            // Init.
            isRenderingDecal = true;
            List<RenderDecalInfo> renderInfo = RenderDecalInfos.Dequeue();
            Init(renderInfo);
        }
    }
}
