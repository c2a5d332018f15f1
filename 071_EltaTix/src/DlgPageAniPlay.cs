/*
 * Plays a page-transition video clip in a dialog, either full size during slideshow playback or as
 * a scaled-down edit-mode preview from which the clip can be applied as the file's opening or
 * closing page animation. Start reads path, _isPreview and _isRecommend, so callers set them
 * through SetData or SetDatas and the write-only setters before it runs. Start also uses
 * references that OnEnter looks up, so OnEnter has to run first; OnExit removes every subscription
 * OnEnter made. OnMovieReady starts each loaded clip, and OnMovieEnd either chains the second
 * recommended clip or advances the slideshow after a closing clip. The Apply methods snapshot the
 * file's page animations, add or replace the head or tail entry and push an undo/redo operation
 * holding the new and old lists.
 */
using Autofac;
using PriviZo.DataProvider.BaseData;
using PriviZo.InputEvent;
using PriviZo.PPTFile;
using PriviZo.PPTPage;
using PriviZo.Statistic;
using PriviZo.UndoRedo;
using PriviZo.WordCloud;
using QUASABEX.MediaPlayer;
using GalroRo;
using EltaTix.UndoRedoOperations;
using SylaTec;
using SmashPlayer.Src.UnityComponent;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using UnityEngine.UI;

namespace EltaTix
{
    [UIResInfo(ResPath = "ThirdPlugins/3DPPTEditor/dlgpageaniplay.ab")]
    public class DlgPageAniPlay : DlgFocusable, IModal
    {
        /// <summary>
        /// True for an edit-mode preview: Start then scales the player and wires Apply and Quit,
        /// and Close leaves the dialog open, so QuitPreview or the state and file handlers close it
        /// instead.
        /// </summary>
        public bool _isPreview = false;
        /// <summary>
        /// True when a head and tail pair was passed through SetDatas; Apply then applies both
        /// clips, and OnMovieEnd plays the second clip after the first.
        /// </summary>
        public bool _isRecommend = false;
        public bool _isEndTail = false;

        /// <summary>
        /// Clips played in sequence, index 0 first and index 1 after it in recommend mode. The two
        /// null slots of the default keep the index-1 checks false after SetData; SetDatas replaces
        /// this with the caller's array, the same instance as recommedDatas.
        /// </summary>
        private PageAniData[] tailDatas = new PageAniData[2];
        public float fadeSpeed = 0.3f;
        private float alpha = 0f;
        /// <summary>
        /// Source handed to the player. Start and LoadUrl load it, and SetData, SetDatas, SetPath,
        /// ReplayMovie and OnMovieEnd overwrite it; OnMovieReady and OnMovieEnd compare it with
        /// tailDatas[1].Guid to tell which recommended clip is current.
        /// </summary>
        public string path = "/Resources/KaiChang.mp4";
        /// <summary>
        /// Set by GetEndPlane and made active again in OnExit.
        /// </summary>
        private GameObject endPlane = null;
        private Image endImage = null;
        /// <summary>
        /// Visibility Start gives the apply-options panel outside preview mode.
        /// </summary>
        private bool _showChild = false;
        /// <summary>
        /// Lets the replay cover appear only after the second recommended clip. It is raised when
        /// that clip is ready, or two seconds after it starts loading, and cleared once the cover
        /// is shown.
        /// </summary>
        private bool hasPlayEnd = false;
        /// <summary>
        /// Marks a closing clip: OnExit then keeps the current page animation, OnMovieEnd in play
        /// mode advances pages, and Close restores the play-over tip.
        /// </summary>
        public bool isEnd = false;

        /// <summary>
        /// These three components sit on the PageAniPlay child and are found in OnEnter. _player
        /// loads path, mediaPlayer raises the ready and end events and does Play, Stop and Load for
        /// replay and chaining, and playController's end event drives Close.
        /// </summary>
        SmashPlayController playController;
        SmashVideoPlayer _player;
        PPTMediaPlayer mediaPlayer;
        GameObject tips;
        /// <summary>
        /// Preview item passed in through GetPreviewItemObj; each apply method hands it to
        /// GetSelectPageAniPreview together with the applied side.
        /// </summary>
        GameObject previewObj;
        /// <summary>
        /// Recommended pair from SetDatas: ApplyBegin converts index 0, ApplyEnd index 1, and
        /// ApplyAll every entry.
        /// </summary>
        private PageAniData[] recommedDatas;
        /// <summary>
        /// Single clip from SetData; its IsHead chooses the opening or closing side for ApplyData
        /// and for the Edit-state handler.
        /// </summary>
        private PageAniData tailData;
        private CanvasGroup canvasGroup;
        private RawImage rawImage;
        /// <summary>
        /// Still image over the video, paired with the replay button: shown with a clip's cover
        /// texture after playback ends in edit mode and hidden whenever a clip becomes ready or is
        /// replayed.
        /// </summary>
        private RawImage cover;
        private Transform canvas;
        /// <summary>
        /// Dropdown under Apply holding the begin, end and all options; the arrow toggles it, each
        /// option closes it, and OnMouseDown closes it on outside clicks.
        /// </summary>
        private GameObject _applyChild;
        private Button _beginApply, _endApply, _allApply;
        private Button _apply, replayButton, arrowDown;
        private Transform pageaniplay;


