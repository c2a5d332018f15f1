/*
 * Builds the shape-cut panel: it loads the panel prefab, fills it with one group of shape icons
 * per configured shape group, and marks the icon of the currently selected shape. Group and icon
 * objects are clones of template children found inside the prefab. Each icon's click goes to
 * OnSelectShape, which cuts the selected images to that shape through ImageCutEditController and
 * records a statistic. Clicking the menu item itself switches the main dialog to the format bar's
 * image section.
 */
using Autofac;
using SylaTec;
using PriviZo.ItemCut;
using PriviZo.ShapeComponent;
using PriviZo.Statistic;
using NSVGImporter.Data;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using _3DPPT_IMAGE;
using Shape = PriviZo.ShapeComponent.Shape;
using ShapeGroup = PriviZo.ShapeComponent.ShapeGroup;
using ShapeInfo = PriviZo.ShapeComponent.ShapeInfo;
namespace EltaTix
{
    using SylaTec;
    /// <summary>
    /// 形状裁剪
    /// </summary>
    class MenuItemShapeImageCutPanel : MenuItem
    {
        /// <summary>
        /// Template children are found once per instance and deactivated, so only their activated
        /// clones are visible.
        /// </summary>
        GameObject _groupItemPrefab = null;
        GameObject _geometryItemPrefab = null;
        Transform _groupItemRoot = null;
        RectTransform contentRect = null;
        RectTransform _rootRT;
        UIGeometryGroupItem _lineGroup;
        /// <summary>
        /// Also guards CreateGroups: groups are built only while this list is empty.
        /// </summary>
        List<UIGeometryGroupItem> _listGroupItem = new List<UIGeometryGroupItem>();
        /// <summary>
        /// Non-history icons, which MarkSelectedShapeIcon walks to set one as selected and the rest
        /// as normal.
        /// </summary>
        List<UIGeometryItem> _listShapeUIItem = new List<UIGeometryItem>();
        Dictionary<int, UIGeometryItem> _dicHistoryShapeItem = new Dictionary<int, UIGeometryItem>();
        private static List<Shape> _listHistoryShape = new List<Shape>();
        /// <summary>
        /// The default panel size is scaled by the screen ratio when the instance is created. With
        /// ScaleRatio 1.5 it is 426 by 495.
        /// </summary>
        Vector2 panelDefaultSize = new Vector2(284, 330) * (float)ScreenResolutionHelper.ScaleRatio;

        /// <summary>
        /// Order matters: InitItem finds the prefabs, CreateGroups builds the icons (and needs
        /// _lineGroup, which exists only when the config holds a group with id 1), and
        /// MarkCurrentShape then marks the current shape's icon among them.
        /// </summary>
        public override GameObject Create()
        {
            base.Create();
            obj = LoadABResource(Path.Combine(Application.streamingAssetsPath, "ThirdPlugins/3DPPTEditor/dlgimagecutshapeview.ab"), "DlgImageCutShapeView");
            if (obj != null)
            {
                InitItem();
                CreateGroups();
                MarkCurrentShape();
            }
            else if (obj == null)
            {
                LogHelper.Log("##  Cs:MenuItemShapeImageCutPanel ,func:Create() ,error: obj为null  ##");
            }
            return obj;
        }

        /// <summary>
        /// 初始化节点
        /// </summary>
        void InitItem()
        {
            // 加载形状资源配置文件
            LoadGeometryConfig();

            Transform tsObject = obj.transform;

            // 获取2个PrefabItem
            _rootRT = obj.transform as RectTransform;
            // Both templates are searched under PresetPart, and AddGroupItem parents the group
            // clones there too.
            _groupItemRoot = tsObject.FindDeepChild("PresetPart");
            if (_groupItemPrefab == null)
            {
                _groupItemPrefab = _groupItemRoot.FindDeepChild("Group").gameObject;
                _groupItemPrefab.SetActive(false);
            }
            if (_geometryItemPrefab == null)
            {
                _geometryItemPrefab = _groupItemRoot.FindDeepChild("geometryItem").gameObject;
                _geometryItemPrefab.SetActive(false);
            }

            // 拉伸功能
            Transform tsbtn = tsObject.FindDeepChild("Bottom/Button");
            // The bottom button gets a ScaleGeometryPanel pointed at the panel root, so that
            // component acts on this panel's RectTransform.
            ScaleGeometryPanel scalePanel = tsbtn.AddComponent<ScaleGeometryPanel>();
            scalePanel.uiPanel = _rootRT;
        }

