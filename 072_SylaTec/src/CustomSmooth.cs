/*
 * Runs a smooth page transition: the view blends from a start camera to a destination camera's
 * render texture, while items present on both pages glide from their old placement to their new
 * one. StartEffectAnim drives the run. It creates an item camera and pairs last-page items with
 * current-page items by matching "rawid", choosing greedily by nearest distance. It then records
 * every item's layers, moves unpaired items onto per-page layers and paired ones onto the
 * smoothing layer, tweens the pairs and advances the blend progress that OnRenderImage reads. Play
 * and SetTrackTrans must come first: Play resolves the managers and raises _bPlay, and
 * SetTrackTrans supplies the camera poses. Release, called at the end of the run, undoes the
 * camera, layer and activation changes.
 */
using UnityEngine;
using PriviZo.TransitionEffect;
using DependencyInjection = Autofac.DependencyInjection;
using System.Collections;
using Autofac;
using BasicOperation;
using GalroRo;
using DG.Tweening;
using System.Collections.Generic;
using JetBrains.Annotations;
using System;
using PriviZo.DataProvider.BaseData;
using PriviZo.PPTSceneModule;
using PriviZo.PPTPage;

namespace SylaTec
{
    public class CustomSmooth : EffectBase
    {
        /// <summary>
        /// Paired current-page items go on smoothLayer, which the item camera renders. Unpaired
        /// items go on lastPageLayer or currPageLayer, depending on their page.
        /// </summary>
        public const int smoothLayer = 3;
        public const int lastPageLayer = 6;
        public const int currPageLayer = 7;

        /// <summary>
        /// CameraAddCullingMask adds these layers to the item camera's mask. By default that is
        /// only smoothLayer.
        /// </summary>
        public int[] layers = new int[] { smoothLayer }; //需要遮罩显示的层

        //记录层
        Dictionary<GameObject, int[]> _smoothItemLayers = new Dictionary<GameObject, int[]>(); //配对元素原始层记录
        /// <summary>
        /// In all three dictionaries, each array holds the layers of a root and its descendants in
        /// GetComponentsInChildren order, so SetGoLayers can write them back index by index.
        /// </summary>
        Dictionary<GameObject, int[]> _lastItemLayers = new Dictionary<GameObject, int[]>(); //目标元素原始层记录
        Dictionary<GameObject, int[]> _currItemLayers = new Dictionary<GameObject, int[]>(); //当前元素原始层记录

        /// <summary>
        /// Keyed by the last-page item's root GameObject. The value holds its chosen current-page
        /// partner. GetItems fills it, and StartEffectAnim and Release read it.
        /// </summary>
        Dictionary<GameObject, SmoothItemTween> _smoothItemPair = new Dictionary<GameObject, SmoothItemTween>();//记录配对元素
        /// <summary>
        /// Filled by TransformSmoothTransition. Release completes every tween so the items snap to
        /// their end values before the list is cleared.
        /// </summary>
        public List<Tweener> Tweeners { get; set; } = new List<Tweener>();

        private Camera _itemCamera;
        private List<BaseInstance> _lastPageItems;//记录上一页全部元素
        private List<BaseInstance> _currPageItems;//记录当前页全部元素
        private CustomTransitionManager _customTransitionManager;
        private Vector3 _startPos;//测试相机起始坐标
        private Vector3 _startRot;
        private Vector3 _destPos;//测试相机终止坐标
        private Vector3 _destRot;
        private SmoothEffectManager _smoothEffectManager;
        private Material _material;
        private Shader _shader;

        /// <summary>
        /// During the loop in StartEffectAnim this runs from 0 up to just below 1, and
        /// OnRenderImage passes it to the shader as _Progress.
        /// </summary>
        private float _progress = 0; //过渡第二个相机mask的进度
        private RenderTexture _renderTexture;
        public Camera ItemCamera
        {
            get { return _itemCamera; }
            set { _itemCamera = value; }
        }

