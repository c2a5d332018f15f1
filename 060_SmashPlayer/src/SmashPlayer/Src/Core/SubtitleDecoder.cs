/*
 * DataBus subclass that passes null for both base constructor arguments and adds nothing.
 */
using SmashPlayer.Src.Core.Base;
using SmashPlayer.Src.Core.FFmpeg;
using System.Security;

namespace SmashPlayer.Src.Core
{
	public class SubtitleDecoder : DataBus
	{
		public SubtitleDecoder () : base(null, null)
		{
		}
	}
}
