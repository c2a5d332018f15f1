/*
 * Shows one shape style as a clickable tile. Init reads the style data, caches the icon image and
 * button, and builds the bundle path and sprite name, both adjusted by the resolution suffix. It
 * then loads the icon sprite. Clicking raises OnClickItem with the current style. MarkItemSelected
 * and SetItemNormal set the marked flag and show or hide the Highlight child, which Init must have
 * found first.
 */
using NSVGImporter.Data;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using PriviZo.ShapeComponent;
using ND3DPPTCommon;
using SylaTec;
using System.IO;

namespace EltaTix
{
    /// <summary>
    /// 形状样式
    /// </summary>
    class UIShapeStyleItem : UIShapeItemBase
    {
        /// <summary>
        /// Copied from the id of the style last passed to Init.
        /// </summary>
        public int id;

        public ShapeStylePropertyData Style
        {
            get { return _style; }
            set { _style = value; }
        }
        private ShapeStylePropertyData _style = null;

        private Image styleIcon = null;
        private Button btn = null;

        private GameObject _highlightObj;

        public SelectStyleEvent OnClickItem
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

        /// <summary>
        /// Created up front so ClickItem has an event to invoke even if no caller assigns one.
        /// </summary>
        private SelectStyleEvent _onClick = new SelectStyleEvent();

        public override void Init(ShapeItemDataBase data)
        {
            base.Init(data);
            _style = data as ShapeStylePropertyData;
            if (styleIcon == null)
            {
                styleIcon = transform.Find("Image").GetComponent<Image>();
            }

            // ClickItem is added only when the button is first found, so calling Init again on the
            // same item does not register it twice.
            if (btn == null)
            {
                btn = GetComponent<Button>();
                btn.onClick.AddListener(ClickItem);
            }
            _highlightObj = transform.Find("Highlight").gameObject;
            string addDirExtension = ScreenResolutionHelper.AddDirExtension;
            string manifestPath = ScreenResolutionHelper.ManifestPath;
            string resName = _style.uiResName;
            var assetNameIncludePath = Path.Combine(Application.streamingAssetsPath, "ThirdPlugins/3DPPTEditor/shapestyle.ab");
            if (_style != null)
            {
                // With a suffix "_a", the bundle path becomes
                // ThirdPlugins/3DPPTEditor_a/shapestyle.ab and a resName "x" becomes "x_a".
                if (!string.IsNullOrEmpty(addDirExtension))
                {
                    assetNameIncludePath = Path.Combine(Path.GetDirectoryName(assetNameIncludePath) + addDirExtension, Path.GetFileName(assetNameIncludePath));
                    resName += addDirExtension;
                }
                // An empty manifest path is passed when none is set; otherwise it is resolved
                // under StreamingAssets.
                styleIcon.sprite = LoadAssetsByAssetBundle.Instance.LoadAssetAndAutoUnload<Sprite>(assetNameIncludePath, resName, false,
                    string.IsNullOrEmpty(manifestPath)?string.Empty:Path.Combine(Application.streamingAssetsPath, manifestPath));
                // Restores the normal tint and unit scale, so each Init starts from the same look.
                btn.image.color = btn.colors.normalColor;
                transform.localScale = Vector3.one;
                id = _style.id;
            }

        }

        /// <summary>
        /// 设置该样式是否可以激活状态
        /// </summary>
        public void Interactable(bool interactable)
        {
            if (btn != null)
            {
                btn.interactable = interactable;
            }
        }
        private void ClickItem()
        {
            if (OnClickItem != null)
            {
                OnClickItem.Invoke(_style);
            }
        }

        /// <summary>
        /// The highlight is toggled only when its active state differs, while _isMarked is set
        /// every time.
        /// </summary>
        public override void MarkItemSelected()
        {
            _isMarked = true;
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

        public class SelectStyleEvent : UnityEvent<ShapeStylePropertyData> { }
    }
}
