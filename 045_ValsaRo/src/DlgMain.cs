/*
 * Runs the main screen. The bottom menu bar sits in DownPanel and a stack of hosted dialogs sits
 * in UpPanel. Turning a menu toggle on opens its tab view and records it in _objDic; turning it
 * off closes that view. _upPanelList keeps the hosted dialog types in the order they were added,
 * with the newest last. Adding a new type closes every earlier one, so only the top dialog stays
 * open. Removing or closing dialogs reopens the top type when it no longer exists. The return
 * action quits the application.
 */
using UnityEngine;
using GalroRo;
using System;
using System.Collections.Generic;
using UIManager = ValsaRo.BaseUIManager;

namespace ValsaRo
{
    [UIResInfo(ResPath = "ThirdPlugins/3DPPTMobileEditor/dlgmain.ab")]
    class DlgMain : DlgBase, IReturn
    {
        //View显示最上层的Panel
        private Transform _upPanel;
        //菜单按钮的Panel
        private Transform _downPanel;
        /// <summary>
        /// Works as a stack of dialog types: the last entry is the one on top, and each type
        /// appears at most once.
        /// </summary>
        private List<Type> _upPanelList = new List<Type>();
        //当前菜单按钮集合
        private Dictionary<DlgDownMenuBar.ToggleType, DlgBase> _objDic = new Dictionary<DlgDownMenuBar.ToggleType, DlgBase>();

        protected override void OnEnter()
        {
            base.OnEnter();

            this._upPanel = this.transform.Find("UpPanel");
            this._downPanel = this.transform.Find("DownPanel");

            this.OpenDownMenubar(this._downPanel);
            RegisterReturn();
        }

        protected override void OnExit()
        {
            base.OnExit();
            RemoveAllMainContanerDlg();
            UnregisterReturn();
        }

        private void OpenDownMenubar(Transform parent)
        {
            var downMenuBar = UIManager.Instance.Open<DlgDownMenuBar>();
            downMenuBar.OnToggleChanged += MenubarValueChanged;
            // Zero offsetMin and offsetMax put the bar's edges exactly on its anchors inside the
            // DownPanel.
            var rect = downMenuBar.transform as RectTransform;
            rect.SetParent(parent);
            rect.offsetMin = Vector2.zero;
            rect.offsetMax = Vector2.zero;
            // Opens the Recent view directly, rather than relying on the toggle event from the
            // menu bar.
            MenubarValueChanged(true, DlgDownMenuBar.ToggleType.Recent);
        }

        private void MenubarValueChanged(bool isOn, DlgDownMenuBar.ToggleType toggleType)
        {
            if (isOn)
            {
                DlgBase view = null;
                switch (toggleType)
                {
                    case DlgDownMenuBar.ToggleType.Recent:
                        view = UIManager.Instance.Open<DlgRecentMainView>();
                        break;
                    case DlgDownMenuBar.ToggleType.Share:
                        view = UIManager.Instance.Open<DlgShareMainView>();
                        break;
                    case DlgDownMenuBar.ToggleType.Effect:
                        view = UIManager.Instance.Open<DlgEffectMainView>();
                        break;
                    case DlgDownMenuBar.ToggleType.Personal:
                        view = UIManager.Instance.Open<DlgPersonalMainView>();
                        break;
                    default:
                        return;
                }
                if (view == null) return;
                _objDic[toggleType] = view;
                this.AddDlgToMainContainer(view);
            }
            else
            {
                // Nothing happens for a toggle turned off with no view recorded. Otherwise every
                // hosted dialog is closed first, then the recorded view, and the entry is removed.
                if (_objDic.ContainsKey(toggleType))
                {
                    RemoveAllMainContanerDlg();
                    UIManager.Instance.Close(_objDic[toggleType]);
                    _objDic.Remove(toggleType);
                }
            }
        }

        public void AddDlgToMainContainer(DlgBase dlgBase)
        {
            if (dlgBase == null)
            {
                return;
            }
            // Lets OnCloseMainContainerDlg react when this dialog exits.
            dlgBase.onExitAction += OnCloseMainContainerDlg;
            var rect = dlgBase.transform as RectTransform;
            rect.SetParent(this._upPanel, false);
            rect.offsetMin = Vector2.zero;
            rect.offsetMax = Vector2.zero;
            var dlgType = dlgBase.GetType();
            // Only a type not yet listed is pushed, and then every earlier listed type that still
            // exists is closed. For example, [Recent] plus DlgFilePageView becomes [Recent,
            // DlgFilePageView] and the Recent view is closed. A type already listed keeps its
            // place and closes nothing.
            if (!_upPanelList.Contains(dlgType))
            {
                _upPanelList.Add(dlgType);
                var index = _upPanelList.Count - 2;
                while (index >= 0)
                {
                    var dlg = UIManager.Instance.GetExistDlg(_upPanelList[index]);
                    if (dlg != null)
                    {
                        UIManager.Instance.Close(dlg);
                    }
                    index--;
                }
            }

        }

        public void RemoveDlgFromMainContainer(DlgBase dlgBase)
        {
            if (dlgBase == null)
            {
                return;
            }
            var dlgType = dlgBase.GetType();
            var index = _upPanelList.IndexOf(dlgType);
            if (index < 0) return;

            _upPanelList.RemoveAt(index);
            // The reopen happens only when the removed type was on top, since after RemoveAt its
            // old index equals the new Count. For example, removing DlgFilePageView from [Recent,
            // DlgFilePageView] leaves [Recent], and Recent is opened again if it is gone.
            // Re-adding it closes nothing because its type is already listed.
            if (index == _upPanelList.Count && _upPanelList.Count > 0)
            {
                var dlg = UIManager.Instance.GetExistDlg(_upPanelList[_upPanelList.Count - 1]);
                if (dlg == null)
                {
                    dlg = UIManager.Instance.Open(_upPanelList[_upPanelList.Count - 1]);
                    this.AddDlgToMainContainer(dlg);
                }
            }
        }

        private void RemoveAllMainContanerDlg()
        {
            for (int i = 0; i < _upPanelList.Count; i++)
            {
                var existDlg = UIManager.Instance.GetExistDlg(_upPanelList[i]);
                if (existDlg != null)
                {
                    // The handler is detached before closing so that these closes do not reopen
                    // any type; the list is then cleared.
                    existDlg.onExitAction -= OnCloseMainContainerDlg;
                    UIManager.Instance.Close(existDlg);
                }
            }
            _upPanelList.Clear();
        }

        private void OnCloseMainContainerDlg(DlgBase dlgBase)
        {
            if (dlgBase == null)
            {
                return;
            }
            Type dlgType = dlgBase.GetType();
            // Acts only for a listed type that is not on top, and ensures the top type is open,
            // reopening and re-hosting it if needed. When the top dialog itself exits, nothing
            // happens here.
            if (_upPanelList.Contains(dlgType) && _upPanelList.Count > 0)
            {
                var lastIndex = _upPanelList.Count - 1;
                if (_upPanelList[lastIndex] != dlgType)
                {
                    var dlg = UIManager.Instance.GetExistDlg(_upPanelList[lastIndex]);
                    if (dlg == null)
                    {
                        dlg = UIManager.Instance.Open(_upPanelList[lastIndex]);
                        this.AddDlgToMainContainer(dlg);
                    }
                }
            }
        }

        public void RegisterReturn()
        {
            ResponseReturn.Register(this);
        }

        public void UnregisterReturn()
        {
            ResponseReturn.Unregister(this);
        }

        public void OnReturn()
        {
            // The return action on the main screen ends the application.
            Application.Quit();
        }
    }
}