        /// <summary>
        /// Looks up the child components and subscribes to the playback, file, state and mouse
        /// events. In play mode it also hides the play-over tip and resets the current page's
        /// media. An exception is logged, not rethrown, so a missing child leaves the fields after
        /// it unassigned.
        /// </summary>
        protected override void OnEnter()
        {
            base.OnEnter();
            try
            {
                // Replay stays hidden until OnMovieEnd shows it together with the cover.
                replayButton = transform.Find("Replay").GetComponent<Button>();
                replayButton.onClick.AddListener(ReplayMovie);
                replayButton.gameObject.SetActive(false);
                pageaniplay = transform.Find("PageAniPlay");
                canvasGroup = pageaniplay.GetComponent<CanvasGroup>();
                _applyChild = transform.Find("PageAniPlay/Buttons/Apply/ApplyChild").gameObject;
                playController = pageaniplay.GetComponent<SmashPlayController>();
                _player = pageaniplay.GetComponent<SmashVideoPlayer>();
                rawImage = pageaniplay.GetComponent<RawImage>();
                _player?.renderUGUIs.Add(rawImage);
                cover = transform.Find("PageAniPlay/Image").GetComponent<RawImage>();
                mediaPlayer = pageaniplay.GetComponent<PPTMediaPlayer>();
                playController.playOnLoaded = true;
                mediaPlayer.OnMovieReady.AddListener(OnMovieReady);
                mediaPlayer.OnMovieEnd.AddListener(OnMovieEnd);
                // Close is added before OnMovieEnd, so on the controller's end event the close
                // request is issued first and the end handling runs after it.
                playController.onPlayEnd.AddListener(Close);
                playController.onPlayEnd.AddListener(OnMovieEnd);
                // Page switches, file switches and state changes all close the dialog, and left
                // clicks may close the options panel.
                FileManager.Instance.OnSwitchPageStart += Instance_OnSwitchPageStart;
                FileManager.Instance.OnFileSwitchCompeleted += new System.EventHandler<FileSwitchEventArgs>(Instance_OnFileSwitchCompeleted);
                PPTStateManager.Instance.OnStateTransitionChanged += new System.EventHandler<StateTransitionEventArgs>(Instance_OnStateTransitionChanged);
                MouseManager.Instance.AddMouseEventListener(EMouseEvent.Down, EMouseKey.Left, OnMouseDown);
                // During a slideshow, the transition hides the tip's background, icon and text;
                // OnExit and Close enable them again.
                if (PPTStateManager.Instance.CurState == FSMStateEnum.Play)
                {
                    // 切换过渡页需隐藏“播放结束，请点击 | 退出放映”的提示信息
                    Transform btnPlayOverTip = UIManager.Instance.GetExistDlg<DlgPlayMode>().transform.Find("BtnPlayOverTip");
                    btnPlayOverTip.GetComponent<Image>().enabled = false;
                    btnPlayOverTip.Find("Image").GetComponent<Image>().enabled = false;
                    btnPlayOverTip.GetComponentInChildren<Text>().enabled = false;

                    var currentPageIndex = FileManager.Instance.CurrentFile.CurrentPageIndex;
                    var currentPage = FileManager.Instance.CurrentFile.CurrentPage;
                    //得到当前播放媒体并暂停
                    var mediaPlayerControl = Autofac.DependencyInjection.Container.Resolve<MediaPlayControl>();
                    // Update repeats this same reset every frame while the state stays Play.
                    mediaPlayerControl.Reset(currentPage);
                }
            }
            catch (System.Exception e)
            {
                LogHelper.LogError(e);
            }
        }

        /// <summary>
        /// Sends an EventSystems event with the given data to the root of every item on the page,
        /// in list order. A null page does nothing.
        /// </summary>
        private void DoEvent<T, W>(PageInstance page, T data, ExecuteEvents.EventFunction<W> functor)
                                 where T : EventDataBase where W : IEventInterfaces
        {
            if (page != null)
            {
                for (int i = 0; i < page.ListItems.Count; i++)
                {
                    ExecuteEvents.Execute<W>(page.ListItems[i].Root, data, functor);
                }
            }
        }

        /// <summary>
        /// Undoes what the transition changed, then unsubscribes. In play mode outside preview, it
        /// re-enables the tip's icon and text and branches on whether the tip is active. If it is,
        /// the current page is hidden; if not, the page is shown, auto-play word clouds start, page
        /// media is entered and the assistant acts.
        /// </summary>
        protected override void OnExit()
        {
            base.OnExit();
            if (endPlane != null)
            {
                endPlane.SetActive(true);
            }
            if (endImage != null && endImage.transform.parent.gameObject.activeInHierarchy)
            {
                endImage.enabled = true;
            }
            if (PPTStateManager.Instance.CurState == FSMStateEnum.Play)
            {
                if (_isPreview == false)
                {
                    Transform btnPlayOverTip = UIManager.Instance.GetExistDlg<DlgPlayMode>().transform.Find("BtnPlayOverTip");
                    btnPlayOverTip.Find("Image").GetComponent<Image>().enabled = true;
                    btnPlayOverTip.GetComponentInChildren<Text>().enabled = true;

                    // With the tip active, the page stays hidden and each play component gets
                    // OnSwitchPageStart with the current index as both old and new index.
                    if (btnPlayOverTip.gameObject.activeInHierarchy)//尾页
                    {
                        PageInstance updatingPage = FileManager.Instance.GetPage(FileManager.Instance.CurrentFile, FileManager.Instance.CurrentFile.CurrentPageIndex);
                        updatingPage.SetActive(false);
                        var currentPageIndex = FileManager.Instance.CurrentFile.CurrentPageIndex;
                        PlayControl.Instance.GetIPlayComponent().ForEach(x => x.OnSwitchPageStart(currentPageIndex, currentPageIndex));
                    }
                    else
                    {
                        PageInstance updatingPage = FileManager.Instance.GetPage(FileManager.Instance.CurrentFile, FileManager.Instance.CurrentFile.CurrentPageIndex);
                        updatingPage.SetActive(true);
                        // AutoPlayAnimation skips inactive word clouds and those not set to Auto,
                        // so only visible auto-play clouds start here.
                        var wordclouds = updatingPage.Root.transform.GetComponentsInChildren<WordCloudPlayControl>();
                        for (int i = 0; i < wordclouds.Length; i++)
                        {
                            AutoPlayAnimation(wordclouds[i].gameObject);
                        }
                        var currentPage = FileManager.Instance.CurrentFile.CurrentPage;
                        var mediaPlayerControl = Autofac.DependencyInjection.Container.Resolve<MediaPlayControl>();
                        mediaPlayerControl.EnterPage(currentPage);
                        // For an opening clip the manager's current page animation is cleared on
                        // exit; a closing clip leaves it in place.
                        if (!isEnd)
                        {
                            PageAnimationManager.Instance.SetCurrentPageAnimation(null);
                        }
                        // 退出效果页要进行页面动效
                        AIManager.Instance.PerformAction(AIAssistantComponent.AITalkingDataType.Talk);
                    }
                }
            }
            // Listeners are removed after the page state is restored, and mediaPlayer.Stop ends
            // any clip still playing.
            mediaPlayer.OnMovieReady.RemoveListener(OnMovieReady);
            mediaPlayer.OnMovieEnd.RemoveListener(OnMovieEnd);
            playController.onPlayEnd.RemoveListener(Close);
            FileManager.Instance.OnSwitchPageStart -= Instance_OnSwitchPageStart;
            // Freshly built delegates still unsubscribe the handlers added in OnEnter, because
            // delegates compare equal by target and method.
            FileManager.Instance.OnFileSwitchCompeleted -= new System.EventHandler<FileSwitchEventArgs>(Instance_OnFileSwitchCompeleted);
            PPTStateManager.Instance.OnStateTransitionChanged -= new System.EventHandler<StateTransitionEventArgs>(Instance_OnStateTransitionChanged);
            MouseManager.Instance.RemoveMouseEventListener(EMouseEvent.Down, EMouseKey.Left, OnMouseDown);
            mediaPlayer.Stop();
        }

