/*
 * Runs a modal Unity dialog for browsing begin and end page-animation videos by category,
 * searching them by name, and adding or deleting local videos. OnEnter builds the in-memory lists
 * and wires the buttons. The lists hold local entries read from a flat JSON config, recommended
 * begin/end pairs read from per-folder configs, and hard-coded built-in entries. Each category
 * handler restores the previously highlighted button through the shared selectButton, selectImage,
 * selectText and isChild fields, then highlights its own. It then clears the preview area with
 * DeletChildItems and refills it with clones of the _model template through CreatModel or
 * CreatModelSuit. Adding a local video runs LoadLocalBut, DoOpenFile and SaveLocalRes in turn, and
 * DeleteLocalRes reverses it.
 */
using System;
using System.IO;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using GalroRo;
using ND3DPPTCommon;
using SylaTec;
using Newtonsoft.Json.Linq;
using PriviZo;
using PriviZo.NetMonitor;
using Newtonsoft.Json;
using PriviZo.PPTFile;
namespace EltaTix{
    /// <summary>
    /// The dialog's prefab comes from the resource path given in UIResInfo. It derives from
    /// DlgFocusable and meets IModal through RegisterModal and UnregisterModal, which are called
    /// from OnEnter and OnExit.
    /// </summary>
    [UIResInfo(ResPath = "ThirdPlugins/3DPPTEditor/pageanimationres.ab")]
    public class DlgPageAnimationRes : DlgFocusable,IModal
    {
        /// <summary>
        /// Update takes the Quit listener off this button while the loading overlay runs and puts
        /// it back when the overlay finishes, so the dialog cannot be closed halfway through that
        /// progress display.
        /// </summary>
        private Button butQuit;
        /// <summary>
        /// Category button for the combined list. SearchBut also highlights it, because search
        /// results share the same preview area.
        /// </summary>
        private Button allRes;
        private Button tuiJianDongHua;
        /// <summary>
        /// Top-level begin category button. Each click shows or hides the four begin child buttons
        /// and swaps its LeftUpImage and LeftDownImage arrows.
        /// </summary>
        private Button kaiChangDongHua;
        /// <summary>
        /// The four begin child buttons are collected into beginPageAniButLList. Each handler lists
        /// the beginPageAniDatas entries whose Tags[0] contains that handler's tag string.
        /// </summary>
        private Button xuanLiKaiChang;
        private Button chuangYiKaiChang;
        private Button daoJiShiKaiChang;
        private Button jianYueKaiChang;
        
        /// <summary>
        /// Top-level end category button. It toggles the four end child buttons collected in
        /// endPageAniButLList, in the same way kaiChangDongHua does for the begin children.
        /// </summary>
        private Button endPageAni;
        private Button huaLiJieWei;
        private Button chuangYiJieWei;
        private Button weiMeiJieWei;
        private Button jianYueJieWei;
        
        /// <summary>
        /// Category button that lists localPageAniDatas with isLocal set, so the LocalTag marker is
        /// shown on each item.
        /// </summary>
        private Button localPageAni;
        /// <summary>
        /// Opens DlgChoosePageAniType, where the user picks begin or end before the file picker
        /// runs.
        /// </summary>
        private Button loadLocalPageAni;
        private Text loadLocalText;
        /// <summary>
        /// Runs SearchBut. Pressing Enter on the keyboard does the same through Update.
        /// </summary>
        private Button searchTail;
        
        /// <summary>
        /// Every change is copied into text and recText by InputFiledChangeValue. The category
        /// handlers clear the box when switching lists.
        /// </summary>
        private InputField inputField;

        /// <summary>
        /// Lets KaiChangBut and JieWeiBut show or hide all child buttons of one group in a single
        /// loop.
        /// </summary>
        private List<Button> beginPageAniButLList = new List<Button>();
        private List<Button> endPageAniButLList = new List<Button>();
        /// <summary>
        /// Set by the begin or end button of the chooser dialog and read by DoOpenFile's success
        /// callback. It is used both for the duplicate check and as IsHead of the new local entry.
        /// </summary>
        private bool _isHead;

        /// <summary>
        /// Overlay shown by Update while isLoading is true. Its Panel/Text child carries the
        /// percentage text.
        /// </summary>
        private GameObject loading;
        /// <summary>
        /// Set by DoOpenFile after a local video is added, and cleared by Update once the timer
        /// passes 1.98 seconds, or directly by DeleteLocalRes.
        /// </summary>
        private bool isLoading=false;
        /// <summary>
        /// Text and image colour of an unselected top-level button. It is parsed in OnEnter, as are
        /// the three colours below.
        /// </summary>
        private Color norColor;
        /// <summary>
        /// Text colour of an unselected child button. The restore step picks it instead of norColor
        /// whenever isChild is true.
        /// </summary>
        private Color childNorColor;
        private Color pressColor;
        private Color childPressColor;
        /// <summary>
        /// Content transform of the scroll view. The _model template and all preview clones live
        /// under it.
        /// </summary>
        private Transform _parents;
        /// <summary>
        /// Inactive template for preview items. Only its clones are shown, and DeletChildItems
        /// destroys only names containing "Clone", so the template survives every refresh.
        /// </summary>
        private GameObject _model;
        
        /// <summary>
        /// Tag string chosen in the chooser dialog. It is passed to DoOpenFile and stored as
        /// Tags[1] of the new local entry.
        /// </summary>
        private string selectType = null;

        /// <summary>
        /// Seconds accumulated by Update while isLoading is true. It is reset to zero when the
        /// overlay closes.
        /// </summary>
        private float timer = 0.0f;
        
        /// <summary>
        /// True while the begin child buttons are visible. KaiChangBut flips it after each use, and
        /// OpenType resets it so the next click always shows the children.
        /// </summary>
        private bool showBeginAniChild = false;
        /// <summary>
        /// Same toggle as showBeginAniChild, but for the end child buttons handled by JieWeiBut.
        /// </summary>
        private bool showEndAniChild = false;

        /// <summary>
        /// Text of the currently highlighted button. Whenever it is non-null, selectButton is
        /// non-null too, because every handler assigns both.
        /// </summary>
        private Text selectText = null;
        /// <summary>
        /// LeftImage of the last top-level button selected. Child handlers leave it as it is and
        /// only reset its colour, so it keeps pointing to that parent's image.
        /// </summary>
        private Image selectImage = null;
        /// <summary>
        /// Currently highlighted button. Most handlers make it non-interactable and the next
        /// handler makes it interactable again, which stops re-clicking the same category.
        /// </summary>
        private Button selectButton = null;
        /// <summary>
        /// Records whether selectButton is a child button. The restore step uses it to choose
        /// childNorColor and to skip re-enabling MultiSelectBehaviour, which only the top-level
        /// branch touches.
        /// </summary>
        private bool isChild = false;

        private List<PageAniData> defaultPageAniDatas = new List<PageAniData>();
        /// <summary>
        /// Begin entries. OnEnter adds one built-in item to this list and nothing in the code shown
        /// adds more.
        /// </summary>
        private List<PageAniData> beginPageAniDatas = new List<PageAniData>();
        /// <summary>
        /// End entries, filled the same way as beginPageAniDatas, with one built-in item.
        /// </summary>
        private List<PageAniData> endPageAniDatas = new List<PageAniData>();
        /// <summary>
        /// Local entries in saved order. Index i maps to the keys Guid{i}, Cover{i} and Tag{i} in
        /// the local JSON config, and to the display name "本地资源" followed by i+1.
        /// </summary>
        private List<PageAniData> localPageAniDatas = new List<PageAniData>();
        /// <summary>
        /// Recommended suits, each a two-slot array with the begin half at index 0 and the end half
        /// at index 1. It is filled from RecResConfig plus one hard-coded pair.
        /// </summary>
        private List<PageAniData[]> recPageAniDatas=new List<PageAniData[]>();
        /// <summary>
        /// Result pairs of the last search. Begin-only matches fill slot 0 and leave slot 1 null;
        /// end-only matches do the reverse.
        /// </summary>
        private List<PageAniData[]> searchDatas=new List<PageAniData[]>();

        /// <summary>
        /// Relative to StreamingAssets until OnEnter prefixes it. SaveLocalRes writes the file at
        /// this path.
        /// </summary>
        private string pageAniResConfigPath = "/Config/PageAnimation/LocalResources/PageAniConfig.json";
        /// <summary>
        /// Folder that LoadLocalRes reads PageAniConfig.json from, after OnEnter makes it absolute.
        /// </summary>
        private string localResPath = "/Config/PageAnimation/LocalResources";

        /// <summary>
        /// Root folder of the recommended suits. RecResConfig combines it with streamingAssetsPath
        /// itself rather than having OnEnter prefix it.
        /// </summary>
        private string allConfigPath = "Config/PageAnimation/RecResources";
        /// <summary>
        /// Query used by SearchBut. It is loaded from recText at the start of each search and set
        /// back to null at the end.
        /// </summary>
        private string text = null;
        /// <summary>
        /// Latest input text. It survives SearchBut, so pressing Enter again repeats the last
        /// query.
        /// </summary>
        private string recText = null;
        private PageAniData[] recPageAni=new PageAniData[2];
        
        /// <summary>
        /// Category requested through GetType. Non-negative values open the begin group and
        /// negative values open the end group.
        /// </summary>
        public int type=0;
        /// <summary>
        /// Confirmation panel shown by DeleteLocalRes and hidden again by its Yes, No and Close
        /// buttons.
        /// </summary>
        private Transform deleteRes;

