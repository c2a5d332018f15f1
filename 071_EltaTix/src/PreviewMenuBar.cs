/*
 * Runs the preview buttons of the transition editor. Clicking plays the transition chosen in the
 * linked effect menu bar on the current page. The extra button opens a panel whose two effect
 * events both call the same preview routine. A chosen effect is first written to the selected
 * pages plus the current page as one undoable step, then played. With nothing chosen, the effect
 * already stored on the page is looked up and played without changing data. Effect types below
 * 1000 play from the page to itself; higher types need a neighbouring page, which is activated for
 * the transition and hidden again on completion unless it has become current.
 */
using UnityEngine;
using System.Collections;
using System.Linq;
using UnityEngine.UI;
using DG.Tweening;
using PriviZo.Statistic;
using System.Collections.Generic;
using PriviZo.UndoRedo;
using GalroRo;
using SylaTec;
using EltaTix.UndoRedoOperations;
using PriviZo.PPTPage;
using PriviZo.PPTSceneModule;

namespace EltaTix
{
    public sealed class PreviewMenuBar : MenuBarBase
    {
        private Button _previewBtn;

        private Button _previewMoreBtn;

        private Text _textMorePreview;

        /// <summary>
        /// Index of the neighbour page used by the last preview of type 1000 or above. The
        /// completion handler reads it again to decide which page to hide.
        /// </summary>
        private int _previewPageIndex = 0;
        /// <summary>
        /// Must be set before the frame after initialisation, when SetItemPreview hooks the click
        /// handler to its selection event. PreviewSwitch and OnApplyOne also read it.
        /// </summary>
        public SwitchEffectMenuBar SwitchEffectMenu = null;

        public SwitchSettingsMenuBar SwitchSettingsMenu = null;

        /// <summary>
        /// 初始化方法 重写父类方法
        /// </summary>
        protected override void OnInitialise()
        {
            base.OnInitialise();
            this._previewBtn = transform.Find("PreviewBtn").GetComponent<Button>();
            this._previewBtn.onClick.AddListener(OnBtnPreviewClick);
            // Both buttons start disabled, with a dark grey label, when no file is open or the
            // file has no pages. RefreshPreviewMenu changes this later.
            this._previewBtn.interactable = HavePage();
            //添加预览按钮点击扩展
            _previewMoreBtn = transform.Find("PreviewMoreBtn").GetComponent<Button>();
            // The extension component is given a function that opens the more-preview panel and
            // returns it.
            var previewBtn = this._previewMoreBtn.gameObject.AddComponent<ButtonExtendPanel>();
            previewBtn.onClick = OnBtnMorePreview;
            _previewMoreBtn.interactable = HavePage();
            _textMorePreview = transform.Find("PreviewMoreBtn/Text").GetComponent<Text>();
            _textMorePreview.color = HavePage() ? new Color32(255,255,255,255) : new Color32(71, 71, 71, 255);
            // The coroutine waits one frame, so SwitchEffectMenu only needs to be assigned by
            // then, not during initialisation.
            StartCoroutine(SetItemPreview());
    }

        protected override void SetLanguage()
        {
            base.SetLanguage();
            if (_textMorePreview != null)
            {
                _textMorePreview.text = MultiLanguageDef.SwitchMenuBar_Preview;
            }
            // The null checks let this run even if the controls have not been looked up yet.
            if (_previewBtn !=null && _previewMoreBtn !=null)
            {
                MouseHoverTip.AddMouseHoverTip(_previewBtn.gameObject, MultiLanguageDef.SwitchMenuBar_PreviewBtn, TextAnchor.MiddleRight, true);
                MouseHoverTip.AddMouseHoverTip(_previewMoreBtn.gameObject, MultiLanguageDef.SwitchMenuBar_PreviewBtn, TextAnchor.MiddleRight, true);
            }
        }

