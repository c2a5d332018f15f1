/*
 * Defines the three button layouts and an alert dialog that shows a warning text with sure, cancel
 * and close buttons. OnEnter finds the buttons and texts by name and wires them. SetContent then
 * hides or resizes buttons according to the type and stores extData, which is handed unchanged to
 * the sure or cancel handler. Sure and cancel each run their handler and then close. Closing goes
 * through UIManager and records a close statistic.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using SylaTec;
using PriviZo.Statistic;

namespace EltaTix
{
    /// <summary>
    /// 弹窗类型
    /// </summary>
    public enum DlgModelType
    {
        /// <summary>
        /// 确定/取消都存在的弹窗
        /// </summary>
        DLG_MODEL_ALL,
        /// <summary>
        /// 只有确定的弹窗
        /// </summary>
        DLG_MODEL_SURE,
        /// <summary>
        /// 只有取消的弹窗
        /// </summary>
        DLG_MODEL_CANCLE
    }

    ///<summary>
    ///确定取消弹窗
    ///</summary>
    [UIResInfo(ResPath = "ThirdPlugins/3DPPTEditor/dlgmodelalert.ab")]
    public class DlgModelAlert : DlgAlertBase
    {
        Button _sureBtn;
        Button _cancleBtn;
        Button _closeBtn;
        Text _warnText;
        Text _titleText;

        /// <summary>
        /// 取消回掉
        /// </summary>
        public event UnityAction<string> OnModelCancleEvent;
        /// <summary>
        /// 确定回掉
        /// </summary>
        public event UnityAction<string> OnModelSureEvent;

        protected override void OnEnter()
        {
            base.OnEnter();
            var panel = transform.Find("Panel");
            transform.AddComponent<UIMiddleCenterAdapter>();
            //将动效功能放在UI根节点上
            if (panel!=null && panel.GetComponent<FormBounce>() == null && panel.GetComponent<CanvasGroup>() == null)
            {
                // The bounce and CanvasGroup components are added together, and only when the
                // panel has neither of them. A panel that already has one of the two gets nothing
                // added.
                panel.gameObject.AddComponent<FormBounce>();
                panel.gameObject.AddComponent<CanvasGroup>();
            }
            // The dialog root gets its own FormBounce if it lacks one, whatever was done for the
            // panel.
            if (transform.GetComponent<FormBounce>() == null)
            {
                gameObject.AddComponent<FormBounce>();
            }
            _sureBtn = transform.FindDeepChildComponent<Button>("SureButton");
            _cancleBtn = transform.FindDeepChildComponent<Button>("CancleButton");
            _closeBtn = transform.FindDeepChildComponent<Button>("BtnClose");
            _warnText = transform.FindDeepChildComponent<Text>("MessageWarn");
            _titleText = transform.FindDeepChildComponent<Text>("Title");

            if (_closeBtn) _closeBtn.onClick.AddListener(OnClose);
            if (_sureBtn) _sureBtn.onClick.AddListener(OnSure);
            if (_cancleBtn) _cancleBtn.onClick.AddListener(OnCancel);
        }

        protected override void OnExit()
        {
            // After the base exit, OnClose runs, so exiting the dialog also closes it through
            // UIManager and records the close statistic.
            base.OnExit();
            //关闭
            OnClose();
        }

        void OnClose()
        {
            UIManager.Instance.Close(this);
            //增加统计信息
            StatisticManager.Instance.StatisticEvent(StatisticEventImpl.Instance.statisticData[StatisticEventType.ImportModelFunction_DlgModelAlert_Close]);
        }

        void OnSure()
        {
            if (OnModelSureEvent != null)
            {
                // The sure statistic is recorded only when a sure handler is subscribed. The
                // dialog closes either way.
                OnModelSureEvent(_extData);
                //增加统计信息
                StatisticManager.Instance.StatisticEvent(StatisticEventImpl.Instance.statisticData[StatisticEventType.ImportModelFunction_DlgModelAlert_Sure]);
            }
            OnClose();
        }
        void OnCancel()
        {
            if (OnModelCancleEvent != null)
            {
                OnModelCancleEvent(_extData);
            }
            // Cancel records no statistic of its own; only the close statistic from OnClose is
            // recorded.
            OnClose();
        }

        /// <summary>
        /// Holds the sure button's width, which is read only for the cancel-only layout.
        /// </summary>
        float _btnWidth = 0;
        /// <summary>
        /// Returned to whichever handler fires. It stays empty until SetContent gives it a value
        /// and keeps that value until SetContent is called again.
        /// </summary>
        string _extData = string.Empty;
        /// <summary>
        /// The button fields are filled in OnEnter, so SetContent must be called after that.
        /// DLG_MODEL_ALL leaves every button as it is and sets only the text and extData.
        /// </summary>
        public void SetContent(DlgModelType type, string wartText, string extData = "")
        {
            if (type == DlgModelType.DLG_MODEL_SURE)
            {
                //只有确定按钮
                if(_cancleBtn)
                {
                    _cancleBtn.gameObject.SetActive(false);
                }
                #region 确定按钮
                if (_sureBtn)
                {
                    Vector2 pos = Vector2.zero;
                    //调整宽度
                    Rect _rect = _sureBtn.GetComponent<RectTransform>().rect;
                    // Rect x and y are measured from the pivot. For a 160x60 button with a centred
                    // pivot, rect is (-80, -30, 160, 60), so the button is placed at (-30, 80).
                    _rect.x = _rect.x + 50;
                    pos.x = _rect.x;
                    pos.y = -_rect.y + 50;
                    _sureBtn.GetComponent<RectTransform>().anchoredPosition = pos;
                }
                #endregion
            }
            else if (type == DlgModelType.DLG_MODEL_CANCLE)
            {
                if (_sureBtn) _sureBtn.gameObject.SetActive(false);
                if (_sureBtn && _cancleBtn)
                {
                    _btnWidth = _sureBtn.GetComponent<RectTransform>().sizeDelta.x;
                    // The cancel button becomes the sure button's width plus 100, and its height
                    // is kept. For example, a 160-wide sure button gives a 260-wide cancel button.
                    _cancleBtn.GetComponent<RectTransform>().sizeDelta = new Vector2(_btnWidth+100, _cancleBtn.GetComponent<RectTransform>().sizeDelta.y);
                }
            }
            if (_warnText) _warnText.text = wartText;
            _extData = extData;
        }
    }
}