        /// <summary>
        /// Once DoOpenFile adds a video this becomes true. From then on LocalResBtn marks the last
        /// local preview item with isInsert.
        /// </summary>
        private bool insertLocalRes = false;
        private static bool isFirst = true;
        /// <summary>
        /// Order matters here. The paths must be prefixed before LoadLocalRes reads them, and the
        /// template must receive PageAnimationPreviewItem before any clone is made, because clones
        /// copy their components from it.
        /// </summary>
        protected override void OnEnter()
        {
            base.OnEnter();
            // The four colours come from HTML colour strings. The press colours for top-level and
            // child buttons use the same value.
            ColorUtility.TryParseHtmlString("#B2B2B2FF", out childNorColor);
            ColorUtility.TryParseHtmlString("#F8BB43FF", out pressColor);
            ColorUtility.TryParseHtmlString("#FFFFFFFF", out norColor);
            ColorUtility.TryParseHtmlString("#F8BB43FF", out childPressColor);

            // The confirmation panel starts hidden and only DeleteLocalRes shows it.
            deleteRes = transform.Find("DeleteLocalRes");
            deleteRes.gameObject.SetActive(false);

            // Closes any notice panel left open, since the same PageAniNetworkOffline panel also
            // carries the "nothing found" messages.
            UIManager.Instance.Close<PageAniNetworkOffline>();

            // Turns both relative paths into absolute StreamingAssets paths, for example
            // "<streamingAssets>/Config/PageAnimation/LocalResources".
            localResPath = Application.streamingAssetsPath+localResPath;
            pageAniResConfigPath = Application.streamingAssetsPath+pageAniResConfigPath;
            loading=transform.Find("Loading").gameObject;
            loading.SetActive(false);
                
            butQuit = transform.Find("Panel/Up/ButQuit").GetComponent<Button>();
            butQuit.onClick.AddListener(Quit);

            inputField = transform.Find("Panel/Down/Top/InputField").GetComponent<InputField>();
            inputField.onValueChanged.AddListener(InputFiledChangeValue);
        
            
            // Shows a toast whenever the network monitor reports a loss; see OnNetChangedEvent.
            NetMonitorSingleton.Instance.OnNetChanged += OnNetChangedEvent;
            // Fills localPageAniDatas from the saved config before any list is displayed.
            LoadLocalRes(localResPath);
            
            // Built-in begin entry. Tags[0] "炫丽" makes it appear under KaiChangBut and
            // XuanLiKaiChang, and Tags[1] "开场" contains "开", so CreatModel puts it in slot 0.
            PageAniData aLocaldata = new PageAniData();
            aLocaldata.Name = "开场";
            aLocaldata.Guid = Application.streamingAssetsPath+ "/Config/PageAnimation/BeginResources/ResourcesID1/KaiChang.mp4";
            aLocaldata.Cover = Application.streamingAssetsPath+ "/Config/PageAnimation/BeginResources/ResourcesID1/KaiChang.png";
            aLocaldata.IsHead = true;
            aLocaldata.Tags[0] = "炫丽";
            aLocaldata.Tags[1] = "开场";
            beginPageAniDatas.Add(aLocaldata); 
            // Built-in end entry. Tags[0] "倒计时" is the string JianYueJieWei filters on, and
            // Tags[1] "结尾" has no "开", so CreatModel puts it in slot 1.
            PageAniData aLocaldata1 = new PageAniData();
            aLocaldata1.Name = "结尾";
            aLocaldata1.Guid = Application.streamingAssetsPath+ "/Config/PageAnimation/EndResources/ResourcesID1/JieShu.mp4";
            aLocaldata1.Cover =Application.streamingAssetsPath+ "/Config/PageAnimation/EndResources/ResourcesID1/JieShu.png";
            aLocaldata1.IsHead = false;
            aLocaldata1.Tags[0] = "倒计时";
            aLocaldata1.Tags[1] = "结尾";
            endPageAniDatas.Add(aLocaldata1);

            // Clears the list first so the configured folders and the hard-coded pair are added
            // only once for each time the dialog opens.
            recPageAniDatas.Clear();
            RecResConfig(allConfigPath);
           
            // Hard-coded suit whose two halves point at the same video. Only IsHead tells the
            // begin half from the end half, and it is appended after the configured suits.
            PageAniData aLocaldata2 = new PageAniData();
            aLocaldata2.Name = "长乐";
            aLocaldata2.Guid = Application.streamingAssetsPath+ "/Config/PageAnimation/RecResources/ResourcesID1/nianbao.ogv";
            aLocaldata2.IsHead = true;
            aLocaldata2.Tags[1] = "套装";
           
            PageAniData aLocaldata3 = new PageAniData();
            aLocaldata3.Name = "长乐";
            aLocaldata3.Guid = Application.streamingAssetsPath+ "/Config/PageAnimation/RecResources/ResourcesID1/nianbao.ogv";
            aLocaldata3.IsHead = false;
            aLocaldata3.Tags[1] = "套装";
            
            // Because of this pair, recPageAniDatas has at least one entry after OnEnter, so
            // TuiJianBut's empty message cannot show while the dialog is open.
            recPageAniDatas.Add(new []{aLocaldata2,aLocaldata3});
            
            
            // The template must be a direct child named PageAniPreviewItem under this content
            // transform.
            _parents = transform.Find("Panel/Down/Right/Scroll View/Viewport/Contant");
            _model = _parents.Find("PageAniPreviewItem").gameObject;
            // The component is added at runtime to the template, so every Instantiate copy carries
            // it for SetData, GetParent and the refresh calls.
            _model.AddComponent<PageAnimationPreviewItem>();
            _model.SetActive(false);
            
            // The three top-level buttons that get PageAniButtonsImageChangeColor are this one,
            // the begin button and the end button. Every button starts with its BG highlight
            // hidden.
            allRes = transform.Find("Panel/Down/Left/AllRes").GetComponent<Button>();
            allRes.gameObject.AddComponent<PageAniButtonsImageChangeColor>();
            allRes.onClick.AddListener(AllResBut);
            allRes.transform.Find("BG").GetComponent<Image>().enabled = false;
            
            tuiJianDongHua = transform.Find("Panel/Down/Left/RecommendRes").GetComponent<Button>();
            tuiJianDongHua.transform.Find("BG").GetComponent<Image>().enabled = false;
            tuiJianDongHua.onClick.AddListener(TuiJianBut);

            
            // Top-level begin button. LeftUpImage starts hidden and KaiChangBut swaps it with
            // LeftDownImage on each toggle.
            kaiChangDongHua = transform.Find("Panel/Down/Left/BeginRes").GetComponent<Button>();
            kaiChangDongHua.onClick.AddListener(KaiChangBut);
            kaiChangDongHua.transform.AddComponent<PageAniButtonsImageChangeColor>();
            kaiChangDongHua.transform.Find("LeftUpImage").gameObject.SetActive(false);
            
            // Each child button only hides its BG here. Highlighting comes from the handler
            // setting childPressColor on its text.
            xuanLiKaiChang = transform.Find("Panel/Down/Left/GorgeousBeginRes").GetComponent<Button>();
            xuanLiKaiChang.onClick.AddListener(XuanLiKaiChang);
            xuanLiKaiChang.transform.Find("BG").GetComponent<Image>().enabled = false;
            
            chuangYiKaiChang = transform.Find("Panel/Down/Left/CreativityBeginRes").GetComponent<Button>();
            chuangYiKaiChang.onClick.AddListener(ChuangYiKaiChang);
            chuangYiKaiChang.transform.Find("BG").GetComponent<Image>().enabled = false;

            daoJiShiKaiChang = transform.Find("Panel/Down/Left/CountDownBeginRes").GetComponent<Button>();
            daoJiShiKaiChang.onClick.AddListener(DaoJiShiKaiChang);
            daoJiShiKaiChang.transform.Find("BG").GetComponent<Image>().enabled = false;

            jianYueKaiChang = transform.Find("Panel/Down/Left/SimpleBeginRes").GetComponent<Button>();
            jianYueKaiChang.onClick.AddListener(JianYueKaiChang);
            jianYueKaiChang.transform.Find("BG").GetComponent<Image>().enabled = false;
            
            // End counterpart of kaiChangDongHua, with the same colour component and arrow setup.
            endPageAni = transform.Find("Panel/Down/Left/EndRes").GetComponent<Button>();
            endPageAni.onClick.AddListener(JieWeiBut);
            endPageAni.transform.AddComponent<PageAniButtonsImageChangeColor>();
            endPageAni.transform.Find("LeftUpImage").gameObject.SetActive(false);
            
            huaLiJieWei = transform.Find("Panel/Down/Left/GorgeousEndRes").GetComponent<Button>();
            huaLiJieWei.onClick.AddListener(HuaLiJieWei);
            huaLiJieWei.transform.Find("BG").GetComponent<Image>().enabled = false;
            
            chuangYiJieWei = transform.Find("Panel/Down/Left/CreativityEndRes").GetComponent<Button>();
            chuangYiJieWei.onClick.AddListener(ChuangYiJieWei);
            chuangYiJieWei.transform.Find("BG").GetComponent<Image>().enabled = false;

            weiMeiJieWei = transform.Find("Panel/Down/Left/PrettyEndRes").GetComponent<Button>();
            weiMeiJieWei.onClick.AddListener(WeiMeiJieWei);
            weiMeiJieWei.transform.Find("BG").GetComponent<Image>().enabled = false;

            jianYueJieWei = transform.Find("Panel/Down/Left/SimpleEndRes").GetComponent<Button>();
            jianYueJieWei.onClick.AddListener(JianYueJieWei);
            jianYueJieWei.transform.Find("BG").GetComponent<Image>().enabled = false;
            
            
            // Local category. Unlike the other categories, its handler does not call
            // NetworkChange, since it lists files on disk.
            localPageAni = transform.Find("Panel/Down/Left/LocalRes").GetComponent<Button>();
            localPageAni.onClick.AddListener(LocalResBtn);
            localPageAni.transform.Find("BG").GetComponent<Image>().enabled = false;
            
            // Opens the begin/end chooser. Its sibling Text component is stored in loadLocalText.
            loadLocalPageAni = transform.Find("Panel/Down/Top/AddLocalRes/LocalResInsert").GetComponent<Button>();
            loadLocalPageAni.onClick.AddListener(LoadLocalBut);
            loadLocalText = transform.Find("Panel/Down/Top/AddLocalRes/Text").GetComponent<Text>();

            searchTail=transform.Find("Panel/Down/Top/InputField/Search").GetComponent<Button>();
            searchTail.onClick.AddListener(SearchBut);

            // Order in these lists is only used to show and hide the buttons. Filtering is done by
            // each handler's own tag string.
            beginPageAniButLList.Add(xuanLiKaiChang);
            beginPageAniButLList.Add(chuangYiKaiChang);
            beginPageAniButLList.Add(daoJiShiKaiChang);
            beginPageAniButLList.Add(jianYueKaiChang);
            
            endPageAniButLList.Add(huaLiJieWei);
            endPageAniButLList.Add(chuangYiJieWei);
            endPageAniButLList.Add(weiMeiJieWei);
            endPageAniButLList.Add(jianYueJieWei);

            // Both child groups start collapsed, which matches showBeginAniChild and
            // showEndAniChild starting false.
            for (int i = 0; i < beginPageAniButLList.Count; i++)
            {
                beginPageAniButLList[i].gameObject.SetActive(false);
            }
            for (int i = 0; i < endPageAniButLList.Count; i++)
            {
                endPageAniButLList[i].gameObject.SetActive(false);
            }
            // When the dialog opens offline, the network toast is delayed by OpenOffline rather
            // than shown immediately.
            if (!NetMonitorSingleton.Instance.HasNetwork)
            {
                StartCoroutine(OpenOffline());
            }

            RegisterModal();
        }
        
