/*
 * Swaps a single child format bar under this bar to match the selection. Awake fills a table that
 * maps each child bar type to an asset bundle path and to the item type that bar edits. OnEnable
 * and selection changes then look up the last selected item's exact runtime type in that table and
 * pass the matching bar type to ShowChildMenuBar. At most one child bar lives in _showingMenuBar
 * at a time. Asking for a different type destroys the current bar first, then loads the prefab,
 * parents it here and adds the bar component.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Autofac;

namespace EltaTix
{
    internal sealed class FormatMenuBar : MenuBarBase
    {
        /// <summary>
        /// Child bar currently shown, or null. ShowChildMenuBar reuses it when the same type is
        /// requested again, and DestroyShowingChildMenuBar clears it.
        /// </summary>
        private MenuBarBase _showingMenuBar = null;

        /// <summary>
        /// Keyed by child bar type, so registering the same type again overwrites its entry. If two
        /// keys shared one item type, whichever is enumerated first would win.
        /// </summary>
        private Dictionary<Type, ChildMenuBarInfo> _dicChildMenuBar = new Dictionary<Type, ChildMenuBarInfo>();
        private struct ChildMenuBarInfo
        {
            public string menuBarABPath;
            public Type itemInstanceType;
        }

        /// <summary>
        /// Each bar is registered only when its module item is active, except the dynamic number
        /// bar, which is always registered. RegisterChildMenuBar can throw on Windows when a bundle
        /// file is absent, and that stops the registrations after it.
        /// </summary>
        private void Awake()
        {
            if (SylaTec.ModuleUIManager.Instance.IsItemActive("FormatMenuBar_TextFormatMenuBar"))
            {
                RegisterChildMenuBar<TextFormatMenuBar, PriviZo.FlyingText3D.ItemText.ItemText>(Path.Combine(Application.streamingAssetsPath, SylaTec.PathConfig.menuBarAssetsDir + "textformatmenubar.ab"));
            }
            if (SylaTec.ModuleUIManager.Instance.IsItemActive("FormatMenuBar_ShapeMenuBar"))
            {
                RegisterChildMenuBar<ShapeMenuBar, PriviZo.ShapeComponent.ItemShape2D>(Path.Combine(Application.streamingAssetsPath, SylaTec.PathConfig.menuBarAssetsDir + "shapemenubar.ab"));
            }
            if (SylaTec.ModuleUIManager.Instance.IsItemActive("ImageMenuBar"))
            {
                RegisterChildMenuBar<ImageMenuBar, _3DPPT_IMAGE.ItemImageComp>(Path.Combine(Application.streamingAssetsPath, SylaTec.PathConfig.menuBarAssetsDir + "imagemenubar.ab"));
            }
            if (SylaTec.ModuleUIManager.Instance.IsItemActive("PhotoWallBar"))
            {
                RegisterChildMenuBar<PhotoWallBar, _3DPPT_IMAGE.PhotoWallComp>(Path.Combine(Application.streamingAssetsPath, SylaTec.PathConfig.menuBarAssetsDir + "photowallbar.ab"));
            }
            if (SylaTec.ModuleUIManager.Instance.IsItemActive("AudioMenuBar"))
            {
                RegisterChildMenuBar<AudioMenuBar, PriviZo.MediaComponent.ItemAudio>(Path.Combine(Application.streamingAssetsPath, SylaTec.PathConfig.menuBarAssetsDir + "audiomenubar.ab"));
            }
            if (SylaTec.ModuleUIManager.Instance.IsItemActive("VideoMenuBar"))
            {
                RegisterChildMenuBar<VideoMenuBar, PriviZo.MediaComponent.ItemVideo>(Path.Combine(Application.streamingAssetsPath, SylaTec.PathConfig.menuBarAssetsDir + "videomenubar.ab"));
            }
            if (SylaTec.ModuleUIManager.Instance.IsItemActive("FormatMenuBar_WordCloudMenuBar"))
            {
                RegisterChildMenuBar<WordCloudMenuBar, PriviZo.WordCloud.ItemWordCloud>(Path.Combine(Application.streamingAssetsPath, SylaTec.PathConfig.menuBarAssetsDir + "wordcloudmenubar.ab"));
            }
            if (SylaTec.ModuleUIManager.Instance.IsItemActive("FormatMenuBar_FormFormatMenuBar"))
            {
                RegisterChildMenuBar<FormFormatMenuBar, PriviZo.Form.ItemFormComp>(Path.Combine(Application.streamingAssetsPath, SylaTec.PathConfig.menuBarAssetsDir + "formformatmenubar.ab"));
            }
            if (SylaTec.ModuleUIManager.Instance.IsItemActive("ChartMenuBar"))
            {
                RegisterChildMenuBar<ChartMenuBar, PriviZo.ThreeDChart.ItemChart>(Path.Combine(Application.streamingAssetsPath, SylaTec.PathConfig.menuBarAssetsDir + "chartmenubar.ab"));
            }
            if (SylaTec.ModuleUIManager.Instance.IsItemActive("FormulaFormatMenuBar"))
            {
                RegisterChildMenuBar<FormulaFormatMenuBar, _3DPPT_IMAGE.ItemMathComp>(Path.Combine(Application.streamingAssetsPath, SylaTec.PathConfig.menuBarAssetsDir + "formulaformatmenubar.ab"));
            }
            if (SylaTec.ModuleUIManager.Instance.IsItemActive("3DModelFormatMenuBar"))
            {
                RegisterChildMenuBar<_3DModelFormatMenuBar, PriviZo.Model.ItemModel>(Path.Combine(Application.streamingAssetsPath, SylaTec.PathConfig.menuBarAssetsDir + "3dmodelformatmenubar.ab"));
            }
            RegisterChildMenuBar<DynamicNumberFormatMenuBar, PriviZo.DynamicNumber.ItemDynamicNumber>(Path.Combine(Application.streamingAssetsPath, SylaTec.PathConfig.menuBarAssetsDir + "dynamicnumberformatmenubar.ab"));
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            // Picks the child bar for whatever is selected at the moment this bar becomes enabled.
            RefreshPanel();
        }

        protected override void OnDisable()
        {
            base.OnDisable();
        }

        protected override void OnSelectedItemsChange(List<PriviZo.DataProvider.BaseData.BaseInstance> items)
        {
            ChangeChildMenuBarBySelectedItems(items);
        }

        protected override void RefreshPanel()
        {
            base.RefreshPanel();
            ChangeChildMenuBarBySelectedItems(Autofac.DependencyInjection.Container.Resolve<SylaTec.ItemSelection>().GetSelectedItems());
        }

        /// <summary>
        /// A null or empty list leaves the current child bar untouched, and only the last item in
        /// the list decides which bar shows.
        /// </summary>
        private void ChangeChildMenuBarBySelectedItems(List<PriviZo.DataProvider.BaseData.BaseInstance> items)
        {
            if (items != null && items.Count > 0)
            {
                Type instanceType = null;
                if (items[items.Count - 1] != null)
                {
                    // The exact runtime type is compared below, so an item whose class derives
                    // from a registered item type matches no entry and hides the bar.
                    instanceType = items[items.Count - 1].GetType();
                }

                if (instanceType != null)
                {
                    var index = 0;
                    foreach (var item in _dicChildMenuBar)
                    {
                        if (item.Value.itemInstanceType == instanceType)
                        {
                            ShowChildMenuBar(item.Key);
                            break;
                        }

                        // This is reached only when no earlier entry matched, so the final entry
                        // without a match removes the current child bar. With an empty table the
                        // loop never runs and nothing changes.
                        if (index == (_dicChildMenuBar.Count - 1))
                        {
                            ShowChildMenuBar(null);
                        }

                        index++;
                    }
                }
                else
                {
                    // A null last item hides the child bar.
                    ShowChildMenuBar(null);
                }
            }
        }

        public T ShowChildMenuBar<T>() where T : MenuBarBase
        {
            // Returns null when T is not registered or its bundle fails to load, and the
            // previously shown bar has been destroyed in both cases.
            return ShowChildMenuBar(typeof(T)) as T;
        }

        public void DestroyShowingChildMenuBar()
        {
            if (_showingMenuBar != null)
            {
                // Destroy takes effect only at the end of the frame, so the object is deactivated
                // first to hide it and run its OnDisable right away.
                _showingMenuBar.gameObject.SetActive(false);
                Destroy(_showingMenuBar.gameObject);
                // Clearing the field makes the next ShowChildMenuBar call build a fresh bar.
                _showingMenuBar = null;
            }
        }
        private MenuBarBase ShowChildMenuBar(Type childMenuBarType)
        {
            // Cases: the same type as the one showing returns that bar unchanged; a different type
            // destroys the current bar and loads the new one; null only destroys and returns null.
            var createNewBar = true;

            if (_showingMenuBar != null)
            {
                if (childMenuBarType == _showingMenuBar.GetType())
                {
                    createNewBar = false;
                }
                else
                {
                    DestroyShowingChildMenuBar();
                }
            }

            // After a destroy this is already null, so an unregistered type or a failed load
            // returns null with nothing showing.
            var retMenuBar = _showingMenuBar;

            if (createNewBar && childMenuBarType != null)
            {
                ChildMenuBarInfo menuBarInfo;
                if (_dicChildMenuBar.TryGetValue(childMenuBarType, out menuBarInfo))
                {
                    var go = LoadMenuBar(menuBarInfo.menuBarABPath);
                    if (go == null)
                    {
                        LogHelper.Log("Get menu bar game object is null.");
                    }
                    else
                    {
                        // Passing false for worldPositionStays keeps the prefab's local values
                        // under this transform instead of preserving its world position.
                        go.transform.SetParent(transform, false);
                        // The component is added by the registered key type, which the constraint
                        // on RegisterChildMenuBar keeps a MenuBarBase.
                        _showingMenuBar = go.AddComponent(childMenuBarType) as MenuBarBase;
                        retMenuBar = _showingMenuBar;
                    }

                }
                else
                {
                    LogHelper.Log("Can't load child menu bar, not set menu bar AssetBundle path." + childMenuBarType.Name);
                }
            }

            return retMenuBar;
        }

        public void RegisterChildMenuBar<T, W>(string assetBundlePath) where T : MenuBarBase where W : PriviZo.DataProvider.BaseData.BaseInstance
        {
            // A non-empty suffix is appended to the directory part, not to the file name. With
            // suffix S, "A/B/x.ab" becomes "A/BS/x.ab".
            string strExtension = SylaTec.ScreenResolutionHelper.AddDirExtension;
            if (string.IsNullOrEmpty(strExtension) == false)
            {
                assetBundlePath = Path.Combine(
                    Path.GetDirectoryName(assetBundlePath) + strExtension,
                    Path.GetFileName(assetBundlePath));
            }
            if (string.IsNullOrEmpty(assetBundlePath))
            {
                throw new ArgumentNullException("assetBundlePath");
            }

            // The file check runs only on Windows. On other platforms a missing bundle shows up
            // only when LoadMenuBar fails and logs it.
            if (SylaTec.PlatformUtility.IsWindows && File.Exists(assetBundlePath) == false)
            {
                throw new FileNotFoundException("assetBundlePath");
            }

            // Maps bar type T to its bundle and to item type W, the exact type that
            // ChangeChildMenuBarBySelectedItems compares against.
            _dicChildMenuBar[typeof(T)] = new ChildMenuBarInfo()
            {
                menuBarABPath = assetBundlePath,
                itemInstanceType = typeof(W)
            };
        }

        private GameObject LoadMenuBar(string path)
        {
            // The manifest is optional: when it is empty, an empty string is passed, otherwise the
            // path is resolved under streaming assets.
            string strMainfestPath = SylaTec.ScreenResolutionHelper.ManifestPath;
            GameObject go = null;
            try
            {
                // The asset name is the bundle file name without its extension, so
                // "textformatmenubar.ab" loads the asset "textformatmenubar".
                go = ND3DPPTCommon.LoadAssetsByAssetBundle.Instance.LoadAssetAndAutoUnload<GameObject>(path, Path.GetFileNameWithoutExtension(path),
                    false, string.IsNullOrEmpty(strMainfestPath) ? string.Empty : Path.Combine(Application.streamingAssetsPath, strMainfestPath));
                if (go != null)
                {
                    // The loaded asset is cloned, so the scene gets its own instance that can be
                    // reparented and later destroyed.
                    go = Instantiate(go);
                }
            }
            catch (Exception ex)
            {
                // Any load error is logged and swallowed, and callers see only a null result.
                LogHelper.LogError(ex);
            }

            return go;
        }
    }
}
