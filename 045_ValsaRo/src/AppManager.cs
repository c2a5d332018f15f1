/*
 * Persistent Unity object that sets the app up at start and tears it down on destroy. Init records
 * the temp cache path and adds the asset-unload helper. It then starts eight components in a fixed
 * order, each in its own try, so one failure is logged and the rest still start. Off Windows it
 * also creates the message receiver object. Finally it sets the editor bundle folder and the image
 * module. Release stops each component in the same way and empties the list. Escape presses are
 * checked each frame and sent to ResponseReturn.OnReturn.
 */
using System.Collections.Generic;
using UnityEngine;

namespace ValsaRo
{
    public class AppManager : MonoBehaviour
    {
        private List<IComponent> _components = new List<IComponent>();
        private string _tempDirctory = string.Empty;

        void Start()
        {
            DontDestroyOnLoad(this.gameObject);
            Init();
        }

        void OnDestroy()
        {
            Release();
        }

        void Update()
        {
            if(Input.GetKeyDown(KeyCode.Escape))
            {
                ResponseReturn.OnReturn();
            }
        }

        void Init()
        {
            // Set first because the components and the image cache both receive this path.
            _tempDirctory = UnityEngine.Application.temporaryCachePath;

            //Asset自动释放
            this.gameObject.AddComponent<SylaTec.AssetUnloadHelper>();
            //初始化其他组件
            InitComponent();
            if(!SylaTec.PlatformUtility.IsWindows)
            {
                // The object name lets the host address AndroidReceiver by name. It is created
                // wherever the host is called (off Windows: AndroidSender).
                GameObject receiver = new GameObject("UnityExchange", typeof(AndroidReceiver));
            }
            SylaTec.PPT3DEditorUtility.ABFolder = "3DPPTMobileEditor";
            // The picture items' prefab bundle and frames, as the desktop editor's image module sets them.
            _3DPPT_IMAGE.ImageCompInitialize.Instance.Initialize(System.IO.Path.Combine(Application.streamingAssetsPath, "ThirdPlugins/ImageComp/imageprefab.ab"), System.IO.Path.Combine(Application.streamingAssetsPath, "ThirdPlugins"));
            _3DPPT_IMAGE.ImageCompInitialize.Instance.CachePath = _tempDirctory;
        }

        void InitComponent()
        {
            _components.Add(new LOComponent());
            _components.Add(new FileComponnet());
            _components.Add(new BasicOperationComponent());
            _components.Add(new SnapshotComponent());
            _components.Add(new SceneComponent());
            _components.Add(new TransitionComponent());
            _components.Add(new ActionComponent());
            _components.Add(new PPTStateComponent());
            // List order is the init order, and Release walks it in the same order, not in
            // reverse.
            for (int i = 0; i < _components.Count; i++)
            {
                try
                {
                    _components[i].Init(_tempDirctory);
                }
                catch (System.Exception ex)
                {
                    LogHelper.LogError(ex, "");
                }
            }
        }

        void Release()
        {
            for (int i = 0; i < _components.Count; i++)
            {
                try
                {
                    _components[i].Release();
                }
                catch (System.Exception ex)
                {
                    LogHelper.LogError(ex, "");
                }
            }
            // Clearing the list makes a second Release call do nothing.
            _components.Clear();
        }

    }
}
