/*
 * Places formula images as math items on presentation pages, and replaces the image and formula of
 * selected math items. Both InsertMath and ReflushMathItem first shrink images over 8192 pixels on
 * a side into a temp copy. They record a resource spot under a fresh GUID that captures the
 * current file and page, then ask ResFactory to cache the file. The work continues in the cache
 * callback. There InsertMath builds an ItemDataMath for each cached file and passes it to Insert,
 * while ReflushMathItem rewrites every selected math item and records one combined undo step. Both
 * then raise onCreateImageFinishEvent with whether caching reported no error.
 */
using System;
using System.Collections.Generic;
using System.IO;
using _3DPPT_IMAGE;
using ND3DPPTCommon;
using GalroRo;
using SylaTec;
using EltaTix.UndoRedoOperations;
using Autofac;
using UnityEngine;
using UnityEngine.UI;
using PriviZo.DataProvider.BaseData;
using GarreLor;
using PriviZo.UndoRedo;
using SylaTec.UndoRedoOperations;
using UnityEngine.Events;

namespace EltaTix
{
    /// <summary>
    /// The attribute asks the dependency container for a single shared instance, so the event
    /// fields below are shared by every caller that resolves it.
    /// </summary>
    [Autofac.RegisterAttribute(Singleton = true)]
    sealed class InsertItemMath : IInsertItem
    {
        /// <summary>
        /// Raised at the end of each InsertMath or ReflushMathItem cache callback; the argument is
        /// true when the cache step returned an empty error message.
        /// </summary>
        public UnityAction<bool> onCreateImageFinishEvent;
        /// <summary>
        /// 当执行reflashMathItem后，这个suo返回刷新后的mathcomp
        /// </summary>
        public UnityAction<BaseInstance> OnRefreshMathDataCompleted;

        public bool IsValid(string resPath)
        {
            return ImageLoader.Instance.CanLoad(resPath);
        }

        public void InsertMath(string resPath, string formula = "", Action<int, BaseInstance> callback = null)
        {
            if (!string.IsNullOrEmpty(resPath) && File.Exists(resPath))
            {
                if (FileManager.Instance.CurrentFile != null)
                {
                    resPath = this.CheckImageSize(resPath);

                    // The GUID keys the spot that remembers which file and page were current when
                    // the insert began; the callback reads it back and clears it.
                    string resspotGuid = Guid.NewGuid().ToString();
                    ResFactorySync.Instance.AddResSpot(resspotGuid, new List<String> { resPath },
                        FileManager.Instance.CurrentFile, FileManager.Instance.CurrentFile.CurrentPage);

                    // The callback receives a map from resource key to cached file path. Each key
                    // becomes the item's ResFile and its value the AbsolutePath.
                    ResFactory.Instance.SaveLocalResourceToCache(resPath, (Dictionary<string, string> dicRes, string errMsg) =>
                    {
                        var resSpot = ResFactorySync.Instance.GetResSpot(resspotGuid);
                        // Cleared right after it is read, so each spot is used by one callback
                        // only.
                        ResFactorySync.Instance.ClearResSpot(resspotGuid);
                        if (resSpot != null)
                        {
                            foreach (string key in dicRes.Keys)
                            {
                                // Entries whose cached path is empty or missing on disk are
                                // skipped, so one call can add zero, one or several items.
                                if (!string.IsNullOrEmpty(dicRes[key]) && File.Exists(dicRes[key]))
                                {
                                    ItemDataMath data = new ItemDataMath();
                                    data.AbsolutePath = dicRes[key];
                                    data.LocalPosition = Vector3.zero;
                                    data.LocalRotation = Vector3.zero;
                                    data.LocalScale = Vector3.one;
                                    // A starting 400 by 400 box; Insert later resizes the item
                                    // from the real image size.
                                    data.Height = 400F;
                                    data.Width = 400F;
                                    data.Frameid = string.Empty;
                                    data.ResFile = key;
                                    data.Formula = formula;

                                    // Uses the page stored in the spot, not the page current when
                                    // the callback runs, so the item lands on the page that was
                                    // active when InsertMath was called.
                                    Insert(data,resSpot,callback);
                                }
                            }

                        }
                        if (this.onCreateImageFinishEvent != null)
                        {
                            this.onCreateImageFinishEvent(string.IsNullOrEmpty(errMsg));
                        }
                    });
                }
            }
        }

