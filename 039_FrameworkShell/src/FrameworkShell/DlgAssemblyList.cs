/*
 * Dialog for editing the startup assembly settings. It builds one AssemblyPluginItem row per
 * whitelist entry, checked unless the name is already blacklisted, and binds the log and
 * whitelist-mode toggles to the stored settings. Edits stay on the widgets until the dialog is
 * destroyed, except that checking a row removes its name from the blacklist at once. OnDestroy
 * writes the toggles back, adds every unchecked row to the blacklist and saves the settings file.
 */
using System.Collections.Generic;
using FrameworkShell;
using Framework.PluginList;
using RenleNix.UISystem;
using UnityEngine;
using UnityEngine.UI;

namespace FrameworkShell
{
    [UIResource("/3DFramework/AssemblyPlugin/DlgAssemblyList")]
    public class DlgAssemblyList : FrameworkBaseDlg
    {
        private FrameworkUIBind mUIBind = null;

        /// <summary>
        /// Rows created by CreateChildItem, read back in OnDestroy to rebuild the blacklist.
        /// </summary>
        private List<AssemblyPluginItem> mLstItem = new List<AssemblyPluginItem>();
        private GameObject mPrefabItem;
        private GameObject mMask = null;

        private Transform mItemRoot;
        private Toggle mShowLog;
        private Toggle mWhiteListMode;
        private Button mBtnClocse;
        
        void Awake()
        {
            mUIBind = FrameworkUIUtil.GetUiBind(transform);
            // InitPrefab must run first because HandleAssembly instantiates mPrefabItem under
            // mItemRoot.
            InitPrefab();
            HandleAssembly();
        }

        private void HandleAssembly()
        {
            foreach (var value in FrameworkSettingMgr.GetInstance().AssemblyWhiteList)
            {
                CreateChildItem(value);
            }
        }

        private void InitPrefab()
        {
            mPrefabItem = mUIBind.GetGameObject("Item");
            mMask = mUIBind.GetGameObject("Mask");
            mItemRoot = mUIBind.GetComponent<Transform>("Content");
            mBtnClocse = mUIBind.GetComponent<Button>("BtnClose");
            mShowLog = mUIBind.GetComponent<Toggle>("ShowLog");
            mWhiteListMode = mUIBind.GetComponent<Toggle>("WhiteListMode");
            if (mBtnClocse)
            {
                mBtnClocse.onClick.AddListener(OnBnClose);
            }

            if (mShowLog)
            {
                mShowLog.isOn = FrameworkSettingMgr.GetInstance().ShowLog;
            }

            if (mWhiteListMode)
            {
                // The listener is attached before isOn is set, so a stored value that differs from
                // the prefab's fires OnValueChange; the mask is still set directly below in case
                // the value does not change.
                mWhiteListMode.onValueChanged.AddListener(OnValueChange);
                mWhiteListMode.isOn = FrameworkSettingMgr.GetInstance().WhiteListMode;
                if (mMask)
                {
                    mMask.SetActive(!FrameworkSettingMgr.GetInstance().WhiteListMode);
                }
            }
        }

        private void OnValueChange(bool isOn)
        {
            if (mMask)
            {
                // The mask is visible exactly when whitelist mode is off.
                mMask.SetActive(!isOn);
            }
        }

        private void CreateChildItem(string assemblyName)
        {
            GameObject item = (GameObject) Instantiate(mPrefabItem, mItemRoot);
            item.SetActive(true);
            item.transform.localScale = Vector3.one;
            item.transform.localPosition = Vector3.zero;
            item.transform.localRotation = Quaternion.identity;
            // The clone is activated before AddComponent so the component's Awake runs during
            // AddComponent and binds its toggle before Init uses it.
            AssemblyPluginItem pluginItem = item.AddComponent<AssemblyPluginItem>();

            // Rows default to checked; a name present in AssemblyBlackList starts unchecked, and
            // an empty name always starts checked.
            bool isCheck = true;
            if (FrameworkSettingMgr.GetInstance().AssemblyBlackList != null && !string.IsNullOrEmpty(assemblyName))
            {
                isCheck = !FrameworkSettingMgr.GetInstance().AssemblyBlackList.Contains(assemblyName);
            }

            pluginItem.Init(assemblyName, isCheck);
            // Assigned after Init, so the initial isOn never reaches it. Checking a row removes
            // its name from the blacklist immediately; unchecking changes nothing here and is
            // picked up in OnDestroy.
            pluginItem.OnToggleChange = (s, b) =>
            {
                if (b)
                {
                    if (FrameworkSettingMgr.GetInstance().AssemblyBlackList.Contains(s))
                    {
                        FrameworkSettingMgr.GetInstance().AssemblyBlackList.Remove(s);
                    }
                }
            };
            mLstItem.Add(pluginItem);
        }

        public void OnBnClose()
        {
            FrameworkUIManager.GetInstance().CloseWnd<DlgAssemblyList>();
        }

        private void OnDestroy()
        {
            if (mShowLog)
            {
                FrameworkSettingMgr.GetInstance().ShowLog = mShowLog.isOn;
            }

            if (mWhiteListMode)
            {
                FrameworkSettingMgr.GetInstance().WhiteListMode = mWhiteListMode.isOn;
            }

            // Only additions happen here, since AddBlackList skips names already present and
            // removals were already done by the toggle callback.
            List<string> lstBlackList = new List<string>();
            //保存黑名单
            foreach (var item in mLstItem)
            {
                if (item != null && item.mToggle != null)
                {
                    if (item.mToggle.isOn == false)
                    {
                        lstBlackList.Add(item.assemblyName);
                    }
                }
            }

            FrameworkSettingMgr.GetInstance().AddBlackList(lstBlackList);
            FrameworkSettingMgr.GetInstance().WriteStringToFile();
        }
    }
}
