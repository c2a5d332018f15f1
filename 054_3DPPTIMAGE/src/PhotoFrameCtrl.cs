/*
 * Applies photo frames to image and math items, looking each frame up by id in PhotoFrameManager
 * and building it with its PhotoFrameFactory. A preview is built under the item's "frame_preview"
 * child while "frame" is hidden. A performed frame is built under "frame" after the old frame is
 * deleted, and its id and size are recorded on the item. The static hooks let other code adjust a
 * frame right after it is built.
 */
using Autofac;
using System;
using UnityEngine;

namespace _3DPPT_IMAGE
{
    [Register(Singleton = true)]
    public class PhotoFrameCtrl
    {
        //複寫
        #region
        public static Action<ItemImageComp, IPhotoFrameItem, Transform> onCreateFrame;
        /// <summary>
        /// Called at the end of PerformPhotoFrame and PerformMathFrame with the item, the new frame
        /// and the transform it was built under. When left null, no hook is called.
        /// </summary>
        public static Action<ItemMathComp, IPhotoFrameItem, Transform> onCreateMathFrame;
        #endregion
        //複寫
        #region


        public const float DEFAULT_FRAMESIZE = 0.75f;

        private PhotoFrameManager pfManager;
        public PhotoFrameCtrl(PhotoFrameManager manager)
        {
            pfManager = manager;
        }

        /// <summary>
        /// true shows "frame_preview" and hides "frame", and false does the reverse. A missing
        /// child is skipped.
        /// </summary>
        private void SetPreviewMode(ItemImageComp item, bool isPreviewMode)
        {
            if (item != null)
            {
                Transform frame = item.transformModel.Find("frame");
                Transform frame_preview = item.transformModel.Find("frame_preview");
                if (frame_preview != null)
                    frame_preview.gameObject.SetActive(isPreviewMode);
                if (frame != null)
                    frame.gameObject.SetActive(!isPreviewMode);
            }
        }

        /// <summary>
        /// Does nothing when frameid is unknown, itemImg is null or the item already uses that
        /// frame. The old preview is deleted first, so only one preview exists at a time. framesize
        /// becomes the borderFactor, and borderWrapper is fixed at 1.
        /// </summary>
        public void PreviewPhotoFrame(ItemImageComp itemImg, string frameid, float framesize = DEFAULT_FRAMESIZE)
        {
            pfJsonData data = pfManager.GetPFJsonDataByid(frameid);
            if (data != null)
            {
                if (itemImg != null)
                {
                    if (itemImg.itemDataImage.Frameid == frameid)
                        return;
                    IPhotoFrameItem preFrame = itemImg.previewframe;
                    if (preFrame != null)
                    {
                        preFrame.DeleteComponent();
                    }
                    SetPreviewMode(itemImg, true);
                    // transformModel needs a direct child named "frame_preview" for this lookup to
                    // find anything.
                    Transform frame = itemImg.transformModel.Find("frame_preview");
                    IPhotoFrameItem item = pfManager.pfFactory.Create(frame.gameObject, data.framedata, framesize, 1f);
                    itemImg.SetPreviewFrame(item);
                }
            }
        }


        /// <summary>
        /// Returns null when itemImg is null or frameid is unknown. Without forcePerform, asking
        /// for the frame the item already has returns the existing frame untouched. forcePerform
        /// rebuilds it, for example to apply a new framesize.
        /// </summary>
        public IPhotoFrameItem PerformPhotoFrame(ItemImageComp itemImg, string frameid, float framesize = DEFAULT_FRAMESIZE, bool forcePerform = false)
        {
            IPhotoFrameItem item = null;
            //do not replace by fileexit 
            pfJsonData data = pfManager.GetPFJsonDataByid(frameid);
            if (itemImg != null && data != null)
            {
                if (!forcePerform)
                {
                    if (itemImg.itemDataImage.Frameid == frameid)
                        return itemImg.frame;
                }

                IPhotoFrameItem pfItem = itemImg.frame;

                if (pfItem != null)
                {
                    pfItem.DeleteComponent();
                }
                // Searched with FindDeepChild rather than a direct-child Find. It is reactivated
                // because SetPreviewMode hides it while a preview is shown.
                Transform frame = itemImg.transformModel.FindDeepChild("frame", true);
                frame.gameObject.SetActive(true);
                item = pfManager.pfFactory.Create(frame.gameObject, data.framedata, framesize, 1f);
                itemImg.SetFrame(item);
                itemImg.SetFrameID(frameid);
                itemImg.SetFrameSize(framesize);
                Transform trans = frame.transform;
                if (trans != null)
                {
                    trans.gameObject.layer = itemImg.Root.layer;
                    trans.gameObject.tag = itemImg.Root.tag;

                    // Passing true includes inactive descendants and trans itself, so every part
                    // built under the frame takes the root's layer and tag and is culled with the
                    // image.
                    Transform[] transforms = trans.GetComponentsInChildren<Transform>(true);
                    for (int i = 0; i < transforms.Length; i++)
                    {
                        if (transforms[i] != null)
                        {
                            transforms[i].gameObject.layer = itemImg.Root.layer;
                            transforms[i].gameObject.tag = itemImg.Root.tag;
                        }
                    }
                }
                //複寫
                #region
                if (onCreateFrame != null)
                {
                    onCreateFrame(itemImg, item, frame);
                }
                #endregion
                //複寫
            }
            return item;
        }

        /// <summary>
        /// Same steps as PerformPhotoFrame for a math item, except that "frame" must be a direct
        /// child of transformModel and no layer or tag is copied.
        /// </summary>
        public IPhotoFrameItem PerformMathFrame(ItemMathComp itemMath, string frameid, float framesize = DEFAULT_FRAMESIZE, bool forcePerform = false)
        {
            IPhotoFrameItem item = null;
            //do not replace by fileexit 
            pfJsonData data = pfManager.GetPFJsonDataByid(frameid);
            if (itemMath != null && data != null)
            {
                if (!forcePerform)
                {
                    if (itemMath.itemDataMath.Frameid == frameid)
                        return itemMath.frame;
                }

                IPhotoFrameItem pfItem = itemMath.frame;

                if (pfItem != null)
                {
                    pfItem.DeleteComponent();
                }
                Transform frame = itemMath.transformModel.Find("frame");
                frame.gameObject.SetActive(true);
                item = pfManager.pfFactory.Create(frame.gameObject, data.framedata, framesize, 1f);
                itemMath.SetFrame(item);
                itemMath.SetFrameID(frameid);
                itemMath.SetFrameSize(framesize);

                //複寫
                #region
                if (onCreateMathFrame != null)
                {
                    onCreateMathFrame(itemMath, item, frame);
                }
                #endregion
                //複寫
            }
            return item;
        }
        #endregion
    }
}
