/*
 * Shows one gradient swatch button. It renders its gradient into a small texture for the icon and
 * marks itself when the dialog's current gradient matches. The highlight logic is the same as for
 * color items: the pressed sprite marks a match, and the button's hover sprite is swapped and
 * later restored.
 */
namespace EltaTix
{
    using PriviZo.Form;
    using UnityEngine;
    using UnityEngine.UI;

    internal class FormGradientFillingItem : FormFillingItemBase<PriviZo.Form.GradientColor>
    {
        /// <summary>
        /// Keeps the original hover sprite while it is replaced by the pressed sprite on a match.
        /// </summary>
        private Sprite _temHighlightedSprite = null;
        private RawImage _imgIcon;
        private Image _highlightImg;

        protected override void Awake()
        {
            base.Awake();
            _imgIcon = GetComponent<RawImage>();
            _highlightImg = this.transform.Find("Highlight").GetComponent<Image>();
        }
        /// <summary>
        /// 设置数据
        /// </summary>
        /// <param name="data"></param>
        public override void SetData(PriviZo.Form.GradientColor data)
        {
            base.SetData(data);
            // The swatch is a 40 by 40 texture built from the gradient by GradientColorUtility.
            _imgIcon.texture = GradientColorUtility.GetLinearGradientColorTexture(data, width: 40, height: 40);
        }

        /// <summary>
        /// 标记当前颜色
        /// </summary>
        /// <param name="data"></param>
        public override void Highlight(PriviZo.Form.GradientColor data)
        {
            base.Highlight(data);

            if (EqualGradientColor(itemData, data))
            {
                _highlightImg.sprite = _btnItem.spriteState.pressedSprite;
                // Sprite state is left alone while hovered. Checking for inequality keeps a
                // repeated match from overwriting the saved original with the pressed sprite.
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
                // On a mismatch the saved hover sprite is put back, if one was saved.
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
        /// Two gradients match when the angle and the stop count are equal and each stop, taken in
        /// order, has the same color and exactly the same position. The same stops in a different
        /// order do not match.
        /// </summary>
        private bool EqualGradientColor(PriviZo.Form.GradientColor compare1, PriviZo.Form.GradientColor compare2)
        {
            bool res = false;
            if (compare1.angle == compare2.angle && compare1.aperture.Count == compare2.aperture.Count)
            {
                for (var i = 0; i < compare2.aperture.Count; i++)
                {
                    if (EqualColor(compare1.aperture[i].color, compare2.aperture[i].color) 
                        && compare1.aperture[i].position == compare2.aperture[i].position)
                    {
                        res = true;
                    }
                    else
                    {
                        res = false;
                        break;
                    }
                }
            }
            return res;
        }

        /// <summary>
        /// Compares all four channels, alpha included.
        /// </summary>
        private bool EqualColor(Color32 color1, Color32 color2)
        {
            return color1.r == color2.r && color1.g == color2.g && color1.b == color2.b && color1.a == color2.a;
        }
    }
}
