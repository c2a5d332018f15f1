/*
 * Represents one row of the backup list, bound to a scene object. The constructor resolves the
 * row's child nodes, loads its sprites, hides the row background and the Today badge, and
 * subscribes to language changes. SetBackupModel fills the name, size and time, and shows the
 * Today badge for backups made on the current date. Selected, UnSelected and OnSelectClick keep
 * isSelected and the check icon in step, SetupHoverEvent shows the background and name tip on
 * hover, and ZoomItem resizes the name panel.
 */
using MultiLanguage;
using SylaTec;
using System;
using System.Diagnostics;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using System.IO;
using Debug = UnityEngine.Debug;
using Application = UnityEngine.Application;

namespace EltaTix
{
    public class BackupListItem
    {
        public Button btnRestore;
        public Button btnDelete;
        public Button btnSelect;

        private Text txtFileSize;
        private Text txtFileTime;
        public Text txtFileName;
        private Text txtTip;
        private Text txtRestore;
        private Text txtDelete;
        public Text txtToday;

        private Transform todayTF;
        public Image imgItem;
        public RectTransform panelRect;

        public BackupModel currentModel;

        /// <summary>
        /// Reflects the check icon state and is only changed through the selection methods.
        /// </summary>
        public bool isSelected;

        Sprite itemSelect;
        Sprite iconSelected;
        Sprite iconNoSelect;

        private Transform transform;

        private Transform tipPanel;

        public BackupListItem(Transform transform)
        {
            this.transform = transform;
            this.imgItem = transform.GetComponent<Image>();
            this.panelRect = transform.Find("Panel").GetComponent<RectTransform>();
            this.txtFileName = transform.Find("Panel/Text").GetComponent<Text>();
            txtFileName?.gameObject.AddComponent<NonBreakingSpaceTextComponent>();
            this.txtTip = transform.Find("TipPanel/Text").GetComponent<Text>();
            this.txtFileSize = transform.Find("FileSize").GetComponent<Text>();
            this.txtFileTime = transform.Find("FileTime").GetComponent<Text>();
            this.txtToday = transform.Find("Panel/Today/Text").GetComponent<Text>();
            this.todayTF = transform.Find("Panel/Today");
            this.todayTF.gameObject.SetActive(false);
            this.btnRestore = transform.Find("BtnRestore").GetComponent<Button>();
            this.txtRestore = transform.Find("BtnRestore/Text").GetComponent<Text>();
            this.btnDelete = transform.Find("BtnDelete").GetComponent<Button>();
            this.txtDelete = transform.Find("BtnDelete/Text").GetComponent<Text>();
            this.btnSelect = transform.Find("Panel/Button").GetComponent<Button>();
            this.tipPanel = transform.Find("TipPanel");
            this.txtTip?.gameObject.AddComponent<NonBreakingSpaceTextComponent>();
            // Rows start unchecked and with a fully transparent background; hovering is what makes
            // the background visible.
            isSelected = false;
            btnSelect.onClick.AddListener(OnSelectClick);
            if (imgItem)
            {
                imgItem.color = new Color32(255, 255, 255, 0);
            }

            iconSelected = RCUtil.LoadAsset<Sprite>("/ThirdPlugins/3DPPTEditor/dlgautobackup.ab", "bp_selected" + SylaTec.ScreenResolutionHelper.AddDirExtension + ".png");
            iconNoSelect = RCUtil.LoadAsset<Sprite>("/ThirdPlugins/3DPPTEditor/dlgautobackup.ab", "bp_select_none" + ScreenResolutionHelper.AddDirExtension + ".png");
            itemSelect = RCUtil.LoadAsset<Sprite>("/ThirdPlugins/3DPPTEditor/dlgautobackup.ab", "bp_list_item_bg" + ScreenResolutionHelper.AddDirExtension + ".png");
            itemSelect = FileIOHelper.LoadAbresourceForSprite(Path.Combine(Application.streamingAssetsPath, "ThirdPlugins/3DPPTEditor/dlgautobackup.ab"), "bp_list_item_bg.png");
            // The handler removes itself the next time it fires after the row is gone.
            MultiLanguageManager.Instance.OnLanguageChanged += Instance_OnLanguageChanged;
            InitLanguage();
        }

        /// <summary>
        /// Unity's overloaded == reports a destroyed Transform as null, which is how a removed row
        /// is detected here.
        /// </summary>
        void Instance_OnLanguageChanged(object sender, EventArgs e)
        {
            if (this.transform == null)
            {
                MultiLanguageManager.Instance.OnLanguageChanged -= Instance_OnLanguageChanged;
                return;
            }
            this.InitLanguage();
        }

        /// <summary>
        /// Called once from the constructor and again on each language change, so the button and
        /// badge labels follow the current language.
        /// </summary>
        private void InitLanguage()
        {
            this.txtRestore.text = SylaTec.MultiLanguageDef.DlgAutoBackup_Restore;
            this.txtDelete.text = SylaTec.MultiLanguageDef.DlgAutoBackup_Delete;
            this.txtToday.text = SylaTec.MultiLanguageDef.DlgRecentlyFile_Today;
        }