        /// <summary>
        /// 标记代表当前选中图形的图标
        /// </summary>
        void MarkCurrentShape()
        {
            ShapeBasicType basicType = ShapeBasicType.rectangle;
            ItemShape2D itemShape = GetCurrentItemShape();
            if (itemShape != null)
            {
                // The shape enum value cast to int is matched against each icon's itemData.id.
                // Without a single selected ItemShape2D, no icon is marked.
                basicType = itemShape.ItemDataShape2D.CurrentShape;
                MarkSelectedShapeIcon((int)basicType);
            }
        }

        /// <summary>
        /// 标记代表当前图形的图标
        /// </summary>
        void MarkSelectedShapeIcon(int selectedId)
        {
            // Marks each icon whose id equals selectedId and resets all others, so earlier marks
            // are cleared.
            for (int i = 0; i < _listShapeUIItem.Count; i++)
            {
                UIGeometryItem geometryItem = _listShapeUIItem[i];
                if (geometryItem.itemData.id == selectedId)
                {
                    geometryItem.MarkItemSelected();
                }
                else
                {
                    geometryItem.SetItemNormal();
                }
            }
        }

        /// <summary>
        /// 创建图形组(后面三个组数据,第一组为最近使用的，后面两个暂时不用)
        /// </summary>
        void CreateGroups()
        {
            // Groups are built only on the first call. A later call on the same instance only
            // hides the line group and resets the panel size.
            if (_listGroupItem.Count == 0)
            {
                for (int i = 0; i < ShapeInfo.Instance.ListShapeGroup.Count; i++)
                {
                    ShapeGroup shapeGroup = ShapeInfo.Instance.ListShapeGroup[i];
                    if (shapeGroup.name != "SHAPE_TITLE_SYMBOL")//符号配置不在此处加载，在外面有单独区块
                    {
                        AddGroupItem(shapeGroup);
                    }
                }
            }

            // 图形居中控制(单出最近使用)
            _lineGroup.gameObject.SetActive(false);
            float height = panelDefaultSize.y;
            SetPanalSize(new Vector2(panelDefaultSize.x, height));
        }

        void LoadGeometryConfig()
        {
            ShapeInfo.Instance.GetShapeData();
        }

        /// <summary>
        /// 添加一个图形分组
        /// </summary>
        void AddGroupItem(ShapeGroup groupInfo)
        {
            GameObject groupObj = UnityEngine.Object.Instantiate(_groupItemPrefab);
            groupObj.SetActive(true);
            groupObj.transform.SetParent(_groupItemRoot, false);
            groupObj.transform.localScale = Vector3.one;
            groupObj.name = groupInfo.name;
            UIGeometryGroupItem groupItem = groupObj.AddComponent<UIGeometryGroupItem>();
            groupItem.Init(groupInfo);
            _listGroupItem.Add(groupItem);
            Transform shapeDataRoot = groupObj.transform.FindDeepChild("ItemGroup");
            // DicShape must hold the group's id, or the dictionary indexer throws
            // KeyNotFoundException.
            List<Shape> listData = ShapeInfo.Instance.DicShape[groupInfo.id];
            for (int i = 0; i < listData.Count; i++)
            {
                Shape shapeInfo = listData[i];
                // For group 3 the loop stops after index 11, so at most 12 of its shapes are
                // considered. In every group, shapes with id 54 or above are skipped.
                if (groupInfo.id == 3 && i > 11)
                    break;//目前形状工具栏的符号最近的最多只有12个，图表后续可能会有更改。
                if (shapeInfo.id < 54)
                    AddItemToGroup(shapeInfo, shapeDataRoot, false);
            }

            // Group 1 is remembered so CreateGroups can hide it.
            if (groupInfo.id == 1)
            {
                _lineGroup = groupItem;
            }
        }

