using System;
using System.Collections.Generic;
using System.Reflection;
using AssemblyManager;
using RenleNix.FrameworkAttribute;
using UnityEngine;
using UnityEngine.UI;
using Platform = RenleNix.FrameworkAttribute.FrameworkMenuItemAttribute.Platform;

namespace FrameworkUI
{
    /// <summary>
    /// The program's top menu, under the "MainCanvas": one entry for each static method marked
    /// [FrameworkMenuItem("Group/Entry")] in the classes of a given type (the modules) that the
    /// AssemblyMgr knows. A group's button shows or hides its entries; an entry's button hides them
    /// again and calls its method. The view (Resources "3DFramework/Menu/MenuBar") holds the bar and
    /// its inactive templates "Group" and "Item", each a Button with a Text.
    /// </summary>
    public class MenuManager
    {
        private const string MENU_VIEW = "3DFramework/Menu/MenuBar";

        private static readonly MenuManager instance = new MenuManager();

        private GameObject mMenuBar;
        private readonly List<GameObject> mEntries = new List<GameObject>();

        public static MenuManager Instance
        {
            get { return instance; }
        }

        /// <summary>
        /// Builds the menu anew: the entries of an earlier call are removed first.
        /// </summary>
        public void LoadAllMenus(Type moduleType)
        {
            if (!CreateMenuBar())
            {
                return;
            }
            foreach (GameObject entry in mEntries)
            {
                entry.transform.SetParent(null);
                UnityEngine.Object.Destroy(entry);
            }
            mEntries.Clear();
            List<Type> types = AssemblyMgr.Instance.GetClassTypeList();
            if (types == null)
            {
                return;
            }
            foreach (Type type in types)
            {
                if (!moduleType.IsAssignableFrom(type))
                {
                    continue;
                }
                foreach (MethodInfo method in type.GetMethods(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    FrameworkMenuItemAttribute menuItem = (FrameworkMenuItemAttribute)Attribute.GetCustomAttribute(method, typeof(FrameworkMenuItemAttribute));
                    if (menuItem != null && IsShown(menuItem.platformSetting) && method.GetParameters().Length == 0)
                    {
                        AddEntry(menuItem.menuPath, method);
                    }
                }
            }
        }

        private bool CreateMenuBar()
        {
            if (mMenuBar)
            {
                return true;
            }
            GameObject canvas = GameObject.FindWithTag("MainCanvas");
            GameObject view = Resources.Load<GameObject>(MENU_VIEW);
            if (canvas == null || view == null)
            {
                Debug.LogError("MenuManager: no MainCanvas or no menu view " + MENU_VIEW);
                return false;
            }
            mMenuBar = UnityEngine.Object.Instantiate(view);
            mMenuBar.name = view.name;
            mMenuBar.transform.SetParent(canvas.transform, false);
            return true;
        }

        private static bool IsShown(int platformSetting)
        {
            if (Application.isEditor)
            {
                return (platformSetting & (int)Platform.EXCLUDE_EDITOR) == 0;
            }
            if (Application.platform == RuntimePlatform.Android)
            {
                return (platformSetting & (int)Platform.EXCLUDE_ANDROID) == 0;
            }
            if (Application.platform == RuntimePlatform.IPhonePlayer)
            {
                return (platformSetting & (int)Platform.EXCLUDE_IOS) == 0;
            }
            return (platformSetting & (int)Platform.EXCLUDE_STANDALONE) == 0;
        }

        /// <summary>
        /// Each path segment but the last is a group (made once, a top group shown at once, a nested
        /// one as an entry of its group); the last is the entry that calls the method.
        /// </summary>
        private void AddEntry(string menuPath, MethodInfo method)
        {
            string[] names = menuPath.Split('/');
            Transform parent = mMenuBar.transform;
            for (int i = 0; i < names.Length - 1; i++)
            {
                Transform group = parent.Find(names[i]);
                if (group == null)
                {
                    GameObject groupObject = CreateButton("Group", names[i], parent);
                    groupObject.GetComponent<Button>().onClick.AddListener(() => ShowEntries(groupObject.transform, !IsOpen(groupObject.transform)));
                    group = groupObject.transform;
                }
                parent = group;
            }
            GameObject item = CreateButton("Item", names[names.Length - 1], parent);
            item.GetComponent<Button>().onClick.AddListener(() =>
            {
                foreach (GameObject entry in mEntries)
                {
                    if (entry.transform.parent == mMenuBar.transform)
                    {
                        ShowEntries(entry.transform, false);
                    }
                }
                method.Invoke(null, null);
            });
        }

        private GameObject CreateButton(string template, string name, Transform parent)
        {
            GameObject button = UnityEngine.Object.Instantiate(mMenuBar.transform.Find(template).gameObject);
            button.name = name;
            button.transform.SetParent(parent, false);
            Text text = button.GetComponent<Text>();
            if (text != null)
            {
                text.text = name;
            }
            button.SetActive(parent == mMenuBar.transform);
            if (parent == mMenuBar.transform)
            {
                mEntries.Add(button);
            }
            return button;
        }

        private static bool IsOpen(Transform group)
        {
            return group.childCount > 0 && group.GetChild(0).gameObject.activeSelf;
        }

        private static void ShowEntries(Transform group, bool show)
        {
            for (int i = 0; i < group.childCount; i++)
            {
                group.GetChild(i).gameObject.SetActive(show);
                if (!show)
                {
                    ShowEntries(group.GetChild(i), false);
                }
            }
        }
    }
}