        /// <summary>
        /// 判断场景是否有页面
        /// </summary>
        /// <returns></returns>
        private bool HavePage()
        {
            return FileManager.Instance.CurrentFile != null && FileManager.Instance.CurrentFile.PageCount > 0;
        }
        /// <summary>
        /// 预览点击事件
        /// </summary>
        private void OnBtnPreviewClick()
        {
            PreviewSwitch();
            //发送统计事件
            PriviZo.Statistic.StatisticManager.Instance.StatisticEvent(StatisticEventImpl.Instance.statisticData[StatisticEventType.Switch_Preview_Effect]);
        }

        /// <summary>
        /// 打开预览里面按钮面板
        /// </summary>
        /// <returns></returns>
        private DlgBase OnBtnMorePreview()
        {
            Vector3[] fourCornersArray = new Vector3[4];
            (this._previewMoreBtn.transform as RectTransform).GetWorldCorners(fourCornersArray);
            // Index 0 is the button's bottom-left corner. Subtracting the screen height plus 4
            // places the panel four pixels below the button, measured from the top: y 500 on a
            // 1080-pixel screen gives -584.
            var screenPos = RectTransformUtility.WorldToScreenPoint(CameraManager.UICamera, fourCornersArray[0]);
            screenPos.y -= Screen.height + 4;
            var dlgMorePreview = UIManager.Instance.Open<DlgMorePreview>();
            // Both panel events route to PreviewSwitch.
            dlgMorePreview.OnPositiveEffectClickEvent += PreviewSwitch;
            dlgMorePreview.OnReverseEffectClickEvent += PreviewSwitch;
            dlgMorePreview.SetAnchorPosition(screenPos);
            return dlgMorePreview;
        }

        /// <summary>
        /// 预览切换事件
        /// </summary>
        /// <param name="bMoveBack"></param>
        private void PreviewSwitch(bool bMoveBack = false)
        {          
            //如果正在预览过渡效果则退出
            if (TransitionPlayControl.Instance.CheckIsPlaying())
                TransitionPlayControl.Instance.Exit();
            // Stays 0 when there is no file or no current page; otherwise takes the current page's
            // switch time, which is passed on as the effect time.
            float time = 0;
            if(FileManager.Instance.CurrentFile != null)
            {
                if (FileManager.Instance.CurrentFile.CurrentPage != null)
                {
                    time = FileManager.Instance.CurrentFile.CurrentPage.pageData.SwitchTime;
                }
            }
            // With no selection, finds the transition whose EffectID equals the page's current
            // effect and previews it without changing page data.
            if (SwitchEffectMenu?.SelectItemData == null)
            {
                int pageEffectType = SwitchEffectMenu.GetCurrentEffectID();
                if (SwitchEffectMenu.TransitionManager.CurrTransitionDatas != null)
                {
                    // If several transitions share the ID, only the first match is previewed.
                    var tempSelectItemData = SwitchEffectMenu.TransitionManager.CurrTransitionDatas.Where(x => x.EffectID == pageEffectType).ToList();
                    if (tempSelectItemData.Count > 0)
                    {
                        OnPreviewSceneTransition(tempSelectItemData[0], bMoveBack, time);
                    }
                }
            }
            else
            {
                // Writes the selection to the pages with undo before previewing, so the preview
                // matches the stored effect. The effect key is then sent as a statistic.
                OnApplyOne(SwitchEffectMenu.SelectItemData);
                OnPreviewSceneTransition(SwitchEffectMenu.SelectItemData, bMoveBack, time);
                StatisticSelectEffect(SwitchEffectMenu.SelectItemData.EffectDataKey);
            }
        }

        private void StatisticSelectEffect(string value)
        {
            // The statistic carries one entry, keyed SwitchTransitionEffect, with the effect data
            // key as its value.
            var dataMap = new System.Collections.Generic.Dictionary<string, string>();

            dataMap.Add("SwitchTransitionEffect", value);

            StatisticManager.Instance.StatisticEventMap(StatisticEventImpl.Instance.statisticData[StatisticEventType.Switch_Effect_Click], dataMap);
        }

