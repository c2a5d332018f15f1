/*
 * Panel that lays out 3D resource tags as a wrapping flow of toggles inside the Content
 * ToggleGroup, with sizes multiplied by the screen scale ratio. OnEnter scales the spacing and
 * padding. SetData clears the old items, sets the width to 315 times the scale and calls Layout,
 * which clones one toggle per tag and places it through AddItem. UpdateHeight resizes the panel
 * after each new line. A parent tag given through SetParentTag can force one matching tag on, and
 * the listener ignores changes to that tag.
 */
using System.Collections.Generic;
using ND3DPPTCommon;
using EltaTix.ResourcesCenterData.DataModel;
using UnityEngine;
using UnityEngine.UI;
using Button = UnityEngine.UI.Button;
using Text = UnityEngine.UI.Text;

namespace EltaTix
{
    /// <summary>
    /// 3D资源标签面板
    /// </summary>
    [UIResInfo(ResPath = "ThirdPlugins/3DPPTEditor/resourcecenter.ab", ResName = "ThreedDTags.prefab")]
    public class ThreeDTags : DlgBase
    {
        private float _width = 0;
        private float _height = 0;
        private float _offsetX = 0;
        private float _offsetY = 0;
        /// <summary>
        /// _toggleWidth is never assigned in this class, so the first line reserves no extra space.
        /// </summary>
        private float _toggleWidth = 0;
        private int _lineCount = 0;
        /// <summary>
        /// _expand never changes in this class, so AddItem always wraps and never drops a tag.
        /// </summary>
        private bool _expand = true;

        public Vector2 Spacing { get; set; }
        public float PaddingLeft { get; set; }
        public float PaddingRight { get; set; }
        public float PaddingTop { get; set; }
        public float PaddingBottom { get; set; }

        /// <summary>
        /// 标签选择事件
        /// </summary>
        public System.Action<ResourceTag> onTagSelected;

        private ToggleGroup _content;
        private GameObject _tagTemplate;


        private List<ResourceTag> _tags;
        private ResourceTag _selectedTag;


        /// <summary>
        /// Tag from a parent level. It is cleared on enter, on enable, and once Layout has applied
        /// it.
        /// </summary>
        private ResourceTag _selectedParentTag;

        private int _scale = 0;
        protected override void OnEnter()
        {
            base.OnEnter();
            // ScaleRatio is an int, so sizes scale by whole factors. For example, ratio 2 gives
            // spacing (60, 8) and padding 20.
            _scale = SylaTec.ScreenResolutionHelper.ScaleRatio;
            this._tagTemplate = RCUtil.LoadAsset<GameObject>("ResourceTagItem.prefab");
            _content = transform.Find("Content").GetComponent<ToggleGroup>();
          
            Spacing = new Vector2(30, 4)*_scale;
            PaddingLeft = 10*_scale;
            PaddingRight = 10*_scale;
            PaddingTop = 10*_scale;
            PaddingBottom = 10*_scale;

            _offsetX = PaddingLeft;
            _offsetY = -PaddingTop;
            _selectedParentTag = null;
        }

        protected override void OnEnable()
        {
            _selectedParentTag = null;
        }

        public void SetData(List<ResourceTag> tags, ResourceTag selectTag)
        {
            // Clearing before storing the new tags resets the cursor and height, so each call
            // starts a fresh layout.
            ClearAll();

            _tags = tags;
            _width = 315 * _scale;
            _selectedTag = selectTag;
            Layout();
        }

        public void SetParentTag(ResourceTag selectTag)
        {
            _selectedParentTag = selectTag;
        }

        public void ClearAll()
        {
            _offsetX = PaddingLeft;
            _offsetY = -PaddingTop;
            _height = 0;
            _lineCount = 0;

            if (_content.transform.childCount > 0)
            {
                for (var i = _content.transform.childCount - 1; i > -1; i--)
                {
                    var child = _content.transform.GetChild(i).gameObject;
                    Destroy(child);
                }
            }
        }