        /// <summary>
        /// Loads path into _player and lays out the dialog. Preview mode shrinks the player, wires
        /// Apply, Quit and the three apply options, and registers as modal; recommend mode also
        /// shows the arrow that toggles the options. Outside preview during play mode, the dialog
        /// is moved under DlgPlayMode; otherwise it becomes the last sibling.
        /// </summary>
        protected override void Start()
        {
            base.Start();
            try
            {
                _player.Load(path);
                if (!_isPreview)
                {
                    _applyChild.SetActive(_showChild);
                }
                else
                {
                    RectTransform rect = pageaniplay.GetComponent<RectTransform>();
                    // Scales the player to 0.6 by 0.65; a 1000 by 600 rect would draw at 600 by
                    // 390.
                    rect.transform.localScale = new Vector3(0.6f, 0.65f, 1f);
                    _apply = transform.Find("PageAniPlay/Buttons/Apply").GetComponent<Button>();
                    arrowDown = _apply.transform.Find("ArrowDown").GetComponent<Button>();
                    arrowDown.gameObject.SetActive(false);
                    if (_isRecommend)
                    {
                        arrowDown.gameObject.SetActive(true);
                        // In recommend mode Apply gets a new label and, through ApplyData, applies
                        // both recommended clips.
                        _apply.GetComponentInChildren<Text>().text = "应用全部";
                        arrowDown.onClick.AddListener(() =>
                        {
                            _applyChild.SetActive(!_applyChild.activeInHierarchy);
                        });
                    }
                    _apply.gameObject.SetActive(true);
                    _apply.onClick.AddListener(ApplyData);
                    Button quit = transform.Find("PageAniPlay/Buttons/Quit").GetComponent<Button>();
                    quit.gameObject.SetActive(true);
                    _beginApply = _applyChild.transform.Find("ApplyBegin").GetComponent<Button>();
                    _beginApply.onClick.AddListener(ApplyBegin);
                    _endApply = _applyChild.transform.Find("ApplyEnd").GetComponent<Button>();
                    _endApply.onClick.AddListener(ApplyEnd);
                    _allApply = _applyChild.transform.Find("ApplyAll").GetComponent<Button>();
                    _allApply.onClick.AddListener(ApplyAll);
                    // The options panel starts closed whatever _showChild holds; the arrow, the
                    // options and OnMouseDown manage it afterwards.
                    _applyChild.SetActive(false);
                    quit.onClick.AddListener(QuitPreview);
                    RegisterModal();
                    transform.SetAsFirstSibling();
                }
                // During a slideshow the transition is placed under DlgPlayMode at sibling index
                // 1, and every thumbnail toggle is turned off so no thumbnail shows as selected.
                if (!_isPreview && PPTStateManager.Instance.CurState == FSMStateEnum.Play)
                {
                    DlgPlayMode dlgPlayMode = UIManager.Instance.GetExistDlg<DlgPlayMode>();
                    if (dlgPlayMode != null)
                    {
                        dlgPlayMode.transform.Find("ThumbnailPanel/ThumbnailMain/Viewport/Content").GetComponent<ToggleGroup>().SetAllTogglesOff();
                    }
                    var parent = UIManager.Instance.GetExistDlg<DlgPlayMode>().transform;
                    transform.SetParent(parent);
                    transform.SetSiblingIndex(1);
                }
                else
                {
                    // Preview dialogs also reach this branch, so for them this placement comes
                    // after SetAsFirstSibling and decides the final order.
                    transform.SetAsLastSibling();
                }
                
            }
            catch (System.Exception e)
            {
                LogHelper.LogError(e);
            }
        }
        /// <summary>
        /// Resets the current page's media through the MediaPlayControl resolved from the
        /// container, the same call OnEnter and Update make.
        /// </summary>
        private void StopAllMovies()
        {
            var currentPage = FileManager.Instance.CurrentFile.CurrentPage;
            //得到当前播放媒体并暂停
            var mediaPlayerControl = Autofac.DependencyInjection.Container.Resolve<MediaPlayControl>();
            mediaPlayerControl.Reset(currentPage);
        }


        /// <summary>
        /// In recommend mode the sequence restarts by loading the first clip; OnMovieReady then
        /// plays it and OnMovieEnd chains the second. A single clip is replayed with Play on what
        /// is already loaded.
        /// </summary>
        private void ReplayMovie()
        {
            if (_isRecommend)
            {
                path = tailDatas[0].Guid;
                mediaPlayer.Load(tailDatas[0].Guid);
            }
            else
            {
                mediaPlayer.Play();
            }
            cover.gameObject.SetActive(false);
            replayButton.gameObject.SetActive(false);

        }

        /// <summary>
        /// Hides cover and replay, then after 0.2 s sets rawImage's uvRect to y 1 with height -1,
        /// which draws the texture flipped vertically.
        /// </summary>
        IEnumerator ChangeUV()
        {
            cover.gameObject.SetActive(false);
            replayButton.gameObject.SetActive(false);
            yield return new WaitForSeconds(0.2f);
            rawImage.uvRect = new Rect(0, 1, 1, -1);
        }

