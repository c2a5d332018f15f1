/*
 * Makes clicks on image frames select their image item. Init subscribes to frame creation and
 * border-leaf updates, and Release removes both handlers. Each path finds the BoxColliders under a
 * frame and gives them an ImageFrameClick bound to the image and OnClickImageFrame. New frames are
 * handled at the end of the frame through a coroutine; leaf updates find the owning item through
 * the PPTMouseEventHandler above the leaf and its child named "frame".
 */
using System.Collections;
using System.Collections.Generic;
using ND3DPPTCommon;
using GalroRo;
using SylaTec;
using UnityEngine;
using UnityEngine.EventSystems;
using _3DPPT_IMAGE;
using Autofac;

namespace EltaTix
{
    using SylaTec;
    class ImageFrameHelper
    {
        /// <summary>
        /// Pair with Release; calling Init twice subscribes each handler twice.
        /// </summary>
        public static void Init()
        {
            PhotoFrameCtrl.onCreateFrame += OnCreateImageFrame;
            UIBorderQuadLeaf.onUpdateLeaf += OnUpdateLeaf;
        }

        public static void Release()
        {
            PhotoFrameCtrl.onCreateFrame -= OnCreateImageFrame;
            UIBorderQuadLeaf.onUpdateLeaf -= OnUpdateLeaf;
        }

        static void OnCreateImageFrame(ItemImageComp itemImage, IPhotoFrameItem imageFrame, Transform frameParent)
        {
            // imageFrame is not used; the collider search is deferred to the end of the frame by
            // WaitEndOfFrame, handed to Task.CreateTask.
            Task.CreateTask(WaitEndOfFrame(itemImage, frameParent));
        }

        static void OnUpdateLeaf(UIBorderQuadLeaf leaf)
        {
            if (leaf != null)
            {
                // Walks up from the leaf to the item's event handler, then maps that object to a
                // model item; items that are not ItemImageComp are ignored.
                PPTMouseEventHandler pptMouseEvent = leaf.transform.GetComponentInParent<PPTMouseEventHandler>();
                if (pptMouseEvent != null)
                {
                    ItemImageComp itemImage = FileManager.Instance.GetItem(pptMouseEvent.gameObject) as ItemImageComp;
                    if (itemImage != null)
                    {
                        AddImageFrameClickListener(itemImage, pptMouseEvent.transform.FindDeepChild("frame"));
                    }
                }
            }
        }

        /// <summary>
        /// Every BoxCollider found under the frame gets a listener here, as in
        /// AddImageFrameClickListener.
        /// </summary>
        static IEnumerator WaitEndOfFrame(ItemImageComp itemImage, Transform frameParent)
        {
            yield return new WaitForEndOfFrame();

            BoxCollider[] allBoxCollider = frameParent.GetComponentsInChildren<BoxCollider>();
            for (int i = 0; i < allBoxCollider.Length; i++)
            {
                // GetOrAddComponent reuses an existing ImageFrameClick, and onClick is assigned
                // rather than added, so repeated calls do not stack handlers.
                ImageFrameClick frameClick = allBoxCollider[i].gameObject.GetOrAddComponent<ImageFrameClick>();
                frameClick.Init(itemImage);
                frameClick.onClick = OnClickImageFrame;
            }
        }

        static void AddImageFrameClickListener(ItemImageComp itemImage, Transform frameParent)
        {
            if (frameParent != null)
            {
                BoxCollider[] allBoxCollider = frameParent.GetComponentsInChildren<BoxCollider>();
                for (int i = 0; i < allBoxCollider.Length; i++)
                {
                    ImageFrameClick frameClick = allBoxCollider[i].gameObject.GetOrAddComponent<ImageFrameClick>();
                    frameClick.Init(itemImage);
                    frameClick.onClick = OnClickImageFrame;
                }
            }
        }

        /// <summary>
        /// Selects the image on its own only when its Root is not already part of the selection; an
        /// already selected item is left as it is.
        /// </summary>
        static void OnClickImageFrame(ItemImageComp itemImage)
        {
            if (itemImage != null && itemImage.Root != null)
            {
                if (!DependencyInjection.Container.Resolve<ItemSelection>().HasSelection(itemImage.Root))
                {
                    ItemSelection itemSelection = DependencyInjection.Container.Resolve<ItemSelection>();
                    List<PriviZo.DataProvider.BaseData.BaseInstance> selectedItems = new List<PriviZo.DataProvider.BaseData.BaseInstance>();
                    selectedItems.Add(itemImage);
                    itemSelection.Select(selectedItems);
                }
            }
        }

        /// <summary>
        /// Holds the image bound by Init and the onClick delegate set by ImageFrameHelper.
        /// </summary>
        internal class ImageFrameClick : MonoBehaviour, IPointerClickHandler
        {
            private ItemImageComp _itemImage;
            public System.Action<ItemImageComp> onClick;

            public void Init(ItemImageComp itemImage)
            {
                _itemImage = itemImage;
            }

            public void OnPointerClick(PointerEventData eventData)
            {
            }
        }
    }
}
