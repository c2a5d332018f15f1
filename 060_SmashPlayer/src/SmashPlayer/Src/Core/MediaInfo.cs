/*
 * Combines optional audio and video descriptions, where a null part means that stream is absent.
 * Each property falls back to the other part or to an empty value.
 */
using SmashPlayer.Src.Core.Audio;
using SmashPlayer.Src.Core.Video;
using UnityEngine;
namespace SmashPlayer.Src.Core
{
	public class MediaInfo
	{
		public AudioInfo audioInfo{ get; set; }
		public VideoInfo videoInfo{ get; set; }

		public string filePath
		{
			get
			{
				if(hasAudio)
					return audioInfo.filePath;
				else if(hasVideo)
					return videoInfo.filePath;
				else
					return string.Empty;
			}
		}
		/// <summary>
		/// Given in milliseconds. When both durations are known the longer wins, so 10.0 s audio
		/// and 9.5 s video give 10000; otherwise it is the one known value, or 0.
		/// </summary>
		public float duration{
			get{
				if (hasVideo && hasAudio && audioInfo.hasDuration && videoInfo.hasDuration)
					return Mathf.Max (audioInfo.durationS * 1000, videoInfo.durationS * 1000);
				else if (hasAudio && audioInfo.hasDuration)
					return audioInfo.durationS * 1000;
				else if (hasVideo && videoInfo.hasDuration)
					return videoInfo.durationS * 1000;
				else
					return 0;
			}
		}

		public bool hasVideo{ get { return videoInfo != null; } }
		public int videoWidth{
			get{ 
				if (hasVideo)
					return videoInfo.width;
				else
					return 0;
			}
		}
		public int videoHeight{
			get{ 
				if (hasVideo)
					return videoInfo.height;
				else
					return 0;
			}
		}

		public bool hasAudio{ get { return audioInfo != null; } }
	}
}
