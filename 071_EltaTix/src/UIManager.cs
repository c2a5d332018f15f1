/*
 * Wraps BaseUIManager as a lazily created singleton and adds config-driven gating. Init reads
 * StreamingAssets/Config/DlgActive.json into a map from dialog class name to a DlgActiveInfo. Open
 * asks that map before opening a dialog. Until Init has loaded a valid file, every dialog and item
 * counts as active. All other calls pass straight through to BaseUIManager.
 */
using System.Collections.Generic;
using System.IO;
using ND3DPPTCommon;
using Newtonsoft.Json;
using UnityEngine;

namespace EltaTix
{
    public class UIManager
    {
        private static UIManager instance = null;
        private static readonly object locker = new object();

        public static UIManager Instance
        {
            get
            {
                // Double-checked locking: the lock is taken only while no instance exists yet, and
                // the second check stops two threads from both creating one.
                if (instance == null)
                {
                    lock (locker)
                    {
                        if (instance == null)
                        {
                            instance = new UIManager();
                        }
                    }
                }
                return instance;
            }
        }

        private const string JsonPath = "Config/DlgActive.json";
        private Dictionary<string, DlgActiveInfo> _dlgActiveDict;
        private UIManager()
        {
            
        }

        public void Init()
        {
            var localPath = Path.Combine(Application.streamingAssetsPath, JsonPath);
            if (File.Exists(localPath))
            {
                string json = File.ReadAllText(localPath);
                if (!string.IsNullOrEmpty(json))
                {
                    try
                    {
                        _dlgActiveDict =
                            JsonConvert.DeserializeObject<Dictionary<string, DlgActiveInfo>>(json);
                    }
                    catch (System.Exception e)
                    {
                        // If parsing fails, the map keeps its earlier value, which is null when
                        // nothing has loaded, so every gating check returns true.
                        LogHelper.LogError(e);
                    }
                }
            }
        }

        public bool IsDlgActive(DlgBase dlg)
        {
            return IsDlgActive(dlg?.GetType());
        }

        /// <summary>
        /// Looks up the short Type.Name, so classes with the same name in different namespaces
        /// share one config entry. A null type returns false; a type with no entry returns true.
        /// </summary>
        public bool IsDlgActive(System.Type type)
        {
            if (type == null) return false;

            var dlgActiveInfo = GetDlgActiveInfo(type.Name);
            if (dlgActiveInfo != null)
            {
                return dlgActiveInfo.Active;
            }

            return true;
        }

        public bool IsItemActive(DlgBase dlg, string itemName)
        {
            return IsItemActive(dlg?.GetType(), itemName);
        }

        /// <summary>
        /// A null type or an empty item name returns false. A dialog or item that the config does
        /// not list counts as active.
        /// </summary>
        public bool IsItemActive(System.Type type, string itemName)
        {
            if (type == null || string.IsNullOrEmpty(itemName)) return false;
            var dlgActiveInfo = GetDlgActiveInfo(type.Name);
            if (dlgActiveInfo?.Items != null)
            {
                if (dlgActiveInfo.Items.ContainsKey(itemName))
                {
                    return dlgActiveInfo.Items[itemName];
                }
            }

            return true;
        }

        private DlgActiveInfo GetDlgActiveInfo(string dlgName)
        {
            if (string.IsNullOrEmpty(dlgName) || _dlgActiveDict == null || !_dlgActiveDict.ContainsKey(dlgName))
                return null;
            return _dlgActiveDict[dlgName];
        }

        public T Open<T>() where T : DlgBase
        {
            return Open(typeof(T)) as T;
        }

        public DlgBase Open(System.Type type)
        {
            // A dialog that the config disables is never opened and this returns null; callers
            // such as ButtonExtendPanel then treat it as "nothing opened".
            if (IsDlgActive(type))
            {
                return BaseUIManager.Instance.Open(type);
            }

            return null;
        }
        /// <summary>
        /// AddDlg
        /// </summary>
        /// <typeparam name="T">继承自DlgBase的窗口类类型</typeparam>
        /// <param name="dlgGameObject">窗口预制</param>
        /// <returns>调用BaseUIManager的Addlg方法，即返回窗口类示例</returns>
        public T AddDlg<T>(GameObject dlgGameObject) where T : DlgBase
        {
            return BaseUIManager.Instance.AddDlg<T>(dlgGameObject);
        }

        public void Close<T>() where T : DlgBase
        {
            BaseUIManager.Instance.Close<T>();
        }

        public void Close(DlgBase dlg)
        {
            BaseUIManager.Instance.Close(dlg);
        }

        public void Close(System.Type dlg)
        {
            BaseUIManager.Instance.Close(dlg);
        }

        public void CloseAll()
        {
            BaseUIManager.Instance.CloseAll();
        }

        public T GetExistDlg<T>() where T : DlgBase
        {
            return GetExistDlg(typeof(T)) as T;
        }

        public DlgBase GetExistDlg(System.Type type)
        {
            return BaseUIManager.Instance.GetExistDlg(type);
        }
        public List<DlgBase> GetExistDlgs(System.Type type)
        {
            return BaseUIManager.Instance.GetExistDlgs(type);
        }
        public List<DlgBase> GetExistDlgs()
        {
            return BaseUIManager.Instance.GetExistDlgs();
        }
        public void ShowDlg(DlgBase dlg, bool isShow)
        {
            BaseUIManager.Instance.ShowDlg(dlg, isShow);
        }

        public void ShowDlg<T>(bool isShow = true) where T : DlgBase
        {
            BaseUIManager.Instance.ShowDlg<T>(isShow);
        }

        public void ShowAll(bool isShow)
        {
            BaseUIManager.Instance.ShowAll(isShow);
        }
    }

    /// <summary>
    /// One config entry. For example, {"UIUpdateTipPanel": {"Active": true, "Items": {"BtnDetail":
    /// false}}} keeps that panel openable and reports BtnDetail as inactive.
    /// </summary>
    public class DlgActiveInfo
    {
        public bool Active;
        public Dictionary<string, bool> Items;
    }
}
