/*
 * Sizes and places a create-page button over a preview area and scales its label as that area's
 * width changes. Awake scales the starting 1267x712 size and the font size from a 1600 reference
 * using the main window. SetSize moves and resizes the button and keeps a running label scale.
 * RefreshTextPos applies that scale and fits the label rect to its text; it also runs when
 * MultiLanguageHelper sets new content. Enable and disable changes are passed to a single
 * registered callback.
 */
using ND3DPPTCommon;
using EltaTix;
using System;
using UnityEngine;

namespace EltaTix
{
    /// <summary>
    /// 创建ppt界面的按钮
    /// </summary>
    public class UICreatePageBtn : MonoBehaviour
    {
        private UnityEngine.UI.Button _createPageBtn;
        private UnityEngine.UI.Image _createPageImg;
        private UnityEngine.UI.Text _createPageText;
        public UnityEngine.UI.Button CreatePageBtn
        {
            get { return _createPageBtn; }
            set { _createPageBtn = value; }
        }
        public delegate void ShowPageBtnDelegate(bool bactive);
        public ShowPageBtnDelegate ShowPageBtnEvt;

        /// <summary>
        /// The starting size against which the first SetSize width ratio is measured. Awake
        /// rescales it to the current resolution.
        /// </summary>
        private float _lastWidth = 1267f;
        private float _lastHeight = 712f;
        /// <summary>
        /// Running product of width ratios. It equals the latest width divided by the starting
        /// width. For example, with a start of 1000, SetSize(…,500,…) gives 0.5, and a later width
        /// of 1000 brings it back to 1.
        /// </summary>
        private float _targetRatio = 1f;
        private void Awake()
        {
            _createPageBtn = this.gameObject.GetComponent<UnityEngine.UI.Button>();
            _targetRatio = 1f;
            _lastWidth = UIResolutionHelper.CalUILengthByRes(AppManager.MainWindowHandle, _lastWidth, 1600f);
            _lastHeight = UIResolutionHelper.CalUILengthByRes(AppManager.MainWindowHandle, _lastHeight, 1600f);
            var textTrans = transform.Find("Text");
            if (textTrans != null)
            {
                _createPageText = textTrans.gameObject.GetComponent<UnityEngine.UI.Text>();
                if (_createPageText != null)
                {
                    int fontSize = _createPageText.fontSize;
                    fontSize = (int)UIResolutionHelper.CalUILengthByRes(AppManager.MainWindowHandle, fontSize, 1600f);
                    _createPageText.fontSize = fontSize;
                }
                // Hides the "Image" child under the label; the null-conditional lets a missing
                // child be skipped.
                _createPageText.transform.Find("Image")?.gameObject?.SetActive(false);
                var multiLanguageHelper = _createPageText.GetComponent<MultiLanguageHelper>();
                if (multiLanguageHelper != null)
                {
                    multiLanguageHelper.OnSetContentEvent += () =>
                    {
                        RefreshTextPos();
                    };
                }
            }

            var imgTrans = transform.Find("Image");
            if (imgTrans != null)
            {
                _createPageImg = imgTrans.gameObject.GetComponent<UnityEngine.UI.Image>();
            }
        }

        private void OnDestroy()
        {
            ShowPageBtnEvt = null;
        }

        /// <summary>
        /// Passes the object's active flag to the registered callback on both enable and disable.
        /// </summary>
        private void OnEnable()
        {
            if (ShowPageBtnEvt != null)
            {
                ShowPageBtnEvt(gameObject.active);
            }
        }

        private void OnDisable()
        {
            if (ShowPageBtnEvt != null)
            {
                ShowPageBtnEvt(gameObject.active);
            }
        }

        //-------------------------------------------------------
        //---------------------实现方法--------------------------
        //-------------------------------------------------------

        /// <summary>
        /// 绑定事件
        /// </summary>
        /// <param name="act"></param>
        public void Register(Action act)
        {
            if (_createPageBtn == null)
            {
                // Fetches the Button here as well, in case Register is called before Awake has
                // run.
                _createPageBtn = this.gameObject.GetComponent<UnityEngine.UI.Button>();
            }
            if (_createPageBtn != null)
            {
                // Each call adds another listener, so calling Register twice runs both actions on
                // one click.
                _createPageBtn.onClick.AddListener(() =>
                {
                    if (act != null)
                    {
                        act();
                    }
                });
            }
        }
        /// <summary>
        /// Replaces any earlier callback, so at most one listener receives show/hide notifications.
        /// </summary>
        public void RegisterShowBtnEvt(ShowPageBtnDelegate callback)
        {
            //先清空
            ShowPageBtnEvt = null;
            //再赋值
            ShowPageBtnEvt += callback;
        }
        /// <summary>
        /// 设置界面大小
        /// </summary>
        /// <param name="left"> 左侧边界 </param>
        /// <param name="top"> 顶部边界 </param>
        /// <param name="width"> 预览窗口宽度 </param>
        /// <param name="height"> 预览窗口高度 </param>
        public void SetSize(float left,float top, float width, float height,RectTransform pRectTrans = null)
        {

            var trans = this.gameObject.GetComponent<RectTransform>();
            if (trans != null)   
            {
                Vector2 uiPos= trans.anchoredPosition; 
                uiPos.x = left;
                uiPos.y = top;
                trans.anchoredPosition = uiPos;
                Vector2 uiSize = trans.sizeDelta;
                // The ratio is taken against the previous width, not the starting one, which is
                // why _targetRatio is multiplied instead of assigned.
                float widthRatio = width / _lastWidth;
                float heightRatio = height / _lastHeight;
                _targetRatio *= Mathf.Abs(widthRatio);
                _lastWidth = width;
                _lastHeight = height;
                uiSize.x = width;
                uiSize.y = height;
                trans.sizeDelta = uiSize;
            }

            RefreshTextPos();
        }

        public void SetTextPos(float x, float y)
        {
            if (_createPageText != null)
            {
                var textRect = _createPageText.GetComponent<RectTransform>();
                if (textRect != null)
                {
                    Vector2 textUIPos = new Vector2(x, y);
                    textRect.anchoredPosition = textUIPos;
                    // Also sets localPosition, so the label ends at (x, y) in local space whatever
                    // its anchors are.
                    textRect.localPosition = textUIPos;
                }
            }
        }

        public void RefreshTextPos()
        {
            var trans = this.gameObject.GetComponent<RectTransform>();
            // Skips the work while the button is inactive in the hierarchy or the label or image
            // is missing. Text measured while inactive would not be reliable.
            if (trans != null && this.gameObject.activeInHierarchy && _createPageText != null && _createPageImg != null)
            {
                var scale = Vector3.one;
                scale.x *= _targetRatio;
                scale.y *= _targetRatio;
                _createPageText.transform.localScale = scale;
                TextGenerator txtGenerator = new TextGenerator();
                // Gives the width as Screen.width and the height as 0, so the preferred size is
                // measured with generous horizontal room.
                TextGenerationSettings settings = _createPageText.GetGenerationSettings(
                    new Vector2(Screen.width, 0));
                var height = txtGenerator.GetPreferredHeight(_createPageText.text, settings);
                var width = txtGenerator.GetPreferredWidth(_createPageText.text, settings);


                _createPageText.rectTransform.sizeDelta =
                    new Vector2(width, height);
                _createPageText.rectTransform.anchoredPosition = Vector2.zero;
            }
        }
    }
}