        //设置切换效果
        private void OnPreviewSceneTransition(TransitionData data, bool bMoveBack = false, float time = 1f)
        {
            // Returns without effect when there is no data, no file, no current page or no page
            // data.
            if (data == null || FileManager.Instance.CurrentFile == null) return;
            var page = FileManager.Instance.CurrentFile.CurrentPage;
            if (page == null || page.pageData == null) return;
            //常规切换
            if (data.EffectType < 1000)
            {
                var sceneTrack = SceneTrackManager.Instance.GetSceneTrack(page.TrackIndex);
                var customTransitionManager = Autofac.DependencyInjection.Container.Resolve<CustomTransitionManager>();
                if (sceneTrack != null)
                {
                    // Removing the handler before adding it keeps a single subscription across
                    // repeated previews. The handler then removes itself when the effect
                    // completes.
                    TransitionPlayControl.Instance.OnTransitEffectCompleted -= OnTransitEffectCompleted;
                    TransitionPlayControl.Instance.OnTransitEffectCompleted += OnTransitEffectCompleted;
                    customTransitionManager.IsUITransition = true;
                    // A regular effect uses the current page as both source and target.
                    customTransitionManager.DelayStartEffect(data.EffectID, page, page, bMoveBack, time);
                }
            }
            else
            {
                var sceneTrack = SceneTrackManager.Instance.GetSceneTrack(page.TrackIndex);
                var pageIndex = FileManager.Instance.CurrentFile.GetPageIndex(page);
                // Targets the next page, or the previous one when the current page is last. With 5
                // pages, index 2 targets 3 and index 4 targets 3. If no target page is returned,
                // the one-page toast below is shown.
                if (pageIndex < FileManager.Instance.CurrentFile.PageCount - 1)
                {
                    _previewPageIndex = (pageIndex + 1);
                }
                else
                {
                    _previewPageIndex = (pageIndex - 1);
                }
                var targetPage = FileManager.Instance.GetPage(FileManager.Instance.CurrentFile, _previewPageIndex);
                if (targetPage != null && sceneTrack != null)
                {
                    var targetSceneTrack = SceneTrackManager.Instance.GetSceneTrack(targetPage.TrackIndex);
                    if (targetSceneTrack != null)
                    {
                        TransitionPlayControl.Instance.OnTransitEffectCompleted -= OnSmoothTransitioinCompleted;
                        TransitionPlayControl.Instance.OnTransitEffectCompleted += OnSmoothTransitioinCompleted;
                        var customTransitionManager = Autofac.DependencyInjection.Container.Resolve<CustomTransitionManager>();
                        if (customTransitionManager != null)
                        {
                            // The effect camera uses the clip planes of the target page's camera
                            // point.
                            customTransitionManager.SetEffectCamClips(targetSceneTrack.CamPoint.ClippingPlaneNear, targetSceneTrack.CamPoint.ClippingPlaneFar);
                            customTransitionManager.IsUITransition = true;
                            customTransitionManager.DelayStartEffect(data.EffectID, page, targetPage, bMoveBack, time);
                        }
                        // The target is activated now, and SetPageActive activates it again one
                        // frame later.
                        targetPage.SetActive(true);
                        StartCoroutine(SetPageActive(targetPage));
                    }
                }
                else
                {
                    DlgToast.ShowToast(MultiLanguageDef.SmoothEffect_OnePage_Tips);
                }
            }
        }

        private void OnTransitEffectCompleted(object sender, System.EventArgs e)
        {
            // Removes itself so it runs only once per preview.
            TransitionPlayControl.Instance.OnTransitEffectCompleted -= OnTransitEffectCompleted;
        }

        private void OnSmoothTransitioinCompleted(object sender, System.EventArgs e)
        {
            TransitionPlayControl.Instance.OnTransitEffectCompleted -= OnSmoothTransitioinCompleted;
            if (FileManager.Instance.CurrentFile.CurrentPageIndex == _previewPageIndex)
            {
                //需要保持当前页
                return;
            }
            // Otherwise hides the target page that was activated only for the preview.
            var targetPage = FileManager.Instance.GetPage(FileManager.Instance.CurrentFile, _previewPageIndex);
            targetPage?.SetActive(false);
        }

