/*
 * Keeps one registry of open dialog components and builds new dialogs from asset bundles named by
 * a UIResInfo attribute on the dialog class. Open reads that attribute and reuses an existing
 * instance when the dialog is marked single. Otherwise it loads the prefab, instantiates it under
 * the object tagged MainCanvas, attaches the requested component and records it in listDlgs. Close
 * takes a dialog out of that list, hides it and destroys its GameObject. The lookup and show
 * methods scan the same list while holding a lock on it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using UnityEngine;

namespace ValsaRo
{
    /// <summary>
    /// 界面管理器
    /// </summary>
    public class BaseUIManager
    {
        private static BaseUIManager instance = null;
        /// <summary>
        /// Created on first access. The second null check inside the lock stops two threads that
        /// both saw null from each building an instance.
        /// </summary>
        public static BaseUIManager Instance
        {
            get
            {
                if (instance == null)
                {
                    lock (locker)
                    {
                        if (instance == null)
                            instance = new BaseUIManager();
                    }
                }

                return instance;
            }
        }

        private static object locker = new object();

        /// <summary>
        /// Holds every dialog the manager knows about, in the order it was added. Each lookup takes
        /// the first match, so when several dialogs share a type the oldest one is returned. Every
        /// read and write locks on the list itself.
        /// </summary>
        private List<DlgBase> listDlgs = new List<DlgBase>();

        /// <summary>
        /// Found by the MainCanvas tag on the first Open and kept afterwards. While no such object
        /// exists, every Open logs a warning and creates nothing.
        /// </summary>
        private GameObject mainCanvas = null;

        /// <summary>
        /// Private, so Instance is the only way to get the manager.
        /// </summary>
        private BaseUIManager()
        { 
        }

        #region 界面的打开与关闭

        /// <summary>
        /// 打开界面
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <returns></returns>
        public T Open<T>() where T : DlgBase
        {
            // Returns null when the dialog could not be opened, because the non-generic overload
            // yields null on every failure path.
            DlgBase dlg = Open(typeof(T));
            return dlg as T;
        }
        
        /// <summary>
        /// Returns null without logging when type is null or does not derive from DlgBase. Failures
        /// inside the try, including exceptions thrown while loading, are logged and also give
        /// null. The result always goes to ShowDlg, which ignores null.
        /// </summary>
        public DlgBase Open(Type type)
        {
            DlgBase dlg = null;
            if (type != null)
            {
                if (typeof(DlgBase).IsAssignableFrom(type))
                {
                    if (mainCanvas == null)
                    {
                        mainCanvas = GameObject.FindWithTag("MainCanvas");
                    }

                    if (mainCanvas != null)
                    {
                        try
                        {
                            // Inherited attributes count, so a dialog subclass without its own
                            // UIResInfo uses the one on its base class. Only the first attribute
                            // found is used.
                            object[] customAttributes = type.GetCustomAttributes(typeof(UIResInfo), true);
                            if ((customAttributes != null) && (customAttributes.Length > 0))
                            {
                                bool bNeedOpenDlg = true;

                                UIResInfo resInfo = customAttributes[0] as UIResInfo;
                                string resPathOrigin = resInfo.ResPath;
                                // ResPath is relative to StreamingAssets. The unchanged relative
                                // form is kept so the default asset name can be derived from it
                                // below.
                                string resPath = Path.Combine(Application.streamingAssetsPath, resPathOrigin);

                                string strResName = string.Empty;
                                //界面中的UI资源存储名
                                if (!string.IsNullOrEmpty(resInfo.ResName))
                                {
                                    strResName = resInfo.ResName;
                                }
                                else//如果没有配置UI播放中名称，默认使用文件名
                                {
                                    // For example, a ResPath of ui/dlgplay.bundle gives the asset
                                    // name dlgplay.
                                    strResName = Path.GetFileNameWithoutExtension(resPathOrigin);
                                }

                                // Single defaults to true, so a dialog opens only once unless its
                                // attribute sets Single = false. The existing-instance check
                                // matches the exact type, not subclasses.
                                if (resInfo.Single)//全局只有一个
                                {
                                    DlgBase existDlg = GetExistDlg(type);
                                    if (existDlg != null)
                                    {
                                        dlg = existDlg;
                                        // The existing instance still reaches ShowDlg below, so a
                                        // hidden single dialog becomes visible again.
                                        bNeedOpenDlg = false; //界面已经存在，就不需要在打开一个新的了
                                    }
                                }

                                if (bNeedOpenDlg)
                                {
                                    // When ManifestPath is null or empty, the bundle manifest
                                    // falls back to a fixed path under StreamingAssets. Otherwise
                                    // ManifestPath is taken relative to StreamingAssets.
                                    GameObject dlgObj = ND3DPPTCommon.LoadAssetsByAssetBundle.Instance.LoadAssetAndAutoUnload<GameObject>(resPath, strResName, false, string.IsNullOrEmpty(resInfo.ManifestPath) ? Path.Combine(Application.streamingAssetsPath, "ThirdPlugins/3DPPTMobileEditor/3DPPTMobileEditor") : Path.Combine(Application.streamingAssetsPath, resInfo.ManifestPath));
                                    if (dlgObj != null)
                                    {
                                        GameObject dlgGo = GameObject.Instantiate(dlgObj);
                                        if (dlgGo != null)
                                        {
                                            // Passing false keeps the prefab's local layout
                                            // instead of preserving its world position, which
                                            // suits RectTransforms placed under a Canvas.
                                            dlgGo.transform.SetParent(mainCanvas.transform, false);
                                            // The prefab may already carry the dialog script.
                                            // Adding it only when it is missing avoids a second
                                            // copy of the component on the same object.
                                            Component comp = dlgGo.GetComponent(type);
                                            if (comp == null)
                                            {
                                                comp = dlgGo.AddComponent(type);
                                            }
                                            dlg = comp as DlgBase;

                                            AddDlg(dlg);
                                        }

                                        //打开UI后卸载内存
                                        SylaTec.AssetUnloadHelper.UnloadUnusedAssets();
                                    }
                                    else
                                    {
                                        LogHelper.Log( string.Format( "Open UI asset is null" ), LogHelper.LogType.Warning);
                                    }
                                }
                            }
                            else
                            {
                                LogHelper.Log(string.Format("UI {0} not found UIResInfo attribute", type.Name), LogHelper.LogType.Warning);
                            }
                        }
                        catch (Exception e)
                        {
                            LogHelper.LogError(e, "");
                        }
                    }
                    else
                    {
                        LogHelper.Log(string.Format("Open UI main canvas not found" ), LogHelper.LogType.Warning);
                    }
                    // This call sits outside the try, so it also runs after a caught exception.
                    // With a null dlg it does nothing.
                    ShowDlg(dlg, true);
                }
            }
            return dlg;
        }

        /// <summary>
        /// Ignores null and duplicates, so registering a dialog that Open already added leaves the
        /// list unchanged.
        /// </summary>
        public void AddDlg(DlgBase dlg)
        {
            if (dlg != null)
            {
                lock (listDlgs)
                {
                    if (!listDlgs.Contains(dlg))
                    {
                        listDlgs.Add(dlg);
                    }
                }
            }
        }

        /// <summary>
        /// 添加一个界面，前提是该界面对象已经存在场景中
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="dlgGameObject"></param>
        /// <returns></returns>
        public T AddDlg<T>(GameObject dlgGameObject) where T : DlgBase
        {
            // Reuses the component when the object already has one, otherwise adds it, and
            // registers it in either case. A null object gives null and registers nothing.
            T dlg = null;
            if (dlgGameObject != null)
            {
                dlg = dlgGameObject.GetComponent<T>();
                if (dlg == null)
                {
                    dlg = dlgGameObject.AddComponent<T>();
                }

                AddDlg(dlg);
            }
            return dlg;
        }

        /// <summary>
        /// 关闭界面
        /// </summary>
        /// <typeparam name="T"></typeparam>
        public void Close<T>() where T : DlgBase
        {
            // Closes every registered dialog whose type is exactly T. Dialogs of subclasses of T
            // stay open.
            Close(typeof(T));
        }

        /// <summary>
        /// 关闭界面
        /// </summary>
        /// <param name="type"></param>
        void Close(Type type)
        {
            // Matches are gathered first and closed after the lock is released. Close(DlgBase)
            // removes each dialog from listDlgs, which would otherwise shift the indices being
            // scanned.
            List<DlgBase> deleteDlgs = new List<DlgBase>();
            lock (listDlgs)
            {
                for (int i = listDlgs.Count - 1; i >= 0; i--)
                {
                    if (listDlgs[i] != null)
                    {
                        if (listDlgs[i].GetType() == type)
                        {
                            deleteDlgs.Add(listDlgs[i]);
                        }
                    }
                }
            }

            if ((deleteDlgs != null) && (deleteDlgs.Count > 0))
            {
                for (int i = 0; i < deleteDlgs.Count; i++)
                {
                    Close(deleteDlgs[i]);
                }
            }
        }

        /// <summary>
        /// The dialog leaves the registry before it is hidden and destroyed. Destroying it triggers
        /// DlgBase.OnDestroy, which calls this method again, and by then RemoveDlg finds nothing to
        /// remove.
        /// </summary>
        public void Close(DlgBase dlg)
        {
            if (dlg != null)
            {
                RemoveDlg(dlg);

                ShowDlg(dlg, false);

                GameObject.Destroy(dlg.gameObject);
            }
        }

        /// <summary>
        /// Scans from the end and removes the first match it meets. AddDlg keeps at most one entry
        /// per dialog, so that match is the only one.
        /// </summary>
        void RemoveDlg(DlgBase dlg)
        {
            if (dlg != null)
            {
                lock (listDlgs)
                {
                    for (int i = listDlgs.Count - 1; i >= 0; i--)
                    {
                        if ((listDlgs[i] != null) && (listDlgs[i] == dlg))
                        {
                            listDlgs.RemoveAt(i);
                            break;
                        }
                    }
                }
            }
        }

        #endregion

        #region 界面的其他操作

        /// <summary>
        /// 获取现有指定类型的界面
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <returns></returns>
        public T GetExistDlg<T>() where T : DlgBase
        {
            DlgBase uiDlg = GetExistDlg(typeof(T));
            return uiDlg as T;
        }

        /// <summary>
        /// Matches the exact type only, so a dialog of a subclass is not returned. Gives the
        /// earliest registered match, or null when there is none.
        /// </summary>
        public DlgBase GetExistDlg(Type type)
        {
            DlgBase dlg = null;

            lock (listDlgs)
            {
                for (int i = 0; i < listDlgs.Count; i++)
                {
                    if (listDlgs[i] != null)
                    {
                        if (listDlgs[i].GetType() == type)
                        {
                            dlg = listDlgs[i];
                            break;
                        }
                    }
                }
            }
            return dlg;
        }

        /// <summary>
        /// 获取现有的指定类型的子类型界面
        /// </summary>
        /// <param name="type"></param>
        /// <returns></returns>
        public List<DlgBase> GetExistDlgs(Type type)
        {
            // Unlike GetExistDlg, this also returns dialogs whose type derives from type; the
            // equality test is already covered by IsAssignableFrom. When nothing matches, the
            // result is an empty list, not null.
            List<DlgBase> dlgs = new List<DlgBase>();
            lock (listDlgs)
            {
                for (int i = 0; i < listDlgs.Count; i++)
                {
                    if (listDlgs[i] != null)
                    {
                        if (listDlgs[i].GetType() == type || type.IsAssignableFrom(listDlgs[i].GetType()))
                        {
                            dlgs.Add(listDlgs[i]);
                        }
                    }
                }
            }
            return dlgs;
        }

        /// <summary>
        /// 显示或隐藏界面
        /// </summary>
        /// <param name="dlg"></param>
        /// <param name="isShow"></param>
        public void ShowDlg(DlgBase dlg, bool isShow)
        {
            if (dlg != null)
            {
                // Only activeSelf is changed. A dialog under an inactive parent stays invisible
                // even when isShow is true.
                if (dlg.gameObject.activeSelf != isShow)
                {
                    dlg.gameObject.SetActive(isShow);
                }
            }
        }

        /// <summary>
        /// 显示或隐藏界面
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="isShow"></param>
        public void ShowDlg<T>(bool isShow) where T : DlgBase
        {
            // Uses the same lookup as GetExistDlg<T>: exact type, first registered match. When no
            // match exists, nothing happens.
            DlgBase dlg = null;
            lock (listDlgs)
            {
                for (int i = 0; i < listDlgs.Count; i++)
                {
                    if (listDlgs[i] != null)
                    {
                        if (listDlgs[i].GetType() == typeof(T))
                        {
                            dlg = listDlgs[i];
                            break;
                        }
                    }
                }
            }
            ShowDlg(dlg, isShow);
        }

        #endregion
    }

    /// <summary>
    /// Read by Open through reflection on the dialog class. The defaults are an empty path and
    /// name, Single set to true and no manifest path.
    /// </summary>
    public class UIResInfo : System.Attribute
    {
        private string resPath = string.Empty;

        private bool single = true;

        private String resName = string.Empty;

        /// <summary>
        /// Null by default. Open treats null and empty alike and then uses its built-in manifest
        /// path.
        /// </summary>
        private string manifestPath;

        /// <summary>
        /// 界面资源路径
        /// </summary>
        public string ResPath
        {
            get { return resPath; }
            set { resPath = value; }
        }

        /// <summary>
        /// 显示的界面是否单例显示
        /// </summary>
        public bool Single
        {
            get { return single; }
            set { single = value; }
        }

        /// <summary>
        /// 界面名称
        /// </summary>
        public string ResName
        {
            // When this is empty, Open uses the bundle's file name without its extension as the
            // asset name.
            get { return resName; }
            set { resName = value; }
        }

        /// <summary>
        /// 资源压缩包
        /// </summary>
        public string ManifestPath
        {
            get { return manifestPath; }
            set { manifestPath = value; }
        }




    }
}
