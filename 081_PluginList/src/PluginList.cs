/*
 * A module with a menu entry that finds the VLGameObject named Launcher, keeps it in the static
 * vlgoLaunch, and opens DlgConfigPlugin, which reads DllImportBehaviour from it. Initialize does
 * nothing.
 */
using RenleNix;
using RenleNix.FrameworkAttribute;
using RenleNix.UISystem;
using System.Collections.Generic;
using Tomato.Modularity;
using UnityEngine;
using FrameworkCore;

/// <summary>
/// 插件管理器
/// </summary>
[Module(ModuleName = "PluginList", OnDemand = true)]
public class PluginList : IModule
{
    private const string LAUNCHER_NAME = "Launcher";
    public static VLGameObject vlgoLaunch { get; protected set; }

    public void Initialize(object parameter)
    {
    }

    /// <summary>
    /// 编辑器扩展菜单功能
    /// </summary>
    [FrameworkMenuItem("插件管理/插件配置")]
    static void OnMenuConfigPlugins()
    {
        // The lookup runs only while nothing is cached, so later openings reuse the found object;
        // null entries are skipped and the first match wins.
        if (!vlgoLaunch)
        {
            List<VLGameObject> goList = VLGameObjectMgr.GetInstance().GetGameObjectList();
            for (int i = 0; i < goList.Count; i++)
            {
                if (goList[i] == null)
                    continue;
                if (goList[i].Name == LAUNCHER_NAME)
                {
                    vlgoLaunch = goList[i];
                    break;
                }
            }
        }
        // The dialog opens even when no launcher was found; it then logs an error and shows no
        // rows.
        FrameworkUIManager.GetInstance().OpenWnd<DlgConfigPlugin>(false);
    }
    static void OnMenuDeletePlugins()
    {
        FrameworkUIManager.GetInstance().OpenWnd<DlgDeletePlugin>(false);
    }
}
