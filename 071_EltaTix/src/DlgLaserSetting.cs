/*
 * Runs the laser pointer settings panel. OnEnter wires a close button and three effect toggles
 * found by child path, sets the title for the current language, and subscribes to tail-page,
 * state-transition and language events, which OnExit removes again. The panel closes through
 * UIManager on the close button, on a switch to the tail page, or when the state machine enters
 * Play.
 */
using DG.Tweening;
using ND3DPPTCommon;
using SylaTec;
using UnityEngine;
using UnityEngine.UI;

// 激光笔
namespace EltaTix
{
    [UIResInfo(ResPath = "ThirdPlugins/3DPPTEditor/DlgLaserSetting.ab")]
    class DlgLaserSetting : DlgBase
    {
        Text textTitle = null;
        /// <summary>
        /// The title is looked up after the toggles but before RefreshMultiLanguage, which writes
        /// to it.
        /// </summary>
        protected override void OnEnter()
        {
            base.OnEnter();

            // 关闭按钮
            Button btnClose = transform.Find("BtnClose").GetComponent<Button>();
            btnClose.onClick.AddListener(OnBtnCloseClick);

            // 彩虹
            Toggle toggleRainbow = transform.Find("ToggleRainbow").GetComponent<Toggle>();
            toggleRainbow.onValueChanged.AddListener(OnToggleRainbowValueChanged);
            // 桃花雨
            Toggle togglePeachBlossom = transform.Find("TogglePeachBlossom").GetComponent<Toggle>();
            togglePeachBlossom.onValueChanged.AddListener(OnTogglePeachBlossomValueChanged);
            // 雪花
            Toggle toggleSnow = transform.Find("ToggleSnow").GetComponent<Toggle>();
            toggleSnow.onValueChanged.AddListener(OnToggleSnowValueChanged);

            textTitle = transform.Find("Text").GetComponent<Text>();
            RefreshMultiLanguage();

            // Each subscription here has a matching removal in OnExit; adding one without the
            // other leaves a closed panel listening.
            PlayControl.Instance.OnSwitchTailPage += Instance_OnSwitchTailPage;
            PPTStateManager.Instance.OnStateTransitionChanged += Instance_OnStateTransitionChanged;
            MultiLanguage.MultiLanguageManager.Instance.OnLanguageChanged += Instance_OnLanguageChanged;
        }

        protected override void OnExit()
        {
            base.OnExit();

            PlayControl.Instance.OnSwitchTailPage -= Instance_OnSwitchTailPage;
            PPTStateManager.Instance.OnStateTransitionChanged -= Instance_OnStateTransitionChanged;
            MultiLanguage.MultiLanguageManager.Instance.OnLanguageChanged -= Instance_OnLanguageChanged;
        }
        private void Instance_OnSwitchTailPage(object sender, System.EventArgs e)
        {
            UIManager.Instance.Close(this);
        }
        /// <summary>
        /// Closes only when the new state is Play.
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
        /// The null check covers a Text that GetComponent did not find under the Text child.
        /// </summary>
        void RefreshMultiLanguage()
        {
            if (textTitle != null)
            {
                textTitle.text = MultiLanguageDef.LaserPen;
            }
        }

        void OnBtnCloseClick()
        {
            UIManager.Instance.Close(this);
        }

        void OnToggleSnowValueChanged(bool isOn)
        {
        }

        void OnTogglePeachBlossomValueChanged(bool isOn)
        {
        }

        void OnToggleRainbowValueChanged(bool isOn)
        {
        }

        /// <summary>
        /// Places the panel by anchored position; the root must be a RectTransform, or the cast
        /// yields null and this throws.
        /// </summary>
        public void SetPosition(Vector2 pos)
        {
            (this.transform as RectTransform).anchoredPosition = pos;
        }
    }
}
