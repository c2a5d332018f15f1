/*
 * Lists each IModule type from the assembly manager with a button that deletes that type's
 * assembly file from disk. Each row keeps the local path of its type's assembly. The row stays in
 * place after the file is deleted.
 */
using RenleNix.UISystem;
using System.IO;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 删除插件
/// </summary>
[UIAssetBundlePath("/3DFramework/PluginList/dlgdeleteplugin.ab")]
public class DlgDeletePlugin : FrameworkBaseDlg
{
    GameObject m_prefabItem;
    private Transform m_trItemParent;

    public override void OnEnter()
    {
        base.OnEnter();

        m_prefabItem = transform.Find("Background/Scroll View/Viewport/Content/Item")?.gameObject;
        m_trItemParent = transform.Find("Background/Scroll View/Viewport/Content");

        UIAddListener.AddButtonListener(this.transform, "Background/BnClose", OnBnClose);

        foreach (System.Type type in AssemblyManager.AssemblyMgr.Instance.GetClassTypeList())
        {
            // Abstract types and types without ModuleAttribute are listed too, and each row shows
            // the type name rather than a module name.
            if (typeof(Tomato.Modularity.IModule).IsAssignableFrom(type))
            {
                string dllPath = type.Assembly.CodeBase;
                if (dllPath.StartsWith("file:///"))
                {
                    dllPath = new System.Uri(dllPath).LocalPath;
                }
                CreateChildItem(type.Name, dllPath);
            }
        }
    }

    // 创建一条一条的List
    private void CreateChildItem(string name, string dllPath)
    {
        GameObject uiInstance = Object.Instantiate(m_prefabItem);
        uiInstance.transform.SetParent(m_trItemParent);
        uiInstance.SetActive(true);
        uiInstance.transform.localScale = Vector3.one;
        uiInstance.GetComponent<Text>().text = name;
        var deleteBtn = uiInstance.GetComponentInChildren<Button>();
        if (deleteBtn)
        {
            // The lambda captures the dllPath of this row, so each button deletes its own file.
            deleteBtn.onClick.AddListener(() => OnBnDeletePlugin(dllPath));
        }
    }

    public void OnBnDeletePlugin(string strPath)
    {
        // 删除文件
        if (File.Exists(strPath))
        {
            File.Delete(strPath);
        }
    }

    public void OnBnClose()
    {
        FrameworkUIManager.GetInstance().CloseWnd<DlgDeletePlugin>();
    }
}
