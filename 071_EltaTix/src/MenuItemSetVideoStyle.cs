/*
 * Builds the context-menu entry that opens video styling. Create sets up the shared prefab with a
 * fixed label, an empty shortcut and an icon chosen by IsActive, and reports missing parts through
 * Debug.LogError rather than LogHelper. DoClick switches the main dialog to the format menu bar,
 * shows the video child bar, and then calls OnMorePage on that bar. Each click step runs only when
 * the object it needs was found.
 */
using System.IO;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 视频样式菜单
/// </summary>
namespace EltaTix
{
    class MenuItemSetVideoStyle : MenuItem
    {

        public override GameObject Create()
        {
            base.Create();

            // A null prefab skips all setup, and Create returns null after logging.
            obj = LoadABResource(Path.Combine(Application.streamingAssetsPath, "ThirdPlugins/3DPPTEditor/contextmenuitem.ab"),
                "ContextMenuItemPrefabWithoutChildMenu");

            if (null != obj)
            {
                Name = obj.transform.Find("Container/Name").GetComponent<Text>();
                if (null != Name)
                {
                    // A literal label with no localization lookup, so its text is the same in
                    // every language.
                    Name.text = "设置视频样式";
                }
                else if (null == Name)
                {
                    Debug.LogError("##  Cs:MenuItemShapeFormat ,func:Create() ,error:修改文本失败 obj中的Name为null  ##");
                }

                ShortCutKey = obj.transform.Find("Container/ShortCutKey").GetComponent<Text>();
                if (null != ShortCutKey)
                {
                    ShortCutKey.text = string.Empty;
                }
                else if (null == Name)
                {
                    Debug.LogError("##  Cs:MenuItemShapeFormat ,func:Create() ,error:修改文本失败 obj中的ShortCutKey为null  ##");
                }

                Icon = obj.transform.Find("Container/Icon").GetComponent<Image>();
                if (null == Icon)
                {
                    Debug.LogError("##  Cs:MenuItemShapeFormat ,func:Create() ,error:获取背景 obj中的Icon为null  ##");
                }

                BG = obj.transform.Find("BG").GetComponent<Image>();
                if (null == BG)
                {
                    Debug.LogError("##  Cs:MenuItemShapeFormat ,func:Create() ,error:获取背景 obj中的BG为null  ##");
                }

                // The sprite names here are passed straight to the bundle loader. IsActive picks
                // the _dis or _nor variant, and disabled texts are also wrapped in the grey colour
                // tag.
                if (!IsActive)
                {
                    if (null != Name)
                    {
                        Icon.sprite = LoadAbresourceForSprite(Path.Combine(Application.streamingAssetsPath, "ThirdPlugins/3DPPTEditor/contextmenuitem.ab"), "ContextMenu_ShapeFormat_dis");
                        Name.text = string.Format("<color=#BEBEBEFF>{0}</color>", Name.text);
                        ShortCutKey.text = string.Format("<color=#BEBEBEFF>{0}</color>", ShortCutKey.text);
                    }

                }
                else
                {
                    Icon.sprite = LoadAbresourceForSprite(Path.Combine(Application.streamingAssetsPath, "ThirdPlugins/3DPPTEditor/contextmenuitem.ab"), "ContextMenu_ShapeFormat_nor");
                }
            }
            else if (null == obj)
            {
                Debug.LogError("##  Cs:MenuItemShapeFormat ,func:Create() ,error: obj为null  ##");
            }

            return obj;
        }

        protected override void DoDown()
        {
            base.DoDown();
        }

        protected override void DoClick()
        {
            base.DoClick();

            // If no main dialog exists, the click does nothing beyond the base handling.
            DlgMain dlgMain = UIManager.Instance.GetExistDlg<DlgMain>();
            if (dlgMain != null)
            {
                FormatMenuBar formatMenuBar = dlgMain.OnSwitchToMenuBar(typeof(FormatMenuBar)) as FormatMenuBar;
                if (formatMenuBar != null)
                {
                    formatMenuBar.ShowChildMenuBar<VideoMenuBar>();

                    // GetComponentInChildren without arguments finds components only on active
                    // objects. The lookup is therefore done after ShowChildMenuBar, on the format
                    // bar's hierarchy.
                    VideoMenuBar videoMenuBar = formatMenuBar.GetComponentInChildren<VideoMenuBar>();

                    if (videoMenuBar != null)
                    {
                        // OnMorePage runs only when the video bar was found; otherwise the click
                        // ends once the bar has been shown.
                        videoMenuBar.OnMorePage();
                    }
                }
            }
        }
    }
}
