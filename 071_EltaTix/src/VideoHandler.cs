/*
 * Handles pointer input for video items and switches the video player's UI panel on and off. Hit
 * and box selection use a mesh test only when the video data has a nonzero style ID; with style 0,
 * every hit counts and the object type is none. The panel is enabled on pointer enter and at drag
 * end. It is disabled at drag start, and on exit unless the object is still selected. The item
 * must be set through the write-only itemVideo property before selection is queried.
 */
using Autofac;
using BasicOperation;
using SylaTec;
using PriviZo.MediaComponent;
using UnityEngine;

namespace EltaTix
{
    public sealed class VideoHandler : PPTMouseEventHandler
    {
        #region Property

        private ItemVideo _itemVideo = null;

        public ItemVideo itemVideo
        {
            set { _itemVideo = value; }
        }
        #endregion

        #region Unity Method

        public override bool IsGameObjectSelected(Vector3 screenPoint, Camera selectCam, out Vector3 selectionWorldPoint, bool bPreciseInterSect = false)
        {
            selectionWorldPoint = Vector3.zero;
            bool selected = true;
            // With style 0, any hit routed to this handler counts as selected, and the world point
            // stays zero.
            if(_itemVideo.ItemVideoData.videoStyleID!=0) {
                selected = MeshSelection.IsGameObjectSelected(gameObject, screenPoint, selectCam, out selectionWorldPoint, bPreciseInterSect);
            }
            return selected;
        }

        public override bool IsGameObjectSelectedInBox(Vector2 rectStart, Vector2 rectEnd, Camera cam)
        {
            bool selected = true;
            Vector3 dummy = Vector3.zero;
            // Box selection follows the same rule: the mesh box test runs only for a nonzero
            // style, and its world point is discarded.
            if (_itemVideo.ItemVideoData.videoStyleID != 0) {
                selected  = MeshSelection.IsGameObjectInBox(gameObject, rectStart, rectEnd, cam, out dummy);
            }
            
            return selected;
        }

        public override OperateGizmoTypes GetOperateGizmoType()
        {
            return OperateGizmoTypes.All;
        }


        public override ObjectType GetObjectType()
        {
            if(_itemVideo!=null && _itemVideo.ItemVideoData.videoStyleID!=0)
                return ObjectType.video;
            else
                return  ObjectType.none;
        }

        public override void OnBeginDragPrecisely(UnityEngine.EventSystems.PointerEventData eventData)
        {
            base.OnBeginDragPrecisely(eventData);
            // isDrag is read after the base handler has run. While a drag is under way, the panel
            // is disabled.
            if (isDrag) {
                if (_itemVideo != null) {
                    _itemVideo.VideoPlayer.MpCtrl.SetUIPanelUnable(false);
                }
            }
        }

        public override void OnEndDragPrecisely(UnityEngine.EventSystems.PointerEventData eventData)
        {
            base.OnEndDragPrecisely(eventData);
            // The panel comes back only when the base handler reports that the drag is over.
            if (!isDrag) {
                if (_itemVideo != null) {
                    _itemVideo.VideoPlayer.MpCtrl.SetUIPanelUnable(true);
                }
            }
        }

        public override void OnPointerEnterPrecisely(UnityEngine.EventSystems.PointerEventData eventData)
        {
            base.OnPointerEnterPrecisely(eventData);
            if (_itemVideo != null) {
                _itemVideo.VideoPlayer.MpCtrl.SetUIPanelUnable(true);
            }
        }

        public override void OnPointerExitPrecisely(UnityEngine.EventSystems.PointerEventData eventData)
        {
            base.OnPointerExitPrecisely(eventData);
            // A selected video keeps its panel enabled after the pointer leaves.
            bool isSelect = DependencyInjection.Container.Resolve<ItemSelection>().HasSelection(gameObject);
            if (_itemVideo != null && !isSelect) {
                _itemVideo.VideoPlayer.MpCtrl.SetUIPanelUnable(false);
            }
        }

        #endregion
    }
}
