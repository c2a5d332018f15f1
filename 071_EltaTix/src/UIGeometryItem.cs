/*
 * Shows one Shape as a button with an icon from the shapeicon asset bundle and a Highlight child
 * that marks selection. Init runs the base setup and finds the child parts. It then picks the
 * bundle and asset name for the current screen resolution and hooks the button to raise onClick
 * with this item and its Shape. Selection toggles Highlight instead of the base class's button
 * tinting.
 */
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using PriviZo.ShapeComponent;
using ND3DPPTCommon;
using SylaTec;
using NSVGImporter.Data;

namespace EltaTix
{
    /// <summary>
    /// 图形控件
    /// </summary>
    class UIGeometryItem : UIShapeItemBase
    {
        private Shape _itemData = null;
        public Image _icon = null;
        private SelectShapeEvent _onClick = new SelectShapeEvent();

        private GameObject _highlightObj = null;

        public Shape ItemData
        {
            get { return _itemData; }
            set { _itemData = value; }
     
        }

        public SelectShapeEvent onClick
        {
            get
            {
                return _onClick;
            }

            set
            {
                _onClick = value;
            }
        }

        public override void Init(ShapeItemDataBase data)
        {
            base.Init(data);
            // The base keeps the data as ShapeItemDataBase. This cast keeps a Shape view of it and
            // is null when the data is some other type.
            _itemData = data as Shape;
            if (_btn == null)
            {
                _btn = GetComponent<Button>();
            }
            //取不到默认Image
            ShapeImage = GetComponent<Image>();
            if (_icon == null)
            {
                _icon = transform.Find("icon").GetComponent<Image>();
            }
            _highlightObj = transform.Find("Highlight").gameObject;

            string dirExtension = ScreenResolutionHelper.AddDirExtension;
            string relativeManifestPath = ScreenResolutionHelper.ManifestPath;

            string resName = _itemData.uiResName;
            //图形大小资源
            string bundlePath = Path.Combine(Application.streamingAssetsPath, "ThirdPlugins/3DPPTEditor/shapeicon.ab");
            if (_itemData != null)
            {
                // For a suffix S, the folder 3DPPTEditor becomes 3DPPTEditorS and the asset name N
                // becomes NS; with no suffix, the plain bundle and name are used.
                if (!string.IsNullOrEmpty(dirExtension))
                {
                    bundlePath = Path.Combine(Path.GetDirectoryName(bundlePath) + dirExtension, Path.GetFileName(bundlePath));
                    resName += dirExtension;
                }

                _icon.sprite = LoadAssetsByAssetBundle.Instance
                        .LoadAssetAndAutoUnload<Sprite>(bundlePath, resName, false, string.IsNullOrEmpty(relativeManifestPath) ? string.Empty : Path.Combine(Application.streamingAssetsPath, relativeManifestPath));

                InitStatisticTag();
                if (_btn != null)
                {
                    // When base.Init found the button, it already holds the base listener, which
                    // runs first, ends any preview and raises OnClick. This adds a second listener
                    // that raises onClick with the item and its Shape.
                    _btn.onClick.AddListener(OnClickItem);
                }
            }
        }

        public void OnClickItem()
        {
            if (onClick != null)
            {
                onClick.Invoke(this, _itemData);
            }
        }

        private void InitStatisticTag()
        {
          
        }
        
        public override void MarkItemSelected()
        {
            _isMarked = true;
            // The activeSelf test skips SetActive when the highlight is already in the wanted
            // state.
            if (_highlightObj != null && !_highlightObj.activeSelf)
            {
                _highlightObj.SetActive(true);
            }
        }

        public override void SetItemNormal()
        {
            _isMarked = false;
            if (_highlightObj != null && _highlightObj.activeSelf)
            {
                _highlightObj.SetActive(false);
            }
        }

        public class SelectShapeEvent : UnityEngine.Events.UnityEvent<UIGeometryItem, Shape> { }
    }
}
