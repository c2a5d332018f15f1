/*
 * Drives the begin and end page-animation toggles and their resource buttons, which are found
 * under this object's transform, and keeps them in step with the current file's page animations.
 * Awake looks up the UI children and then subscribes to file, parse, page-animation, state and
 * left-mouse-up events; OnDestroy removes the same subscriptions. A toggle's value-change handler
 * edits the file directly. It caches removed animations in PageAnimationManager.directory under
 * the file, with slot 0 for begin and slot 1 for end, so turning the toggle back on restores them.
 * A left click below a toggle queues an undoable add or delete instead. RefreshToggleState works
 * out both toggles, their background images and the button states from the file's animation list
 * whenever the file or its animations change.
 */
using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using PriviZo.InputEvent;
using EltaTix;
using EltaTix.UndoRedoOperations;
using PriviZo.PPTFile;
using GalroRo;
using Newtonsoft.Json;
using SylaTec; 
using System.Linq;
using SylaTec.LO;

namespace EltaTix
{
    internal class PageAniToggleManager : MonoBehaviour
    {

        // 开场动画Toggle
        private static Toggle beginTog;
        // 结束动画Toggle
        private static Toggle endTog;
        //缺失动画提示
        private GameObject tips;

        /// <summary>
        /// Like beginTog and endTog, these are static, so all instances share them and the last
        /// instance to run Awake sets them. Each button is interactable only while its toggle is
        /// on.
        /// </summary>
        private static Button _headButton;
        private static Button _endButton;

        /// <summary>
        /// Background images of the two toggles. Each is hidden while its toggle is on and shown
        /// while it is off.
        /// </summary>
        private Image beginToggleImage;
        private Image endToggleImage;

        /// <summary>
        /// Each child is looked up by a fixed relative path. A handler is attached only when both
        /// the transform and the component exist, so a missing child leaves its field null.
        /// </summary>
        void Awake()
        {
            #region 开场动画

            //UI引用
            Transform beginToggleTransform = transform.Find("BeginPageAni/BeginPageAniToggle");
            if (beginToggleTransform != null)
            {
                beginTog = beginToggleTransform.GetComponent<Toggle>();
                if (beginTog != null)
                    beginTog.onValueChanged.AddListener(this.OnBeginToggleVauleChange);
            }
            Transform endToggleTransform = transform.Find("EndPageAni/EndPageAniToggle");
            if (endToggleTransform != null)
            {
                endTog = endToggleTransform.GetComponent<Toggle>();
                if (endTog != null)
                    endTog.onValueChanged.AddListener(this.OnEndToggleVauleChange);
            }
            Transform headButtonTransform = transform.Find("BeginPageAni/ButOpenRes");
            if (headButtonTransform != null)
            {
                _headButton = headButtonTransform.GetComponent<Button>();
                if (_headButton != null)
                    _headButton.onClick.AddListener(this.OpenBeginResources);
            }
            Transform _endButtonTransform = transform.Find("EndPageAni/ButOpenRes");
            if (_endButtonTransform != null)
            {
                _endButton = _endButtonTransform.GetComponent<Button>();
                if (_endButton != null)
                    _endButton.onClick.AddListener(this.OpenEndResources);
            }

            Transform tipsTransform = transform.Find("DlgInsertPageAniTips");
            if (tipsTransform != null)
            {
                tips = tipsTransform.gameObject;
                // The insert tip starts hidden and is only shown by ShowTips.
                if (tips != null) tips.SetActive(false);
            }

            Transform beginTogImg = transform.Find("BeginPageAni/BeginPageAniToggle/Background");
            if (beginTogImg != null)
            {
                beginToggleImage = beginTogImg.GetComponent<Image>();
            }

            #endregion
            // Unlike the other lookups, this one goes through FindDeepChild with a path that
            // starts at the toggle rather than at this object.
            Transform endTogImg = transform.FindDeepChild("EndPageAniToggle/Background", true);
            if (endTogImg != null)
                endToggleImage = endTogImg.GetComponent<Image>();

            // Sets the toggles for whatever file is already current before any events are
            // subscribed.
            RefreshToggleState();

            //事件相关
            PageAnimationManager.Instance.OnUsePageAnimationChanged += Instance_OnUsePageAnimationChanged;
            // Every subscription here has a matching removal in OnDestroy. A new subscription
            // needs its own removal there so that its handler is not called after this object is
            // destroyed.
            FileManager.Instance.OnFileSwitchCompeleted += Instance_OnFileSwitchCompeleted;
            FileManager.Instance.OnFileSwitchStart += Instance_OnFileSwitchStart;
            FileManager.Instance.OnPageAnimationAdded += Instance_OnPageAnimationAdded;
            FileManager.Instance.OnPageAnimationRemoved += Instance_OnPageAnimationRemoved;
            //判断文件动画是解析过的
            LOParseManager.Instance.OnParseCompletedEvent += Instance_OnParseCompletedEvent;
            FileManager.Instance.OnPageAnimationChanged += Instance_OnPageAnimationChanged;
            //鼠标响应事件注册
            MouseManager.Instance.AddMouseEventListener(EMouseEvent.Up, EMouseKey.Left, OnMouseEvent);
            PPTStateManager.Instance.OnStateTransitionChanged += Instance_OnStateTransitionChanged;
            
            FileManager.Instance.OnFileOpenCompeleted += Instance_OnFileOpenCompeleted;
        }

