/*
 * A maskable UI graphic that clipping never removes by culling.
 */
using UnityEngine;
using UnityEngine.UI;

namespace EltaTix
{
    public class SelectionCaret : MaskableGraphic
    {
        /// <summary>
        /// Empty body skips the base culling of graphics outside clipRect.
        /// </summary>
        public override void Cull(Rect clipRect, bool validRect)
        {
        }
    }
}
