/*
 * A modal popup offering two ways to start a presentation: from the first page or from the current
 * page. OnEnter wires the buttons, subscribes to PPTStateManager transitions and registers with
 * ModalProxy; OnExit undoes both, so the two must stay matched. Clicking either button notifies
 * listeners added through AddListener, starts playback through PlaySwitch, closes the popup and
 * records a statistic event. The popup also closes itself when the state machine enters Play.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using SylaTec;
using EltaTix;

[UIResInfo(ResPath = "ThirdPlugins/3DPPTEditor/dlgmoreplay.ab")]
class DlgMorePlay : DlgBase, IModal
{
    private RectTransform _containerRT;//根物体
    private RectTransform _Items;//父物体
    private Text _txtBeginPlay;//从 头 播放 文本
    private Text _txtNowOnPlay;//从 当前播放页 播放 文本
    private Button _btnBeginPlay;//从 头 播放 按钮
    private Button _btnNowOnPlay;//从 当前播放页 播放 按钮
    private UnityEngine.Events.UnityAction<string, GameObject> _onSetLanguage;//回调

    /// <summary>
    /// This class never fills the list. A caller must add at least two objects through BtnList,
    /// used as index 0 and index 1 by the two buttons.
    /// </summary>
    private List<GameObject> _btnList = new List<GameObject>();
    public List<GameObject> BtnList
    {
        get { return _btnList; }
    }

    protected override void OnEnter()
    {
        base.OnEnter();
        IsAutoClose = true;
        _containerRT = transform.FindDeepChildComponent<RectTransform>("container", true);   
        _Items = _containerRT.transform.Find("items").GetComponent<RectTransform>();

        _btnBeginPlay = _containerRT.FindDeepChildComponent<Button>("items/BtnBeginPlay", true);
        _btnBeginPlay.onClick.AddListener(OnBtnBeginPlayClick);
        _txtBeginPlay = _containerRT.FindDeepChildComponent<Text>("items/BtnBeginPlay/Text", true);


        _btnNowOnPlay = _containerRT.FindDeepChildComponent<Button>("items/BtnNowOnPlay", true);
        _btnNowOnPlay.onClick.AddListener(OnBtnNowOnPlayClick);
        _txtNowOnPlay = _containerRT.FindDeepChildComponent<Text>("items/BtnNowOnPlay/Text", true);

        SylaTec.PPTStateManager.Instance.OnStateTransitionChanged += OnStateTransition;
        RegisterModal();
        SetLanguage();
    }

    protected override void OnExit()
    {
        base.OnExit();
        SylaTec.PPTStateManager.Instance.OnStateTransitionChanged -= OnStateTransition;
        UnregisterModal();
    }

    private void OnStateTransition(object sender, SylaTec.StateTransitionEventArgs e)
    {
        switch (e.CurState)
        {
            // Only the Play state matters; any other transition leaves the popup open.
            case SylaTec.FSMStateEnum.Play:
                UIManager.Instance.Close(this);
                break;
        }
    }


    private void OnBtnBeginPlayClick()
    {
        // Listeners get the menu text with its shortcut suffix removed. Because of the
        // null-conditional, neither the text nor _btnList[0] is evaluated when no listener is
        // registered.
        _onSetLanguage?.Invoke(SylaTec.MultiLanguageDef.MenuBar_Text_BeginPlay.Replace("(W)", ""), _btnList[0]);

        SylaTec.PlaySwitch.Instance.PlayFromStartPage();
        CloseSelf();

        PriviZo.Statistic.StatisticManager.Instance.StatisticEvent(StatisticEventImpl.Instance.statisticData[StatisticEventType.StartMenuBar_MorePlayBegin]);
    }

    private void OnBtnNowOnPlayClick()
    {
        _onSetLanguage?.Invoke(SylaTec.MultiLanguageDef.MenuBar_Text_NowOnPlay.Replace("(D)", ""), _btnList[1]);

        SylaTec.PlaySwitch.Instance.PlayFromCurrentPage();
        CloseSelf();

        PriviZo.Statistic.StatisticManager.Instance.StatisticEvent(StatisticEventImpl.Instance.statisticData[StatisticEventType.StartMenuBar_MorePlayNow]);
    }

    public void RegisterModal()
    {
        ModalProxy.Instance.RegisterModal(this);
    }

    public void UnregisterModal()
    {
        ModalProxy.Instance.UnregisterModal(this);
    }

    public void SetAnchorPosition(Vector2 anchorPosition)
    {
        _containerRT.anchoredPosition = anchorPosition;
    }

    /// <summary>
    /// 添加回调
    /// </summary>
    public void AddListener(UnityEngine.Events.UnityAction<string, GameObject> callback)
    {
        // Delegates combine, so adding the same callback twice makes it run twice until it is
        // removed twice.
        _onSetLanguage += callback;
    }
    /// <summary>
    /// 移除回调
    /// </summary>
    public void RomeListener(UnityEngine.Events.UnityAction<string, GameObject> callback)
    {
        _onSetLanguage -= callback;
    }

    protected override void SetLanguage()
    {
        base.SetLanguage();

        _txtBeginPlay.text = SylaTec.MultiLanguageDef.MenuBar_Text_BeginPlay_Tip;
        _txtNowOnPlay.text = SylaTec.MultiLanguageDef.MenuBar_Text_NowOnPlay_Tip;

        // The popup width follows the translated current-page label: a preferred width of 100
        // gives a grid cell 216 wide and a container 220 wide.
        var width = _txtNowOnPlay.preferredWidth;
        _txtNowOnPlay.rectTransform.sizeDelta = new Vector2(width, _txtNowOnPlay.rectTransform.rect.height);
        _Items.GetComponent<GridLayoutGroup>().cellSize = new Vector2(width + 116, _Items.GetComponent<GridLayoutGroup>().cellSize.y);

        _containerRT.sizeDelta = new Vector2(width + 120, _containerRT.sizeDelta.y);
    }

    /// <summary>
    /// Runs the base close logic and then also asks UIManager to close this dialog.
    /// </summary>
    protected override void CloseSelf()
    {
        base.CloseSelf();
        UIManager.Instance.Close(this);
    }
}