        void OnDestroy()
        {
            PageAnimationManager.Instance.OnUsePageAnimationChanged -= Instance_OnUsePageAnimationChanged;
            FileManager.Instance.OnFileSwitchCompeleted -= Instance_OnFileSwitchCompeleted;
            FileManager.Instance.OnPageAnimationAdded -= Instance_OnPageAnimationAdded;
            FileManager.Instance.OnPageAnimationRemoved -= Instance_OnPageAnimationRemoved;
            LOParseManager.Instance.OnParseCompletedEvent -= Instance_OnParseCompletedEvent;
            FileManager.Instance.OnPageAnimationChanged -= Instance_OnPageAnimationChanged;
            PPTStateManager.Instance.OnStateTransitionChanged -= Instance_OnStateTransitionChanged;
            FileManager.Instance.OnFileOpenCompeleted -= Instance_OnFileOpenCompeleted;
            FileManager.Instance.OnFileSwitchStart -= Instance_OnFileSwitchStart;
            MouseManager.Instance.RemoveMouseEventListener(EMouseEvent.Up, EMouseKey.Left, OnMouseEvent);
        }

        /// <summary>
        /// Disabling the object stops running coroutines, which can leave a tip shown by ShowTips
        /// visible. Hiding it on each enable clears that state.
        /// </summary>
        void OnEnable()
        {
            tips.SetActive(false);
        }

        private void Instance_OnFileOpenCompeleted(object sender, FileOpenedEventArgs e)
        {
            if(e.File!=null && RunEnvironment.Instance.PlayModeType == PlayModeType.LessonOffice)
            {
            }
        }

        private void Instance_OnStateTransitionChanged(object sender, StateTransitionEventArgs e)
        {
            switch (e.CurState)
            {
                case FSMStateEnum.Edit:
                    break;
                case FSMStateEnum.Play:
                    break;
                case FSMStateEnum.None:
                    break;
            }
        }