        /// <summary>
        /// Entering Edit first makes the file's animation whose isHead matches tailData the current
        /// one, then closes; entering Play just closes. With at least one animation in the file,
        /// tailData must already be set.
        /// </summary>
        private void Instance_OnStateTransitionChanged(object sender, StateTransitionEventArgs e)
        {
            if (e.CurState == FSMStateEnum.Edit)
            {
                for (int i = 0; i < FileManager.Instance.CurrentFile.PageAnimationCount; i++)
                {
                    PageAnimation anim = FileManager.Instance.CurrentFile.GetPageAnimation(i);
                    if (tailData.IsHead == anim.isHead)
                    {
                        PageAnimationManager.Instance.SetCurrentPageAnimation(anim);
                        break;
                    }
                }
                UIManager.Instance.Close(this);
            }
            else if (e.CurState == FSMStateEnum.Play)
            {
                UIManager.Instance.Close(this);
            }
        }

        /// <summary>
        /// Any completed file switch closes the dialog.
        /// </summary>
        private void Instance_OnFileSwitchCompeleted(object sender, FileSwitchEventArgs e)
        {
            UIManager.Instance.Close(this);
        }

        /// <summary>
        /// Only page switches in the current file close the dialog; switches in other files are
        /// ignored.
        /// </summary>
        private void Instance_OnSwitchPageStart(object sender, PageSwitchEventArgs e)
        {
            if (e.File == FileManager.Instance.CurrentFile)
            {
                UIManager.Instance.Close(this);
            }
        }

        /// <summary>
        /// Runs every frame. In play mode it keeps resetting the current page's media for as long
        /// as the dialog exists.
        /// </summary>
        private void Update()
        {
            //当前页更新下得到当前播放媒体并暂停
            if (SylaTec.PPTStateManager.Instance.CurState == SylaTec.FSMStateEnum.Play)
            {
                var currentPage = FileManager.Instance.CurrentFile.CurrentPage;
                var mediaPlayerControl = Autofac.DependencyInjection.Container.Resolve<MediaPlayControl>();
                mediaPlayerControl.Reset(currentPage);
            }
        }

        /// <summary>
        /// Recommend mode hands off to ApplyAll. Otherwise it snapshots the file's animations, then
        /// adds tailData as a begin or end animation when that side has none, or replaces the
        /// matching entry. newAnimations begins with the applied clip, followed by copies of the
        /// other side's animations, and both lists go into one undo/redo operation.
        /// </summary>
        private void ApplyData()
        {
            if (_isRecommend)
            {
                ApplyAll();
            }
            else
            {
                List<PageAnimation> oldAnimations = new List<PageAnimation>();
                List<PageAnimation> newAnimations = new List<PageAnimation>();
                for (int i = 0; i < FileManager.Instance.CurrentFile.PageAnimationCount; i++)
                {
                    PageAnimation pageAnimation = FileManager.Instance.CurrentFile.GetPageAnimation(i);
                    // Copies guid, cover, isHead, index and name into a fresh object, so
                    // oldAnimations holds the values as they were before this call rather than the
                    // file's own entries.
                    PageAnimation oldpageAnimation = new PageAnimation();
                    oldpageAnimation.guid = pageAnimation.guid;
                    oldpageAnimation.cover = pageAnimation.cover;
                    oldpageAnimation.isHead = pageAnimation.isHead;
                    oldpageAnimation.index = pageAnimation.index;
                    oldpageAnimation.name = pageAnimation.name;
                    oldAnimations.Add(oldpageAnimation);
                }
                int animCount = FileManager.Instance.CurrentFile.PageAnimationCount;
                // Stays true only when the file has no animation on tailData's side. For example,
                // with only a head animation in the file and a tail clip applied, it stays true
                // and AddEndPageAnimation runs.
                bool isHasAnim = true;
                for (int i = 0; i < FileManager.Instance.CurrentFile.PageAnimationCount; i++)
                {
                    if (FileManager.Instance.CurrentFile.GetPageAnimation(i).isHead == tailData.IsHead)
                    {
                        isHasAnim = false;
                        break;
                    }
                }
                if (isHasAnim == true)
                {
                    if (tailData.IsHead)
                    {
                        FileManager.Instance.AddBeginPageAnimation(FileManager.Instance.CurrentFile,
                          PageAnimationManager.Instance.DataToSave(tailData));
                    }
                    else
                    {
                        FileManager.Instance.AddEndPageAnimation(FileManager.Instance.CurrentFile,
                        PageAnimationManager.Instance.DataToSave(tailData));
                    }
                    newAnimations.Add(PageAnimationManager.Instance.DataToSave(tailData));
                    // Only the add path marks the file dirty in this method.
                    FileManager.Instance.SetFileIsDirty(FileManager.Instance.CurrentFile, true);
                    DlgToast.ShowToast("已应用动画");
                }
                else
                {
                    for (int i = 0; i < animCount; i++)
                    {
                        PageAnimation pageAnimation = FileManager.Instance.CurrentFile.GetPageAnimation(i);
                        if (pageAnimation.isHead == tailData.IsHead)
                        {
                            PageAnimation newpageAnimation = PageAnimationManager.Instance.DataToSave(tailData);
                            newAnimations.Add(newpageAnimation);
                            if (tailData.IsHead)
                            {
                                FileManager.Instance.ChangeBeginPageAnimationData(FileManager.Instance.CurrentFile,
                                                                                 newpageAnimation);
                            }
                            else
                            {
                                FileManager.Instance.ChangeEndPageAnimationData(FileManager.Instance.CurrentFile,
                                                                               newpageAnimation);
                            }
                            // Refreshes the preview item for the side just replaced.
                            PageAnimationManager.Instance.GetSelectPageAniPreview(previewObj, tailData.IsHead);
                            DlgToast.ShowToast("已应用动画");
                        }
                    }
                }
                // Copies of the other side's animations complete the after-state. Applying a tail
                // to a file with a head gives [new tail, head copy].
                for (int i = 0; i < FileManager.Instance.CurrentFile.PageAnimationCount; i++)
                {
                    if (FileManager.Instance.CurrentFile.GetPageAnimation(i).isHead != tailData.IsHead)
                    {
                        PageAnimation pageAnimation = FileManager.Instance.CurrentFile.GetPageAnimation(i);
                        PageAnimation oldpageAnimation = new PageAnimation();
                        oldpageAnimation.guid = pageAnimation.guid;
                        oldpageAnimation.cover = pageAnimation.cover;
                        oldpageAnimation.isHead = pageAnimation.isHead;
                        oldpageAnimation.index = pageAnimation.index;
                        oldpageAnimation.name = pageAnimation.name;
                        newAnimations.Add(oldpageAnimation);
                    }
                }
                // The operation is recorded after the change has been made, with the after list
                // passed before the before list.
                UndoRedoPageAnimationChangeData undo_redoMedia = new UndoRedoPageAnimationChangeData(
                    FileManager.Instance.CurrentFile, newAnimations, oldAnimations);
                UndoRedoManager.Instance.AddOperation(undo_redoMedia);
            }
        }