        /// <summary>
        /// Holds one candidate pairing and the distance between the two items' stored local
        /// positions, computed once when the pair is created.
        /// </summary>
        private class SmoothItemTween
        {
            private BaseInstance _lastPageItem;
            private BaseInstance _currPageItem;

            private float _distance = -1;
            public SmoothItemTween([NotNull] BaseInstance lastPageItem, [NotNull] BaseInstance currPageItem)
            {
                _lastPageItem = lastPageItem;
                _currPageItem = currPageItem;

                _distance = Vector3.Distance(_lastPageItem.Data.LocalPosition, _currPageItem.Data.LocalPosition);
            }

            public BaseInstance LastPageItem
            {
                get { return _lastPageItem; }
            }
            public BaseInstance CurrPageItem
            {
                get { return _currPageItem; }
            }
            public float Distance
            {
                get { return _distance; }
            }
            /// <summary>
            /// Swaps in the new current-page item only if it is strictly closer. For example, a
            /// stored distance of 2.0 and a candidate at 1.5 gives a new partner and a distance of
            /// 1.5; an equal distance keeps the old partner.
            /// </summary>
            public void SetItem(BaseInstance currPageItem)
            {
                float distance = Vector3.Distance(_lastPageItem.Data.LocalPosition, currPageItem.Data.LocalPosition);
                if (distance < _distance)
                {
                    _currPageItem = currPageItem;
                    _distance = distance;
                }
            }
        }

        /// <summary>
        /// Loads the blend shader from the shared transition bundle and wraps it in a material. If
        /// either is missing, OnRenderImage falls back to a plain copy.
        /// </summary>
        private void Awake()
        {
            string bundlePath = EffectManager.DefaultAssetBundleFolder + "/TransitionEffect/3dppt_transition.ab";
            // The effects' bundle through the transition effects' own loader, which keeps it loaded for all of them.
            var ab = PriviZo.TransitionEffect.AssetBundleLoader.Instance.LoadAssetBundle(bundlePath);

            _shader = ab.LoadAsset<Shader>("Assets/Resources/Shaders/TransitionEffect/SmoothChange.shader");
            _material = new Material(_shader);
        }

        public void SetProgress(float progress)
        {
            _progress = progress;
        }
        public void SetRenderTexture(RenderTexture renderTexture)
        {
            _renderTexture = renderTexture;
        }
        /// <summary>
        /// Unity calls this after rendering. When both the material and the destination camera's
        /// texture are set, the shader mixes the rendered image with _TargetTex by _Progress.
        /// Otherwise the image is copied unchanged.
        /// </summary>
        private void OnRenderImage(RenderTexture sourceTexture, RenderTexture destTexture)
        {
            if (_material != null && _renderTexture != null)
            {
                _material.SetFloat("_Progress", _progress);
                _material.SetTexture("_TargetTex", _renderTexture);
                Graphics.Blit(sourceTexture, destTexture, _material);
            }
            else
            {
                Graphics.Blit(sourceTexture, destTexture);
            }
        }

        public override void Play(bool back)
        {
            // Removing the handler before adding it keeps a single subscription when Play runs
            // more than once.
            FileManager.Instance.OnSwitchPage -= OnSwitchPage;
            FileManager.Instance.OnSwitchPage += OnSwitchPage;


            // Both managers are resolved lazily and then reused. StartEffectAnim depends on them,
            // so Play must run before it.
            if (_customTransitionManager == null)
            {
                _customTransitionManager = DependencyInjection.Container.Resolve<CustomTransitionManager>();
            }

            if (_smoothEffectManager == null)
            {
                _smoothEffectManager = DependencyInjection.Container.Resolve<SmoothEffectManager>();
            }

            //正常播放页面过度的情况
            TransitionEffectComponent.Instance.EffectMgr.EffectCamCompl00.gameObject.SetActive(true);

            FileManager.Instance.CurrentFile.CurrentPage.SetActive(true);
            // Playing backwards doubles the inherited fixedDeltaTime field.
            fixedDeltaTime = back ? Time.fixedDeltaTime * 2 : Time.fixedDeltaTime;
            _smoothEffectManager.Back = back;
            base.Play(back);
            // _bPlay gates both OnSwitchPage and Release, so Release does nothing unless Play ran.
            _bPlay = true;
        }

