/*
 * Builds a context-menu row from the child-less prefab in contextmenuitem.ab and labels it with
 * MultiLanguageDef.ArrowInvisiable. It greys the label when the item is inactive. DoDown and
 * DoClick add nothing to the MenuItem base behaviour.
 */
using System.IO;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using SylaTec;
namespace EltaTix
{
	internal class MenuItemArrowInvisiable : MenuItem
	{
		/// <summary>
		/// contextmenuitem.ab/ContextMenuItemPrefabWithoutChildMenu中的组件赋值
		/// </summary>
		/// <returns></returns>
		public override GameObject Create()
		{
			// The base Create runs before obj is reassigned from the bundle, so whatever the base
			// put in obj does not survive this method.
			base.Create();

			obj = LoadABResource(Path.Combine(Application.streamingAssetsPath, "ThirdPlugins/3DPPTEditor/contextmenuitem.ab"), "ContextMenuItemPrefabWithoutChildMenu");
			if (obj != null)
			{
				Name = obj.transform.Find("Container/Name").GetComponent<Text>();
				if (Name != null)
				{
					Name.text = SylaTec.MultiLanguageDef.ArrowInvisiable;
				}

				Icon = obj.transform.Find("Container/Icon").GetComponent<Image>();
				if (Icon != null) {
					// The icon gets the MenuItem_Select sprite but is then hidden, so this row
					// shows no selection mark when created.
					Icon.sprite = LoadAbresourceForSprite(Path.Combine(Application.streamingAssetsPath, "ThirdPlugins/3DPPTEditor/contextmenuitem.ab"), "MenuItem_Select");
					Icon.gameObject.SetActive(false);
				}

				BG = obj.transform.Find("BG").GetComponent<Image>();
				if (!IsActive)
				{
					if (Name != null)
					{
						// When IsActive is false, the existing label text is wrapped in a grey
						// colour tag: "X" turns into "<color=#BEBEBEFF>X</color>".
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

		protected override void DoDown()
		{
			base.DoDown();
		}

		protected override void DoClick()
		{
			base.DoClick();
		}

	}
}
