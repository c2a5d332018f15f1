/*
 * Builds the scene object for an ItemDataModel under a Root GameObject and reports the import
 * through ModelEventManager as StartImport, Importing, Success, Fail or Abnormal. Create places
 * Root from the data's stored transform. Boutique items become a RawImage panel with a zero-depth
 * BoxCollider, listed extensions are imported at once through AssetLoader, and other paths go to
 * ThreedModelLoader, which later calls OnLoadModelProgress and OnLoadModelComplete.
 * OnLoadModelComplete parents the model under Root, fits or restores its scale and recenters
 * children on the bounding box. It then attaches an AnimationPlayer and writes the fitted scale
 * and first-seen rotation back into the data for later loads.
 */
using PriviZo.AssimpTriLib;
using PriviZo.DataProvider.BaseData;
using PriviZo.DataProvider.DataConvert;
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Random = UnityEngine.Random;

namespace PriviZo.Model
{
    public class ItemModel : BaseInstance
    {
        #region 字段值
        /// <summary>
        /// Extensions for the immediate AssetLoader import, filled once by the static constructor;
        /// Create and CheckIsExtendFile look up the file's extension lowercased and without its
        /// leading dot, so 'Car.FBX' is looked up as 'fbx'.
        /// </summary>
        private static List<string> listModelFileExtensions;
        [CloneCopy]
        private Texture _previewImage;
        public Action<int, Sprite> OnAddPreViewAct;
        /// <summary>
        /// Set by Create for boutique items to the name of an .exe found in the item's folder, with
        /// .exe removed.
        /// </summary>
        private string _processName;
        /// <summary>
        /// Boutique folder path, copied from AbsolutePath during Create.
        /// </summary>
        private string _filePath;
        private string _fileName;
        [Regardless]
        private AnimationPlayer animationPlayer;
        public Texture PreviewImage
        {
            get
            {
                return _previewImage;
            }
        }
        /// <summary>
        /// Object produced by the load and parented under Root; it is null until
        /// OnLoadModelComplete runs with a loaded asset, so EnableModel does nothing before then.
        /// </summary>
        [Regardless]
        private GameObject modelObject = null;
        #endregion

        public ItemModel() { }

        public ItemDataModel ItemModelData
        {
            get
            {
                // Null when Data is not an ItemDataModel, because of the as cast.
                return Data as ItemDataModel;
            }
        }
        public ItemModel(BaseData data) : base()
        {
            // A data object of another type leaves Data null.
            Data = data as ItemDataModel;
        }

        /// <summary>
        /// 初始化
        /// </summary>
        /// <param name="data"></param>
        /// <param name="previewSprite"></param>
        /// <param name="eduType"></param>
        public ItemModel(BaseData data, Texture previewSprite, ItemDataModel.ModelType eduType)
        {
            // data must be an ItemDataModel: otherwise the cast yields null and the next line
            // throws NullReferenceException.
            this.Data = data as ItemDataModel;
            (this.Data as ItemDataModel).modelType = eduType;
            this._previewImage = previewSprite;
        }

        /// <summary>
        /// 初始化
        /// </summary>
        public ItemModel(BaseData data, ItemDataModel.ModelType modelType, ThreeDModelAnimInfo animInfo)
        {
            // Same precondition as the constructor with a preview texture: data of another type
            // makes the following line throw.
            this.Data = data as ItemDataModel;
            (this.Data as ItemDataModel).model3DAnimInfo = animInfo;
            ItemModelData.modelType = modelType;
        }

        private void LoadModelAsset()
        {
            // With no data or no path this does nothing, and no completion event comes from this
            // call.
            if (this.Data != null)
            {
                if (!string.IsNullOrEmpty(ItemModelData.AbsolutePath))
                {
                    // ThreedModelLoader reports progress through OnLoadModelProgress and finishes
                    // with OnLoadModelComplete, which runs before LoadModel returns when the file
                    // does not exist.
                    ThreedModelLoader.Instance.LoadModel(ItemModelData.AbsolutePath, OnLoadModelProgress, OnLoadModelComplete);
                }
            }
        }

