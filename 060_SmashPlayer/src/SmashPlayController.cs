/*
 * Composite controller: its core player is a CompositePlayer, and on initialization it initializes
 * the optional master audio player and slave video player and attaches each one to itself.
 * Register and DeRegister only forward to the base class.
 */
using UnityEngine;
using SmashPlayer.Src.Core.Base;
using SmashPlayer.Src.Core;
using SmashPlayer.Src.Core.Audio;
using SmashPlayer.Src.Core.FFmpeg;
using SmashPlayer.Src.UnityComponent;

[ExecuteInEditMode]
public class SmashPlayController : SmashMediaPlayer
{
#region public value
	public SmashAudioPlayer master;
	public SmashVideoPlayer slave;
	public CompositePlayer compositePlayer{get; private set;}
#endregion

#region override functions
	protected override void OnCreatePlayer()
	{
		base.OnCreatePlayer();
		compositePlayer = new CompositePlayer();
		compositePlayer.useCompositePath = useManagerFilePath;
		player = compositePlayer;
	}
	
	public override void OnInitPlayer ()
	{
		base.OnInitPlayer();

		if (master != null) {
			master.InitPlayer();
			master.Attach(this);		
		}

		if (slave != null) {
			slave.InitPlayer();
			slave.Attach(this);
		}
	}

	protected override void Register(SmashMediaPlayerBase player)
	{
		base.Register(player);
	}

	protected override void DeRegister(SmashMediaPlayerBase player)
	{
		base.DeRegister(player);
	}
#endregion
}
