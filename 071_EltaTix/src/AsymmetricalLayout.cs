/*
 * Lays out child items left to right in rows, wrapping to a new row when the next item does not
 * fit in the width that is left. The fields _offsetX and _offsetY are the position for the next
 * item, and _totalHeight is the height used so far. Reset sets these back to the padded top-left
 * corner. AddItem advances them and writes the running height into the required LayoutElement so
 * that a parent layout can size this panel. ClearAll destroys the children and calls Reset, so the
 * next AddItem starts again at the top-left.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace EltaTix
{

    [RequireComponent(typeof(LayoutElement))]
    public class AsymmetricalLayout : UIBehaviour
    {
        private RectTransform _rt;
        private float _totalWidth = 0;
        private float _totalHeight = 0;
        private RectTransform[] _children;
        private float _offsetX = 0;
        private float _offsetY = 0;

        public Action<float> onHeightChanged;
        public Vector2 Spacing { set; get; }

        public float PaddingLeft { set; get; }
        public float PaddingRight { set; get; }
        public float PaddingTop { set; get; }
        public float PaddingBottom { set; get; }

        private void Awake()
        {
            Spacing = new Vector2(10, 0);
            PaddingLeft = 10;
            PaddingRight = 10;
            PaddingTop = 10;
            PaddingBottom = 10;
            Reset();
        }

        void Reset()
        {
            _rt = GetComponent<RectTransform>();
            // The row width is taken once here from sizeDelta.x, rounded to a whole number;
            // sizeDelta.x equals the width only when the anchors do not stretch horizontally.
            _totalWidth = Mathf.RoundToInt(_rt.sizeDelta.x);
            _totalHeight = 0;
            _offsetX = PaddingLeft;
            _offsetY = -PaddingTop;
            Debug.LogFormat("Layout Width:{0}", _totalWidth);
        }

        public void AddItem(RectTransform item)
        {
            item.offsetMin = new Vector2(0, 1);
            item.offsetMax = new Vector2(0, 1);
            item.localScale = Vector3.one;
            var text = item.GetComponent<Text>();
            // Every item must carry a Text component; its width comes from the text's preferred
            // width and its height is fixed at 20.
            item.sizeDelta = new Vector2(text.preferredWidth, 20);
            // This check only passes for the first item, since after it _totalHeight is at least
            // 40 (20 plus 10 top and 10 bottom padding by default), which is above 20.
            if (_totalHeight < item.sizeDelta.y)
            {
                _totalHeight = item.sizeDelta.y + PaddingTop + PaddingBottom;
                GetComponent<LayoutElement>().preferredHeight = _totalHeight;
            }

            // Worked example with width 300, padding 10 and spacing 10: a 100-wide item goes at
            // x=10 and moves the offset to 120; a 150-wide item fits, because 150 ≤ 300−120−10 =
            // 170, and moves the offset to 280; a following 50-wide item exceeds 10, so it wraps
            // to x=10, y=−30. An item wider than the inner width wraps even when the current row
            // is empty.
            if (item.sizeDelta.x > _totalWidth - _offsetX - PaddingRight)
            {
                _offsetX = PaddingLeft;
                _offsetY -= item.sizeDelta.y + Spacing.y;

                _totalHeight += item.sizeDelta.y + Spacing.y;
                GetComponent<LayoutElement>().preferredHeight = _totalHeight;
            }
            item.transform.SetParent(transform, false);
            item.anchoredPosition = new Vector2(_offsetX, _offsetY);
            _offsetX += item.sizeDelta.x + Spacing.x;

        }

        public void ClearAll()
        {
            Debug.Log("AsymmetricalLayout ClearAll");
            if (transform.childCount > 0)
            {
                for (int i = transform.childCount - 1; i > -1; i--)
                {
                    // Children named "temp" are kept; all other children are destroyed, and Unity
                    // removes them at the end of the frame.
                    if (transform.GetChild(i).gameObject.name == "temp") continue;
                    UnityEngine.Object.Destroy(transform.GetChild(i).gameObject);
                }
            }
            Reset();
        }

        private void OnDestroy()
        {
            Debug.Log("---------AsymmetricalLayout OnDestory---------");
        }
    }
}
