/*
 * Demo control bar that binds UI buttons and a volume slider to a SmashPlayController. Play and
 * pause call the controller and swap which of the two buttons is visible. The slider sets the
 * master audio player's volume and picks a speaker sprite. Previous, next and stop are shown but
 * disabled.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

namespace SmashPlayer.Src.Demo.Player
{
	public class PlayerCtrlBar : MonoBehaviour
	{
#region interface params
		[SerializeField]
		SmashPlayController player;
		[SerializeField]
		Button btnPre;
		[SerializeField]
		Button btnNxt;
		[SerializeField]
		Button btnStop;
		[SerializeField]
		Button btnPlay;
		[SerializeField]
		Button btnPause;
		[SerializeField]
		Slider sliderVol;
		[SerializeField]
		Image imageVol;
		[SerializeField]
		Sprite vol_0;
		[SerializeField]
		Sprite vol_1;
		[SerializeField]
		Sprite vol_2;
		[SerializeField]
		Sprite vol_3;
#endregion
		SmashAudioPlayer audioPlayer;
		SmashVideoPlayer videoPlayer;
		// Use this for initialization
		void Start()
		{
			audioPlayer = player.master;
			videoPlayer = player.slave;
			//interface show control
			btnNxt.interactable = false;
			btnPre.interactable = false;
			btnStop.interactable = false;
			ShowBtnPlay(false);
			sliderVol.onValueChanged.AddListener(VolumeChanged);
			// Set after the listener is added, so if the value changes, VolumeChanged runs and the
			// sprite matches the starting volume.
			if (audioPlayer != null)
				sliderVol.value = audioPlayer.volume;
			btnPlay.onClick.AddListener(OnBtnPlay);
			btnPause.onClick.AddListener(OnBtnPause);
			
		}
		//display play button, or display pause button
		void ShowBtnPlay(bool show)
		{
			btnPlay.gameObject.SetActive(show);
			btnPause.gameObject.SetActive(!show);
		}
		void OnBtnPlay()
		{
	        player.Play();
			ShowBtnPlay(false);
		}
		void OnBtnPause()
		{
			player.Pause();
			ShowBtnPlay(true);
		}
		//adjust volume
		void VolumeChanged(float vol)
		{
			SmashAudioPlayer master = player.master;
			if (master != null)
				master.volume = vol;
			UpdateVolSprite(vol);
		}
		//adjust volume sprite
		void UpdateVolSprite(float vol)
		{
			// 0 or below is mute, up to 0.3 is low, up to 0.7 is medium and anything above is
			// full; 0.5 picks vol_2.
			if (vol <= 0)
				imageVol.sprite = vol_0;
			else if (vol <= 0.3f)
				imageVol.sprite = vol_1;
			else if (vol <= 0.7)
				imageVol.sprite = vol_2;
			else
				imageVol.sprite = vol_3;
		}
	}
}
