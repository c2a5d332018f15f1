/*
 * Unity panel that drives a CEF web component from a row of buttons. Awake finds each child by
 * name, wires its click handler, and listens for loading-state updates so the back and forward
 * buttons are shown only when that navigation is possible. The handlers open typed URLs, a test
 * SWF, or NDR resources under a CefTools folder beside the data path, using NdrUtil to build the
 * player URLs. Each open passes the rect's current size so rendering matches the panel, and Resize
 * switches between a fixed inset and the size captured at the end of Awake.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class UINdrBrowserPanel : MonoBehaviour
{
    public InputField inputField = null;
    public Button btnGo = null, btnFlash = null, btnChangeUrl = null, btnSize = null;
    public Button btnReload = null, btnClose = null, btnExecrise = null, btnSubTool = null;
    public Button btnWordCard = null, btnRsetWordCard = null, btnReadingTool = null;
    public Button btnGoBack = null, btnGoForward = null, btnGetSource = null, btnGetText = null, btnReturn = null;
    public CEF.NdWebUIComponent webComponent = null;
    /// <summary>
    /// Starting address shown in the input field; Go and Change Url overwrite it with the typed
    /// text.
    /// </summary>
    [SerializeField]
    private string url = "https://www.baidu.com";
    /// <summary>
    /// Tells which of the two sizes is active so the Resize button can toggle between them.
    /// </summary>
    private bool _bResized = false;
    private Vector2 _original_size = Vector2.zero;
    private string ndrTools = string.Empty;
    void InitializePlugin()
    {
        // In the editor dataPath is the Assets folder, so CefTools is expected beside it at the
        // project root.
        ndrTools = Application.dataPath + "/../CefTools";
    }
    void Awake()
    {
        // Runs first so ndrTools is set before any click handler builds a path.
        InitializePlugin();
        // Each named child must exist, because GetComponent is called on the result of Find; the
        // null checks only skip wiring when the child lacks the component.
        inputField = transform.Find("InputField").GetComponent<InputField>();
        if (inputField != null)
        {
            inputField.text = url;
        }
        btnGo = transform.Find("BtnGo").GetComponent<Button>();
        if (btnGo != null)
        {
            btnGo.onClick.AddListener(OnBtnGoClick);
        }
        btnFlash = transform.Find("BtnFlash").GetComponent<Button>();
        if (btnFlash != null)
        {
            btnFlash.onClick.AddListener(OnBtnFlashClick);
        }
        btnChangeUrl = transform.Find("BtnChangeUrl").GetComponent<Button>();
        if (btnChangeUrl != null)
        {
            btnChangeUrl.onClick.AddListener(OnBtnChangeUrlClick);
        }
        btnReload = transform.Find("BtnReload").GetComponent<Button>();
        if (btnReload != null)
        {
            btnReload.onClick.AddListener(OnBtnReloadClick);
        }
        btnSize = transform.Find("BtnSize").GetComponent<Button>();
        if (btnSize != null)
        {
            btnSize.onClick.AddListener(OnBtnResizeClick);
        }
        btnClose = transform.Find("BtnClose").GetComponent<Button>();
        if (btnClose != null)
        {
            btnClose.onClick.AddListener(OnBtnCloseClick);
        }
        btnExecrise = transform.Find("BtnExecrise").GetComponent<Button>();
        if (btnExecrise != null)
        {
            btnExecrise.onClick.AddListener(OnBtnExecriseClick);
        }
        btnSubTool = transform.Find("BtnSubjectTool").GetComponent<Button>();
        if (btnSubTool != null)
        {
            btnSubTool.onClick.AddListener(OnBtnSubjectToolClick);
        }
        btnWordCard = transform.Find("BtnWordCard").GetComponent<Button>();
        if (btnWordCard != null)
        {
            btnWordCard.onClick.AddListener(OnBtnWordCardClick);
        }
        btnRsetWordCard = transform.Find("BtnResetWordCard").GetComponent<Button>();
        if (btnRsetWordCard != null)
        {
            btnRsetWordCard.onClick.AddListener(OnBtnResetWordCardClick);
        }
        btnReadingTool = transform.Find("BtnReadingTool").GetComponent<Button>();
        if (btnReadingTool != null)
        {
            btnReadingTool.onClick.AddListener(OnBtnOpenReadingToolClick);
        }
        btnGoBack = transform.Find("BtnGoBack").GetComponent<Button>();
        if (btnGoBack != null)
        {
            btnGoBack.onClick.AddListener(OnBtnGoBackClick);
        }
        btnGoForward = transform.Find("BtnGoForward").GetComponent<Button>();
        if (btnGoForward != null)
        {
            btnGoForward.onClick.AddListener(OnBtnGoForwardClick);
        }
        btnGetSource = transform.Find("BtnGetSource").GetComponent<Button>();
        if (btnGetSource != null)
        {
            btnGetSource.onClick.AddListener(OnBtnGetSourceClick);
        }
        btnGetText = transform.Find("BtnGetText").GetComponent<Button>();
        if (btnGetText != null)
        {
            btnGetText.onClick.AddListener(OnBtnGetTextClick);
        }

        btnReturn = transform.Find("BtnReturn").GetComponent<Button>();
        if (btnReturn != null)
        {
            btnReturn.onClick.AddListener(OnBtnReturnClick);
        }

        // The WebComponent child is required, and its RectTransform supplies every render size
        // this panel passes on.
        webComponent = transform.Find("WebComponent").GetComponent<CEF.NdWebUIComponent>();
        _rect = webComponent.GetComponent<RectTransform>();
        webComponent.OnUrlResponse.AddListener((CEF.UrlResponse resp) => {
            LogHelper.Log("OnUrlResponse: " + resp.action + ", data: " + resp.data);
            // Only loading-state updates change the UI; the data is cast to RespLoadingState to
            // read canGoBack and canGoForward.
            if (resp.action == CEF.ResponseAct.UpdateLoadingState)
            {
                var state = resp.data as CEF.RespLoadingState;
                btnGoBack.gameObject.SetActive(state.canGoBack);
                btnGoForward.gameObject.SetActive(state.canGoForward);
            }
        });

        // Copy-data messages are only logged.
        webComponent.OnReceiveCopyData.AddListener((int msgID, string resp) => {
            LogHelper.Log("OnReceiveCopyData: " + msgID + ", resp: " + resp);
        });

        // Taken after setup so the Resize toggle can later restore the layout's own size.
        _original_size = _rect.sizeDelta;
    }
    private RectTransform _rect = null;
    //the browser widthand height to initialize render.
    private int browser_width { get { return (int)_rect.rect.width; } }
    /// <summary>
    /// Both sizes are read from the rect at each call, so an open after a resize uses the new size.
    /// </summary>
    private int browser_height { get { return (int)_rect.rect.height; } }

    private void OnBtnResizeClick()
    {
        if (!_bResized) {
            // Sets a fixed sizeDelta of (-120, -180); how that becomes pixels depends on the
            // rect's anchors. The button label switches with the state.
            _rect.sizeDelta = new Vector2(-120, -180);
            btnSize.transform.GetChild(0).GetComponent<Text>().text = "恢复大小";
            _bResized = true;
        } else {
            _rect.sizeDelta = _original_size;
            btnSize.transform.GetChild(0).GetComponent<Text>().text = "改变大小";
            _bResized = false;
        }

        // The size is read back after the change so the browser re-renders at the panel's new
        // dimensions.
        webComponent.ChangeRenderSize(browser_width, browser_height);
    }

    private void OnBtnCloseClick()
    {
        //Close the loaded web url.
        webComponent.Close();
    }

    private void OnBtnReloadClick()
    {
        //Reload the web url.
        webComponent.Reload();
    }

    private void OnBtnFlashClick()
    {
        // The SWF is opened directly as UrlType.Swf, with no NdrUtil step.
        string szUrl = ndrTools + "/Ndr/test.swf";
        webComponent.OpenUrl(szUrl, browser_width, browser_height, CEF.UrlType.Swf);
    }

    private void OnBtnExecriseClick()
    {
        string szExecrise = ndrTools + "/Ndr/Exercise/804d7510-385a-4561-9667-acf8b1ff2b97";
        // 74 maps to CoursePlay, so playUrl is the player page loading main.xml from inside this
        // folder.
        string playUrl = NdrUtil.Url(szExecrise, 74);
        webComponent.OpenUrl(playUrl, browser_width, browser_height, CEF.UrlType.Custom);
    }

    private void OnBtnSubjectToolClick()
    {
        string szExecrise = ndrTools + "/Ndr/SubTool/75525b06-a637-4418-a660-de1c9bcfc1f1.pkg";
        // 72 also maps to CoursePlay, so the .pkg path is treated like a directory that holds
        // main.xml.
        string playUrl = NdrUtil.Url(szExecrise, 72);
        webComponent.OpenUrl(playUrl, browser_width, browser_height, CEF.UrlType.Custom);
    }

    private void OnBtnWordCardClick()
    {
        string szChineseWord = ndrTools + "/Ndr/WordTool/2b1a79a1-6306-4518-9654-8a9b5cbb2ba3";
        // A word card needs both the player page from Url and the addTool script from ResUrl,
        // which reads metadata.json in the same folder.
        string playUrl = NdrUtil.Url(szChineseWord, 73);
        string resUrl = NdrUtil.ResUrl(szChineseWord, 73);
        webComponent.OpenWordCard(playUrl, resUrl, browser_width, browser_height);
    }

    private void OnBtnOpenReadingToolClick()
    {
        // The tool script and player page are fixed literal strings; a false result from
        // OpenReadAloud is only logged.
        string toolParam = "player.addTool('file:///E:/Work/CEF/Unity_Project/ndr_tools/Package/nodejs/app/player/configuration/../ref/modules/ReadingTool/tool.xml',{\"eventData\":{\"phases\":[],\"identify\":\"948b1490-6b92-4747-81b8-ab18e3c9965f\",\"wordResourceRoot\":\"http://resources.example/v0.1/static/edu/RSD/workspace/coursewareobjects/\",\"wordXmlUrl\":\"file:///E:/Work/CEF/Unity_Project/ndr_tools/Package/nodejs/app/player/configuration/../ref/modules/ChineseWordCard/tool.xml\",\"resourceRoot\":\"file:///E:/Work/CEF/Unity_Project/ndr_tools/Ndr/Reading/4f0a4b07-5a7e-47c2-b2fd-bd6f816d54e3\",\"scene\":\"InClass\"},\"eventName\":\"ShowReadingTool\"}).done(function(tool){console.log(tool);});";
        string ndrPlayUrl = "E:/Work/CEF/Unity_Project/ndr_tools/Package/nodejs/app/player/index.html?sys=pptshell&transparent=true&loadconfig=true&hide_toolbar=true&_lang_=zh_CN&region=2052&browserType=2#/quiz_progress";
        if (!webComponent.OpenReadAloud(ndrPlayUrl, toolParam, browser_width, browser_height))
        {
            LogHelper.Log("OpenReadAloud Error!");
        }
    }

    private void OnBtnResetWordCardClick()
    {
        webComponent.ResetWordCard();
    }

    private void OnBtnChangeUrlClick()
    {
        // Unlike Go, this passes no render size and reuses the component through ChangeUrl.
        url = inputField.text;
        webComponent.ChangeUrl(url, false);
    }

    private void OnBtnGoClick()
    {
        url = inputField.text;
        webComponent.OpenUrl(url, browser_width, browser_height, CEF.UrlType.Custom);
    }

    private void OnBtnGoForwardClick()
    {
        // The result is only logged; the button's visibility comes from the loading-state
        // listener.
        bool ret = webComponent.GoForward();
        LogHelper.Log("GoForward :" + ret);
    }

    private void OnBtnGoBackClick() {
        bool ret = webComponent.GoBack();
        LogHelper.Log("GoBack :" + ret);
    }

    private void OnBtnGetSourceClick()
    {
        webComponent.GetSource();
    }

    private void OnBtnGetTextClick()
    {
        webComponent.GetText();
    }

    private void OnBtnReturnClick()
    {
        // Only hides the panel; the web component's Close is not called here.
        gameObject.SetActive(false);
    }
}
