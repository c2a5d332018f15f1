/*
 * Drives the brush settings panel. On entry it finds its child widgets by path, wires their click
 * and toggle handlers, and paints the preview from PainterManager's current color and width. Color
 * toggles push a new color into PainterManager and width toggles push a new width.
 * PainterManager's change events then come back into SetBrushPreview, which reloads the preview
 * sprites and switches on the matching toggles. The panel closes itself on a switch to the tail
 * page or when the state machine enters Play, and it retitles itself on a language change.
 */
using DG.Tweening;
using ND3DPPTCommon;
using SylaTec;
using System.IO;
using UnityEngine;
using UnityEngine.UI;

// 笔
namespace EltaTix
{
    /// <summary>
    /// SetBrushPreview loads its sprites from this same relative path under streamingAssets, so the
    /// two strings must change together if the bundle moves.
    /// </summary>
    [UIResInfo(ResPath = "ThirdPlugins/3DPPTEditor/DlgBrushSetting.ab")]
    class DlgBrushSetting : DlgBase
    {
        Text textTitle = null;
        /// <summary>
        /// Shows the sprite named from the current color and width; SetBrushPreview replaces it
        /// only when the load returns a sprite.
        /// </summary>
        Image imagePreview = null;

        Button btnNormalBrush = null;
        /// <summary>
        /// Lives on the same GameObject as btnNormalBrush; its sprite is swapped to the
        /// selected-color icon built in SetBrushPreview.
        /// </summary>
        Image imageNormalBrush = null;
        /// <summary>
        /// Listener is wired in OnEnter, then the button is hidden at the end of OnEnter.
        /// </summary>
        Button btnMagicBrush = null;
        Image imageMagicBrush = null;

        /// <summary>
        /// Both containers serve only as search roots when the toggles beneath them are looked up
        /// in OnEnter.
        /// </summary>
        Transform transNormalBrushContainer = null;
        Transform transMagicBrushContainer = null;

        // 普通画笔
        Toggle toggleNormalBrushEA3744 = null;
        /// <summary>
        /// Each color toggle maps to the BrushColorType used by its handler and by SetBrushPreview;
        /// this one sets and reflects Color_35CC0B.
        /// </summary>
        Toggle toggleNormalBrush235EE0 = null;
        Toggle toggleNormalBrush000000 = null;
        /// <summary>
        /// Sets and reflects Color_FFC000.
        /// </summary>
        Toggle toggleNormalBrushF6EF1B = null;
        /// <summary>
        /// Sets and reflects Color_00B0F0.
        /// </summary>
        Toggle toggleNormalBrush35CC0B = null;
        Toggle toggleNormalBrushFFFFFF = null;

        // 魔力笔
        Toggle toggleMagicBrushRed = null;
        Toggle toggleMagicBrushCyan = null;
        Toggle toggleMagicBrushYellow = null;
        Toggle toggleMagicBrushSmile = null;

        // 粗细笔
        Toggle togglePenSmall = null;
        /// <summary>
        /// Width toggles map to BrushWidthType Small, Normal and Big, both in their handlers and in
        /// SetBrushPreview.
        /// </summary>
        Toggle togglePenNormal = null;
        Toggle togglePenBig = null;

