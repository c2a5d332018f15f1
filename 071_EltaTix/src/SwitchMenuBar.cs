/*
 * Builds the transition menu from four sub-menus (preview, effect, settings, apply) loaded out of
 * one asset bundle, links them to each other, and keeps their enabled state in step with the open
 * file, its pages and the page selection. OnInitialise loads and links the sub-menus, then
 * subscribes to file, page, selection, effect-pick and theme events, and OnDestroy removes the
 * same handlers. In OnEnable and on selection changes, preview, settings and apply are enabled
 * only when a file has pages and exactly one page is selected, while the effect list needs any
 * non-empty selection. A theme transition change is only flagged, and the effect list is reloaded
 * the next time the menu is enabled. Creating a file, starting a page switch, and adding or
 * removing a page each stop or exit a running preview first.
 */
using Autofac;
using ND3DPPTCommon;
using GalroRo;
using SylaTec;
using System.IO;
using UnityEngine;

namespace EltaTix
{
	/// <summary>
	/// 切换菜单：预览/切换效果/切换属性/应用
	/// </summary>
	sealed class SwitchMenuBar : MenuBarBase
	{
		/// <summary>
		/// 初始化菜单子模块
		/// </summary>
		protected override void OnInitialise()
		{
			// Each sub-menu is cloned from the bundle as a child of this object, and its field
			// stays null when the load fails.
			_previewMenuBar = this.BindABGameObjects<PreviewMenuBar>("PreviewMenuBar");
			_switchEffectMenuBar = this.BindABGameObjects<SwitchEffectMenuBar>("SwitchEffectMenuBar");
			_switchSettingsMenuBar = this.BindABGameObjects<SwitchSettingsMenuBar>("SwitchSettingsMenuBar");
			_switchApplyMenuBar = this.BindABGameObjects<SwitchApplyMenuBar>("SwitchApplyMenuBar");

			// 绑定菜单依赖关系
			if (_switchApplyMenuBar != null && _switchEffectMenuBar != null  && _previewMenuBar != null)
			{
				// The preview and apply menus receive references to the effect and settings menus,
				// and the settings menu receives the apply menu back, so they can reach one
				// another directly.
				_previewMenuBar.SwitchEffectMenu = _switchEffectMenuBar;
				_previewMenuBar.SwitchSettingsMenu = _switchSettingsMenuBar;

				_switchApplyMenuBar.SwitchEffectMenu = _switchEffectMenuBar;
				_switchApplyMenuBar.SwitchSettingsMenuBar = _switchSettingsMenuBar;
				_switchSettingsMenuBar.SwitchApplyMenuBar = _switchApplyMenuBar;
            }

			// 注册文件、页面及选中状态事件
            FileManager.Instance.OnFileCreateStart += Instance_OnFileCreateStart;
            // Every handler added here is removed in OnDestroy, so a new subscription needs a
            // matching removal there, or the singletons keep holding delegates to a destroyed
            // menu.
            FileManager.Instance.OnSwitchPageStart += Instance_OnSwitchPageStart;
            FileManager.Instance.OnSwitchPage += OnSwitchPage;
            FileManager.Instance.OnFileSwitchCompeleted += OnFileSwitchCompeleted;
            FileManager.Instance.OnPageAdded += OnPageAdded;
            FileManager.Instance.OnPageRemoved += OnRemovePage;
            DependencyInjection.Container.Resolve<PageSelection>().OnPageSelectChanged += OnPageSelectedChange;
			// Picking an effect item in the effect sub-menu runs SelectEffectItemEvent.
			_switchEffectMenuBar.OnSelectTransitionItemEvent += SelectEffectItemEvent;
            ThemeManager.Instance.OnThemeTransitionChanged += OnThemeTransitionChanged;
            FileManager.Instance.OnFileOpenCompeleted += OnFileOpenCompeleted;
        }