        /// <summary>
        /// Opens a category by simulating clicks. With both toggles reset, the top-level click
        /// expands its children and the child click then filters. For example, type 3 invokes
        /// KaiChangBut and then XuanLiKaiChang; type -1 invokes JieWeiBut and then HuaLiJieWei.
        /// </summary>
        private void OpenType(int type)
        {
            showBeginAniChild = false;
            showEndAniChild = false;
            if (type >= 0)
            {
                kaiChangDongHua.onClick.Invoke();
                xuanLiKaiChang.onClick.Invoke();
            }
            else
            {
                endPageAni.onClick.Invoke();
                huaLiJieWei.onClick.Invoke();
            }

            type = 0;
        }

        /// <summary>
        /// Stores the requested category and opens it. Zero leaves the dialog on whatever view
        /// OnEnter produced, which shows no preview items.
        /// </summary>
        public void GetType(int typeNum)
        {
            type = typeNum;
            if (type != 0)
            {
                OpenType(type);
            }
        }
        /// <summary>
        /// Waits one second of scaled game time after OnEnter before showing the network toast.
        /// </summary>
        private IEnumerator OpenOffline()
        {
            yield return new WaitForSeconds(1f);
            DlgToast.ShowToast("发生了网络故障");
        }
        
        /// <summary>
        /// Removes the listeners OnEnter added to these buttons and clears recPageAniDatas, so the
        /// next OnEnter rebuilds the suit list from the configs without duplicates.
        /// </summary>
        protected override void OnExit()
        {
            base.OnExit();
            butQuit.onClick.RemoveListener(Quit);
            tuiJianDongHua.onClick.RemoveListener(TuiJianBut);
            kaiChangDongHua.onClick.RemoveListener(KaiChangBut);
            endPageAni.onClick.RemoveListener(JieWeiBut);
            localPageAni.onClick.RemoveListener(LocalResBtn);
            loadLocalPageAni.onClick.RemoveListener(LoadLocalBut);
            searchTail.onClick.RemoveListener(SearchBut);
            recPageAniDatas.Clear();
            UnregisterModal();
        }
        /// <summary>
        /// Polled every frame. Enter or keypad Enter runs the search and F5 closes the dialog.
        /// </summary>
        private void Update()
        {
            if (Input.GetKeyDown(KeyCode.KeypadEnter)|| Input.GetKeyDown(KeyCode.Return))
            {
                SearchBut();
            }
            if (Input.GetKeyDown(KeyCode.F5)) UIManager.Instance.Close(this);
            // Shows a progress display driven only by elapsed time. The percentage is timer*100/2
            // truncated, so 1.0 s shows 50% and 1.9 s shows 95%; after more than 1.98 s it shows
            // 100% and hides.
            if (isLoading)
            {
                loading.SetActive(true);
                if (timer > 1.98f)
                {
                    loading.transform.Find("Panel/Text").GetComponent<Text>().text ="正在载入本地动画" +100+"%";
                    loading.SetActive(false);
                    timer = 0.0f;
                    isLoading=false;
                    // Quit is re-added only once, on the frame the overlay finishes. During the
                    // earlier frames it is removed again each frame, and removing a missing
                    // listener does nothing.
                    butQuit.onClick.AddListener(Quit);
                }
                else
                {
                    timer += Time.deltaTime;
                    loading.transform.Find("Panel/Text").GetComponent<Text>().text ="正在载入本地动画" + string.Format("{0}%", (int)(timer*100/2));
                    butQuit.onClick.RemoveListener(Quit);
                }
            }
        }
        
