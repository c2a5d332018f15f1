/*
 * Builds the clear-ink row from the child-less prefab and sets the ClearInkMark label. It logs
 * each of Name, Icon or BG that cannot be found, then picks a disabled or normal icon sprite from
 * IsActive. A click runs the base handling and then asks PainterManager.Instance to clear ink
 * marks.
 */
using System.IO;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using SylaTec;
namespace EltaTix
{
	internal class MenuItemClearInkMark : MenuItem
	{

		/// <summary>
		/// contextmenuitem.ab/ContextMenuItemPrefabWithoutChildMenu中的组件赋值
		/// </summary>
		/// <returns></returns>
		public override GameObject Create()
		{
			base.Create();

			obj = LoadABResource(Path.Combine(Application.streamingAssetsPath, "ThirdPlugins/3DPPTEditor/contextmenuitem.ab"), "ContextMenuItemPrefabWithoutChildMenu");
			if (obj != null)
			{
				Name = obj.transform.Find("Container/Name").GetComponent<Text>();
				if (Name != null)
				{
					Name.text = SylaTec.MultiLanguageDef.ClearInkMark;
				}
				else if (Name == null)
				{
					LogHelper.Log("##  Cs:MenuItemPrefabWithoutChildMenu ,func:Create() ,error:修改文本失败 obj中的Name为null  ##");
				}

				Icon = obj.transform.Find("Container/Icon").GetComponent<Image>();
				// A missing icon is only logged. Creation goes on, and the disabled branch below
				// skips the sprite when Icon is null.
				if (Icon == null)
				{
					LogHelper.Log("##  Cs:MenuItemPrefabWithoutChildMenu ,func:Create() ,error:获取背景 obj中的Icon为null  ##");
				}

				BG = obj.transform.Find("BG").GetComponent<Image>();
				if (BG == null)
				{
					LogHelper.Log("##  Cs:MenuItemPrefabWithoutChildMenu ,func:Create() ,error:获取背景 obj中的BG为null  ##");
				}

				// An inactive row gets grey label text and the _dis sprite. ShortCutKey is never
				// looked up in this class, so its grey wrap applies only if the base already set
				// it.
				if (!IsActive)
				{
					if (Name != null)
					{
						Name.text = string.Format("<color=#BEBEBEFF>{0}</color>", Name.text);
					}

					if (Icon != null)
					{
						Icon.sprite = LoadAbresourceForSprite(Path.Combine(Application.streamingAssetsPath, "ThirdPlugins/3DPPTEditor/contextmenuitem.ab"), "MenuItem_Clear_Ink_Mark_dis");
					}

					if (ShortCutKey != null)
					{
						ShortCutKey.text = string.Format("<color=#BEBEBEFF>{0}</color>", ShortCutKey.text);
					}
				}
				else
				{
					// An active row uses the _nor sprite instead of _dis.
					Icon.sprite = LoadAbresourceForSprite(Path.Combine(Application.streamingAssetsPath, "ThirdPlugins/3DPPTEditor/contextmenuitem.ab"), "MenuItem_Clear_Ink_Mark_nor");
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
			// ClearInkMark is called after the base click, so any base click handling completes
			// first.
			PainterManager.Instance.ClearInkMark();
		}
	}
}
