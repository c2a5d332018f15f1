/*
 * Forwards Unity pointer enter, exit and click events on its GameObject to optional callbacks,
 * passing along the color type set by SetData. The color dialog adds one of these to each toggle.
 */
using System;
using PriviZo.WordCloud;
using UnityEngine;
using UnityEngine.EventSystems;

namespace EltaTix
{
    class WordCloudColorItem : MonoBehaviour, IPointerClickHandler,IPointerEnterHandler, IPointerExitHandler
    {
        /// <summary>
        /// Callbacks left null are skipped, so an unwired event does nothing.
        /// </summary>
        public Action<WordCloudColorType> onPointerEnter;
        public Action<WordCloudColorType> onPointerClick;
        public Action<WordCloudColorType> onPointerExit;
        /// <summary>
        /// Holds its default value until SetData is called.
        /// </summary>
        private WordCloudColorType _colorType;
        public void SetData(WordCloudColorType colorType)
        {
            _colorType = colorType;
        }

        public void OnPointerEnter(PointerEventData eventData)
        {
            if (onPointerEnter != null)
            {
                onPointerEnter(_colorType);
            }
        }

        public void OnPointerExit(PointerEventData eventData)
        {
            if (onPointerExit != null)
            {
                onPointerExit(_colorType);
            }
        }

        public void OnPointerClick(PointerEventData eventData)
        {
            if (onPointerClick != null)
            {
                onPointerClick(_colorType);
            }
        }
    }
}