        #region OnBtnClick
        /// <summary>
        /// Also closes the notice panel and the begin/end chooser, so no child dialog stays open
        /// after this one closes.
        /// </summary>
        private void Quit()
        {
            UIManager.Instance.Close<PageAniNetworkOffline>();
            UIManager.Instance.Close<DlgChoosePageAniType>();
            UIManager.Instance.Close(this);
        }
        /// <summary>
        /// Lists everything except local entries, in this order: recommended suits, then begin
        /// entries, then end entries. It does not make allRes non-interactable, so it can be
        /// clicked again to refresh.
        /// </summary>
        private void AllResBut()
        {
            UIManager.Instance.Close<PageAniNetworkOffline>();
            inputField.text = "";
            NetworkChange();
            int indexNum = 0;
            // Restores the previous selection. A top-level button gets norColor text and its
            // MultiSelectBehaviour back, a child button gets childNorColor, and both lose their BG
            // highlight.
            if (selectText != null)
            {
                if (isChild)
                {
                    selectText.color = childNorColor;
                }
                else
                {
                    selectButton.transform.GetComponent<MultiSelectBehaviour>().enabled = true;
                    selectText.color = norColor;
                }
                selectButton.transform.Find("BG").GetComponent<Image>().enabled = false;
            }

            if (selectImage != null)
            {
                selectImage.color = norColor;
            }

            if (selectButton != null)
            {
                selectButton.interactable = true;
            }
            selectButton=allRes;
            selectImage = allRes.transform.Find("LeftImage").GetComponent<Image>();
            
            // The selected top-level button's MultiSelectBehaviour is disabled while selected, and
            // the next handler's restore step enables it again.
            selectButton.transform.GetComponent<MultiSelectBehaviour>().enabled = false;
            selectImage.color = pressColor;
            isChild = false;
            selectText = allRes.GetComponentInChildren<Text>();
            selectText.color = pressColor;
            selectButton.transform.Find("BG").GetComponent<Image>().enabled = true;
            
            
            // Clears the old preview items before new clones are added. Destroy takes effect at
            // the end of the frame.
            DeletChildItems();
            
            for (int i = 0; i < recPageAniDatas.Count; i++)
            {
                indexNum++;
                CreatModelSuit(recPageAniDatas[i], false);
            }
            for (int i = 0; i < beginPageAniDatas.Count; i++)
            {
                indexNum++;
                CreatModel(beginPageAniDatas[i], false);
            }
            for (int i = 0; i < endPageAniDatas.Count; i++)
            {
                indexNum++;
                CreatModel(endPageAniDatas[i], false);
            }
        }
        /// <summary>
        /// Shows only the recommended suits, each as one begin/end pair item.
        /// </summary>
        private void TuiJianBut()
        {
            inputField.text = "";
            UIManager.Instance.Close<PageAniNetworkOffline>();
            NetworkChange();
            if (selectText!=null)
            {
                if (isChild)
                {
                    selectText.color = childNorColor;
                }
                else
                {
                    selectButton.transform.GetComponent<MultiSelectBehaviour>().enabled = true;
                    selectText.color = norColor;
                }
                selectButton.transform.Find("BG").GetComponent<Image>().enabled = false;
            }

            isChild = false;
            if (selectImage!=null)
            {
                selectImage.color = norColor;
            }

            if (selectButton!=null)
            {
                selectButton.interactable = true;
            }
            selectButton=tuiJianDongHua;
            selectButton.interactable = false;
            selectImage = tuiJianDongHua.transform.Find("LeftImage").GetComponent<Image>();
            
            selectImage.color =pressColor;
            selectButton.transform.GetComponent<MultiSelectBehaviour>().enabled = false;;
            selectText = tuiJianDongHua.GetComponentInChildren<Text>();
            selectText.color = pressColor;
            selectButton.transform.Find("BG").GetComponent<Image>().enabled = true;
            
            
            DeletChildItems();
            
            // The notice panel is reused to show this message, replacing its text.
            if (recPageAniDatas.Count ==0)
            {
                UIManager.Instance.Open<PageAniNetworkOffline>().GetComponentInChildren<Text>().text="暂无推荐资源";
            }
            for (int i = 0; i < recPageAniDatas.Count; i++)
            {
                CreatModelSuit(recPageAniDatas[i], false);
            }
        }
        /// <summary>
        /// Toggles the begin child buttons and lists the begin entries whose Tags[0] contains "炫丽".
        /// It stays interactable, so a second click collapses the children again.
        /// </summary>
        private void KaiChangBut()
        {
            UIManager.Instance.Close<PageAniNetworkOffline>();
            inputField.text = null;
            NetworkChange();
            // With showBeginAniChild false the children are shown and the down arrow hidden. The
            // flag is flipped further down, so the next click does the opposite.
            for (int i = 0; i < beginPageAniButLList.Count; i++)
            {
                beginPageAniButLList[i].gameObject.SetActive(!showBeginAniChild);
            }
            kaiChangDongHua.transform.Find("LeftDownImage").gameObject.SetActive(showBeginAniChild);
            kaiChangDongHua.transform.Find("LeftUpImage").gameObject.SetActive(!showBeginAniChild);
            
            if (selectText != null)
            {
                if (isChild)
                {
                    selectText.color = childNorColor;
                }
                else
                {
                    selectButton.transform.GetComponent<MultiSelectBehaviour>().enabled = true;
                    selectText.color = norColor;
                }
              
                selectButton.transform.Find("BG").GetComponent<Image>().enabled = false;
            }      
            DeletChildItems();

            isChild = false;
            // The top-level button's MultiSelectBehaviour is switched off while selected, as the
            // restore step of the next handler expects.
            kaiChangDongHua.transform.GetComponent<MultiSelectBehaviour>().enabled = false;
            
            if (selectImage != null)
            {
                selectImage.color = norColor;
            }

            if (selectButton != null)
            {
                selectButton.interactable = true;
            }
            
            selectButton = kaiChangDongHua;
            

            selectImage = kaiChangDongHua.transform.Find("LeftImage").GetComponent<Image>();
            selectImage.color = pressColor;
            selectText = kaiChangDongHua.GetComponentInChildren<Text>();
            selectText.color = pressColor;
            selectButton.transform.Find("BG").GetComponent<Image>().enabled = true;
            
            showBeginAniChild = !showBeginAniChild;
            // The notice only appears for an empty list. A non-empty list with no matching tag
            // just shows an empty area.
            if (beginPageAniDatas.Count==0)
            {
                UIManager.Instance.Open<PageAniNetworkOffline>().GetComponentInChildren<Text>().text=
                    "暂无开场动画资源";
            }
            else
            {
                for (int i = 0; i < beginPageAniDatas.Count; i++)
                {
                    if (beginPageAniDatas[i].Tags[0] != null && beginPageAniDatas[i].Tags[0].Contains("炫丽"))
                    {
                        CreatModel(beginPageAniDatas[i], false);
                    }
                }
            }
          
        }
        /// <summary>
        /// Child handler. It sets isChild and childPressColor and leaves selectImage alone, only
        /// resetting the previous parent's LeftImage colour. It then lists the begin entries whose
        /// Tags[0] contains "炫丽".
        /// </summary>
        private void XuanLiKaiChang()
        {
            UIManager.Instance.Close<PageAniNetworkOffline>();
            inputField.text = null;
            NetworkChange();
            //设置上一个按钮图片颜色
            if (selectText!=null)
            {
                if (isChild)
                {
                    selectText.color = childNorColor;
                }
                else
                {
                    selectButton.transform.GetComponent<MultiSelectBehaviour>().enabled = true;
                    selectText.color = norColor;
                }
                selectButton.transform.Find("BG").GetComponent<Image>().enabled = false;
            }
            if (selectImage!=null)
            {
                selectImage.color = norColor;
            }

            if (selectButton!=null)
            {
                selectButton.interactable = true;
            }
            selectButton = xuanLiKaiChang;
            selectButton.interactable = false;
            isChild = true;
            selectText = xuanLiKaiChang.GetComponentInChildren<Text>();
            selectText.color = childPressColor;
            selectButton.transform.Find("BG").GetComponent<Image>().enabled = true;
            DeletChildItems();
            // Counts the matches, so the "暂无资源" notice appears when none of the entries carry this
            // tag.
            int is_Empty = 0;
            for (int i = 0; i < beginPageAniDatas.Count; i++)
            {
                if (beginPageAniDatas[i].Tags[0] != null && beginPageAniDatas[i].Tags[0].Contains("炫丽"))
                {
                    CreatModel(beginPageAniDatas[i], false);
                    is_Empty++;
                }
            }
            if (is_Empty==0)
            {
                UIManager.Instance.Open<PageAniNetworkOffline>().GetComponentInChildren<Text>().text="暂无资源";
            }
           
        }
        /// <summary>
        /// Same child-handler steps as XuanLiKaiChang, filtering begin entries on Tags[0]
        /// containing "创意".
        /// </summary>
        private void ChuangYiKaiChang()
        { 
            UIManager.Instance.Close<PageAniNetworkOffline>();
            inputField.text = null;
            NetworkChange();
            //设置上一个按钮图片颜色
            if (selectText!=null)
            {
                if (isChild)
                {
                    selectText.color = childNorColor;
                }
                else
                {
                    selectButton.transform.GetComponent<MultiSelectBehaviour>().enabled = true;
                    selectText.color = norColor;
                }
                selectButton.transform.Find("BG").GetComponent<Image>().enabled = false;
            }
            if (selectImage!=null)
            {
                selectImage.color = norColor;
            }

            if (selectButton!=null)
            {
                selectButton.interactable = true;
            }
            selectButton = chuangYiKaiChang;
            selectButton.interactable = false;
            isChild = true;
            selectText = chuangYiKaiChang.GetComponentInChildren<Text>();
            selectText.color = childPressColor;
            selectButton.transform.Find("BG").GetComponent<Image>().enabled = true;
            DeletChildItems();
            int is_Empty = 0;
            for (int i = 0; i < beginPageAniDatas.Count; i++)
            {
                if (beginPageAniDatas[i].Tags[0] != null && beginPageAniDatas[i].Tags[0].Contains("创意"))
                {
                    CreatModel(beginPageAniDatas[i], false);
                    is_Empty++;
                }
            }
            if (is_Empty==0)
            {
                UIManager.Instance.Open<PageAniNetworkOffline>().GetComponentInChildren<Text>().text="暂无资源";
            }
           
        }
        /// <summary>
        /// Same child-handler steps, filtering begin entries on Tags[0] containing "倒计时".
        /// </summary>
        private void DaoJiShiKaiChang()
        {
            UIManager.Instance.Close<PageAniNetworkOffline>();
            inputField.text = null;
            NetworkChange();
            //设置上一个按钮图片颜色
            if (selectText!=null)
            {
                if (isChild)
                {
                    selectText.color = childNorColor;
                }
                else
                {
                    selectButton.transform.GetComponent<MultiSelectBehaviour>().enabled = true;
                    selectText.color = norColor;
                }
                selectButton.transform.Find("BG").GetComponent<Image>().enabled = false;
            }
            if (selectImage!=null)
            {
                selectImage.color = norColor;
            }

            if (selectButton!=null)
            {
                selectButton.interactable = true;
            }
            selectButton = daoJiShiKaiChang;
            selectButton.interactable = false;
            isChild = true;
            selectText = daoJiShiKaiChang.GetComponentInChildren<Text>();
            selectText.color = childPressColor;
            selectButton.transform.Find("BG").GetComponent<Image>().enabled = true;
            DeletChildItems();
            int is_Empty = 0;
            for (int i = 0; i < beginPageAniDatas.Count; i++)
            {
                if (beginPageAniDatas[i].Tags[0] != null && beginPageAniDatas[i].Tags[0].Contains("倒计时"))
                {
                    CreatModel(beginPageAniDatas[i], false);
                    is_Empty++;
                }
            }
            if (is_Empty==0)
            {
                UIManager.Instance.Open<PageAniNetworkOffline>().GetComponentInChildren<Text>().text="暂无资源";
            }
           
        }
        /// <summary>
        /// Same child-handler steps, filtering begin entries on Tags[0] containing "简约".
        /// </summary>
        private void JianYueKaiChang()
        {
            UIManager.Instance.Close<PageAniNetworkOffline>();
            inputField.text = null;
            NetworkChange();
            if (selectText!=null)
            {
                if (isChild)
                {
                    selectText.color = childNorColor;
                }
                else
                {
                    selectButton.transform.GetComponent<MultiSelectBehaviour>().enabled = true;
                    selectText.color = norColor;
                }
                selectButton.transform.Find("BG").GetComponent<Image>().enabled = false;
            }
            if (selectImage!=null)
            {
                selectImage.color = norColor;
            }

            if (selectButton!=null)
            {
                selectButton.interactable = true;
            }
            selectButton = jianYueKaiChang;
            selectButton.interactable = false;
            isChild = true;
            selectText = jianYueKaiChang.GetComponentInChildren<Text>();
            selectText.color = childPressColor;
            selectButton.transform.Find("BG").GetComponent<Image>().enabled = true;
            DeletChildItems();
            int is_Empty = 0;
            for (int i = 0; i < beginPageAniDatas.Count; i++)
            {
                if (beginPageAniDatas[i].Tags[0] != null && beginPageAniDatas[i].Tags[0].Contains("简约"))
                {
                    CreatModel(beginPageAniDatas[i], false);
                    is_Empty++;
                }
            }
            if (is_Empty==0)
            {
                UIManager.Instance.Open<PageAniNetworkOffline>().GetComponentInChildren<Text>().text="暂无资源";
            }
        }
        /// <summary>
        /// Toggles the end child buttons and lists every end entry without a tag filter. The toggle
        /// flag is flipped before the selection is restored, which does not affect either step.
        /// </summary>
        private void JieWeiBut()
        {
            UIManager.Instance.Close<PageAniNetworkOffline>();
            inputField.text = null;
            NetworkChange();
            for (int i = 0; i < endPageAniButLList.Count; i++)
            {
                endPageAniButLList[i].gameObject.SetActive(!showEndAniChild);
            }
            endPageAni.transform.Find("LeftDownImage").gameObject.SetActive(showEndAniChild);
            endPageAni.transform.Find("LeftUpImage").gameObject.SetActive(!showEndAniChild);
            
            showEndAniChild = !showEndAniChild;
            
            if (selectText!=null)
            {
                if (isChild)
                {
                    selectText.color = childNorColor;
                }
                else
                {
                    selectButton.transform.GetComponent<MultiSelectBehaviour>().enabled = true;
                    selectText.color = norColor;
                }
                selectButton.transform.Find("BG").GetComponent<Image>().enabled = false;
            }
            
            endPageAni.transform.GetComponent<MultiSelectBehaviour>().enabled = false;
            if (selectImage!=null)
            {
                selectImage.color = norColor;
            }
            
            if (selectButton!=null)
            {
                selectButton.interactable = true;
            }
            
            selectButton = endPageAni;
            
            
            selectImage = endPageAni.transform.Find("LeftImage").GetComponent<Image>();
            selectImage.color = pressColor;
            selectText = endPageAni.GetComponentInChildren<Text>();
            selectText.color = pressColor;
            selectButton.transform.Find("BG").GetComponent<Image>().enabled = true;
            isChild = false;
            DeletChildItems();
            if (endPageAniDatas.Count==0)
            {
                UIManager.Instance.Open<PageAniNetworkOffline>().GetComponentInChildren<Text>().text=
                    "暂无结尾动画资源";
            }
            else
            {
                for (int i = 0; i < endPageAniDatas.Count; i++)
                {
                    CreatModel(endPageAniDatas[i], false);
                }
            }
            
        }
        /// <summary>
        /// End child handler. It filters end entries on Tags[0] containing "华丽" and uses the same
        /// selection steps as the begin child handlers.
        /// </summary>
        private void HuaLiJieWei()
        {
            
            UIManager.Instance.Close<PageAniNetworkOffline>();
            inputField.text = null;
            NetworkChange();
            //设置上一个按钮图片颜色
            if (selectText!=null)
            {
                if (isChild)
                {
                    selectText.color = childNorColor;
                }
                else
                {
                    selectButton.transform.GetComponent<MultiSelectBehaviour>().enabled = true;
                    selectText.color = norColor;
                }
                selectButton.transform.Find("BG").GetComponent<Image>().enabled = false;
            }
            if (selectImage!=null)
            {
                selectImage.color = norColor;
            }

            if (selectButton!=null)
            {
                selectButton.interactable = true;
            }
            selectButton = huaLiJieWei;

            selectText = huaLiJieWei.GetComponentInChildren<Text>();
            selectText.color = childPressColor;
            selectButton.transform.Find("BG").GetComponent<Image>().enabled = true;
            
            selectButton.interactable = false;
            isChild = true;
            DeletChildItems();
            int is_Empty = 0;
            for (int i = 0; i < endPageAniDatas.Count; i++)
            {
                if (endPageAniDatas[i].Tags[0] != null && endPageAniDatas[i].Tags[0].Contains("华丽"))
                {
                    CreatModel(endPageAniDatas[i], false);
                    is_Empty++;
                }
            }
            if (is_Empty==0)
            {
                UIManager.Instance.Open<PageAniNetworkOffline>().GetComponentInChildren<Text>().text="暂无资源";
            }
        }
        /// <summary>
        /// End child handler filtering on Tags[0] containing "创意".
        /// </summary>
        private void ChuangYiJieWei()
        {
            UIManager.Instance.Close<PageAniNetworkOffline>();
            inputField.text = null;
            NetworkChange();
            //设置上一个按钮图片颜色
            if (selectText!=null)
            {
                if (isChild)
                {
                    selectText.color = childNorColor;
                }
                else
                {
                    selectButton.transform.GetComponent<MultiSelectBehaviour>().enabled = true;
                    selectText.color = norColor;
                }
                selectButton.transform.Find("BG").GetComponent<Image>().enabled = false;
            }
            if (selectImage!=null)
            {
                selectImage.color = norColor;
            }

            if (selectButton!=null)
            {
                selectButton.interactable = true;
            }
            selectButton = chuangYiJieWei;

            selectText = chuangYiJieWei.GetComponentInChildren<Text>();
            selectText.color = childPressColor;
            selectButton.transform.Find("BG").GetComponent<Image>().enabled = true;
            selectButton.interactable = false;
            isChild = true;
            DeletChildItems();
            int is_Empty = 0;
            for (int i = 0; i < endPageAniDatas.Count; i++)
            {
                if (endPageAniDatas[i].Tags[0] != null && endPageAniDatas[i].Tags[0].Contains("创意"))
                {
                    CreatModel(endPageAniDatas[i], false);
                    is_Empty++;
                }
            }
            if (is_Empty==0)
            {
                UIManager.Instance.Open<PageAniNetworkOffline>().GetComponentInChildren<Text>().text="暂无资源";
            }
           
        }
        /// <summary>
        /// End child handler filtering on Tags[0] containing "唯美".
        /// </summary>
        private void WeiMeiJieWei()
        {
            UIManager.Instance.Close<PageAniNetworkOffline>();
            inputField.text = null;
            NetworkChange();
            //设置上一个按钮图片颜色
            if (selectText!=null)
            {
                if (isChild)
                {
                    selectText.color = childNorColor;
                }
                else
                {
                    selectButton.transform.GetComponent<MultiSelectBehaviour>().enabled = true;
                    selectText.color = norColor;
                }
                selectButton.transform.Find("BG").GetComponent<Image>().enabled = false;
            }
            if (selectImage!=null)
            {
                selectImage.color = norColor;
            }

            if (selectButton!=null)
            {
                selectButton.interactable = true;
            }
            selectButton = weiMeiJieWei;
            selectButton.interactable = false;
            isChild = true;
            selectText = weiMeiJieWei.GetComponentInChildren<Text>();
            selectText.color = childPressColor;
            selectButton.transform.Find("BG").GetComponent<Image>().enabled = true;
            DeletChildItems();
            int is_Empty = 0;
            for (int i = 0; i < endPageAniDatas.Count; i++)
            {
                if (endPageAniDatas[i].Tags[0] != null && endPageAniDatas[i].Tags[0].Contains("唯美"))
                {
                    CreatModel(endPageAniDatas[i], false);
                    is_Empty++;
                }
            }
            if (is_Empty==0)
            {
                UIManager.Instance.Open<PageAniNetworkOffline>().GetComponentInChildren<Text>().text="暂无资源";
            }
        }
        /// <summary>
        /// End child handler filtering on Tags[0] containing "倒计时", which is the tag of the
        /// built-in end entry.
        /// </summary>
        private void JianYueJieWei()
        {
            UIManager.Instance.Close<PageAniNetworkOffline>();
            inputField.text = null;
            NetworkChange();
            //设置上一个按钮图片颜色
            if (selectText!=null)
            {
                if (isChild)
                {
                    selectText.color = childNorColor;
                }
                else
                {
                    selectButton.transform.GetComponent<MultiSelectBehaviour>().enabled = true;
                    selectText.color = norColor;
                }
                selectButton.transform.Find("BG").GetComponent<Image>().enabled = false;
            }
            if (selectImage!=null)
            {
                selectImage.color = norColor;
            }

            if (selectButton!=null)
            {
                selectButton.interactable = true;
            }
            selectButton = jianYueJieWei;
            selectButton.interactable = false;
            isChild = true;
            selectText = jianYueJieWei.GetComponentInChildren<Text>();
            selectButton.transform.Find("BG").GetComponent<Image>().enabled = true;
            selectText.color = childPressColor;
            DeletChildItems();
            int is_Empty = 0;
            for (int i = 0; i < endPageAniDatas.Count; i++)
            {
                if (endPageAniDatas[i].Tags[0] != null && endPageAniDatas[i].Tags[0].Contains("倒计时"))
                {
                    CreatModel(endPageAniDatas[i], false);
                    is_Empty++;
                }
            }
            if (is_Empty==0)
            {
                UIManager.Instance.Open<PageAniNetworkOffline>().GetComponentInChildren<Text>().text="暂无资源";
            }
        }
        /// <summary>
        /// Lists the local entries with isLocal true. After a video has been inserted, the last
        /// item is flagged isInsert. For example, with three entries, items 0 and 1 are plain and
        /// item 2 is flagged, and the break only ends a loop that is already on its last index.
        /// </summary>
        private void LocalResBtn()
        {
            UIManager.Instance.Close<PageAniNetworkOffline>();
            inputField.text = null;
            //设置上一个按钮图片颜色
            if (selectText!=null)
            {
                if (isChild)
                {
                    selectText.color = childNorColor;
                }
                else
                {
                    selectButton.transform.GetComponent<MultiSelectBehaviour>().enabled = true;
                    selectText.color = norColor;
                }
                selectButton.transform.Find("BG").GetComponent<Image>().enabled = false;
            }
            
            localPageAni.transform.GetComponent<MultiSelectBehaviour>().enabled = false;
            isChild = false;
            if (selectImage!=null)
            {
                selectImage.color = norColor;
            }

            if (selectButton!=null)
            {
                selectButton.interactable = true;
            }
            selectButton = localPageAni;
            selectButton.interactable = false;
            selectImage = localPageAni.transform.Find("LeftImage").GetComponent<Image>();
            selectImage.color = pressColor;

            selectText = localPageAni.GetComponentInChildren<Text>();
            selectButton.transform.Find("BG").GetComponent<Image>().enabled = true;
            selectText.color = pressColor;
            DeletChildItems();
            if (localPageAniDatas.Count==0)
            {
                UIManager.Instance.Open<PageAniNetworkOffline>().GetComponentInChildren<Text>().text=
                    "暂无本地资源";
            }
            else
            {
                for (int i = 0; i < localPageAniDatas.Count; i++)
                {
                    if (insertLocalRes && i == localPageAniDatas.Count - 1)
                    {
                        // CreatModel returns the clone so its PageAnimationPreviewItem can be
                        // flagged right after creation.
                        CreatModel(localPageAniDatas[i], true).GetComponent<PageAnimationPreviewItem>()
                            .isInsert = true;
                        break;
                    }
                    CreatModel(localPageAniDatas[i], true);
                }
            }
          
        }

      
        /// <summary>
        ///按钮变色
        /// </summary>
        /// <param name="newBut"></param>
        private void ButtonChange(Button newBut)
        {
            if (selectText!=null)
            {
                if (isChild)
                {
                    selectText.color = childNorColor;
                }
                else
                {
                    selectButton.transform.GetComponent<MultiSelectBehaviour>().enabled = true;
                    selectText.color = norColor;
                }
                selectButton.transform.Find("BG").GetComponent<Image>().enabled = false;
            }
            
            newBut.transform.GetComponent<MultiSelectBehaviour>().enabled = false;
            isChild = false;
            if (selectImage!=null)
            {
                selectImage.color = norColor;
            }

            if (selectButton!=null)
            {
                selectButton.interactable = true;
            }
            selectButton = newBut;
            selectButton.interactable = false;
            selectImage = newBut.transform.Find("LeftImage").GetComponent<Image>();
            selectImage.color = pressColor;
            selectText = newBut.GetComponentInChildren<Text>();
            selectButton.transform.Find("BG").GetComponent<Image>().enabled = true;
            selectText.color = pressColor;
        }
        //网络
        private void NetworkChange()
        {
            if (!NetMonitorSingleton.Instance.HasNetwork)
            {
                DlgToast.ShowToast("发生了网络故障");
            }
        }
        /// <summary>
        /// Keeps two copies of the input: text is consumed and cleared by each search, while
        /// recText keeps the latest value.
        /// </summary>
        private void InputFiledChangeValue(string t)
        {
            text = t;
            recText = text;
            
        }
        #endregion

