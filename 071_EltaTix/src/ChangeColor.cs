/*
 * Switches the assigned graphic's color between two inspector-set colors. Only an Image graphic
 * changes; any other Graphic, or none, leaves both calls without effect.
 */
using UnityEngine;
using UnityEngine.UI;

namespace EltaTix
{
	public class ChangeColor : MonoBehaviour
	{
		public Graphic graphic;

		public Color fromColor;
		public Color toColor;

		public void UseFromColor()
		{
			SetSprite(fromColor);
		}

		public void UseToColor()
		{
			SetSprite(toColor);
		}

		void SetSprite(Color color)
		{
			Image image = graphic as Image;
			if (image != null)
			{
				image.color = color;
			}
		}
	}
}