        /// <summary>
        /// While the effect is playing, a page switch reactivates the page at e.LastIndex, so the
        /// previous page stays visible during the transition.
        /// </summary>
        private void OnSwitchPage(object sender, PageSwitchEventArgs e)
        {
            FileManager.Instance.OnSwitchPageStart -= OnSwitchPage;
            if (_bPlay)
            {
                if (FileManager.Instance.CurrentFile != null)
                {
                    var page = FileManager.Instance.GetPage(FileManager.Instance.CurrentFile, e.LastIndex);
                    page.SetActive(true);
                }
            }
        }
        /// <summary>
        /// Stores the start and destination camera poses. StartEffectAnim and CreateSceneCamera
        /// apply them.
        /// </summary>
        public override void SetTrackTrans(Vector3 startPos, Vector3 destPos, Vector3 startRot, Vector3 destRot)
        {
            _startPos = startPos;
            _destPos = destPos;
            _startRot = startRot;
            _destRot = destRot;
        }

        /// <summary>
        /// 开始运行平滑过渡效果, 过渡结束后需要调用release
        /// </summary>
        public override IEnumerator StartEffectAnim()
        {
            // The item camera must exist before its culling mask is set up further down.
            CreateSceneCamera();

            // The first effect camera is placed at the start pose and the second at the
            // destination pose.
            TransitionEffectComponent.Instance.EffectMgr.EffectCamCompl00.transform.position = _startPos;
            TransitionEffectComponent.Instance.EffectMgr.EffectCamCompl00.transform.eulerAngles = _startRot;

            TransitionEffectComponent.Instance.EffectMgr.EffectCamCompl01.transform.position = _destPos;
            TransitionEffectComponent.Instance.EffectMgr.EffectCamCompl01.transform.eulerAngles = _destRot;

            //创建测试相机的RenderTexture
            RenderTexture _renderTexture = new RenderTexture(Screen.width, Screen.height, 24);
            // The texture is screen-sized. The second effect camera renders into it, and
            // SetRenderTexture stores the same texture in the field so OnRenderImage can blend
            // with it and Release can free it.
            if (TransitionEffectComponent.Instance.EffectMgr.EffectCamCompl01 != null)
            {
                TransitionEffectComponent.Instance.EffectMgr.EffectCamCompl01.GetComponent<Camera>().targetTexture = _renderTexture;
                SetRenderTexture(_renderTexture);
            }

            TransitionEffectComponent.Instance.EffectMgr.EffectCamCompl01.gameObject.SetActive(true);

            // Clears pairs left over from a previous run before GetItems rebuilds them.
            _smoothItemPair.Clear();

            // GetItems removes the paired items from the per-page lists, so RecordItemsLayers
            // stores paired current-page items in _smoothItemLayers and only unpaired ones in the
            // per-page dictionaries.
            GetItems();

            //记录平滑元素的原层级
            RecordItemsLayers();
            // Layers are recorded before anything changes them. Otherwise SetItemsOriLayers would
            // write back the altered layers.
            SetItemMaskLayers();

            // The track info for both pages is passed to any custom smoothing delegate.
            SceneTrack lastTrackInfo = SceneTrackManager.Instance.GetSceneTrack(_customTransitionManager.LastPageInstance.TrackIndex);
            SceneTrack currTrackInfo = SceneTrackManager.Instance.GetSceneTrack(_customTransitionManager.CurrPageInstance.TrackIndex);


            _customTransitionManager.CurrPageInstance.SetActive(true);

            //动画移动，结束后过度动画完成
            foreach (var itemTween in _smoothItemPair)
            {
                // With no delegate registered for the last-page item's runtime type, the value
                // stays 1 and the pair is tweened. A delegate can return -1 to leave the pair
                // untouched, or 0 to hide the old item without tweening.
                int checkValue = 1;
                var dic = DependencyInjection.Container.Resolve<SmoothEffectManager>().GetCustomItemSmoothDic;
                if (dic != null && dic.ContainsKey(itemTween.Value.LastPageItem.GetType()))
                    checkValue = dic[itemTween.Value.LastPageItem.GetType()](itemTween.Value.LastPageItem, itemTween.Value.CurrPageItem, lastTrackInfo, currTrackInfo);
                switch (checkValue)
                {
                    case -1:
                        continue;
                    case 0: //当前相机使用遮罩渲染，使用平滑的列表中annotations和model3D子元素的父节点使用遮罩渲染
                            //使用遮罩渲染的父节点进行平滑
                        GetItemRoot(itemTween.Key).SetActive(false);
                        continue;
                    default:
                        // Hides the last-page item's top-level root so only the moving
                        // current-page item is seen. Release reactivates it.
                        GetItemRoot(itemTween.Key).SetActive(false);
                        TransformSmoothTransition(itemTween.Value.LastPageItem, itemTween.Value.CurrPageItem);
                        break;
                }
            }

            //剔除不需要遮罩的元素
            _itemCamera.cullingMask = 0;
            // The mask is reset to 0 and then only the layers in `layers` are added, so the item
            // camera draws just the smoothing items. Its depth-only clear lets it draw over the
            // other cameras.
            CameraAddCullingMask(_itemCamera);

            // Progress is timer divided by the effect time, stepped once per fixed update. For
            // example, with 1 s and a step of 0.02, the loop runs 50 times, with progress from 0
            // to 0.98. After the loop the camera is disabled and completion is signalled before
            // Release.
            float timer = 0f;
            while (timer < _smoothEffectManager.GetEffectTime())
            {
                SetProgress(timer / _smoothEffectManager.GetEffectTime());
                timer += Time.fixedDeltaTime;
                yield return new WaitForFixedUpdate();
            }

            _itemCamera.gameObject.SetActive(false);
            OnEffectComplete?.Invoke();

            Release();
        }

