/*
 * Tests selection of a photo wall item picture by picture, not against the wall's bounds. Both hit
 * tests look up the PhotoWallComp for this object, then check its imageItemList and the pictures
 * its current animation style reports as visible. The item counts as selected if any active
 * picture passes the pixel test. The gizmo is the camera gizmo, and the wall is always treated as
 * a 3D object.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using System.Collections.Generic;
using _3DPPT_IMAGE;
using SylaTec;
using BasicOperation;
using GalroRo;
using PriviZo.DataProvider.BaseData;

namespace EltaTix
{
    public sealed class PhotoWallHandler : PPTMouseEventHandler
    {
        public override bool IsGameObjectSelected(Vector3 screenPoint, Camera selectCam, out Vector3 selectionWorldPoint, bool bPreciseInterSect = false)
        {
            selectionWorldPoint = Vector3.zero;
            bool selected = false;
            // The result of GetItem is cast directly to PhotoWallComp; a null item leaves the
            // result false.
            var item = (PhotoWallComp)FileManager.Instance.GetItem(gameObject);
            if (null != item)
            {
                List<PhotoWallImageItem> images = item.imageItemList; 
                for (int i = 0; i < images.Count; ++i)
                {
                    // Inactive pictures are skipped even where they would hit. break ends only
                    // this loop, so the visible list is still checked, but it can only turn the
                    // result from false to true.
                    if (images[i].gameObject.activeSelf && PixelSelection.IsRawImageSelected(images[i].gameObject, screenPoint, selectCam))
                    {
                        selected = true;
                        break;
                    }
                }
                images = item.currentPWAnimStyle.VisiblePhotoWallItem();
                // A null visible list from the animation style is skipped.
                if (null != images)
                {
                    for (int i = 0; i < images.Count; ++i)
                    {
                        if (images[i].gameObject.activeSelf && PixelSelection.IsRawImageSelected(images[i].gameObject, screenPoint, selectCam))
                        {
                            selected = true;
                            break;
                        }
                    }
                }
            }
            return selected;
        }
        /// <summary>
        /// Runs the same two-list scan as the point test, using IsImageItemSelectedInBox with the
        /// rectangle's two corners.
        /// </summary>
        public override bool IsGameObjectSelectedInBox(Vector2 rectStart, Vector2 rectEnd, Camera cam)
        {
            bool selected = false;
            var item = (PhotoWallComp)FileManager.Instance.GetItem(gameObject);
            if (null != item)
            {
                List<PhotoWallImageItem> images = item.imageItemList; 
                for (int i = 0; i < images.Count; ++i)
                {
                    if (images[i].gameObject.activeSelf && PixelSelection.IsImageItemSelectedInBox(images[i].gameObject, rectStart, rectEnd, cam))
                    {
                        selected = true;
                        break;
                    }
                }
                images = item.currentPWAnimStyle.VisiblePhotoWallItem();
                if (null != images)
                {
                    for (int i = 0; i < images.Count; ++i)
                    {
                        if (images[i].gameObject.activeSelf && PixelSelection.IsImageItemSelectedInBox(images[i].gameObject, rectStart, rectEnd, cam))
                        {
                            selected = true;
                            break;
                        }
                    }
                }
            }
            return selected;
        }
        public override OperateGizmoTypes GetOperateGizmoType()
        {
            return OperateGizmoTypes.CameraGizmo;
        }

        public override ObjectType GetObjectType()
        {
            return ObjectType.Object3D;
        }
    }
}
