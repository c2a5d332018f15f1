/*
 * Swaps a Selectable's styling for inspector-set replacements and later puts the saved originals
 * back. Change picks a branch from the Selectable's transition mode: for SpriteSwap it saves and
 * replaces the Image sprite and sprite state, and for ColorTint it saves and replaces the color
 * block. Restore makes the same choice and writes the saved values back, then resets the saved
 * fields to defaults. The _isChanged flag pairs the two calls, so a repeated Change or Restore
 * does nothing until the other one has run.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace EltaTix
{
	[RequireComponent(typeof(Selectable))]
	public class ChangeSelectableSprite : MonoBehaviour
	{
		[SerializeField]
		private Sprite		_normalSprite;
		[SerializeField]
		private SpriteState	_spriteState;
		[SerializeField]
		private ColorBlock	_colors;

		private Sprite		_selectableNormalSprite;
		private SpriteState	_selectableSprite = new SpriteState();

		private Color		_selectableNormalColor;
		private ColorBlock	_selectableColors = new ColorBlock();

		/// <summary>
		/// Set only after Change applied a swap. It keeps a second Change from saving the
		/// replacements over the originals.
		/// </summary>
		private bool		_isChanged = false;
		
		public void Change()
		{
			if (_isChanged)
				return;
			
			Selectable selectable = GetComponent<Selectable>();
			Graphic graphic = GetComponent<Graphic>();

			// The branch is chosen from the transition at call time. None or Animation transitions
			// change nothing and leave _isChanged false.
			if (selectable.transition == Selectable.Transition.SpriteSwap)
			{
				Image image = graphic as Image;
				if (image != null)
				{
					_selectableNormalSprite = image.sprite;
					image.sprite = _normalSprite;
				}	

				_selectableSprite = selectable.spriteState;
				selectable.spriteState = _spriteState;

				_isChanged = true;
			}
			else if (selectable.transition == Selectable.Transition.ColorTint)
			{
				if (graphic != null)
				{
					_selectableNormalColor = graphic.color;
					ND3DPPTCommon.Task.CreateTask(WaitSetColor(graphic, _colors.normalColor, selectable.colors.fadeDuration * 0.01f), true);
				}
					
				_selectableColors = selectable.colors;
				selectable.colors = _colors;

				_isChanged = true;
			}
		}

		public void Restore()
		{
			if (!_isChanged)
				return;
				
			Selectable selectable = GetComponent<Selectable>();
			Graphic graphic = GetComponent<Graphic>();
			
			if (selectable.transition == Selectable.Transition.SpriteSwap)
			{
				Image image = graphic as Image;
				if (image != null)
				{
					image.sprite = _selectableNormalSprite;
					_selectableNormalSprite = null;
				}	
				
				selectable.spriteState = _selectableSprite;
				_selectableSprite = new SpriteState();
			}
			else if (selectable.transition == Selectable.Transition.ColorTint)
			{
				ND3DPPTCommon.Task.CreateTask(WaitSetColor(graphic, _selectableNormalColor, selectable.colors.fadeDuration * 0.01f), true);
					
				selectable.colors = _selectableColors;
				_selectableColors = new ColorBlock();
			}
			
			// Cleared even when neither branch matched, so the next Change saves fresh originals.
			_isChanged = false;
		}

		IEnumerator WaitSetColor(Graphic graphic, Color color, float waitTime)
		{
			yield return new WaitForSeconds(waitTime);

			if (graphic != null)
			{
			}
		}
	}
}