        /// <summary>
        /// Applies recommedDatas[0] as the opening animation: snapshots the file's animations, adds
        /// or replaces the begin entry, refreshes the preview, closes the options and records
        /// undo/redo. The existence check uses temp.isHead, but the add and change calls are always
        /// the begin variants, so the first entry needs to convert to a head animation.
        /// </summary>
        private void ApplyBegin()
        {
            List<PageAnimation> oldAnimations = new List<PageAnimation>();

            for (int i = 0; i < FileManager.Instance.CurrentFile.PageAnimationCount; i++)
            {
                PageAnimation pageAnimation = FileManager.Instance.CurrentFile.GetPageAnimation(i);
                PageAnimation oldpageAnimation = new PageAnimation();
                oldpageAnimation.guid = pageAnimation.guid;
                oldpageAnimation.cover = pageAnimation.cover;
                oldpageAnimation.isHead = pageAnimation.isHead;
                oldpageAnimation.index = pageAnimation.index;
                oldpageAnimation.name = pageAnimation.name;
                oldAnimations.Add(oldpageAnimation);
            }
            PageAnimation temp = PageAnimationManager.Instance.DataToSave(recommedDatas[0]);
            bool isHasAnim = true;
            for (int i = 0; i < FileManager.Instance.CurrentFile.PageAnimationCount; i++)
            {
                if (FileManager.Instance.CurrentFile.GetPageAnimation(i).isHead == temp.isHead)
                {
                    isHasAnim = false;
                    break;
                }
            }
            if (isHasAnim == true)
            {
                FileManager.Instance.AddBeginPageAnimation(FileManager.Instance.CurrentFile, temp);
                FileManager.Instance.SetFileIsDirty(FileManager.Instance.CurrentFile, true);
            }
            else
            {
                FileManager.Instance.ChangeBeginPageAnimationData(FileManager.Instance.CurrentFile, temp);
            }
            List<PageAnimation> newAnimations = new List<PageAnimation>();
            newAnimations.Add(temp);
            for (int i = 0; i < FileManager.Instance.CurrentFile.PageAnimationCount; i++)
            {
                if (FileManager.Instance.CurrentFile.GetPageAnimation(i).isHead != temp.isHead)
                {
                    PageAnimation newpageAnimation = FileManager.Instance.CurrentFile.GetPageAnimation(i);
                    PageAnimation oldpageAnimation = new PageAnimation();
                    oldpageAnimation.guid = newpageAnimation.guid;
                    oldpageAnimation.cover = newpageAnimation.cover;
                    oldpageAnimation.isHead = newpageAnimation.isHead;
                    oldpageAnimation.index = newpageAnimation.index;
                    oldpageAnimation.name = newpageAnimation.name;
                    newAnimations.Add(oldpageAnimation);
                }
            }
            PageAnimationManager.Instance.GetSelectPageAniPreview(previewObj, temp.isHead);
            // Re-enables the Apply button's image and closes the options panel once applied.
            _apply.GetComponent<Image>().enabled = true;
            _applyChild.SetActive(false);
            DlgToast.ShowToast("已应用动画");
            // directory keeps a two-slot array per file, slot 0 for the opening and slot 1 for the
            // closing animation; a file without an entry gets {temp, null}.
            if (PageAnimationManager.Instance.directory.ContainsKey(FileManager.Instance.CurrentFile))
            {
                PageAnimationManager.Instance.directory[FileManager.Instance.CurrentFile][0] = temp;
            }
            else
            {
                PageAnimationManager.Instance.directory.Add(FileManager.Instance.CurrentFile,
                    new PageAnimation[] { temp, null });
            }
            UndoRedoPageAnimationChangeData undo_redoMedia = new UndoRedoPageAnimationChangeData(FileManager.Instance.CurrentFile, newAnimations, oldAnimations);
            UndoRedoManager.Instance.AddOperation(undo_redoMedia);
        }

