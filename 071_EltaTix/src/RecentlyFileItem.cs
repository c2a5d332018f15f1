/*
 * Drives one row of a recent-files list in the Unity UI. Init fills the fields the other methods
 * read, so it runs first: it finds child objects by name, loads the hover and default-icon sprites
 * and hides the row's buttons. SetHistoryFileInfo binds a RecentlyFileInfo to the row (name,
 * folder, relative time, icon and thumbnail). It also picks which buttons show from IsPinned,
 * IsReachable and RecentlyFileManager's backup check. SetupHoverEvent attaches enter and exit
 * handlers that place the path tip or a button tip near the pointer, highlight the row and undo
 * all of it on exit. isSetTop and isFailure are shared between these paths, and the pin buttons
 * only flip isSetTop.
 */
using Autofac;
using Microsoft.Win32.SafeHandles;
using SylaTec;
using System;
using System.IO;
using UniRx;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace EltaTix
{
    /// <summary>
    /// 最近打开文件列表组件
    /// </summary>
    public class RecentlyFileItem : MonoBehaviour
    {
        /// <summary>
        /// 置顶按钮
        /// </summary>
        public Button btnTop;
        /// <summary>
        /// 取消置顶按钮
        /// </summary>
        public Button btnNoTop;

        /// <summary>
        /// 删除
        /// </summary>
        public Button btnDelete;
        /// <summary>
        /// 恢复
        /// </summary>
        public Button btnRestore;
        /// <summary>
        /// 失效后的删除按钮
        /// </summary>
        public Button btnFailureDel;
        /// <summary>
        /// 文本提示文字
        /// </summary>
        private Text txtTip;

        /// <summary>
        /// 文件失效文字
        /// </summary>
        private Text txtFailureTip;
        /// <summary>
        /// 按钮提示文字
        /// </summary>
        private Text txtBtnTip;
        /// <summary>
        /// 文件名
        /// </summary>
        public Text txtFileName;
        /// <summary>
        /// 文件路径
        /// </summary>
        public Text txtFilePath;
        /// <summary>
        /// 文件修改时间
        /// </summary>
        public Text txtFileTime;
        /// <summary>
        /// 封面图
        /// </summary>
        public RawImage imageHome;
        /// <summary>
        /// 文件icon图
        /// </summary>
        public RawImage imageIcon;

        /// <summary>
        /// 文件项
        /// </summary>
        public Image imageItem;
        /// <summary>
        /// icon图大小
        /// </summary>
        private Vector2 iconView = new Vector2(24, 24);
        /// <summary>
        /// 封面图大小
        /// </summary>
        private Vector2 imageView = new Vector2(82, 44);
        /// <summary>
        /// 是否是置顶文件
        /// </summary>
        public bool isSetTop = false;

        /// <summary>
        /// 是否是失效文件
        /// </summary>
        public bool isFailure = false;
        /// <summary>
        /// 文件信息数据
        /// </summary>
        public RecentlyFileInfo currentFileInfo;

        /// <summary>
        /// 提示框
        /// </summary>
        private Transform tipPanel;
        /// <summary>
        /// 按钮提示框
        /// </summary>
        private Transform tipBtnPanel;

        /// <summary>
        /// 提示框高度
        /// </summary>
        private float tipHeight = 0;

        /// <summary>
        /// 提示框高亮图
        /// </summary>
        private Sprite itemHov;

        /// <summary>
        /// 文件icon默认图
        /// </summary>
        private Sprite iconDefault;

        /// <summary>
        /// Each child is found by a fixed path under this row. Transform.Find returns null for a
        /// missing child, and calling GetComponent on that null throws, so the prefab must contain
        /// every named child. All action buttons start hidden until data or hover shows them.
        /// </summary>
        public void Init()
        {
           
            imageItem = transform.GetComponent<Image>();
            //文件名
            txtFileName = transform.Find("FileName").GetComponent<Text>();
            txtFileName?.gameObject.AddComponent<NonBreakingSpaceTextComponent>();
            //文件路径
            txtFilePath = transform.Find("FilePath").GetComponent<Text>();
            txtFilePath?.gameObject.AddComponent<NonBreakingSpaceTextComponent>();
            //文件修改时间
            txtFileTime = transform.Find("FileTime").GetComponent<Text>();
            //文本提示框
            txtTip = transform.Find("TipPanel/Text").GetComponent<Text>();
            txtFailureTip = transform.Find("TipPanel/FailureText").GetComponent<Text>();
            txtFailureTip?.gameObject.SetActive(false);
            //按钮提示框
            txtBtnTip = transform.Find("TipBtnPanel/Text").GetComponent<Text>();

            //文件封面图
            imageHome = transform.Find("HomeImage").GetComponent<RawImage>();
            //文件icon图
            imageIcon = transform.Find("FileIcon").GetComponent<RawImage>();


            //置顶按钮
            btnTop = transform.Find("BtnTop").GetComponent<Button>();
            // The pin and unpin buttons only change isSetTop; nothing here changes any button's
            // visibility on click.
            btnTop?.onClick.AddListener(OnBtnSetTopClick);
            btnTop?.gameObject.SetActive(false);
            //取消置顶按钮
            btnNoTop = transform.Find("BtnNoTop").GetComponent<Button>();
            btnNoTop?.onClick.AddListener(OnBtnSetNoTopClick);
            btnNoTop?.gameObject.SetActive(false);
            //删除按钮
            btnDelete = transform.Find("BtnDelete").GetComponent<Button>();
            btnDelete?.gameObject.SetActive(false);
            //恢复按钮
            btnRestore = transform.Find("BtnRestore").GetComponent<Button>();
            btnRestore?.onClick.AddListener(OnBtnSetNoTopClick);
            btnRestore?.gameObject.SetActive(false);
            //失效按钮
            btnFailureDel = transform.Find("BtnFailureDel").GetComponent<Button>();
            btnFailureDel?.gameObject.SetActive(false);

            tipPanel = transform.Find("TipPanel");
            tipBtnPanel = transform.Find("TipBtnPanel");
            txtTip?.gameObject.AddComponent<NonBreakingSpaceTextComponent>();

            if (imageItem)
            {
                // The background starts fully transparent; the row's enter handler makes it opaque
                // with the hover sprite, and exit sets alpha back to 0.
                imageItem.color = new Color32(255, 255, 255, 0);
            }
            // Both sprites come from the same asset bundle, with
            // ScreenResolutionHelper.AddDirExtension inserted before .png, so the file name varies
            // with that helper's value.
            itemHov = RCUtil.LoadAsset<Sprite>("/ThirdPlugins/3DPPTEditor/dlgrecentlyfile.ab", "rf_item_hov" + ScreenResolutionHelper.AddDirExtension + ".png");

            iconDefault = RCUtil.LoadAsset<Sprite>("/ThirdPlugins/3DPPTEditor/dlgrecentlyfile.ab", "rf_default" + ScreenResolutionHelper.AddDirExtension + ".png");

            // tipHeight keeps the button tip panel's height as measured in Init. The row's enter
            // handler later adds the failure text's height to it when resizing the path tip for an
            // unreachable file.
            if (tipBtnPanel != null)
            {
                var rectTrans = tipBtnPanel as RectTransform;
                tipHeight = rectTrans.rect.height;
            }

            txtFailureTip.text = MultiLanguageDef.DlgRecentlyFile_InvailFile;
        }
        /// <summary>
        /// 点击取消置顶
        /// </summary>
        private void OnBtnSetNoTopClick()
        {
            isSetTop = false;
        }
        /// <summary>
        /// 置顶按钮点击事件
        /// </summary>
        private void OnBtnSetTopClick()
        {
            isSetTop = true;
        }
        /// <summary>
        /// 悬浮事件
        /// </summary>
        public void SetupHoverEvent(RecentlyFileInfo recentFile)
        {
            // The row and five buttons each get onEnter and onExit assigned rather than added. A
            // later call on the same listeners therefore replaces these handlers and binds the new
            // recentFile.
            ShowPanelTip(this.transform, recentFile);
            ShowBtnTip(btnDelete.transform, MultiLanguageDef.DlgRecentlyFile_FromListDelete);
            ShowBtnTip(btnFailureDel.transform, MultiLanguageDef.DlgRecentlyFile_FromListDelete);
            ShowBtnTip(btnRestore.transform, MultiLanguageDef.DlgRecentlyFile_RestoreFile);
            ShowBtnTip(btnTop.transform, MultiLanguageDef.DlgRecentlyFile_FixedList);
            ShowBtnTip(btnNoTop.transform, MultiLanguageDef.DlgRecentlyFile_CancleFixed);
        }

        private void SetUIInteractable(bool interactable)
        {
            // Passing true applies grey text (180) and semi-transparent images (alpha 120), while
            // false gives the darker text colours and opaque images. SetHistoryFileInfo passes
            // !isFailure, so a row whose IsReachable is false gets the grey style.
            if (interactable)
            {
                var defaultColor = new Color32(180, 180, 180, 255);
                txtFileName.color = defaultColor;
                txtFilePath.color = defaultColor;
                txtFileTime.color = defaultColor;
                imageHome.color = new Color32(255, 255, 255, 120);
                imageIcon.color = new Color32(255, 255, 255, 120);
            }
            else
            {
                txtFileName.color = new Color32(73, 90, 106, 255);
                txtFilePath.color = new Color32(159, 161, 163, 255);
                txtFileTime.color = new Color32(159, 161, 163, 255);
                imageHome.color = new Color32(255, 255, 255, 255);
                imageIcon.color = new Color32(255, 255, 255, 255);
            }
        }

        /// <summary>
        /// 设置历史记录文件信息
        /// </summary>
        /// <param name="recentFile"></param>
        public void SetHistoryFileInfo(RecentlyFileInfo recentFile)
        {
            
            // The name also goes into txtTip here, but the row's enter handler overwrites that
            // with the full path.
            currentFileInfo = recentFile;
            if (txtFileName)
            {
                txtFileName.text = recentFile.Name;
                // The width limit scales with ScaleRatio: ratio 1 gives 208, ratio 2 gives 416.
                int ratio = ScreenResolutionHelper.ScaleRatio;
                txtFileName.SetTextWithMiddle(208*ratio);
                
                

                if (txtTip != null)
                {
                    txtTip.text = recentFile.Name;
                }

                
            }


            if (txtFilePath)
            {
                // Only the folder is shown; for example, a FilePath of C:\Docs\deck.pptx displays
                // C:\Docs.
                txtFilePath.text = Path.GetDirectoryName(recentFile.FilePath);
                int ratio = ScreenResolutionHelper.ScaleRatio;
                txtFilePath.SetTextWithEllipsis(208 * ratio);
            }
            // isFailure copies IsReachable, so true means reachable. The restore and
            // failure-delete buttons show only when it is false, and the unpin button only when
            // the file is pinned.
            isSetTop = recentFile.IsPinned;
            isFailure = recentFile.IsReachable;
            //根据置顶状态设置取消置顶按钮
            btnNoTop?.gameObject.SetActive(isSetTop);
            //根据失效状态设置还原按钮
            btnRestore?.gameObject.SetActive(!isFailure);
            //设置失效后删除按钮
            btnFailureDel?.gameObject.SetActive(!isFailure);
            //如果是原文件，且备份文件不存在的，不显示还原按钮
            if (!isFailure && btnRestore != null)
            {
                // For an unreachable file, restore still stays hidden unless RecentlyFileManager,
                // resolved from the Autofac container, reports a backup for this FileId.
                var manager = DependencyInjection.Container.Resolve<RecentlyFileManager>();
                if (!manager.IsBackup(recentFile.FileId))
                {
                    btnRestore?.gameObject.SetActive(false);
                }
            }

            SetUIInteractable(!isFailure);

            // The FileInfo constructor throws for a null or empty FileIconPath, and this call has
            // no try, so the record needs a non-empty icon path. A path to a missing file falls
            // back to the default sprite.
            FileInfo favIcon = new FileInfo(recentFile.FileIconPath);

            if (!favIcon.Exists)
            {

                LoadDefaultIcon();

            }
            else
            {
                SetIconTexture(recentFile.FileIconPath);
            }

            // A missing thumbnail keeps whatever texture imageHome already had, since
            // SetHomeImageTexture just returns.
            SetHomeImageTexture(recentFile.ThumbnailFilePath);

            // The time becomes a string here and is parsed back in ShowTime with
            // Convert.ToDateTime, both using the current culture.
            ShowTime(recentFile.LastModifiedTime.ToString());
        }
        /// <summary>
        /// 设置文件封面图
        /// </summary>
        /// <param name="path"></param>
        public void SetHomeImageTexture(string path)
        {
            // Any exception from the path check or FileIOHelper.GetTexture is caught and logged
            // with the path, leaving the image unchanged.
            try
            {
                FileInfo fileInfo = new FileInfo(path);
                if (!fileInfo.Exists)
                {// 如果文件不存在，则直接返回
                    return;
                }
                Texture2D t2d = FileIOHelper.GetTexture(path);
                if (t2d != null && imageHome != null)
                {
                    var rectTrans = imageHome.GetComponent<RectTransform>();
                    int ratio = ScreenResolutionHelper.ScaleRatio;
                    // The size comes from RCUtil.ContentSizeCover, given the texture's pixel size
                    // and the 82×44 frame times ScaleRatio (164×88 at ratio 2).
                    rectTrans.sizeDelta = RCUtil.ContentSizeCover(new Vector2(t2d.width, t2d.height), imageView * ratio);
                    imageHome.texture = t2d;
                }
            }
            catch (Exception e)
            {

                Debug.LogError("image is error : " + path);
            }

        }
        /// <summary>
        /// 隐藏全部提示
        /// </summary>
        public void HideTips()
        {
            // Hides the tips and the hover-only buttons. btnNoTop and btnRestore are left as
            // SetHistoryFileInfo set them, since they follow the record rather than the pointer.
            txtFailureTip?.gameObject.SetActive(false);
            tipBtnPanel?.gameObject.SetActive(false);
            tipPanel?.gameObject.SetActive(false);
            btnTop?.gameObject.SetActive(false);
            btnDelete?.gameObject.SetActive(false);
            btnFailureDel?.gameObject.SetActive(false);
        }
        /// <summary>
        /// 加载默认icon图
        /// </summary>
        private void LoadDefaultIcon()
        {
            try
            {
                // If the default sprite did not load in Init, this returns silently and the icon
                // keeps its earlier texture.
                if (iconDefault == null)
                {
                    return;
                }
                Texture2D t2d = iconDefault.texture;
                if (t2d != null && imageIcon != null)
                {
                    var rectTrans = imageIcon.GetComponent<RectTransform>();
                    int ratio = ScreenResolutionHelper.ScaleRatio;
                    // The default icon is sized the same way as file icons, against the 24×24
                    // frame times ScaleRatio.
                    rectTrans.sizeDelta = RCUtil.ContentSizeCover(new Vector2(t2d.width, t2d.height), iconView * ratio);
                    imageIcon.texture = t2d;
                }
            }
            catch (Exception e)
            {

                Debug.LogError("LoadDefaultIcon is error : " + e.ToString());
            }

        }

        /// <summary>
        /// 设置文件icon图
        /// </summary>
        /// <param name="path"></param>
        public void SetIconTexture( string path)
        {
            try
            {
                // Same steps as SetHomeImageTexture, but for imageIcon and the 24×24 frame.
                FileInfo fileInfo = new FileInfo(path);
                if (!fileInfo.Exists)
                {// 如果文件不存在，则直接返回
                    return;
                }
                Texture2D t2d = FileIOHelper.GetTexture(path);
                if (t2d != null && imageIcon != null)
                {
                    var rectTrans = imageIcon.GetComponent<RectTransform>();
                    int ratio = ScreenResolutionHelper.ScaleRatio;
                    rectTrans.sizeDelta = RCUtil.ContentSizeCover(new Vector2(t2d.width, t2d.height), iconView * ratio);
                    imageIcon.texture = t2d;
                }
            }
            catch (Exception e)
            {

                Debug.LogError("icon is error : " + path);
            }

        }
        private void ShowBtnTip(Transform target, string content)
        {
            // On enter the button tip moves near the pointer. x is the rounded mouse x minus 82,
            // and y is the top of the button's rect (rect.y + height) minus 42. For a rect with y
            // −20 and height 40, that gives −22.
            UIEventListen.Get(target?.gameObject).onEnter = data =>
            {
                // No tip is shown while a DlgRecenetlyFileRightButton dialog exists.
                DlgRecenetlyFileRightButton dlgFile = UIManager.Instance.GetExistDlg<DlgRecenetlyFileRightButton>();
                if (dlgFile != null)
                {
                    return;
                }

                // target must be a RectTransform; otherwise the cast yields null and reading rect
                // throws.
                var rectTrans = target as RectTransform;
                // 强制更新布局
                LayoutRebuilder.ForceRebuildLayoutImmediate(rectTrans);
                var widthRe = rectTrans.rect.width;
                var height = rectTrans.rect.height;
                var positionW = Input.mousePosition;
                var itransform = tipBtnPanel as RectTransform;
                positionW.x = Mathf.RoundToInt(positionW.x) - 82;
                positionW.y = rectTrans.rect.y + height - 42;
                itransform.anchoredPosition3D = positionW;
                // 显示文本
                txtBtnTip.text = content;
                // Hiding the path tip keeps only one tip visible when the pointer moves from the
                // row onto a button.
                if (tipPanel != null && tipPanel.gameObject != null)
                {// 关闭上面的标签
                    tipPanel?.gameObject.SetActive(false);
                }
                // 打开自己的标签
                tipBtnPanel?.gameObject.SetActive(true);

            };
            // Exit hides only the button tip; the path tip stays hidden until the row's enter
            // handler runs again.
            UIEventListen.Get(target?.gameObject).onExit = data =>
            {
                tipBtnPanel?.gameObject.SetActive(false);
            };
        }
        private void ShowPanelTip(Transform target, RecentlyFileInfo recentFile)
        {
            // recentFile is captured by this closure, so the tip shows the record passed to
            // SetupHoverEvent, not currentFileInfo.
            UIEventListen.Get(target?.gameObject).onEnter = data =>
            {
                DlgRecenetlyFileRightButton dlgFile = UIManager.Instance.GetExistDlg<DlgRecenetlyFileRightButton>();
                if (dlgFile != null)
                {
                    return;
                }
                string url = recentFile.FilePath;
                var rectTrans = target as RectTransform;
                // 强制更新布局
                LayoutRebuilder.ForceRebuildLayoutImmediate(rectTrans);
                var widthRe = rectTrans.rect.width;
                var height = rectTrans.rect.height;
                var position = Input.mousePosition;
                var itransform = tipPanel as RectTransform;
                // Same placement rule as the button tips, with offsets of 100 and 80.
                position.x = Mathf.RoundToInt(position.x) - 100;
                position.y = rectTrans.rect.y + height - 80;
                itransform.anchoredPosition = position;
                if (imageItem)
                {
                    imageItem.color = new Color32(255, 255, 255, 255);

                    imageItem.sprite = itemHov;
                }
                //是否是失效文件
                isFailure = recentFile.IsReachable;

                // The pin button shows only for a reachable, unpinned file; the delete button
                // shows for any reachable file.
                if (isFailure)
                {
                    //置顶按钮
                    btnTop?.gameObject.SetActive(!isSetTop);
                }
                //删除按钮
                btnDelete?.gameObject.SetActive(isFailure);

                txtTip.text = url;
                // The path is fitted to a fixed 600, unlike the row texts, which scale with
                // ScaleRatio.
                txtTip.SetTextWithMiddle(600);
                tipPanel?.gameObject.SetActive(true);

                // For an unreachable file, the tip height becomes tipHeight plus the failure
                // text's height; for example, 40 + 20 = 60.
                if (!recentFile.IsReachable)
                {
                    //失效文件显示
                    txtFailureTip?.gameObject.SetActive(true);
                    var rectFailTrans = txtFailureTip.transform as RectTransform;
                    //失效文件要调整tip框高度
                    itransform.sizeDelta = new Vector2(itransform.rect.width, tipHeight + rectFailTrans.rect.height);

                }
                // 5秒钟后自动关闭,防止触发鼠标转出事件无法关闭提示。
                try
                {
                    // Each enter starts its own five-second timer, which hides only tipPanel. The
                    // catch logs any exception raised while setting it up.
                    Observable.Timer(TimeSpan.FromSeconds(5)).Subscribe(_ =>
                        {
                            if (tipPanel != null && tipPanel.gameObject != null)
                            {
                                tipPanel?.gameObject.SetActive(false);
                            }
                        }
                    );
                }
                catch (Exception e)
                {
                    Debug.LogError(e.ToString());
                }
            };
            // Exit hides the tips, the pin and delete buttons and the failure text. It also makes
            // the background transparent again while leaving the hover sprite assigned.
            UIEventListen.Get(target?.gameObject).onExit = data =>
            {
                tipPanel?.gameObject.SetActive(false);
                btnTop?.gameObject.SetActive(false);
                btnDelete?.gameObject.SetActive(false);
                txtFailureTip?.gameObject.SetActive(false);
                tipBtnPanel?.gameObject.SetActive(false);
                if (imageItem)
                {
                    imageItem.color = new Color32(255, 255, 255, 0);
                }
            };
        }
        /// <summary>
        /// 格式化时间格式
        /// </summary>
        private void ShowTime(string datetime)
        {
            // Nothing changes when the text component is missing or the string is empty.
            if (!(txtFileTime) || String.IsNullOrEmpty(datetime))
            {
                return;
            }

            txtFileTime.text = datetime;

            // Convert.ToDateTime throws FormatException on an unparsable string, and nothing here
            // catches it.
            DateTime modifiedTime  = Convert.ToDateTime(datetime);

            string modifiedDateString = modifiedTime.ToString("MM-dd HH:mm");
            // Only dates are compared, so the time of day never changes the bucket. For example,
            // yesterday at 14:05 shows the OneDayBefore text followed by 14:05, while anything
            // older than two days keeps the MM-dd HH:mm form.
            if (DateTime.Now.Date == modifiedTime.Date)
            {
                modifiedDateString = modifiedTime.ToString("HH:mm");
                txtFileTime.text = MultiLanguageDef.DlgRecentlyFile_Today + " " + modifiedDateString;
            }
            else if (DateTime.Now.Date.AddDays(-1) == modifiedTime.Date)
            {
                modifiedDateString = modifiedTime.ToString("HH:mm");
                txtFileTime.text = MultiLanguageDef.DlgRecentlyFile_OneDayBefore + " " + modifiedDateString;
            }
            else if (DateTime.Now.Date.AddDays(-2) == modifiedTime.Date)
            {
                modifiedDateString = modifiedTime.ToString("HH:mm");
                txtFileTime.text = MultiLanguageDef.DlgRecentlyFile_TwoDayBefore + " " + modifiedDateString;
            }
            else
            {
                txtFileTime.text = modifiedDateString;
            }
            // The time text is cut to a fixed 80, not scaled by ScaleRatio.
            txtFileTime.SetTextWithEllipsis(80);
        }

    }
}
