/*
 * Drives a slide-out side toolbar: Awake finds its buttons and toggles by fixed child paths, wires
 * the expand, collapse, tool-toggle and close buttons, and stores the references in fields. The
 * panel sits at x=0 when expanded and x=-85 when collapsed, and collapsing also hides the tool
 * panel. Start then resolves a DlgEvvoTixBtnPanel from the dependency container and passes this
 * panel to it, which can read the controls through the read-only properties. Because Start runs
 * after Awake, the fields Awake sets are filled when Init gets the panel.
 */
using Autofac;
using PriviZo.MobileControl;
using UnityEngine;
using UnityEngine.UI;
using PriviZo.PPTSceneModule;
using ND3DPPTCommon;
using SylaTec;

namespace EltaTix
{
public class EvvoTixPanel : MonoBehaviour
{
    #region MyRegion

    private Transform _transToolPanel;
    private Button _btnExpand;
    private Button _btnBackUp;
    private Button _btnActiveTool;
    private Button _btnClose;
    private Button _btnConnectMobile;
    private Button _btnQuitPlayMode;
    private Button _btnLottery;
    private Button _btnWeChat;
    private Button _btnPublicAccount;
    private Button _btnShowAICorpusEditor;
    private Button _btnMicroBlog;
    private Button _btnOpenWebImage;
    private Button _btnLogin;
    private Button _btnVideoBackground;
    private Button _btnDynamicSkyVideo;
    private Button _btnEmoji;
    private Button _btnWeather;
    private Button _btnLoadImg;
    private Button _btnCancel;
    private Button _btnSwitchBird;
    private Button _btnCloseBird;
    private Button _btnTouchInteractive;

	private Toggle _tglBrush;
    private Toggle _tglEraser;
    private Toggle _tglDesktopApp;

    /// <summary>
    /// Collapsing sets the anchored x to minus this value, and expanding sets it back to 0.
    /// </summary>
    private const float _PanelWidth = 85f;

    public Button BtnLottery
    {
        get { return _btnLottery; }
    }

    public Button BtnWeChat
    {
        get { return _btnWeChat; }
    }

    public Button BtnPublicAccount
    {
        get { return _btnPublicAccount; }
    }

    public Button BtnShowAICorpusEditor
    {
        get { return _btnShowAICorpusEditor; }
    }

    public Button BtnMicroBlog
    {
        get { return _btnMicroBlog; }
    }

    public Button BtnOpenWebImage
    {
        get { return _btnOpenWebImage; }
    }

    public Button BtnLogin
    {
        get { return _btnLogin; }
    }

    public Button BtnEmoji
    {
        get { return _btnEmoji; }
    }

    public Button BtnDynamicSkyVideo
    {
        get { return _btnDynamicSkyVideo; }
    }

    public Button BtnVideoBackground
    {
        get { return _btnVideoBackground; }
    }

    public Button BtnWeather
    {
        get { return _btnWeather; }
    }

    public Button BtnLoadImg
    {
        get { return _btnLoadImg; }
    }

    public Button BtnCancel
    {
        get { return _btnCancel; }
    }

    public Button BtnSwitchBird
    {
        get { return _btnSwitchBird; }
    }

    public Button BtnCloseBird
    {
        get { return _btnCloseBird; }
    }

    public Button BtnConnectMobile
    {
        get { return _btnConnectMobile; }
    }

    public Toggle TglBrush
    {
        get { return _tglBrush; }
    }

    public Toggle TglEraser
    {
        get { return _tglEraser; }
    }

    public Toggle TglDesktopApp
    {
        get { return _tglDesktopApp; }
    }

    public Button BtnQuitPlayMode
    {
        get { return _btnQuitPlayMode; }
    }

    public Button BtnTouchInteractive
    {
        get { return _btnTouchInteractive; }
    }

    private bool _isFirstPlay = false;

	#endregion

    private DlgEvvoTixBtnPanel _dlgEvvoTixBtnPanel;