        private void Layout()
        {
            for (var i = 0; i < _tags.Count; i++)
            {
                var tag = _tags[i];
                var item = Instantiate(_tagTemplate.gameObject);
                item.GetComponent<Text>().text = tag.Title;
                var toggle = item.GetComponent<Toggle>();
                toggle.group = _content;
                toggle.onValueChanged.AddListener((x) =>
                {
                    // A change to the tag whose Identifier matches the parent tag is ignored
                    // completely, with no underline, no colour change and no onTagSelected.
                    if (_selectedParentTag != null)
                    {
                        var identifier = _selectedParentTag.Identifier;
                        if (identifier.Equals(tag.Identifier))
                        {
                            return;
                        }
                    }
                    toggle.transform.Find("Underline").gameObject.SetActive(x);
                    if (x)
                    {
                        var colors = toggle.colors;
                        colors.highlightedColor = colors.pressedColor;
                        colors.normalColor = colors.pressedColor;
                        toggle.colors = colors;
                        _selectedTag = tag;
                        onTagSelected?.Invoke(tag);
                    }
                    else
                    {
                        var colors = toggle.colors;
                        colors.normalColor = Color.white;
                        colors.highlightedColor = new Color32(247,184,66,255);
                        toggle.colors = colors;
                    }
                });

                if (_selectedTag != null)
                {
                    // The match is by reference, so selectTag shows as selected only if it is one
                    // of the objects in the tags list.
                    toggle.isOn = (_selectedTag == tag);
                }

                if (_selectedParentTag != null)
                {
                    var identifier = _selectedParentTag.Identifier;
                    // The parent's tag is forced on only when the parent is marked Selected. isOn
                    // is assigned while _selectedParentTag is still set, so the listener above
                    // skips this change. Clearing the field afterwards means only the first
                    // matching tag is affected.
                    if (identifier.Equals(tag.Identifier) && _selectedParentTag.Selected)
                    {
                        toggle.isOn = true;
                        _selectedParentTag = null;
                    }
                }

                if (!AddItem(item.GetComponent<RectTransform>()))
                {
                    Destroy(item);
                    break;
                }
            }
        }

        private bool AddItem(RectTransform item)
        {
            item.offsetMin = new Vector2(0, 1);
            item.offsetMax = new Vector2(0, 1);
            item.localScale = Vector3.one;

            var text = item.GetComponent<Text>();


            // Item height scales with the ratio. At ratio 2 it is 40, so the first line makes
            // _height 40 + 20 + 20 = 80, and each wrap adds 40 + 8 = 48.
            item.sizeDelta = new Vector2(text.preferredWidth, 20*_scale);

            if (_height < item.sizeDelta.y)
            {
                _height = item.sizeDelta.y + PaddingTop + PaddingBottom;
                _lineCount++;
                UpdateHeight();
            }

            // A tag wraps when it is wider than the width minus the cursor minus the right
            // padding. At ratio 1, with width 315 and cursor 200, the room is 105, so a tag 120
            // wide moves to the next line.
            var widthoffset = item.sizeDelta.x - (_width - _offsetX - PaddingRight - (_lineCount == 1 ? _toggleWidth : 0));
            if (widthoffset > 0)
            {
                _lineCount++;
                if (!_expand)
                    return false;

                _offsetX = PaddingLeft;
                _offsetY -= (item.sizeDelta.y + Spacing.y);
                _height += (item.sizeDelta.y + Spacing.y);
                UpdateHeight();
            }

            item.transform.SetParent(_content.transform, false);
            item.anchoredPosition = new Vector2(_offsetX, _offsetY);

            _offsetX += (item.sizeDelta.x + Spacing.x);
            return true;
        }

        private void UpdateHeight()
        {
            // Resizes the panel's own RectTransform rather than a LayoutElement, keeping the fixed
            // scaled width.
            GetComponent<RectTransform>().sizeDelta = new Vector2(315*_scale, _height);
        }
    }
}