        private void OnLoadModelProgress(float progress)
        {
            // Each loader progress tick is forwarded as an Importing event; the loader maps bundle
            // reading to 0–0.5 and asset loading to 0.5–1.
            var arg = new ModelEventArgs();
            arg.ImportType = ImportTypeEnum.Importing;
            arg.Progress = progress;
            arg.extData = ItemModelData.extData;
            ModelEventManager.Instance.modelEventDlgImport.Raise(this, arg);
        }

        /// <summary>
        /// 模型加载完成
        /// </summary>
        private void OnLoadModelComplete(ModelLoadInfo info)
        {
            // loadSuccess is false when the loader found no file or could not open the bundle, or
            // when Create caught an exception.
            if (info.loadSuccess)
            {
                //把加载模型封装到try-catch语句块中，以解决因为取消模型创建之类引起的异常。
                try
                {
                    // mainAsset is this request's own clone from ThreedModelLoader or the
                    // AssetLoader result; it can be null even on success, and Success is still
                    // raised below.
                    modelObject = info.mainAsset;
                    if (modelObject != null)
                    {
                        modelObject.transform.SetParent(this.Root.transform, false);
                        // The imported hierarchy takes the Root's layer, so it shares whatever
                        // camera culling and physics layer the Root was given.
                        SetLayer(modelObject.transform, this.Root.layer);

                        // A stored scale of one or zero counts as not yet fitted: Adjust3DModel
                        // fits the model and writes the result into LocalScale, so a later load of
                        // the same data takes the else branch and only rebuilds colliders.
                        if (ItemModelData.LocalScale == Vector3.one || ItemModelData.LocalScale == Vector3.zero)
                        {
                            Adjust3DModel(this.Root);
                            Adjust3DModelRotation(this.Root.transform);

                            if (this.Root.transform)
                            {
                                // Root's rotation is then set to the stored OriginRotation as an
                                // absolute value.
                                this.Root.transform.localRotation = Quaternion.Euler(ItemModelData.OriginRotation);
                            }
                        }
                        else
                        {
                            Adjust3DModelScale(this.Root);
                        }

                        #region 子模型调整
                        // Every direct child is shifted by the collider center and the center is
                        // zeroed, so the bounding box sits on Root's origin; e.g. center (0, 1, 0)
                        // moves a child at (0, 0, 0) to (0, -1, 0).
                        BoxCollider col = this.Root.GetComponent<BoxCollider>();
                        if (col != null)
                        {
                            //将所有子模型做偏移。使包围盒中心与自身坐标重合。

                            for (int i = this.Root.transform.childCount - 1; i >= 0; i--)
                            {
                                this.Root.transform.GetChild(i).localPosition -= col.center;
                            }
                            col.center = Vector3.zero;
                        }

                        #endregion

                        //播放动画
                        animationPlayer = this.Root.AddComponent<AnimationPlayer>();
                        this.animationPlayer.Init((this.Data as ItemDataModel).model3DAnimInfo, this);

                        // originLocalScale equal to one and originQua equal to identity count as
                        // unset: the first completed load records Root's fitted scale and
                        // rotation, and later loads keep those values.
                        if (ItemModelData.originLocalScale.Equals(Vector3.one))
                        {
                            ItemModelData.originLocalScale = this.Root.transform.localScale;
                        }
                        if (ItemModelData.originQua.Equals(Quaternion.identity))
                        {
                            ItemModelData.originQua = this.Root.transform.localRotation;
                            ItemModelData.OriginRotation = ItemModelData.originQua.eulerAngles;
                        }
                    }

                    // Raised whether or not mainAsset was null.
                    ModelEventArgs arg = new ModelEventArgs();
                    arg.ImportType = ImportTypeEnum.Success;
                    arg.FilePath = info.filePath;
                    arg.extData = ItemModelData.extData;
                    arg.Item = this;
                    ModelEventManager.Instance.modelEventDlgImport.Raise(this, arg);
                }
                catch (Exception)
                {
                    // Reached when fitting, collider or animation setup throws, for example when
                    // Root has already been destroyed; the partial model is destroyed and Abnormal
                    // is raised instead of Success.
                    Debug.LogWarning("Model has been destroyed");
                    if (modelObject != null)
                    {
                        UnityEngine.Object.Destroy(modelObject);
                    }
                    ModelEventArgs arg = new ModelEventArgs();
                    arg.ImportType = ImportTypeEnum.Abnormal;
                    arg.FilePath = info.filePath;
                    arg.extData = ItemModelData.extData;
                    arg.Item = this;
                    ModelEventManager.Instance.modelEventDlgImport.Raise(this, arg);
                }
            }
            else
            {
                // FilePath is null here when the failure comes from Create's catch, which does not
                // set it.
                ModelEventArgs arg = new ModelEventArgs();
                arg.ImportType = ImportTypeEnum.Fail;
                arg.FilePath = info.filePath;
                arg.extData = ItemModelData.extData;
                arg.Item = this;
                ModelEventManager.Instance.modelEventDlgImport.Raise(this, arg);
                Debug.LogError(string.Format("ItemModel load model fail." + info.filePath));
            }
        }

