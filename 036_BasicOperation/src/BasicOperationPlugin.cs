/*
 * Sets up the runtime editing system through a lazily created singleton. Init stores the
 * configuration, or defaults when given null, and creates a root GameObject. It then initializes
 * the resource loader, the tag and layer manager and the camera manager. Next it places the editor
 * and handle manager prefabs and a custom gizmo object under the root, and finally passes the
 * shortcut settings to ShortcutUtility. The created objects are cached in fields, so a repeated
 * Init reuses them instead of making duplicates.
 */
using UnityEngine;

namespace BasicOperation
{
    public class BasicOperationPlugin
    {
        #region 对外外露接口

        private static BasicOperationPlugin _instance;

        private BasicOperationPlugin() { }

        public static BasicOperationPlugin Instance
        {
            get
            {
                // The outer check avoids taking the lock once the instance exists, and the inner
                // check stops two threads that both saw null from creating two instances.
                if (_instance == null)
                {
                    lock (locker)
                    {
                        if (_instance == null)
                        {
                            _instance = new BasicOperationPlugin();
                        }
                    }
                }

                return _instance;
            }
        }

        /// <summary>
        /// Static initializers run before Instance is first read, so locker is ready even though it
        /// is declared after the getter.
        /// </summary>
        private static object locker = new object();

        public Transform BasicOperationRoot
        {
            get
            {
                return basicOperationRoot;
            }
        }

        public ConfigParams GlobalParams
        {
            get
            {
                return globalParams;
            }
        }
        #endregion
        private ConfigParams globalParams;
        private GameObject _rootGObj;
        private GameObject _runtimeGObj;
        private GameObject _handleMgrGObj;
        private GameObject _customGizmoGObj;
        Transform basicOperationRoot = null;
        public void Init(ConfigParams args)
        {
            // Any exception is logged and swallowed, so the steps after the failing one are
            // skipped and the caller is not told.
            try
            {
                globalParams = args;
                if (globalParams == null)
                {
                    globalParams = new ConfigParams();
                }

                // The root must exist first, because InitRunTimeEditor parents its objects under
                // it and loads prefabs through the resource loader initialized on the next line.
                InitTransformRoot();
                ResourceLoader.Instance.Initialize(globalParams.resourcePath);
                TagLayerManager.Instance.Initialize(globalParams);
                CameraManager.Instance.Initialize(globalParams.mainRenderCamera);
                InitRunTimeEditor();
                SelectionManager.Instance.Init();
                ShortcutUtility.Config = globalParams.shortcutConfig;
            }
            catch (System.Exception e)
            {
                LogHelper.LogError(e, "");
            }
        }

        private void InitTransformRoot()
        {
            if (_rootGObj == null)
            {
                _rootGObj = new GameObject("BasicOperation_Root");
            }
            basicOperationRoot = _rootGObj?.transform;
        }

        private void InitRunTimeEditor()
        {
            if (_runtimeGObj == null)
            {
                GameObject asset = ResourceLoader.Instance.GetAsset<GameObject>(Configuration.PFB_RunTimeEditor);
                _runtimeGObj = Object.Instantiate(asset);
                _runtimeGObj?.transform.SetParent(basicOperationRoot);
            }
            if (_handleMgrGObj == null)
            {

                GameObject asset = ResourceLoader.Instance.GetAsset<GameObject>(Configuration.PFB_HandlerManager);
                _handleMgrGObj = GameObject.Instantiate(asset as GameObject);
                _handleMgrGObj.transform.SetParent(basicOperationRoot);
            }
            if (_customGizmoGObj == null)
            {
                _customGizmoGObj = new GameObject("Custom Gizmo");
                _customGizmoGObj.transform.SetParent(basicOperationRoot);
                // The same component is registered with both the gizmo system and OperationManager
                // before OperationManager.Init runs.
                var cs = _customGizmoGObj.AddComponent<CustomGizmo>();
                EditorGizmoSystem.Instance.CustomGizmo = cs;
                OperationManager.Instance.SetCustomGizmo(cs);
            }
            // Runs on every call, unlike the guarded creation steps above.
            OperationManager.Instance.Init();
            EditorObjectSelection.Instance.SetEnabled(true);
        }

    }
}