        /// <summary>
        /// Walks up the parents recursively until an object's parent is the root of the last or
        /// current page, and returns that object. For example, for Root/A/B/item it returns A. Any
        /// exception, such as running past the top of the hierarchy, is logged and null is
        /// returned.
        /// </summary>
        public GameObject GetItemRoot(GameObject itemGo)
        {
            GameObject result = null;
            try
            {
                if (itemGo.transform.parent == _customTransitionManager.LastPageInstance.Root.transform ||
                    itemGo.transform.parent == _customTransitionManager.CurrPageInstance.Root.transform)
                {
                    result = itemGo;
                }
                else
                {
                    result = GetItemRoot(itemGo.transform.parent.gameObject);
                }
            }
            catch (Exception ex)
            {
                LogHelper.LogError(ex);
            }
            return result;

        }
        /// <summary>
        /// 记录layer
        /// </summary>
        void RecordItemsLayers()
        {
            // Snapshots layers by root. A root that appears in more than one list keeps the value
            // from the last write.
            foreach (var item in _smoothItemPair)
            {
                _smoothItemLayers[item.Value.CurrPageItem.Root] = GetGoLayers(item.Value.CurrPageItem.Root);
            }
            for (int i = 0; i < _lastPageItems.Count; i++)
            {
                _lastItemLayers[_lastPageItems[i].Root] = GetGoLayers(_lastPageItems[i].Root);
            }
            for (int i = 0; i < _currPageItems.Count; i++)
            {
                _currItemLayers[_currPageItems[i].Root] = GetGoLayers(_currPageItems[i].Root);
            }
        }
        /// <summary>
        /// Captures the layer of each transform under go, the root included, in
        /// GetComponentsInChildren order. On an exception it logs and returns null.
        /// </summary>
        int[] GetGoLayers(GameObject go)
        {
            int[] result = null;
            try
            {
                var tfs = go.GetComponentsInChildren<Transform>();
                int[] layers = new int[tfs.Length];
                for (int i = 0; i < tfs.Length; i++)
                {
                    layers[i] = tfs[i].gameObject.layer;
                }
                result = layers;
            }
            catch (Exception ex) { LogHelper.LogError(ex); }
            return result;
        }