        /// <summary>
        /// 设置模型的图层
        /// </summary>
        /// <param name="trans"></param>
        /// <param name="_layer"></param>
        private void SetLayer(Transform trans, int _layer)
        {
            // Recurses depth first over the whole hierarchy, so every descendant gets the same
            // layer.
            trans.gameObject.layer = _layer;
            for (int i = 0; i < trans.childCount; i++)
            {
                SetLayer(trans.GetChild(i), _layer);
            }
        }

        /// <summary>
        /// 调整模型方向
        /// </summary>
        /// <param name="trans"></param>
        private void Adjust3DModelRotation(Transform trans)
        {
            if (trans != null)
            {
                // GetComponentInChildren also checks trans itself, so a boutique Root with a
                // RectTransform is left unrotated; other models turn 40 degrees around Y.
                RectTransform bouttReform = trans.GetComponentInChildren<RectTransform>();
                if (bouttReform != null)
                {
                    return;
                }
                else
                {
                    trans.Rotate(new Vector3(0f, 40f, 0f));
                }
            }
        }

        /// <summary>
        /// UI调整模型大小数据及其样式
        /// </summary>
        /// <param name="model">预设</param>
        public void Adjust3DModelScale(GameObject model)
        {
            // Used when the data already holds a fitted scale: Root keeps the scale Create gave
            // it, and only colliders and shaders are set up again.
            if (Root == null)
            {
                Debug.LogError("ItemModel transModel is NULL, and create Model failure!");
                return;
            }

            // Models with renderers get colliders through BoundsManager on the model and on Root;
            // a model with no renderer is handled as a boutique panel.
            Renderer[] rendees = model.GetComponentsInChildren<Renderer>();
            //添加判断条件，精品课模型加载无需重设模型。
            if (rendees != null && rendees.Length != 0)
            {
                //所有模型及其子模型合并后 boxCollider  刨除缩放 原始的包围盒子。
                BoxCollider boxCollider = BoundsManager.Instance.AddBoxCollider2GObjRecursive(model, model.transform.parent);
                //重新设定shader加载线程，防止模型渲染shader过长
                ModelUtility.ResetModelShader(model);
                //重新添加包围盒坐标的更新
                BoundsManager.Instance.AddBoxCollider2GObjRecursive(Root, Root.transform.parent);
            }
            else
            {
                #region 精品课处理
                // Boutique panel: existing colliders in the hierarchy are destroyed at the end of
                // the frame and replaced by one on Root sized to the panel, e.g. sizeDelta (800,
                // 600) gives (800, 600, 0).
                RectTransform rectTransform = model.GetComponent<RectTransform>();
                if (rectTransform != null)
                {
                    BoxCollider[] cols = model.GetComponentsInChildren<BoxCollider>();
                    if (cols != null)
                    {
                        for (int i = 0; i < cols.Length; i++)
                        {
                            UnityEngine.Object.Destroy(cols[i]);
                        }
                    }
                    BoxCollider modelCol = Root.AddComponent<BoxCollider>();
                    Vector3 modelSize = new Vector3(rectTransform.sizeDelta.x, rectTransform.sizeDelta.y, 0);
                    modelCol.size = modelSize;
                }
                #endregion
            }
        }
        /// <summary>
        /// 调整模型数据及其样式
        /// </summary>
        /// <param name="model">预设</param>
        public void Adjust3DModel(GameObject model)
        {
            Renderer[] rendees = model.GetComponentsInChildren<Renderer>();
            //添加判断条件，精品课模型加载无需重设模型。
            if (rendees != null && rendees.Length != 0)
            {
                // Target size for the longest side of the model's bounding box, used by
                // ResetModelScaleByBoxCollider.
                float size = 130;

                BoxCollider boxCollider = BoundsManager.Instance.AddBoxCollider2GObjRecursive(model, model.transform.parent);

                // Rotation is reset by model type before the scale is computed from the collider
                // taken above.
                ResetModelDirection(model);
                ResetModelScaleByBoxCollider(model, boxCollider, size);
                ItemModelData.LocalScale = model.transform.localScale;

                //重新设定shader加载线程，防止模型渲染shader过长
                ModelUtility.ResetModelShader(model);
            }
            else
            {
                #region 精品课处理
                RectTransform rectTransform = model.GetComponent<RectTransform>();
                if (rectTransform != null)
                {
                    // modelObject is already under Root from OnLoadModelComplete; the panel is
                    // reset to zero rotation, zero position and unit scale before its collider is
                    // rebuilt as in Adjust3DModelScale.
                    modelObject.transform.SetParent(this.Root.transform);
                    rectTransform.localRotation = Quaternion.Euler(Vector3.zero);
                    rectTransform.localPosition = Vector3.zero;
                    rectTransform.localScale = Vector3.one;
                    BoxCollider[] cols = model.GetComponentsInChildren<BoxCollider>();
                    if (cols != null)
                    {
                        for (int i = 0; i < cols.Length; i++)
                        {
                            UnityEngine.Object.Destroy(cols[i]);
                        }
                    }
                    BoxCollider modelCol = Root.AddComponent<BoxCollider>();
                    Vector3 modelSize = new Vector3(rectTransform.sizeDelta.x, rectTransform.sizeDelta.y, 0);
                    modelCol.size = modelSize;
                }
                #endregion
            }
        }

