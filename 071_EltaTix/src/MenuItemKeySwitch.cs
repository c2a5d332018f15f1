/*
 * Builds a context-menu entry that hands the given FileInstance to an external program. Create
 * fits the localized label into its width, truncating it with an ellipsis when needed. It then
 * sizes the whole item to the text, stores that width in PreferredWidht and adds a hover tip. A
 * click resolves the file path, makes the file current in FileManager and launches the first
 * installed program found. Toasts are shown around the launch, and the window is minimized two
 * seconds after a successful start.
 */
using GalroRo;
using PriviZo.PPTFile;
using System;
using System.IO;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

namespace EltaTix
{
    class MenuItemKeySwitch : MenuItem
    {
        /// <summary>
        /// The file to open on click. When it is null, OpenFile does nothing.
        /// </summary>
        private FileInstance file = null;

        public MenuItemKeySwitch(FileInstance file) : base()
        {
            this.file = file;
        }

        public override GameObject Create()
        {
            base.Create();
            obj = LoadABResource(System.IO.Path.Combine(Application.streamingAssetsPath, "ThirdPlugins/3DPPTEditor/contextmenuitem.ab"), "ContextMenuItemPrefabWithoutChildMenu");

            if (obj != null)
            {
                //重新设置宽度
                RectTransform rt = obj.transform as RectTransform;

                BG = obj.transform.Find("BG").GetComponent<Image>();

                Name = obj.transform.Find("Container/Name").GetComponent<Text>();

                //先让name设置宽高为Auto,之后再算名字宽度
                try
                {
                    //将文件名多语言应用在此，而不是在外部，所以只是这里用了自算宽度的功能，以前的比较差，在自动化语言情况下会映响布局
                    Name.text = MultiLanguage.MultiLanguageManager.Instance.GetStringByID("FileTab_UseOtherOpen");
                    // Forces a layout pass so rect.width and preferredWidth reflect the new text
                    // before the fit check.
                    LayoutRebuilder.ForceRebuildLayoutImmediate(Name.transform as RectTransform);
                    bool isOver = true;
                    TextGenerationSettings tempSettings = Name.GetGenerationSettings(Vector2.zero);
                    TextGenerator textGenerator = new TextGenerator();
                    float dotWidth = textGenerator.GetPreferredWidth("...", tempSettings);

                    // Each pass cuts the text to the share of characters that fits with room for
                    // the dots. With rect width 100, preferredWidth 140, dotWidth 10 and 20
                    // characters: 100/150*20-1 = 12.3, so Remove(12) keeps 12 characters. Layout
                    // is rebuilt and the check repeats. If an index comes out negative, Remove
                    // throws, and the empty catch leaves the label as trimmed so far.
                    while (Name.preferredWidth + dotWidth > Name.rectTransform.rect.width)
                    {
                        Name.text = Name.text.Remove((int)(Name.rectTransform.rect.width / (Name.preferredWidth + dotWidth) * Name.text.Length - 1));
                        isOver = false;
                        LayoutRebuilder.ForceRebuildLayoutImmediate(Name.transform as RectTransform);
                    }
                    // isOver is false only after at least one cut, so the ellipsis is added only
                    // to trimmed text.
                    if (!isOver)
                    {
                        Name.text += "...";
                    }
                }
                catch (Exception)
                {

                }

                Icon = obj.transform.Find("Container/Icon").GetComponent<Image>();
                Icon.sprite = LoadAbresourceForSprite(Path.Combine(Application.streamingAssetsPath, "ThirdPlugins/3DPPTEditor/contextmenuitem.ab"), "MenuItem_KeySwitch");

                //加上提示
                var tipComp = obj.gameObject.AddComponent<KeySwitchEntryHoverTip>();
                // With anchored x 40, preferred width 120 and icon width 24, this gives 40 + 120 +
                // 12 = 172. That value sets both the item's width and PreferredWidht.
                float currentWidth = Name.rectTransform.anchoredPosition.x + Name.preferredWidth + Icon.rectTransform.sizeDelta.x / 2;//文本到起始点(背景的左边界)的长度 + 文本的长度 + (Icon宽度的一半)  -> 文本结束点到右边界的距离
                rt.sizeDelta = new Vector2(currentWidth, rt.sizeDelta.y);
                PreferredWidht = currentWidth;
            }
            return obj;
        }

        protected override void DoDown()
        {
            base.DoDown();
        }

        protected override void DoClick()
        {
            base.DoClick();
            OpenFile();
        }

        private void OpenFile()
        {
            //打开该ppt文件
            if (file != null)
            {
                string filePath = file.FilePath;
                // Falls back to the path kept in PPTFileRecord only when the file's own path is
                // empty and the record contains the file.
                if (filePath == string.Empty && PPTFileRecord.Instance.Contains(file))
                {
                    filePath = PPTFileRecord.Instance.GetFilePath(file);
                }
                // The file is made current before any program check, so it stays current even when
                // no program is found or the launch fails.
                FileManager.Instance.SwitchCurrentFile(file);
                FileInfo fileInfo = new FileInfo(filePath);
                if (fileInfo == null)
                {
                    LogHelper.Log("OpenFile-Path:" + filePath);
                    return;
                }
                // IsInstallWps is checked first, so when both checks would pass, the path from
                // GetWPPByRegister is used.
                if (ProcessTool.IsInstallWps())
                {
                    string regemstr = ProcessTool.GetWPPByRegister();
                    StartProcessByToast(regemstr, filePath);
                }
                else if (ProcessTool.IsInstallMSPPT())
                {
                    string MSPPTstr = ProcessTool.GetInstallMSPPT();
                    StartProcessByToast(MSPPTstr, filePath);
                }
                else
                {
                    DlgToast.ShowToast(MultiLanguage.MultiLanguageManager.Instance.GetStringByID("FileTab_KeySwitchWithoutSoftTip"));
                }
            }
        }

        private void StartProcessByToast(string exeName, string path)
        {
            // The start toast shows before the launch. A false return from StartProcess is
            // followed by the failure toast.
            DlgToast.ShowToast(MultiLanguage.MultiLanguageManager.Instance.GetStringByID("FileTab_KeySwitchStartToast"));
            bool isSuccess = ProcessTool.StartProcess(exeName, path);
            if (!isSuccess)
            {
                DlgToast.ShowToast(MultiLanguage.MultiLanguageManager.Instance.GetStringByID("FileTab_KeySwitchSoftExceptionTip"));
            }
            else
            {
                // After a successful start, a two-second UniRx timer minimizes the window through
                // WindowController. The subscription is not stored, so nothing here cancels it.
                Observable.Timer(TimeSpan.FromSeconds(2)).Subscribe(_ =>
                  {
                      WindowController.Instance.ShowWnd(WStyle.MINISIZE);
                  });
            }
        }
    }
}
