/*
 * Plays opening and closing page animations for presentation files, and keeps track of which one
 * is current. The singleton's constructor subscribes to play-switch, play-control, file, parse,
 * selection, keyboard and state-transition events. Most handlers end in PlayBeginPageAnimation or
 * PlayEndPageAnimation, which find the file's head or tail animation, hide the current page and
 * open a DlgPageAniPlay dialog with it. Everything is gated by isUsePageAnimation, and
 * currentPageAnimation is cleared whenever items are selected or added or the page changes. The
 * preview helpers keep the chosen head and tail preview items in static fields and switch their
 * Apply buttons.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Autofac;
using GalroRo;
using SylaTec;
using SylaTec.LO;
using ND3DPPTCommon;
using PriviZo.PPTPage;
using UnityEngine;
using UnityEngine.UI;
using PriviZo.PPTParse;
using DG.Tweening;
using PriviZo.PPTFile;
using PriviZo.DataProvider.BaseData;
using PriviZo.InputEvent;

namespace EltaTix
{
    /// <summary>
    /// No handler registered in the constructor is ever removed within this class, so the
    /// subscriptions last as long as the instance.
    /// </summary>
    public class PageAnimationManager
    {
        #region 单例
        private static PageAnimationManager _instance = null;
        private static object locker = new object();
        public static PageAnimationManager Instance
        {
            get
            {
                // The first null check skips the lock once the instance exists; the second, inside
                // the lock, stops two threads that both saw null from each building one. Because
                // the constructor does all the event wiring, no page animation event is handled
                // until something first reads Instance.
                if (_instance == null)
                {
                    lock (locker)
                    {
                        if (_instance == null)
                        {
                            _instance = new PageAnimationManager();
                        }
                    }
                }

                return _instance;
            }
        }
        #endregion

        #region 属性
        /// <summary>
        /// 是否使用页动画
        /// </summary>
        public bool IsUsePageAnimation
        {
            get => isUsePageAnimation;
            // The setter is private so that outside code has to go through SetIsUsePageAnimation,
            // which also clears the current animation and raises the change event.
            private set => isUsePageAnimation = value;
        }

        /// <summary>
        /// 当前页动画
        /// </summary>
        public PageAnimation CurrentPageAnimation
        {
            get => currentPageAnimation;
        }

        /// <summary>
        /// Add and remove forward to the private WeakEvent field, which SetIsUsePageAnimation
        /// raises through Raise.
        /// </summary>
        public event EventHandler OnUsePageAnimationChanged
        {
            add => onUsePageAnimationChanged.Add(value);
            remove => onUsePageAnimationChanged.Remove(value);
        }

        /// <summary>
        /// Raised by SetCurrentPageAnimation only when the current animation reference actually
        /// changes.
        /// </summary>
        public event EventHandler OnCurrentPageAnimationChanged
        {
            add => onCurrentPageAnimationChanged.Add(value);
            remove => onCurrentPageAnimationChanged.Remove(value);
        }
        #endregion

        /// <summary>
        /// The preview item chosen for the tail and for the head; the Select*PreviewItem methods
        /// read them to restore the previous item before marking a new one.
        /// </summary>
        static GameObject _selectTailPreview;
        static GameObject _selectPageAniBeginPreview;

        public PageAnimation beginSelectData = null;

        public PageAnimation endSelectData = null;

        /// <summary>
        /// 用于记录之前加入进来的页动画并删除，因为切换文件后旧文件依然存在一个页动，如果删除文件则不必要移动它
        /// </summary>
        public List<PageAnimation> hasDeletedPageAni = new List<PageAnimation>();

        /// <summary>
        /// 为保证性能，优化重复initialize新文件，用于记录就文件和页动画是否存在
        /// </summary> 
        public Dictionary<FileInstance, PageAnimation[]> directory = new Dictionary<FileInstance, PageAnimation[]>();

        /// <summary>
        /// 为保证性能，优化重复的File.Open页动画
        /// </summary>
        public List<string> parsedFile = new List<string>();


        private bool isUsePageAnimation = false;

        /// <summary>
        /// 当前页动画
        /// </summary>
        private PageAnimation currentPageAnimation = null;
        
        /// <summary>
        /// 使用页动画改变事件
        /// </summary>
        private WeakEvent<EventHandler> onUsePageAnimationChanged = new WeakEvent<EventHandler>();

        /// <summary>
        /// 当前页动画改变事件
        /// </summary>
        private WeakEvent<EventHandler> onCurrentPageAnimationChanged = new WeakEvent<EventHandler>();

        

        /// <summary>
        /// 私有构造方法
        /// </summary>
        private PageAnimationManager()
        {
            // Several of these handlers call PlayBeginPageAnimation or PlayEndPageAnimation, so
            // one user action can reach them by more than one path; the dialog's isEnd check in
            // those methods keeps a running head animation from being restarted.
            PlaySwitch.Instance.OnSwithToPlayState += Instance_OnSwithToPlayState;
            PlayControl.Instance.OnSwitchBeforeFirstPage += Instance_OnSwitchBeforeFirstPage;
            PlayControl.Instance.SwitchLeaveTailPage += Instance_SwitchLeaveTailPage;
            PlayControl.Instance.OnSwitchTailPage += Instance_OnSwitchTailPage;
            FileManager.Instance.OnFileCreateCompeleted += Instance_OnFileCreateCompeleted;
            FileManager.Instance.OnSwitchPage += Instance_OnSwitchPage;
            LOParseManager.Instance.OnParseCompletedEvent += Instance_OnParseCompletedEvent;
            FileManager.Instance.OnFileCloseStart += Instance_OnFileCloseStart;
            FileManager.Instance.OnFileOpenCompeleted += Instance_OnFileOpenCompeleted;
            FileManager.Instance.OnItemAdded += Instance_OnItemAdded;
            FileManager.Instance.OnFileSwitchCompeleted += Instance_OnFileSwitchCompeleted;
            FileManager.Instance.OnFileImportCompeleted += OnFileImportCompeleted;
            #region 注册键盘快捷键
            KeyboardInputControl.Instance.AddResponseKeyboardTarget(OnKeyboardEventListener);
            #endregion
            PPTStateManager.Instance.OnStateTransitionChanged += Instance_OnStateTransitionChanged;

            // The starting flag comes from the public settings, and after this only
            // SetIsUsePageAnimation changes it.
            isUsePageAnimation = PublicSettingManager.Instance.PublicSettingModel.IsUsePageAnimation;
            var selection = DependencyInjection.Container.Resolve<ItemSelection>();
            selection.onSelectedItemsChanged += OnSelectedItemChanged;
        }

        //导入模版2d
        private void OnFileImportCompeleted(object sender, FileImportCompeletedEventArgs e)
        {
            // A finished import plays the head animation only while presenting and only if page
            // animations are enabled.
            if (PPTStateManager.Instance.CurState == FSMStateEnum.Play)
            {
                if (IsUsePageAnimation)
                {
                    PlayBeginPageAnimation();
                }
            }
        }

        private void OnSelectedItemChanged(List<BaseInstance> slctItems)
        {
            // A non-empty selection of items clears the current page animation, and
            // SetCurrentPageAnimation clears the item selection when it sets one, so the two are
            // never selected together. A null or empty list changes nothing.
            if (FileManager.Instance.CurrentFile != null && FileManager.Instance.CurrentFile.CurrentPage != null)
            {
                if (slctItems != null)
                {
                    if (slctItems.Count != 0)
                    {
                        PageAnimationManager.Instance.SetCurrentPageAnimation(null);
                    }
                }
            }
        }

        private void Instance_OnItemAdded(object sender, ItemAddEventArgs e)
        {
            // Adding at least one item also drops the current page animation.
            if (e.Items != null && e.Items.Count > 0)
            {
                PageAnimationManager.Instance.SetCurrentPageAnimation(null);
            }
        }

        private void Instance_OnStateTransitionChanged(object sender, StateTransitionEventArgs e)
        {
            switch (e.CurState)
            {
                case FSMStateEnum.None:
                    {

                    }
                    break;

                case FSMStateEnum.Play:
                    {
                        // Entering Play with an animation already current plays it. Media on the
                        // current page is reset first, a head animation goes through
                        // PlayBeginPageAnimation (which moves to page 0), and a tail animation
                        // moves to the last page first, e.g. PageCount 5 gives index 4, so the
                        // page hidden behind the dialog is the last one.
                        if (currentPageAnimation != null)
                        {
                            PageInstance curPage = FileManager.Instance.CurrentFile.CurrentPage;
                            DependencyInjection.Container.Resolve<MediaPlayControl>().Reset(curPage);
                            if (currentPageAnimation.isHead)
                            {
                                PlayBeginPageAnimation();
                            }
                            else
                            {
                                FileManager.Instance.SwitchCurrentPage(FileManager.Instance.CurrentFile, FileManager.Instance.CurrentFile.PageCount - 1);
                                PlayEndPageAnimation();
                            }
                        }
                    }
                    break;

                case FSMStateEnum.Edit:
                    {
                        // Going back to Edit closes the playback dialog.
                        UIManager.Instance.Close<DlgPageAniPlay>();
                    }
                    break;
            }
        }
        
        private void Instance_OnFileSwitchCompeleted(object sender, FileSwitchEventArgs e)
        {
            // Switching files during play starts the new file's head animation; a file with no
            // current page is skipped.
            if (e.CurrentFile?.CurrentPage != null)
            {
                if (PPTStateManager.Instance.CurState == FSMStateEnum.Play)
                {
                    PlayBeginPageAnimation();
                }
            }
            
        }

        /// <summary>
        /// Compares the lower-cased extension, so "Deck.PPTX" gives ".pptx" and true. A null or
        /// empty path, or a path with no extension, returns false.
        /// </summary>
        private bool Is2DPPTPath(string path)
        {
            if (!string.IsNullOrEmpty(path))
            {
                string endorsement = Path.GetExtension(path).ToLower();
                return endorsement == ".pptx";
            }
            return false;
        }

        private void Instance_OnFileOpenCompeleted(object sender, FileOpenedEventArgs e)
        {
            if (e.File != null)
            {
                // Only while presenting with page animations on. A .pptx file first gets the
                // default pair so that a head animation exists. The head is then played and marked
                // current, and SelectPageAnimation still marks it even if a running dialog made
                // the play call do nothing.
                if (PPTStateManager.Instance.CurState == FSMStateEnum.Play && isUsePageAnimation)
                {
                    if (Is2DPPTPath(e.File.FilePath)) //if 2dppt then add pageAnimation
                    {
                        SetDataForNewFiles(e.File);
                    }
                    PageAnimationManager.Instance.PlayBeginPageAnimation();
                    SelectPageAnimation(e.File);
                }
            }
        }

        private void Instance_OnFileCloseStart(object sender, FileCloseEventArgs e)
        {
            // Removing a file that has no entry just returns false, so closing a file that never
            // got defaults is harmless.
            directory.Remove(e.File);
        }

        private void Instance_OnSwithToPlayState(object sender, PlaySwitch.PlayStateSwitchEventArgs e)
        {
            // Starting from the first page always tries the head animation. Otherwise only a
            // current animation decides: a head replays the opening, and a tail starts the closing
            // animation before moving to the last page, so the page hidden is the one that was
            // current before the move.
            if (e.IsFromFirstPage)
            {
                PlayBeginPageAnimation();
            }
            else
            {
                if (CurrentPageAnimation != null)
                {
                    if (CurrentPageAnimation.isHead)
                    {
                        PlayBeginPageAnimation();
                    }
                    else
                    {
                        PlayEndPageAnimation();
                        FileManager.Instance.SwitchCurrentPage(FileManager.Instance.CurrentFile, FileManager.Instance.CurrentFile.PageCount - 1);
                        PlayControl.Instance.InvokeSwitchTailPage();
                    }
                }
            }

        }

        private void Instance_OnSwitchPage(object sender, PageSwitchEventArgs e)
        {
            // Only page switches in the current file clear the current animation; switches in
            // other open files are ignored.
            if (e.File == FileManager.Instance.CurrentFile)
            {
                if (FileManager.Instance.CurrentFile.CurrentPage != null)
                {
                    this.SetCurrentPageAnimation(null);
                }
            }
        }

        /// <summary>
        /// 设置是否使用页动画
        /// </summary>
        /// <param name="usePageAnimation">true：使用；false：不使用</param>
        public void SetIsUsePageAnimation(bool usePageAnimation)
        {
            // Setting the same value does nothing and raises no event; a real change also clears
            // the current animation, because a selection made under the old setting no longer
            // applies.
            if (IsUsePageAnimation != usePageAnimation)
            {
                IsUsePageAnimation = usePageAnimation;
                SetCurrentPageAnimation(null);
                onUsePageAnimationChanged.Raise(this, EventArgs.Empty);
            }
        }

        private void Instance_OnSwitchBeforeFirstPage(object sender, EventArgs e)
        {
            // Moving back before the first page during play shows the opening animation.
            PlayBeginPageAnimation();
        }

        /// <summary>
        /// 播放开场页动画
        /// </summary>
        public void PlayBeginPageAnimation()
        {
            // With page animations off nothing happens. While presenting, the view moves to page 0
            // even if the file has no head animation or a dialog is still playing.
            if (this.IsUsePageAnimation)
            {
                if (PPTStateManager.Instance.CurState == FSMStateEnum.Play)
                {
                    FileManager.Instance.SwitchCurrentPage(FileManager.Instance.CurrentFile, 0);
                }
                //是否是第一次播放
                DlgPageAniPlay dlgPageAniPlay = UIManager.Instance.GetExistDlg<DlgPageAniPlay>();
                // A dialog that exists and has not ended is still playing, so it is not restarted
                // or replaced.
                if (dlgPageAniPlay == null || dlgPageAniPlay.isEnd)
                {
                    //查询开场页动画
                    PageAnimation pageAnimation = null;
                    if (FileManager.Instance.CurrentFile != null && FileManager.Instance.CurrentFile.PageAnimationCount > 0)
                    {
                        // Takes the first non-null animation flagged isHead, e.g. with [tail,
                        // head] stored it picks index 1; if none is found the method stops after
                        // the page switch.
                        for (int i = 0; i < FileManager.Instance.CurrentFile.PageAnimationCount; i++)
                        {
                            PageAnimation pageAnimationTemp = FileManager.Instance.CurrentFile.GetPageAnimation(i);
                            if (pageAnimationTemp != null && pageAnimationTemp.isHead)
                            {
                                pageAnimation = pageAnimationTemp;
                                break;
                            }
                        }
                    }

                    if (pageAnimation != null)
                    {
                        // Converted to the dialog's data type before being made current;
                        // SaveToData returns null only for a null input, which was ruled out
                        // above.
                        PageAniData pageAniData = SaveToData(pageAnimation);

                        this.SetCurrentPageAnimation(pageAnimation);

                        if (pageAniData != null)
                        {
                            //将当前播放页面隐藏
                            PageInstance CurPage = FileManager.Instance.GetPage(FileManager.Instance.CurrentFile, FileManager.Instance.CurrentFile.CurrentPageIndex);
                            // The current page is hidden so that only the video dialog shows, and
                            // its media is reset so nothing from the page keeps playing
                            // underneath.
                            CurPage.SetActive(false);

                            PageInstance curPage = FileManager.Instance.CurrentFile.CurrentPage;
                            DependencyInjection.Container.Resolve<MediaPlayControl>().Reset(curPage);

                            DlgPageAniPlay dlgPageAniPlay2 = UIManager.Instance.Open<DlgPageAniPlay>();
                            if (dlgPageAniPlay2 != null)
                            {
                                // Marks this as real playback rather than a preview from the
                                // selection list.
                                dlgPageAniPlay2.GetIsPreview = false;
                                dlgPageAniPlay2.SetData(pageAniData);
                            }
                        }
                    }
                }
            }
        }

        private void Instance_SwitchLeaveTailPage(object sender, EventArgs e)
        {
            PlayEndPageAnimation();
        }

        private void Instance_OnSwitchTailPage(object sender, EventArgs e)
        {
            PlayEndPageAnimation();
        }

       /// <summary>
       /// 播放结尾页动画
       /// </summary>
        public void PlayEndPageAnimation()
        {
            // Unlike the head path, this never changes page; callers that need the last page
            // switch to it themselves.
            if (IsUsePageAnimation)
            {
                //是否是第一次播放
                DlgPageAniPlay dlgPageAniPlay = UIManager.Instance.GetExistDlg<DlgPageAniPlay>();
                // The same guard as the head path: a dialog still playing blocks a new start.
                if ((dlgPageAniPlay == null) || (dlgPageAniPlay.isEnd))
                {
                    //查询结尾页动画
                    PageAnimation pageAnimation = null;
                    if (FileManager.Instance.CurrentFile != null && FileManager.Instance.CurrentFile.PageAnimationCount > 0)
                    {
                        for (int i = 0; i < FileManager.Instance.CurrentFile.PageAnimationCount; i++)
                        {
                            PageAnimation pageAnimationTemp = FileManager.Instance.CurrentFile.GetPageAnimation(i);
                            // Takes the first non-null animation that is not a head, so a file
                            // whose list is [head, tail] uses index 1.
                            if (pageAnimationTemp != null && !pageAnimationTemp.isHead)
                            {
                                pageAnimation = pageAnimationTemp;
                                break;
                            }
                        }
                    }

                    if (pageAnimation != null)
                    {
                        PageAniData pageAniData = SaveToData(pageAnimation);

                        this.SetCurrentPageAnimation(pageAnimation);

                        if (pageAniData != null)
                        {
                            //将当前播放页面隐藏
                            PageInstance CurPage = FileManager.Instance.GetPage(FileManager.Instance.CurrentFile, FileManager.Instance.CurrentFile.CurrentPageIndex);
                            // The current page is hidden, but unlike the head path its media is
                            // not reset here.
                            CurPage.SetActive(false);

                            DlgPageAniPlay dlgPageAniPlay2 = UIManager.Instance.Open<DlgPageAniPlay>();
                            if (dlgPageAniPlay2 != null)
                            {
                                // The dialog is flagged as tail playback, with isEnd set before
                                // SetData and GetIsEnd after it.
                                dlgPageAniPlay2.isEnd = true;
                                dlgPageAniPlay2.SetData(pageAniData);
                                dlgPageAniPlay2.GetIsEnd = true;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 选中文件的开场页动画
        /// </summary>
        /// <param name="fileInstance"></param>
        public void SelectPageAnimation(FileInstance fileInstance)
        {
            // Marks the file's first head animation as current without playing it; if the file has
            // none, the current animation stays as it was.
            PageAnimation pageAnimation = null;
            for (int i = 0; i < fileInstance.PageAnimationCount; i++)
            {
                if (fileInstance.GetPageAnimation(i).isHead)
                {
                    pageAnimation = fileInstance.GetPageAnimation(i);
                    this.SetCurrentPageAnimation(pageAnimation);
                    break;
                }
            }
        }


        /// <summary>
        /// Compares references, so only a different object goes past this check. When moving from
        /// no animation to one, the current page is re-switched to itself first. A non-null value
        /// clears the item selection, and every change raises onCurrentPageAnimationChanged.
        /// </summary>
        public void SetCurrentPageAnimation(PageAnimation data)
        {
            if (currentPageAnimation != data)
            {
                if (currentPageAnimation == null)
                {
                    FileManager.Instance.SwitchCurrentPage(FileManager.Instance.CurrentFile, FileManager.Instance.CurrentFile.CurrentPage);
                }

                currentPageAnimation = data;

                if (data != null)
                {
                    BasicOperation.SelectionManager.Instance.ClearSelection();
                }

                onCurrentPageAnimationChanged.Raise(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// 解析完成后播放开场页动画
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Instance_OnParseCompletedEvent(object sender, ParseCompeletedEventArgs e)
        {
            // A finished parse starts the head animation, but only while presenting with page
            // animations on.
            if (IsUsePageAnimation)
            {
                if (PPTStateManager.Instance.CurState == FSMStateEnum.Play)
                {
                    PlayBeginPageAnimation();
                }
            }
        }

        private void Instance_OnFileCreateCompeleted(object sender, FileCreateEventArgs e)
        {
            // A newly created file gets the default pair and is then marked not dirty, so adding
            // the defaults alone does not leave it flagged as modified.
            if (e.File != null)
            {
                if (IsUsePageAnimation)
                {
                    SetDataForNewFiles(e.File);
                    FileManager.Instance.SetFileIsDirty(e.File, false);
                }
            }
        }

        /// <summary>
        /// 设置新文件的页动画
        /// </summary>
        /// <param name="file"></param>
        public void SetDataForNewFiles(FileInstance file) 
        {
            // The flag is checked again here, so direct callers get nothing while page animations
            // are off.
            if (isUsePageAnimation)
            {
                // The head uses index 0 and isHead true, and points at a video and cover image
                // under the streaming assets folder.
                PriviZo.PPTFile.PageAnimation pageAnimationStart = new PageAnimation();
                pageAnimationStart.guid = Application.streamingAssetsPath + "/Config/PageAnimation/RecResources/ResourcesID3/长乐开场.mp4";
                pageAnimationStart.cover = Application.streamingAssetsPath + "/Config/PageAnimation/RecResources/ResourcesID3/长乐开场.png";
                pageAnimationStart.name = "乐高";
                pageAnimationStart.index = 0;
                pageAnimationStart.isHead = true;
                FileManager.Instance.AddBeginPageAnimation(file, pageAnimationStart);

                // The tail uses index -1 and isHead false; PlayEndPageAnimation tells it apart
                // from the head only by isHead.
                PriviZo.PPTFile.PageAnimation pageAnimationEnd = new PageAnimation();
                pageAnimationEnd.guid = Application.streamingAssetsPath + "/Config/PageAnimation/RecResources/ResourcesID3/长乐结尾.mp4";
                pageAnimationEnd.cover = Application.streamingAssetsPath + "/Config/PageAnimation/RecResources/ResourcesID3/长乐结尾.png";
                pageAnimationEnd.name = "乐高";
                pageAnimationEnd.index = -1;
                pageAnimationEnd.isHead = false;
                FileManager.Instance.AddEndPageAnimation(file, pageAnimationEnd);
            
                // Only the first pair added for a file is recorded; calling again still adds
                // animations to the file but leaves this entry unchanged.
                if (!directory.ContainsKey(file))
                {
                    directory.Add(file, new PageAnimation[2] { pageAnimationStart, pageAnimationEnd });
                }
            }
            
        }

        /// <summary>
        /// 将UI用数据转换为存储数据
        /// </summary>
        /// <param name="pageAniData"></param>
        /// <returns></returns>
        public PageAnimation DataToSave(PageAniData pageAniData)
        {
            // The reverse of SaveToData, copying the same five fields; null in gives null out, so
            // a round trip keeps every field.
            PageAnimation pageAnimation = null;
            if (pageAniData != null)
            {
                pageAnimation = new PageAnimation();
                pageAnimation.cover = pageAniData.Cover;
                pageAnimation.name = pageAniData.Name;
                pageAnimation.guid = pageAniData.Guid;
                pageAnimation.isHead = pageAniData.IsHead;
                pageAnimation.index = pageAniData.Index;
            }
            return pageAnimation;
        }

        /// <summary>
        /// 将存储的数据转换为UI用数据
        /// </summary>
        /// <param name="pageAnimation"></param>
        /// <returns></returns>
        public PageAniData SaveToData(PageAnimation pageAnimation)
        {
            // Builds the dialog's data from the stored animation field by field; used by both play
            // methods before opening the dialog.
            PageAniData pageAniData = null;
            if (pageAnimation != null)
            {
                pageAniData = new PageAniData();
                pageAniData.Cover = pageAnimation.cover;
                pageAniData.Name = pageAnimation.name;
                pageAniData.Guid = pageAnimation.guid;
                pageAniData.IsHead = pageAnimation.isHead;
                pageAniData.Index = pageAnimation.index;
            }
            return pageAniData;
        }

        /// <summary>
        /// 设置选中的页动画预览
        /// </summary>
        public void GetSelectPageAniPreview(GameObject gameObject, bool isHead)
        {
            // Sends head previews and tail previews to separate handlers, since each kind keeps
            // its own selected item.
            if (isHead)
            {
                GetSelectBeginPageAniPreview(gameObject);
            }
            else
            {
                GetSelectEndPageAniPreview(gameObject);
            }
        }

        public void GetSelectBeginPageAniPreview(GameObject gameObject)
        {
            // The previously chosen head preview gets ChangeText called on it and its Apply button
            // turned back on before the new one replaces it.
            if (_selectPageAniBeginPreview != null)
            {
                if (_selectPageAniBeginPreview.GetComponent<PageAnimationPreviewItem>() != null)
                {
                    _selectPageAniBeginPreview.GetComponent<PageAnimationPreviewItem>().ChangeText();
                    _selectPageAniBeginPreview.transform.Find("Buttons/Apply").GetComponent<Button>().enabled = true;
                }
            }

            _selectPageAniBeginPreview = gameObject;

            PageAnimationPreviewItem previewItem = _selectPageAniBeginPreview.GetComponent<PageAnimationPreviewItem>();

            if (previewItem != null)
            {
                previewItem.ChangeText();
            }
            // The newly chosen item's Apply button is turned off, so the active choice cannot be
            // applied again.
            _selectPageAniBeginPreview.transform.Find("Buttons/Apply").GetComponent<Button>().enabled = false;

            // The tail item is moved first and the head item after it, so the head ends at sibling
            // 0 and the tail at 1, e.g. [A, T, B, H] becomes [H, T, A, B].
            if (_selectTailPreview != null)
            {
                _selectTailPreview.GetComponent<PageAnimationPreviewItem>().ChangeText(); 
                _selectTailPreview.transform.SetAsFirstSibling();
            }

            _selectPageAniBeginPreview.transform.SetAsFirstSibling();

        }

        public void GetSelectEndPageAniPreview(GameObject gameObject)
        {
            // The same swap as the head version: the old tail choice gets ChangeText and its Apply
            // button back on, and the new one has its Apply turned off.
            if (_selectTailPreview != null)
            {
                if (_selectTailPreview.GetComponent<PageAnimationPreviewItem>() != null)
                {
                    _selectTailPreview.GetComponent<PageAnimationPreviewItem>().ChangeText();
                    _selectTailPreview.transform.Find("Buttons/Apply").GetComponent<Button>().enabled = true;
                }
            }

            _selectTailPreview = gameObject;

            _selectTailPreview.GetComponent<PageAnimationPreviewItem>().ChangeText();
            _selectTailPreview.transform.Find("Buttons/Apply").GetComponent<Button>().enabled = false;

            // Here the order is reversed: the head is moved first and the tail after it, so the
            // tail ends at sibling 0 and the head at 1, e.g. [H, A, T] becomes [T, H, A].
            if (_selectPageAniBeginPreview != null)
            {
                _selectPageAniBeginPreview.GetComponent<PageAnimationPreviewItem>().ChangeText();
                _selectPageAniBeginPreview.transform.SetAsFirstSibling();
            }

            _selectTailPreview.transform.SetAsFirstSibling();

        }


        private void OnKeyboardEventListener(KeyboardManager.ResonseInfo eventinfo)
        {
            if (eventinfo != null && eventinfo.keys != null)
            {
                // Reacts only when exactly one key has been released.
                if (eventinfo.keys.Count == 1 && eventinfo.isKeyUp)
                {
                    if (eventinfo.keys.Contains(KeyCode.F5))
                    {
                    }
                }

            }
        }
    }
}
