/*
 * Video stream description that adds frame width and height to StreamInfo. ToString renders
 * duration and size on one line, for example " Duration(s):10 width:1920 height:1080".
 */
using System.Text;
using SmashPlayer.Src.Core.Base;

#pragma warning disable 219
namespace SmashPlayer.Src.Core.Video
{
    public class VideoInfo : StreamInfo
    {
        public int width { get; set; }

        public int height { get; set; }

        public override string ToString()
        {
            StringBuilder result = new StringBuilder();
            result.Append(" Duration(s):");
            result.Append(durationS);
            result.Append(" width:");
            result.Append(width);
            result.Append(" height:");
            result.Append(height);
            return result.ToString();
        }
    }
}
#pragma warning restore 219