        void OnDestroy()
        {
            FileManager.Instance.OnFileCreateStart -= Instance_OnFileCreateStart;
            FileManager.Instance.OnSwitchPageStart -= Instance_OnSwitchPageStart;
            FileManager.Instance.OnSwitchPage -= OnSwitchPage;
            FileManager.Instance.OnFileSwitchCompeleted -= OnFileSwitchCompeleted;
            FileManager.Instance.OnPageAdded -= OnPageAdded;
            FileManager.Instance.OnPageRemoved -= OnRemovePage;
            DependencyInjection.Container.Resolve<PageSelection>().OnPageSelectChanged -= OnPageSelectedChange;
            _switchEffectMenuBar.OnSelectTransitionItemEvent -= SelectEffectItemEvent;
            ThemeManager.Instance.OnThemeTransitionChanged -= OnThemeTransitionChanged;
            FileManager.Instance.OnFileOpenCompeleted -= OnFileOpenCompeleted;
        }

        protected override void OnEnable()
        {
            base.OnEnable();

            // The flag is set by OnThemeTransitionChanged, and it is cleared after one reload so
            // later enables skip the rebuild.
            if (_isThemeTransitionChanged)
            {
                _switchEffectMenuBar?.RefreshItemList();
                _isThemeTransitionChanged = false;
            }

            // The selection count decides the enables below: one selected page turns every
            // sub-menu on, three turn on only the effect list, and zero turn all four off. All
            // four also stay off when no file is open or the file has no pages.
            int page_count = DependencyInjection.Container.Resolve<PageSelection>().GetSelectedPages.Count;
            //  切换到其他菜单时，记住当前页的切换效果
            int id = _switchEffectMenuBar.GetCurrentEffectID();
            TransitionData data = DependencyInjection.Container.Resolve<SwitchEffectManager>().GetCurPageTransition(id);
            _switchEffectMenuBar.SelectItemData = data;
            _switchEffectMenuBar.RefreshCurrentGroup(data);
            _switchEffectMenuBar.RefreshTransitionItems();

            _switchEffectMenuBar?.RefreshItemList(HavePage() && page_count != 0);
            _previewMenuBar?.RefreshPreviewMenu(HavePage() && page_count == 1);
            _switchSettingsMenuBar?.RefreshSettingMenu(HavePage() && page_count == 1);
            _switchApplyMenuBar?.RefreshApplyBtn(HavePage() && page_count == 1);
        }

        protected override void OnDisable()
        {
            base.OnDisable();
        }

        /// <summary>
        /// 绑定菜单ab资源
        /// </summary>
        private T BindABGameObjects<T>(string resName) where T : MenuBarBase
        {
            // All four sub-menus come from this one bundle under StreamingAssets, and only the
            // asset name differs.
            string ab_path = Path.Combine(UnityEngine.Application.streamingAssetsPath, "ThirdPlugins/3DPPTEditor/switchmenubar.ab");

            T component = null;
            GameObject menu_bar_obj = null;
            try
            {
                menu_bar_obj = LoadAssetsByAssetBundle.Instance.LoadAssetAndAutoUnload<GameObject>(ab_path, resName, false);
                if (menu_bar_obj != null)
                {
                    // The loaded prefab is cloned, and the clone is parented without keeping its
                    // world position.
                    menu_bar_obj = Instantiate(menu_bar_obj);
                    menu_bar_obj.transform.SetParent(transform, false);
                    // The sub-menu behaviour is added to the clone at runtime instead of being
                    // expected on the prefab.
                    component = menu_bar_obj.AddComponent<T>();
                }
            }
            catch (System.Exception e)
            {
                // Any exception is logged and not rethrown, and the caller receives null.
                LogHelper.LogError(e);
            }
            return component;
        }

        private bool HavePage()
        {
            // This is true only when a file is open and it holds at least one page.
            return FileManager.Instance.CurrentFile != null && FileManager.Instance.CurrentFile.PageCount > 0;
        }

		/// <summary>
		/// loadPage完成切回当前页
		/// </summary>
        private void OnFileSwitchCompeleted(object sender, FileSwitchEventArgs e)
        {
            if (_switchSettingsMenuBar != null && e.CurrentFile != null && e.CurrentFile.CurrentPage != null)
            {
                // The current page's switch time is copied into the settings menu, and its sound
                // effect path only in the Edit state. The file-open and page-switch handlers do
                // the same.
                _switchSettingsMenuBar.SetTimeSetting = e.CurrentFile.CurrentPage.pageData.SwitchTime;
                if (PPTStateManager.Instance.CurState == FSMStateEnum.Edit)
                {
                    _switchSettingsMenuBar.SetSoundEffectSetting = e.CurrentFile.CurrentPage.pageData.soundEffectPath;
                }
            }
        }