        /// <summary>
        /// Each lookup chains GetComponent onto Transform.Find, so a child path missing from the
        /// prefab throws a NullReferenceException here; the paths must match the bundle's
        /// hierarchy.
        /// </summary>
        protected override void OnEnter()
        {
            base.OnEnter();

            // 关闭按钮
            Button btnClose = transform.Find("BtnClose").GetComponent<Button>();
            btnClose.onClick.AddListener(OnBtnCloseClick);

            textTitle = transform.Find("Text").GetComponent<Text>();
            imagePreview = transform.Find("Container/Top/Preview").GetComponent<Image>();

            // 普通画笔类型
            btnNormalBrush = transform.Find("Container/Top/BtnNormalBrush").GetComponent<Button>();
            btnNormalBrush.onClick.AddListener(OnBtnNormalBrushClick);
            imageNormalBrush = transform.Find("Container/Top/BtnNormalBrush").GetComponent<Image>();

            // 魔力画笔类型
            btnMagicBrush = transform.Find("Container/Top/BtnMagicBrush").GetComponent<Button>();
            btnMagicBrush.onClick.AddListener(OnBtnMagicBrushClick);
            imageMagicBrush = transform.Find("Container/Top/BtnMagicBrush").GetComponent<Image>();

            transNormalBrushContainer = transform.Find("Container/Middle/NormalBrushContainer");
            toggleNormalBrushEA3744 = transNormalBrushContainer.Find("ToggleNormalBrushEA3744").GetComponent<Toggle>();
            toggleNormalBrushEA3744.onValueChanged.AddListener(OnToggleNormalBrushEA3744ValueChanged);
            toggleNormalBrush235EE0 = transNormalBrushContainer.Find("ToggleNormalBrush235EE0").GetComponent<Toggle>();
            toggleNormalBrush235EE0.onValueChanged.AddListener(OnToggleNormalBrush235EE0ValueChanged);
            toggleNormalBrush000000 = transNormalBrushContainer.Find("ToggleNormalBrush000000").GetComponent<Toggle>();
            toggleNormalBrush000000.onValueChanged.AddListener(OnToggleNormalBrush000000ValueChanged);
            toggleNormalBrushF6EF1B = transNormalBrushContainer.Find("ToggleNormalBrushF6EF1B").GetComponent<Toggle>();
            toggleNormalBrushF6EF1B.onValueChanged.AddListener(OnToggleNormalBrushF6EF1BValueChanged);
            toggleNormalBrush35CC0B = transNormalBrushContainer.Find("ToggleNormalBrush35CC0B").GetComponent<Toggle>();
            toggleNormalBrush35CC0B.onValueChanged.AddListener(OnToggleNormalBrush35CC0BValueChanged);
            toggleNormalBrushFFFFFF = transNormalBrushContainer.Find("ToggleNormalBrushFFFFFF").GetComponent<Toggle>();
            toggleNormalBrushFFFFFF.onValueChanged.AddListener(OnToggleNormalBrushFFFFFFValueChanged);

            transMagicBrushContainer = transform.Find("Container/Middle/MagicBrushContainer");
            toggleMagicBrushRed = transMagicBrushContainer.Find("ToggleMagicBrushRed").GetComponent<Toggle>();
            toggleMagicBrushRed.onValueChanged.AddListener(OnToggleMagicBrushRedValueChanged);
            toggleMagicBrushCyan = transMagicBrushContainer.Find("ToggleMagicBrushCyan").GetComponent<Toggle>();
            toggleMagicBrushCyan.onValueChanged.AddListener(OnToggleMagicBrushCyanValueChanged);
            toggleMagicBrushYellow = transMagicBrushContainer.Find("ToggleMagicBrushYellow").GetComponent<Toggle>();
            toggleMagicBrushYellow.onValueChanged.AddListener(OnToggleMagicBrushYellowalueChanged);
            toggleMagicBrushSmile = transMagicBrushContainer.Find("ToggleMagicBrushSmile").GetComponent<Toggle>();
            toggleMagicBrushSmile.onValueChanged.AddListener(OnToggleMagicBrushSmileValueChanged);

            togglePenSmall = transform.Find("Container/Bottom/TogglePenSmall").GetComponent<Toggle>();
            togglePenSmall.onValueChanged.AddListener(OnTogglePenSmallValueChanged);
            togglePenNormal = transform.Find("Container/Bottom/TogglePenNormal").GetComponent<Toggle>();
            togglePenNormal.onValueChanged.AddListener(OnTogglePenNormalValueChanged);
            togglePenBig = transform.Find("Container/Bottom/TogglePenBig").GetComponent<Toggle>();
            togglePenBig.onValueChanged.AddListener(OnTogglePenBigValueChanged);

            // Runs only after every field above is assigned, because SetBrushPreview writes to the
            // preview images and turns toggles on. Turning a toggle on here fires its handler,
            // which resends the value that is already current.
            SetBrushPreview(PainterManager.Instance.CurrentBrushColorType, PainterManager.Instance.CurrentBrushWidthType);
            // Subscribed after the first preview. From here on, each color or width change made
            // through PainterManager, including one from these toggles, repaints the preview.
            PainterManager.Instance.OnBrushColorChanged += Instance_OnBrushColorChanged;
            PainterManager.Instance.OnBrushWidthChanged += Instance_OnBrushWidthChanged;

            // OnExit must remove each handler added here, or a closed panel keeps reacting to
            // these events.
            PlayControl.Instance.OnSwitchTailPage += Instance_OnSwitchTailPage;
            PPTStateManager.Instance.OnStateTransitionChanged += Instance_OnStateTransitionChanged;
            MultiLanguage.MultiLanguageManager.Instance.OnLanguageChanged += Instance_OnLanguageChanged;
            RefreshMultiLanguage();

            // Hidden on every entry, after its click listener has already been added.
            btnMagicBrush.gameObject.SetActive(false);
        }

