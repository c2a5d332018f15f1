/*
 * Builds one course entry in a toggle list from a book-type model. A model without chapters gets a
 * disabled, greyed toggle whose click only shows a tip. Other models recolor on each change and
 * call the callback only when switched on. After setup, the label and the item widen to fit text
 * that would overflow, but they never shrink.
 */
using System;
using ND3DPPTCommon.Extension;
using PriviZo.ChapterSelection;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace EltaTix.ChapterEditor.Items
{
    public class UICourseToggleItem : MonoBehaviour
    {
        [TransformBind("",typeof(RectTransform))]
        private RectTransform _current;
        [TransformBind("",typeof(Toggle))]
        private Toggle _toggle;
        [TransformBind("Label",typeof(Text))]
        private Text _label;
        [TransformBind("Background/Checkmark",typeof(RectTransform))]
        private RectTransform _checkmarkRect;
        [TransformBind("Background",typeof(Image))]
        private Image _background;

        public BookTypeModel Model { get; private set; }

        private void Awake()
        {
            UiBind.AutoSetField(this,transform);
        }

        public void InitData(BookTypeModel model, Action<BookTypeModel> callBack, ToggleGroup group)
        {
            Model = model;
            _label.text = model.target.title;
            _toggle.group = group;
            if (!model.have_chapter)
            {
                _toggle.interactable = false;
                _label.color = new Color(0.49f, 0.49f, 0.49f);
                global::UIEventListen.Get(_current.gameObject).onClick = (data) =>
                {
                    DlgTip.ShowTip("资源暂未上架,我们正在全力准备中...", 2, data.position);
                };
            }
            else
            {
                // Every change first resets to the unselected colors, so the highlight stays only
                // on the toggle that is now on. Turning a toggle off does not call the callback.
                _toggle.onValueChanged.AddListener((isOn) =>
                {
                    _label.color = new Color(0.8f, 0.8f, 0.8f);
                    _background.color = new Color(0.35f, 0.41f, 0.48f, 0.57f);
                    if (isOn)
                    {
                        _background.color = new Color(0.94f, 0.62f, 0.05f, 0.57f);
                        _label.color = new Color(1, 1, 1);
                        callBack?.Invoke(model);
                    }
                });
            }

            Vector2 textRectSize = _label.rectTransform.sizeDelta;
            float preferredWidth = _label.preferredWidth;
            if (preferredWidth > textRectSize.x)
            {
                _label.rectTransform.sizeDelta = new Vector2(preferredWidth, textRectSize.y);
                float y = _current.sizeDelta.y;
                // The new width is the text width plus the checkmark width plus a 30 margin, so
                // text 180 wide with a checkmark 20 wide gives an item 230 wide. The height stays
                // as it was.
                _current.sizeDelta = new Vector2(preferredWidth + _checkmarkRect.sizeDelta.x + 30, y);

            }
        }

        /// <summary>
        /// Reflects any widening done in InitData, so read it after InitData.
        /// </summary>
        public Vector2 CurrentSizeDelta()
        {
            return _current.sizeDelta;
        }

        public RectTransform Currnt()
        {
            return _current;
        }
    }
}
