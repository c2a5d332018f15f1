/*
 * Fills an audio item from its node in one of two ways. Either it stores an encoded nd:e3d
 * payload, or it stores an icon image plus playback settings decoded from nd:mediaPr, which holds
 * Base64 JSON. Each recognised JSON key overwrites one field of setting or ClipInfo, and missing
 * keys keep their existing values.
 */
using System;
using PriviZo.PPTParseRender;
using LitJson;

namespace PriviZo.PPTParse
{
    internal class LOSlideItemAudioParser : LOSlideItemParser
    {
        public LOSlideItemAudioParser(Style style, SlideFileData fileData, int pageIndex, string loTempResDir,string loBinResDir,string parseResSaveDir,string loVersion):base(style, fileData,pageIndex,
            loTempResDir,loBinResDir, parseResSaveDir, loVersion)
        {
            
        }

        /// <summary>
        /// Does nothing unless the item is an LOSlideAudioData. An nd:e3d attribute takes
        /// precedence: when it is present, only NdE3dStr is set and the icon, path and settings are
        /// left alone.
        /// </summary>
        public void ParseSlideAudioData(LOSlideItemData itemSlide, NodeElement itemNode)
        {
            if (itemSlide is LOSlideAudioData)
            {
                if (itemNode.IsValid()&& itemNode.HasAttribute("nd:e3d"))
                {
                      itemSlide.NdE3dStr = PPTParseUtils.DecodeBase64(itemNode.AttributeString("nd:e3d"));
                }else {
                    LOSlideAudioData audioItemSlide = (itemSlide as LOSlideAudioData);
                    // The icon path comes from the draw:image child and is null when there is
                    // none.
                    audioItemSlide.iconImagePath = LOSlideItemParseUtils.ParseImageRes(itemNode, _loBinResDir);
                    if (itemNode.IsValid())
                    {
                        string configAttr = "nd:mediaPr";
                        if (itemNode.HasAttribute(configAttr))
                        {
                            var jsonText = PPTParseUtils.DecodeBase64(itemNode.AttributeString(configAttr));
                            // Empty decoded text skips every setting below, leaving the item's
                            // defaults in place.
                            if (!string.IsNullOrEmpty(jsonText))
                            {

                                // 解析JSON数据
                                JsonData data = JsonMapper.ToObject(jsonText);

                                if (data != null)
                                {
                                    // setting and ClipInfo are read into locals, edited, and
                                    // assigned back at the end, so the edits reach the item
                                    // whether these members are structs or classes.
                                    var setting = audioItemSlide.setting;
                                    var clipInfo = audioItemSlide.ClipInfo;
                                    // 1. 音频路径
                                    if (data.ContainsKey("path_name"))
                                    {
                                        var audioPath = data["path_name"].AsString();

                                        audioItemSlide.ResPath = audioPath;

                                    }

                                    if (data.ContainsKey("title_name"))
                                    {
                                        var title = data["title_name"].AsString();

                                        audioItemSlide.title = title;
                                    }
                                    // 2. 背景播放
                                    if (data.ContainsKey("back_ground_play"))
                                    {
                                        // Flags use different encodings. back_ground_play and
                                        // over_slide are read as integers where 1 means true.
                                        // play_type is true only for the exact text auto.
                                        // is_repeat, return_start_pos and hide_when_play are true
                                        // only for the exact text 1.
                                        var isBackGroundPlay = data["back_ground_play"].AsInt();
                                        setting.isBackgroundPlay = (isBackGroundPlay==1);
                                    }

                                    // 3. 结束后隐藏
                                    if (data.ContainsKey("over_slide"))
                                    {
                                        var isOverPage = data["over_slide"].AsInt();
                                        setting.isOverPage = isOverPage == 1;
                                    }

                                    // 4. 自动播放
                                    if (data.ContainsKey("play_type"))
                                    {
                                        var isAutoPlay = data["play_type"].AsString();
                                        setting.isAutoPlay = "auto".Equals(isAutoPlay, StringComparison.Ordinal);
                                    }

                                    // 5. 是否循环
                                    if (data.ContainsKey("is_repeat"))
                                    {
                                        var isLoop = data["is_repeat"].AsString();
                                        setting.isLoop = "1".Equals(isLoop, StringComparison.Ordinal);
                                    }

                                    // 6. 音量
                                    if (data.ContainsKey("vol"))
                                    {
                                        var volume = data["vol"].AsString();
                                        float volumeValue = 0.0f;
                                        // vol is a string scaled by 0.00001, so 100000 gives 1.0
                                        // and 50000 gives 0.5; text that does not parse leaves the
                                        // volume unchanged.
                                        if (float.TryParse(volume,out volumeValue))
                                        {
                                            setting.volume =  volumeValue * 0.00001f;
                                        }
                                    }

                                    // 7. 结束回退
                                    if (data.ContainsKey("return_start_pos"))
                                    {
                                        var isReturnStartPos = data["return_start_pos"].AsString();
                                        setting.isReturnStart = "1".Equals(isReturnStartPos, StringComparison.Ordinal);
                                    }
                                    // 8.播放中隐藏
                                    if (data.ContainsKey("hide_when_play"))
                                    {
                                        //0 1
                                        var isPlayHide = data["hide_when_play"].AsString();
                                        setting.isHideWhilePlay = "1".Equals(isPlayHide, StringComparison.Ordinal);
                                    }
                                    // 9.剪辑区间
                                    if (data.ContainsKey("is_cut"))
                                    {
                                        int isCut = data["is_cut"].AsInt();
                                        // Clip bounds are read only when is_cut is 1. cut_st and
                                        // cut_end are each optional; an absent one keeps its
                                        // previous value, while is_cut is still set true.
                                        if (isCut == 1)
                                        {
                                            string cutStart = "cut_st";
                                            clipInfo.clipContent.is_cut = true;
                                            if (data.ContainsKey(cutStart))
                                            {
                                                var start = data[cutStart].AsFloat();
                                                clipInfo.clipContent.cut_st = start;
                                            }
                                            string cutEnd = "cut_end";
                                            if (data.ContainsKey(cutEnd))
                                            {
                                                var end = data[cutEnd].AsFloat();
                                                clipInfo.clipContent.cut_end = end;
                                            }
                                        }
                                    }
                                    audioItemSlide.setting = setting;
                                    audioItemSlide.ClipInfo = clipInfo;
                                }
                            }
                        }
                    }
                }
            }
        }
    }
}
