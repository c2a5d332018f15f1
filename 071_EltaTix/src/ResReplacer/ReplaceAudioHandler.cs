/*
 * Swaps the sound file behind an existing audio item in place. The handler works on whatever item
 * is set in ItemInstance. ConvertToAudio acts only when that item is audio and the new path names
 * an existing file; otherwise it returns without calling the callback.
 */
using PriviZo.MediaComponent;
using GalroRo;
using PriviZo.DataProvider.BaseData;
using System;

namespace EltaTix.ResReplacer
{
    /// <summary>
    /// 替换为音频的处理逻辑
    /// </summary>
    public class ReplaceAudioHandler : IReplaceResHandler, IAudioConverter
    {
        public BaseInstance ItemInstance { get; set; }

        /// <summary>
        /// 转换为音频
        /// </summary>
        /// <param name="param">转换参数</param>
        /// <param name="callback">回调</param>
        public void ConvertToAudio(ConvertAudioParam param, Action<BaseInstance> callback = null)
        {
            if (ItemInstance is ItemAudio)
            {
                ItemAudio itemAudio = ItemInstance as ItemAudio;

                if (!string.IsNullOrEmpty(param.resPath) && System.IO.File.Exists(param.resPath))
                {
                    if (itemAudio != null)
                    {
                        // The old resource is deregistered under its previous ResFile before the
                        // fields change, and the new one is registered afterwards, so the file
                        // manager's bookkeeping follows the swap.
                        FileManager.Instance.RemoveRes(itemAudio, itemAudio.Data.ResFile);
                        itemAudio.Data.ResFile = param.resFile;
                        itemAudio.Data.AbsolutePath = param.resPath;
                        itemAudio.ItemDataAudio.FileTitle = param.title;
                        FileManager.Instance.AddRes(itemAudio, itemAudio.Data.ResFile);
                        itemAudio.Refresh();
                        itemAudio.Stop();

                        ItemInstance = itemAudio;
                        if (callback != null)
                        {
                            callback(itemAudio);
                        }
                    }
                }
            }
        }
    }
}