        UIGeometryItem AddItemToGroup(Shape itemInfo, Transform parent, bool isHistoryItem = false)
        {
            GameObject shapeItemObj = UnityEngine.Object.Instantiate(_geometryItemPrefab);
            shapeItemObj.gameObject.SetActive(true);
            shapeItemObj.transform.SetParent(parent, false);
            shapeItemObj.transform.localScale = Vector3.one;
            // Each clone is named groupId_id, so group 2 shape 7 becomes 2_7.
            shapeItemObj.name = itemInfo.groupId + "_" + itemInfo.id;

            UIGeometryItem geometryItem = shapeItemObj.AddComponent<UIGeometryItem>();
            geometryItem.Init(itemInfo);
            geometryItem.onClick.AddListener(OnSelectShape);
            // History items are built but not added to _listShapeUIItem, so MarkSelectedShapeIcon
            // does not change them.
            if (!isHistoryItem)
            {
                _listShapeUIItem.Add(geometryItem);
            }
            return geometryItem;
        }

        /// <summary>
        /// 图形裁剪事件处理
        /// </summary>
        /// <param name="shapeItem"></param>
        /// <param name="shape"></param>
        void OnSelectShape(UIGeometryItem shapeItem, Shape shape)
        {
            // A null list means nothing is cut. Otherwise each selected image is cut separately,
            // and the statistic and SetShapeItemInfo run only for images where ImageCutFunc
            // returns true.
            List<ItemImageComp> itemImageCompList = ImageCutEditController.GetSelectItemList();
            if (itemImageCompList != null)
            {
                foreach (ItemImageComp pImage in itemImageCompList)
                {
                    // The controller is resolved from the Autofac container once per image inside
                    // the loop.
                    ImageCutEditController imageCutEditController = DependencyInjection.Container.Resolve<ImageCutEditController>();
                    // The cast maps by numeric value, so the shape's ShapeType selects the
                    // CutShapeBasicType with the same number.
                    if (imageCutEditController.ImageCutFunc(pImage, ImageCutMode.ByShape, CutProportionType.None, (CutShapeBasicType)shape.ShapeType))
                    {
                        Dictionary<string, string> data = new Dictionary<string, string>();
                        data.Add("CutType", "ByShapeCut");
                        StatisticManager.Instance.StatisticEventMap(StatisticEventImpl.Instance.GetEventId(StatisticEventType.ImageEditPanel_ImageCut), data);
                        imageCutEditController.SetShapeItemInfo(pImage, true, true);
                    }
                }
            }
        }
        void SetPanalSize(Vector2 size)
        {
            _rootRT.sizeDelta = size;
        }

        /// <summary>
        /// 获取当前选中的ItemShape
        /// </summary>
        /// <returns></returns>
        ItemShape2D GetCurrentItemShape()
        {
            // Returns a shape only when exactly one item is selected and it is an ItemShape2D. No
            // selection, several items or another type give null.
            List<PriviZo.DataProvider.BaseData.BaseInstance> listInstance = DependencyInjection.Container.Resolve<ItemSelection>().GetSelectedItems();
            if (listInstance != null && listInstance.Count == 1)
            {
                return listInstance[0] as ItemShape2D;
            }
            return null;
        }

        protected override void DoDown()
        {
            base.DoDown();
        }

        protected override void DoClick()
        {
            base.DoClick();
            DlgMain ddlg = UIManager.Instance.GetExistDlg<DlgMain>();
            if (ddlg != null)
            {
                // Switches the main dialog's menu bar to FormatMenuBar and, if that cast succeeds,
                // opens its ImageMenuBar child. Without DlgMain, the click does nothing beyond the
                // base behaviour.
                FormatMenuBar ppt = ddlg.OnSwitchToMenuBar(typeof(FormatMenuBar)) as FormatMenuBar;
                if (ppt != null)
                {
                    ppt.ShowChildMenuBar<ImageMenuBar>();
                }
            }
        }

    }

}