        /// <summary>
        /// Same steps as ApplyBegin for recommedDatas[1], using the end add and change calls and
        /// slot 1 of directory. Here the undo operation is recorded before the preview refresh and
        /// toast.
        /// </summary>
        private void ApplyEnd()
        {
            List<PageAnimation> oldAnimations = new List<PageAnimation>();

            for (int i = 0; i < FileManager.Instance.CurrentFile.PageAnimationCount; i++)
            {
                PageAnimation pageAnimation = FileManager.Instance.CurrentFile.GetPageAnimation(i);
                PageAnimation oldpageAnimation = new PageAnimation();
                oldpageAnimation.guid = pageAnimation.guid;
                oldpageAnimation.cover = pageAnimation.cover;
                oldpageAnimation.isHead = pageAnimation.isHead;
                oldpageAnimation.index = pageAnimation.index;
                oldpageAnimation.name = pageAnimation.name;
                oldAnimations.Add(oldpageAnimation);
            }
            PageAnimation temp = PageAnimationManager.Instance.DataToSave(recommedDatas[1]);
            bool isHasAnim = true;
            for (int i = 0; i < FileManager.Instance.CurrentFile.PageAnimationCount; i++)
            {
                if (FileManager.Instance.CurrentFile.GetPageAnimation(i).isHead == temp.isHead)
                {
                    isHasAnim = false;
                    break;
                }
            }
            if (isHasAnim == true)
            {
                FileManager.Instance.AddEndPageAnimation(FileManager.Instance.CurrentFile, temp);
                FileManager.Instance.SetFileIsDirty(FileManager.Instance.CurrentFile, true);
            }
            else
            {
                FileManager.Instance.ChangeEndPageAnimationData(FileManager.Instance.CurrentFile, temp);
            }
            List<PageAnimation> newAnimations = new List<PageAnimation>();
            newAnimations.Add(temp);
            for (int i = 0; i < FileManager.Instance.CurrentFile.PageAnimationCount; i++)
            {
                if (FileManager.Instance.CurrentFile.GetPageAnimation(i).isHead != temp.isHead)
                {
                    PageAnimation newpageAnimation = FileManager.Instance.CurrentFile.GetPageAnimation(i);
                    PageAnimation oldpageAnimation = new PageAnimation();
                    oldpageAnimation.guid = newpageAnimation.guid;
                    oldpageAnimation.cover = newpageAnimation.cover;
                    oldpageAnimation.isHead = newpageAnimation.isHead;
                    oldpageAnimation.index = newpageAnimation.index;
                    oldpageAnimation.name = newpageAnimation.name;
                    newAnimations.Add(oldpageAnimation);
                }
            }
            UndoRedoPageAnimationChangeData undo_redoMedia = new UndoRedoPageAnimationChangeData(FileManager.Instance.CurrentFile, newAnimations, oldAnimations);
            UndoRedoManager.Instance.AddOperation(undo_redoMedia);
            PageAnimationManager.Instance.GetSelectPageAniPreview(previewObj, temp.isHead);
            _apply.GetComponent<Image>().enabled = true;
            _applyChild.SetActive(false);
            DlgToast.ShowToast("已应用动画");
            if (PageAnimationManager.Instance.directory.ContainsKey(FileManager.Instance.CurrentFile))
            {
                PageAnimationManager.Instance.directory[FileManager.Instance.CurrentFile][1] = temp;
            }
            else
            {
                PageAnimationManager.Instance.directory.Add(FileManager.Instance.CurrentFile,
                    new PageAnimation[] { null, temp });
            }
        }

        /// <summary>
        /// Applies each recommended clip in array order, routing it by its converted isHead to slot
        /// 0 or 1 of directory and to the begin or end calls. Unlike the other apply methods,
        /// newAnimations holds only the applied clips, for example [head, tail] for a two-entry
        /// array, with no copies of other animations.
        /// </summary>
        private void ApplyAll()
        {
            List<PageAnimation> oldAnimations = new List<PageAnimation>();
            for (int i = 0; i < FileManager.Instance.CurrentFile.PageAnimationCount; i++)
            {
                PageAnimation pageAnimation = FileManager.Instance.CurrentFile.GetPageAnimation(i);
                PageAnimation oldpageAnimation = new PageAnimation();
                oldpageAnimation.guid = pageAnimation.guid;
                oldpageAnimation.cover = pageAnimation.cover;
                oldpageAnimation.isHead = pageAnimation.isHead;
                oldpageAnimation.index = pageAnimation.index;
                oldpageAnimation.name = pageAnimation.name;
                oldAnimations.Add(oldpageAnimation);
            }
            List<PageAnimation> newAnimations = new List<PageAnimation>();
            for (int i = 0; i < recommedDatas.Length; i++)
            {
                PageAnimation temp = PageAnimationManager.Instance.DataToSave(recommedDatas[i]);
                // Each entry is checked against the file as left by earlier entries, so two head
                // entries would add the first and then replace it with the second.
                if (temp.isHead)
                {
                    if (PageAnimationManager.Instance.directory.ContainsKey(FileManager.Instance.CurrentFile))
                    {
                        PageAnimationManager.Instance.directory[FileManager.Instance.CurrentFile][0] = temp;
                    }
                    else
                    {
                        PageAnimationManager.Instance.directory.Add(FileManager.Instance.CurrentFile, new PageAnimation[] { temp, null });
                    }
                    bool isHasAnim = true;
                    for (int j = 0; j < FileManager.Instance.CurrentFile.PageAnimationCount; j++)
                    {
                        if (FileManager.Instance.CurrentFile.GetPageAnimation(j).isHead == temp.isHead)
                        {
                            isHasAnim = false;
                            break;
                        }
                    }
                    if (isHasAnim == true)
                    {
                        FileManager.Instance.AddBeginPageAnimation(FileManager.Instance.CurrentFile, temp);
                        FileManager.Instance.SetFileIsDirty(FileManager.Instance.CurrentFile, true);
                    }
                    else
                    {
                        FileManager.Instance.ChangeBeginPageAnimationData(FileManager.Instance.CurrentFile, temp);
                    }
                    newAnimations.Add(temp);
                    PageAnimationManager.Instance.GetSelectPageAniPreview(previewObj, recommedDatas[i].IsHead);
                }
                else
                {
                    if (PageAnimationManager.Instance.directory.ContainsKey(FileManager.Instance.CurrentFile))
                    {
                        PageAnimationManager.Instance.directory[FileManager.Instance.CurrentFile][1] = temp;
                    }
                    else
                    {
                        PageAnimationManager.Instance.directory.Add(FileManager.Instance.CurrentFile, new PageAnimation[] { null, temp });
                    }
                    bool isHasAnim = true;
                    for (int j = 0; j < FileManager.Instance.CurrentFile.PageAnimationCount; j++)
                    {
                        if (FileManager.Instance.CurrentFile.GetPageAnimation(j).isHead == temp.isHead)
                        {
                            isHasAnim = false;
                            break;
                        }
                    }
                    if (isHasAnim == true)
                    {
                        FileManager.Instance.AddEndPageAnimation(FileManager.Instance.CurrentFile, temp);
                        FileManager.Instance.SetFileIsDirty(FileManager.Instance.CurrentFile, true);
                    }
                    else
                    {
                        FileManager.Instance.ChangeEndPageAnimationData(FileManager.Instance.CurrentFile, temp);
                    }
                    newAnimations.Add(temp);
                    PageAnimationManager.Instance.GetSelectPageAniPreview(previewObj, temp.isHead);
                }
            }
            UndoRedoPageAnimationChangeData undo_redoMedia = new UndoRedoPageAnimationChangeData(FileManager.Instance.CurrentFile, newAnimations, oldAnimations);
            UndoRedoManager.Instance.AddOperation(undo_redoMedia);
            DlgToast.ShowToast("已应用动画");
            _apply.GetComponent<Image>().enabled = true;
            _applyChild.SetActive(false);
        }