        /// <summary>
        /// Removes the five event handlers that OnEnter subscribed, keeping the two methods paired.
        /// </summary>
        protected override void OnExit()
        {
            base.OnExit();
            PainterManager.Instance.OnBrushColorChanged -= Instance_OnBrushColorChanged;
            PainterManager.Instance.OnBrushWidthChanged -= Instance_OnBrushWidthChanged;
            PlayControl.Instance.OnSwitchTailPage -= Instance_OnSwitchTailPage;
            PPTStateManager.Instance.OnStateTransitionChanged -= Instance_OnStateTransitionChanged;
            MultiLanguage.MultiLanguageManager.Instance.OnLanguageChanged -= Instance_OnLanguageChanged;
        }
        /// <summary>
        /// Closes the panel whenever PlayControl raises OnSwitchTailPage; the event arguments are
        /// not read.
        /// </summary>
        private void Instance_OnSwitchTailPage(object sender, System.EventArgs e)
        {
            UIManager.Instance.Close(this);
        }


        /// <summary>
        /// Closes only when the new state is Play; transitions into any other state leave the panel
        /// open.
        /// </summary>
        private void Instance_OnStateTransitionChanged(object sender, StateTransitionEventArgs e)
        {
            if (e.CurState == FSMStateEnum.Play)
            {
                UIManager.Instance.Close(this);
            }
        }
        private void Instance_OnLanguageChanged(object sender, System.EventArgs e)
        {
            RefreshMultiLanguage();
        }

        /// <summary>
        /// Takes the new color from the event but the width from PainterManager, so the preview
        /// pairs the changed value with the current other one.
        /// </summary>
        private void Instance_OnBrushColorChanged(object sender, BrushColorChangedEventArgs e)
        {
            SetBrushPreview(e.BrushColorType, PainterManager.Instance.CurrentBrushWidthType);
        }

        /// <summary>
        /// Mirror of the color handler: the width comes from the event and the color from
        /// PainterManager.
        /// </summary>
        private void Instance_OnBrushWidthChanged(object sender, BrushWidthChangedEventArgs e)
        {
            SetBrushPreview(PainterManager.Instance.CurrentBrushColorType, e.BrushWidthType);
        }