        /// <summary>
        /// 还原layer
        /// </summary>
        void SetItemsOriLayers()
        {
            // Looks up the snapshot by the same root key used when recording, and skips roots that
            // now compare equal to null.
            foreach (var item in _smoothItemPair)
            {
                if (item.Value.CurrPageItem.Root != null)
                {
                    SetGoLayers(item.Value.CurrPageItem.Root, _smoothItemLayers[item.Value.CurrPageItem.Root]);
                }
            }
            for (int i = 0; i < _lastPageItems.Count; i++)
            {
                if (_lastPageItems[i].Root != null)
                {
                    SetGoLayers(_lastPageItems[i].Root, _lastItemLayers[_lastPageItems[i].Root]);
                }
            }
            for (int i = 0; i < _currPageItems.Count; i++)
            {
                if (_currPageItems[i].Root != null)
                {
                    SetGoLayers(_currPageItems[i].Root, _currItemLayers[_currPageItems[i].Root]);
                }
            }
        }
        /// <summary>
        /// Writes layers back by index. Transforms beyond the array's length keep their current
        /// layer, and exceptions, such as a null array, are logged.
        /// </summary>
        void SetGoLayers(GameObject go, int[] layers)
        {
            try
            {
                var tfs = go.GetComponentsInChildren<Transform>();
                for (int i = 0; i < tfs.Length; i++)
                {
                    if (layers.Length > i)
                    {
                        tfs[i].gameObject.layer = layers[i];
                    }
                }
            }
            catch (Exception ex) { LogHelper.LogError(ex); }
        }
        /// <summary>
        /// 在遮罩相机之前渲染的相机会渲染目标相机的元素，所以将两页元素的层分别设置为lastPageLayer和currPageLayer
        /// </summary>
        void SetItemMaskLayers()
        {
            // Skips null entries and NPC-tagged roots. Those keep their own layers and are also
            // left out of pairing.
            for (int i = 0; i < _lastPageItems.Count; i++)
            {
                if (_lastPageItems[i] != null && !_lastPageItems[i].Root.CompareTag("NPC"))
                {
                    PriviZo.TransitionEffect.Tools.SetLayerForEntireHierarchy(_lastPageItems[i].Root, lastPageLayer);
                }
            }
            for (int i = 0; i < _currPageItems.Count; i++)
            {
                if (_currPageItems[i] != null && !_currPageItems[i].Root.CompareTag("NPC"))
                {
                    PriviZo.TransitionEffect.Tools.SetLayerForEntireHierarchy(_currPageItems[i].Root, currPageLayer);
                }
            }
        }
        /// <summary>
        /// 在两个相机之间移动物体大小
        /// </summary>
        public void TransformSmoothTransition(BaseInstance item1, BaseInstance item2)
        {
            // CalcTrackOffset derives a position, rotation and uniform scale from both page
            // instances and item1's transform. item2 starts there and tweens back to its own
            // stored values.
            Vector3 item1OffsetPos;
            Vector3 item1OffsetRot;
            float item1OffsetScale;
            SmoothEffectManager.CalcTrackOffset(_customTransitionManager.LastPageInstance, _customTransitionManager.CurrPageInstance, item1.Root.transform, out item1OffsetPos, out item1OffsetRot, out item1OffsetScale);

            Vector3 item2startPos = item2.Data.LocalPosition;
            Vector3 item2startRot = item2.Data.LocalRotation;
            Vector3 item2startScale = item2.Data.LocalScale;

            // Moves item2 onto the smoothing layer before it moves, so the item camera draws it.
            PriviZo.TransitionEffect.Tools.SetLayerForEntireHierarchy(item2.Root, smoothLayer);
            item2.Root.transform.localPosition = item1.Data.LocalPosition;
            item2.Root.transform.localPosition = item1OffsetPos;

            item2.Root.transform.localEulerAngles = item1.Data.LocalRotation;
            item2.Root.transform.localEulerAngles = item1OffsetRot;

            item2.Root.transform.localScale = item1.Data.LocalScale;
            // The uniform start scale is the offset scale on every axis. For example, 0.5 gives
            // (0.5, 0.5, 0.5).
            item2.Root.transform.localScale = Vector3.one * item1OffsetScale;

            // The move, rotate and scale tweens end at item2's stored data and share the effect
            // time used by the progress loop, so the motion and the blend finish together.
            var itemMoveTween = item2.Root.transform.DOLocalMove(item2startPos, _smoothEffectManager.GetEffectTime());
            itemMoveTween.SetEase(Ease.InOutCubic);

            var itemRotTween = item2.Root.transform.DOLocalRotate(item2startRot, _smoothEffectManager.GetEffectTime());
            itemRotTween.SetEase(Ease.InOutCubic);

            var itemScaleTween = item2.Root.transform.DOScale(item2startScale, _smoothEffectManager.GetEffectTime());
            itemScaleTween.SetEase(Ease.InOutCubic);

            // UI items also resize: sizeDelta starts at item1's width and height and tweens to
            // item2's.
            if (item2.Root.transform is RectTransform)
            {
                RectTransform rectTransform = item2.Root.transform as RectTransform;
                Vector2 startSizeDelta = new Vector2(item2.Data.Width, item2.Data.Height);

                rectTransform.sizeDelta = new Vector2(item1.Data.Width, item1.Data.Height);
                var sizeDeltaTween = rectTransform.DOSizeDelta(startSizeDelta, _smoothEffectManager.GetEffectTime());
                sizeDeltaTween.SetEase(Ease.InOutCubic);
                Tweeners.Add(sizeDeltaTween);
            }

            // Stored so Release can complete the tweens early if needed.
            Tweeners.Add(itemMoveTween);
            Tweeners.Add(itemRotTween);
            Tweeners.Add(itemScaleTween);

        }