        #region OnLoadFile
        /// <summary>
        /// Sets up the chooser dialog. Apply stays disabled with its image hidden until begin or
        /// end is picked, which sets selectType and _isHead and highlights only the picked option.
        /// Apply then starts DoOpenFile through Task.CreateTask and closes the chooser.
        /// </summary>
        private void LoadLocalBut()
        {
            Transform chooseTransform = UIManager.Instance.Open<DlgChoosePageAniType>().transform;
            Button beginPageAni = chooseTransform.Find("Image/BeginPageAni").GetComponent<Button>();
            Button endPageAni = chooseTransform.Find("Image/EndPageAni").GetComponent<Button>();
            Button applyPageAni = chooseTransform.Find("Image/Apply").GetComponent<Button>();
            Button closePageAni = chooseTransform.Find("Image/Close").GetComponent<Button>();
            GameObject applyImage = applyPageAni.transform.Find("Image").gameObject;
            applyImage.SetActive(false);
            applyPageAni.interactable = false;
            GameObject showBeginSelectImage = beginPageAni.transform.Find("Image").gameObject;
            GameObject showEndSelectImage = endPageAni.transform.Find("Image").gameObject;
            showBeginSelectImage.SetActive(false);
            showEndSelectImage.SetActive(false);
            closePageAni.onClick.AddListener(()=>
            {
                UIManager.Instance.Close<DlgChoosePageAniType>();
            });
            beginPageAni.onClick.AddListener(() =>
            {
                selectType = "开场";
                applyImage.SetActive(true);
                _isHead = true;
                applyPageAni.interactable = true;
                showBeginSelectImage.SetActive(true);
                showEndSelectImage.SetActive(false);

            });
            endPageAni.onClick.AddListener(() =>
            {
                selectType = "结尾";
                applyImage.SetActive(true);
                _isHead = false;
                applyPageAni.interactable = true;
                showBeginSelectImage.SetActive(false);
                showEndSelectImage.SetActive(true);
            });
            applyPageAni.onClick.AddListener(() =>
            {
                Task.CreateTask(DoOpenFile(selectType), true); 
                UIManager.Instance.Close<DlgChoosePageAniType>();
            });
            
        }
        private void OnClose()
        {
            UIManager.Instance.Close(this);
        }

