/*
 * Builds an ink colour swatch from the MenuItemInkMarkColor prefab. The Select tick is shown only
 * when PainterManager's current brush colour string matches this class's name suffix, and the
 * swatch sprite is set. DoClick sets the brush colour to BrushColorType.Color_002060 after the
 * base click.
 */
using System.IO;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using SylaTec;
namespace EltaTix
{
	/// <summary>
	/// 墨迹颜色002060
	/// </summary>
	internal class MenuItemInkMark002060 : MenuItem
	{
		/// <summary>
		/// Selection tick. It is visible only for the swatch matching the current brush when the
		/// menu is built.
		/// </summary>
		protected Image Select = null;//选中
		/// <summary>
		/// contextmenuitem.ab/MenuItemInkMarkColor中的组件赋值
		/// </summary>
		/// <returns></returns>
		public override GameObject Create()
		{
			base.Create();

			obj = LoadABResource(Path.Combine(Application.streamingAssetsPath, "ThirdPlugins/3DPPTEditor/contextmenuitem.ab"), "MenuItemInkMarkColor");
			if (obj != null)
			{
				BG = obj.transform.Find("BG").GetComponent<Image>();
				Select = obj.transform.Find("Select").GetComponent<Image>();
				if (Select != null) {
					// The tick starts hidden, and only an exact string match below turns it on.
					Select.gameObject.SetActive(false);
					string AssetName = PainterManager.Instance.GetBrushColorString(PainterManager.Instance.CurrentBrushColorType);
					if (!string.IsNullOrEmpty(AssetName)) {
						var name = this.GetType().Name;
						// The class name minus its 15-character "MenuItemInkMark" prefix gives
						// "002060". This must equal GetBrushColorString's output for the current
						// brush type.
						string iconName = name.Substring(15);
						if (AssetName == iconName) {
							Select.gameObject.SetActive(true);
						}
					}
				}
				Icon = obj.transform.Find("ColorIcon").GetComponent<Image>();
				if (Icon != null)
				{
					Icon.sprite = LoadAbresourceForSprite(Path.Combine(Application.streamingAssetsPath, "ThirdPlugins/3DPPTEditor/contextmenuitem.ab"), "MenuItem_Ink_Mark_002060");
				}
			}
			else
			{
				LogHelper.Log(string.Format("MenuItem Create fail {0}", this.GetType()));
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
			// The swatch's tick is set only in Create, so this click does not update ticks on rows
			// that already exist.
			PainterManager.Instance.SetBrushColor(BrushColorType.Color_002060);
		}
	}
}
