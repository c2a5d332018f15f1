/*
 * Replaces the content of a video item held in ItemInstance in one of two ways: by turning it into
 * a new image item on the current page, or by pointing it at a different video file. Both
 * conversions act only when ItemInstance is a video item and the new path names an existing file;
 * otherwise no callback is made. ItemInstance ends up holding the resulting item.
 */
using _3DPPT_IMAGE;
using GalroRo;
using PriviZo.PPTSceneModule;
using PriviZo.MediaComponent;
using PriviZo.DataProvider.BaseData;
using System;
using System.Drawing;
using UnityEngine;

namespace EltaTix.ResReplacer
{
    /// <summary>
    /// 替换为视频的处理逻辑
    /// </summary>
    public class ReplaceVideoHandler : IReplaceResHandler, IImageConverter, IVideoConverter
    {
        public BaseInstance ItemInstance { get; set; }

        public void ConvertToImage(ConvertImageParam param, Action<BaseInstance> callback = null)
        {
            if (ItemInstance is ItemVideo)
            {
                ItemVideo itemVideo = ItemInstance as ItemVideo;
                if (!string.IsNullOrEmpty(param.resPath) && System.IO.File.Exists(param.resPath))
                {
                    var position = itemVideo.Data.LocalPosition;
                    ItemDataImage itemDataImage = new ItemDataImage();
                    itemDataImage.LocalPosition = position;
                    itemDataImage.ResFile = param.resFile;
                    itemDataImage.AbsolutePath = param.resPath;
                    // The video item is removed from the current page and replaced by a new image
                    // item at the same local position. The new item is always sized to the
                    // picture's pixel dimensions, read through System.Drawing.
                    FileManager.Instance.RemoveItem(FileManager.Instance.CurrentFile, FileManager.Instance.CurrentFile.CurrentPage, itemVideo);
                    var newItem = new ItemImageComp(itemDataImage);
                    FileManager.Instance.AddItem(FileManager.Instance.CurrentFile, FileManager.Instance.CurrentFile.CurrentPage, newItem);
                    ItemInstance = newItem;
                    float w = 0, h = 0;
                    using (System.Drawing.Image image = System.Drawing.Image.FromFile(param.resPath)) {
                        w = image.Width;
                        h = image.Height;
                    }
                    ItemHelper.AdaptionSize(newItem, new Vector2(w, h), null);

                    if (callback != null) {
                        callback(newItem);
                    }
                }
            }
        }

        public void ConvertToVideo(ConvertVideoParam param, Action<BaseInstance> callback = null)
        {
            if (ItemInstance is ItemVideo)
            {
                ItemVideo itemVideo = ItemInstance as ItemVideo;
                if (!string.IsNullOrEmpty(param.resPath) && System.IO.File.Exists(param.resPath))
                {
                    // Deregister under the old ResFile before overwriting it, then register the
                    // new one, so resource tracking follows the swap. VideoPath is updated
                    // alongside AbsolutePath before the resource is reloaded.
                    FileManager.Instance.RemoveRes(itemVideo, itemVideo.Data.ResFile);
                    itemVideo.Data.ResFile = param.resFile;
                    itemVideo.Data.AbsolutePath = param.resPath;
                    itemVideo.ItemVideoData.VideoPath = param.resPath;
                    FileManager.Instance.AddRes(itemVideo, itemVideo.Data.ResFile);
                    itemVideo.RefreshRes();
                    itemVideo.Stop();
                    ItemInstance = itemVideo;
                    // With isDefaultSize the size is reset only after the player reports the new
                    // movie loaded, and the callback waits for that. Without it the current size
                    // is kept and the callback fires at once. If the player is missing in the
                    // default case, no callback is made.
                    if (param.isDefaultSize)
                    {
                        if (itemVideo.VideoPlayer != null)
                        {
                            Action onLoadMovieCompletedAct = null;
                            onLoadMovieCompletedAct = () =>
                            {
                                if (itemVideo != null && itemVideo.VideoPlayer != null)
                                {
                                    itemVideo.ReSetSize();
                                    // Unsubscribing inside the handler makes it run once;
                                    // declaring the variable first lets the lambda reference
                                    // itself.
                                    itemVideo.VideoPlayer.OnLoadMovieCompletedEvent -= onLoadMovieCompletedAct;
                                    if (callback != null)
                                    {
                                        callback(itemVideo);
                                    }
                                }
                            };

                            itemVideo.VideoPlayer.OnLoadMovieCompletedEvent += onLoadMovieCompletedAct;
                        }

                    }
                    else
                    {
                        if (callback != null)
                        {
                            callback(itemVideo);
                        }
                    }
                }
            }
        }
    }
}