        /// <summary>
        /// Waits one frame, then opens the video file picker. Paths of length 0 or 1 are ignored.
        /// Otherwise DlgPageAniPlay loads the file, and only its success callback adds the entry.
        /// </summary>
        private IEnumerator DoOpenFile(string pageAniTag)
        {
            yield return null;
            string filePath = FilePickerUtility.OpenFilePicker(FileExtendHelper.Instance.GetVideoFilter(), "", "选择文件");
            if (filePath.Length> 1)
            {
                UIManager.Instance.Open<DlgPageAniPlay>().LoadUrl(filePath, () => 
                {
                    // A file counts as a duplicate only if the same path is already stored on the
                    // same side. The same video can therefore be added once as begin and once as
                    // end.
                    bool isRepeat = false;
                    for (int i = 0; i < localPageAniDatas.Count; i++)
                    {
                        if (localPageAniDatas[i].IsHead == _isHead &&
                            localPageAniDatas[i].Guid == filePath)
                        {
                            isRepeat = true;
                            break;
                        }
                    }

                    if (isRepeat)
                    {
                        DlgToast.ShowToast("该视频已存在，请插入其他视频");
                    }
                    else
                    {
                        PageAniData aLocaldata = new PageAniData();
                        aLocaldata.Guid = filePath;
                        // The name is numbered before the add, so with two entries already present
                        // the new one becomes "本地资源3".
                        aLocaldata.Name = "本地资源" + (localPageAniDatas.Count + 1);
                        aLocaldata.IsHead = _isHead;
                        aLocaldata.Tags[1] = pageAniTag;
                        aLocaldata.Tags[0] = "本地";
                        localPageAniDatas.Add(aLocaldata);
                        // Saves the config, then turns on insert marking and the progress overlay.
                        // LocalResBtn then rebuilds the list so the new item appears last.
                        StartCoroutine(SaveLocalRes());
                        insertLocalRes = true;
                        isLoading = true;
                        LocalResBtn();
                        // Asks every local preview item except the last child to reload its cover
                        // and text.
                        for (int i = 0; i < _parents.childCount - 1; i++)
                        {
                            PageAnimationPreviewItem pageAniItem =
                                _parents.GetChild(i).GetComponent<PageAnimationPreviewItem>();
                            if (pageAniItem!=null&&pageAniItem.isLocal)
                            {
                                pageAniItem.refreshImage = true;
                                pageAniItem.UpdateCover();
                                pageAniItem.ChangeText();
                            }
                        }
                    }
                }, () =>
                {
                    // Failure callback of LoadUrl. Nothing is added or saved in this case.
                    DlgToast.ShowToast("视频插入失败，视频时长建议10秒以内");
                });
            }
        }

      
        

        /// <summary>
        /// Handler for FileManager's save-completed event. It unsubscribes itself first, so each
        /// subscription fires once, then opens the picker on a later frame.
        /// </summary>
        private static void OnOpenFileSaveCompeleted(object sender, FileSavedEventArgs e)
        {
            FileManager.Instance.OnFileSaveCompeleted -= OnOpenFileSaveCompeleted;
            Task.CreateTask(OpenFileAfterSave(), true);
        }

        /// <summary>
        /// Waits a frame before the picker opens, then passes the chosen path to OpenFile.Open with
        /// no callback.
        /// </summary>
        private static IEnumerator OpenFileAfterSave()
        {
            yield return null;
            string filePath = FilePickerUtility.OpenFilePicker(FileExtendHelper.Instance.GetVideoFilter(), "", "选择文件");
            OpenFile.Open(filePath, null);
        }
        #endregion