        /// <summary>
        /// The sprite is chosen from the old value before the flag flips, so the icon ends up
        /// matching the new state: an unchecked row gets iconSelected and becomes selected.
        /// </summary>
        void OnSelectClick()
        {
            if (btnSelect)
            {
                btnSelect.image.sprite = isSelected ? iconNoSelect : iconSelected;
            }
            isSelected = !isSelected;
        }

        public void Selected()
        {
            if (btnSelect)
            {
                btnSelect.image.sprite = iconSelected;
            }
            isSelected = true;
        }

        /// <summary>
        /// Only works when ScaleRatio is at most 1; larger ratios leave the panel unchanged.
        /// Example: a 200-wide panel with diffValue 150 gives 350, which is clamped to 300. The
        /// panel is then 300 wide, the name is ellipsized at 240, and its LayoutElement prefers
        /// 250.
        /// </summary>
        public void ZoomItem(float diffValue)
        {
            if (ScreenResolutionHelper.ScaleRatio > 1)
            {
                return;
            }
            float width = this.panelRect.rect.width + diffValue;
            if (width < 120)
            {
                width = 120;
            }
            else if (width > 300)
            {
                width = 300;
            }

            this.panelRect.sizeDelta = new Vector2(width, this.panelRect.rect.height);
            // Moves the panel right by its own new width, so its position follows the size.
            this.panelRect.anchoredPosition = new Vector2(this.panelRect.sizeDelta.x, 0);
            // The full name is restored before ellipsizing so that a wider panel can show text cut
            // off earlier. This needs currentModel to be set by SetBackupModel first.
            this.txtFileName.text = currentModel.fileName;
            txtFileName.SetTextWithEllipsis((int)width -60, null, "...");

            LayoutElement layoutElement = this.txtFileName.transform.GetComponent<LayoutElement>();
            layoutElement.preferredWidth = width - 50;
        }

        public void UnSelected()
        {
            if (btnSelect)
            {
                btnSelect.image.sprite = iconNoSelect;
            }
            isSelected = false;
        }

        /// <summary>
        /// Two pairs of handlers are added. Those on the name text also show the tip with the
        /// captured model's name, and those on the row root only show or hide the background. Both
        /// kinds of exit make the background transparent again rather than changing the sprite.
        /// </summary>
        public void SetupHoverEvent(BackupModel model)
        {
            UIEventListen.Get(txtFileName?.gameObject).onEnter = (PointerEventData data) =>
            {
                txtTip.text = model.fileName;
                tipPanel?.gameObject.SetActive(true);

                if (imgItem)
                {
                    imgItem.sprite = itemSelect;
                    imgItem.color = new Color32(255, 255, 255, 255);
                }
            };
            UIEventListen.Get(txtFileName?.gameObject).onExit = (PointerEventData data) =>
            {
                tipPanel?.gameObject.SetActive(false);

                if (imgItem)
                {
                    imgItem.color = new Color32(255, 255, 255, 0);
                }
            };
            UIEventListen.Get(transform?.gameObject).onEnter = (PointerEventData data) =>
            {
                if (imgItem)
                {
                    imgItem.sprite = itemSelect;
                    imgItem.color = new Color32(255, 255, 255, 255);
                }
            };
            UIEventListen.Get(transform?.gameObject).onExit = (PointerEventData data) =>
            {
                if (imgItem)
                {
                    imgItem.color = new Color32(255, 255, 255, 0);
                }
            };
        }

        /// <summary>
        /// The name limit scales with the screen ratio, for example 250 at ratio 1 and 500 at ratio
        /// 2. The tip always gets the full name.
        /// </summary>
        public void SetBackupModel(BackupModel model)
        {
            this.currentModel = model;
            if (txtFileName)
            {
                txtFileName.text = model.fileName;
                int ratio = ScreenResolutionHelper.ScaleRatio;
                txtFileName.SetTextWithEllipsis(250 * ratio, null, "...");
                this.txtTip.text = model.fileName;
            }

            if (txtFileSize)
            {
                txtFileSize.text = model.fileSize;
            }

            string backupTime = model.backupTime;
            if (txtFileTime)
            {
                // Convert.ToDateTime parses with the current culture and throws FormatException if
                // the string is not a date, so backupTime must be in a format that culture can
                // parse.
                if (!string.IsNullOrEmpty(backupTime))
                {
                    txtFileTime.text = model.backupTime;
                    DateTime dt = Convert.ToDateTime(backupTime);
                    // Only the calendar day is compared. A backup made at 09:00 today shows the
                    // badge, and one made at 23:59 yesterday does not. For today's rows the name
                    // is ellipsized again with a limit of 280 per ratio.
                    if (DateTime.Now.Date == dt.Date)
                    {
                        todayTF.gameObject.SetActive(true);
                        int ratio2 = ScreenResolutionHelper.ScaleRatio;
                        txtFileName.SetTextWithEllipsis(280 * ratio2, null, "...");
                    }
                }
            }
        }
    }
}
