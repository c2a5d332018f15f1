/*
 * Shows one color swatch button. It tints the button image with its color and shows a frame only
 * for pure white. When the dialog's current color matches, it marks the highlight image with the
 * pressed sprite. It also swaps the button's hover sprite so the selection looks pressed, and
 * restores the saved hover sprite when the color no longer matches.
 */
namespace EltaTix
{
    using UnityEngine;
    using UnityEngine.UI;

    internal class FormColorFillingItem : FormFillingItemBase<Color32>
    {
        /// <summary>
        /// Holds the button's original hover sprite while it is replaced by the pressed sprite. It
        /// stays null until the first match.
        /// </summary>
        private Sprite _temHighlightedSprite = null;

        private Transform _frameTran;
        private Image _imgIcon;
        private Image _highlightImg;

        protected override void Awake()
        {
            base.Awake();
            _frameTran = this.transform.Find("Frame");
            _imgIcon = GetComponent<Image>();
            _highlightImg = this.transform.Find("Highlight").GetComponent<Image>();
        }
        /// <summary>
        /// 设置数据
        /// </summary>
        /// <param name="data"></param>
        public override void SetData(Color32 data)
        {
            base.SetData(data);
            // The frame is shown when r, g and b are all 255, whatever the alpha.
            _frameTran.gameObject.SetActive(itemData.r == 255 && itemData.g == 255 && itemData.b == 255);
            _imgIcon.color = itemData;
        }

        /// <summary>
        /// 标记当前颜色
        /// </summary>
        /// <param name="data"></param>
        public override void Highlight(Color32 data)
        {
            base.Highlight(data);
            if (EqualColor(itemData, data))
            {
                _highlightImg.sprite = _btnItem.spriteState.pressedSprite;
                // The hover sprite is not changed while the pointer is over the item. The
                // inequality check stops a second matching call from saving the pressed sprite as
                // the original.
                if (!isPreview && _btnItem.spriteState.highlightedSprite != _btnItem.spriteState.pressedSprite)
                {
                    _temHighlightedSprite = _btnItem.spriteState.highlightedSprite;
                    var tempSpriteState = _btnItem.spriteState;
                    tempSpriteState.highlightedSprite = _btnItem.spriteState.pressedSprite;
                    _btnItem.spriteState = tempSpriteState;
                }
            }
            else
            {
                // A non-matching item restores the saved hover sprite, but only if one was saved
                // earlier.
                _highlightImg.sprite = _btnItem.spriteState.disabledSprite;  
                if (!isPreview && _temHighlightedSprite != null)
                {
                    var tempSpriteState = _btnItem.spriteState;
                    tempSpriteState.highlightedSprite = _temHighlightedSprite;
                    _btnItem.spriteState = tempSpriteState;
                }
            }
        }

        /// <summary>
        /// All four channels, alpha included, must match exactly.
        /// </summary>
        private bool EqualColor(Color32 color1, Color32 color2)
        {
            return color1.r == color2.r && color1.g == color2.g && color1.b == color2.b && color1.a == color2.a;
        }
    }
}