        #region 搜索按钮
        /// <summary>
        /// Searches begin entries, recommended suits by their begin half's name, and end entries,
        /// using case-sensitive substring matching on Name. Local entries are not searched. Results
        /// are shown under the allRes highlight.
        /// </summary>
        private void SearchBut()
        {
            searchDatas.Clear();
            text = recText;
            UIManager.Instance.Close<PageAniNetworkOffline>();
            // Reads the platform reachability flag directly. NetworkChange then checks the network
            // monitor as well.
            if (Application.internetReachability == NetworkReachability.NotReachable)
            {
                DlgToast.ShowToast("发生了网络故障");
            }

            NetworkChange();
            //设置上一个按钮图片颜色
            if (selectText!=null)
            {
                if (isChild)
                {
                    selectText.color = childNorColor;
                }
                else
                {
                    selectButton.transform.GetComponent<MultiSelectBehaviour>().enabled = true;
                    selectText.color = norColor;
                }
                selectButton.transform.Find("BG").GetComponent<Image>().enabled = false;
            }

            if (selectImage!=null)
            {
                selectImage.color = norColor;
            }
            if (selectButton!=null)
            {
                selectButton.interactable = true;
            }

            selectButton = allRes;
            selectImage = allRes.transform.Find("LeftImage").GetComponent<Image>();
            selectButton.transform.GetComponent<MultiSelectBehaviour>().enabled = false;
            selectImage.color = pressColor;
            isChild = false;
            selectText = allRes.GetComponentInChildren<Text>();
            selectText.color = pressColor;
            selectButton.transform.Find("BG").GetComponent<Image>().enabled = true;
            
            DeletChildItems();
            // A null or empty query skips matching, leaving searchDatas empty for the message
            // branch below.
            if (text != null&&text!="")
            {
                for (int i = 0; i < beginPageAniDatas.Count; i++)
                {
                    // A null Name ends the scan of that list, so later entries in the same list
                    // are not checked.
                    if (beginPageAniDatas[i].Name==null)
                    {
                        break;
                    }
                    if (beginPageAniDatas[i].Name.Contains(text))
                    {
                       
                        searchDatas.Add(new[] { beginPageAniDatas[i], null });
                    }
                }

                for (int i = 0; i < recPageAniDatas.Count; i++)
                {
                    if (recPageAniDatas[i][0].Name==null)
                    {
                        break;
                    }
                    // For example, the query "长乐" adds the hard-coded suit pair, plus any
                    // configured suit whose begin half name contains it.
                    if (recPageAniDatas[i][0].Name.Contains(text))
                    { 
                        searchDatas.Add(recPageAniDatas[i]);
                    }
                }

                for (int i = 0; i < endPageAniDatas.Count; i++)
                {
                    if (endPageAniDatas[i].Name==null)
                    {
                        break;
                    }
                    if (endPageAniDatas[i].Name.Contains(text))
                    {
                        searchDatas.Add(new[] { null, endPageAniDatas[i] });
                    }
                }
                // Clones are built here directly instead of through CreatModel. Each one gets the
                // whole pair and the query passed to LightingText.
                for (int i = 0; i < searchDatas.Count; i++)
                {
                    GameObject item = Instantiate(_model);
                    item.transform.SetParent(_parents, false);
                    item.GetComponent<PageAnimationPreviewItem>().SetData(searchDatas[i]);
                    item.GetComponent<PageAnimationPreviewItem>().LightingText(true,text);
                    item.SetActive(true);
                }
            }
            
            // Chooses the notice for an empty result. A null query asks for input, an offline
            // device opens the panel with its default text, an empty query asks for input, and any
            // other query reports no match.
            if (searchDatas.Count==0)
            {
                if (text!=null)
                {
                    if (Application.internetReachability == NetworkReachability.NotReachable)
                    {
                        UIManager.Instance.Open<PageAniNetworkOffline>();
                    }
                    else
                    {
                        if (text.Length<1||text=="")
                        {
                            UIManager.Instance.Open<PageAniNetworkOffline>().GetComponentInChildren<Text>().text="请输入搜索内容";
                        }
                        else
                        {
                            UIManager.Instance.Open<PageAniNetworkOffline>().GetComponentInChildren<Text>().text="搜索资源不存在";
                        }
                       
                    }
                    
                }
                else
                {
                    UIManager.Instance.Open<PageAniNetworkOffline>().GetComponentInChildren<Text>().text="请输入搜索内容";
                }
            }
            else
            {
                // Returns focus to the input box after a successful search.
                inputField.Select();
            }
            // Clearing text leaves recText untouched, so the next Enter press searches the same
            // words again.
            text = null;

        }
        #endregion

        #region  Preference -------------------------------------------------------------------/
        void ResConfig(string path)
        {
            string SourcePath = Path.Combine(path, "PageAniConfig.json");
            JObject datas = SylaTec.JsonHelper.ParseConfig(SourcePath);
            JToken res = null;
            PageAniData[] dalsss = new PageAniData[2];
            List<string> tete = new List<string>();
            if (datas.TryGetValue("PageAniConfig", out res))
            {
                for (int i = 0; i < res.Count(); i++)
                {
                    string ida = res[i].ToString();
                }

            }
        }
        /// <summary>
        /// Reads the "PageAniConfig" array of folder names from RecResources/PageAniConfig.json and
        /// loads each folder as a suit. For example, ["A","B"] reads A/PageAniConfig.json and
        /// B/PageAniConfig.json. A missing key leaves the array empty and adds nothing.
        /// </summary>
        void RecResConfig(string path)
        {
            string headPath = Path.Combine(Application.streamingAssetsPath, path);
            string SourcePath = Path.Combine(headPath, "PageAniConfig.json");
            JObject datas = SylaTec.JsonHelper.ParseConfig(SourcePath);
            JToken res = null;
            string[] dalsss = new string[0];
            if (datas.TryGetValue("PageAniConfig", out res))
            {
                 dalsss = res.ToObject<string[]>();
            }

            for (int i = 0; i < dalsss.Count(); i++)
            {
                PageAniData[] data=new PageAniData[2];
                data = LoadRecRes(headPath, dalsss[i]);
                // Folders that LoadRecRes rejects come back as null and are skipped.
                if (data!=null)
                {
                    recPageAniDatas.Add(data);
                }
                
            }
        }

        /// <summary>
        /// Builds a begin/end pair from one folder's config with the keys Name, Begin, BeginCover,
        /// End, EndCover and Tags. File names are joined to the folder path, so "a.mp4" becomes
        /// "&lt;folder&gt;/a.mp4". Both halves share the name.
        /// </summary>
        PageAniData[] LoadRecRes(string headPath ,string path)
        {
            string SourcePath = Path.Combine(headPath, path);
            string SourcePath1 = Path.Combine(SourcePath, "PageAniConfig.json");
            JObject datas = SylaTec.JsonHelper.ParseConfig(SourcePath1);
            JToken res = null;
            PageAniData aLocaldata = new PageAniData();
            PageAniData aLocaldata2 = new PageAniData();
            if (datas.TryGetValue("Name", out res))
            {
                aLocaldata.Name = res.ToString();
                aLocaldata2.Name = res.ToString();
              
            }
            if (datas.TryGetValue("Begin", out res))
            {
                aLocaldata.Guid = Path.Combine(SourcePath, res.ToString());
                aLocaldata.IsHead = true;
            }
            if (datas.TryGetValue("BeginCover", out res))
            {
                aLocaldata.Cover = Path.Combine(SourcePath, res.ToString());
            }
            if (datas.TryGetValue("End", out res))
            {
                aLocaldata2.Guid = Path.Combine(SourcePath, res.ToString());
                aLocaldata2.IsHead = false;
            }
            if (datas.TryGetValue("EndCover", out res))
            {
                aLocaldata2.Cover = Path.Combine(SourcePath, res.ToString());
            }
            // Replaces both Tags arrays with new two-slot arrays. The whole Tags token's text goes
            // into slot 0 and slot 1 stays null.
            if (datas.TryGetValue("Tags", out res))
            {
                aLocaldata.Tags = new string[2];
                aLocaldata2.Tags=new string[2];
                aLocaldata.Tags[0] = res.ToString();
                aLocaldata2.Tags[0] = res.ToString();
            }
           
            // Returns null when neither half's Guid is at least two characters long, so a folder
            // without a video is dropped by RecResConfig.
            if (aLocaldata.Guid.Length<2&&aLocaldata2.Guid.Length<2)
            {
                return null;
            }
            PageAniData[] datass = new PageAniData[2];
            datass[0] = aLocaldata;
            datass[1] = aLocaldata2;
            return datass;
        }
        /// <summary>
        /// Parses its argument as JSON text, not as a file path, into one entry. Tags are sized to
        /// the length of the JSON Tags array.
        /// </summary>
        PageAniData LoadRes(string path)
        {
            int num = 0;
            PageAniData aLocaldata = new PageAniData();
            JObject datas =JsonConvert.DeserializeObject<JObject>(path);
            JToken res = null;
            if (datas.TryGetValue("Name", out res))
            {
                aLocaldata.Name = res.ToString();
            }
            if (datas.TryGetValue("Guid", out res))
            {
                aLocaldata.Guid = res.ToString();
            }
            if (datas.TryGetValue("Cover", out res))
            {
                aLocaldata.Cover = res.ToString();
            }
            if (datas.TryGetValue("Tags", out res))
            {
                aLocaldata.Tags = new string[res.Count()];
                for (int i = 0; i < res.Count(); i++)
                {
                    aLocaldata.Tags[i] = res[i].ToString();
                  
                }
            }
            return aLocaldata;
        }
        /// <summary>
        /// Reads the flat local config: "Count" gives the number of entries, and each index i has
        /// Guid{i}, Cover{i} and Tag{i}. A missing or non-numeric Count yields zero entries.
        /// </summary>
        void LoadLocalRes(string path)
        {
            int num = 0;
            string SourcePath = Path.Combine(path, "PageAniConfig.json");
            JObject datas = SylaTec.JsonHelper.ParseConfig(SourcePath);
            JToken res = null;
            if (datas.TryGetValue("Count", out res))
            {
                int.TryParse(res.ToString(), out num); 
            }
            for (int i = 0; i < num; i++)
            {
                PageAniData aLocaldata = new PageAniData();
                // Name is set only when a Guid key exists. It follows the index, so index 0
                // becomes "本地资源1".
                if (datas.TryGetValue("Guid"+i, out res))
                {
                    aLocaldata.Guid = res.ToString();
                    aLocaldata.Name = "本地资源" + (i+1);
                }
                if (datas.TryGetValue("Cover"+i, out res))
                {
                    aLocaldata.Cover = res.ToString();
                }
                // IsHead comes from the saved tag. For example, a Tag0 of "开场" contains "开" and
                // loads as a begin entry.
                if (datas.TryGetValue("Tag"+i, out res))
                {
                    aLocaldata.Tags[0] = "本地";
                    aLocaldata.Tags[1] = res.ToString();
                    aLocaldata.IsHead = res.ToString().Contains("开");
                }
                localPageAniDatas.Add(aLocaldata);
            }
        }
        /// <summary>
        /// Waits a frame, then rewrites the whole config in the flat layout LoadLocalRes reads.
        /// Count is stored as a string to match its TryParse, and only Tags[1] is saved as Tag{i}.
        /// </summary>
        IEnumerator SaveLocalRes()
        {
            yield return null;
            JObject jobj = new JObject();
            jobj["Count"] = localPageAniDatas.Count.ToString();
            for (int i = 0; i < localPageAniDatas.Count; i++)
            {
             
                jobj["Guid"+i] = localPageAniDatas[i].Guid;
            }

            for (int i = 0; i < localPageAniDatas.Count; i++)
            {
                jobj["Cover"+i] = localPageAniDatas[i].Cover;
            }
            for (int i = 0; i < localPageAniDatas.Count; i++)
            {
                jobj["Tag"+i] = localPageAniDatas[i].Tags[1];
            }

            string jsonData = JsonConvert.SerializeObject(jobj);
            // Writes the JSON as UTF-8 bytes, replacing the file's previous contents.
            File.WriteAllBytes(pageAniResConfigPath, System.Text.Encoding.UTF8.GetBytes(jsonData));
            this.StopCoroutine(SaveLocalRes());

        }
        #endregion

