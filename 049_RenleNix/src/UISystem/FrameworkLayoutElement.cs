/*
 * Subclass of Unity's LayoutElement that adds no behaviour of its own.
 */
using UnityEngine;
using UnityEngine.UI;


namespace RenleNix.UISystem
{
    public class FrameworkLayoutElement : LayoutElement
    {
        public FrameworkLayoutElement()
        {

        }
    }
}
