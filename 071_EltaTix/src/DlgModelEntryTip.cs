/*
 * A hover tip panel for model library entries, placed from a screen point and filled with a title
 * and body text. OnEnter finds the Title and Content texts and hooks pointer enter and exit on the
 * panel root. It relays those events through the onPointerEnter and onPointerExit actions that the
 * hover component subscribes to.
 */
using SylaTec;
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace EltaTix {
    /// <summary>
    /// 模型库悬停提示面板
    /// </summary>
    [UIResInfo(ResPath = "ThirdPlugins/3DPPTEditor/dlgmodeltip.ab")]
    public class DlgModelEntryTip : DlgBase {
        /// <summary>
        /// 鼠标进入面板回调
        /// </summary>
        public Action onPointerEnter;
        /// <summary>
        /// 鼠标退出面板回调
        /// </summary>
        public Action onPointerExit;

        private RectTransform _containerRT = null;

        private Text _txtTitle = null;
        private Text _txtContent = null;

        private RectTransform _contentRT = null;

        protected override void OnEnter() {
            base.OnEnter();

            _containerRT = transform as RectTransform;

            _txtTitle = transform.FindDeepChildComponent<Text>("Title");
            _txtContent = transform.FindDeepChildComponent<Text>("Content");

            // These listeners feed the public actions above, which stay null until a hover
            // component subscribes, hence the null-conditional invokes.
            PointerEnterEventListener.Get(_containerRT.gameObject).AddListener(OnPointerEnter);
            PointerExitEventListener.Get(_containerRT.gameObject).AddListener(OnPointerExit);
        }

        /// <summary>
        /// 设置面板
        /// </summary>
        /// <param name="anchorPosition"></param>
        /// <param name="title"></param>
        /// <param name="content"></param>
        public void SetPanel(Vector2 anchorPosition,string title, string content) {
            // The vertical position is always fixed at -162 whatever point is passed. The x value
            // is rounded and then shifted 30 units right, so 101.6 becomes 132.
            anchorPosition.y = -162;
            anchorPosition.x = Mathf.RoundToInt(anchorPosition.x) + 30;
            _containerRT.anchoredPosition = anchorPosition;

            // Either text is skipped if its child was not found in OnEnter.
            if (_txtTitle) {
                _txtTitle.text = title;
            }
            if (_txtContent) {
                _txtContent.text = content;
            }
        }

        private void OnPointerEnter(PointerEventData eventData) {
            onPointerEnter?.Invoke();
        }

        private void OnPointerExit(PointerEventData eventData) {
            // Exit events whose position still lies inside the panel rect, as seen by the UI
            // camera, are not passed on.
            if (!RectTransformUtility.RectangleContainsScreenPoint(_containerRT, eventData.position, CameraManager.UICamera)) {
                onPointerExit?.Invoke();
            }
        }
    }
}
