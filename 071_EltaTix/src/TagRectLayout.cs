/*
 * Lays out a titled row of selectable tag labels as a flow from left to right that wraps onto new
 * lines and can collapse to its first line. SetData stores the tags and the width, then calls
 * Layout. Layout clones one toggle per tag into the shared ToggleGroup and passes each to AddItem.
 * AddItem moves the shared cursor (_offsetX, _offsetY), counts lines and grows _height, and
 * UpdateHeight reports each change. The On/Off buttons flip _expand and rebuild the row with
 * ClearAll followed by Layout.
 */
using System.Collections.Generic;
using EltaTix.ResourcesCenterData.DataModel;
using UnityEngine;
using UnityEngine.UI;
using Button = UnityEngine.UI.Button;
using Text = UnityEngine.UI.Text;

namespace EltaTix
{
    /// <summary>
    /// 资源标签容器（水平流布局）
    /// </summary>
    public class TagRectLayout : MonoBehaviour
    {
        /// <summary>
        /// _width is the container width passed to SetData. _height is the height pushed to the
        /// LayoutElement. _offsetX and _offsetY give the anchored position of the next tag, and Y
        /// goes negative as lines are added downwards.
        /// </summary>
        private float _width = 0;
        private float _height = 0;
        private float _offsetX = 0;
        private float _offsetY = 0;
        private float _toggleWidth = 0;
        private int _lineCount = 0;
        /// <summary>
        /// When _expand is false, only the first line is shown. _rebuilding is true only while
        /// Callback rebuilds, so that restored selections do not raise onTagSelected.
        /// </summary>
        private bool _expand = false;
        private bool _rebuilding = false;

        /// <summary>
        /// 高度变化事件
        /// </summary>
        public System.Action onHeightChanged;
        /// <summary>
        /// 标签选择事件
        /// </summary>
        public System.Action<int,ResourceTag> onTagSelected;

        public Vector2 Spacing { get; set; }
        public float PaddingLeft { get; set; }
        public float PaddingRight { get; set; }
        public float PaddingTop { get; set; }
        public float PaddingBottom { get; set; }

        public int Level { get; set; }

        private Text _titleText;
        private GameObject _tagTemplate;
        private GameObject _tagToggle;
        private GameObject _splitLine;
        private ToggleGroup _toggleGroup;

        public List<ResourceTag> _tags;
        public ResourceTag _selectedTag;

        private void Awake()
        {
            _tagTemplate = RCUtil.LoadAsset<GameObject>("ResourceTagItem.prefab");
            _toggleGroup = GetComponent<ToggleGroup>();

            Spacing = new Vector2(10, 4);
            PaddingLeft = 80;
            PaddingRight = 10;
            PaddingTop = 10;
            PaddingBottom = 10;

            _titleText = transform.Find("Title").GetComponent<Text>();
            _tagToggle = transform.Find("ResourceTagToggle").gameObject;
            _splitLine = transform.Find("SplitLine").gameObject;
            var onbtn = _tagToggle.transform.Find("On").GetComponent<Button>();
            var offBtn = _tagToggle.transform.Find("Off").GetComponent<Button>();

            onbtn.onClick.AddListener(Callback);
            offBtn.onClick.AddListener(Callback);

            // Width of the expand/collapse control, which is later kept free at the right end of
            // the first line.
            _toggleWidth = _tagToggle.GetComponent<RectTransform>().sizeDelta.x;
            _offsetX = PaddingLeft;
            _offsetY = -PaddingTop;
        }

        private void Callback()
        {
            Debug.Log("Toggle Onclick");
            _expand = !_expand;
            _rebuilding = true;
            // ClearAll must come first because Layout appends to the current cursor and line
            // count. Without it, the new tags would be placed after the old ones.
            ClearAll();
            Layout();
            _rebuilding = false;
        }

        public void SetData(int level, string title, List<ResourceTag> tags, float containerWidth)
        {
            Level = level;
            _tags = tags;
            _width = containerWidth;
            // A null or empty title falls back to a default label; otherwise a colon is appended.
            _titleText.text = string.IsNullOrEmpty(title) ? "类别:" : title + ":";
            // SetData does not call ClearAll, so a second call adds to the existing children and
            // offsets.
            Layout();
        }