        public void Insert(ItemDataMath data, SylaTec.ResSpot resSpot, Action<int, BaseInstance> callback = null)
        {
            ItemMathComp itemImage = new ItemMathComp(data);
            itemImage.Data = data;
            // The item is added to the page before the position and size steps below, so the
            // page's ListItems already include it when AdaptionPosition runs.
            FileManager.Instance.AddItem(resSpot.File, resSpot.Page, itemImage);
            //自适应位置
            ItemHelper.AdaptionPosition(itemImage, resSpot.Page.ListItems);

            AdaptationImageSizeByPage(itemImage, resSpot.Page);
            //完成
            if (callback != null)
            {
                // The caller gets the item after it has been placed and sized.
                callback(1, itemImage);
            }
            SnapshotHelper.SnapshotPageDelay(resSpot.Page, .2f);
            // Notifies ArtificialOperationItem of the addition after the snapshot has been
            // scheduled.
            DependencyInjection.Container.Resolve<ArtificialOperationItem>().OnAddItem(resSpot.File, resSpot.Page, itemImage);
        }

        //把单个图元约束到单页大小和未约束单页大小的一半之间
        private void AdaptationImageSizeByPage(ItemMathComp itemImage, PriviZo.PPTPage.PageInstance page)
        {
            if (itemImage.Root != null)
            {
                // Items whose root has no RawImage, or that have no root, keep the size set from
                // the data.
                RawImage rawImage = itemImage.Root.GetComponent<RawImage>();
                if (rawImage != null)
                {
                    float imageWidth = 0;
                    float imageHeight = 0;
                    // The size comes from the loaded texture when there is one. Otherwise GIF
                    // files are measured through System.Drawing, and other files through
                    // ImageLoader.GetImageSize.
                    if (rawImage.texture != null)
                    {
                        imageWidth = rawImage.texture.width;
                        imageHeight = rawImage.texture.height;
                    }
                    else
                    {
                        if (Path.GetExtension(itemImage.ImageFile).ToLower() == ".gif")
                        {
                            System.Drawing.Image gifImage = System.Drawing.Image.FromFile(itemImage.ImageFile);
                            if (gifImage != null)
                            {
                                imageWidth = gifImage.Width;
                                imageHeight = gifImage.Height;
                                gifImage.Dispose();
                            }
                        }
                        else
                        {
                            Vector2 tmpSize = ImageLoader.Instance.GetImageSize(itemImage.ImageFile);
                            imageWidth = tmpSize.x;
                            imageHeight = tmpSize.y;
                        }
                    }
                    // Gives the image's pixel size, with 0.6f, to ItemHelper, which sets the
                    // item's size for the page.
                    ItemHelper.AdaptionSizeByPage(itemImage, page, new Vector2(imageWidth, imageHeight), 0.6f);
                }
            }
        }

        /// <summary>
        /// 检测图片尺寸
        /// </summary>
        /// <param name="imagePath"></param>
        /// <returns></returns>
        private string CheckImageSize(string imagePath)
        {
            // Returns the input path unchanged when the file is missing, fits within the limit, or
            // any step below throws; the catch discards every exception.
            string result = imagePath;
            if (!string.IsNullOrEmpty(imagePath) && File.Exists(imagePath))
            {
                try
                {
                    using (System.Drawing.Image sourceImage = System.Drawing.Image.FromFile(imagePath))
                    {
                        // Either side above 8192 pixels triggers a rescale. An image of exactly
                        // 8192 on both sides keeps its path.
                        int targetMax = 8192;
                        if (sourceImage != null && (sourceImage.Width > targetMax || sourceImage.Height > targetMax))
                        {
                            //超限了，需要缩放
                            int targetWidth = 0;
                            int targetHeight = 0;
                            string extension = Path.GetExtension(imagePath);
                            this.FixMaxRatio(targetMax, sourceImage.Width, sourceImage.Height, ref targetWidth, ref targetHeight);

                            // A zero result from FixMaxRatio skips the rescale and returns the
                            // original path.
                            if (targetWidth > 0 && targetHeight > 0)
                            {
                                System.Drawing.Image targetImage = new System.Drawing.Bitmap(targetWidth, targetHeight);

                                using (System.Drawing.Graphics g = System.Drawing.Graphics.FromImage(targetImage))
                                {
                                    g.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.Default;
                                    g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.Default;
                                    g.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.Default;
                                    g.CompositingQuality = System.Drawing.Drawing2D.CompositingQuality.Default;
                                    g.PixelOffsetMode = System.Drawing.Drawing2D.PixelOffsetMode.Default;

                                    // Draws the whole source rectangle into the smaller target
                                    // bitmap, scaling it down in one pass.
                                    g.DrawImage(sourceImage, new System.Drawing.Rectangle(0, 0, targetWidth, targetHeight),
                                        new System.Drawing.Rectangle(0, 0, sourceImage.Width, sourceImage.Height),
                                        System.Drawing.GraphicsUnit.Pixel);
                                    g.Dispose();
                                }
                                //保存到临时目录
                                string tempPath = Path.Combine(SelvaNor.Instance.TempDirectory,
                                    Guid.NewGuid().ToString() + extension);
                                targetImage.Save(tempPath);
                                targetImage.Dispose();
                                result = tempPath;
                            }
                        }
                    }
                }
                catch
                {

                }
            }
            return result;
        }

