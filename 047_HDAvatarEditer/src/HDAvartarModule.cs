/*
 * Sets up avatar styles through one process-wide instance, HDModuleHandle. InitModule stores the
 * loading options and creates the resource manager and two persistent helper objects. It then
 * passes the styles that are not yet initialized to the manager's InitResProviderMgrMulti. The
 * per-style callback goes to InitResProviderMgrFinshed, which, on success, loads that style's
 * common role resources through InitMultiStyleCommonRes and marks the style initialized on the
 * RoleStylesProxy. The results are gathered into one list of InitResultInfo, which is handed to
 * the caller once it holds one entry per distinct style; GetRoleStyles reads the style names back
 * from the same proxy.
 */
using System;
using System.Linq;
using UnityEngine;
using System.Collections.Generic;
using UniRx;
using CommonUtility;

namespace HDAvatarEditer
{
    /// <summary>
    /// The constructor is private, so HDModuleHandle is the only instance; the methods below reach
    /// ResMgr through that static field.
    /// </summary>
    public class HDAvartarModule
    {
        /// <summary>
        /// 风格资源加载管理器
        /// </summary>
        public ResourceProviderMgr ResMgr = null;

        /// <summary>
        /// 合图组件
        /// </summary>
        public TextureMerger TextureMergerInst { get; private set; }
        /// <summary>
        /// 协成组件
        /// </summary>
        public CoroutineProvider CoroutineIns { get; private set; }
        /// <summary>
        /// use to debug all time costs
        /// </summary>
        public DebugModuleTime ModuleTime { get; private set; }
        /// <summary>
        /// 异步加载开关
        /// </summary>
        public bool IsOpenAsyncLoad { get; private set; }
        /// <summary>
        /// 加载部件前，是否同步表现资源
        /// </summary>
        public bool IsLoadResChe { get; private set; }
        /// <summary>
        /// 计算耗时开关
        /// </summary>
        public bool IsDebugRoleTime { get; private set; }

        /// <summary>
        /// 是否检查资源更新
        /// </summary>
        public bool isCheckResouceUpdate { get; private set; }

        /// <summary>
        /// HDAvartar模块Dll版本号
        /// </summary>
        public static Version HDAvartarModuleVersions = new Version("2.1.2"); 

        /// <summary>
        /// 固定
        /// </summary>
        public static string SqliteName = CONFIGTYPE.SqliteData.ToString() + ".sqlite";

        /// <summary>
        /// 整个模块的单列
        /// </summary>
        public static HDAvartarModule HDModuleHandle = new HDAvartarModule();

        public int i = 0;
        private HDAvartarModule()
        {
        }

        /// <summary>
        /// Carries the error text from a common-resource load; InitMultiStyleCommonRes treats a
        /// null or empty text as success.
        /// </summary>
        public delegate void InitCommonResFinshed(string errorMsg);

        /// <summary>
        /// Forwards the manager's error text to callback unchanged. It reads HDModuleHandle.ResMgr,
        /// so InitModule must have created the manager first.
        /// </summary>
        protected void InitCommonRes(string style, int lod, InitCommonResFinshed callback)
        {
            HDModuleHandle.ResMgr.LoadHDAvatarCommonRes(style, lod, (string err) =>
            {
                callback(err);
            });
        }

