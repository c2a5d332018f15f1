using UnityEngine;
using UnityEngine.UI;

namespace EltaTix
{
    /// <summary>
    /// Keeps a label within a width: text wider than it is cut and ends in "..." (the callers then
    /// show the full text as a hover tip when the text changed).
    /// </summary>
    [RequireComponent(typeof(Text))]
    public class TextAddEllipsis : MonoBehaviour
    {
        private const string Ellipsis = "...";
        private Text _text;
        private float _width;

        private void Awake()
        {
            _text = GetComponent<Text>();
            SetDeafultWidth(_text.rectTransform.rect.width);
        }

        /// <summary>
        /// The width the label must fit; the current text is cut to it at once.
        /// </summary>
        public void SetDeafultWidth(float width)
        {
            _width = width;
            if (_text == null)
            {
                _text = GetComponent<Text>();
            }
            string full = _text.text;
            if (string.IsNullOrEmpty(full) || _text.preferredWidth <= _width)
            {
                return;
            }
            for (int length = full.Length - 1; length >= 0; length--)
            {
                _text.text = full.Substring(0, length) + Ellipsis;
                if (_text.preferredWidth <= _width)
                {
                    return;
                }
            }
        }
    }
}
