/*
 * A geometry picker panel that lists preset shapes in groups, along with a shared list of recently
 * used shapes. Callers open it through OpenShapeViewPanel, which places the panel next to an
 * anchor, builds the groups and highlights the current shape. Each shape item reports hover
 * preview, cancel and click to the caller through onAction, tagged with a State. Clicking a shape
 * records it in the history and closes the panel. If a preview is still active when the panel
 * exits, the caller receives CancelAndClosePanel.
 */
using SylaTec;
using System;
using System.Collections.Generic;
using GalroRo;
using UnityEngine;
using UnityEngine.UI;
using PriviZo.ShapeComponent;

namespace EltaTix
{
    [UIResInfo(ResPath = "ThirdPlugins/3DPPTEditor/dlggeometryview.ab")]
    public class DlgGeometryView : DlgModelBase, IModal
    {
        /// <summary>
        /// Tells the onAction receiver what happened to the shape it is given; CancelAndClosePanel
        /// is sent with a null shape.
        /// </summary>
        public enum State
        {
            Preview,
            Set,
            Cancel,
            CancelAndClosePanel
        }

        private List<UIGeometryGroupItem> _listGroupItem = new List<UIGeometryGroupItem>();
        private List<UIGeometryItem> _listShapeUIItem = new List<UIGeometryItem>();
        private GameObject _groupItemPrefab = null;
        private GameObject _geometryItemPrefab = null;
        private Transform _groupItemRoot = null;
        private RectTransform contentRect = null;

        /// <summary>
        /// The history is static, so it is shared by every panel instance and persists across
        /// openings, while the UI items built for it, keyed by shape id, belong to one instance.
        /// </summary>
        private static List<Shape> _listHistoryShape = new List<Shape>();
        private Dictionary<int, UIGeometryItem> _dicHistoryShapeItem = new Dictionary<int, UIGeometryItem>();
        private UIGeometryGroupItem _lineGroup = null;

        private RectTransform _rootRT = null;
        private Transform _usedGroupParent = null;
        private Button dragBtn = null;
        public Action<Shape,State> onAction;
        public UnityEngine.Events.UnityAction OnButtonClickEvent;
        private Vector2 panelDefaultSize = new Vector2(284, 511);
        private Text _titleUsed = null;
        private RectTransform _usedPartRect = null;

        private Text _titlePreset = null;
        private const int HISTORY_MAX_COUNT = 20;

        /// <summary>
        /// True between a hover preview and its cancel; OnExit uses it to tell the caller to undo a
        /// preview that was never set.
        /// </summary>
        private bool _isPreview = false;

        protected override void OnEnter()
        {
            base.OnEnter();
            IsAutoClose = true;
            LoadGeometryConfig();

            Transform trans = transform;
            // The "Containter" RectTransform is the root of the panel; positioning, sizing and
            // AdptVertical all act on it.
            _rootRT = trans.FindDeepChildComponent<RectTransform>("Containter", true);
            _groupItemRoot = trans.FindDeepChild("PresetPart", true);
            contentRect = trans.FindDeepChildComponent<RectTransform>("Content", true);
            _usedPartRect = trans.FindDeepChildComponent<RectTransform>("RecentlyUsed", true);
            _usedPartRect.GetOrAddComponent<UIGeometryGroupItem>();
            _usedPartRect.GetComponent<UIGeometryGroupItem>().Init(null);
            _usedGroupParent = _usedPartRect.FindDeepChild("ItemGroup", true);

            // The template objects are looked up once and then deactivated, so they stay hidden
            // while clones made from them are activated.
            if (_groupItemPrefab == null)
            {
                _groupItemPrefab = _groupItemRoot.FindDeepChild("Group", true).gameObject;
                _groupItemPrefab.SetActive(false);
            }

            if (_geometryItemPrefab == null)
            {
                _geometryItemPrefab = _groupItemRoot.FindDeepChild("geometryItem", true).gameObject;
                _geometryItemPrefab.SetActive(false);
            }
            _titleUsed = trans.FindDeepChildComponent<Text>("TitleUsed", true);
            _titlePreset = trans.FindDeepChildComponent<Text>("TitlePreset", true);

            var cancelBtnTrans = trans.FindDeepChild("Bottom/Button", true);
            // The bottom button gets a ScaleGeometryPanel that acts on the panel root.
            var scale = cancelBtnTrans.AddComponent<ScaleGeometryPanel>();
            scale.uiPanel = _rootRT;
            RegisterModal();
        }

        protected override void OnExit()
        {
            base.OnExit();
           
            // Only a preview that is still active needs undoing, so the caller is told to cancel
            // it before the callback is dropped. onAction is then cleared so a later panel cannot
            // call an earlier caller.
            if(_isPreview && onAction != null)
            {
                onAction(null, State.CancelAndClosePanel);
            }
            _isPreview = false;
            onAction = null;
            UnregisterModal();
        }