        /// <summary>
        /// 最外层初始化模块接口
        /// 需要逐个初始化风格
        /// 重复风格直接略过
        /// 无需再调用单风格初始化函数
        /// </summary>
        /// <param name="styles"> 风格列表 </param>
        /// <param name="lod"> 资源精度 </param>
        /// <param name="callback"> 回调列表</param>
        /// <param name="InIsDebugRoleTime"> 是否开启头像部件加载耗时检测•调试输出</param>
        /// <param name="InIsOpenAsyncLoad"> 是否开启角色部件的异步模式加载，默认开启 </param>
        /// <param name="InIsLoadResChe"> 是否开启角色部件加载之前判定资源同步，默认开启</param>
        public void InitModule(List<string> styles, int lod, Action<List<InitResultInfo>> callback,
            bool InIsDebugRoleTime,
            bool InIsOpenAsyncLoad = true, bool InIsLoadResChe = true,
            ResourePipline Type = ResourePipline.Network, NDREnv ResEnv = NDREnv.FormalEnv, string strUserName = null, bool InisCheckResouceUpdate = true)
        {
            UnityEngine.Debug.Log("当前dll版本："+ HDAvartarModuleVersions);
            List<InitResultInfo> initBackInfos = new List<InitResultInfo>();
            // A null or empty list is answered at once with a single failed entry whose style is
            // null, and no options, manager or helpers are set up.
            if (styles == null || styles.Count == 0)
            {
                UnityEngine.Debug.LogWarning("传入风格名为空！");
                InitResultInfo errorBackInfo = new InitResultInfo();
                errorBackInfo.initSuccess = false;
                errorBackInfo.style = null;
                errorBackInfo.errorMsg = CommonUtility.CommonUtility.ToRed("styles is null!");
                initBackInfos.Add(errorBackInfo);
                callback(initBackInfos);
                return;
            }

            //排除空字符串
            styles = styles.Where(s => !CommonUtility.CommonUtility.IsNullOrEmpty(s)).Select(r => r).ToList();
            //排除重复风格
            List<string> unStyleNames = new List<string>();

            // Keeps the first occurrence of each name and logs each repeat, so ["a", "b", "a"]
            // becomes ["a", "b"]; the completion check below relies on this deduplicated count.
            for (int i = 0; i < styles.Count; i++)
            {
                int index = unStyleNames.FindIndex(s => s == styles[i]);
                if (index == -1)
                {
                    unStyleNames.Add(styles[i]);
                }
                else
                {
                    UnityEngine.Debug.Log("重复初始化风格：" + styles[i]);
                }
            }

            // From here on, styles refers to a new list, so the caller's list is not changed by
            // the filtering.
            styles = unStyleNames;

            // The options are stored before the check for already-initialized styles, so a repeat
            // call still updates them even when it loads nothing.
            IsOpenAsyncLoad = InIsOpenAsyncLoad;
            IsLoadResChe = InIsLoadResChe;
            IsDebugRoleTime = InIsDebugRoleTime;
            if (InIsDebugRoleTime)
                ModuleTime = new DebugModuleTime();
            isCheckResouceUpdate = InisCheckResouceUpdate;
            // The manager and the two helper objects are created only on the first call; later
            // calls reuse them.
            if (ResMgr == null)
            {
                ResMgr = new ResourceProviderMgr();
            }
            //开启合图组件
            if (TextureMergerInst == null)
            {
                GameObject gameobj = new GameObject();
                gameobj.name = "TextureCombineObj";
                // DontDestroyOnLoad makes the object survive scene loads, so the merger stays
                // available after a scene change.
                UnityEngine.Object.DontDestroyOnLoad(gameobj);
                TextureMergerInst = gameobj.AddComponent<TextureMerger>();
            }
            //开启协成组件
            if (CoroutineIns == null)
            {
                GameObject gameobj = new GameObject();
                gameobj.name = "CoroutineProvider";
                CoroutineIns = gameobj.AddComponent<CoroutineProvider>();
                UnityEngine.Object.DontDestroyOnLoad(gameobj);
            }

            List<string> needInitStyle = new List<string>();

            // Styles that are already initialized are reported as successes right away and not
            // loaded again; if there is no proxy, every style is sent for loading.
            RoleStylesProxy multiStyle = HDModuleHandle.ResMgr.GetRoleStyleProxy();
            if (multiStyle != null)
            {
                styles.ForEach(style =>
                {
                    bool isInit = multiStyle.GetRoleStyleInitState(style);
                    if (isInit)
                    {
                        InitResultInfo backinfo = new InitResultInfo();
                        backinfo.initSuccess = true;
                        backinfo.style = style;
                        backinfo.errorMsg = null;
                        UnityEngine.Debug.LogWarning(CommonUtility.CommonUtility.ToYellow("该风格已初始化： ") + style);
                        initBackInfos.Add(backinfo);
                    }
                    else
                    {
                        needInitStyle.Add(style);
                    }
                });
            }
            else
            {
                needInitStyle.AddRange(styles);
            }

            // If nothing is left to load, the callback runs now and receives only the entries for
            // styles that were already initialized.
            if (needInitStyle == null || needInitStyle.Count == 0)
            {
                UnityEngine.Debug.Log("没有需要重新初始化的风格");
                callback(initBackInfos);
                return;
            }

            // Each style's setup result is routed through InitResProviderMgrFinshed, and its
            // outcome is appended to the shared initBackInfos list, which also holds the entries
            // for styles that were already initialized.
            HDModuleHandle.ResMgr.InitResProviderMgrMulti(Type, ResEnv, needInitStyle,
                (isSuccess, style, errorMsg) => InitResProviderMgrFinshed(isSuccess, style, lod, errorMsg,
               (b, s, msg) => {
                   InitResultInfo backinfo = new InitResultInfo();
                   backinfo.initSuccess = b;
                   backinfo.style = s;
                   backinfo.errorMsg = msg;
                   initBackInfos.Add(backinfo);

                   // The count is compared with all distinct styles, not just the ones loaded.
                   // Example: with styles a, b and c, where a is already initialized, the list
                   // starts with one entry and the callback runs when the entries for b and c
                   // bring it to three. If a style never reports, the callback never runs.
                   if (initBackInfos.Count == styles.Count)
                   {
                       callback(initBackInfos);
                   }
               }), strUserName);
        }
        /// <summary>
        /// 单风格初始化
        /// 1.builderprovider
        /// 2.角色资源()
        /// </summary>
        /// <param name="styles"></param>
        /// <param name="lod"></param>
        /// <param name="InitCommonCall"></param>
        public void InitModule(InitModuleFinished callback, string style, int lod, bool InIsDebugRoleTime,
            bool InIsOpenAsyncLoad = true, bool InIsLoadResChe = true, 
            ResourePipline Type = ResourePipline.Network, NDREnv ResEnv = NDREnv.FormalEnv, string strUserName = null, bool InisCheckResouceUpdate = true)
        {
            // Wraps the single style in a list and reports only the first result, as a success
            // flag and an error text.
            List<string> styles = new List<string>();
            styles.Add(style);
            InitModule(styles, lod, (List<InitResultInfo> backinfos) =>
            {
                callback(backinfos[0].initSuccess, backinfos[0].errorMsg);
            }, InIsDebugRoleTime, InIsOpenAsyncLoad, InIsLoadResChe, Type, ResEnv, strUserName, InisCheckResouceUpdate);
        }

