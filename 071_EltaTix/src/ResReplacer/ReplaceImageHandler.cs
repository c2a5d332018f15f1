/*
 * Replaces the content of an image item held in ItemInstance in one of two ways: by pointing it at
 * a new image file, or by swapping it for a new video item on the current page. Both conversions
 * act only when ItemInstance is an image item and the new path names an existing file; otherwise
 * they return without calling the callback. ItemInstance is updated to the resulting item, so a
 * caller reusing one handler across items must set it again before each call.
 */
using _3DPPT_IMAGE;
using PriviZo.PPTSceneModule;
using PriviZo.MediaComponent;
using GalroRo;
using PriviZo.DataProvider.BaseData;
using System;
using System.Drawing;
using UnityEngine;

namespace EltaTix.ResReplacer
{
    /// <summary>
    /// 替换为图片的处理逻辑
    /// </summary>
    public class ReplaceImageHandler : IReplaceResHandler, IImageConverter,IVideoConverter
    {
        public BaseInstance ItemInstance { get; set; }

        /// <summary>
        /// 转换为图片
        /// </summary>
        /// <param name="param">转换参数</param>
        /// <param name="callback">回调</param>
        public void ConvertToImage(ConvertImageParam param, Action<BaseInstance> callback = null)
        {
            if (ItemInstance is ItemImageComp)
            {
                ItemImageComp itemImageComp = ItemInstance as ItemImageComp;
                if (!string.IsNullOrEmpty(param.resPath) && System.IO.File.Exists(param.resPath))
                {
                    if (itemImageComp != null)
                    {
                        // Deregister under the old ResFile before overwriting it, then register
                        // the new one, keeping the file manager's resource tracking in step.
                        FileManager.Instance.RemoveRes(itemImageComp, itemImageComp.Data.ResFile);
                        itemImageComp.Data.ResFile = param.resFile;
                        itemImageComp.Data.AbsolutePath = param.resPath;
                        FileManager.Instance.AddRes(itemImageComp, itemImageComp.Data.ResFile);
                        
                        // With isDefaultSize the item is resized to the picture's pixel
                        // dimensions, read through System.Drawing; the using block releases the
                        // file before the resize.
                        if (param.isDefaultSize)
                        {
                            float w = 0, h = 0;
                            using (System.Drawing.Image image = System.Drawing.Image.FromFile(param.resPath)) {
                                w = image.Width;
                                h = image.Height;
                            }

                            ItemHelper.AdaptionSize(itemImageComp, new Vector2(w, h), null);
                        }
                        itemImageComp.ReflushImage();
                        ItemInstance = itemImageComp;

                        if (callback != null)
                        {
                            callback(itemImageComp);
                        }
                    }
                }
            }
        }



        public void ConvertToVideo(ConvertVideoParam param, Action<BaseInstance> callback = null)
        {
            if (ItemInstance is ItemImageComp)
            {
                ItemImageComp itemImageComp = ItemInstance as ItemImageComp;
                if (!string.IsNullOrEmpty(param.resPath) && System.IO.File.Exists(param.resPath))
                {
                    // The image item is removed from the current page and a new video item is
                    // created at the same local position. The callback fires only when the player
                    // reports the movie loaded, after the item has been sized to the video's size.
                    var position = itemImageComp.Data.LocalPosition;
                    ItemDataVideo itemDataVideo = new ItemDataVideo();
                    itemDataVideo.LocalPosition = position;
                    itemDataVideo.ResFile = param.resFile;
                    itemDataVideo.AbsolutePath = param.resPath;
                    itemDataVideo.VideoPath = param.resPath;
                    FileManager.Instance.RemoveItem(FileManager.Instance.CurrentFile, FileManager.Instance.CurrentFile.CurrentPage, itemImageComp);
                    var newItem = new ItemVideo(itemDataVideo);
                    FileManager.Instance.AddItem(FileManager.Instance.CurrentFile, FileManager.Instance.CurrentFile.CurrentPage, newItem);

                    ItemInstance = newItem;

                    if (newItem != null && newItem.VideoPlayer != null)
                    {
                        Action loadMovieCompletedAct = null;
                        loadMovieCompletedAct = () =>
                        {
                            if (newItem != null && newItem.VideoPlayer != null)
                            {
                                ItemHelper.AdaptionSize(newItem, newItem.VideoPlayer.GetVideoSize(), null);
                                // The handler unsubscribes itself so it runs once per load. It is
                                // declared as null first so the lambda can refer to itself.
                                newItem.VideoPlayer.OnLoadMovieCompletedEvent -= loadMovieCompletedAct;
                                if (callback != null) {
                                    callback(newItem);
                                }
                            }
                        };
                        newItem.VideoPlayer.OnLoadMovieCompletedEvent += loadMovieCompletedAct;
                    } 
                }
            }
        }
    }
}