        //解析回调文件匹配当前文件的时候提示解析出文件动画
        private void Instance_OnParseCompletedEvent(object sender, PriviZo.PPTParse.ParseCompeletedEventArgs e)
        {
            // Acts only while page animations are in use and a file is open. A parse result for
            // the current file shows the tip at once. Any other file's name is queued in
            // parsedFile so that the tip appears when that file is switched to.
            if (FileManager.Instance.CurrentFile != null && PageAnimationManager.Instance.IsUsePageAnimation)
            {
                string fileName = Path.GetFileNameWithoutExtension(e.FilePath);
                Debug.LogError(fileName);
                // The parsed path is reduced to its bare name, so "Lesson1.pptx" gives "Lesson1".
                // A match therefore needs CurrentFile.FileName to hold the name without its
                // extension.
                if (fileName == FileManager.Instance.CurrentFile.FileName)
                {
                    StartCoroutine(ShowTips());
                }
                else
                {
                    PageAnimationManager.Instance.parsedFile.Add(fileName);
                }
            }
        }

        IEnumerator GetFilePatg()
        {
            yield return new WaitForSeconds(0.04f);
        }

        IEnumerator DelayPlayBeginAni()
        {
            yield return new WaitForEndOfFrame();
            PageAnimationManager.Instance.PlayBeginPageAnimation();
        }

        /// <summary>
        /// Any page-animation change on the current file marks that file dirty. Changes reported
        /// for other files are ignored here.
        /// </summary>
        private void Instance_OnPageAnimationChanged(object sender, PageAnimationChangedEventArgs e)
        {
            //文件动画发生变化设置文件脏标记
            if (e.File == FileManager.Instance.CurrentFile)
            {
                FileManager.Instance.SetFileIsDirty(FileManager.Instance.CurrentFile, true);  
            }
        }

        void Instance_OnUsePageAnimationChanged(object sender, EventArgs e)
        {
            RefreshToggleState();
        }

        /// <summary>
        /// Hides the tip before the switch so that a tip about the old file does not stay up over
        /// the new one.
        /// </summary>
        void Instance_OnFileSwitchStart(object sender, FileSwitchEventArgs e)
        {
            tips.SetActive(false);
        }

        /// <summary>
        /// Refreshes the toggles first. If the new current file was parsed while another file was
        /// current, the tip is shown once and the name is removed, so later switches do not repeat
        /// it.
        /// </summary>
        void Instance_OnFileSwitchCompeleted(object sender, FileSwitchEventArgs e)
        {
            RefreshToggleState();
            if (e.CurrentFile != null)
            {
                if (PageAnimationManager.Instance.parsedFile.Contains(e.CurrentFile.FileName))
                {
                    StartCoroutine(ShowTips());
                    PageAnimationManager.Instance.parsedFile.Remove(e.CurrentFile.FileName);
                }
                

            }
        }

        void Instance_OnPageAnimationRemoved(object sender, PageAnimationRemoveEventArgs e)
        {
            // The toggles always reflect CurrentFile, so removals from other files need no
            // refresh.
            if (e.File == FileManager.Instance.CurrentFile)
            {
                RefreshToggleState();
            }
        }

        void Instance_OnPageAnimationAdded(object sender, PageAnimationAddEventArgs e)
        {
            // The same rule applies as for removals: only additions to the current file trigger a
            // refresh.
            if (e.File == FileManager.Instance.CurrentFile)
            {
                RefreshToggleState();
            }
        }

        /// <summary>
        /// Shows the tip for three seconds. The coroutine belongs to this MonoBehaviour, so
        /// deactivating the object stops it early, and OnEnable then hides the tip.
        /// </summary>
        IEnumerator ShowTips() {
            tips.SetActive(true);
            yield return new WaitForSeconds(3);
            tips.SetActive(false);
        }

