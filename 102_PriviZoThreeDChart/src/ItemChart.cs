/*
 * Builds and maintains the Unity object for one chart item whose state lives in an ItemDataChart
 * held in the inherited Data. CreateModel fills the chart info from a template and calls Create,
 * which makes Root and applies the saved transform. Create then either renders SVG or bitmap
 * content through SVGParseComplete, CreateSVG and CreateBMP, or goes through ParseCompeleted and
 * CreateItem. CreateItem either shows a cropped texture from ResFile or builds the 3D chart in
 * UpdateChart, which sizes Root's collider and writes width, height and depth back into the data.
 * SyncData copies Root's transform back into the data, and SetScale relies on the chart object
 * that UpdateChart stored.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using PriviZo.DataProvider.BaseData;
using UnityEngine;
using UnityEngine.UI;
using _3DPPT_IMAGE;
using PriviZo.DataProvider.DataConvert;
using SVGImporter;
using UnityEngine.Events;
using UnityEngine.SceneManagement;

namespace PriviZo.ThreeDChart
{
    /// <summary>
    /// All item state sits in the inherited Data, and every property below reads or writes it
    /// through the ItemDataChart cast.
    /// </summary>
    public class ItemChart : BaseInstance
    {
        /// <summary>
        /// Holds the object returned by ChartUtility.CreateChart in UpdateChart; SetScale
        /// dereferences it, so UpdateChart must have run first.
        /// </summary>
        [Regardless]
        private GameObject _chartObj;

        /// <summary>
        /// Starts with an empty ChartInfo so the property accessors have data to work on before
        /// CreateModel replaces it.
        /// </summary>
        public ItemChart()
        {
            Data = new ItemDataChart(new ChartInfo());
        }

        /// <summary>
        /// The data is stored as given; if it is not an ItemDataChart, the ItemDataChart property
        /// yields null and the Width, Height and similar accessors throw NullReferenceException.
        /// </summary>
        public ItemChart(BaseData data)
        {
            Data = data;
        }

        public float Width {
            get { return ItemDataChart.Width; }
            set { ItemDataChart.Width = value; }
        }

        public float Height {
            get { return ItemDataChart.Height; }
            set { ItemDataChart.Height = value; }
        }

        public float Depth {
            get { return ItemDataChart.Depth; }
            set { ItemDataChart.Depth = value; }
        }

        public bool IsImage {
            get { return ItemDataChart.IsImage; }
            set { ItemDataChart.IsImage = value; }
        }

        /// <summary>
        /// An as-cast, so it gives null rather than throwing when Data holds another BaseData type.
        /// </summary>
        public ItemDataChart ItemDataChart {
            get { return Data as ItemDataChart; }
        }

        public ChartInfo ChartInfo {
            get { return ItemDataChart.ChartInfo; }
            set { ItemDataChart.ChartInfo = value; }
        }

        /// <summary>
        /// Looks for a ChartIntelligentEdit on Root or its children and returns null when there is
        /// none; Root must already exist.
        /// </summary>
        public FlyingText3D.ItemText.ItemText titleText {
            get {
                var edit = Root.GetComponentInChildren<ChartIntelligentEdit>();
                if (edit == null) {
                    return null;
                }
                return edit.itemText;
            }
        }
        
        /// <summary>
        /// The data gets a fresh ChartInfo before SetChartInfo fills it from the template, and the
        /// rotation comes from the template's three angles.
        /// </summary>
        public GameObject CreateModel(ItemDataChart data,GameObject parent,ChartTemplate chartTemplate)
        {
            data.ChartInfo = new ChartInfo();
            Data = data;
            data.SetChartInfo(chartTemplate);
            ItemDataChart.LocalRotation = new Vector3(chartTemplate.rotateX,chartTemplate.rotateY,chartTemplate.rotateZ);
            Create(parent, null);
            ParseCompeleted();

            // The OnParseTo event fires only when a handler is attached, and it receives Root's
            // transform.
            if (SingletonBase<ChartEvents>.Instance.OnParseTo != null) {
                SingletonBase<ChartEvents>.Instance.OnParseTo(Root.transform);
            }
            return Root.gameObject;
        }
        /// <summary>
        /// 创建
        /// </summary>
        public override void Create(GameObject parent, Action callback)
        {
            // Guarded on Root, so a second Create on a built item does nothing and does not invoke
            // the callback.
            if (Root == null) {
                Root = new GameObject();
                // With an Id of 7, for example, the object is named "Chart7".
                Root.gameObject.name = "Chart" + ItemDataChart.Id;
                base.Create(parent, callback);
                Root.transform.localPosition = ItemDataChart.LocalPosition;
                // The rotation is stored as Euler angles and converted to a quaternion here.
                Root.transform.localRotation = Quaternion.Euler(ItemDataChart.LocalRotation);
                Root.transform.localScale = ItemDataChart.LocalScale;

                //添加对图片的支持，并不是图表
                if (ItemDataChart.IsSVGChart) {
                    // SVG items get the chart tag plus a flat collider of Width by Height times
                    // scale; for example, 400×300 at scale 0.5 gives (200, 150, 0).
                    Root.tag = ChartConfig.ChartTag;
                    BoxCollider collider = Root.AddComponent<BoxCollider>();
                    collider.size = new Vector3(Width, Height, 0) * ItemDataChart.scale;
                    SVGParseComplete();
                }
                else
                {
                    ParseCompeleted();
                }
                
                
                // Runs synchronously, after the content has been built.
                callback?.Invoke();
            }
        }
        /// <summary>
        /// 解析SVG完毕
        /// </summary>
        private void SVGParseComplete()
        {
            // Parses svgContent into containers, and each container is either a list of vector
            // assets or a single bitmap.
            SVGAssetNew svgAsset = new SVGAssetNew();
            List<SVGAssetContainer> containerList = svgAsset.CreateAsset(ItemDataChart.svgContent, true);
            
            // With no content, the function returns before any canvas is created, so Root stays
            // empty apart from its collider.
            if (containerList == null || containerList.Count == 0) {
                return;
            }
            
            // A top-left pivot and anchor place this holder's top-left corner at (-Width/2,
            // Height/2). For example, 400×300 gives (-200, 150), which centres the box on Root's
            // origin.
            RectTransform parent = new GameObject("parent").AddComponent<RectTransform>();
            parent.SetParent(Root.transform);
            parent.pivot = new Vector2(0.0f, 1f);
            parent.anchorMin = new Vector2(0.0f, 1f);
            parent.anchorMax = new Vector2(0.0f, 1f);
            parent.anchoredPosition3D = new Vector3(-Width / 2, Height / 2, 0);
            
            // The Canvas renders the UI images in the world, and the Normal channel makes vertex
            // normals available to their shaders.
            Canvas canvas = parent.gameObject.AddComponent<Canvas>();
            canvas.additionalShaderChannels = AdditionalCanvasShaderChannels.Normal;

            //计算拓展后的大小
            Vector2 expandSize = Vector2.one;
            
            // expandSize starts at (1, 1) and becomes the component-wise maximum extent of all
            // children, so the divisions below never divide by zero.
            for (int i = 0; i < containerList.Count; i++) {
                SVGAssetContainer container = containerList[i];
                if (container.isSVG) {
                    CreateSVG(container.svgAssetList,parent,ref expandSize);
                }
                else {
                    CreateBMP(container.bitmapData,parent,ref expandSize);
                }
            }

            //需要调整大小
            parent.sizeDelta = expandSize;

            //获取宽度和高度的缩放比
            float scaleX = Width / expandSize.x;
            // For example, Width 400 against expandSize.x 1600 gives 0.25, and Height 300 against
            // 600 gives 0.5. The minimum of these and 0.75 is 0.25, so the content fits both sides
            // and is never drawn above 0.75 scale.
            float scaleY = Height / expandSize.y;

            //选择一个最小值来进行缩放
            float minValue = Mathf.Min(scaleX, scaleY, 0.75f);

            //添加缩放
            parent.localScale = new Vector3(minValue, minValue, 1);
        }

        /// <summary>
        /// 创建SVG的图片
        /// </summary>
        /// <param name="svgAssetList"></param>
        private void CreateSVG(List<SVGImporter.SVGAsset> svgAssetList,RectTransform parent,ref Vector2 expandSize)
        {
            // A null list adds no images and leaves expandSize unchanged.
            if (svgAssetList == null)
                return;

            // Each asset gets its own SVGImage anchored at the holder's top-left corner, so all of
            // them start at the same origin.
            for (int i = 0; i < svgAssetList.Count; i++) {
                SVGAsset svgAsset = svgAssetList[i];
                SVGImage svgImage = new GameObject("SVGImage").AddComponent<SVGImage>();
                RectTransform tr = svgImage.rectTransform;
                tr.SetParent(parent);
                tr.pivot = new Vector2(0.0f, 1f);
                tr.anchorMin = new Vector2(0.0f, 1f);
                tr.anchorMax = new Vector2(0.0f, 1f);
                tr.anchoredPosition3D = Vector3.zero;
                svgImage.vectorGraphics = svgAsset;
                // SetNativeSize takes the size from the asset, which is then multiplied by ten; a
                // 60×40 asset becomes 600×400 and widens expandSize to at least that.
                svgImage.SetNativeSize();

                //放大10倍.
                tr.sizeDelta *= 10f;

                expandSize = Vector2.Max(expandSize, tr.sizeDelta);
            }
        }

        /// <summary>
        /// 创建图片
        /// </summary>
        /// <param name="bitmapData"></param>
        private void CreateBMP(BitmapData bitmapData,RectTransform parent,ref Vector2 expandSize)
        {
            var img = new GameObject("Bitmap").AddComponent<RawImage>();
            RectTransform tr = img.rectTransform;
            tr.SetParent(parent);
            tr.pivot = new Vector2(0.0f, 1f);
            tr.anchorMin = new Vector2(0.0f, 1f);
            tr.anchorMax = new Vector2(0.0f, 1f);
            // The image is placed at its matrix position minus drawOffset, with y negated because
            // anchored y grows upward. For example, position (100, 50) and offset (10, 5) give
            // (90, -45).
            tr.anchoredPosition3D = new Vector3(bitmapData.matrix.position.x - bitmapData.drawOffset.x, -bitmapData.matrix.position.y + bitmapData.drawOffset.y, 0);
            tr.localScale = bitmapData.matrix.scale;
            
            string data = bitmapData.base64String.Remove(0, 22); //含有22个 如data:image/png;base64, 这样的前缀字符串.
            // A string shorter than 22 characters makes Remove throw ArgumentOutOfRangeException,
            // and invalid Base64 makes FromBase64String throw FormatException.
            byte[] bytes = Convert.FromBase64String(data);

            // The 2×2 size is only a starting size, because LoadImage resizes the texture to the
            // decoded image; Compress and then Apply upload the compressed pixels.
            Texture2D texture2D = new Texture2D(2,2);
            texture2D.LoadImage(bytes);
            texture2D.Compress(true);
            texture2D.Apply();
            
            img.texture = texture2D;
            // This sets the RawImage size to the texture's pixel size, and the bottom-right corner
            // below is based on that size.
            img.SetNativeSize();
            
            //计算图片右下角的坐标
            Vector2 srcPos = new Vector2(tr.anchoredPosition3D.x, -tr.anchoredPosition3D.y);
            // The y value is flipped back to a downward offset and the scaled size is added. For
            // example, (90, 45) plus scale (2, 2) times (100, 50) gives (290, 145).
            Vector2 rightBottomPos = srcPos + Vector2.Scale(tr.localScale, tr.sizeDelta);

            expandSize = Vector2.Max(expandSize, rightBottomPos);
        }
        
        /// <summary>
        /// Width and Height are written back only when Root carries a RectTransform, as it does
        /// after UpdateChartImage.
        /// </summary>
        public override void SyncData()
        {
            base.SyncData();
            if (Root != null) {
                Transform transform = Root.transform;
                ItemDataChart.LocalPosition = transform.localPosition;
                ItemDataChart.LocalRotation = transform.localRotation.eulerAngles;
                ItemDataChart.LocalScale = transform.localScale;

                if (transform is RectTransform) {
                    ItemDataChart.Width = (transform as RectTransform).rect.width;
                    ItemDataChart.Height = (transform as RectTransform).rect.height;
                }
            }
        }

        /// <summary>
        /// The item is tagged and built here. When a PPT is open it is built once more; otherwise
        /// the chart is registered in ChartConfig's ChartList.
        /// </summary>
        protected void ParseCompeleted()
        {
            //添加Tag用于用户的文档图表交互
            Root.tag = ChartConfig.ChartTag;
            CreateItem();
            if (SingletonBase<ChartConfig>.Instance.IsOpenedPPT)
            {
                CreateItem();
            }
            else
            {
               
                SingletonBase<ChartConfig>.Instance.ChartList.Add(this); 
            }
        }

        /// <summary>
        /// 销毁
        /// </summary>
        public override void Destroy()
        {
            // The base cleanup runs first, and the chartId's material pool entry and Root are
            // released only when ChartInfo is set.
            base.Destroy();
            if (ChartInfo != null) {
                ChartMaterialPool.Delete(ChartInfo.chartId);
                GameObject.Destroy(Root);
            }
        }


        /// <summary>
        /// 创建对象
        /// </summary>
        public void CreateItem()
        {
            // Without ChartInfo nothing is built.
            if (ChartInfo == null)
                return;
            UpdateChart();
            // Image mode is used when IsImage is set or the chart type is None; UpdateChart itself
            // returns early for SVG charts.
            if (IsImage || ChartInfo.chartType == ChartType.None)
            {
                UpdateChartImage();
                return;
            }
            UpdateChart();
        }

        /// <summary>
        /// 图表转为图片
        /// </summary>
        private void UpdateChartImage()
        {
            // With no ResFile, the function returns before adding a RectTransform or collider.
            string path = ItemDataChart.ResFile;
            if (string.IsNullOrEmpty(path))
                return;
            // Adding a RectTransform to a plain GameObject replaces its Transform, which is what
            // lets SyncData later read Root's rect.
            RectTransform imageRect = Root.AddComponent<RectTransform>();
            Root.tag = ChartConfig.ChartTag;
            RawImage img = Root.GetComponent<RawImage>();
            BoxCollider boxCollider = Root.AddComponent<BoxCollider>();
            Root.AddComponent<ItemBounds>();
            // If the texture fails to load, no RawImage is added, but the rect and collider are
            // still sized below.
            Texture2D texture2D = ImageLoader.Instance.LoadTexture2D(path);
            if (texture2D != null) {
                if (img == null) {
                    img = Root.AddComponent<RawImage>();
                }
                
                // The target is 1.4 times the item size, capped at the source. For example,
                // itemWidth 500 gives 700, which becomes 600 for a 600-wide source.
                int downScaleWidth = (int)(ItemDataChart.ChartInfo.itemWidth * 1.4f);
                int downScaleHeight = (int)(ItemDataChart.ChartInfo.itemHeight * 1.4f);
                
                // 对于降采样后的宽高大于原图宽高的情况，取原图的宽高
                int downScaledWidth = downScaleWidth > texture2D.width ? texture2D.width : downScaleWidth;
                // The pixels below are copied from a centred window rather than resampled. A
                // 1000-wide source cropped to 700 starts at x = (1000 - 700) / 2 = 150.
                int downScaledHeight = downScaleHeight > texture2D.height ? texture2D.height : downScaleHeight;
                
                
                
                //最小内容取文本宽高的1.4倍
                Texture2D target = new Texture2D(downScaledWidth, downScaledHeight); 
               
                //获取的像素数组从左下角开始,以行为序(假设每个元素只占用1个字节，第一个字节存储图像上的(0,0)像素点像素，第二个字节存储图像上(1,0)位置的像素，第n个字节存储图像上(x,y)的像素点像素，依次类推)
                Color[] downUseColors = texture2D.GetPixels((texture2D.width - downScaledWidth) / 2,
                    (texture2D.height - downScaledHeight) / 2, downScaledWidth, downScaledHeight);
                
                target.SetPixels(downUseColors);
                target.Compress(true); //为了解决纹理缩小后出现的严重的锯齿问题
                target.Apply();
                img.texture = target;
            }

            //调用方法动态调整图标大小，否则直接调用ItemDataChart.Width、ItemDataChart.Height的话，因为这两个属性构造时已经初始化了，就会导致创建图片大小不生效
            imageRect.sizeDelta = new Vector2(ItemDataChart.ChartInfo.itemWidth, ItemDataChart.ChartInfo.itemHeight);

            // The collider matches the item size with a depth of 1.
            boxCollider.size = new Vector3(ItemDataChart.ChartInfo.itemWidth, ItemDataChart.ChartInfo.itemHeight, 1);
        }

        /// <summary>
        /// 调整图片位置
        /// </summary>
        /// <param name="obj"></param>
        private void AdjustImageSize(GameObject obj) {
            // Only x and y come from the saved position, so the object's current z is kept.
            obj.transform.localPosition = new Vector3(ItemDataChart.LocalPosition.x, ItemDataChart.LocalPosition.y,
                     obj.transform.localPosition.z);
            obj.transform.localEulerAngles = ItemDataChart.LocalRotation;
            
            // The RectTransform and the collider are each resized only if the object already has
            // one.
            RectTransform rect = obj.GetComponent<RectTransform>();
            Vector2 sizeDelta = new Vector2(ItemDataChart.Width, ItemDataChart.Height);
            if (rect != null) {
                rect.sizeDelta = sizeDelta;
            }
            
            BoxCollider boxCollider = obj.GetComponent<BoxCollider>();
            if (boxCollider != null) {
                boxCollider.size = new Vector3(sizeDelta.x, sizeDelta.y, 1);
            }
        }

        /// <summary>
        /// 更新
        /// </summary>
        public void UpdateChart(bool keepControl = true)
        {
            // Nothing happens before Create has made Root, and SVG items never get a 3D chart.
            if (Root == null)
                return;
            if(ItemDataChart.IsSVGChart){
                return;
            }
            GameObject parent = null;
            // An existing GraphAndChart child is handed to CreateChart to reuse; with none,
            // CreateChart receives null.
            GraphAndChart chart = Root.GetComponentInChildren<GraphAndChart>();
            
            if (chart != null) {
                parent = chart.gameObject;
            }
            parent = ChartUtility.CreateChart(parent,ChartInfo);

            // Passing false keeps the chart's local transform unchanged under Root.
            parent.transform.SetParent(Root.transform, false);
            BoxCollider collider = ChartUtility.GetComponent<BoxCollider>(Root.gameObject);
            // The collider is the chart size times the scale; for example, 4×3×2 at scale 0.5
            // gives 2×1.5×1.
            collider.size = new Vector3(ChartInfo.width, ChartInfo.height, ChartInfo.GetDepth()) * ItemDataChart.scale;

            // In edit mode an active data-column selection is kept when keepControl is true;
            // otherwise the controls are hidden and the selection effects are cleared.
            if (ChartConfig.IsEdit) {
                ChartIntelligentEdit editChart = AppUtility.GetComponentInParentDeep<ChartIntelligentEdit>(Root.transform);
                if (keepControl && editChart != null && editChart.isSelectedDataColumn) {
                    editChart.ReselectDataColumn();
                }
                else {
                    SingletonBase<ChartConfig>.Instance.HideControl();
                    SingletonBase<SelectedEffMgr>.Instance.Clear();
                }
            }

            //更新宽高
            Width = ChartInfo.width;
            Height = ChartInfo.height;
            Depth = ChartInfo.GetDepth();
            // Stored so that SetScale can rescale the chart without searching for it again.
            _chartObj = parent;
            parent.transform.localScale = Vector3.one * ItemDataChart.scale;
        }

        /// <summary>
        /// 设置缩放
        /// </summary>
        /// <param name="scale"></param>
        public void SetScale(float scale) {
            // Uses the same scale-times-size rule as UpdateChart, so the collider keeps matching
            // the chart.
            ItemDataChart.scale = scale;
            _chartObj.transform.localScale = Vector3.one * ItemDataChart.scale;
            BoxCollider collider = ChartUtility.GetComponent<BoxCollider>(Root.gameObject);
            //碰撞器的大小需要在那个三维图的大小上面加上缩放比这个变量
            collider.size = new Vector3(ChartInfo.width, ChartInfo.height, ChartInfo.GetDepth()) * ItemDataChart.scale;
        }

        /// <summary>
        /// 删除三维图表的模型
        /// </summary>
        public void DeleteChartModel()
        {
            // DestroyImmediate removes the chart at once, so a later GetComponentInChildren in the
            // same frame no longer finds it.
            GraphAndChart chart = Root.GetComponentInChildren<GraphAndChart>();
            if (chart != null)
            {
                GameObject.DestroyImmediate(chart.gameObject);
            }
        }
        /// <summary>
        /// The call is passed to the first GraphAndChart under Root and does nothing when there is
        /// none.
        /// </summary>
        public void SetCurrCellItem(int rowIndex, int columnIndex, bool selectCell = true) {
            GraphAndChart chart = Root.GetComponentInChildren<GraphAndChart>();
            if (chart != null) {
                chart.SetCurrCellItem(rowIndex, columnIndex, selectCell);
            }
        }

        #region 图表的全屏播放
        public void PlayInFullScreen()
        {
        }

        private void OnSceneLoaded(UnityEngine.SceneManagement.Scene scene, LoadSceneMode loadMode)
        {
            if (scene.name == "VRVideo")
            {
            }
        }

        private IEnumerator ShowChart()
        {
            yield return null;
        }
        #endregion
    }

}
