/*
 * Lets the user pick a mark image for one file or clear it. SetFile stores the target file, and
 * OnEnter wires up the cancel button and every toggle under the mark grid. Choosing a toggle sends
 * the sprite of that toggle's "Image" child to FileMarkHelper as the file's mark and closes the
 * dialog. Cancel clears the mark instead. Both actions change a file only when SetFile was called
 * first.
 */
using GalroRo;
using SylaTec;
using PriviZo.PPTFile;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace EltaTix
{
    [UIResInfo(ResPath = "ThirdPlugins/3DPPTEditor/DlgFileMark.ab")]
    class DlgFileMark : DlgModelBase
    {
        private FileInstance file;
        private Button btnCancelMark;
        private ToggleGroup groupMarkGrid;

        protected override void OnEnter()
        {
            base.OnEnter();
            IsAutoClose = true;

            // 关闭
            btnCancelMark = transform.Find("Background/Container/BtnCancelMark").GetComponent<Button>();
            btnCancelMark.onClick.AddListener(OnBtnCancelMarkClick);

            // 标记图片
            groupMarkGrid = transform.Find("Background/Container/MarkGrid").GetComponent<ToggleGroup>();
            // Children without a Toggle component are skipped, so the grid may also hold other
            // objects.
            int nChild = groupMarkGrid.transform.childCount;
            for (int i = 0; i < nChild; i++)
            {
                Toggle tog = groupMarkGrid.transform.GetChild(i).GetComponent<Toggle>();
                if (tog != null)
                {
                    tog.onValueChanged.AddListener(OnMarkToggleValueChanged);
                }
            }
        }

        protected override void OnExit()
        {
            base.OnExit();
        }

        private void OnBtnCancelMarkClick()
        {
            if (file != null)
            {
                FileMarkHelper.Instance.ClearFileMark(file);
            }
            UIManager.Instance.Close(this);
        }

        private void OnMarkToggleValueChanged(bool isOn)
        {
            // A switch inside a toggle group fires twice: off for the old toggle and on for the
            // new one. Only the on call is handled.
            if (isOn)
            {
                // With no file set, nothing is marked and the dialog stays open.
                if (file != null)
                {
                    // 选中的标记
                    var toggles = groupMarkGrid.ActiveToggles();
                    foreach (var tog in toggles)
                    {
                        if (tog.isOn)
                        {
                            Transform img = tog.transform.Find("Image");
                            if (img != null)
                            {
                                Image imgCom = img.GetComponent<Image>();
                                if (imgCom != null)
                                {
                                    FileMarkHelper.Instance.SetFileMark(file, imgCom.sprite);
                                }
                            }
                            break;
                        }
                    }
                    // 关闭
                    UIManager.Instance.Close(this);
                }
            }
        }

        /// <summary>
        /// Must be called before the user picks or cancels; otherwise neither action touches any
        /// file.
        /// </summary>
        public void SetFile(FileInstance file)
        {
            this.file = file;
        }

    }
}
