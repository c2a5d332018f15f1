/*
 * Fills a video item's data from its frame node: either the engine's embedded 3D string alone, or
 * the cover image, the media file path and the playback and clip settings. The frame's draw:plugin
 * link gives the path first, and nd:mediaPr's path_name, when present, replaces it. nd:mediaPr is
 * Base64 text holding JSON. Each key it lacks leaves the matching setting as it was, so the
 * defaults are whatever the caller's item data already holds.
 */
using System;
using PriviZo.PPTParseRender;
using LitJson;

namespace PriviZo.PPTParse
{
    /// <summary>
    /// A video frame: the engine's nd:e3d when it has one; otherwise its file (draw:plugin's link,
    /// or nd:mediaPr's path), its cover picture and the play settings nd:mediaPr holds, as the audio
    /// parser reads them.
    /// </summary>
    internal class LOSlideItemVideoParser : LOSlideItemParser
    {
        public LOSlideItemVideoParser(Style style, SlideFileData fileData, int pageIndex, string loTempResDir, string loBinResDir, string parseResSaveDir, string loVersion)
            : base(style, fileData, pageIndex, loTempResDir, loBinResDir, parseResSaveDir, loVersion)
        {
        }

        public void ParseSlideVideoData(LOSlideItemData itemSlide, NodeElement itemNode)
        {
            // Any item that is not video data, or a node that is not valid, leaves the item
            // untouched.
            LOSlideVideoData videoItemSlide = itemSlide as LOSlideVideoData;
            if (videoItemSlide == null || !itemNode.IsValid())
            {
                return;
            }
            // nd:e3d takes precedence over everything else: when it is present, only its decoded
            // text is stored, and no image, path or setting is read.
            if (itemNode.HasAttribute("nd:e3d"))
            {
                itemSlide.NdE3dStr = PPTParseUtils.DecodeBase64(itemNode.AttributeString("nd:e3d"));
                return;
            }
            // setting and ClipInfo are edited through locals and written back at the end, so the
            // edits are kept even if these are value types.
            var setting = videoItemSlide.setting;
            var clipInfo = videoItemSlide.ClipInfo;
            setting.imagePath = LOSlideItemParseUtils.ParseImageRes(itemNode, _loBinResDir);
            NodeElement pluginNode = itemNode.FirstNode("draw:plugin");
            // Without xlink:href, ResPath keeps whatever value it had before.
            if (pluginNode.HasAttribute("xlink:href"))
            {
                videoItemSlide.ResPath = pluginNode.AttributeString("xlink:href");
            }
            // A missing or empty nd:mediaPr skips every JSON setting. Malformed JSON throws from
            // ToObject, and nothing in this method catches it.
            string jsonText = itemNode.HasAttribute("nd:mediaPr") ? PPTParseUtils.DecodeBase64(itemNode.AttributeString("nd:mediaPr")) : null;
            if (!string.IsNullOrEmpty(jsonText))
            {
                JsonData data = JsonMapper.ToObject(jsonText);
                if (data.ContainsKey("path_name"))
                {
                    // This runs after xlink:href is read, so path_name overrides the plugin link.
                    videoItemSlide.ResPath = data["path_name"].AsString();
                }
                if (data.ContainsKey("play_type"))
                {
                    // Only the exact, case-sensitive value "auto" turns autoplay on; any other
                    // value present turns it off.
                    setting.isAutoPlay = "auto".Equals(data["play_type"].AsString(), StringComparison.Ordinal);
                }
                if (data.ContainsKey("full_screen"))
                {
                    // Each flag is on only for the exact string "1"; "0", "true" or any other text
                    // turns it off.
                    setting.isFullScreen = "1".Equals(data["full_screen"].AsString(), StringComparison.Ordinal);
                }
                if (data.ContainsKey("is_repeat"))
                {
                    setting.isLoopPlay = "1".Equals(data["is_repeat"].AsString(), StringComparison.Ordinal);
                }
                if (data.ContainsKey("return_start_pos"))
                {
                    setting.isPlayedReturn = "1".Equals(data["return_start_pos"].AsString(), StringComparison.Ordinal);
                }
                if (data.ContainsKey("hide_when_play"))
                {
                    setting.isHideWithoutPlaying = "1".Equals(data["hide_when_play"].AsString(), StringComparison.Ordinal);
                }
                float volume;
                // vol is read as text and scaled, so "50000" gives 0.5; text that does not parse
                // leaves the volume unchanged.
                if (data.ContainsKey("vol") && float.TryParse(data["vol"].AsString(), out volume))
                {
                    setting.volume = volume * 0.00001f;
                }
                // Clip bounds are read only when is_cut is 1; otherwise is_cut, cut_st and cut_end
                // keep their values, and a missing bound also keeps its earlier value.
                if (data.ContainsKey("is_cut") && data["is_cut"].AsInt() == 1)
                {
                    clipInfo.clipContent.is_cut = true;
                    if (data.ContainsKey("cut_st"))
                    {
                        clipInfo.clipContent.cut_st = data["cut_st"].AsFloat();
                    }
                    if (data.ContainsKey("cut_end"))
                    {
                        clipInfo.clipContent.cut_end = data["cut_end"].AsFloat();
                    }
                }
            }
            videoItemSlide.setting = setting;
            videoItemSlide.ClipInfo = clipInfo;
        }
    }
}
