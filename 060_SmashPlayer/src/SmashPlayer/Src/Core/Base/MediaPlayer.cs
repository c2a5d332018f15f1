/*
 * Drives one media stream by pairing an IWorkSites, which loads the file, runs decoding and moves
 * packets, with an IUnityPlayer, which handles output and timing. The constructor registers this
 * player as both objects' event dispatcher, so their load, play-end and seek callbacks come back
 * here. playState and Initialized move through Open, OnInitSuccess or OnInitFailure, then Play,
 * Pause or Seek, then Close. Time, speed and end state are read from unityPlayer, and stream info
 * from the decoder. Most commands do nothing while IsMediaEnable is false.
 */
using System;
using System.Collections.Generic;

#pragma warning disable 219
namespace SmashPlayer.Src.Core.Base
{
    public class MediaPlayer : IPlayer, IMediaPlayer, IWorkSitesEventDispatcher, IUnityPlayerEventDispatcher
    {
        /// <summary>
        /// Defaults to false, so a new player ignores Open until it is enabled.
        /// </summary>
        private bool _isMediaEnable = false;
            
        public IPlayer playerAttached { get; set; }

        private List<IPlayer> m_ChildrenPlayers = new List<IPlayer>();

        public List<IPlayer> childrenPlayers
        {
            get { return m_ChildrenPlayers; }
        }

        private IPlayerEventDispatcher m_EventDisatcher = new PlayerEventDisPatcher();

        public IPlayerEventDispatcher eventDisatcher
        {
            get { return m_EventDisatcher; }
        }

        public bool Initialized { get; private set; }

        public PlayState playState { get; private set; }

        public string url { get; set; }

        public float playbackSpeed
        {
            get { return unityPlayer.playbackSpeed; }
            set { unityPlayer.playbackSpeed = value; }
        }

        public float playTimeS
        {
            get { return unityPlayer.playTimeS; }
        }

        public bool playIndependently
        {
            get { return unityPlayer.playIndependently; }
            set { unityPlayer.playIndependently = value; }
        }

        public bool playOnLoaded { get; set; }

        public bool loop { get; set; }

        public bool playEnd
        {
            get { return unityPlayer.playEnd; }
        }

        public StreamInfo mediaInfo
        {
            get { return workSites.decoder.mediaInfo; }
        }

        public IWorkSites workSites { get; private set; }

        public IUnityPlayer unityPlayer { get; private set; }

        /// <summary>
        /// The value is pushed to workSites so its Open and callbacks follow the same switch. The
        /// null check covers the parameterless constructor.
        /// </summary>
        public virtual bool IsMediaEnable
        {
            get { return _isMediaEnable; }
            set
            {
                _isMediaEnable = value;
                if(workSites != null)
                    workSites.IsMediaEnable = value;
            }
        }

        /// <summary>
        /// Leaves workSites and unityPlayer unset.
        /// </summary>
        public MediaPlayer()
        {
        }

        public MediaPlayer(IWorkSites workSites, IUnityPlayer unityPlayer)
        {
            if (workSites == null) throw new ArgumentNullException("workSites");
            if (unityPlayer == null) throw new ArgumentNullException("unityPlayer");
            this.workSites = workSites;
            // These two assignments route the decoding side's and the output side's callbacks to
            // this player.
            this.workSites.eventDispatcher = this;
            this.unityPlayer = unityPlayer;
            this.unityPlayer.eventDispatcher = this;
        }

        public void Attach(IPlayer playerAttached)
        {
            Detach();
            this.playerAttached = playerAttached;
            if(playerAttached != null)
                playerAttached.Register(this);
        }

        public void Detach()
        {
            if (playerAttached != null)
            {
                playerAttached.DeRegister(this);
                playerAttached = null;
            }
        }

        public void Register(IPlayer player)
        {
            throw new NotImplementedException();
        }

        public void DeRegister(IPlayer player)
        {
            throw new NotImplementedException();
        }

        public virtual void Open(string filePath)
        {
            if(!IsMediaEnable)return;
            // Close first stops any previous load or playback. State is updated only after
            // workSites.Open returns, so if Open throws for an empty path, the state is unchanged.
            Close();
            workSites.Open(filePath);
            url = filePath;
            playState = PlayState.Initializing;
            Initialized = false;
        }

        public virtual void OnInitSuccess()
        {
            // If the player was disabled meanwhile, the success is ignored and the state stays
            // Initializing.
            if (IsMediaEnable)
            {
                playState = PlayState.Initialized;
                Initialized = true;
                // The output is set up before the event, so listeners and the Play call below find
                // it ready.
                unityPlayer.Init(mediaInfo);
                eventDisatcher.OnInitialized();
                // Auto-play happens only when standalone. An attached player waits for its
                // CompositePlayer to call Play.
                if (playerAttached == null && playOnLoaded) Play();
            }
        }

        public virtual void OnInitFailure(Exception exceptionFailure)
        {
            playState = PlayState.InitializeFailure;
            eventDisatcher.OnInitializedFailed(exceptionFailure);
        }

        public virtual void OnPlayEnd()
        {
            eventDisatcher.OnPlayEnd();
            // Seek(0) restarts from the beginning. It does nothing if the player is not
            // initialized.
            if (loop) Seek(0);
        }

        public virtual void Close()
        {
            // Close does nothing unless a load is under way or finished.
            if (!Initialized && playState != PlayState.Initializing) return;
            if (playState == PlayState.Stop) return;
            playState = PlayState.Stop;
            Initialized = false;
            workSites.Close();
            unityPlayer.DeInit();
        }

        public virtual void Play()
        {
            // Ignored before load, when already playing, or while disabled.
            if (!Initialized) return;
            if (playState == PlayState.Play) return;
            if(!IsMediaEnable)return;
            playState = PlayState.Play;
            workSites.Play();
            unityPlayer.Play();
        }

        /// <summary>
        /// Called by CompositePlayer.SyncPlay to follow the master's time. It has no Initialized or
        /// state check.
        /// </summary>
        public void Play(float playTimeS)
        {
            if(!IsMediaEnable)return;
            unityPlayer.Play(playTimeS);
        }

        public virtual void Pause()
        {
            if (!Initialized) return;
            if (playState == PlayState.Pause) return;
            playState = PlayState.Pause;
            workSites.Pause();
            unityPlayer.Pause();
        }

        /// <summary>
        /// Takes milliseconds and gives the output seconds, so 2500 becomes 2.5. playState is not
        /// changed, so WorkSites picks the decoding task from its own play flag.
        /// </summary>
        public virtual void Seek(float timeMs)
        {
            if (!Initialized) return;
            if(!IsMediaEnable)return;
            workSites.Seek(timeMs);
            unityPlayer.playTimeS = timeMs / 1000;
            unityPlayer.Reset();
        }

        /// <summary>
        /// Runs on every call regardless of state. Queued packets are moved first, then the output
        /// advances.
        /// </summary>
        public virtual void Update(float deltaTime)
        {
            workSites.Update();
            unityPlayer.Update(deltaTime);
        }

        /// <summary>
        /// Reached from WorkSites.OnSeekComplete after queued packets have been flushed.
        /// </summary>
        public virtual void OnSeekComplete(float seekTimeS)
        {
            if(!IsMediaEnable)return;
            unityPlayer.SeekPlay(seekTimeS);
        }
    }
}
#pragma warning restore 219