        /// <summary>
        /// Stops the video and closes; preview dialogs are not closed by Close, so Quit and the
        /// state and file handlers are what end them.
        /// </summary>
        private void QuitPreview()
        {
            _player.Stop();
            UIManager.Instance.Close(this);
        }

        /// <summary>
        /// Single-clip setup: the clip becomes tailData, and its Guid becomes the path Start loads.
        /// </summary>
        public void SetData(PageAniData data)
        {
            tailData = data;
            path = tailData.Guid;
        }

        /// <summary>
        /// Loads a clip only to check its length: the dialog's images are hidden and, once ready,
        /// the duration picks a callback, then playback stops and the dialog closes. More than 10 s
        /// calls callbackFals, up to 10 s calls callback; for example, 12.5 s goes to callbackFals
        /// and exactly 10 s to callback. Either callback may be null.
        /// </summary>
        public void LoadUrl(string localPath, System.Action callback, System.Action callbackFals)
        {
            path = localPath;
            _player.Load(path);
            GetComponent<Image>().enabled = false;
            transform.Find("PageAniPlay/Image").gameObject.SetActive(false);
            transform.Find("PageAniPlay").GetComponent<RawImage>().enabled = false;
            // Clearing the runtime listeners also drops OnMovieReady, so the clip is never started
            // through OnMovieReady.
            mediaPlayer.OnMovieReady.RemoveAllListeners();
            mediaPlayer.OnMovieReady.AddListener(() =>
            {
                if (playController.slave.mediaVideoInfo.durationS > 10)
                {
                    callbackFals?.Invoke();
                }
                else
                {
                    callback?.Invoke();
                }
                mediaPlayer.Stop();
                UIManager.Instance.Close(this);
            });
        } 

        /// <summary>
        /// Recommend setup: one array serves as both recommedDatas and tailDatas, and its first
        /// clip's Guid is the path Start loads. OnMovieReady, OnMovieEnd and ApplyEnd read index 1,
        /// so the array needs two elements.
        /// </summary>
        public void SetDatas(PageAniData[] data)
        {
            recommedDatas = data;
            tailDatas = data;
            path = tailDatas[0].Guid;
        }

        /// <summary>
        /// Raises hasPlayEnd when the second recommended clip is the one ready, hides cover and
        /// replay, and plays. After SetData, tailDatas keeps its null second slot, so the flag is
        /// never raised here.
        /// </summary>
        private void OnMovieReady()
        {
            if (tailDatas[1]!=null && path == tailDatas[1].Guid)
            {
                hasPlayEnd = true;
            }
            cover.gameObject.SetActive(false);
            replayButton.gameObject.SetActive(false);
            mediaPlayer.Play();
        }

        /// <summary>
        /// In edit mode, recommend playback chains from the first clip to the second and shows the
        /// first clip's cover after the second ends; a single-clip preview shows its own cover. In
        /// play mode, an opening clip clears the current page animation, and a closing clip
        /// advances the slideshow, shows the tip and hides the page.
        /// </summary>
        private void OnMovieEnd()
        {
            DlgPlayMode playMode = UIManager.Instance.GetExistDlg<DlgPlayMode>();
            if (PPTStateManager.Instance.CurState == FSMStateEnum.Edit)
            {
                if (_isRecommend)
                {
                    if (tailDatas != null && tailDatas[1] != null)
                    {
                        // The first clip has ended: load the second and let PlayEnd raise
                        // hasPlayEnd after 2 s unless OnMovieReady does it first.
                        if (path != tailDatas[1].Guid)
                        {
                            replayButton.gameObject.SetActive(false);
                            cover.gameObject.SetActive(false);
                            path = tailDatas[1].Guid;
                            mediaPlayer.Load(tailDatas[1].Guid);
                            StartCoroutine(PlayEnd());
                        }
                        // This also runs right after the branch above, but hasPlayEnd has not yet
                        // been raised for the new clip, so the cover waits for the second clip's
                        // end.
                        if (path == tailDatas[1].Guid && hasPlayEnd == true)
                        {
                            cover.gameObject.SetActive(true);
                            replayButton.gameObject.SetActive(true);
                            // The cover uses the first clip's image, which matches ReplayMovie
                            // restarting from the first clip.
                            cover.texture = _3DPPT_IMAGE.ImageLoader.Instance.LoadTexture2D(tailDatas[0].Cover, false);
                            hasPlayEnd = false;
                        }
                    }
                }
                else
                {
                    if (_isPreview)
                    {
                        replayButton.gameObject.SetActive(true);
                        cover.gameObject.SetActive(true);
                        cover.texture = _3DPPT_IMAGE.ImageLoader.Instance.LoadTexture2D(tailData.Cover, false);
                    }
                }
            }
            else
            {
                if (tailData != null)
                {
                    if (tailData.IsHead)
                    {
                        PageAnimationManager.Instance.SetCurrentPageAnimation(null);
                    }
                }
                // The tip's activeInHierarchy gates the advance: a closing clip that ends while
                // the tip is already active does not switch pages.
                if (isEnd && !(playMode.transform.Find("BtnPlayOverTip")).gameObject.activeInHierarchy)      //尾页动画播放完毕跳转下一页
                {
                    PlayControl.Instance.SwitchNextPage();
                    // 统计数据上报
                    StatisticManager.Instance.StatisticEvent(StatisticEventImpl.Instance.statisticData[StatisticEventType.Play_PrevPage]);
                    // Each switch reports the same Play_PrevPage statistic, so in this mode it is
                    // reported twice.
                    if (RunEnvironment.Instance.PlayModeType != PlayModeType.NORMALPLAY) // 这种情况下需要跳转两页
                    {
                        PlayControl.Instance.SwitchNextPage();
                        // 统计数据上报
                        StatisticManager.Instance.StatisticEvent(StatisticEventImpl.Instance.statisticData[StatisticEventType.Play_PrevPage]);
                    }
                    if (playMode != null)
                    {
                        playMode.SetPlayOverTipVisiable(true);
                    }
                    //尾页动画播放完毕将页面设为不可见
                    PageInstance updatingPage = FileManager.Instance.GetPage(FileManager.Instance.CurrentFile, FileManager.Instance.CurrentFile.CurrentPageIndex);
                    updatingPage.SetActive(false);
                }
            }
        }

