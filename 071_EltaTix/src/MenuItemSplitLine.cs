/*
 * Builds a context menu separator row by loading the ContextMenuItemSplitLine prefab from the
 * shared contextmenuitem.ab bundle. Any exception while loading is swallowed and null is returned,
 * which DlgContextMenu.CreateMenu logs and skips.
 */
namespace EltaTix
{
    using System.IO;
    using UnityEngine;

    class MenuItemSplitLine : MenuItem
    {
        public override GameObject Create()
        {
            base.Create();
            GameObject prefabObj = null;
            try
            {
                string bundlePath = Path.Combine(Application.streamingAssetsPath, "ThirdPlugins/3DPPTEditor/contextmenuitem.ab");
                prefabObj = LoadABResource(bundlePath, "ContextMenuItemSplitLine");
                if (prefabObj == null)
                {
                    LogHelper.Log("##  Cs:MenuItemDeleteAction ,func:Create() ,error:加载预制体失败 obj为null  ##", LogHelper.LogType.Info);
                }
            }
            catch
            {
                prefabObj = null;
            }
            return prefabObj;
        }
    }
}
