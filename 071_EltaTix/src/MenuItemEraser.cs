/*
 * Builds the eraser row from the child-less prefab. It sets the Erase label and the fixed shortcut
 * text, then looks up Icon and BG and logs any that are missing. IsActive chooses between grey
 * text with the _dis sprite and the _nor sprite. A click runs the base handling and then calls
 * PainterManager.Instance.StartErase.
 */
using System.IO;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using SylaTec;
namespace EltaTix
{
	internal class MenuItemEraser : MenuItem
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
					Name.text = SylaTec.MultiLanguageDef.Erase;
				}
				else if (Name == null)
				{
					LogHelper.Log("##  Cs:MenuItemPrefabWithoutChildMenu ,func:Create() ,error:修改文本失败 obj中的Name为null  ##");
				}

				// The shortcut text is fixed to "Ctrl+E". This class only displays it and binds no
				// key.
				ShortCutKey = obj.transform.Find("Container/ShortCutKey").GetComponent<Text>();
				if (ShortCutKey != null)
				{
					ShortCutKey.text = "Ctrl+E";
				}
				else if (Name == null)
				{
					LogHelper.Log("##  Cs:MenuItemPrefabWithoutChildMenu ,func:Create() ,error:修改文本失败 obj中的ShortCutKey为null  ##");
				}

				Icon = obj.transform.Find("Container/Icon").GetComponent<Image>();
				if (Icon == null)
				{
					LogHelper.Log("##  Cs:MenuItemPrefabWithoutChildMenu ,func:Create() ,error:获取背景 obj中的Icon为null  ##");
				}

				BG = obj.transform.Find("BG").GetComponent<Image>();
				if (BG == null)
				{
					LogHelper.Log("##  Cs:MenuItemPrefabWithoutChildMenu ,func:Create() ,error:获取背景 obj中的BG为null  ##");
				}

				// For an inactive row, the label and the "Ctrl+E" text both get the grey tag. For
				// example, "Ctrl+E" becomes "<color=#BEBEBEFF>Ctrl+E</color>".
				if (!IsActive)
				{
					if (Name != null)
					{
						Name.text = string.Format("<color=#BEBEBEFF>{0}</color>", Name.text);
					}

					if (Icon != null)
					{
						Icon.sprite = LoadAbresourceForSprite(Path.Combine(Application.streamingAssetsPath, "ThirdPlugins/3DPPTEditor/contextmenuitem.ab"), "MenuItem_Eraser_dis");
					}

					if (ShortCutKey != null)
					{
						ShortCutKey.text = string.Format("<color=#BEBEBEFF>{0}</color>", ShortCutKey.text);
					}
				}
				else
				{
					// An active row gets the normal eraser sprite.
					Icon.sprite = LoadAbresourceForSprite(Path.Combine(Application.streamingAssetsPath, "ThirdPlugins/3DPPTEditor/contextmenuitem.ab"), "MenuItem_Eraser_nor");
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
			// StartErase runs after the base click handling.
			PainterManager.Instance.StartErase();
		}
	}
}