        /// <summary>
        /// Fires whenever beginTog.isOn changes, including the assignments made in
        /// RefreshToggleState, not only on user clicks. The resource button follows the toggle even
        /// when no file is open.
        /// </summary>
        void OnBeginToggleVauleChange(bool value)
        {
            if (PageAnimationManager.Instance.IsUsePageAnimation && FileManager.Instance.CurrentFile != null)
            {
                // Makes sure the file has a two-slot cache entry: slot 0 holds the begin animation
                // and slot 1 the end one.
                if (!PageAnimationManager.Instance.directory.ContainsKey(FileManager.Instance.CurrentFile))
                {
                    PageAnimationManager.Instance.directory.Add(FileManager.Instance.CurrentFile, new PageAnimation[2]);
                }
                if (value)
                {
                    beginToggleImage.enabled = false;
                    // When nothing is cached, a default begin animation is created, added to the
                    // file and cached. Otherwise the cached one is added again, so switching the
                    // toggle off and on restores the earlier choice.
                    if (PageAnimationManager.Instance.directory[FileManager.Instance.CurrentFile][0] == null)
                    {
                        PageAnimation pageAnimation = DefaltBeginPageAnimation();
                        FileManager.Instance.AddBeginPageAnimation(FileManager.Instance.CurrentFile, pageAnimation);
                        PageAnimationManager.Instance.directory[FileManager.Instance.CurrentFile][0] = pageAnimation;
                    }
                    else
                    {
                        
                        FileManager.Instance.AddBeginPageAnimation(FileManager.Instance.CurrentFile,PageAnimationManager.Instance.directory[FileManager.Instance.CurrentFile][0]);
                    }
                }
                else
                {
                    // Turning the toggle off caches each head animation into slot 0 before
                    // removing it from the file. If there is more than one, the last one cached
                    // stays in the slot.
                    for (int i = 0; i < FileManager.Instance.CurrentFile.PageAnimationCount; i++)
                    {
                        PageAnimation pageAnimation = FileManager.Instance.CurrentFile.GetPageAnimation(i);
                        if (pageAnimation.isHead)
                        {
                            if (PageAnimationManager.Instance.directory.ContainsKey(FileManager.Instance.CurrentFile))
                            {
                                PageAnimationManager.Instance.directory[FileManager.Instance.CurrentFile][0] = pageAnimation;
                            }
                            else
                            {
                                PageAnimationManager.Instance.directory.Add(FileManager.Instance.CurrentFile, new PageAnimation[2]{pageAnimation,null});
                            }
                            FileManager.Instance.RemovePageAnimation(FileManager.Instance.CurrentFile,new List<PageAnimation>(){pageAnimation});
                        }
                    }
                    // Clears the current selection only when it is a begin animation, so a
                    // selected end animation stays selected.
                    if (PageAnimationManager.Instance.CurrentPageAnimation != null)
                    {
                        if (PageAnimationManager.Instance.CurrentPageAnimation.isHead)
                        {
                            PageAnimationManager.Instance.SetCurrentPageAnimation(null);
                        }
                    }
                }
            }
            _headButton.interactable = value;
        }