        IEnumerator EffectEndDestroyTempItem(GameObject tempItem, BaseInstance item2)
        {
            yield return new WaitForSeconds(_smoothEffectManager.GetEffectTime());
            GetItemRoot(item2.Root).SetActive(true);
        }

        /// <summary>
        /// Only runs when both page instances exist. It builds every matching pair, commits the
        /// closest one and hands the rest to GetMinDistanceItems for greedy one-to-one matching.
        /// </summary>
        void GetItems()
        {
            if (_customTransitionManager.LastPageInstance != null && _customTransitionManager.CurrPageInstance != null)
            {
                _lastPageItems = ListClone(_customTransitionManager.LastPageInstance.ListItems);
                _currPageItems = ListClone(_customTransitionManager.CurrPageInstance.ListItems);

                List<SmoothItemTween> copyList = new List<SmoothItemTween>();
                // A pair must be closer than 10000 units to be chosen.
                float minDistance = 10000f;
                SmoothItemTween minDisItemTween = null;
                for (int i = 0; i < _lastPageItems.Count; i++)
                {
                    var lastPageItem = _lastPageItems[i];
                    if (lastPageItem == null || lastPageItem.Root.CompareTag("NPC"))
                    {
                        continue;
                    }
                    for (int j = 0; j < _currPageItems.Count; j++)
                    {
                        var currPageItem = _currPageItems[j];
                        if (currPageItem == null || currPageItem.Root.CompareTag("NPC"))
                        {
                            continue;
                        }
                        // Each current-page item's top-level root is activated while the pairs are
                        // scanned.
                        GetItemRoot(currPageItem.Root).SetActive(true);
                        if (JudgeItems(lastPageItem, currPageItem))
                        {
                            SmoothItemTween itemTween = new SmoothItemTween(lastPageItem, currPageItem);
                            copyList.Add(itemTween);
                            if (itemTween.Distance < minDistance)
                            {
                                minDisItemTween = itemTween;
                                minDistance = minDisItemTween.Distance;
                            }
                        }
                    }
                }
                // If no pair matched, _smoothItemPair stays empty and no item is tweened.
                if (minDisItemTween != null)
                {
                    _smoothItemPair.Add(minDisItemTween.LastPageItem.Root, minDisItemTween);
                    _currPageItems.Remove(minDisItemTween.CurrPageItem);
                    _lastPageItems.Remove(minDisItemTween.LastPageItem);
                    GetMinDistanceItems(copyList, minDisItemTween.LastPageItem, minDisItemTween.CurrPageItem);
                }
            }
        }