        #region Creat view
        /// <summary>
        /// Clones the template and places the entry in a pair slot. When Tags[1] contains "开" it
        /// goes in slot 0, otherwise in slot 1. An empty Cover becomes null first, and both changes
        /// are made on the shared entry object.
        /// </summary>
        GameObject CreatModel(PageAniData data, bool isLocal)
        {
            GameObject item = Instantiate(_model);
            item.transform.SetParent(_parents, false);
            if (data.Cover!=null&&data.Cover.Length<1)
            {
                data.Cover = null;
            }
            if (data.Tags[1] !=null)
            {
                if (data.Tags[1].Contains("开"))
                {
                    item.GetComponent<PageAnimationPreviewItem>().SetData(new PageAniData[] { data, null });
                }
                else
                {
                    item.GetComponent<PageAnimationPreviewItem>().SetData(new PageAniData[] { null, data });
                }
            }
            else
            {
                data.Tags[0] = "本地";
                data.Tags[1] = "开场";
                item.GetComponent<PageAnimationPreviewItem>().SetData(new PageAniData[] { data, null});

            }
            // Local items receive this dialog through GetParent and show their LocalTag child. The
            // clone is returned so callers can adjust it.
            if (isLocal)
            {
                item.GetComponent<PageAnimationPreviewItem>().GetParent(this);
                item.transform.FindDeepChild("LocalTag", true).gameObject.SetActive(isLocal);
            }

            item.SetActive(true);
            return item;
        }

        void RefreshModelData(List<PageAnimation> selectList)
        {
            int number =_parents.childCount;
            if (number-1< selectList.Count)
            {
                for (int i = 0; i < number; i++)
                {
                }
            }
            else
            {
                for (int i = 0; i < selectList.Count; i++)
                {
                }
            }
        }

        /// <summary>
        /// Passes the whole pair to the clone unchanged. Both slots stay as stored, so either may
        /// be null.
        /// </summary>
        void CreatModelSuit(PageAniData[] data, bool isLocal)
        {
            GameObject item = Instantiate(_model);
            item.transform.SetParent(_parents, false);

            item.GetComponent<PageAnimationPreviewItem>().SetData(data);
            item.transform.FindDeepChild("LocalTag", true).gameObject.SetActive(isLocal);
            item.SetActive(true);
            item.transform.SetAsLastSibling();
        }
        #endregion

        #region DeleteTable
        /// <summary>
        /// Destroys only children whose names contain "Clone", which Instantiate adds to copies.
        /// Because Destroy is deferred to the end of the frame, the child count does not shrink
        /// during the loop and every child is visited.
        /// </summary>
        void DeletChildItems()
        {
            for (int i = 0; i < _parents.childCount; i++)
            {
                if (_parents.GetChild(i).name.Contains("Clone"))
                {
                    Destroy(_parents.GetChild(i).gameObject);
                }
            }
        }

        /// <summary>
        /// Shows the confirmation panel and attaches one-time handlers to its buttons. Yes and No
        /// remove their own and each other's listeners after use, so the next call starts with
        /// fresh Yes and No handlers.
        /// </summary>
        public void DeleteLocalRes(PageAniData deleteData,bool isUsing,GameObject item)
        {
            deleteRes.gameObject.SetActive(true);
            Button yesBtn = deleteRes.Find("Yes").GetComponent<Button>();
            Button noBtn = deleteRes.Find("No").GetComponent<Button>();
            Button closeBtn = deleteRes.Find("Close").GetComponent<Button>();
            yesBtn.onClick.AddListener(() =>
            {
                // When the entry is in use, this removes from the current file every page
                // animation on the same side as the deleted entry, begin or end, without comparing
                // paths. It also clears the manager's matching slot, slot 0 for begin and slot 1
                // for end.
                if (isUsing)
                {
                    int pageAniCount = FileManager.Instance.CurrentFile.PageAnimationCount;
                    for (int i = 0; i < pageAniCount; i++)
                    {
                        PageAnimation pageAnimation = FileManager.Instance.CurrentFile.GetPageAnimation(i);
                        if (pageAnimation != null)
                        {
                            if (deleteData.IsHead == pageAnimation.isHead)
                            {
                                FileManager.Instance.RemovePageAnimation(FileManager.Instance.CurrentFile,new List<PageAnimation>(){pageAnimation});
                                if (PageAnimationManager.Instance.directory.ContainsKey(FileManager.Instance.CurrentFile))
                                {
                                    if (pageAnimation.isHead)
                                    {
                                        PageAnimationManager.Instance.directory[FileManager.Instance.CurrentFile][0] = null;
                                    }
                                    else
                                    {
                                        PageAnimationManager.Instance.directory[FileManager.Instance.CurrentFile][1] = null;
                                    }
                                } 
                            }
                        }
                    }
                }
             
              
                
                // Removes the entry, stops the progress overlay, saves the shorter list and
                // destroys the preview item.
                localPageAniDatas.Remove(deleteData);
                isLoading = false;
                StartCoroutine(SaveLocalRes());
                Destroy(item);
               
                
                // Renumbers the local items. indexNum counts active children in sibling order, and
                // each local item is renamed "本地资源" followed by that count.
                int indexNum = 0;
                for (int i = 0; i < _parents.childCount-1; i++)
                {
                    if (_parents.GetChild(i).gameObject.activeInHierarchy)
                    {
                        indexNum++;
                        PageAnimationPreviewItem pageAniItem =
                            _parents.GetChild(i).GetComponent<PageAnimationPreviewItem>();
                        if (pageAniItem != null && pageAniItem.isLocal)
                        { 
                            pageAniItem.refreshImage = true;
                            pageAniItem.UpdateName("本地资源" + indexNum);
                            pageAniItem.ChangeText();
                        }
                    }
                  
                }
                
                 
                // When the last local entry is deleted, the notice panel reports that no local
                // resources remain.
                if (localPageAniDatas.Count==0)
                {
                    UIManager.Instance.Open<PageAniNetworkOffline>().GetComponentInChildren<Text>().text=
                        "暂无本地资源";
                }
                deleteRes.gameObject.SetActive(false);
                noBtn.onClick.RemoveAllListeners();
                yesBtn.onClick.RemoveAllListeners();
                
            });
            noBtn.onClick.AddListener(() =>
            {
                deleteRes.gameObject.SetActive(false);
                yesBtn.onClick.RemoveAllListeners();
                noBtn.onClick.RemoveAllListeners();
            });
            closeBtn.onClick.AddListener(() =>
            {
                deleteRes.gameObject.SetActive(false);
                yesBtn.onClick.RemoveAllListeners();
                noBtn.onClick.RemoveAllListeners();
            });
           
        }
        #endregion

        /// <summary>
        /// Only a loss of network produces a toast. Regaining the network does nothing here.
        /// </summary>
        void OnNetChangedEvent(bool has)
        {
            if (!has)
            {
                DlgToast.ShowToast("发生了网络故障");
            }
        }
        #region Modal
        /// <summary>
        /// Called at the end of OnEnter, so the dialog is registered with ModalProxy only after its
        /// buttons and lists are ready.
        /// </summary>
        public void RegisterModal()
        {
            ModalProxy.Instance.RegisterModal(this);
        }

        /// <summary>
        /// Called at the end of OnExit, undoing RegisterModal.
        /// </summary>
        public void UnregisterModal()
        {
            ModalProxy.Instance.UnregisterModal(this);
        }
        
        #endregion
    }
}
