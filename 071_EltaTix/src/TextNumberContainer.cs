/*
 * Binds the eight children ItemNull and Item1 to Item7 to indices 0 to 7. It re-raises their
 * pointer and click events tagged with this container's isMark flag, so one handler can serve both
 * grids. SelectIndex checks only the item whose index matches.
 */
using System;
using System.Collections.Generic;
using SylaTec;
using PriviZo.FlyingText3D;
using UnityEngine;
using UnityEngine.UI;

namespace EltaTix
{
    internal class TextNumberContainer : MonoBehaviour
    {
        /// <summary>
        /// Set by the owner after the component is added; the events read its current value each
        /// time they are raised.
        /// </summary>
        [NonSerialized]
        public bool isMark;
        private List<TextNumberItem> _dicItem = new List<TextNumberItem>();
        
        public Action<bool, int> onMouseEnter;
        public Action<bool, int> onMouseExit;
        public Action<bool, int> onMouseClick;

        private void Awake()
        {
            _dicItem.Add(BindItem("ItemNull", 0));
            _dicItem.Add(BindItem("Item1", 1));
            _dicItem.Add(BindItem("Item2", 2));
            _dicItem.Add(BindItem("Item3", 3));
            _dicItem.Add(BindItem("Item4", 4));
            _dicItem.Add(BindItem("Item5", 5));
            _dicItem.Add(BindItem("Item6", 6));
            _dicItem.Add(BindItem("Item7", 7));
        }


        /// <summary>
        /// An index outside 0 to 7 leaves every item unchecked.
        /// </summary>
        public void SelectIndex(int index)
        {
            for (int i = 0; i < _dicItem.Count; i++)
            {
                _dicItem[i].Select(_dicItem[i].index == index);
            }
        }

        /// <summary>
        /// Adds a new TextNumberItem to the named child, which must exist under this transform.
        /// </summary>
        private TextNumberItem BindItem(string itemName, int index)
        {
            Transform tran = transform.Find(itemName);
            TextNumberItem item = tran.AddComponent<TextNumberItem>();
            item.onMouseEnter += OnMouseEnter;
            item.onMouseExit += OnMouseExit;
            item.onMouseClick += OnMouseClick;
            item.index = index;
            return item;
        }
        
        private void OnMouseEnter(int index)
        {
            onMouseEnter?.Invoke(isMark,index);
        }

        private void OnMouseExit(int index)
        {
            onMouseExit?.Invoke(isMark,index);
        }
        
        private void OnMouseClick(int index)
        {
            onMouseClick?.Invoke(isMark,index);
        }
    }
}
