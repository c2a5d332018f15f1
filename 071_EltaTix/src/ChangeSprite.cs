/*
 * Switches the assigned graphic's sprite between two inspector-set sprites. Only an Image graphic
 * changes; any other Graphic, or none, leaves both calls without effect.
 */
using UnityEngine;
using UnityEngine.UI;

namespace EltaTix
{
	public class ChangeSprite : MonoBehaviour
	{
		public Graphic graphic;

		public Sprite fromSprite;
		public Sprite toSprite;

		public void UseFromSprite()
		{
			SetSprite(fromSprite);
		}

		public void UseToSprite()
		{
			SetSprite(toSprite);
		}

		void SetSprite(Sprite sprite)
		{
			Image image = graphic as Image;
			if (image != null)
			{
				image.sprite = sprite;
			}
		}
	}
}
