/*
 * Shows or hides an audio item's control panel as the pointer hovers over and drags the item. The
 * panel appears on pointer enter and is hidden on pointer exit, unless the object is currently
 * selected. Starting a drag hides it and ending a drag shows it again. The decision comes from the
 * base class's isDrag state after the base call has run. Every panel call is skipped while
 * itemAudio has not been assigned.
 */
using Autofac;
using BasicOperation;
using UnityEngine.EventSystems;

namespace EltaTix
{
    public sealed class AudioHandler : PPTMouseEventHandler
    {
        /// <summary>
        /// Write-only from outside; left null, every handler below does nothing to the panel.
        /// </summary>
        private PriviZo.MediaComponent.ItemAudio _itemAudio = null;
        public PriviZo.MediaComponent.ItemAudio itemAudio
        {
            set
            {
                _itemAudio = value;
            }
        }

        public override OperateGizmoTypes GetOperateGizmoType()
        {
            // No move, rotate or scale gizmo is offered for audio items.
            return OperateGizmoTypes.HideAll;
        }

        public override void OnBeginDragPrecisely(PointerEventData eventData)
        {
            base.OnBeginDragPrecisely(eventData);

            // isDrag is read after the base call, so the panel hides only once the base has
            // entered drag state.
            bool needDealExitDraggin = isDrag;
            if (needDealExitDraggin)
            {
                if (_itemAudio != null)
                {
                    _itemAudio.AudioController.ShowControlPanel(false);
                }
            }
        }

        public override void OnEndDragPrecisely(PointerEventData eventData)
        {
            base.OnEndDragPrecisely(eventData);

            // The reverse of the begin case: the panel returns only if the base has cleared
            // isDrag.
            bool needDealExitDraggin = isDrag;
            if (!needDealExitDraggin)
            {
                if (_itemAudio != null)
                {
                    _itemAudio.AudioController.ShowControlPanel(true);
                }
            }
        }

        public override void OnPointerEnterPrecisely(PointerEventData eventData)
        {
           base.OnPointerEnterPrecisely(eventData);

            if (_itemAudio != null)
            {
                // A missing AudioController is tolerated here through ?., so hovering does nothing
                // rather than throwing.
                _itemAudio.AudioController?.ShowControlPanel(true);
            }
        }

        public override void OnPointerExitPrecisely(PointerEventData eventData)
        {
            base.OnPointerExitPrecisely(eventData);

            // Selection is queried through the Autofac container. A selected item keeps its panel
            // visible after the pointer leaves.
            var isSelected = DependencyInjection.Container.Resolve<SylaTec.ItemSelection>().HasSelection(gameObject);
            if (_itemAudio != null && !isSelected)
            {
                _itemAudio.AudioController.ShowControlPanel(false);
            }
        }
    }
}
