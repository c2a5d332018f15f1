/*
 * Audio component of the player. OnCreatePlayer builds the pipeline: an FFmpeg audio decoder posts
 * to an AudioDataBus that fills an AudioDatabase, which a UnityAudioPlayer reads through a shared
 * AudioPacketProcessor; the result is an AudioPlayer set as the base player. OnInitPlayer later
 * connects the Unity AudioSource and volume to that output and roots relative paths in the
 * streaming assets folder.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using SmashPlayer.Src.Core.Base;
using SmashPlayer.Src.Core;
using SmashPlayer.Src.Core.Audio;
using SmashPlayer.Src.Core.FFmpeg;
using SmashPlayer.Src.UnityComponent;
using SmashPlayer.Src.Common;

[ExecuteInEditMode]
public class SmashAudioPlayer : SmashMediaPlayer
{
#region public value
	[SerializeField] private AudioSource m_AudioSource;
	/// <summary>
	/// The getter adds an AudioSource to this GameObject when none is assigned. The setter rebinds
	/// the output only for a different, non-null source.
	/// </summary>
	public AudioSource audioSource
	{
		get 
		{
			if(m_AudioSource == null)
			{
				m_AudioSource = gameObject.AddComponent<AudioSource>();
			}
			return m_AudioSource;
		}
		set 
		{
			if(m_AudioSource != value)
			{
				m_AudioSource = value;
				if(m_AudioSource != null)
				{
					unityPlayer.audioSource = audioSource;
					audioSource.volume = volume;
				}
			}
		}
	}

	[Range(0,1)]
	[SerializeField] private float m_Volume = 1;
	public float volume
	{
		get 
		{
			return m_Volume;
		}
		set 
		{
			// Clamps to 0–1, e.g. 1.5 becomes 1, and writes to the source even when the value is
			// unchanged.
			value = Mathf.Clamp01(value);
			if(m_Volume != value)
				m_Volume = value;
			audioSource.volume = m_Volume;
		}
	}

	// 播放秒数
	public float playTime
	{
		get 
		{
			return audioPlayer.unityPlayer.playTimeS;	
		}
	}

	[Obsolete("audioInfo has been deprecated. Use mediaAudioInfo instead.", false)]
	public AudioInfo audioInfo
	{
		get
		{
			return audioPlayer.audioInfo;
		}
	}
	public MediaAudioInfo mediaAudioInfo
	{
		get
		{
			// Builds a new MediaAudioInfo on every read.
			return new MediaAudioInfo(audioPlayer.audioInfo);
		}
	}
	public AudioDatabase audioDatabase
	{
		get; private set;
	}
#endregion

#region private value
	private IWorkSites workSite{get; set;}
	private UnityAudioPlayer unityPlayer{get; set;}
	private AudioPlayer audioPlayer{get; set;}
#endregion

#region override functions
	protected override void OnCreatePlayer()
	{
		base.OnCreatePlayer();
		AudioPacketProcessor packetProcessor = new AudioPacketProcessor();
		audioDatabase = new AudioDatabase(packetProcessor, 65536);
		DataBus audioDataBus = new AudioDataBus(audioDatabase, new Queue<Packet>(), null);
		IDecoder audioDecoder = new FFmpegAudioDecoder();
		audioDecoder.eventDispather = audioDataBus;
		workSite = new WorkSites(audioDecoder, audioDataBus, audioDatabase);
		unityPlayer = new UnityAudioPlayer(audioDatabase, packetProcessor);
		audioPlayer = new AudioPlayer(workSite, unityPlayer, unityPlayer);
		player = audioPlayer;
	}
	/// <summary>
	/// The AudioSource is bound before base initialization, and the relative path is set after it.
	/// </summary>
	public override void OnInitPlayer()
	{
		unityPlayer.audioSource = audioSource;
		audioSource.volume = volume;
		base.OnInitPlayer();
		workSite.relativePath = Application.streamingAssetsPath;		
	}
#endregion
}
