/*
 * Watches the pointer over a table's text and shows a hyperlink tip or hand cursor for the linked
 * word under it. Mouse enter and exit set a flag that gates the repeated OnMouseOverObject check.
 * That check scans child TextObjectInfo components, and only when the hovered link id changes does
 * it look up the item in FileManager and call DealHyperlinkTip. _charHyperlinkData holds the link
 * last shown and is cleared on exit, on any focus change, or when the pointer leaves linked text.
 */
using GalroRo;
using SylaTec;
using PriviZo.DataProvider.BaseData;
using PriviZo.FlyingText3D;
using PriviZo.Hyperlink;
using UnityEngine;
using UnityEngine.EventSystems;

namespace EltaTix
{
    /// <summary>
    /// 表格的超链接
    /// 已知问题：
    /// 1.当鼠标移动过快的时候，可能会发生不显示tip
    /// </summary>
    [RequireComponent(typeof(PPTMouseEventHandler))]
    class ItemFormHyperlinkOperation : ItemHyperlinkOperation
    {
        /// <summary>
        /// Link currently shown; compared by HyperlinkId so the tip is not rebuilt every frame
        /// while the pointer stays on one link.
        /// </summary>
        private IHyperlinkData _charHyperlinkData = null;
        private PPTMouseEventHandler _eventHandler;

        private bool _isMouseEnter = false;//部分触摸屏没有触发MouseEnter事件，通过update函数调用回调

        protected override void OnEnable()
        {
            base.OnEnable();
            _eventHandler = GetComponent<PPTMouseEventHandler>();
        }

        protected override void OnDisable()
        {
            base.OnDisable();
            if (_eventHandler != null) {
                _eventHandler = null;
            }
        }

        #region
        /// <summary>
        /// 应用失去焦点时的回调
        /// </summary>
        /// <param name="focusStatus"></param>
        private void OnApplicationFocus(bool focusStatus)
        {
            // Runs on both gaining and losing focus, so any hover state is dropped and the next
            // enter starts fresh.
            _isMouseEnter = false;
            _charHyperlinkData = null;
        }

        protected override void OnMouseEnterObject(PointerEventData eventData)
        {
            _isMouseEnter = true;
            base.OnMouseEnterObject(eventData);
        }

        protected override void OnMouseExitObject(PointerEventData eventData)
        {
            _isMouseEnter = false;
            base.OnMouseExitObject(eventData);
            _charHyperlinkData = null;
        }

        protected override void OnMouseOverObject()
        {
            // Nothing is checked until an enter has been seen.
            if (!_isMouseEnter)
            {
                return;
            }
            // While the left button is held, for example during a drag or selection, no tip is
            // updated.
            if (Input.GetMouseButton(0))
            {
                return;
            }

            base.OnMouseOverObject();
            //EasyTouch返回的eventData未必是最新的，使用eventData可能会注册超链接回调函数有误
            bool isNoneChar = true;
            // Text and word are re-read from the live pointer position each call, not from
            // eventData.
            TextObjectInfo[] textObjInfo = gameObject.GetComponentsInChildren<TextObjectInfo>();
            for (int i = 0; i < textObjInfo.Length; i++)
            {
                if (textObjInfo[i].MouseIsInText(true))
                {
                    TextObjectInfo.FindWordInfo info = textObjInfo[i].GetMouseWord(textObjInfo[i].transform, false);
                    if (info.wordInfo != null)
                    {
                        if (info.isMousePositionWord)
                        {
                            if (info.wordInfo.charInfo.hasHyperlink)
                            {
                                isNoneChar = false;
                                // Example: moving between two words of link A does nothing; moving
                                // onto a word of link B stores B and shows B's tip.
                                if (_charHyperlinkData == null || _charHyperlinkData.HyperlinkId != info.wordInfo.charInfo.hyperlinkInfo.hyperlinkData.HyperlinkId)
                                {
                                    _charHyperlinkData = info.wordInfo.charInfo.hyperlinkInfo.hyperlinkData;
                                    BaseInstance item = FileManager.Instance.GetItem(gameObject);
                                    DealHyperlinkTip(item, _charHyperlinkData);
                                }
                            }
                        }
                    }
                    // Stops at the first text object that contains the pointer, even when no
                    // linked word was found there, so later text objects are not checked.
                    break;
                }
            }
            // Pointer on unlinked text or outside all text after a link was shown: clearing the
            // field first makes DealMouseExitHyperlink run only once.
            if (isNoneChar && _charHyperlinkData != null)
            {
                _charHyperlinkData = null;
                DealMouseExitHyperlink();
            }
        }

        protected override void DealHyperlinkTip(BaseInstance item, IHyperlinkData hyperlinkData)
        {
            if (item == null)
            {
                return;
            }
            if (PPTStateManager.Instance.CurState == FSMStateEnum.Edit)
            {
                // In Edit state a null link does nothing, and if the rule refuses a cursor change
                // for this link the tip is shown even with Ctrl held.
                if (hyperlinkData != null)
                {
                    //按住Ctrl时显示手型，否则显示Tip
                    if (HyperLinkRule.Instance.GetHyperlinkChangeCursorPermit(hyperlinkData)
                        && (Input.GetKey(KeyCode.LeftControl) || Input.GetKey(KeyCode.RightControl) || Input.GetKeyDown(KeyCode.LeftControl) || Input.GetKeyDown(KeyCode.RightControl)))
                    {
                        ShowHyperlinkCursor(item);
                    }
                    else
                    {
                        ShowTip(hyperlinkData);
                    }
                }
            }
            else if (PPTStateManager.Instance.CurState == FSMStateEnum.Play)
            {
                if (hyperlinkData != null)
                {
                    // In Play state the cursor and tip appear together without Ctrl; a null link
                    // hides both. Other states do nothing.
                    ShowHyperlinkCursor(item);
                    ShowTip(hyperlinkData);
                }
                else
                {
                    HideHyperlinkCursor();
                    HideTip();
                }
            }
        }
        #endregion

    }
}