        public static DlgGeometryView OpenShapeViewPanel(RectTransform anchorRT, bool showLineShape, ShapeBasicType selectShapeType, Action<Shape,State> action)
        {
            DlgGeometryView view = UIManager.Instance.Open<DlgGeometryView>();
            if (view != null)
            {
                // GetWorldCorners fills the corners in order bottom-left, top-left, top-right,
                // bottom-right, so the panel is placed from the anchor's bottom-left corner in
                // screen space.
                Vector3[] aorners = new Vector3[4];
                anchorRT.GetWorldCorners(aorners);
                Vector3 pos = RectTransformUtility.WorldToScreenPoint(CameraManager.UICamera, aorners[0]);
                int screenWidth = Screen.width;

                var rt = view._rootRT.GetComponent<RectTransform>();
                int uiWidth = Mathf.RoundToInt(rt.rect.width);

                var calcWidth = Mathf.RoundToInt(pos.x) + uiWidth;

                // The panel is kept inside the right screen edge. For example, with a screen 1920
                // wide, a panel 284 wide and an anchor at x 1700, 1984 exceeds 1920, so x becomes
                // 1636.
                if (calcWidth > screenWidth)
                {
                    pos.x = screenWidth - uiWidth;
                }
                else
                {
                    pos.x = Mathf.RoundToInt(pos.x);
                }
                pos.y = Mathf.RoundToInt(pos.y);
                view._rootRT.anchoredPosition = pos;
                // onAction is set before the groups are built and the icon is marked, so item
                // callbacks already reach the caller.
                view.onAction = action;
                view.CreateGroups(showLineShape);
                view.MarkSelectedShapeIcon((int)selectShapeType);
            }

            if (view != null)
                view.AdptVertical();

            return view;
        }

        void CreateGroups(bool showLineShape)
        {
            // Groups are built only once per instance. Later calls only toggle the line group and
            // history section, and then resize.
            if (_listGroupItem.Count == 0)
            {
                for (int i = 0; i < ShapeInfo.Instance.ListShapeGroup.Count; i++)
                {
                    ShapeGroup groupItem = ShapeInfo.Instance.ListShapeGroup[i];
                    AddGroupItem(groupItem);
                }
            }

            _lineGroup.transform.gameObject.SetActive(showLineShape);

            if (showLineShape)
            {
                RefreshHistoryShape();
            }
            else
            {
                _usedPartRect.gameObject.SetActive(false);
            }

            // The height starts from the default 284x511 scaled by the screen ratio and loses
            // 48*ratio for each hidden section. At ratio 1 with both sections hidden, it is
            // 511-96=415. The active state of the history section must already be set by
            // RefreshHistoryShape at this point.
            var ratio = ScreenResolutionHelper.ScaleRatio;
            Vector2 scaledSize = panelDefaultSize * ratio;
            float height = scaledSize.y;
            if (!_lineGroup.gameObject.activeSelf)
                height -= 48 * ratio;
            if (!_usedPartRect.gameObject.activeSelf)
                height -= 48 * ratio;
            SetPanalSize(new Vector2(scaledSize.x, height));
            _isPreview = false;
        }

        /// <summary>
        /// Only preset items are in _listShapeUIItem, so history copies of the selected shape are
        /// never highlighted.
        /// </summary>
        void MarkSelectedShapeIcon(int selectedId)
        {
            for (int i = 0; i < _listShapeUIItem.Count; i++)
            {
                var item = _listShapeUIItem[i];
                if (item.itemData.id == selectedId)
                {
                    item.MarkItemSelected();
                }
                else
                {
                    item.SetItemNormal();
                }
            }
        }

        void RemoveSelectedMark()
        {
            for (int i = 0; i < _listShapeUIItem.Count; i++)
            {
                var item = _listShapeUIItem[i];
                item.SetItemNormal();
            }
        }

        void LoadGeometryConfig()
        {
            ShapeInfo.Instance.GetShapeData();
        }

        private void AddGroupItem(ShapeGroup groupInfo)
        {
            GameObject itemObj = Instantiate(_groupItemPrefab);
            itemObj.SetActive(true);
            itemObj.transform.SetParent(_groupItemRoot, false);
            itemObj.transform.localScale = Vector3.one;
            itemObj.name = groupInfo.name;
            var group = itemObj.AddComponent<UIGeometryGroupItem>();
            group.Init(groupInfo);
            _listGroupItem.Add(group);

            Transform parentTrans = itemObj.transform.FindDeepChild("ItemGroup", true);
            for (int i = 0; i < ShapeInfo.Instance.DicShape[groupInfo.id].Count; i++)
            {
                var shapeItem = ShapeInfo.Instance.DicShape[groupInfo.id][i];
                // Shapes whose id is 54 or higher are not listed in the preset groups.
                if(shapeItem.id >= 54) continue;
                AddItemToGroup(shapeItem, parentTrans);
            }

            // The group with id 1 is kept as _lineGroup, which CreateGroups shows or hides
            // according to showLineShape.
            if (groupInfo.id == 1) {
                _lineGroup = group;
            }
        }