        private void OnFileOpenCompeleted(object sender, FileOpenedEventArgs e)
        {
            // The same as the file-switch handler, but driven by the opened file.
            if (_switchSettingsMenuBar != null && e.File != null && e.File.CurrentPage != null)
            {
                _switchSettingsMenuBar.SetTimeSetting = e.File.CurrentPage.pageData.SwitchTime;
                if (PPTStateManager.Instance.CurState == FSMStateEnum.Edit)
                {
                    _switchSettingsMenuBar.SetSoundEffectSetting = e.File.CurrentPage.pageData.soundEffectPath;
                }
            }
        }

        /// <summary>
        /// 文件开始创建
        /// </summary>
        private void Instance_OnFileCreateStart(object sender, System.EventArgs e)
        {
            // Creating a file ends any transition preview that is still playing.
            if (TransitionPlayControl.Instance.CheckIsPlaying())
            {
                // 结束预览
                TransitionPlayControl.Instance.StopEffect();
            }
        }

		/// <summary>
		/// 页面切换开始事件
		/// </summary>
        private void Instance_OnSwitchPageStart(object sender, PageSwitchEventArgs e)
        {
            // A preview is stopped before the page changes, so it doesn't keep running over the
            // new page.
            if (TransitionPlayControl.Instance.CheckIsPlaying())
            {
                // 结束预览
                TransitionPlayControl.Instance.StopEffect();
            }
        }

		/// <summary>
		/// 页面切换
		/// </summary>
        private void OnSwitchPage(object sender, PageSwitchEventArgs e)
        {
            if (_switchSettingsMenuBar != null && e.File != null && e.File.CurrentPage != null)
            {
                // The settings menu follows the page that is now current.
                _switchSettingsMenuBar.SetTimeSetting = e.File.CurrentPage.pageData.SwitchTime;
                if (PPTStateManager.Instance.CurState == FSMStateEnum.Edit)
                {
                    _switchSettingsMenuBar.SetSoundEffectSetting = e.File.CurrentPage.pageData.soundEffectPath;
                }
            }
        }

		/// <summary>
		/// 添加页面
		/// </summary>
        private void OnPageAdded(object sender, PageAddEventArgs e)
        {
            if (TransitionPlayControl.Instance.CheckIsPlaying())
            {
                // Adding a page calls Exit rather than StopEffect on a playing preview.
                TransitionPlayControl.Instance.Exit();
            }
            // These checks use only HavePage and ignore the selection count, so after an add the
            // effect list and apply button turn on whenever the file has pages.
            _switchEffectMenuBar?.RefreshItemList(HavePage());
            _switchApplyMenuBar?.RefreshApplyBtn(HavePage());
        }

		/// <summary>
		/// 页面移除
		/// </summary>
        private void OnRemovePage(object sender, PageRemoveEventArgs e)
        {
            if (TransitionPlayControl.Instance.CheckIsPlaying())
            {
                TransitionPlayControl.Instance.Exit();
            }
            //  所有页面都移除了，各菜单不可用
            if (!HavePage())
            {
                // This runs only after the last page is gone, so each call here passes false.
                // While pages remain, this handler leaves the sub-menus as they are.
                _previewMenuBar?.RefreshPreviewMenu(HavePage());
                _switchSettingsMenuBar?.RefreshSettingMenu(HavePage());
                _switchApplyMenuBar?.RefreshApplyBtn(HavePage());
                _switchEffectMenuBar?.RefreshItemList(HavePage());
            }
        }

