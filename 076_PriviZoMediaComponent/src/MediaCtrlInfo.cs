/*
 * Holds the playback settings of one video item and copies them to and from an ItemDataVideo.
 * SaveDataToItem and SetDataFromItem move the same thirteen fields in opposite directions.
 * PlayingMode, videoInitScale and videoDuration are copied by neither, so they keep whatever value
 * they were given on this object.
 */
using UnityEngine;

namespace PriviZo.MediaComponent
{
	public class MediaCtrlInfo
	{
		public void SaveDataToItem(ItemDataVideo item)
		{
			// A null item is ignored and nothing is written.
			if (item != null)
			{
				item.MediaMode = this.mediaMode;
				item.StartSetting = this.StartSetting;
				item.IsSwitchEffect = this.IsSwitchEffect;
				item.bCtrlsHide = this.bCtrlsHide;
				item.bLoop = this.bLoop;
				item.videoStyleID = this.videoStyleID;
				item.FullScreenMode = this.FullScreenMode;
				item.bRewindAfterEnding = this.bRewindAfterEnding;
				item.volumn = this.volumn;
				item.bCutMedia = this.bCutMedia;
				item.coverImagePath = this.coverImagePath;
				item.startLocation = this.startLocation;
				item.endLocation = this.endLocation;
			}
		}

		/// <summary>
		/// Unlike SaveDataToItem, there is no null check here, so the caller must pass a non-null
		/// item.
		/// </summary>
		public void SetDataFromItem(ItemDataVideo item)
		{
			this.StartSetting = item.StartSetting;
			this.mediaMode = item.MediaMode;
			this.FullScreenMode = item.FullScreenMode;
			this.bLoop = item.bLoop;
			this.videoStyleID = item.videoStyleID;
			this.IsSwitchEffect = item.IsSwitchEffect;
			this.bCtrlsHide = item.bCtrlsHide;
			this.bRewindAfterEnding = item.bRewindAfterEnding;
			this.volumn = item.volumn;
			this.bCutMedia = item.bCutMedia;
			this.startLocation = item.startLocation;
			this.endLocation = item.endLocation;
			this.coverImagePath = item.coverImagePath;
		}

		/// <summary>
		/// These field defaults apply only until SetDataFromItem overwrites them. The three fields
		/// that are never copied keep their defaults unless they are set directly.
		/// </summary>
		public MEDIA_MODE mediaMode = MEDIA_MODE.STOP_FIRSTFRAME;

		public PLAYING_MODE PlayingMode = PLAYING_MODE.IN_GAME;

		public PLAYING_SETTING StartSetting = PLAYING_SETTING.CLICK_TO_PLAY;

		public bool bCtrlsHide = false;

		public bool bLoop = false;

		public bool IsSwitchEffect = true;

		public int FullScreenMode = 1;

		public bool bRewindAfterEnding = true;

		public float volumn = 5f;

		public int videoStyleID = 0;

		public Vector3 videoInitScale = Vector3.zero;

		public bool bCutMedia = false;

		public float startLocation = 0f;

		public float endLocation = 0f;

		public float videoDuration = 0f;

		public string coverImagePath = string.Empty;
	}
}