        /// <summary>
        /// Second stage for one style. A failed provider setup is reported with the provider's
        /// error. On success, the style's common role resources are loaded, and the style is marked
        /// initialized only if that load returns no error, so a style that failed can be tried
        /// again by a later InitModule call.
        /// </summary>
        private void InitResProviderMgrFinshed(bool bflag, string style, int lod, string errorMsg, Action<bool, string, string> InitCommResFinish)
        {
            if (bflag == false)
            {
                UnityEngine.Debug.LogFormat(CommonUtility.CommonUtility.ToRed("InitResProviderMgrMulti !!! {0} {1} "), style, bflag);
                InitCommResFinish?.Invoke(false, style, errorMsg);
            }
            else
            {
                //根据服务器协议需要 这里接着下载角色资源
                InitMultiStyleCommonRes(style, lod, (string err) =>
                {
                    UnityEngine.Debug.LogFormat(CommonUtility.CommonUtility.ToGreen("InitMultiStyleCommonRes !!! {0} {1} "), style, bflag);
                    if (string.IsNullOrEmpty(err))
                    {
                        RoleStylesProxy multiStyles = HDAvartarModule.HDModuleHandle.ResMgr.GetRoleStyleProxy();
                        // The style is marked before success is reported, which uses an empty
                        // string rather than null as the error text.
                        multiStyles.SetRoleStyleInitState(true, style);
                        InitCommResFinish?.Invoke(true, style, "");
                    }
                    else
                    {
                        InitCommResFinish?.Invoke(false, style, err);
                    }
                });
            }
        }


        /// <summary>
        /// 初始化角色资源
        /// </summary>
        /// <param name="style"></param>
        /// <param name="InitCommResFinish"></param>
        private void InitMultiStyleCommonRes(string style, int lod, InitCommonResFinshed callback)
        {
            // Subscribes to the manager's observable and passes each emitted error text on to
            // callback, where a null or empty value counts as success.
            HDModuleHandle.ResMgr.LoadHDAvatarCommonResMulti(style, lod).Subscribe(err => 
            {
                callback?.Invoke(err);
            });
        }

        /// <summary>
        /// 获取当前已经初始化过的风格列表
        /// </summary>
        /// <returns></returns>
        public string[] GetRoleStyles()
        {
            // Returns null both before InitModule has created ResMgr and when the manager has no
            // style proxy.
            if (HDModuleHandle.ResMgr == null)
            {
                UnityEngine.Debug.LogWarningFormat("角色组件还未被初始化！ 请先初始化 ！");
                return null;
            }

            RoleStylesProxy multiStyle = HDModuleHandle.ResMgr.GetRoleStyleProxy();
            if (multiStyle != null)
            {
                return multiStyle.GetRoleStyleNames();
            }
            return null;
        }

    }
}
