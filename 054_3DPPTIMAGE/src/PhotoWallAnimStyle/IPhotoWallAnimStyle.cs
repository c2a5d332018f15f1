/*
 * Layout and animation strategy for a photo wall, where every call receives the PhotoWallComp to
 * act on. InitImgState takes a completion callback. Drag calls come as begin, move and end, each
 * with a delta point. Item events carry the item's index. VisiblePhotoWallItem returns a list of
 * wall items, and auto play is started and stopped through a matching pair of calls.
 */
using System.Collections.Generic;
using UnityEngine;
using _3DPPT_IMAGE;

namespace PhotoWallAnimStyle
{
    public interface IPhotoWallAnimStyle
    {
        void InitImgState(PhotoWallComp photoWallComp, DelegateVoid OnInitTweensCompleted, bool cansnapot = true);

        void SendPWAnimDragBegain(PhotoWallComp photoWallComp, Vector3 dragDeltaPoint);

        void SendPWAnimDrag(PhotoWallComp photoWallComp, Vector3 dragDeltaPoint);

        void SendPWAnimDragEnd(PhotoWallComp photoWallComp, Vector3 dragDeltaPoint);

        void ItemOnpressClick(PhotoWallComp photoWallComp, int index);

        void ItemOnPointerClick(PhotoWallComp photoWallComp, int index);
        
        void ItemOnPointerEnter(PhotoWallComp photoWallComp, int index);

        void ItemOnPointerExit(PhotoWallComp photoWallComp, int index);

        void Destroy(PhotoWallComp photoWallComp);

        void EidteRemove(PhotoWallComp photoWallComp);
        
        List<PhotoWallImageItem> VisiblePhotoWallItem();

        void StartAutoPlay(PhotoWallComp photoWallComp);

        void StopAutoPlay(PhotoWallComp photoWallComp);
    }
}