        /// <summary>
        /// Drops every candidate that shares an item with the last committed pair, commits the
        /// closest remaining candidate, and recurses until none remain. For example, with pairs A–X
        /// 1, A–Y 2 and B–Y 3, committing A–X removes A–Y, then B–Y is committed.
        /// </summary>
        private void GetMinDistanceItems(List<SmoothItemTween> itemPairs, BaseInstance minItem1, BaseInstance minItem2)
        {
            // The index advances only when nothing was removed, so the element that shifts into
            // slot i is still checked.
            for (int i = 0; i < itemPairs.Count;)
            {
                if (itemPairs[i].LastPageItem == minItem1 || itemPairs[i].CurrPageItem == minItem2)
                {
                    itemPairs.RemoveAt(i);
                }
                else
                {
                    i++;
                }
            }

            if (itemPairs.Count > 0)
            {
                float minDistance = 10000f;

                for (int i = 0; i < itemPairs.Count; i++)
                {
                    if (itemPairs[i].Distance < minDistance)
                    {
                        minDistance = itemPairs[i].Distance;
                        minItem1 = itemPairs[i].LastPageItem;
                        minItem2 = itemPairs[i].CurrPageItem;
                    }
                }
                // A fresh pair is built for the chosen items, and its distance is recomputed from
                // their data.
                SmoothItemTween nextMinItemTween = new SmoothItemTween(minItem1, minItem2);
                _smoothItemPair.Add(minItem1.Root, nextMinItemTween);
                _currPageItems.Remove(minItem2);
                _lastPageItems.Remove(minItem1);

                GetMinDistanceItems(itemPairs, minItem1, minItem2);
            }
        }

        /// <summary>
        /// Makes a shallow copy, so removals during matching leave the page instance's own
        /// ListItems intact. A null list gives null.
        /// </summary>
        public List<T> ListClone<T>(List<T> list)
        {
            if (list != null)
            {

                List<T> result = new List<T>();
                for (int i = 0; i < list.Count; i++)
                {
                    result.Add(list[i]);
                }
                return result;
            }
            return null;
        }

        /// <summary>
        /// Items match only if both have a "rawid" entry with equal string forms. A comparer
        /// registered for item1's runtime type can then veto the match; with no comparer, the match
        /// stands.
        /// </summary>
        bool JudgeItems(BaseInstance item1, BaseInstance item2)
        {
            bool result = false;

            if (item1.Data.ExtraPropDic.ContainsKey("rawid") && item2.Data.ExtraPropDic.ContainsKey("rawid") && item1.Data.ExtraPropDic["rawid"].ToString() == item2.Data.ExtraPropDic["rawid"].ToString())
            {
                var _smoothEffectManager = DependencyInjection.Container.Resolve<SmoothEffectManager>();
                if (_smoothEffectManager.CustomItemCompareDic.ContainsKey(item1.GetType()))
                {
                    result = _smoothEffectManager.CustomItemCompareDic[item1.GetType()](item1, item2);
                }
                else
                {
                    result = true;
                }


            }
            return result;
        }
        /// <summary>
        /// 停止效果
        /// </summary>
        public override void Stop()
        {
            base.Stop();
        }

