/*
 * Inserts local image files as image items into the open presentation file and handles what
 * happens when those images later report problems. Insert(string) may first downscale a very large
 * image to a temporary copy. It then records a resource spot for the current file and page, caches
 * the file, and passes each cached entry to Insert(ItemDataImage, ...), which adds, positions,
 * sizes and snapshots the item. Init hooks static ItemImageComp events. Oversized images are
 * gathered in _insertImages until the user picks compress, original or cancel. Failed loads show
 * an alert and remove the item one frame later, and shown images trigger a page snapshot one frame
 * later. Release drops the handlers and pending images held by the instance.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Common;
using Autofac;
using ND3DPPTCommon;
using GalroRo;
using UnityEngine;
using UnityEngine.UI;
using _3DPPT_IMAGE;
using BasicOperation;
using SylaTec;
using PriviZo.DataProvider.BaseData;
using PriviZo.PPTFile;
using PriviZo.PPTPage;
using PriviZo.PPTSceneModule;
using GarreLor;

namespace EltaTix
{
    /// <summary>
    /// 被插入图片
    /// </summary>
    [Register(Singleton = true)]
    internal sealed class InsertItemImage : IInsertItem
    {
        /// <summary>
        /// Raised at the end of the cache callback with true when the cache step returned no error
        /// message, even when no item was inserted; it is not raised when Insert(string) rejects
        /// its input up front.
        /// </summary>
        public UnityEngine.Events.UnityAction<bool> onCreateImageFinishEvent;
        public List<UnityEngine.Events.UnityAction<bool>> onConfirmInsertImage = new List<UnityEngine.Events.UnityAction<bool>>();
        /// <summary>
        /// Images that reported OnImageOutofsize and still wait for the user's choice; because the
        /// list is shared, whichever dialog button is pressed first acts on every image gathered so
        /// far.
        /// </summary>
        List<ItemImageComp> _insertImages = new List<ItemImageComp>();//需要调整资源的图片  

        public void Init()
        {
            // Each handler is removed before it is added, so calling Init more than once on this
            // singleton still leaves exactly one subscription per event.
            ItemImageComp.OnImageOutofsize -= OnImageOutofsize;
            ItemImageComp.OnImageOutofsize += OnImageOutofsize;

            ItemImageComp.OnLoadImageFailed -= LoadImageFailed;
            ItemImageComp.OnLoadImageFailed += LoadImageFailed;

            ItemImageComp.OnShow -= SnapshotImage;
            ItemImageComp.OnShow += SnapshotImage;
        }

        public bool IsValid(string resPath)
        {
			// On Windows the image loader decides whether the path can be loaded; every other
			// platform accepts any path at this stage.
			if (PlatformUtility.IsWindows)
			{
				return _3DPPT_IMAGE.ImageLoader.Instance.CanLoad(resPath);
			}

			return true;
        }

        public void Insert(string resPath, Action<int, BaseInstance> callback = null)
        {
            // Needs a non-empty path and a current file; the on-disk existence check is skipped on
            // mobile platforms. If any check fails, nothing is inserted and no event fires.
            if (!string.IsNullOrEmpty(resPath) && (System.IO.File.Exists(resPath) || UnityEngine.Application.isMobilePlatform) && FileManager.Instance.CurrentFile != null)
            {
                // Returns either the same path or a temporary downscaled copy when a side exceeds
                // 8192 pixels; the returned path is what gets cached.
                resPath = CheckImageSize(resPath);

                string resspotGuid = System.Guid.NewGuid().ToString();
                // The spot pins the file and page that are current now, so the asynchronous cache
                // callback inserts into that page rather than whatever page is current when it
                // runs.
                ResFactorySync.Instance.AddResSpot(resspotGuid, new List<string>() { resPath }, FileManager.Instance.CurrentFile, FileManager.Instance.CurrentFile.CurrentPage);

                ResFactory.Instance.SaveLocalResourceToCache(resPath, (Dictionary<string, string> dicRes, string errMsg) =>
                {
                    // The spot is read and then cleared; if the lookup returns null, no items are
                    // added but the finish event below still fires.
                    ResSpot resSpot = ResFactorySync.Instance.GetResSpot(resspotGuid);
                    ResFactorySync.Instance.ClearResSpot(resspotGuid);
                    if (resSpot != null)
                    {
                        // Each entry maps a resource key, stored as ResFile, to a cached absolute
                        // path; entries with an empty path, or with a missing file off mobile, are
                        // skipped.
                        foreach (var key in dicRes.Keys)
                        {
                            if (!string.IsNullOrEmpty(dicRes[key]) && (File.Exists(dicRes[key]) || Application.isMobilePlatform))
                            {
                                ItemDataImage imageData = new ItemDataImage();
                                imageData.AbsolutePath = dicRes[key];
                                imageData.LocalPosition = Vector3.zero;
                                imageData.LocalRotation = Vector3.zero;
                                imageData.LocalScale = Vector3.one;
                                // A fixed 400 by 400 starting size; the second Insert then resizes
                                // the item from the image's real dimensions relative to the page.
                                imageData.Height = 400;
                                imageData.Width = 400;
                                imageData.Frameid = string.Empty;
                                imageData.ResFile = key;

                                Insert(imageData, resSpot, callback);
                            }
                        }
                    }
                    onCreateImageFinishEvent?.Invoke(string.IsNullOrEmpty(errMsg));
                });
            }
        }

        /// <summary>
        /// Adds the component to the spot's page first, then positions it against that page's
        /// items, then sizes it. The callback gets 1 and the component only after sizing. A page
        /// snapshot is scheduled 0.2 seconds later, and OnAddItem records the addition last.
        /// </summary>
        public void Insert(ItemDataImage data, ResSpot resSpot, Action<int, BaseInstance> callback = null)
        {
            ItemImageComp imageComp = new ItemImageComp(data);
            imageComp.Data = data;
            FileManager.Instance.AddItem(resSpot.File, resSpot.Page, imageComp);
            ItemHelper.AdaptionPosition(imageComp, resSpot.Page.ListItems);
            AdaptationImageSizeByPage(imageComp, resSpot.Page);
            callback?.Invoke(1, imageComp);
            SnapshotHelper.SnapshotPageDelay(resSpot.Page, 0.2f);
            DependencyInjection.Container.Resolve<ArtificialOperationItem>().OnAddItem(resSpot.File, resSpot.Page, imageComp);
        }

        /// <summary>
        /// Size source in order: the loaded texture, then for .gif files System.Drawing, otherwise
        /// ImageLoader's reported size. Any exception is swallowed and leaves the item at its
        /// current size.
        /// </summary>
        private void AdaptationImageSize(ItemImageComp itemImage)
        {
            try
            {
                if (itemImage.Root != null)
                {
                    RawImage image = itemImage.Root.GetComponent<RawImage>();
                    if (image != null)
                    {
                        float width = 0;
                        float height = 0;
                        if (image.texture != null)
                        {
                            width = image.texture.width;
                            height = image.texture.height;
                        }
                        else
                        {
                            if (Path.GetExtension(itemImage.ImageFile).ToLower() == ".gif")
                            {
                                System.Drawing.Image img = System.Drawing.Image.FromFile(itemImage.ImageFile);
                                if (img!= null)
                                {
                                    width = img.Width;
                                    height = img.Height;
                                    img.Dispose();
                                }
                            }
                            else
                            {
                                Vector2 size = ImageLoader.Instance.GetImageSize(itemImage.ImageFile);
                                width = size.x;
                                height = size.y;
                            }
                        }

                        // The measured pixel size goes to ItemHelper.AdaptionSize; if neither
                        // source produced a size, zeros are passed.
                        ItemHelper.AdaptionSize(itemImage, new Vector2(width, height), null);
                    }
                }
            }
            catch (System.Exception)
            {

            }
        }

        /// <summary>
        /// 根据当前page自适应图片大小
        /// </summary>
        private void AdaptationImageSizeByPage(ItemImageComp itemImage, PageInstance page)
        {
            // Does nothing if the item has no Root or no RawImage. Exceptions are swallowed, so
            // insertion goes on with the 400 by 400 data size.
            try
            {
                if (itemImage.Root != null)
                {
                    RawImage image = itemImage.Root.GetComponent<RawImage>();
                    if (image != null)
                    {
                        float width = 0;
                        float height = 0;
                        // The texture may not be loaded yet; in that case the size comes from the
                        // file through ImageLoader.
                        if (image.texture != null)
                        {
                            width = image.texture.width;
                            height = image.texture.height;
                        }
                        else
                        {
                            Vector2 size = ImageLoader.Instance.GetImageSize(itemImage.ImageFile);
                            width = size.x;
                            height = size.y;
                        }

                        // The page is passed along so the size is fitted relative to it rather
                        // than taken as raw pixels.
                        ItemHelper.AdaptionSizeByPage(itemImage, page, new Vector2(width, height));
                    }
                }
            }
            catch (System.Exception)
            {

            }
        }

        /// <summary>
        /// 限制图片大小
        /// </summary>
        private string CheckImageSize(string imagePath)
        {
            // The original path comes back unchanged when the file is missing, both sides are
            // within 8192, decoding throws (caught below), or the target size computes to zero.
            string newImagePath = imagePath;
            if (!string.IsNullOrEmpty(imagePath) && File.Exists(imagePath))
            {
                try
                {
                    using (var img = System.Drawing.Image.FromFile(imagePath))
                    {
                        // Example: a 10000 by 5000 image exceeds the limit, and FixMaxRatio yields
                        // 8192 by 4096.
                        int MaxSize = 8192;
                        if (img != null && (img.Width > MaxSize || img.Height > MaxSize))
                        {
                            int targetWidth = 0;
                            int targetHeight = 0;
                            string fileExt = Path.GetExtension(imagePath);
                            FixMaxRatio(MaxSize, img.Width, img.Height, ref targetWidth, ref targetHeight);
                            if (targetWidth > 0 && targetHeight > 0)
                            {

                                // The source is redrawn at the target size into a new bitmap using
                                // default quality settings.
                                System.Drawing.Image newImage = new System.Drawing.Bitmap(targetWidth, targetHeight);
                                using (System.Drawing.Graphics g = System.Drawing.Graphics.FromImage(newImage))
                                {
                                    g.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.Default;
                                    g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.Default;
                                    g.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.Default;
                                    g.CompositingQuality = System.Drawing.Drawing2D.CompositingQuality.Default;
                                    g.PixelOffsetMode = System.Drawing.Drawing2D.PixelOffsetMode.Default;
                                    g.DrawImage(img, new System.Drawing.Rectangle(0, 0, targetWidth, targetHeight), new System.Drawing.Rectangle(0, 0, img.Width, img.Height), System.Drawing.GraphicsUnit.Pixel);
                                    g.Dispose();
                                }

                                // The copy gets a new GUID name in the temp directory and keeps
                                // the original extension.
                                string tempImagePath = System.IO.Path.Combine(SelvaNor.Instance.TempDirectory, System.Guid.NewGuid().ToString() + fileExt);
                                newImage.Save(tempImagePath);
                                newImage.Dispose();

                                newImagePath = tempImagePath;
                            }
                        }
                    }
                }
                catch
                {

                }
            }

            return newImagePath;
        }

        /// <summary>
        /// Fits a size within maxSize while keeping the aspect ratio, using integer math that
        /// truncates. For 10000 by 3000, width becomes 8192 and height 8192*3000/10000 = 2457. For
        /// 3000 by 9000, height becomes 8192 and width 2730. A very thin source such as 9000 by 1
        /// gives a height of 0, and CheckImageSize then keeps the original.
        /// </summary>
        private void FixMaxRatio(int maxSize, int sourceWidth, int sourceHeight, ref int targetWidth, ref int targetHeight)
        {
            if (sourceWidth > maxSize && sourceHeight <= maxSize)
            {
                targetWidth = maxSize;
                targetHeight = targetWidth * sourceHeight / sourceWidth;
            }
            else if (sourceHeight > maxSize && sourceWidth <= maxSize)
            {
                targetHeight = maxSize;
                targetWidth = targetHeight * sourceWidth / sourceHeight;
            }
            else if (sourceHeight > maxSize && sourceWidth > maxSize)
            {
                // When both sides exceed, the longer side is scaled to maxSize, and the recursion
                // then falls into the last branch. For 12000 by 9000, height becomes
                // 8192*9000/12000 = 6144, so the result is 8192 by 6144. The shorter side is
                // computed before the longer side is overwritten, because it needs the original
                // value.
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
                FixMaxRatio(maxSize, sourceWidth, sourceHeight, ref targetWidth, ref targetHeight);
            }
            else
            {
                targetWidth = sourceWidth;
                targetHeight = sourceHeight;
            }
        }

        /// <summary>
        /// Out-of-memory failures get their own message and all other errors a generic one. The
        /// failed item is then removed one frame later through WaitToRemoveItem, not within this
        /// event call.
        /// </summary>
        private void LoadImageFailed(ItemImageComp image, ErrorType arg0)
        {
            if (arg0 == ErrorType.OutOfMemory)
            {
                DlgAlertBox.Show(DlgAlertBox.AlertType.Yes, MultiLanguageDef.COMMON_NOTIFY, MultiLanguageDef.Load_Res_Error_Memory);
            }
            else
            {
                DlgAlertBox.Show(DlgAlertBox.AlertType.Yes, MultiLanguageDef.COMMON_NOTIFY, MultiLanguageDef.Load_Res_Error);
            }
            Task.CreateTask(WaitToRemoveItem(image));

        }

        /// <summary>
        /// Editor object selection stays disabled while the dialog is open. Every exit re-enables
        /// it and clears the pending list: the button and the close action both do so.
        /// </summary>
        private void OnImageOutofsize(ItemImageComp image)
        {
            if (image == null) return;

            EditorObjectSelection.Instance.SetEnabled(false);

            if (!_insertImages.Contains(image))
            {
                _insertImages.Add(image);
            }

            string text = MultiLanguageDef.Image_CommonSizeLimitOptimize;

            // Buttons left to right are compress, insert original and cancel; the actions below
            // follow the same order.
            var customParam = new DlgAlertBox.CustomParam
            {
                buttonArr = new[] { DlgAlertBox.ButtonType.Left, DlgAlertBox.ButtonType.Center, DlgAlertBox.ButtonType.Right },
                buttonTextArr = new[] { MultiLanguageDef.Image_InsertCompress, MultiLanguageDef.Image_InsertOriginal, MultiLanguageDef.Common_Cancel },
                buttonClickActionArr = new Action[] {
                    ()=>{
                        
                        EditorObjectSelection.Instance.SetEnabled(true);
                        List<BaseInstance> instances = new List<BaseInstance>();
                        for (int i = 0; i < _insertImages.Count; i++)
                        {
                            // ContinueCreate(true) finishes the image compressed, and
                            // ContinueCreate(false) in the next action keeps the original. Both
                            // then select all of the pending images.
                            _insertImages[i].ContinueCreate(true);
                            instances.Add(_insertImages[i]);
                        }
                        DependencyInjection.Container.Resolve<ItemSelection>().Select(instances);
                        _insertImages.Clear();
                    },
                    ()=>{

                        EditorObjectSelection.Instance.SetEnabled(true);
                        List<BaseInstance> instances = new List<BaseInstance>();
                        for (int i = 0; i < _insertImages.Count; i++)
                        {
                            _insertImages[i].ContinueCreate(false);
                            instances.Add(_insertImages[i]);
                        }
                        DependencyInjection.Container.Resolve<ItemSelection>().Select(instances);
                        _insertImages.Clear();
                    },
                    ()=>{

                        EditorObjectSelection.Instance.SetEnabled(true);
                        for (int i = 0; i < _insertImages.Count; i++)
                        {
                            // Cancel removes every pending image from its page; the close button
                            // below does the same.
                            RemoveItem(_insertImages[i]);
                        }
                        _insertImages.Clear();

                    }
                },
                centerText = text,
                OnCloseButtonClickAction = () => {
                    EditorObjectSelection.Instance.SetEnabled(true);
                    for (int i = 0; i < _insertImages.Count; i++)
                    {
                        RemoveItem(_insertImages[i]);
                    }
                    _insertImages.Clear();
                },
                titleText = MultiLanguageDef.COMMON_NOTIFY
            };

            DlgAlertBox.CustomShow(customParam);
        }

        private System.Collections.IEnumerator WaitToRemoveItem(ItemImageComp image)
        {
            // Yields one frame before removal.
            yield return null;

            RemoveItem(image);
        }

        /// <summary>
        /// Finds the file and page that own the item. It records the deletion through OnDeleteItem
        /// and then removes the item; if no owning file or page is found, nothing happens.
        /// </summary>
        private void RemoveItem(ItemImageComp image)
        {
            if (image != null)
            {
                var tmpfile = FileManager.Instance.GetFileByItem(image);
                if (tmpfile != null)
                {
                    var tmppage = tmpfile.GetPageByItem(image);
                    if (tmppage != null)
                    {
                        DependencyInjection.Container.Resolve<ArtificialOperationItem>().OnDeleteItem(tmpfile, tmppage, image);
                        FileManager.Instance.RemoveItem(tmpfile, tmppage, image);
                    }
                }
            }
        }

        /// <summary>
        /// Finds the page holding the shown image and snapshots it one frame later; it returns
        /// quietly if the image, its file or its page is not found.
        /// </summary>
        private void SnapshotImage(ItemImageComp image)
        {
            if (image == null)
            {
                return;
            }

            FileInstance fileByItem = FileManager.Instance.GetFileByItem(image);
            if (fileByItem == null)
            {
                return;
            }

            PageInstance pageByItem = fileByItem.GetPageByItem(image);
            if (pageByItem == null)
            {
                return;
            }

            Task.CreateTask(this.DoSnapshotDelayFrame(pageByItem));
        }
        private System.Collections.IEnumerator DoSnapshotDelayFrame(PageInstance page)
        {
            // Waits one frame before taking the snapshot.
            yield return null;

            SylaTec.SnapshotHelper.SnapshotPage(page);
        }

        /// <summary>
        /// Drops the finish handler, the confirm handlers and pending images; the static
        /// ItemImageComp subscriptions made in Init stay in place.
        /// </summary>
        internal void Release()
        {
            onCreateImageFinishEvent = null;
            onConfirmInsertImage.Clear();
            _insertImages.Clear();
        }
    }
}