        /// <summary>
        /// 延迟1帧再次激活目标页面
        /// </summary>
        /// <param name="targetPage"></param>
        /// <returns></returns>
        private IEnumerator SetPageActive(PageInstance targetPage)
        {
            yield return null;
            targetPage.SetActive(true);
        }

        private IEnumerator SetItemPreview()
        {
            yield return null;
            if (SwitchEffectMenu != null)
                SwitchEffectMenu.OnSelectTransitionItemEvent += OnBtnPreviewClick;

            // Asks for the parent layout to be rebuilt.
            LayoutRebuilder.MarkLayoutForRebuild((this.transform.parent as RectTransform));
        }

        private void OnApplyOne(TransitionData data)
        {
            if (data != null)
            {
                // Skips writing when the chosen effect already equals the current page effect, so
                // no undo step is recorded for an unchanged value.
                if (SwitchEffectMenu?.GetCurrentEffectID() != data.EffectID)
                {
                    //获取页面选中列表
                    var selectedPages = Autofac.DependencyInjection.Container.Resolve<PageSelection>().GetSelectedPages;
                    if (selectedPages != null)
                    {
                        // The current page is appended before recording starts, so both snapshots
                        // hold the same pages and undo restores the current page too.
                        if (FileManager.Instance.CurrentFile.CurrentPage != null && !selectedPages.Contains(FileManager.Instance.CurrentFile.CurrentPage))
                        {
                            selectedPages.Add(FileManager.Instance.CurrentFile.CurrentPage);
                        }
                        // A snapshot is taken before and after the effect ID changes on every page
                        // in the list.
                        var undoRedoTransition = OnStartChangeTransition(selectedPages);
                        for (int i = 0; i < selectedPages.Count; i++)
                        {
                            //设置转场效果
                            selectedPages[i].pageData.EffectType = data.EffectID;
                        }
                        OnEndChangeTransition(selectedPages, undoRedoTransition);
                    }
                    // Refreshes the effect menu items after the pages change.
                    SwitchEffectMenu?.RefreshTransitionItems();
                }
            }
        }

        private UndoRedoTransition OnStartChangeTransition(List<PageInstance> pages)
        {
            // Stays null when there are no pages or no effect menu bar. OnEndChangeTransition then
            // records nothing.
            UndoRedoTransition undoRedoTransition = null;
            if (pages != null && SwitchEffectMenu != null)
            {
                undoRedoTransition = new UndoRedoTransition();
                undoRedoTransition.StartRecord(pages);
                // Undo and redo call back into the effect menu bar so its items are refreshed.
                undoRedoTransition.onRedoUndo += SwitchEffectMenu.RefreshUndoRedoItem;
            }
            return undoRedoTransition;
        }
        private void OnEndChangeTransition(List<PageInstance> pages, UndoRedoTransition undoRedo)
        {
            if (undoRedo != null)
            {
                undoRedo.EndRecord(pages);
                // The operation is pushed to the undo manager only when IsVaild reports the before
                // and after snapshots as valid.
                if (undoRedo.IsVaild())
                {
                    UndoRedoManager.Instance.AddOperation(undoRedo);
                }
            }
        }
        /// <summary>
        /// 刷新预览菜单项
        /// </summary>
        /// <param name="isRefresh"></param>
        public void RefreshPreviewMenu(bool isRefresh)
        {
            // isRefresh is the enabled flag. Both buttons switch together, and the label turns
            // white when enabled and dark grey when disabled.
            if (_previewBtn != null)
            {
                _previewBtn.interactable = isRefresh;
            }
            if (_previewMoreBtn != null)
            {
                _previewMoreBtn.interactable = isRefresh;
            }
            if (_textMorePreview != null)
            {
                _textMorePreview.color = isRefresh ? new Color32(255, 255, 255, 255) : new Color32(71, 71, 71, 255);
            }
        }
    }
}