        /// <summary>
        /// 释放相机
        /// </summary>
        public override void Release()
        {
            // Does nothing unless Play set _bPlay. The last page is hidden unless it is the same
            // instance as the current page.
            if (_bPlay)
            {
                var customTransitionManager = DependencyInjection.Container.Resolve<CustomTransitionManager>();
                if (customTransitionManager.LastPageInstance != customTransitionManager.CurrPageInstance)
                {
                    customTransitionManager.LastPageInstance.SetActive(false);
                }
                if (FileManager.Instance.CurrentFile != null)
                {
                    FileManager.Instance.CurrentFile.CurrentPage.SetActive(true);
                }
                // Both effect cameras are set to render everything except layer 5 and the player
                // layer, clearing to the skybox. The second camera stops rendering into the
                // texture.
                TransitionEffectComponent.Instance.EffectMgr.EffectCamCompl00.cullingMask = ~(0x1 << 5) & ~(1 << LayerId.PlayerLayer);
                TransitionEffectComponent.Instance.EffectMgr.EffectCamCompl00.clearFlags = CameraClearFlags.Skybox;

                TransitionEffectComponent.Instance.EffectMgr.EffectCamCompl01.cullingMask = ~(0x1 << 5) & ~(1 << LayerId.PlayerLayer);

                TransitionEffectComponent.Instance.EffectMgr.EffectCamCompl01.clearFlags = CameraClearFlags.Skybox;
                TransitionEffectComponent.Instance.EffectMgr.EffectCamCompl01.GetComponent<Camera>().targetTexture = null;
                // Frees the texture held in the field, the same one StartEffectAnim created.
                if (_renderTexture != null)
                {
                    _renderTexture.Release();
                    GameObject.Destroy(_renderTexture);
                    _renderTexture = null;
                }
                // Layers are restored from the snapshots before the item camera is destroyed and
                // the tweens are completed.
                SetItemsOriLayers();
                DestroySceneCamera();
                _smoothItemLayers.Clear();
                for (int i = 0; i < Tweeners.Count; i++)
                {
                    Tweeners[i].Complete();
                }
                foreach (var item in _smoothItemPair)
                {

                    // Reactivates each hidden last-page top-level root before the pairs are
                    // cleared.
                    GetItemRoot(item.Key).SetActive(true);
                }
                _smoothItemPair.Clear();
                _smoothItemLayers.Clear();
                _lastItemLayers.Clear();
                _currItemLayers.Clear();
                _lastPageItems.Clear();
                _currPageItems.Clear();
                Tweeners.Clear();
                _bPlay = false;
            }
        }
        /// <summary>
        /// Creates the item camera for the smoothing items. In the Play state it renders after the
        /// second effect camera; otherwise it renders before the first. Its final pose is the
        /// destination pose.
        /// </summary>
        void CreateSceneCamera()
        {
            GameObject cam = new GameObject("cam1");
            _itemCamera = cam.AddComponent<Camera>();
            _itemCamera.allowMSAA = false;
            _itemCamera.depth = PPTStateManager.Instance.CurState == FSMStateEnum.Play ?
                TransitionEffectComponent.Instance.EffectMgr.EffectCamCompl01.depth + 1 :
                TransitionEffectComponent.Instance.EffectMgr.EffectCamCompl00.depth - 1;

            _itemCamera.transform.position = _startPos;
            _itemCamera.transform.eulerAngles = _startRot;

            _itemCamera.transform.position = _destPos;
            _itemCamera.transform.eulerAngles = _destRot;
        }
        void DestroySceneCamera()
        {
            if (_itemCamera != null) GameObject.Destroy(_itemCamera.gameObject);
        }
        /// <summary>
        /// ORs in one bit per listed layer. For example, {3} sets bit 8 in the mask.
        /// </summary>
        void CameraAddCullingMask(Camera cam)
        {
            if (layers != null)
            {
                for (int i = 0; i < layers.Length; i++)
                {
                    cam.cullingMask |= 1 << layers[i];
                }
            }
            cam.clearFlags = CameraClearFlags.Depth;
        }
        void CameraRemoveCullingMask(Camera cam)
        {
            if (layers != null)
            {
                for (int i = 0; i < layers.Length; i++)
                {
                    cam.cullingMask &= ~(1 << layers[i]);
                }
            }
            cam.clearFlags = CameraClearFlags.Skybox;
        }
    }
}