        /// <summary>
        /// Builds two sprite names from the color enum's text after its first underscore. For
        /// Color_C00000 and Small, the preview name is Brush_Setting_NormalBrush_Pen_C00000_Small
        /// and the type icon name is Brush_Setting_NormalBrush_C00000_Select. If the color name has
        /// no underscore, the preview name becomes Brush_Setting_NormalBrush_Pen__Small and the
        /// icon name stays Brush_Setting_NormalBrush_.
        /// </summary>
        private void SetBrushPreview(BrushColorType currentBrushColorType, BrushWidthType currentBrushWidthType)
        {
            string strPreview = "Brush_Setting_NormalBrush_Pen_";

            // Only element 1 is used, so any text after a second underscore is dropped from both
            // names.
            string[] colorStrArr = currentBrushColorType.ToString().Split(new string[] { "_" }, System.StringSplitOptions.None);
            if (colorStrArr != null && colorStrArr.Length > 1)
            {
                strPreview += colorStrArr[1];
            }

            // The width part is the enum name as written, for example Small, Normal or Big.
            strPreview = strPreview + "_" + currentBrushWidthType.ToString();
            string brushType = "Brush_Setting_NormalBrush_";
            if (colorStrArr != null && colorStrArr.Length > 1)
            {
                brushType = brushType + colorStrArr[1] + "_Select";
            }
            // Sprites come from the dialog's own bundle under streamingAssets.
            string abName = Path.Combine(Application.streamingAssetsPath, "ThirdPlugins/3DPPTEditor/DlgBrushSetting.ab");
            // A null result leaves the old sprite in place, so a name that the bundle lacks keeps
            // showing the previous preview.
            var previewSpriteEx = LoadAssetsByAssetBundle.Instance.LoadAssetAndAutoUnload<Sprite>(abName, strPreview);
            if (previewSpriteEx != null)
            {
                imagePreview.sprite = previewSpriteEx;
            }

            // Only the normal-brush type icon is updated; imageMagicBrush is left as it is.
            var brushSprite = LoadAssetsByAssetBundle.Instance.LoadAssetAndAutoUnload<Sprite>(abName, brushType);
            if (brushSprite != null)
            {
                imageNormalBrush.sprite = brushSprite;
            }

            // Turns on the toggle for the current color only if it is off. Setting isOn to a new
            // value fires onValueChanged, whose handler calls SetBrushColor again with the same
            // color. A color with no branch here leaves every color toggle unchanged.
            if (currentBrushColorType == BrushColorType.Color_C00000)
            {
                if (toggleNormalBrushEA3744 != null)
                {
                    if (!toggleNormalBrushEA3744.isOn)
                    {
                        toggleNormalBrushEA3744.isOn = true;
                    }
                }
            }
            else if (currentBrushColorType == BrushColorType.Color_35CC0B)
            {
                if (toggleNormalBrush235EE0 != null)
                {
                    if (!toggleNormalBrush235EE0.isOn)
                    {
                        toggleNormalBrush235EE0.isOn = true;
                    }
                }
            }
            else if (currentBrushColorType == BrushColorType.Color_000000)
            {
                if (toggleNormalBrush000000 != null)
                {
                    if (!toggleNormalBrush000000.isOn)
                    {
                        toggleNormalBrush000000.isOn = true;
                    }
                }
            }
            else if (currentBrushColorType == BrushColorType.Color_FFC000)
            {
                if (toggleNormalBrushF6EF1B != null)
                {
                    if (!toggleNormalBrushF6EF1B.isOn)
                    {
                        toggleNormalBrushF6EF1B.isOn = true;
                    }
                }
            }
            else if (currentBrushColorType == BrushColorType.Color_00B0F0)
            {
                if (toggleNormalBrush35CC0B != null)
                {
                    if (!toggleNormalBrush35CC0B.isOn)
                    {
                        toggleNormalBrush35CC0B.isOn = true;
                    }
                }
            }
            else if (currentBrushColorType == BrushColorType.Color_FFFFFF)
            {
                if (toggleNormalBrushFFFFFF != null)
                {
                    if (!toggleNormalBrushFFFFFF.isOn)
                    {
                        toggleNormalBrushFFFFFF.isOn = true;
                    }
                }
            }

            // Same pattern for width: a width other than Small, Normal or Big changes no toggle.
            if (currentBrushWidthType == BrushWidthType.Small)
            {
                if (togglePenSmall != null)
                {
                    if (!togglePenSmall.isOn)
                    {
                        togglePenSmall.isOn = true;
                    }
                }
            }
            else if (currentBrushWidthType == BrushWidthType.Normal)
            {
                if (togglePenNormal != null)
                {
                    if (!togglePenNormal.isOn)
                    {
                        togglePenNormal.isOn = true;
                    }
                }
            }
            else if (currentBrushWidthType == BrushWidthType.Big)
            {
                if (togglePenBig != null)
                {
                    if (!togglePenBig.isOn)
                    {
                        togglePenBig.isOn = true;
                    }
                }
            }
        }

