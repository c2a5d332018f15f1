/*
 * Keeps a single shared registry of open UI dialogs and drives their lifecycle; ordinary dialogs
 * are parented under the canvas tagged "MainCanvas". Init or InitForPlayer clears the resource
 * manager caches, then finds the canvas and records its CanvasScaler reference resolution. It then
 * closes whatever dialogs already sit under the canvas, so it has to run after the scene is
 * loaded. OpenWnd either brings a tracked dialog of the same exact type to the front, or loads its
 * prefab from a path declared by an attribute on the dialog type, parents it, pauses the other
 * tracked dialogs and adds it to _listVLBaseDlg. Close and show calls find dialogs by exact
 * runtime type in that list, so only the first instance of a type is reachable through them.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

namespace RenleNix.UISystem
{
    /// <summary>
    /// ui管理器，管理所有的ui对话框，插入和删除
    /// </summary>
    public sealed class FrameworkUIManager
    {
        /// <summary>
        /// Name of the scene GameObject looked up with GameObject.Find when OpenWnd is asked for a
        /// VR screen dialog; the result is cached in m_canvasVrScreen and searched for again only
        /// when that reference is null or destroyed.
        /// </summary>
        public static string VrScreenUIName = "VrScreenUI";

        /// <summary>
        /// Created when the class is first used; together with the private constructor this makes
        /// GetInstance the only way to reach the manager.
        /// </summary>
        private static readonly FrameworkUIManager _instance = new FrameworkUIManager();

        /// <summary>
        /// Parent for ordinary dialogs, set by OnEnterScene or lazily by GetMainCanvas; most
        /// methods return early while it is null.
        /// </summary>
        private GameObject _mainCanvas;

        private GameObject m_canvasVrScreen;

        //存储所有正在打开的窗口，public方法用于搜索所有打开窗口
        private List<FrameworkBaseDlg> _listVLBaseDlg = new List<FrameworkBaseDlg>();

        //隐藏的dlg
        private List<FrameworkBaseDlg> m_lstHideDlg = new List<FrameworkBaseDlg>();

        /// <summary>
        /// Folder prefix tried first when OpenWnd loads a prefab; when null or empty, the prefixed
        /// attempt is skipped and only the bare path is tried.
        /// </summary>
        private string m_strFolder;
        /// <summary>
        /// Stays (0, 0) until OnEnterScene finds a CanvasScaler on the main canvas, then holds that
        /// scaler's reference resolution.
        /// </summary>
        private Vector2 defaultCanvasResolution = Vector2.zero;

        public static FrameworkUIManager GetInstance()
        {
            return _instance;
        }

        /// <summary>
        /// Returns the live list rather than a copy, so callers that add or remove entries change
        /// what every lookup in this class sees.
        /// </summary>
        public List<FrameworkBaseDlg> ListVLBaseDlg
        {
            get { return _listVLBaseDlg; }
        }

        public Vector2 DefaultCanvasResolution
        {
            get
            {
                return defaultCanvasResolution;
            }
        }

        private FrameworkUIManager()
        {
        }

        /// <summary>
        /// Only read when OpenWnd loads a new prefab; dialogs that are already open keep whatever
        /// was loaded for them.
        /// </summary>
        public void SetUIFolder(string strFolder)
        {
            m_strFolder = strFolder;
        }

        /// <summary>
        /// 初始化ui管理器
        /// </summary>
        /// <remarks>
        /// 此方法必须在加载并场景后执行
        /// </remarks>
        public void InitForPlayer()
        {
            InitCanvas();
        }

        /// <summary>
        /// Identical to InitForPlayer: both only run InitCanvas, and the bool it returns is
        /// dropped, so a missing main canvas goes unreported here.
        /// </summary>
        public void Init()
        {
            InitCanvas();
        }

        /// <summary>
        /// 在进入场景后进行初始化设置
        /// </summary>
        private bool OnEnterScene()
        {
            // Resolved again on every scene entry instead of reusing the cached reference, so the
            // canvas of the newly loaded scene replaces the previous one.
            _mainCanvas = GameObject.FindWithTag("MainCanvas");
            if (_mainCanvas == null)
            {
                // Without a canvas nothing is closed and defaultCanvasResolution keeps its
                // previous value.
                return false;
            }

            CanvasScaler scaler = _mainCanvas.GetComponent<CanvasScaler>();
            if (scaler != null)
            {
                defaultCanvasResolution = scaler.referenceResolution;
            }

            // Must come after _mainCanvas is set, because CloseAllWnd returns at once while it is
            // null.
            CloseAllWnd();
            return true;
        }

        /// <summary>
        /// 获取主Canvas
        /// </summary>
        public Canvas GetMainCanvas()
        {
            // Unity's bool conversion also treats a destroyed canvas as false, so a stale
            // reference left from an unloaded scene triggers a fresh tag lookup.
            if (!_mainCanvas)
            {
                _mainCanvas = GameObject.FindWithTag("MainCanvas");
                if (!_mainCanvas)
                {
                    return null;
                }
            }

            // Still null if the tagged object carries no Canvas component.
            return _mainCanvas.GetComponent<Canvas>();
        }

        /// <summary>
        /// 获取类型为n的对话框
        /// </summary>
        public FrameworkBaseDlg GetPDType(Type t)
        {
            // Linear search for the first tracked dialog whose runtime type equals t exactly; a
            // subclass of t does not match, and null entries are skipped.
            foreach (FrameworkBaseDlg o in _listVLBaseDlg)
            {
                if (o != null && o.GetType().Equals(t))
                {
                    return o;
                }
            }

            return null;
        }

        /// <summary>
        /// 获取类型为n的对话框
        /// </summary>
        public T GetPDType<T>() where T : FrameworkBaseDlg
        {
            // Uses the same exact-type match as the non-generic overload, so asking for a base
            // dialog type never returns a derived dialog; default(T) is null because T is a class.
            Type tt = typeof(T);

            foreach (FrameworkBaseDlg o in _listVLBaseDlg)
            {
                if (o != null && o.GetType().Equals(tt))
                {
                    return o as T;
                }
            }

            return default(T);
        }

        /// <summary>
        /// 检测鼠标下面是否有打开dlg
        /// </summary>
        public bool IsPointerOverDlg(Vector2 screenPos)
        {
            // Returns false before the canvas is bound, because the hit test needs the canvas
            // camera.
            if (!_mainCanvas)
            {
                return false;
            }

            Canvas mainCanvas = _mainCanvas.GetComponent<Canvas>();
            if (!mainCanvas)
            {
                return false;
            }

            foreach (FrameworkBaseDlg o in _listVLBaseDlg)
            {
                // Only dialogs tracked in the list are tested, each with the main canvas's
                // worldCamera, and the first hit ends the search.
                if (o != null && o.IsPointerOverDlg(screenPos, mainCanvas.worldCamera))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// 文件路径矫正
        /// </summary>
        /// <param name="resPath"></param>
        /// <param name="moduleName"></param>
        /// <param name="resName"></param>
        /// <returns></returns>
        private bool PathFilter(string resPath, out string moduleName,
            out string resName)
        {
            // Both outputs are nulled first so that every false return leaves them null.
            moduleName = null;
            resName = null;
            if (string.IsNullOrEmpty(resPath))
            {
                return false;
            }

            resPath = resPath.Replace("\\", "/");

            string content = resPath;
            // Cuts at the last dot anywhere in the path; a dot at index 0 is not cut. Example:
            // "UI\\Game\\LoadingDlg.prefab" becomes "UI/Game/LoadingDlg", giving module "Game" and
            // resource "LoadingDlg".
            int nIndex = resPath.LastIndexOf(".");
            if (nIndex > 0)
            {
                content = resPath.Substring(0, nIndex);
            }

            string[] temp = content.Split('/');
            // A path with no slash, such as "LoadingDlg.prefab", has one segment and is rejected;
            // "a.b/c" is cut to "a" and rejected the same way.
            if (temp == null || temp.Length < 2)
            {
                return false;
            }

            moduleName = temp[temp.Length - 2];
            resName = temp[temp.Length - 1];
            return true;
        }

        /// <summary>
        /// 打开一个对话框（如果已经打开则显示它）
        /// </summary>
        public FrameworkBaseDlg OpenWnd(Type t, bool bVrScreenDlg = false)
        {
            // Null or non-dialog types return null without any log.
            if (t == null)
            {
                return null;
            }

            if (!typeof (FrameworkBaseDlg).IsAssignableFrom(t))
            {
                return null;
            }

            string tName = t.ToString();

            Debug.Log("ShowPage:" + tName);

            // A tracked dialog of this exact type is reused instead of loading a second copy.
            FrameworkBaseDlg pDlg = GetPDType(t);
            if (pDlg != null)
            {
                pDlg.Show(true);
                // As the last sibling it is drawn above the other children of the same parent.
                pDlg.transform.SetAsLastSibling();
                // Reopening only calls OnResume on this dialog; unlike a fresh open, it does not
                // pause the others.
                pDlg.OnResume();
            }
            else
            {
                //查找资源路径:尝试3中可能的配置
                object[] attributes = t.GetCustomAttributes(true);
                if (attributes == null)
                {
                    return null;
                }

                // Attribute types are compared exactly, so subclasses of these attributes are not
                // recognized; PrefabPathAttribute is preferred over UIAssetBundlePathAttribute,
                // which is preferred over UIResourceAttribute.
                object prefabPathAttribute = attributes.FirstOrDefault(theAttribute
                           => theAttribute.GetType() ==
                              typeof (PrefabPathAttribute));
                if (prefabPathAttribute == null)
                {
                    prefabPathAttribute = attributes.FirstOrDefault(theAttribute
                           => theAttribute.GetType() ==
                              typeof(UIAssetBundlePathAttribute));
                }
                if (prefabPathAttribute == null)
                {
                    prefabPathAttribute = attributes.FirstOrDefault(theAttribute 
                        => theAttribute.GetType() 
                        == typeof (UIResourceAttribute));
                }

                // Without any of the three attributes, the method falls through and returns null.
                if (prefabPathAttribute != null)
                {
                    string prefabPath = string.Empty; 
                    GameObject asset = null;
                    GameObject go = null;

                    //第一种配置perfab形式：文件夹+path ，如文件夹为：CHN_Game,path:GameModule/LoadingDlg.prefab
                    if (prefabPathAttribute is PrefabPathAttribute)
                    {
                        prefabPath = ((PrefabPathAttribute)prefabPathAttribute).PrefabPath;
                        // First tries m_strFolder joined with the path by Path.Combine, then the
                        // bare path if that gave nothing.
                        if (!string.IsNullOrEmpty(m_strFolder) && !string.IsNullOrEmpty(prefabPath))
                        {
                            go = GarreLor.ResFactory.LoadThirdPluginsRes(Path.Combine(m_strFolder, prefabPath));
                        }

                        if (go == null && !string.IsNullOrEmpty(prefabPath))
                        {
                            go = GarreLor.ResFactory.LoadThirdPluginsRes(prefabPath);
                        }
                    }
                    //第二种配置perfab形式：文件夹+path 这种是UIAssetBundle类型
                    else if (prefabPathAttribute is UIAssetBundlePathAttribute)
                    {
                        // Same two-step lookup as the PrefabPathAttribute branch, reading the path
                        // from the other attribute type.
                        prefabPath = ((UIAssetBundlePathAttribute)prefabPathAttribute).PrefabPath;
                        if (!string.IsNullOrEmpty(m_strFolder) && !string.IsNullOrEmpty(prefabPath))
                        {
                            go = GarreLor.ResFactory.LoadThirdPluginsRes(Path.Combine(m_strFolder, prefabPath));
                        }

                        if (go == null && !string.IsNullOrEmpty(prefabPath))
                        {
                            go = GarreLor.ResFactory.LoadThirdPluginsRes(prefabPath);
                        }
                    }
                    //第三种配置perfab形式：模块名字+资源名字 或者 asserbundle+模块名+资源名字
                    else if (prefabPathAttribute is UIResourceAttribute)
                    {
                        string resName = ((UIResourceAttribute)prefabPathAttribute).ResourceName;
                        string moduleName = ((UIResourceAttribute)prefabPathAttribute).ModuleName;
                        string resPath = ((UIResourceAttribute)prefabPathAttribute).ResourcePath;
                        // Here the folder is joined with a literal '/' rather than Path.Combine.
                        if (!string.IsNullOrEmpty(m_strFolder) && !string.IsNullOrEmpty(resPath))
                        {
                            go = GarreLor.ResFactory.LoadThirdPluginsRes(m_strFolder + "/"+ resPath);
                        }

                        // With no ResourcePath, the module and resource names are passed
                        // separately; with one, the bare ResourcePath is retried after the folder
                        // attempt failed or was skipped.
                        if (go == null && string.IsNullOrEmpty(resPath))
                        {
                            go = GarreLor.ResFactory.LoadThirdPluginsRes(moduleName, resName);
                        }
                        else if (go == null)
                        {
                            go = GarreLor.ResFactory.LoadThirdPluginsRes(resPath);
                        }
                    }
                    else
                    {
                        Debug.LogError("FrameworkUIManager.OpenWnd error: PathAttribute is wrong!");
                        return null;
                    }
                    
                    // When every load attempt returned null, nothing is created and pDlg, still
                    // null, is returned.
                    if (asset || go)
                    {
                        if (go == null)
                        {
                            go = UnityEngine.Object.Instantiate(asset);
                        }

                        if (!bVrScreenDlg)
                        {
                            // SetParent keeps the world position by default, which is why local
                            // position, rotation and scale are reset right after.
                            go.transform.SetParent(_mainCanvas.transform);
                        }
                        else
                        {
                            if (!m_canvasVrScreen)
                            {
                                m_canvasVrScreen = GameObject.Find(VrScreenUIName);
                            }
                            go.transform.SetParent(m_canvasVrScreen.transform);
                        }

                        go.transform.localPosition = Vector3.zero;
                        go.transform.localRotation = Quaternion.identity;
                        go.transform.localScale = Vector3.one;

                        //这里显式设置坐标，并不能很好的解决Dlg中的控件走样的问题，保留此设置使显示
                        //Prefab的位置正确
                        RectTransform rectTrans = go.GetComponent<RectTransform>();
                        if (rectTrans != null)
                        {
                            rectTrans.localPosition = Vector3.zero;
                            // Copies the rect's current size into sizeDelta; an 800 by 600 rect
                            // gets sizeDelta (800, 600).
                            float width = go.GetComponent<RectTransform>().rect.width;
                            float height = go.GetComponent<RectTransform>().rect.height;
                            rectTrans.sizeDelta = new Vector2(width, height);
                        }

                        // A prefab without a FrameworkBaseDlg gets a component of type t added, so
                        // a plain prefab can still be driven as this dialog.
                        FrameworkBaseDlg dlg = go.GetComponent<FrameworkBaseDlg>();
                        if (dlg == null)
                        {
                            dlg = go.AddComponent(t) as FrameworkBaseDlg;
                        }

                        if (dlg != null)
                        {
                            // Every dialog already open receives OnPause before the new one is
                            // added, so the new dialog is not paused itself.
                            foreach (FrameworkBaseDlg iter in _listVLBaseDlg)
                            {
                                if (iter != null)
                                {
                                    iter.OnPause();
                                }
                            }

                            _listVLBaseDlg.Add(dlg);
                            // OnEnter runs after the dialog is in the list, so lookups by type
                            // made from inside OnEnter already find it.
                            dlg.OnEnter();
                            return dlg;
                        }
                    }
                }
            }

            return pDlg;
        }

        /// <summary>
        /// 打开一个dlg
        /// </summary>
        public FrameworkBaseDlg OpenWnd<T>(bool bVrScreenDlg = false) where T : FrameworkBaseDlg
        {
            // Thin wrapper; the constraint on T already rules out the null and non-dialog cases,
            // so only attribute lookup or loading can fail.
            Type tt = typeof (T);

            return OpenWnd(tt, bVrScreenDlg);
        }

        /// <summary>
        /// 关闭对话框
        /// </summary>
        public void CloseWnd<T>() where T : FrameworkBaseDlg
        {
            // Only the first tracked dialog of exactly type T is closed.
            FrameworkBaseDlg dlg = this.GetPDType<T>();
            if (dlg == null)
            {
                return;
            }

            // OnExit runs before destruction; Object.Destroy is deferred to the end of the frame,
            // so the object still exists while it is removed from the list.
            dlg.OnExit();
            //删除实例
            FrameworkUIResourceManager.Instance.Destroy(dlg.gameObject);
            _listVLBaseDlg.Remove(dlg);
        }

        public void CloseWnd(Type type)
        {
            // Same sequence as CloseWnd<T>, with the type chosen at runtime.
            FrameworkBaseDlg dlg = GetPDType(type);
            if (dlg == null)
            {
                return;
            }

            dlg.OnExit();
            FrameworkUIResourceManager.Instance.Destroy(dlg.gameObject);
            _listVLBaseDlg.Remove(dlg);
        }

        /// <summary>
        /// 显示对话框
        /// </summary>
        public void ShowDlg<T>(bool bShow) where T : FrameworkBaseDlg
        {
            FrameworkBaseDlg dlg = this.GetPDType<T>();
            if (dlg == null)
            {
                return;
            }

            // Only toggles visibility: the dialog stays tracked and keeps its state, unlike
            // CloseWnd.
            dlg.Show(bShow);
        }

        private void ShowDlg(bool bShow, Type t)
        {
            // As with the generic ShowDlg, a type with no tracked dialog is ignored.
            FrameworkBaseDlg dlg = GetPDType(t);
            if (dlg == null)
            {
                return;
            }

            dlg.Show(bShow);
        }

        public bool InitCanvas()
        {
            // Clearing the resource manager first means any prefab paths registered earlier must
            // be registered again after this call.
            FrameworkUIResourceManager.Instance.Init();
            return OnEnterScene();
        }

        private void ShowDlg(FrameworkBaseDlg item, bool bShow)
        {
            // Goes through the type lookup, so the dialog affected is the first tracked one of
            // item's exact type, not necessarily item itself; if no dialog of that type is
            // tracked, nothing happens.
            Type tt = item.GetType();
            ShowDlg(bShow, tt);
        }

        public void CloseAllWnd()
        {
            if (_mainCanvas == null)
            {
                return;
            }

            // Works from the canvas hierarchy, not from _listVLBaseDlg; GetComponentsInChildren
            // without arguments skips components on inactive objects.
            FrameworkBaseDlg[] children = _mainCanvas.GetComponentsInChildren<FrameworkBaseDlg>();
            if (children == null)
            {
                return;
            }

            foreach (FrameworkBaseDlg dlg in children)
            {
                if (null == dlg) continue;
                // Dialogs flagged bDontDeatory survive a close-all and are only hidden.
                if (dlg.bDontDeatory)
                {
                    ShowDlg(dlg, false);
                }
                else
                {
                    FrameworkBaseDlg fBase = dlg;
                    if (fBase == null)
                    {
                        continue;
                    }

                    // A dialog whose short type name, without namespace, equals this string is
                    // left open and visible.
                    if (fBase.GetType().Name == "DlgOLMapProgressMultiCopyMap")
                    {
                        continue;
                    }

                    fBase.OnExit();
                    //删除实例
                    FrameworkUIResourceManager.Instance.Destroy(fBase.gameObject);
                    // For a dialog found under the canvas but never tracked, Remove changes
                    // nothing.
                    _listVLBaseDlg.Remove(fBase);
                }
            }
        }

        public void HideAllDlg()
        {
            if (_mainCanvas == null)
            {
                return;
            }

            FrameworkBaseDlg[] children = _mainCanvas.GetComponentsInChildren<FrameworkBaseDlg>();
            if (children == null)
            {
                return;
            }

            // The hidden set is replaced, not merged, so a second HideAllDlg forgets what the
            // first one recorded.
            m_lstHideDlg.Clear();
            foreach (FrameworkBaseDlg dlg in children)
            {
                if (null == dlg) continue;
                // Each dialog is recorded before it is hidden, so ResumeHideDlg can later tell
                // which dialogs this call hid.
                m_lstHideDlg.Add(dlg);
                ShowDlg(dlg, false);
            }
        }

        public void ResumeHideDlg(bool bAllDlg = false)
        {
            if (_mainCanvas == null)
            {
                return;
            }

            // Iterates the tracked list, so a dialog that HideAllDlg found under the canvas but
            // that was never tracked is not shown again; with bAllDlg true, every tracked dialog
            // is shown.
            foreach (FrameworkBaseDlg dlg in _listVLBaseDlg)
            {
                if (null == dlg)
                {
                    continue;
                }

                // m_lstHideDlg is not cleared here, so a later resume shows the same dialogs
                // again.
                if (bAllDlg || m_lstHideDlg.Contains(dlg))
                {
                    ShowDlg(dlg, true);
                }
            }
        }
    }
}
