/*
 * Shows a dialog that lists the module names of the loaded IModule types and edits the ordered
 * dllNames list of the DllImportBehaviour on the launcher object. OnEnter picks the config path
 * and binds the UI. HandlePlugins then splits the names into a checked list (those already in
 * dllNames, in that order) and an unchecked list, and creates one row per name. Refresh paints the
 * checked names first, then the unchecked ones. Each row callback edits the two lists, copies the
 * checked list over dllNames and refreshes, and OnDestroy writes the launcher object back to the
 * config file.
 */
using RenleNix.UISystem;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using FrameworkCore;
using RenleNix;
using Framework.PluginList;
using UnityEngine.EventSystems;

[UIResource("3DFramework/PluginList/DlgConfigPlugin")]
public class DlgConfigPlugin : FrameworkBaseDlg
{
    /// <summary>
    /// Enabled module names in load order; after every edit this list is copied into
    /// m_dllBehaviour.dllNames.
    /// </summary>
    List<string> mLstCheckPlugin = new List<string>();
    /// <summary>
    /// Discovered module names that are not enabled; they are shown below the checked ones.
    /// </summary>
    List<string> mLstUnCheckPlugin = new List<string>();
    /// <summary>
    /// Row components made by CreateChildItem, one per discovered module name; Refresh reuses them
    /// and never rebuilds them.
    /// </summary>
    List<ConfigPluginItem> mLstItem = new List<ConfigPluginItem>();

    GameObject m_prefabItem;
    InputField m_input;
    private Transform m_trItemParent;
    /// <summary>
    /// File that OnDestroy writes to; OnEnter sets it for the platform.
    /// </summary>
    private string DLL_IMPORT_PATH;

    private const string DLL_IMPORT_NAME = "Launcher.config";
    DllImportBehaviour m_dllBehaviour;

    public override void OnEnter()
    {
        base.OnEnter();

        if (Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer)
        {
            DLL_IMPORT_PATH = Application.persistentDataPath + "/3DFramework/Config/Launcher.config";
        }
        else
        {
            DLL_IMPORT_PATH = Application.streamingAssetsPath + "/3DFramework/Config/Launcher.config";
        }
        FrameworkUIBind bind = new FrameworkUIBind(transform);

        m_prefabItem = bind.GetGameObject("Item");

        GameObject contentLst = bind.GetGameObject("Content");
        if (contentLst)
        {
            m_trItemParent = contentLst.transform;
        }

        UIAddListener.AddButtonListener(this.transform, "Background/BnClose", OnBnClose);

        VLGameObject vlGoLaunch = PluginList.vlgoLaunch;
        // If the menu lookup never found the launcher object, no rows are built and m_dllBehaviour
        // stays null, so OnDestroy returns early.
        if (!vlGoLaunch)
        {
            Debug.LogError("Error: VLGameObject create from Launch.confg not exist!");
            return;
        }
        m_dllBehaviour = vlGoLaunch.GetComponent<DllImportBehaviour>();

        // HandlePlugins has to run first because it creates the rows that FillData fills.
        HandlePlugins();
        Refresh();
    }

    private void Refresh()
    {
        // Dictionary.Add throws on a duplicate key, so the checked and unchecked lists must never
        // share a name.
        Dictionary<string, bool> dicModule = new Dictionary<string, bool>();
        foreach (string module in mLstCheckPlugin)
        {
            dicModule.Add(module, true);
        }
        foreach (string module in mLstUnCheckPlugin)
        {
            dicModule.Add(module, false);
        }
        FillData(dicModule);
    }

    private void HandlePlugins()
    {
        //获取所有插件文件信息（包括已加载及未加载的插件，主工程除外）
        List<System.Type> pluginsTypes = AssemblyManager.AssemblyMgr.Instance.GetClassTypeList();
        // With no type list, both lists stay empty and no rows are created.
        if (pluginsTypes == null)
        {
            return;
        }

        List<System.Type> loadAssemblyInfo = new List<System.Type>();
        // 去掉重复的
        foreach (System.Type type in pluginsTypes)
        {
            if (!loadAssemblyInfo.Contains(type))
                loadAssemblyInfo.Add(type);
        }

        List<string> pluginsName = new List<string>();
        foreach (System.Type type in loadAssemblyInfo)
        {
            //  获取有ModuleAttribute的插件（启动插件）
            if (typeof(Tomato.Modularity.IModule).IsAssignableFrom(type) && !type.IsAbstract)
            {
                var pluginAttr = type.GetCustomAttributes(true).FirstOrDefault(theAttribute => theAttribute != null && theAttribute is Tomato.Modularity.ModuleAttribute);
                if (pluginAttr != null)
                {
                    string pluginName = (pluginAttr as Tomato.Modularity.ModuleAttribute).ModuleName;
                    if (pluginsName.Contains(pluginName))
                    {
                        Debug.LogWarning("存在同样的模块名：" + pluginName);
                    }
                    else
                    {
                        pluginsName.Add(pluginName);
                    }
                }
            }
        }

        // The checked order follows dllNames, and entries with no discovered module are dropped,
        // e.g. dllNames [A, X, B] with modules {B, A, C} gives checked [A, B] and unchecked [C];
        // the first edit then removes X from dllNames too.
        foreach (string pluginName in m_dllBehaviour.dllNames)
        {
            if (pluginsName.Contains(pluginName) && !mLstCheckPlugin.Contains(pluginName))
            {
                mLstCheckPlugin.Add(pluginName);
            }
        }

        foreach (string name in pluginsName)
        {
            if (!mLstCheckPlugin.Contains(name) && !mLstUnCheckPlugin.Contains(name))
            {
                mLstUnCheckPlugin.Add(name);
            }
            // A row is created for every discovered name, so the row count equals the number of
            // names; calling this again would add more rows.
            CreateChildItem();
        }
    }


