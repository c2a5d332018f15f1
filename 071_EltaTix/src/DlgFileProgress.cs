/*
 * Shows one shared progress dialog, driven through static methods that act on the instance held in
 * _dlgProgress. ShowProgress opens the dialog if none is held, sets the title, tip and
 * close-button visibility, and resets progress to zero. UpdateProgress then moves the bar and the
 * percentage. ClearProgress hides and closes the dialog and drops the reference, so the next
 * ShowProgress opens a new one. Init stores a string that the close and cancel buttons pass to
 * OnCloseAction, and it only takes effect while a dialog is held.
 */
using UnityEngine;
using UnityEngine.UI;
using ND3DPPTCommon;
using MultiLanguage;
using EltaTix;

[UIResInfo(ResPath = "ThirdPlugins/3DPPTEditor/dlgfileprogress.ab")]
public class DlgFileProgress : DlgModelBase
{
    private static DlgFileProgress _dlgProgress;
    /// <summary>
    /// 标题文本
    /// </summary>
    private Text _titleTxt;
    /// <summary>
    /// 提示文本
    /// </summary>
    private Text _tipTxt;
    /// <summary>
    /// 进度百分比文本
    /// </summary>
    private Text _progressTxt;
    /// <summary>
    /// 取消按钮文本
    /// </summary>
    private Text _cancleTxt;
    /// <summary>
    /// 进度条
    /// </summary>
    private Slider _slider;
    /// <summary>
    /// 关闭按钮
    /// </summary>
    private Button _closeBtn;
    /// <summary>
    /// 取消按钮
    /// </summary>
    private Button _cancleBtn;
    /// <summary>
    /// 面板布局Transform
    /// </summary>
    private RectTransform _panel;
    /// <summary>
    /// 被关闭的回调
    /// </summary>
    public static System.Action<string> OnCloseAction;
    /// <summary>
    /// 数据
    /// </summary>
    private string _data;

    protected override void OnEnter()
    {
        base.OnEnter();

        // All controls are looked up by fixed paths under the dialog; the static methods check
        // them before use.
        _panel = this.transform.Find("Panel").GetComponent<RectTransform>();

        //标题
        _titleTxt = this.transform.Find("Panel/TitlePanel/TxtTitle").GetComponent<Text>();

        //进度提示
        _tipTxt = this.transform.Find("Panel/ContentPanel/TxtTip").GetComponent<Text>();

        //进度百分比
        _progressTxt = this.transform.Find("Panel/ContentPanel/TxtNum").GetComponent<Text>();

        //进度条
        _slider = this.transform.Find("Panel/ContentPanel/Slider").GetComponent<Slider>();
        _slider.onValueChanged.AddListener(OnSliderValueChange);

        //关闭
        _closeBtn = this.transform.Find("Panel/TitlePanel/BtnClose").GetComponent<Button>();
        _closeBtn?.onClick.AddListener(OnClose);

        //取消按钮
        _cancleBtn = this.transform.Find("Panel/ContentPanel/BtnCancle").GetComponent<Button>();
        _cancleTxt = this.transform.Find("Panel/ContentPanel/BtnCancle/Text").GetComponent<Text>();
        // The cancel label is overwritten with text from the shared language table.
        _cancleTxt.text = SylaTec.MultiLanguageDef.Common_Cancel;
        _cancleBtn?.onClick.AddListener(OnCancle);
    }

    /// <summary>
    /// With no dialog held, the data is discarded, so this must be called after ShowProgress.
    /// </summary>
    public static void Init(string data)
    {
        if (null != _dlgProgress)
        {
            _dlgProgress._data = data;
        }
    }

    private void OnCancle()
    {
        OnClose();
    }

    private void OnSliderValueChange(float arg0)
    {
        this._slider.value = this._slider.value + 0.0f;
    }

    /// <summary>
    /// 显示进度对话框
    /// </summary>
    public static void ShowProgress(string title, string tip, bool btnClose)
    {
        if (null == _dlgProgress)
        {
            _dlgProgress = UIManager.Instance.Open<DlgFileProgress>();
        }
        if (_dlgProgress._titleTxt)
        {
            _dlgProgress._titleTxt.text = title;
        }
        if (_dlgProgress._tipTxt)
        {
            _dlgProgress._tipTxt.text = tip;
        }
        // The null-conditional leaves visibility alone when no close button was found.
        _dlgProgress._closeBtn?.gameObject.SetActive(btnClose);

        UpdateProgress(0);
    }

    /// <summary>
    /// 更新进度
    /// </summary>
    public static void UpdateProgress(float progress)
    {
        if (null != _dlgProgress)
        {
            if (null != _dlgProgress._progressTxt && null != _dlgProgress._slider)
            {
                // Progress is a fraction: 0.456 gives FloorToInt(45.6) = 45, shown as 45%, while
                // the slider gets 0.456 itself.
                _dlgProgress._progressTxt.text = Mathf.FloorToInt(progress * 100) + "%";
                _dlgProgress._slider.value = progress;
            }
        }
    }

    public static void ClearProgress()
    {
        if (null != _dlgProgress)
        {
            _dlgProgress?.gameObject.SetActive(false);
            UIManager.Instance.Close<DlgFileProgress>();
            // Clearing the reference after Close makes the next ShowProgress open a fresh
            // instance.
            _dlgProgress = null;
        }
    }

    protected override void Start()
    {
        base.Start();
        AdaptScreenCenter();
    }

    /// <summary>
    /// Recomputes the panel position whenever the dialog's rect dimensions change.
    /// </summary>
    void OnRectTransformDimensionsChange()
    {
        AdaptScreenCenter();
    }

    private void AdaptScreenCenter()
    {
        if (null != _panel)
        {
            // Uses integer halves of the screen: on 1920x1080 the panel is placed at (960, -540),
            // right of and below its anchor.
            int halfWidth = Screen.width / 2;
            int halfHight = Screen.height / 2;
            _panel.anchoredPosition = new Vector2(halfWidth, -halfHight);
        }
    }

    private void OnClose()
    {
        // The dialog is closed before OnCloseAction runs. The callback gets whatever Init last
        // stored, or null if Init was never called.
        UIManager.Instance.Close(this);

        if (null != OnCloseAction)
        {
            OnCloseAction(_data);
        }
    }
}