		/// <summary>
		/// 页面选中状态
		/// </summary>
        private void OnPageSelectedChange(object sender, System.EventArgs e)
        {
            // Selection changes are ignored while the menu is hidden, because OnEnable recomputes
            // every sub-menu's state when it is shown again.
            if (this.isActiveAndEnabled)
            {
                var pages = DependencyInjection.Container.Resolve<PageSelection>().GetSelectedPages;
                if (pages.Count != 1 || pages == null)
                {
                    // With any selection other than exactly one page, the chosen effect is cleared
                    // and preview, settings and apply are turned off. The effect list stays on
                    // when at least one page is selected, so two selected pages keep the list
                    // usable for a group change.
                    _switchEffectMenuBar.SelectItemData = null;
                    _switchEffectMenuBar?.RefreshTransitionItems();
                    _switchEffectMenuBar?.RefreshItemList(pages.Count != 0);
                    _previewMenuBar?.RefreshPreviewMenu(false);
                    _switchSettingsMenuBar?.RefreshSettingMenu(false);
                    _switchApplyMenuBar?.RefreshApplyBtn(false);
                }
                else
                {
                    _previewMenuBar?.RefreshPreviewMenu(true);
                    _switchSettingsMenuBar?.RefreshSettingMenu(true);
                    _switchApplyMenuBar?.RefreshApplyBtn(true);

                    if (_switchEffectMenuBar != null)
                    {
                        //  切换选中页，再切回该页时，显示该页的切换效果
                        int id = _switchEffectMenuBar.GetCurrentEffectID();
                        TransitionData data = DependencyInjection.Container.Resolve<SwitchEffectManager>().GetCurPageTransition(id);
                        // The effect is reloaded only when nothing is selected or the selected
                        // item's id differs from the page's current id. When the ids match, the
                        // selection and the lists are left untouched.
                        if (_switchEffectMenuBar.SelectItemData != null)
                        {
                            if (_switchEffectMenuBar.SelectItemData.EffectID != id)
                            {
                                // The stored selection is replaced with the page's own transition,
                                // and the group and item lists are redrawn around it.
                                _switchEffectMenuBar.SelectItemData = data;
                                _switchEffectMenuBar.RefreshCurrentGroup(data);
                                _switchEffectMenuBar.RefreshTransitionItems();
                                _switchEffectMenuBar.RefreshItemList(pages.Count != 0);
                            }
                        }
                        else
                        {
                            _switchEffectMenuBar.SelectItemData = data;
                            _switchEffectMenuBar.RefreshCurrentGroup(data);
                            _switchEffectMenuBar.RefreshTransitionItems();
                            _switchEffectMenuBar.RefreshItemList(pages.Count != 0);
                        }                        
                    }                    
                }
            }
        }

		/// <summary>
		/// 选择效果
		/// </summary>
        private void SelectEffectItemEvent()
        {
            // With one selected page, only the settings menu is re-enabled. With several, preview,
            // settings and apply are enabled and the settings are reset to their defaults. With
            // none, nothing changes.
            int page_count = DependencyInjection.Container.Resolve<PageSelection>().GetSelectedPages.Count;
            if (page_count == 1)
            {
                _switchSettingsMenuBar?.RefreshSettingMenu(true);
            }
            else if (page_count > 1)
            {
                _previewMenuBar?.RefreshPreviewMenu(true);
                _switchSettingsMenuBar?.RefreshSettingMenu(true);
                _switchSettingsMenuBar?.RestoreDefaultSettings();
                _switchApplyMenuBar?.RefreshApplyBtn(true);
            }
        }

        private void OnThemeTransitionChanged(System.Collections.Generic.List<string> obj)
        {
            // The list passed in is not read; only the flag is set, and OnEnable acts on it later.
            _isThemeTransitionChanged = true;
        }

        /// <summary>
        /// 缓存预览菜单
        /// </summary>
        PreviewMenuBar _previewMenuBar = null;
        /// <summary>
        /// 缓存切换菜单
        /// </summary>
        SwitchEffectMenuBar _switchEffectMenuBar = null;
        /// <summary>
        /// 缓存切换属性菜单
        /// </summary>
        SwitchSettingsMenuBar _switchSettingsMenuBar = null;
        /// <summary>
        /// 缓存切换应用按钮菜单
        /// </summary>
        SwitchApplyMenuBar _switchApplyMenuBar = null;
        /// <summary>
        /// This is set by the theme event, then read and cleared in OnEnable.
        /// </summary>
        bool _isThemeTransitionChanged = false;
    }
}