        /// <summary>
        /// 保持长宽比例缩放到制定尺寸
        /// </summary>
        /// <param name="maxSize"></param>
        /// <param name="sourceWidth"></param>
        /// <param name="sourceHeight"></param>
        /// <param name="targetWidth"></param>
        /// <param name="targetHeight"></param>
        private void FixMaxRatio(int maxSize, int sourceWidth, int sourceHeight, ref int targetWidth, ref int targetHeight)
        {
            // Width alone over the limit: width becomes maxSize and height shrinks by the same
            // ratio. Example: 10000 by 5000 with max 8192 gives 8192 by 8192*5000/10000 = 4096.
            if (sourceWidth > maxSize && sourceHeight <= maxSize)
            {
                //按宽度缩放
                targetWidth = maxSize;
                targetHeight = targetWidth * sourceHeight / sourceWidth;
            }
            else if (sourceHeight > maxSize && sourceWidth <= maxSize)
            {
                //按高度缩放
                targetHeight = maxSize;
                targetWidth = targetHeight * sourceWidth / sourceHeight;
            }
            else if (sourceHeight > maxSize && sourceWidth > maxSize)
            {
                // Both sides over: the longer side is set to maxSize and the shorter scaled, then
                // the method calls itself. Example: 12000 by 10000 becomes 8192 by 81920000/12000
                // = 6826 in integer division, and the recursive call then returns those values
                // unchanged through the last branch.
                if (sourceHeight > sourceWidth)
                {
                    sourceWidth = maxSize * sourceWidth / sourceHeight;
                    sourceHeight = maxSize;
                }
                else
                {
                    sourceHeight = maxSize * sourceHeight / sourceWidth;
                    sourceWidth = maxSize;
                }
                this.FixMaxRatio(maxSize, sourceWidth, sourceHeight, ref targetWidth, ref targetHeight);
            }
            else
            {
                // Both sides within the limit: the size is returned as given.
                targetWidth = sourceWidth;
                targetHeight = sourceHeight;
            }
        }

        public void Insert(string resPath, Action<int, BaseInstance> callback = null)
        {

        }

        /// <summary>
        /// 判断选中图元内有无公式图元
        /// </summary>
        /// <returns></returns>
        public bool IsExistSelectItem()
        {
            // True as soon as any selected item is a math item; false when the selection service
            // or list is null, or when no file or current page is open.
            bool result = false;
            var selectionManager = DependencyInjection.Container.Resolve<SylaTec.ItemSelection>();
            if (selectionManager == null) return result;
            var selectitem = selectionManager.GetSelectedItems();
            if (selectitem == null) return result;
            int count = selectitem.Count;

            for (int i = 0; i < count; i++)
            {
                if (FileManager.Instance.CurrentFile != null && FileManager.Instance.CurrentFile.CurrentPage != null)
                {
                    var instance = selectitem[i];
                    if (instance is ItemMathComp)
                        result = true;
                }
            }
            return result;
        }

