/*
 * Generic context-menu entry whose label, icon names and callbacks come from the caller. The
 * constructors store the name, the two sprite names, the active flag and up to three actions.
 * Create builds the shared prefab from those values, using _iconName when active and _diciconName
 * when not. The pointer handlers switch the BG sprite between spList entries and invoke the stored
 * actions. isEnter tracks a pending enter so that a repeated enter first runs the exit callback.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 3级菜单中的预制，无子菜单。
/// </summary>
namespace EltaTix
{
    class MenuItemPrefabWithoutChildMenu : MenuItem
    {
        /// <summary>
        /// Returns the raw name given to the constructor, without the colour tag Create wraps
        /// around the displayed text when the item is disabled.
        /// </summary>
        public string MenuItemName
        {
            get { return _name; }
        }

        string _name = null;
        string _iconName = null;
        /// <summary>
        /// Sprite name loaded from the bundle when IsActive is false; _iconName is used otherwise.
        /// </summary>
        string _diciconName = null;
        /// <summary>
        /// These callbacks may be null, and each call site checks before invoking.
        /// </summary>
        System.Action OnClickFunc = null;
        System.Action OnEnterFunc = null;
        System.Action OnExitFunc = null;
        /// <summary>
        /// Set true by every DoEnter. It is cleared only in the repeated-enter branch of DoEnter.
        /// </summary>
        bool isEnter = false;

        /// <param name="name">菜单名称。</param>
        /// <param name="iconName">亮图标。</param>
        /// <param name="diciconName">暗图标。</param>
        /// <param name="isactive">是否可用。</param>
        /// <param name="func">点击事件。</param>
        public MenuItemPrefabWithoutChildMenu(string name, string iconName, string diciconName, bool isactive, System.Action func)
        {
            _name = name;
            _iconName = iconName;
            _diciconName = diciconName;
            IsActive = isactive;
            OnClickFunc = func;
        }

        /// <param name="name">菜单名称。</param>
        /// <param name="iconName">亮图标。</param>
        /// <param name="diciconName">暗图标。</param>
        /// <param name="isactive">是否可用。</param>
        /// <param name="ClickFunc">点击事件。</param>
        /// <param name="EnterFunc">进入事件。</param>
        /// <param name="ExitFunc">离开事件。</param>
        public MenuItemPrefabWithoutChildMenu(string name, string iconName, string diciconName, bool isactive, System.Action ClickFunc, System.Action EnterFunc, System.Action ExitFunc)
        {
            _name = name;
            _iconName = iconName;
            _diciconName = diciconName;
            IsActive = isactive;
            OnClickFunc = ClickFunc;
            OnEnterFunc = EnterFunc;
            OnExitFunc = ExitFunc;
        }

        public override GameObject Create()
        {
            base.Create();

            // The same bundle path is used for the prefab and for both icon sprites below.
            obj = LoadABResource(System.IO.Path.Combine(Application.streamingAssetsPath, "ThirdPlugins/3DPPTEditor/contextmenuitem.ab"),
                "ContextMenuItemPrefabWithoutChildMenu");

            if (null != obj)
            {
                Name = obj.transform.Find("Container/Name").GetComponent<Text>();
                if (null != Name)
                {
                    // The caller's name is shown verbatim; no localization lookup happens here.
                    Name.text = _name;
                }
                else if (null == Name)
                {
                    LogHelper.Log("##  Cs:MenuItemPrefabWithoutChildMenu ,func:Create() ,error:修改文本失败 obj中的Name为null  ##");
                }

                ShortCutKey = obj.transform.Find("Container/ShortCutKey").GetComponent<Text>();
                if (null != ShortCutKey)
                {
                    ShortCutKey.text = string.Empty;
                }
                else if (null == Name)
                {
                    LogHelper.Log("##  Cs:MenuItemPrefabWithoutChildMenu ,func:Create() ,error:修改文本失败 obj中的ShortCutKey为null  ##");
                }

                Icon = obj.transform.Find("Container/Icon").GetComponent<Image>();
                if (null == Icon)
                {
                    LogHelper.Log("##  Cs:MenuItemPrefabWithoutChildMenu ,func:Create() ,error:获取背景 obj中的Icon为null  ##");
                }

                BG = obj.transform.Find("BG").GetComponent<Image>();
                if (null == BG)
                {
                    LogHelper.Log("##  Cs:MenuItemPrefabWithoutChildMenu ,func:Create() ,error:获取背景 obj中的BG为null  ##");
                }

                // For an inactive item named Copy, the displayed text becomes
                // <color=#BEBEBEFF>Copy</color>, and the icon comes from _diciconName.
                if (!IsActive)
                {
                    if (null != Name)
                    {
                        Icon.sprite = LoadAbresourceForSprite(System.IO.Path.Combine(Application.streamingAssetsPath, "ThirdPlugins/3DPPTEditor/contextmenuitem.ab"), _diciconName);
                        Name.text = string.Format("<color=#BEBEBEFF>{0}</color>", Name.text);
                        ShortCutKey.text = string.Format("<color=#BEBEBEFF>{0}</color>", ShortCutKey.text);
                    }

                }
                else
                {
                    Icon.sprite = LoadAbresourceForSprite(System.IO.Path.Combine(Application.streamingAssetsPath, "ThirdPlugins/3DPPTEditor/contextmenuitem.ab"), _iconName);
                }
            }
            else if (null == obj)
            {
                LogHelper.Log("##  Cs:MenuItemPrefabWithoutChildMenu ,func:Create() ,error: obj为null  ##");
            }

            return obj;
        }

        /// <summary>
        /// spList is never filled in this class, yet index 0 (pressed) and index 1 (hover) are
        /// read. It must therefore hold at least two sprites before any pointer handler runs.
        /// </summary>
        protected override void DoDown()
        {
            base.DoDown();

            //显示按下效果图片。
            BG.sprite = spList[0];
        }

        protected override void DoClick()
        {
            base.DoClick();

            // The pressed sprite is set again before the callback, so it shows even when no DoDown
            // came before the click.
            BG.sprite = spList[0];

            if (null != OnClickFunc)
            {
                OnClickFunc();
            }
        }

        protected override void DoEnter(GameObject objLeave, GameObject objEnter)
        {
            base.DoEnter(objLeave, objEnter);

            // An enter that arrives while isEnter is still true is handled as a leave first: the
            // background is cleared and OnExitFunc runs. The enter steps below then follow, so in
            // this case the exit callback always runs before the enter callback.
            if (isEnter)
            {
                BG.sprite = null;
                isEnter = false;
                if (null != OnExitFunc)
                {
                    OnExitFunc();
                }
            }

            // The flag is set before the callback, so OnEnterFunc sees the item as entered.
            isEnter = true;
            //显示悬浮效果图片。
            BG.sprite = spList[1];
            if (null != OnEnterFunc)
            {
                OnEnterFunc();
            }


        }
            
    }
}