        public void ClearAll()
        {
            _offsetX = PaddingLeft;
            _offsetY = -PaddingTop;
            _height = 0;
            _lineCount = 0;

            if (transform.childCount > 0)
            {
                for (var i = transform.childCount - 1; i > -1; i--)
                {
                    var child = transform.GetChild(i).gameObject;
                    // The title, split line and expand control are fixed children; every other
                    // child is a generated tag.
                    if (child == _tagToggle || child == _titleText.gameObject || child == _splitLine)
                        continue;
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
                item.name = tag.Title;
                item.GetComponent<Text>().text = tag.Title;
                var toggle = item.GetComponent<Toggle>();
                toggle.group = _toggleGroup;
                // The listener is attached before isOn is set below, so a change made by that
                // initial assignment already applies the underline and colours.
                toggle.onValueChanged.AddListener((x) =>
                {
                    toggle.transform.Find("Underline").gameObject.SetActive(x);
                    if (x)
                    {
                        var colors = toggle.colors;
                        colors.normalColor = colors.pressedColor;
                        colors.highlightedColor = colors.pressedColor;
                        toggle.colors = colors;
                        _selectedTag = tag;
                        // During a rebuild, the restored selection only updates the visuals and
                        // _selectedTag.
                        if (!_rebuilding)
                            onTagSelected?.Invoke(Level,tag);
                    }
                    else
                    {
                        var colors = toggle.colors;
                        colors.normalColor = Color.white;
                        colors.highlightedColor = new Color32(255, 220, 115, 255);
                        toggle.colors = colors;
                    }
                });

                // A previous selection is matched by Title rather than by reference. With no
                // previous selection, the first tag is turned on.
                if (_selectedTag != null)
                {
                    toggle.isOn = (tag.Title == _selectedTag.Title);
                }else if (i == 0)
                {
                    toggle.isOn = true;
                }

                // AddItem returns false only when a tag needs a new line while the row is
                // collapsed. That tag is destroyed and the remaining tags are skipped.
                if (!AddItem(item.GetComponent<RectTransform>()))
                {
                    Destroy(item);
                    break;
                }
            }


            // The control appears once a second line exists or was needed, so a collapsed row with
            // hidden tags can still be expanded. On shows while collapsed and Off shows while
            // expanded.
            if (_lineCount > 1)
            {
                _tagToggle.SetActive(true);
                var onbtn = _tagToggle.transform.Find("On").GetComponent<Button>();
                var offBtn = _tagToggle.transform.Find("Off").GetComponent<Button>();
                onbtn.gameObject.SetActive(!_expand);
                offBtn.gameObject.SetActive(_expand);
            }
        }

        private bool AddItem(RectTransform item)
        {
            item.offsetMin = new Vector2(0, 1);
            item.offsetMax = new Vector2(0, 1);
            item.localScale = Vector3.one;

            var text = item.GetComponent<Text>();


            item.sizeDelta = new Vector2(text.preferredWidth, 20);

            // _height is 0 only for the first item after ClearAll, so this opens line one. With
            // padding 10 and 10, _height becomes 20 + 10 + 10 = 40.
            if (_height < item.sizeDelta.y)
            {
                _height = item.sizeDelta.y + PaddingTop + PaddingBottom;
                _lineCount++;
                UpdateHeight();
            }

            // The room left is the width minus the cursor minus the right padding, minus the
            // control width on line one. For example, with width 500, cursor 190 and control 40,
            // the room is 500 - 190 - 10 - 40 = 260, so a tag 300 wide gives 40 > 0 and wraps.
            var widthoffset = item.sizeDelta.x - (_width - _offsetX - PaddingRight - (_lineCount == 1 ? _toggleWidth : 0));
            if (widthoffset > 0)
            {
                // The line is counted before the collapsed check, so Layout still sees more than
                // one line and shows the control.
                _lineCount++;
                if (!_expand)
                    return false;

                _offsetX = PaddingLeft;
                // Wrapping resets X to the left padding and moves down one row of 20 + 4, growing
                // _height by the same 24.
                _offsetY -= (item.sizeDelta.y + Spacing.y);
                _height += (item.sizeDelta.y + Spacing.y);
                UpdateHeight();
            }

            item.transform.SetParent(transform, false);
            item.anchoredPosition = new Vector2(_offsetX, _offsetY);

            _offsetX += (item.sizeDelta.x + Spacing.x);
            return true;
        }

        private void UpdateHeight()
        {
            var layout = GetComponent<LayoutElement>();
            // Listeners are notified only after the new preferred height is set.
            layout.preferredHeight = _height;
            onHeightChanged?.Invoke();
        }
    }
}