        private UIGeometryItem AddItemToGroup(Shape itemInfo, Transform parent, bool isHistoryItem = false)
        {
            GameObject itemObj = Instantiate(_geometryItemPrefab);
            itemObj.gameObject.SetActive(true);
            itemObj.transform.SetParent(parent, false);
            itemObj.transform.localScale = Vector3.one;
            // Each item is named groupId_id, so shape 15 in group 2 becomes "2_15".
            itemObj.name = itemInfo.groupId + "_" + itemInfo.id.ToString();
            var geometryItem = itemObj.AddComponent<UIGeometryItem>();
            geometryItem.Init(itemInfo);
            geometryItem.onClick.AddListener(OnSelectShape);
            geometryItem.onPreview = OnPreviewShape;
            geometryItem.onCancelPreview = OnCancelPreviewShape;
            // History items are left out of _listShapeUIItem, so selection marking skips them. The
            // caller tracks them in _dicHistoryShapeItem.
            if (!isHistoryItem)
            {
                _listShapeUIItem.Add(geometryItem);
            }
            return geometryItem;
        }

        private void OnPreviewShape(NSVGImporter.Data.ShapeItemDataBase data)
        {
            _isPreview = true;
            if(onAction != null)
            {
                // A data object that is not a Shape reaches the caller as null.
                onAction(data as Shape, State.Preview);
            }
        }

        private void OnCancelPreviewShape(NSVGImporter.Data.ShapeItemDataBase data)
        {

            _isPreview = false;
            if (onAction != null)
            {
                onAction(data as Shape, State.Cancel);
            }

        }

        private void OnSelectShape(UIGeometryItem shapItem, Shape shape)
        {
            AddHistoryShapeItem(shape);
            if (onAction != null)
            {
                onAction(shape, State.Set);
            }
            // The preview flag is cleared after Set, so that an exit following the selection does
            // not also send CancelAndClosePanel.
            _isPreview = false;
            OnButtonClickEvent?.Invoke();
            UIManager.Instance.Close(this);
        }

        private void SetPanalSize(Vector2 size)
        {
            _rootRT.sizeDelta = size;
        }

        private void AddHistoryShapeItem(Shape shapeItem)
        {
            // Each shape is recorded only once. Selecting it again does not move it.
            if (_listHistoryShape.Contains(shapeItem))
                return;
            _listHistoryShape.Add(shapeItem);
            // When the list grows past 20, the oldest entry is dropped along with its UI item, if
            // one exists. For example, adding a 21st distinct shape removes index 0 and leaves 20.
            if (_listHistoryShape.Count > HISTORY_MAX_COUNT)
            {
                if (_dicHistoryShapeItem.ContainsKey(_listHistoryShape[0].id))
                {
                    GameObject.Destroy(_dicHistoryShapeItem[_listHistoryShape[0].id].gameObject);
                    _dicHistoryShapeItem.Remove(_listHistoryShape[0].id);
                }

                _listHistoryShape.RemoveAt(0);
            }
        }

        private void RefreshHistoryShape()
        {
            if (_listHistoryShape.Count == 0)
            {
                _usedPartRect.gameObject.SetActive(false);
                return;
            }

            _usedPartRect.gameObject.SetActive(true);

            // Only shapes without a UI item are created. Each new item is moved to the first
            // sibling position, so among the new items the later ones end up first.
            for (int i = 0; i < _listHistoryShape.Count; i++)
            {
                if (_dicHistoryShapeItem.ContainsKey(_listHistoryShape[i].id))
                    continue;

                var item = AddItemToGroup(_listHistoryShape[i], _usedGroupParent, true);
                item.GetComponent<RectTransform>().SetAsFirstSibling();
                _dicHistoryShapeItem.Add(item.ItemData.id, item);
            }
        }

        protected override void SetLanguage()
        {
            base.SetLanguage();
            _titlePreset.text = MultiLanguageDef.SHAPE_TITLE_PRESET;
            _titleUsed.text = MultiLanguageDef.SHAPE_TITLE_HISTORY;
        }

        public void RegisterModal()
        {
            ModalProxy.Instance.RegisterModal(this);
        }

        public void UnregisterModal()
        {
            ModalProxy.Instance.UnregisterModal(this);
        }

        private void AdptVertical()
        {
            // If the panel's vertical offset is smaller than its height, the height is cut down to
            // that offset. For example, with height 511 and y -400, the height shrinks by 111 to
            // 400.
            if (Mathf.Abs(_rootRT.anchoredPosition.y) < _rootRT.rect.height)
            {
                _rootRT.sizeDelta -= new Vector2(0f, _rootRT.rect.height - Mathf.Abs(_rootRT.anchoredPosition.y));
            }
        }
    }
}
