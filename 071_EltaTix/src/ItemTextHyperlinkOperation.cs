/*
 * Tracks which hyperlink in a 3D text item the mouse is over. Enter and exit events toggle a hover
 * flag. While hovering, each mouse-over pass checks the first child text object under the cursor;
 * when the word there carries a hyperlink different from the one last seen, it stores that link
 * and runs the enter handling. When the cursor is over no hyperlink, the stored link is cleared
 * and the exit handling runs.
 */
using UnityEngine;
using PriviZo.FlyingText3D;
using PriviZo.Hyperlink;
using SylaTec;
using UnityEngine.EventSystems;

namespace EltaTix
{
    [RequireComponent(typeof(PPTMouseEventHandler))]
    class ItemTextHyperlinkOperation : ItemHyperlinkOperation
    {
        protected override void OnEnable()
        {
            base.OnEnable();
            var mouseEventHandler = GetComponent<PPTMouseEventHandler>();
        }

        protected override void OnDisable()
        {
            base.OnDisable();
            var mouseEventHandler = GetComponent<PPTMouseEventHandler>();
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
            // Clearing the stored link lets the same hyperlink be detected as new on the next
            // entry.
            _charHyperlinkData = null;
        }

        protected override void OnMouseOverObject()
        {
            // Skips the pass when the mouse is not hovering, and on the frame the left button is
            // pressed.
            if (!_isMouseEnter || Input.GetMouseButtonDown(0))
                return;
            #region hyperlink
            base.OnMouseOverObject();
            bool clickHyperlink = false;
            var objInfos = gameObject.GetComponentsInChildren<TextObjectInfo>();
            // Only the first text object that contains the mouse is examined; the loop breaks
            // after it whether or not a hyperlink was found.
            for (var i = 0; i < objInfos.Length; i++)
            {
                if (objInfos[i].MouseIsInText(true))
                {
                    var wordInfo = objInfos[i].GetMouseWord(objInfos[i].transform, true);
                    if (wordInfo.wordInfo != null && wordInfo.isMousePositionWord)
                    {
                        if (wordInfo.wordInfo.charInfo.hasHyperlink)
                        {
                            clickHyperlink = true;
                            // Enter handling runs only when the link id changes, so staying on one
                            // link does not repeat it every frame.
                            if (_charHyperlinkData == null ||
                                _charHyperlinkData.HyperlinkId != wordInfo.wordInfo.charInfo.hyperlinkInfo.hyperlinkData.HyperlinkId)
                            {
                                _isTextNeedAddTip = true;
                                _charHyperlinkData = wordInfo.wordInfo.charInfo.hyperlinkInfo.hyperlinkData;

                                var flyingText3DInput = gameObject.GetComponent<PriviZo.FlyingText3D.FlyingText3DInput>();
                                if (flyingText3DInput != null)
                                {
                                    var charInfos = PriviZo.FlyingText3D.ParagraphHelper.GetRangeCharInfos(flyingText3DInput.ParagraphInfo,
                                        flyingText3DInput.selectionAnchorPosition, flyingText3DInput.selectionFocusPosition);
                                    // The tip is suppressed when the hovered character lies inside
                                    // the input component's current text selection; otherwise it
                                    // is requested.
                                    if (charInfos != null && charInfos.Contains(wordInfo.wordInfo.charInfo))
                                    {
                                        _isTextNeedAddTip = false;
                                    }
                                    else
                                    {
                                        _isTextNeedAddTip = true;
                                    }
                                }

                                DealMouseEnterHyperlink();
                            }
                        }
                    }
                    break;
                }
            }
            // Moving from a link onto plain text or empty space resets the stored link and runs
            // the exit handling once.
            if (!clickHyperlink && _charHyperlinkData != null)
            {
                _charHyperlinkData = null;
                DealMouseExitHyperlink();
            }
            #endregion
        }

        private IHyperlinkData _charHyperlinkData = null;

        private bool _isMouseEnter = false;
    }
}
