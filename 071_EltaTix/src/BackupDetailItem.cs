/*
 * Represents one row of a backup detail list, bound to a scene object passed to the constructor.
 * The constructor finds the row's text and tip children and loads two background sprites.
 * SetBackupModel shows a backup's name and time, and Selected and UnSelected swap the row's
 * background sprite. SetupHoverEvent shows a tip panel with the full file name while the pointer
 * is over the name text.
 */
using SylaTec;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace EltaTix
{
    public class BackupDetailItem
    {
        public Text txtFileTime;
        public Text txtFileName;
        public Text txtTipName;

        public BackupModel currentModel;

        private Transform transformItem;

        private Transform tfTip;

        private Sprite bgSelected; //item的选中框

        private Sprite bgNoSelect; //item的非选中框

        /// <summary>
        /// Child lookups are by fixed path, so a missing child makes Find return null and the
        /// chained GetComponent call throws. The background sprites get the
        /// ScreenResolutionHelper.AddDirExtension suffix so that each screen scale loads its own
        /// image.
        /// </summary>
        public BackupDetailItem(Transform transform)
        {
            tfTip = transform.Find("TipPanel");
            this.txtTipName = transform.Find("TipPanel/Text").GetComponent<Text>();
            this.txtFileName = transform.Find("TextFileName").GetComponent<Text>();
            this.txtFileName?.gameObject.AddComponent<NonBreakingSpaceTextComponent>();
            this.txtFileTime = transform.Find("TextTime").GetComponent<Text>();
            tfTip?.gameObject.AddComponent<NonBreakingSpaceTextComponent>();
            this.transformItem = transform;
            bgNoSelect = RCUtil.LoadAsset<Sprite>("/ThirdPlugins/3DPPTEditor/dlgautobackup.ab", "bp_detail_item_bg" + ScreenResolutionHelper.AddDirExtension + ".png");
            bgSelected = RCUtil.LoadAsset<Sprite>("/ThirdPlugins/3DPPTEditor/dlgautobackup.ab", "bp_detail_item_selected" + ScreenResolutionHelper.AddDirExtension + ".png");

        }

        public void SetBackupModel(BackupModel model)
        {
            // The model is kept so other code can read which backup the row shows.
            this.currentModel = model;
            if (txtFileName)
            {
                txtFileName.text = model.fileName;
                int ratio = ScreenResolutionHelper.ScaleRatio;
                // The limit scales with the screen ratio: ratio 1 passes 180, and ratio 2 passes
                // 360.
                txtFileName.SetTextWithEllipsis(180 * ratio, null, "...");
            }

            if (txtFileTime)
            {
                txtFileTime.text = model.backupTime;
            }
        }

        public void Selected()
        {
            if (transformItem)
            {
                // Both selection methods change the Image on the row root, so the sprites loaded
                // in the constructor must fit that Image.
                Image imgItem = transformItem.GetComponent<Image>();
                if (imgItem)
                {
                    imgItem.sprite = bgSelected;
                }
            }
        }

        public void UnSelected()
        {
            if (transformItem)
            {
                Image imgItem = transformItem.GetComponent<Image>();
                if (imgItem)
                {
                    imgItem.sprite = bgNoSelect;
                }
            }
        }


        public void SetupHoverEvent(BackupModel model)
        {
            // The handlers capture the model passed here rather than reading currentModel, so a
            // later SetBackupModel call does not change the tip text until this is called again.
            UIEventListen.Get(txtFileName?.gameObject).onEnter = (PointerEventData data) =>
            {
                txtTipName.text = model.fileName;
                tfTip?.gameObject.SetActive(true);
            };
            UIEventListen.Get(txtFileName?.gameObject).onExit = (PointerEventData data) =>
            {
                tfTip?.gameObject.SetActive(false);
            };
        }
    }
}