        /// <summary>
        /// 移除模型的Animation组件
        /// </summary>
        /// <param name="model"></param>
        private void RemoveAnimation(GameObject model)
        {
            // DestroyImmediate removes the Animators at once instead of at the end of the frame,
            // so later code in the same frame no longer finds them.
            Animator[] anis = model.GetComponentsInChildren<Animator>();
            for (int i = 0; i < anis.Length; i++)
            {
                UnityEngine.Object.DestroyImmediate(anis[i]);
            }
        }
        //=============================重新计算模 大小和位置 start===============================

        /// <summary>
        /// 重设模型状态
        /// </summary>
        /// <param name="gobj"></param>
        private void ResetModelDirection(GameObject gobj)
        {
            // Only eduLibModel and VRLifeModel are reoriented, to 0 and 180 degrees around Y; any
            // other type keeps its rotation.
            switch (ItemModelData.modelType)
            {
                case ItemDataModel.ModelType.eduLibModel:
                    gobj.transform.localRotation = Quaternion.Euler(Vector3.zero);
                    break;
                case ItemDataModel.ModelType.VRLifeModel:
                    gobj.transform.localRotation = Quaternion.Euler(new Vector3(0, 180, 0));
                    break;
            }
        }

        /// <summary>
        /// 缩放模型到指定全屏比例
        /// </summary>
        /// <param name="gobj">模型</param>
        /// <param name="boxCollider">模型包围盒</param>
        /// <param name="size">全屏比例</param>
        private void ResetModelScaleByBoxCollider(GameObject gobj, BoxCollider boxCollider, float size)
        {
            // Box sides are multiplied by lossyScale.x, ratio is size over the largest side (1 if
            // that side is zero), and the per-axis ratio of lossy scale to Root's local scale is
            // averaged. E.g. box (2, 4, 1) with all scales 1 and size 130: largest side 4, ratio
            // 32.5, so the local scale becomes (32.5, 32.5, 32.5).
            Vector3 lScale = gobj.transform.lossyScale;
            Vector3 boxScale = new Vector3(boxCollider.size.x * lScale.x, boxCollider.size.y * lScale.x, boxCollider.size.z * lScale.x);
            float boxMax = Mathf.Max(boxScale.x, boxScale.y, boxScale.z);
            float ratio = size / (boxMax == 0 ? 1 : boxMax);
            float ratioModel = ((ratio * lScale.x / Root.transform.localScale.x) + (ratio * lScale.y / Root.transform.localScale.y) + (ratio * lScale.z / Root.transform.localScale.z)) / 3;
            gobj.transform.localScale = new Vector3(ratioModel, ratioModel, ratioModel);
        }

