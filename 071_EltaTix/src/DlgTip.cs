/*
 * Transient tip dialog that shows one text at a given anchored position, sized to fit the text.
 * The static ShowTip closes the tip it opened before, opens a new one through UIManager and lays
 * it out, optionally scheduling a close after showTime seconds. The container's width comes from
 * the text's preferred width plus padding, and the left and right background parts share what the
 * fixed middle part leaves. OnExit cancels any pending scheduled close.
 */
using SylaTec;
using UnityEngine;
using UnityEngine.UI;

namespace EltaTix
{
    /// <summary>
    /// Poped window to show some prompts.
    /// 功能提示窗口
    /// </summary>
    [UIResInfo(ResPath = "ThirdPlugins/3DPPTEditor/dlgtip.ab")]
    public class DlgTip : DlgBase
    {
        #region 定义

        /// <summary>
        /// 每一边的边距
        /// </summary>
        private const float PADDING = 12;
        /// <summary>
        /// 最小宽度
        /// </summary>
        private const float MIN_WIDTH = 40;
        /// <summary>
        /// 最小高度
        /// </summary>
        private const float MIN_HEIGHT = 36;
        /// <summary>
        /// 最大宽度
        /// </summary>
        private const float MAX_WIDTH = 256;
        /// <summary>
        /// 中间背景图片宽度
        /// </summary>
        private const float MIDDLE_WIDTH = 20;
        /// <summary>
        /// 中间背景图片高度
        /// </summary>
        private const float MIDDLE_HEIGHT=42;
        #endregion
        private RectTransform _containerRT;
        private RectTransform _leftRT;
        private RectTransform _rightRT;
        private RectTransform _middleRT;
        private Text _txtTip; 

        /// <summary>
        /// Tip opened by ShowTip; only one is kept, and CloseTip closes and forgets it.
        /// </summary>
        private static DlgTip _dlgTip;

        #region override methods
        protected override void OnEnter()

        {
            base.OnEnter();

            //获取UI组件
            _containerRT = transform.FindDeepChildComponent<RectTransform>("Container");
            _leftRT = transform.FindDeepChildComponent<RectTransform>("Container/Left");
            _rightRT = transform.FindDeepChildComponent<RectTransform>("Container/Right");
            _middleRT = transform.Find("Container/Middle").GetComponent<RectTransform>();
            _txtTip = transform.FindDeepChildComponent<Text>("Container/TxtTip");
        }

        protected override void OnExit()
        {
            base.OnExit();
            //close 之前需要取消invoke,不然reopen之后会再次关闭窗口
            CancelInvoke("InvokeClosePanel");
        }

        #endregion

        #region Public Interface
        /// <summary>
        /// 面板入口
        /// </summary>
        public static  void ShowTip(string tip,float showTime, Vector2 showPosition)
        {
            // Any earlier tip is closed first, so ShowTip tracks at most one tip.
            CloseTip();
            _dlgTip = UIManager.Instance.Open<DlgTip>();
            _dlgTip.SetTip(tip, showTime, showPosition);
        }

        /// <summary>
        /// 关闭面板
        /// </summary>
        public static void CloseTip()
        {
            if (_dlgTip!=null)
            {
                UIManager.Instance.Close(_dlgTip);
                _dlgTip = null;
            }
        }
        #endregion


        #region other method
        void SetTip(string tip, float showTime, Vector2 showPosition)
        {
            // A showTime of zero or less schedules no close; the tip then stays until CloseTip or
            // another ShowTip.
            if (showTime>0)
            {
                Invoke("InvokeClosePanel", showTime);
            }
            _containerRT.anchoredPosition = showPosition;
           
            TextGenerator ttg = new TextGenerator();
            // Preferred width is measured with unbounded extents, so the width is not limited by
            // wrapping.
            float maxMiddleWidth = ttg.GetPreferredWidth(tip, _txtTip.GetGenerationSettings(new Vector2(float.MaxValue, float.MaxValue)));


            float containerWidth = maxMiddleWidth + PADDING* 2;
            float lrWidth = 0;
            // Trace: a text width of 100 gives a container of 124, above 40, so each side is
            // (124-20)/2 = 52 and 52+20+52 fills 124; a text width of 10 gives a container of 34,
            // so each side falls back to 10.
            if (containerWidth >MIN_WIDTH)
            {
                lrWidth = (containerWidth -MIDDLE_WIDTH) * 0.5f;
            }
            else
            {
                lrWidth = MIDDLE_WIDTH*0.5f;
            }

            _txtTip.text = tip;
            _leftRT.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, lrWidth);
            _rightRT.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, lrWidth);
            _containerRT.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, containerWidth);         
        }
        /// <summary>
        /// Same layout as the timed overload, but schedules no close.
        /// </summary>
        void SetTip(string tip, Vector2 showPosition)
        {
            _containerRT.anchoredPosition = showPosition;

            TextGenerator ttg = new TextGenerator();
            float maxMiddleWidth = ttg.GetPreferredWidth(tip, _txtTip.GetGenerationSettings(new Vector2(float.MaxValue, float.MaxValue)));


            float containerWidth = maxMiddleWidth + PADDING * 2;
            float lrWidth = 0;
            if (containerWidth > MIN_WIDTH)
            {
                lrWidth = (containerWidth - MIDDLE_WIDTH) * 0.5f;
            }
            else
            {
                lrWidth = MIDDLE_WIDTH * 0.5f;
            }

            _txtTip.text = tip;
            _leftRT.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, lrWidth);
            _rightRT.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, lrWidth);
            _containerRT.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, containerWidth);
        }

        private void InvokeClosePanel()
        {
            // Scheduled by name through Invoke, so a rename also needs the strings in SetTip and
            // OnExit changed.
            UIManager.Instance.Close(this);
        }
        #endregion
    }
}