        /// <summary>
        /// Mirrors the begin handler for slot 1. Any animation whose isHead is false counts as an
        /// end animation.
        /// </summary>
        void OnEndToggleVauleChange(bool value)
        {
            if (PageAnimationManager.Instance.IsUsePageAnimation && FileManager.Instance.CurrentFile != null)
            {
                if (!PageAnimationManager.Instance.directory.ContainsKey(FileManager.Instance.CurrentFile))
                {
                    PageAnimationManager.Instance.directory.Add(FileManager.Instance.CurrentFile, new PageAnimation[2]);
                }
                if (value)
                {
                    endToggleImage.enabled = false;
                    // With an empty slot 1 a default end animation is created, added and cached;
                    // otherwise the cached end animation is added again.
                    if (PageAnimationManager.Instance.directory[FileManager.Instance.CurrentFile][1] == null)
                    {
                        PageAnimation pageAnimation = DefaltEndPageAnimation();
                        FileManager.Instance.AddEndPageAnimation(FileManager.Instance.CurrentFile, pageAnimation);
                        PageAnimationManager.Instance.directory[FileManager.Instance.CurrentFile][1] = pageAnimation;
                    }
                    else
                    {
                        FileManager.Instance.AddEndPageAnimation(FileManager.Instance.CurrentFile, PageAnimationManager.Instance.directory[FileManager.Instance.CurrentFile][1]);
                    }
                }
                else
                {
                    // Each non-head animation is cached into slot 1 and then removed from the
                    // file.
                    for (int i = 0; i < FileManager.Instance.CurrentFile.PageAnimationCount; i++)
                    {
                        PageAnimation pageAnimation = FileManager.Instance.CurrentFile.GetPageAnimation(i);
                        if (!pageAnimation.isHead)
                        {
                            if (PageAnimationManager.Instance.directory.ContainsKey(FileManager.Instance.CurrentFile))
                            {
                                PageAnimationManager.Instance.directory[FileManager.Instance.CurrentFile][1] = pageAnimation;
                            }
                            else
                            {
                                PageAnimationManager.Instance.directory.Add(FileManager.Instance.CurrentFile, new PageAnimation[2]{null,pageAnimation});
                            }
                            FileManager.Instance.RemovePageAnimation(FileManager.Instance.CurrentFile, new List<PageAnimation>(){pageAnimation});
                        }
                    }
                    // Clears the selection only when it is an end animation, so a selected begin
                    // animation stays selected.
                    if (PageAnimationManager.Instance.CurrentPageAnimation != null)
                    {
                        if (!PageAnimationManager.Instance.CurrentPageAnimation.isHead)
                        {
                            PageAnimationManager.Instance.SetCurrentPageAnimation(null);
                        }
                    }
                }
            }
            _endButton.interactable = value;
        }

        /// <summary>
        /// 开场动画资源库
        /// </summary>
        void OpenBeginResources()
        {
            // Passes 1 to DlgPageAnimationRes.GetType for the begin button; OpenEndResources
            // passes -1 for the end button.
            int pageAnimationType = 1;
            UIManager.Instance.Open<DlgPageAnimationRes>().GetType(pageAnimationType);
        }

        /// <summary>
        /// 结束动画资源库
        /// </summary>
        void OpenEndResources()
        {
            int pageAnimationType = -1;
            UIManager.Instance.Open<DlgPageAnimationRes>().GetType(pageAnimationType);
        }

