/*
 * Keeps a single registry of open dialog components, each a DlgBase placed under the scene object
 * tagged "MainCanvas". Open reads a dialog type's UIResInfo attribute to find its asset bundle and
 * prefab name. It reuses an existing dialog when the attribute marks it Single; otherwise it loads
 * the prefab, instantiates it under the canvas and registers the component. Close, CloseAll,
 * ShowDlg and the GetExistDlg lookups all work on that registry. Methods that touch listDlgs lock
 * it, and the bulk operations copy it first so that Close can remove entries while the copy is
 * walked.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.Reflection;
using System.IO;
using ND3DPPTCommon;
using SylaTec;

namespace EltaTix
{
    public class BaseUIManager
    {
        /// <summary>
        /// Created lazily by Instance; the private constructor means no other code can make a
        /// second manager.
        /// </summary>
        private static BaseUIManager instance = null;

        public static BaseUIManager Instance
        {
            get
            {
                // Double-checked locking: the outer test skips the lock once the instance exists,
                // and the inner test stops two threads that both saw null from each creating a
                // manager.
                if (instance == null)
                {
                    lock (locker)
                    {
                        if (instance == null)
                        {
                            instance = new BaseUIManager();
                        }
                    }
                }
                return instance;
            }
        }

        /// <summary>
        /// 打开的界面
        /// </summary>
        private List<DlgBase> listDlgs = new List<DlgBase>();
        /// <summary>
        /// mainCanvas对象
        /// </summary>
        private GameObject mainCanvas = null;
        /// <summary>
        /// 锁
        /// </summary>
        private static object locker = new object();

        /// <summary>
        /// Empty and private so that Instance is the only way to get the manager.
        /// </summary>
        private BaseUIManager()
        {
            
        }

        /// <summary>
        /// 打开UI
        /// </summary>
        /// <returns></returns>
        public T Open<T>()
            where T : DlgBase
        {
            // Returns null when the non-generic Open produced no dialog, for example when the
            // prefab is missing or loading threw.
            return Open(typeof(T)) as T;
        }

        /// <summary>
        /// 打开UI
        /// </summary>
        /// <param name="type"></param>
        /// <returns></returns>
        public DlgBase Open(System.Type type)
        {
            DlgBase dlg = null;
            // A null type or one that does not derive from DlgBase skips all work, including the
            // ShowDlg call, and the method returns null.
            if (type != null && typeof(DlgBase).IsAssignableFrom(type))
            {
                // The canvas is looked up once and cached; if the lookup fails, the next Open call
                // searches again.
                if (this.mainCanvas == null)
                {
                    this.mainCanvas = GameObject.FindWithTag("MainCanvas");
                }
                if (this.mainCanvas != null)
                {
                    try
                    {
                        // Inherited attributes are included, so a dialog subclass can use its base
                        // class's resource info. Only the first attribute found is used.
                        object[] objs = type.GetCustomAttributes(typeof(UIResInfo), true);
                        if (objs != null && objs.Length > 0)
                        {
                            //单例
                            var getDlg = true;
                            UIResInfo objInfo = objs[0] as UIResInfo;
                            string relativePath = objInfo.ResPath;
                            // Example: ResPath "UI/dlg.ab" becomes "<streamingAssets>/UI/dlg.ab";
                            // with AddDirExtension "_x" the directory gets the suffix, giving
                            // "<streamingAssets>/UI_x/dlg.ab".
                            string path = Path.Combine(Application.streamingAssetsPath, relativePath);

                            if (!string.IsNullOrEmpty(ScreenResolutionHelper.AddDirExtension))
                            {
                                path = Path.Combine(Path.GetDirectoryName(path) + ScreenResolutionHelper.AddDirExtension,
                                    Path.GetFileName(path));
                                // Writes the resolution-specific manifest onto the attribute
                                // object read here, so the load below uses that manifest rather
                                // than the one declared on the type.
                                objInfo.ManifestPath = ScreenResolutionHelper.ManifestPath;
                            }
                            string resName = string.Empty;
                            if (!string.IsNullOrEmpty(objInfo.ResName))
                            {
                                resName = objInfo.ResName;
                            }
                            else
                            {
                                // An empty ResName falls back to the bundle file name without its
                                // extension, so "UI/dlg.ab" loads the asset named "dlg".
                                resName = Path.GetFileNameWithoutExtension(relativePath);
                            }
                            // For a Single dialog, the first registered instance of exactly this
                            // type is returned and no new prefab is loaded. It is still passed to
                            // ShowDlg below, so a hidden one is activated again.
                            if (objInfo.Single)
                            {
                                var existDlg = this.GetExistDlg(type);
                                if (existDlg != null)
                                {
                                    dlg = existDlg;
                                    getDlg = false;
                                }
                            }
                            if (getDlg)
                            {
                                // The manifest path is given only when one is set; otherwise an
                                // empty string goes to the loader.
                                GameObject pptButtonDlg = ND3DPPTCommon.LoadAssetsByAssetBundle.Instance.LoadAssetAndAutoUnload<GameObject>(path, resName, false,
                                    string.IsNullOrEmpty(objInfo.ManifestPath) ? string.Empty : System.IO.Path.Combine(Application.streamingAssetsPath, objInfo.ManifestPath));
                                if (pptButtonDlg != null)
                                {
                                    GameObject obj = GameObject.Instantiate(pptButtonDlg);
                                    if (obj != null)
                                    {
                                        // Passing false keeps the prefab's local layout values
                                        // instead of converting its world position to the canvas.
                                        obj.transform.SetParent(this.mainCanvas.transform, false);
                                        // Uses the component already on the prefab when there is
                                        // one, and adds a fresh one of the requested type only
                                        // when the prefab lacks it.
                                        Component comp = obj.GetComponent(type);
                                        if (comp == null)
                                        {
                                            comp = obj.AddComponent(type);
                                        }
                                        dlg = comp as DlgBase;
                                        // Registering makes the dialog visible to Close,
                                        // GetExistDlg and the Single reuse check above.
                                        this.AddDlg(dlg);
                                    }
                                    // Runs after every successful load, whether or not
                                    // instantiation produced an object.
                                    AssetUnloadHelper.UnloadUnusedAssets();
                                }
                                else
                                {
                                    LogHelper.LogError(string.Format("Open UI {0} asset is null", type.Name));
                                }
                            }
                        }
                        else
                        {
                            LogHelper.LogError(string.Format("UI {0} not found UIResInfo attribute", type.Name));
                        }
                    }
                    catch (Exception ex)
                    {
                        // Any exception during lookup, loading or instantiation is logged, and dlg
                        // keeps whatever value it had, often null.
                        LogHelper.LogError(ex);
                    }
                }
                else
                {
                    LogHelper.LogError(string.Format("Open UI main canvas not found"));
                }
                // Called on every path for a valid type; ShowDlg ignores null, so failed opens are
                // harmless here.
                this.ShowDlg(dlg, true);
            }

            return dlg;
        }

        /// <summary>
        /// 添加到已有界面
        /// </summary>
        /// <param name="dlg"></param>
        public void AddDlg(DlgBase dlg)
        {
            if (dlg != null)
            {
                lock (listDlgs)
                {
                    // Duplicates are ignored, so a dialog appears at most once in the registry.
                    // RemoveDlg relies on this when it stops at its first match.
                    if (!this.listDlgs.Contains(dlg))
                    {
                        this.listDlgs.Add(dlg);
                    }
                }
            }
        }

        /// <summary>
        /// 添加到已有界面
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="dlgGameObject"></param>
        /// <returns></returns>
        public T AddDlg<T>(GameObject dlgGameObject)
            where T : DlgBase
        {
            T dlg = null;
            if (dlgGameObject != null)
            {
                // Reuses a component already on the object; otherwise it attaches a new one.
                // Either way it is registered.
                dlg = dlgGameObject.GetComponent<T>();
                if (dlg == null)
                {
                    dlg = dlgGameObject.AddComponent<T>();
                }
                this.AddDlg(dlg);
            }
            return dlg;
        }

        /// <summary>
        /// 关闭UI
        /// </summary>
        /// <typeparam name="T"></typeparam>
        public void Close<T>()
            where T : DlgBase
        {
            Close(typeof(T));
        }

        /// <summary>
        /// 关闭UI
        /// </summary>
        /// <param name="type"></param>
        public void Close(System.Type type)
        {
            // Matches are gathered under the lock and closed after it is released, because
            // Close(DlgBase) takes the same lock through RemoveDlg and changes the list.
            List<DlgBase> listRelease = new List<DlgBase>();
            lock (listDlgs)
            {
                for (int i = listDlgs.Count - 1; i >= 0; i--)
                {
                    // Exact type match only: instances of subclasses of the given type are not
                    // closed, unlike GetExistDlgs(Type).
                    if (listDlgs[i] != null && listDlgs[i].GetType() == type)
                    {
                        listRelease.Add(listDlgs[i]);
                    }
                }
            }
            if (listRelease != null && listRelease.Count > 0)
            {
                for(int i = 0; i < listRelease.Count; i++)
                {
                    this.Close(listRelease[i]);
                }
            }
        }

        /// <summary>
        /// 关闭UI
        /// </summary>
        /// <param name="dlg"></param>
        public void Close(DlgBase dlg)
        {
            if (dlg != null)
            {
                // Removed from the registry first, so lookups and Single reuse no longer find a
                // dialog that is being torn down.
                this.RemoveDlg(dlg);
                this.ShowDlg(dlg, false);
                // Release runs while the object still exists. Unity's Destroy below takes effect
                // only at the end of the frame.
                dlg.Release();

                GameObject.Destroy(dlg.gameObject);
            }
        }

        /// <summary>
        /// 移除
        /// </summary>
        /// <param name="dlg"></param>
        private void RemoveDlg(DlgBase dlg)
        {
            if (dlg != null)
            {
                lock (listDlgs)
                {
                    // Stops at the first match; since AddDlg never stores duplicates, that removes
                    // the only entry.
                    for (int i = listDlgs.Count - 1; i >= 0; i--)
                    {
                        if (listDlgs[i] != null && listDlgs[i] == dlg)
                        {
                            listDlgs.RemoveAt(i);
                            break;
                        }
                    }
                }
            }
        }

        

        /// <summary>
        /// 关闭所有界面
        /// </summary>
        public void CloseAll()
        {
            List<DlgBase> listCache = new List<DlgBase>();
            lock (listDlgs)
            {
                // Snapshot of the registry; closing from the live list would change it during the
                // loop.
                listCache.AddRange(this.listDlgs);
            }
            if (listCache != null && listCache.Count > 0)
            {
                for (int i = 0; i < listCache.Count; i++)
                {
                    this.Close(listCache[i]);
                }
            }
        }

        /// <summary>
        /// 获取指定的界面
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <returns></returns>
        public T GetExistDlg<T>()
            where T : DlgBase
        {
            return GetExistDlg(typeof(T)) as T;
        }

        /// <summary>
        /// 获取指定的界面
        /// </summary>
        /// <param name="type"></param>
        /// <returns></returns>
        public DlgBase GetExistDlg(System.Type type)
        {
            DlgBase dlg = null;
            lock (this.listDlgs)
            {
                for (int i = 0; i < this.listDlgs.Count; i++)
                {
                    // Returns the earliest registered dialog of exactly this type; subclasses do
                    // not match.
                    if (this.listDlgs[i] != null && this.listDlgs[i].GetType() == type)
                    {
                        dlg = this.listDlgs[i];
                        break;
                    }
                }
            }
            return dlg;
        }

        /// <summary>
        /// 获取指定的界面
        /// </summary>
        /// <param name="type"></param>
        /// <returns></returns>
        public List<DlgBase> GetExistDlgs(System.Type type)
        {
            List<DlgBase> result = new List<DlgBase>();
            lock (this.listDlgs)
            {
                for (int i = 0; i < this.listDlgs.Count; i++)
                {
                    // Unlike GetExistDlg, this also returns dialogs whose type derives from the
                    // given type.
                    if (this.listDlgs[i] != null && (this.listDlgs[i].GetType() == type || type.IsAssignableFrom(this.listDlgs[i].GetType())))
                    {
                        result.Add(this.listDlgs[i]);
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// 获取所有界面
        /// </summary>
        /// <returns></returns>
        public List<DlgBase> GetExistDlgs()
        {
            List<DlgBase> result = new List<DlgBase>();
            lock (this.listDlgs)
            {
                for (int i = 0; i < this.listDlgs.Count; i++)
                {
                    if (this.listDlgs[i] != null)
                    {
                        result.Add(this.listDlgs[i]);
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// 设置界面的激活状态
        /// </summary>
        /// <param name="dlg"></param>
        /// <param name="isShow"></param>
        public void ShowDlg(DlgBase dlg, bool isShow)
        {
            if (dlg != null)
            {
                // Calls SetActive only when the state actually changes.
                if (dlg.gameObject.activeSelf != isShow)
                {
                    dlg.gameObject.SetActive(isShow);
                }
            }
        }

        /// <summary>
        /// 设置界面的激活状态
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="isShow"></param>
        public void ShowDlg<T>(bool isShow) where T : DlgBase
        {
            DlgBase dlg = null;
            lock (listDlgs)
            {
                for (int i = 0; i < listDlgs.Count; i++)
                {
                    // Only the first registered dialog of exactly type T is shown or hidden; if
                    // none exists, ShowDlg receives null and does nothing.
                    if (listDlgs[i] != null && listDlgs[i].GetType() == typeof(T))
                    {
                        dlg = listDlgs[i];
                        break;
                    }
                }
            }
            ShowDlg(dlg, isShow);
        }

        /// <summary>
        /// 设置所有界面的激活状态
        /// </summary>
        /// <param name="isShow"></param>
        public void ShowAll(bool isShow)
        {
            // Copied under the lock, then walked without holding it.
            List<DlgBase> listDlg = new List<DlgBase>();
            lock (listDlgs)
            {
                listDlg.AddRange(listDlgs);
            }
            if (listDlg != null && listDlg.Count > 0)
            {
                for (int i = 0; i < listDlg.Count; i++)
                {
                    this.ShowDlg(listDlg[i], isShow);
                }
            }
        }
    }

    /// <summary>
    /// Placed on DlgBase subclasses to tell Open where the dialog's prefab lives and whether only
    /// one instance may be open.
    /// </summary>
    public class UIResInfo : System.Attribute
    {
        private string resPath = string.Empty;
        /// <summary>
        /// Defaults to true, so dialogs reuse one open instance unless they set Single = false.
        /// </summary>
        private bool single = true;
        private string resName = string.Empty;
        /// <summary>
        /// Null by default; Open treats null or empty as no manifest, and may overwrite it with the
        /// resolution-specific one.
        /// </summary>
        private string manifestPath;

        public string ResPath
        {
            get { return resPath; }
            set { resPath = value; }
        }

        public bool Single
        {
            get { return single; }
            set { single = value; }
        }

        public string ResName
        {
            get { return resName; }
            set { resName = value; }
        }

        public string ManifestPath
        {
            get { return manifestPath; }
            set { manifestPath = value; }
        }
    }
}
