/*
 * Shows a read-only list of the type names of the IModule types reported by the assembly manager,
 * one cloned Text row each, plus a close button.
 */
using RenleNix.UISystem;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 插件管理窗口（插件列表管理）
/// </summary>
[UIAssetBundlePath(@"/3DFramework/PluginList/dlgpluginlist.ab")]
public class DlgPluginList : FrameworkBaseDlg
{
    GameObject m_prefabItem;
    private Transform m_trItemParent;

    public override void OnEnter()
    {
        base.OnEnter();

        // The template Item sits inside Content, so each clone becomes a sibling of the template.
        m_prefabItem = transform.Find("Background/Scroll View/Viewport/Content/Item")?.gameObject;
        m_trItemParent = transform.Find("Background/Scroll View/Viewport/Content");

        UIAddListener.AddButtonListener(this.transform, "Background/BnClose", OnBnClose);

        foreach (System.Type type in AssemblyManager.AssemblyMgr.Instance.GetClassTypeList())
        {
            // Abstract types and types without ModuleAttribute are listed as well, and there is no
            // check for duplicates.
            if (typeof(Tomato.Modularity.IModule).IsAssignableFrom(type))
            {
                CreateChildItem(type.Name);
            }
        }
    }

    // 创建一条一条的List
    private void CreateChildItem(string name)
    {
        GameObject uiInstance = Object.Instantiate(m_prefabItem);
        uiInstance.transform.SetParent(m_trItemParent);
        uiInstance.SetActive(true);
        uiInstance.transform.localScale = Vector3.one;
        uiInstance.GetComponent<Text>().text = name;
    }

    public void OnBnClose()
    {
        FrameworkUIManager.GetInstance().CloseWnd<DlgPluginList>();
    }
}