        /// <summary>
        /// Handles every left-button release but acts only when the target's grandparent has a name
        /// containing "PageAni", carries a Toggle, and a file is open. It goes through
        /// UndoRedoManager, so these edits can be undone.
        /// </summary>
        void OnMouseEvent(MouseManager.ResonseInfo eventinfo)
        {
            FileInstance fileInstance = FileManager.Instance.CurrentFile;
            // A root-level or first-level target has no grandparent and is ignored.
            Transform parent = eventinfo.objTarget.transform.parent != null ? eventinfo.objTarget.transform.parent.parent : null;
            if (parent != null && parent.name.Contains("PageAni") && fileInstance != null)
            {
                Toggle toggle = parent.GetComponent<Toggle>();
                if (toggle == null) return;
                // A name containing "Begin" selects head animations and slot 0. Any other matching
                // name is handled as the end toggle.
                if (parent.name.Contains("Begin"))
                {
                    // When the toggle reads on, the first head animation found is wrapped in an
                    // undoable delete. Only that one is removed, because the loop breaks after it.
                    if (toggle.isOn)
                    {
                        for (int i = 0; i < fileInstance.PageAnimationCount; i++)
                        {
                            if (fileInstance.GetPageAnimation(i).isHead)
                            {
                                PageAnimation pageAnimation = fileInstance.GetPageAnimation(i);
                                UndoRedoPageAnimationDelete undoRedoPageAnimationDelete = new UndoRedoPageAnimationDelete(fileInstance, new List<PageAnimation>() { pageAnimation });
                                PriviZo.UndoRedo.UndoRedoManager.Instance.AddOperation(undoRedoPageAnimationDelete);
                                break;
                            }
                        }
                    }
                    else
                    {
                        PageAnimation pageAnimation;
                        // When the toggle reads off, the cached slot-0 animation is added again as
                        // an undoable add. A fresh default is used when the file has no entry or
                        // the slot is empty.
                        if (!PageAnimationManager.Instance.directory.ContainsKey(fileInstance) ||
                            (PageAnimationManager.Instance.directory.ContainsKey(fileInstance) && PageAnimationManager.Instance.directory[fileInstance][0] == null))
                        {
                            pageAnimation = DefaltBeginPageAnimation();
                        }
                        else
                        {
                            pageAnimation = PageAnimationManager.Instance.directory[fileInstance][0];
                        }
                        UndoRedoPageAnimationAdd undoRedoPageAnimationAdd =
                            new UndoRedoPageAnimationAdd(fileInstance, pageAnimation);
                        PriviZo.UndoRedo.UndoRedoManager.Instance.AddOperation(undoRedoPageAnimationAdd);
                    }
                }
                else
                {
                    // Mirrors the begin branch, using non-head animations and slot 1.
                    if (toggle.isOn)
                    {
                        for (int i = 0; i < fileInstance.PageAnimationCount; i++)
                        {
                            if (!fileInstance.GetPageAnimation(i).isHead)
                            {
                                PageAnimation pageAnimation = fileInstance.GetPageAnimation(i);
                                UndoRedoPageAnimationDelete undoRedoPageAnimationDelete = new UndoRedoPageAnimationDelete(fileInstance, new List<PageAnimation>() { pageAnimation });
                                PriviZo.UndoRedo.UndoRedoManager.Instance.AddOperation(undoRedoPageAnimationDelete);
                                break;
                            }
                        }
                    }
                    else
                    {
                        PageAnimation pageAnimation;
                        if (!PageAnimationManager.Instance.directory.ContainsKey(fileInstance) ||
                            (PageAnimationManager.Instance.directory.ContainsKey(fileInstance) && PageAnimationManager.Instance.directory[fileInstance][1] == null))
                        {
                            pageAnimation = DefaltEndPageAnimation();
                        }
                        else
                        {
                            pageAnimation = PageAnimationManager.Instance.directory[fileInstance][1];
                        }
                        UndoRedoPageAnimationAdd undoRedoPageAnimationAdd =
                            new UndoRedoPageAnimationAdd(fileInstance, pageAnimation);
                        PriviZo.UndoRedo.UndoRedoManager.Instance.AddOperation(undoRedoPageAnimationAdd);
                    }
                }
            }
        }

