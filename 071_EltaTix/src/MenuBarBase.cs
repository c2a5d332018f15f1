/*
 * A base MonoBehaviour for menu bars. Each enable runs one-time setup, subscribes to language,
 * item-selection and undo/redo events, and applies the current language; each disable removes the
 * same handlers. Selection changes, and undo, redo or clear events on the stack mapped to the
 * current file, all lead to RefreshPanel, which subclasses override along with SetLanguage and
 * OnInitialise. Switching to another bar goes through the onSwitchToMenu delegate. Helpers bind
 * buttons and toggles by child name, set interactable state and load instantiated prefabs from
 * asset bundles.
 */
using Autofac;
using MultiLanguage;
using SylaTec;
using PriviZo.DataProvider.BaseData;
using PriviZo.UndoRedo;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace EltaTix
{
    public class MenuBarBase : MonoBehaviour
    {
        /// <summary>
        /// Keeps OnInitialise to a single run per instance, even though OnEnable fires on every
        /// activation.
        /// </summary>
        private bool _isInit = false;
        public delegate MenuBarBase SwitchMenuBarAction(Type type);
        /// <summary>
        /// Supplied by the owner; it gets the requested bar type and returns the bar it switched
        /// to.
        /// </summary>
        public SwitchMenuBarAction onSwitchToMenu;

        /// <summary>
        /// Overrides should call base to keep this step. Transform.Find without a slash only
        /// matches a direct child named "Bottom"; if there is none, nothing is added.
        /// </summary>
        protected virtual void OnInitialise()
        {
            Transform bottomTransform = transform.Find("Bottom");
            if (bottomTransform == null) return;
            bottomTransform.AddComponent<MenuBarTipAdjustScreen>();
        }

        protected virtual void OnEnable()
        {
            // Runs before the subscriptions and SetLanguage, so anything set up in OnInitialise
            // already exists when those handlers first fire.
            Initialise();
            MultiLanguage.MultiLanguageManager.Instance.OnLanguageChanged += SetLanguage;
            Autofac.DependencyInjection.Container.Resolve<ItemSelection>().onSelectedItemsChanged += OnSelectedItemsChange;

            UndoRedoManager.Instance.OnRedoCompeleted += OnRedoCompeleted;
            UndoRedoManager.Instance.OnUndoCompeleted += OnUndoCompeleted;
            UndoRedoManager.Instance.OnOperationClear += OnOperationClear;
            // Language changes made while the bar was disabled were not received, so the current
            // language is applied here.
            SetLanguage();
        }

        protected virtual void OnDisable()
        {
            // Must mirror every subscription in OnEnable, or disabled bars would keep refreshing
            // on events.
            MultiLanguage.MultiLanguageManager.Instance.OnLanguageChanged -= SetLanguage;
            Autofac.DependencyInjection.Container.Resolve<ItemSelection>().onSelectedItemsChanged -= OnSelectedItemsChange;

            UndoRedoManager.Instance.OnRedoCompeleted -= OnRedoCompeleted;
            UndoRedoManager.Instance.OnUndoCompeleted -= OnUndoCompeleted;
            UndoRedoManager.Instance.OnOperationClear -= OnOperationClear;
        }

        private void Initialise()
        {
            if (_isInit)
                return;
            else
            {
                OnInitialise();
                _isInit = true;
            }
        }

        /// <summary>
        /// Matches the event's signature and forwards to the parameterless override.
        /// </summary>
        private void SetLanguage(object sender, EventArgs e)
        {
            SetLanguage();
        }

        protected virtual void SetLanguage() { }

        protected virtual void RefreshPanel() { }

        /// <summary>
        /// The default ignores the list's contents and only refreshes.
        /// </summary>
        protected virtual void OnSelectedItemsChange(List<BaseInstance> items)
        {
            RefreshPanel();
        }

        protected virtual T SwitchToMenuBar<T>() where T : MenuBarBase
        {
            if (onSwitchToMenu != null)
            {
                // For example, SwitchToMenuBar<X>() passes typeof(X); if the returned bar is not
                // an X, the as-cast yields null.
                return onSwitchToMenu(typeof(T)) as T;
            }
            return null;
        }

        protected virtual void InteractableAll(bool interactable) { }
        
        /// <summary>
        /// Button 事件绑定
        /// </summary>
        protected Button BindButton(string btnName, UnityAction btnEvent)
        {
            Button btn = transform.FindDeepChildComponent<Button>(btnName);
            // The button is returned even when no listener was added, and it is null if no match
            // was found.
            if (btn != null && btnEvent != null)
            {
                btn.onClick.AddListener(btnEvent);
            }

            return btn;
        }

        /// <summary>
        /// Toggle 事件绑定
        /// </summary>
        protected Toggle BindToggle(string tglName, UnityAction<bool> tglEvent)
        {
            Toggle tgl = transform.FindDeepChildComponent<Toggle>(tglName);
            if (tgl != null && tglEvent != null)
            {
                tgl.onValueChanged.AddListener(tglEvent);
            }

            return tgl;
        }

        /// <summary>
        /// 交互
        /// </summary>
        protected void Interactable(Selectable selectable, bool interactable)
        {
            if (selectable != null)
            {
                selectable.interactable = interactable;
                // After the flag changes, a MultiSelectBehaviour on the same object is asked to
                // refresh its selection state.
                MultiSelectBehaviour multiSelect = selectable.GetComponent<MultiSelectBehaviour>();
                if (multiSelect != null)
                {
                    multiSelect.RefreshSelectionState();
                }
            }
        }


        /// <summary>
        /// 加载AB中的gameobject
        /// </summary>
        protected GameObject LoadABGameObject(string path)
        {
            GameObject loadedObject = null;
            try
            {
                string addDirExtension = ScreenResolutionHelper.AddDirExtension;
                string manifestPath = ScreenResolutionHelper.ManifestPath;
                if (!string.IsNullOrEmpty(addDirExtension))
                {
                    // For example, "UI/Bars/Menu.ab" with the extension "_hd" becomes
                    // "UI/Bars_hd/Menu.ab"; the asset name passed next is "Menu".
                    path = Path.Combine(Path.GetDirectoryName(path) + addDirExtension, Path.GetFileName(path));
                }
                // An empty manifest path is passed on as an empty string; otherwise it is resolved
                // under streamingAssetsPath.
                loadedObject = ND3DPPTCommon.LoadAssetsByAssetBundle.Instance.LoadAssetAndAutoUnload<GameObject>(
                    path,Path.GetFileNameWithoutExtension(path), false,string.IsNullOrEmpty(manifestPath)?string.Empty:Path.Combine(Application.streamingAssetsPath,manifestPath));
                if (loadedObject != null)
                {
                    // The caller gets the instantiated copy, not the asset loaded from the bundle.
                    loadedObject = Instantiate(loadedObject);
                }
            }
            catch (Exception e)
            {
                // The error is logged rather than rethrown, so the caller gets null when the load
                // failed.
                LogHelper.LogError(e, "");
            }
            return loadedObject;
        }

        #region undo and redo
        protected virtual void OnRedoCompeleted(object sender, RedoEventArgs arg)
        {
            // Only the stack mapped to the currently open file triggers a refresh; undo stacks of
            // other files are ignored. The comparison is by reference.
            object mappingObject = UndoRedoManager.Instance.GetStackMappingObject(arg.Stack);
            if (mappingObject == GalroRo.FileManager.Instance.CurrentFile)
            {
                RefreshPanel();
            }
        }
        protected virtual void OnUndoCompeleted(object sender, UndoEventArgs arg)
        {
            object mappingObject = UndoRedoManager.Instance.GetStackMappingObject(arg.Stack);
            if (mappingObject == GalroRo.FileManager.Instance.CurrentFile)
            {
                RefreshPanel();
            }
        }

        protected virtual void OnOperationClear(object sender, UndoRedoOpeationClearEventArgs e)
        {
            object mappingObject = UndoRedoManager.Instance.GetStackMappingObject(e.Stack);
            if (mappingObject == GalroRo.FileManager.Instance.CurrentFile)
            {
                RefreshPanel();
            }
        }
        #endregion
    }
}