        /// <summary>
        /// 更新选中Math图元
        /// </summary>
        /// <param name="resPath"></param>
        public void ReflushMathItem(string resPath, string formula = "")
        {
            if (!string.IsNullOrEmpty(resPath) && File.Exists(resPath))
            {
                if (FileManager.Instance.CurrentFile != null)
                {
                    // From here the flow matches InsertMath, up to the point where the callback
                    // receives the cached files.
                    resPath = this.CheckImageSize(resPath);

                    string resspotGuid = Guid.NewGuid().ToString();
                    ResFactorySync.Instance.AddResSpot(resspotGuid, new List<String> { resPath },
                        FileManager.Instance.CurrentFile, FileManager.Instance.CurrentFile.CurrentPage);

                    ResFactory.Instance.SaveLocalResourceToCache(resPath, (Dictionary<string, string> dicRes, string errMsg) =>
                    {
                        var resSpot = ResFactorySync.Instance.GetResSpot(resspotGuid);
                        ResFactorySync.Instance.ClearResSpot(resspotGuid);
                        if (resSpot != null)
                        {
                            foreach (string key in dicRes.Keys)
                            {
                                if (!string.IsNullOrEmpty(dicRes[key]) && File.Exists(dicRes[key]))
                                {
                                    // For each cached file, every selected math item is rewritten;
                                    // if several files come back, the last one processed is the
                                    // one the items end up showing.
                                    var selectitems = DependencyInjection.Container.Resolve<SylaTec.ItemSelection>().GetSelectedItems();
                                    // This return leaves the whole callback, so
                                    // onCreateImageFinishEvent is not raised when the selection
                                    // list is null.
                                    if (selectitems == null) return;
                                    int count = selectitems.Count;
                                    for (int i = 0; i < count; i++)
                                    {
                                        if (FileManager.Instance.CurrentFile != null && FileManager.Instance.CurrentFile.CurrentPage != null)
                                        {
                                            var instance = selectitems[i];
                                            if (instance is ItemMathComp)
                                            {
                                                ItemMathComp comp = instance as ItemMathComp;
                                                // The cast gives the same data object the item
                                                // holds, so the old values must be copied out before
                                                // the fields are overwritten below.
                                                ItemDataMath itemImageData = (ItemDataMath)comp.Data;
                                                string oldResFile = itemImageData.ResFile;
                                                string oldPath = itemImageData.AbsolutePath;
                                                string oldFormula = itemImageData.Formula;
                                                Vector3 oldPos = itemImageData.LocalPosition;
                                                Vector3 oldRot = itemImageData.LocalRotation;
                                                Vector3 oldSca = itemImageData.LocalScale;
                                                float oldWidth = itemImageData.Width;
                                                float oldHeight = itemImageData.Height;

                                                itemImageData.AbsolutePath = dicRes[key];
                                                itemImageData.Formula = formula;
                                                itemImageData.ResFile = key;
                                                comp.Data = itemImageData;
                                                // The item's data and its itemDataMath field are
                                                // both pointed at the updated object before
                                                // ReflushMath runs.
                                                comp.itemDataMath = itemImageData;

                                                comp.ReflushMath();

                                                //自适应位置
                                                ItemHelper.AdaptionPosition(comp, FileManager.Instance.CurrentFile.CurrentPage.ListItems);
                                                //把单个图元约束到单页大小和未约束单页大小的一半之间
                                                AdaptationImageSizeByPage(comp, FileManager.Instance.CurrentFile.CurrentPage);

                                                // Subscribers receive the refreshed item after its
                                                // position and size have been adapted.
                                                if (OnRefreshMathDataCompleted != null)
                                                {
                                                    OnRefreshMathDataCompleted(instance);
                                                }

                                                SnapshotHelper.SnapshotPageDelay(FileManager.Instance.CurrentFile.CurrentPage, .2f);

                                                // Runs after the position and size steps, so the
                                                // undo record holds both the pre-edit values and the
                                                // adapted ones.
                                                UndoRedoMathItemModify(comp, oldResFile, oldPath, oldFormula, oldPos, oldRot, oldSca, oldWidth, oldHeight);
                                            }
                                        }
                                    }


                                }
                            }

                        }
                        if (this.onCreateImageFinishEvent != null)
                        {
                            this.onCreateImageFinishEvent(string.IsNullOrEmpty(errMsg));
                        }
                    });
                }
            }
        }

        private void UndoRedoMathItemModify(ItemMathComp newMathComp, string oldResFile, string oldPath,
            string oldFormula, Vector3 oldPos, Vector3 oldRot, Vector3 oldSca, float oldWidth, float oldHeight)
        {
            // New values are read from the item's current data, so they include the adapted
            // position, rotation, scale and size.
            ItemDataMath itemImageData = (ItemDataMath)newMathComp.Data;
            string newResFile = itemImageData.ResFile;
            string newPath = itemImageData.AbsolutePath;
            string newFormula = itemImageData.Formula;
            Vector3 newPos = itemImageData.LocalPosition;
            Vector3 newRot = itemImageData.LocalRotation;
            Vector3 newSca = itemImageData.LocalScale;
            float newWidth = itemImageData.Width;
            float newHeight = itemImageData.Height;

            List<UndoRedoOperation> operations = new List<UndoRedoOperation>();
            // One operation restores the resource file, path and formula; the other restores
            // transform and size on the current page.
            UndoRedoItemMathModify undoRedoItemMathModify = new UndoRedoItemMathModify(newMathComp, oldResFile, oldPath,
                newResFile, newPath, oldFormula, newFormula);
            UndoRedoItemModify undoRedoItemModify = new UndoRedoItemModify(FileManager.Instance.CurrentFile,
                FileManager.Instance.CurrentFile.CurrentPage, newMathComp, oldPos, oldRot, oldSca, oldWidth, oldHeight,
                newPos, newRot, newSca, newWidth, newHeight);
            operations.Add(undoRedoItemMathModify);
            operations.Add(undoRedoItemModify);
            // Both are wrapped as one entry, so a single undo reverts the image change and the
            // layout change together.
            UndoRedoMultiOperations undoRedoMultiOperations = new UndoRedoMultiOperations(operations);
            UndoRedoManager.Instance.AddOperation(undoRedoMultiOperations);
        }
    }
}