    /// <summary>
    /// 填充数据，显示
    /// </summary>
    private void FillData(Dictionary<string, bool> dicModule)
    {
        // With fewer rows than entries nothing is redrawn; any extra rows keep their old content.
        if (mLstItem.Count < dicModule.Count)
        {
            return;
        }

        // A copy is taken so that RemoveAt(0) hands each entry the next unused row, front to back,
        // without emptying mLstItem.
        List<ConfigPluginItem> temp = new List<ConfigPluginItem>();
        temp.AddRange(mLstItem);

        foreach (var item in dicModule)
        {
            temp[0].Init(item.Key, item.Value);
            temp.RemoveAt(0);
        }
    }

    /// <summary>
    /// 创建插件item
    /// </summary>
    private void CreateChildItem()
    {
        // Reparenting can change the clone's scale, so localScale is reset to one afterwards.
        GameObject uiInstance = Object.Instantiate(m_prefabItem);
        uiInstance.transform.SetParent(m_trItemParent);
        uiInstance.SetActive(true);
        uiInstance.transform.localScale = Vector3.one;
        // The object is already active, so the row's Awake runs inside AddComponent and binds its
        // controls before the callbacks are set.
        var itemCS = uiInstance.AddComponent<ConfigPluginItem>();
        itemCS.OnToggleChange = OnToggleChange;
        itemCS.OnUpBtnClick = OnIndexUp;
        itemCS.OnDownBtnClick = OnIndexDown;
        mLstItem.Add(itemCS);
    }
    public void OnBnClose()
    {
        FrameworkUIManager.GetInstance().CloseWnd<DlgConfigPlugin>();
    }

    private void OnIndexUp(string dllName)
    {
        // Init hides the reorder buttons on unchecked rows, so only checked names arrive here;
        // index 0 is already at the top.
        int oldIndex = mLstCheckPlugin.IndexOf(dllName);
        if (m_dllBehaviour == null || m_dllBehaviour.dllNames == null || oldIndex == 0)
        {
            return;
        }
        // Example: with [A, B, C], Up on C removes index 2 and inserts at 1, giving [A, C, B].
        mLstCheckPlugin.RemoveAt(oldIndex);
        mLstCheckPlugin.Insert(oldIndex - 1, dllName);

        // dllNames is replaced in full so it stays an exact copy of the checked order.
        m_dllBehaviour.dllNames.Clear();
        m_dllBehaviour.dllNames.AddRange(mLstCheckPlugin);

        Refresh();
    }
    private void OnIndexDown(string dllName)
    {
        int oldIndex = mLstCheckPlugin.IndexOf(dllName);
        // The last checked name cannot move down.
        if (m_dllBehaviour == null || m_dllBehaviour.dllNames == null || oldIndex + 1 >= mLstCheckPlugin.Count)
        {
            return;
        }
        mLstCheckPlugin.RemoveAt(oldIndex);
        mLstCheckPlugin.Insert(oldIndex + 1, dllName);

        m_dllBehaviour.dllNames.Clear();
        m_dllBehaviour.dllNames.AddRange(mLstCheckPlugin);

        Refresh();
    }

    private void OnToggleChange(string dllName, bool isOn)
    {
        if (m_dllBehaviour == null || m_dllBehaviour.dllNames == null)
        {
            return;
        }
        // Enabling a name appends it to the end of the load order; disabling appends it to the end
        // of the unchecked list.
        if (isOn)
        {
            mLstUnCheckPlugin.Remove(dllName);
            mLstCheckPlugin.Add(dllName);
        }
        else
        {
            mLstCheckPlugin.Remove(dllName);
            mLstUnCheckPlugin.Add(dllName);
        }

        m_dllBehaviour.dllNames.Clear();
        m_dllBehaviour.dllNames.AddRange(mLstCheckPlugin);

        Refresh();
    }

    /// <summary>
    /// Edits are saved only when the dialog is destroyed, and nothing is written if the launcher
    /// object was never resolved.
    /// </summary>
    private void OnDestroy()
    {
        if (m_dllBehaviour == null || m_dllBehaviour.dllNames == null)
        {
            return;
        }
        List<VLGameObject> gameObjList = new List<VLGameObject>();
        gameObjList.Add(m_dllBehaviour.vlGameObject);

        // The launcher object is wrapped as a one-element prefab list and serialized to
        // DLL_IMPORT_PATH.
        var launcherPrefabMgr = VLPrefabTools.CreatePrefabDataMgr(new VLPrefabHead("") { serializedVersion = "1.0", description = "VLPrefabGameObject" }, gameObjList);
        launcherPrefabMgr.WriteFile(DLL_IMPORT_PATH, null);
    }
}
