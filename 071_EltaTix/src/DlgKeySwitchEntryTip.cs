/*
 * A tooltip panel that the caller places with SetPanel by giving its bottom-right anchor point.
 * Pointer enter and exit on the panel root are passed on to the public onPointerEnter and
 * onPointerExit delegates. An exit is passed on only when the pointer is truly outside the panel
 * rectangle as seen by the UI camera.
 */
using System;
using SylaTec;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace EltaTix
{
    [UIResInfo(ResPath = "ThirdPlugins/3DPPTEditor/dlgkeyswitchtip.ab")]
    public class DlgKeySwitchEntryTip : DlgBase
    {
        public Action onPointerEnter;
        public Action onPointerExit;
        
        private RectTransform _containerRT = null;
        private Text _txtContent = null;
        private RectTransform _contentRT = null;

        protected override void OnEnter()
        {
            base.OnEnter();
            _containerRT = transform as RectTransform;
            // _containerRT is the dialog's own root RectTransform; both pointer listeners are
            // attached to it, and SetPanel moves it.
            _txtContent = transform.FindDeepChildComponent<Text>("Content");
            PointerEnterEventListener.Get(_containerRT.gameObject).AddListener(OnPointerEnter);
            PointerExitEventListener.Get(_containerRT.gameObject).AddListener(OnPointerExit);
        }

        /// <summary>
        /// 动态设置面板坐标
        /// </summary>
        /// <param name="anchorPosition">右下角坐标</param>
        public void SetPanel(Vector2 anchorPosition)
        {
            //更改为中心点坐标
            anchorPosition.y -= Screen.height + 13 * ScreenResolutionHelper.ScaleRatio;

            // Subtracting half the panel width moves the given x to the panel centre. The result is
            // rounded to whole pixels.
            anchorPosition.x = Mathf.RoundToInt(anchorPosition.x - _containerRT.rect.width / 2);

            // Both axes are shifted: y by the screen height plus a 13-unit gap scaled by
            // ScaleRatio, and x by half the panel width.
            _containerRT.anchoredPosition = anchorPosition;
        }

        private void OnPointerEnter(PointerEventData eventData)
        {
            if (onPointerEnter != null)
            {
                onPointerEnter();
            }
        }

        private void OnPointerExit(PointerEventData eventData)
        {
            // Exit events also fire when the pointer moves onto a child element. This hit test
            // drops those exits so the callback runs only once the pointer has left the panel's
            // area.
            if (!RectTransformUtility.RectangleContainsScreenPoint(_containerRT, eventData.position, CameraManager.UICamera))
            {
                if (onPointerExit != null)
                {
                    onPointerExit();
                }
            }
        }
    }
}
