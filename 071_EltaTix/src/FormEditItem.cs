/*
 * Represents one grid cell that passes pointer enter, exit and click to the owner's callbacks,
 * tagged with its column and row. The owner calls SetData to assign the indices, which stay 0
 * until then, and subscribes the three actions; a null action is skipped.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace EltaTix
{
    [RequireComponent(typeof (Graphic))]
    class FormEditItem : MonoBehaviour,
        IPointerEnterHandler,
        IPointerExitHandler,
        IPointerClickHandler
    {
        private int   _columnIndex;
        private int   _rowIndex;
        private Image _img;
        public  Action<int, int> onMouseEnter;
        public  Action<int, int> onMouseExit;
        public  Action<int, int> onMouseClick;

        public int ColumnIndex
        {
            get { return _columnIndex; }
        }

        public int RowIndex
        {
            get { return _rowIndex; }
        }

        /// <summary>
        /// Needs a child named Image with an Image component, which SetColor uses.
        /// </summary>
        void Awake()
        {
            _img = transform.Find("Image").GetComponent<Image>();
        }

        /// <summary>
        /// Only stores the indices; every event fired afterwards reports these values.
        /// </summary>
        public void SetData(int columnIndex, int rowIndex)
        {
            _columnIndex = columnIndex;
            _rowIndex    = rowIndex;
        }

        public void SetColor(Color color)
        {
            _img.color = color;
        }

        /// <summary>
        /// Each callback receives the column first, then the row.
        /// </summary>
        public void OnPointerEnter(PointerEventData eventData)
        {
            if (onMouseEnter != null)
            {
                onMouseEnter(_columnIndex, _rowIndex);
            }
        }

        public void OnPointerExit(PointerEventData eventData)
        {
            if (onMouseExit != null)
            {
                onMouseExit(_columnIndex, _rowIndex);
            }
        }

        public void OnPointerClick(PointerEventData eventData)
        {
            if (onMouseClick != null)
            {
                onMouseClick(_columnIndex, _rowIndex);
            }
        }
    }
}
