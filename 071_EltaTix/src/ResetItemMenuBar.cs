/*
 * Drives a single reset button that resets the selected items' positions through ResetItemManager
 * and greys itself out whenever the manager reports reset as unavailable. The state is applied at
 * initialisation and on each enable. The change event is subscribed in OnEnable and dropped in
 * OnDisable, so only an enabled bar follows updates.
 */
using SylaTec;
using UnityEngine;
using UnityEngine.UI;
namespace EltaTix
{
    class ResetItemMenuBar : MenuBarBase
    {
        private Button _btnResetItem;
        private Text _textResetItem;
        private Image _split;
        MultiLanguageHelper languageHelper;

        protected override void OnInitialise()
        {
            base.OnInitialise();
            _btnResetItem = base.BindButton("BtnResetItem", OnResetItem);
            _textResetItem = transform.FindDeepChildComponent<Text>("Title", true);
            Instance_OnResetItemStateChanged(ResetItemManager.Instance.CanResetItem);
            // ShowSplit reads this image, so it must be called after initialisation.
            _split = transform.FindDeepChildComponent<Image>("Split", true);
            if (languageHelper != null)
            {
                languageHelper.MultiLanguageKey = "";
                languageHelper.SimplifiedChineseContent = "";
            }
            SetLanguage();
        }

        public void ShowSplit(bool active)
        {
            _split.gameObject.SetActive(active);
        }

        void OnResetItem()
        {
            ResetItemManager.Instance.ResetSeletedItemsPosition();
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            // Applies the current state first, since changes made while the bar was disabled were
            // never received.
            ChangeResetItemMenuBarState(ResetItemManager.Instance.CanResetItem);
            ResetItemManager.Instance.OnResetItemStateChanged += Instance_OnResetItemStateChanged;
        }

        void Instance_OnResetItemStateChanged(bool canUse)
        {
            ChangeResetItemMenuBarState(canUse);
        }

        private void ChangeResetItemMenuBarState(bool active)
        {
            if (_btnResetItem != null)
            {
                _btnResetItem.interactable = active;
            }
            if (_textResetItem != null)
            {
                // White text when reset is available and grey when not, with the button's
                // interactable flag matching.
                _textResetItem.color = active ? new Color32(255, 255, 255, 255) : new Color32(125, 125, 125, 255);
            }
        }

        protected override void OnDisable()
        {
            base.OnDisable();
            ResetItemManager.Instance.OnResetItemStateChanged -= Instance_OnResetItemStateChanged;
        }

        protected override void SetLanguage()
        {
            base.SetLanguage();
            // The hover tip text is fixed and not taken from the language table.
            MouseHoverTip.AddMouseHoverTip(gameObject, "复位(Ctrl+Alt+R)", TextAnchor.MiddleLeft, true);
        }
    }
}