        /// <summary>
        /// 重设模型位置
        /// </summary>
        /// <param name="gObj"></param>
        /// <param name="boxCollider"></param>
        private void ResetModelPosByBoxCollider(GameObject gObj, BoxCollider boxCollider)
        {
            //必须将模型本身坐标置为0，否则会有偏移量
            gObj.transform.localPosition = Vector3.zero;
        }
        //=============================重新计算模 大小和位置 end===============================
        /// <summary>
        /// 创建3d模型
        /// </summary>
        /// <param name="parent">父级</param>
        /// <param name="callback">回调</param>
        public override void Create(GameObject parent, Action callback)
        {
            base.Create(parent, callback);
            try
            {
                // Root is created only when it does not exist yet, taking position, rotation and
                // scale from the data.
                if (this.Root == null)
                {
                    this.Root = new GameObject("Model3D");
                    if (parent != null)
                    {
                        this.Root.transform.SetParent(parent.transform, false);
                    }
                    this.Root.transform.localPosition = this.Data.LocalPosition;
                    this.Root.transform.localRotation = Quaternion.Euler(this.Data.LocalRotation);
                    this.Root.transform.localScale = this.Data.LocalScale;
                }
                //--消息传递出到UI层，又到界面这边   
                if (!string.IsNullOrEmpty(ItemModelData.AbsolutePath) && ItemModelData.modelProgres == ItemDataModel.ModelProgres.YES)
                {

                    // StartImport is raised only when a path is set and modelProgres is YES, and
                    // it carries the data's nSaveNum and nTotalNum counters.
                    ModelEventArgs arg = new ModelEventArgs();
                    arg.ImportType = ImportTypeEnum.StartImport;
                    arg.nSaveNum = ItemModelData.nSaveNum;
                    arg.nTotalNum = ItemModelData.nTotalNum;
                    ModelEventManager.Instance.modelEventDlgImport.Raise(this, arg);
                }
                //------------------end-----------------
                if (ItemModelData.modelType == ItemDataModel.ModelType.boutique)// 如果该模型属于精品课类型
                {
                    // Boutique items are not loaded as models: the folder at AbsolutePath is
                    // scanned for an executable, and Root becomes a UI panel.
                    this._filePath = ItemModelData.AbsolutePath;
                    if (Directory.Exists(this._filePath))
                    {
                        DirectoryInfo modelDir = new DirectoryInfo(this._filePath);
                        FileInfo[] allFile = modelDir.GetFiles();
                        for (int j = 0; j < allFile.Length; j++)
                        {
                            this._fileName = allFile[j].Name;
                            // The last file whose name contains .exe wins, and every .exe in the
                            // name is removed, e.g. Lesson.exe gives _processName Lesson.
                            if (this._fileName.Contains(".exe"))
                            {
                                this._processName = _fileName.Replace(".exe", string.Empty);
                            }
                        }
                    }
                    else
                    {
                        Debug.LogError("Boutique Model Path invalid");
                    }

                    // Adding a RectTransform replaces Root's Transform, which the cast on the next
                    // line needs in order to be non-null.
                    RectTransform bouttReform = this.Root.AddComponent<RectTransform>();
                    RectTransform trans = this.Root.transform as RectTransform;
                    trans.sizeDelta = new Vector2(this.Data.Width, this.Data.Height);
                    RawImage readImage = this.Root.AddComponent<RawImage>();

                    if (this._previewImage != null)
                    {
                        readImage.texture = this._previewImage;
                    }
                    else if (!string.IsNullOrEmpty(ItemModelData.thumbPath))
                    {

                    }

                    // Zero-depth collider matching the panel, e.g. Width 400 and Height 300 give
                    // (400, 300, 0).
                    BoxCollider col = this.Root.AddComponent<BoxCollider>();
                    col.size = new Vector3(this.Data.Width, this.Data.Height, 0);
                }
                else
                {
                    // 'D:/m/Car.FBX' gives '.FBX', then 'fbx'. A path with no extension gives ''
                    // and goes to LoadModelAsset. A null path makes GetExtension return null, so
                    // IndexOf throws and the catch below reports Fail.
                    string extend = Path.GetExtension(ItemModelData.AbsolutePath);
                    extend = extend.Substring(extend.IndexOf(".") + 1).ToLower();
                    // Listed formats are imported synchronously within this call; everything else,
                    // including bundle files, is handed to ThreedModelLoader.
                    if (!string.IsNullOrEmpty(extend) && listModelFileExtensions.Contains(extend))
                    {
                        AssetLoaderOptions options = PriviZo.AssimpTriLib.AssetLoaderOptions.CreateInstance();
                        options.AutoPlayAnimations = true;
                        // The loader is disposed as soon as the synchronous import returns.
                        using (var assetLoader = new AssetLoader())
                        {
                            if (extend == "fbx")
                            {
                                // FBX imports are scaled by 0.01 relative to the other formats.
                                options.Scale = 0.01f;
                            }
                            var resGameObj = assetLoader.LoadFromFileWithTextures(ItemModelData.AbsolutePath, options);
                            resGameObj.transform.SetParent(this.Root.transform, false);
                            // The result is wrapped as a successful ModelLoadInfo without
                            // filePath, so the Success event for this route carries a null
                            // FilePath.
                            ModelLoadInfo modelInfo = new ModelLoadInfo();
                            modelInfo.loadSuccess = true;
                            modelInfo.mainAsset = resGameObj;
                            OnLoadModelComplete(modelInfo);
                        }
                    }
                    else
                    {
                        LoadModelAsset();
                    }
                }
            }
            catch (Exception e)
            {
                // Any exception thrown above is logged and turned into a Fail report with no file
                // path.
                Debug.LogError(e);
                ModelLoadInfo modelInfo = new ModelLoadInfo();
                modelInfo.loadSuccess = false;
                OnLoadModelComplete(modelInfo);
            }
            // Runs after every branch, failure included; on the ThreedModelLoader route the model
            // may still be loading when it fires.
            if (callback != null)
                callback();
        }

