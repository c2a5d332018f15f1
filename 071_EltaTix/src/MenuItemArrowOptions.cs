/*
 * Builds a row that opens a submenu. Create instantiates ContextMenuItemPrefabWithChildMenu, sets
 * the ArrowOptions label and hides the icon. On hover, DoEnter fills the child list with
 * MenuItemArrowAuto, MenuItemArrowVisiable and MenuItemArrowInvisiable, then builds one
 * MenuVerticalContainer placed at this row. listChildMenuItems and menuContainer persist between
 * hovers.
 */
using System.IO;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using SylaTec;
namespace EltaTix
{
	internal class MenuItemArrowOptions : MenuItem
	{
		/// <summary>
		/// contextmenuitem.ab/ContextMenuItemPrefabWithChildMenu中的组件赋值
		/// </summary>
		/// <returns></returns>
		public override GameObject Create()
		{
			base.Create();

			obj = LoadABResource(Path.Combine(Application.streamingAssetsPath, "ThirdPlugins/3DPPTEditor/contextmenuitem.ab"), "ContextMenuItemPrefabWithChildMenu");
			if (obj != null)
			{
				Name = obj.transform.Find("Container/Name").GetComponent<Text>();
				if (Name != null)
				{
					Name.text = SylaTec.MultiLanguageDef.ArrowOptions;
				}
				Icon = obj.transform.Find("Container/Icon").GetComponent<Image>();
				// The icon is hidden and gets no sprite, unlike the child rows, which assign
				// MenuItem_Select.
				Icon.gameObject.SetActive(false);

				BG = obj.transform.Find("BG").GetComponent<Image>();
				if (!IsActive)
				{
					if (Name != null)
					{
						Name.text = string.Format("<color=#BEBEBEFF>{0}</color>", Name.text);
					}
				}
			}
			else if (obj == null)
			{
				LogHelper.Log("##  Cs:MenuItemPrefabWithoutChildMenu ,func:Create() ,error: obj为null  ##");
			}

			return obj;
		}

		/// <summary>
		/// MenuItemArrowOptions的点击没有操作
		/// </summary>
		protected override void DoDown()
		{
			base.DoDown();
		}

		/// <summary>
		/// 点击
		/// </summary>
		protected override void DoClick()
		{
			base.DoClick();
			
		}

		/// <summary>
		/// If obj is null (Create failed or never ran), hovering does nothing beyond the base call.
		/// </summary>
		protected override void DoEnter(GameObject objLeave, GameObject objEnter)
		{
			base.DoEnter(objLeave, objEnter);
			if (obj != null)
			{
				// Children are added only while the list is null or empty, so repeated hovers do
				// not append duplicates.
				if (listChildMenuItems == null || listChildMenuItems.Count == 0) {
					AddChildMenuItem(new MenuItemArrowAuto());
					AddChildMenuItem(new MenuItemArrowVisiable());
					AddChildMenuItem(new MenuItemArrowInvisiable());
				}

				if (listChildMenuItems != null && listChildMenuItems.Count > 0)
				{
					// The container is built once and cached. Create comes first, then CreateMenu
					// with the three children, then SetPosition against this row's transform.
					// Later hovers reuse it without repositioning.
					if (menuContainer == null)
					{
						menuContainer = new MenuVerticalContainer();
						menuContainer.Create();
						menuContainer.CreateMenu(listChildMenuItems);
						menuContainer.SetPosition(obj.transform);
					}
				}
			}
		}
	}
}