        /// <summary>
        /// Called on entry and on each language change; the null check covers a Text that
        /// GetComponent did not find.
        /// </summary>
        void RefreshMultiLanguage()
        {
            if (textTitle != null)
            {
                textTitle.text = MultiLanguageDef.Brush;
            }
        }

        /// <summary>
        /// The close button, the tail-page switch and entering Play all close through UIManager,
        /// and OnExit then drops the event subscriptions.
        /// </summary>
        void OnBtnCloseClick()
        {
            UIManager.Instance.Close(this);
        }

        void OnBtnMagicBrushClick()
        {
        }

        void OnBtnNormalBrushClick()
        {
        }

        /// <summary>
        /// Reacts only to being switched on; being switched off sends no color.
        /// </summary>
        void OnToggleNormalBrushFFFFFFValueChanged(bool isOn)
        {
            if (isOn)
            {
                PainterManager.Instance.SetBrushColor(BrushColorType.Color_FFFFFF);
            }
        }

        /// <summary>
        /// Sets Color_00B0F0, the same value for which SetBrushPreview turns this toggle on.
        /// </summary>
        void OnToggleNormalBrush35CC0BValueChanged(bool isOn)
        {
            if (isOn)
            {
                PainterManager.Instance.SetBrushColor(BrushColorType.Color_00B0F0);
            }
        }

        /// <summary>
        /// Sets Color_FFC000, matching its branch in SetBrushPreview.
        /// </summary>
        void OnToggleNormalBrushF6EF1BValueChanged(bool isOn)
        {
            if (isOn)
            {
                PainterManager.Instance.SetBrushColor(BrushColorType.Color_FFC000);
            }
        }

        void OnToggleNormalBrush000000ValueChanged(bool isOn)
        {
            if (isOn)
            {
                PainterManager.Instance.SetBrushColor(BrushColorType.Color_000000);
            }
        }

        /// <summary>
        /// Sets Color_35CC0B, matching the branch in SetBrushPreview that turns this toggle on.
        /// </summary>
        void OnToggleNormalBrush235EE0ValueChanged(bool isOn)
        {
            if (isOn)
            {
                PainterManager.Instance.SetBrushColor(BrushColorType.Color_35CC0B);
            }
        }

        /// <summary>
        /// Sets Color_C00000, matching the branch in SetBrushPreview that turns this toggle on.
        /// </summary>
        void OnToggleNormalBrushEA3744ValueChanged(bool isOn)
        {
            if (isOn)
            {
                PainterManager.Instance.SetBrushColor(BrushColorType.Color_C00000);
            }
        }

        void OnToggleMagicBrushRedValueChanged(bool isOn)
        {
        }

        void OnToggleMagicBrushCyanValueChanged(bool isOn)
        {
        }

        void OnToggleMagicBrushYellowalueChanged(bool isOn)
        {
        }

        void OnToggleMagicBrushSmileValueChanged(bool isOn)
        {
        }

        /// <summary>
        /// Unlike the color handlers, this sets Big whether isOn is true or false.
        /// </summary>
        void OnTogglePenBigValueChanged(bool isOn)
        {
            PainterManager.Instance.SetBrushWidth(BrushWidthType.Big);
        }

        /// <summary>
        /// Sets Normal on every value change, on or off.
        /// </summary>
        void OnTogglePenNormalValueChanged(bool isOn)
        {
            PainterManager.Instance.SetBrushWidth(BrushWidthType.Normal);
        }

        /// <summary>
        /// Sets Small on every value change, on or off.
        /// </summary>
        void OnTogglePenSmallValueChanged(bool isOn)
        {
            PainterManager.Instance.SetBrushWidth(BrushWidthType.Small);
        }

        /// <summary>
        /// Places the panel by anchored position, relative to its anchors. The root must be a
        /// RectTransform, or the cast yields null and this throws.
        /// </summary>
        public void SetPosition(Vector2 pos)
        {
            (this.transform as RectTransform).anchoredPosition = pos;
        }
    }
}