        /// <summary>
        /// 设置模型可用状态
        /// </summary>
        /// <param name="enable"></param>
        public void EnableModel(bool enable)
        {
            // No effect until a load has produced modelObject; Root itself stays active.
            if (modelObject != null)
            {
                modelObject.SetActive(enable);
            }
        }

        /// <summary>
        /// 递归设置图层
        /// </summary>
        /// <param name="trans"></param>
        private void ChangeLayerRecursively(Transform trans, string layername)
        {
            // Same recursive walk as SetLayer, but the layer is looked up by name.
            trans.gameObject.layer = LayerMask.NameToLayer(layername);
            for (int i = 0; i < trans.childCount; i++)
            {
                Transform child = trans.GetChild(i);
                child.gameObject.layer = LayerMask.NameToLayer(layername);
                ChangeLayerRecursively(child, layername);
            }
        }

        /// <summary>
        /// 判断是否是可解析的模型
        /// </summary>
        /// <param name="filePath"></param>
        /// <returns></returns>
        public static bool CheckIsExtendFile(string filePath)
        {
            // Uses the same extension normalization as Create: 'scene.OBJ' returns true,
            // 'notes.txt' and a path without extension return false, and a null path throws
            // because GetExtension returns null.
            bool isExtend = false;
            string extendName = Path.GetExtension(filePath);
            extendName = extendName.Substring(extendName.IndexOf(".") + 1).ToLower();
            if (!string.IsNullOrEmpty(extendName) && listModelFileExtensions.Contains(extendName))
            {
                isExtend = true;
            }
            return isExtend;
        }

        /// <summary>
        /// 预设值，需要的解析的常用模型类型扩展
        /// </summary>
        static ItemModel()
        {
            //1.必备后缀
            listModelFileExtensions = new List<string>();
            // Runs once before the first use of ItemModel, so the list exists before Create or
            // CheckIsExtendFile read it.
            listModelFileExtensions.Add(".ab");//unity 自带格式
            listModelFileExtensions.Add(".assetbundle");

            //2.注意新增的后缀fbx必须进行缩放 0.01
            listModelFileExtensions.Add("dae");
            listModelFileExtensions.Add("obj");
            listModelFileExtensions.Add("fbx");
            listModelFileExtensions.Add("3ds");
            listModelFileExtensions.Add("3mf");
    
        }
    }
}