        /// <summary>
        /// Setting isOn here runs the value-change handlers above, so a refresh can add or remove
        /// animations on the file as well as redraw the toggles.
        /// </summary>
        void RefreshToggleState()
        {
            // Does nothing at all when either toggle was not found in Awake.
            if (beginTog == null || endTog == null)
            {
                return;
            }
            // Hides this whole object when page animations are off. The rest of the method still
            // runs, so the toggle state is ready when the object is shown again.
            gameObject.SetActive(PageAnimationManager.Instance.IsUsePageAnimation);
            // With no file open, both toggles are switched off and made non-interactable.
            if (FileManager.Instance.CurrentFile == null)
            {
                if (beginTog.isOn)
                {
                    beginTog.isOn = false;
                }
                if (endTog.isOn)
                {
                    endTog.isOn = false;
                }
                beginTog.interactable = false;
                endTog.interactable = false;
            }
            else
            {
                beginTog.interactable = true;
                endTog.interactable = true;

                if (FileManager.Instance.CurrentFile.PageAnimationCount > 0)
                {
                    //恰巧一首一尾两种动画
                    if (FileManager.Instance.CurrentFile.PageAnimationCount == 2)
                    {
                        if (!beginTog.isOn)
                        {
                            beginTog.isOn =true;
                        }
                        if (!endTog.isOn)
                        {
                            endTog.isOn =true;
                        }
                    }
                    else
                    {
                        // For any other count, each non-null animation turns one toggle on and the
                        // other off, so the last entry decides the result. For example, [head,
                        // head, end] ends with begin off and end on.
                        for (int i = 0; i < FileManager.Instance.CurrentFile.PageAnimationCount; i++)
                        {
                            PageAnimation pageAnimation = FileManager.Instance.CurrentFile.GetPageAnimation(i);
                            if (pageAnimation != null)
                            {
                                //判断是否有开场动画
                                if (pageAnimation.isHead)
                                {
                                    if (!beginTog.isOn)
                                    {
                                        beginTog.isOn = true;
                                    }

                                    if (endTog.isOn)
                                    {
                                        endTog.isOn = false;
                                    }
                                }
                                else
                                {
                                    if (beginTog.isOn)
                                    {
                                        beginTog.isOn = false;
                                    }

                                    if (!endTog.isOn)
                                    {
                                        endTog.isOn = true;
                                    }


                                }
                            }
                        }
                    }
                    
                }
                else
                {
                    // A file with no animations leaves both toggles off but still interactable.
                    if (beginTog.isOn)
                    {
                        beginTog.isOn = false;
                    }
                    if (endTog.isOn)
                    {
                        endTog.isOn = false;
                    }
                }
            }

            // The images and buttons are updated last so that they match the toggles whichever
            // branch ran. For example, begin on and end off hides only the begin background and
            // enables only the begin resource button.
            beginToggleImage.enabled = !beginTog.isOn;
            endToggleImage.enabled = !endTog.isOn;
            _headButton.interactable = beginTog.isOn;
            _endButton.interactable = endTog.isOn;
        }

        IEnumerator SelectPageAnimation(FileInstance fileInstance)
        {
            yield return null;
            PageAnimation hasBeginPageAni = null;
            for (int i = 0; i < fileInstance.PageAnimationCount; i++)
            {
                if (fileInstance.GetPageAnimation(i).isHead)
                {
                    hasBeginPageAni = fileInstance.GetPageAnimation(i);
                    PageAnimationManager.Instance.SetCurrentPageAnimation(hasBeginPageAni);
                    break;
                }
            }
            if (hasBeginPageAni != null)
            {
              
            }
        }

        /// <summary>
        /// 默认开场动画
        /// </summary>
        /// <returns></returns>
        PageAnimation DefaltBeginPageAnimation()
        {
            // Builds a new begin animation on each call, with guid and cover pointing at bundled
            // files under StreamingAssets. isHead true is what every check in this class uses to
            // treat it as a begin animation.
            PageAnimation pageAnimation = new PageAnimation();

            pageAnimation.guid = Application.streamingAssetsPath + "/Config/PageAnimation/DefaultResources/ResourcesID1/KaiChang.mp4";
            pageAnimation.cover =Application.streamingAssetsPath + "/Config/PageAnimation/DefaultResources/ResourcesID1/KaiChang.png";
            pageAnimation.name = "乐高";
            pageAnimation.index = 0;
            pageAnimation.isHead = true;
            return pageAnimation;
        }

        PageAnimation DefaltEndPageAnimation()
        {
            // Builds a new end animation from the matching bundled files, with index -1. Because
            // isHead is false, every check in this class treats it as the end animation.
            PageAnimation pageAnimation = new PageAnimation();

            pageAnimation.guid = Application.streamingAssetsPath + "/Config/PageAnimation/DefaultResources/ResourcesID1/JieShu.mp4";
            pageAnimation.cover = Application.streamingAssetsPath + "/Config/PageAnimation/DefaultResources/ResourcesID1/JieShu.png";
            pageAnimation.name = "乐高";
            pageAnimation.index = -1;
            pageAnimation.isHead = false;
            return pageAnimation;
        }

     
    }
}