        /// <summary>
        /// Raises hasPlayEnd two seconds after the second clip starts loading, so the cover can
        /// still appear after that clip even if OnMovieReady has not raised the flag.
        /// </summary>
        private IEnumerator PlayEnd()
        {
            yield return new WaitForSeconds(2f);
            hasPlayEnd = true;
        }

        /// <summary>
        /// Runs on playController's end event. For a closing clip with DlgPlayMode open, it
        /// restores the tip's background, icon and text and has DlgPlayMode reset the tip text
        /// position. Non-preview dialogs are then closed.
        /// </summary>
        private void Close()
        {
            DlgPlayMode playMode = UIManager.Instance.GetExistDlg<DlgPlayMode>();
            if (isEnd && playMode != null)
            {
                //退出放映状态操作
                Transform btnPlayOverTip = playMode.transform.Find("BtnPlayOverTip");
                btnPlayOverTip.GetComponent<Image>().enabled = true;
                btnPlayOverTip.Find("Image").GetComponent<Image>().enabled = true;
                btnPlayOverTip.GetComponentInChildren<Text>().enabled = true;
                // SendMessage looks up the method by name on playMode's GameObject.
                playMode?.SendMessage("ResetPlayOverTipTextPos");
            }
            if (_isPreview != true)
            {
                UIManager.Instance.Close(this);
            }  
        }

        /// <summary>
        /// Gets or replaces the path Start loads; setting it after Start does not reload the clip.
        /// </summary>
        public string SetPath
        {
            get
            {
                return path;
            }
            set
            {
                path = value;
            }
        }


        /// <summary>
        /// Write-only setters for the flags Start, Close and OnMovieEnd read; they take effect in
        /// Start only when set before it runs.
        /// </summary>
        public bool GetIsPreview
        {
            set
            {
                _isPreview = value;
            }
        }

        public bool GetIsRecommend
        {
            set
            {
                _isRecommend = value;
            }
        }

        public bool GetIsEnd
        {
            set
            {
                _isEndTail = value;
            }
        }
        /// <summary>
        /// Stores the first argument as endPlane, which OnExit activates.
        /// </summary>
        public void GetEndPlane(GameObject text, GameObject panel)
        {
            endPlane = text;
        }

        public void GetPreviewItemObj(GameObject gameObject)
        {
            previewObj = gameObject;
        }

        /// <summary>
        /// Looks up the FileManager item for the object; the as-cast yields null when the item is
        /// missing or is not an ItemWordCloud.
        /// </summary>
        ItemWordCloud GetItemWordCloud(GameObject wordCloudObj)
        {
            return FileManager.Instance.GetItem(wordCloudObj) as ItemWordCloud;
        }

        /// <summary>
        /// Starts a word cloud only when its object is active in the hierarchy and its item's
        /// PlayType is Auto; other objects are left as they are.
        /// </summary>
        private void AutoPlayAnimation(GameObject wordCloudObj)
        {
            if (wordCloudObj.activeInHierarchy == false)
            {
                return;
            }
            ItemWordCloud item = GetItemWordCloud(wordCloudObj);
            if (item != null)
            {
                if (item.ItemData.PlayType == WordCloudPlayType.Auto)
                {
                    item.Play();
                }
            }
        }

        /// <summary>
        /// Stops the word cloud item behind the object and ignores objects that have none.
        /// </summary>
        private void StopPlayAnimation(GameObject wordCloudObj)
        {
            var item = GetItemWordCloud(wordCloudObj);
            if (item != null)
            {
                item.Stop();
            }
        }

        public void RegisterModal()
        {
            ModalProxy.Instance.RegisterModal(this);
        }

        public override void GotFocus()
        {
        }

        /// <summary>
        /// Closes the dialog on the key-up of F5 or Escape pressed alone; any combination with a
        /// second key is ignored.
        /// </summary>
        private void OnKeyboardEventListener(KeyboardManager.ResonseInfo eventinfo)
        {
            if (eventinfo != null && eventinfo.keys != null)
            {
                if (eventinfo.keys.Count == 1 && eventinfo.isKeyUp)
                {
                    if (eventinfo.keys.Contains(KeyCode.F5) || eventinfo.keys.Contains(KeyCode.Escape))
                    {
                        UIManager.Instance.Close(this);
                    }
                }
            }
        }

        /// <summary>
        /// Losing focus removes this object as a keyboard response target.
        /// </summary>
        public override void LostFocus()
        {
            KeyboardInputControl.Instance.RemoveResponseKeyboardTarget(gameObject);
        }

        public void UnregisterModal()
        {
            ModalProxy.Instance.UnregisterModal(this);
        }

        /// <summary>
        /// Closes the options panel on left clicks except on objects named with ArrowDown or whose
        /// parent's name contains Apply. ApplyBegin's parent ApplyChild matches, so clicking an
        /// option or the arrow does not close the panel here.
        /// </summary>
        private void OnMouseDown(MouseManager.ResonseInfo eventinfo)
        {
            if (!eventinfo.objTarget.name.Contains("ArrowDown") && !eventinfo.objTarget.transform.parent.name.Contains("Apply"))
            {
                _applyChild.SetActive(false);
            }
        }
    }
}