    void Awake()
    {
        var btnExpand = transform.Find("ButtonPanel/ExplandButton").gameObject;
        var btnBackUp = transform.Find("ToolPanel/BackupButton").gameObject;
        var btnActiveTool = btnExpand.transform.Find("ActiveButton").GetComponent<Button>();
        var btnClose = transform.Find("ButtonPanel/button_quxiao").GetComponent<Button>();
        var btnConnectMobile = transform.Find("ButtonPanel/button_phoneconnect_panel").GetComponent<Button>();
        var toolPanel = transform.Find("ToolPanel");

        // The tool panel's children are read by index: child 0 holds the brush toggle and the
        // desktop-app toggle, child 1 the eraser toggle, so reordering those children changes
        // which toggles are found.
        var brushPanel = toolPanel.GetChild(0);
        var eraserPanel = toolPanel.GetChild(1);
        var tglDesktopApp = brushPanel.Find("BtnToggle").GetComponent<Toggle>();
        var tglBrush = brushPanel.Find("Toggle").GetComponent<Toggle>();
        var tglEraser = eraserPanel.Find("Toggle").GetComponent<Toggle>();
        btnClose.onClick.AddListener(OnbtnCloseClick);
        // Reads _transToolPanel, which is assigned further down in Awake; the lambda only runs on
        // click, after Awake has finished, so the field is set by then.
        btnActiveTool.onClick.AddListener(() =>
        {
            var isActive = _transToolPanel.gameObject.activeSelf;
            _transToolPanel.gameObject.SetActive(!isActive);
        });
        // These listeners capture the local btnExpand and btnBackUp objects, so they work without
        // the fields, which are assigned after them.
        btnExpand.GetComponent<Button>().onClick.AddListener(() =>
        {
            btnExpand.gameObject.SetActive(false);
            btnBackUp.SetActive(true);
            transform.GetComponent<RectTransform>().anchoredPosition3D = Vector3.zero;
        });
        btnBackUp.GetComponent<Button>().onClick.AddListener(() =>
        {
            btnExpand.gameObject.SetActive(true);
            btnBackUp.SetActive(false);
            _transToolPanel.gameObject.SetActive(false);
            transform.GetComponent<RectTransform>().anchoredPosition3D = new Vector3(-_PanelWidth, 0f);
        });

        _btnExpand = btnExpand.GetComponent<Button>();
        _btnBackUp = btnBackUp.GetComponent<Button>();
        _btnActiveTool = btnActiveTool;
        _btnClose = btnClose;
        _btnConnectMobile = btnConnectMobile;

        _transToolPanel = toolPanel;
        _tglBrush = tglBrush;
        _tglEraser = tglEraser;
        _tglDesktopApp = tglDesktopApp;
    }

    private void Start()
    {
        _dlgEvvoTixBtnPanel = DependencyInjection.Container.Resolve<DlgEvvoTixBtnPanel>();
        _dlgEvvoTixBtnPanel.Init(this);
    }

    /// <summary>
    /// Same toggle as the Active button listener: shows the tool panel if hidden and hides it if
    /// shown.
    /// </summary>
    void OnBtnActiveToolClick()
    {
        bool tmp = _transToolPanel.gameObject.activeSelf;
        _transToolPanel.gameObject.SetActive(!tmp);
    }

    /// <summary>
    /// Expanded state: the expand button hides, the back-up button shows, and the panel returns to
    /// anchored position 0,0.
    /// </summary>
    void OnBtnExpandClick()
    {
        _btnExpand.gameObject.SetActive(false);
        _btnBackUp.gameObject.SetActive(true);
        transform.GetComponent<RectTransform>().anchoredPosition = Vector3.zero;
    }

    /// <summary>
    /// Collapsed state mirrors the expand step and also hides the tool panel while the bar is moved
    /// to x=-85.
    /// </summary>
    void OnBtnBackUpClick()
    {
        _btnExpand.gameObject.SetActive(true);
        _btnBackUp.gameObject.SetActive(false);
        _transToolPanel.gameObject.SetActive(false);
        transform.GetComponent<RectTransform>().anchoredPosition = new Vector3(-_PanelWidth, 0f);
    }

    /// <summary>
    /// Only the tool panel is hidden; the bar's position and the expand and back-up buttons are
    /// left as they are.
    /// </summary>
    private void OnbtnCloseClick()
    {
        _transToolPanel.gameObject.SetActive(false);
    }
}
}
