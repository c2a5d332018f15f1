/*
 * Groups several child players, for example one audio and one video player, behind a single
 * IPlayer. Children join through Register, usually from their own Attach, and the composite
 * subscribes to their initialized, initialize-failed and play-end events. Open, Play, Pause, Seek,
 * Close and speed changes go to every child. The composite raises its own initialized event only
 * once all children have settled, and it succeeds if at least one child loaded. While playing,
 * Update makes the first child the clock that the others follow, and it re-picks masterPlayer,
 * which supplies the reported time, speed and stream info.
 */
using System;
using System.Collections.Generic;
using SmashPlayer.Src.Core.Audio;
using SmashPlayer.Src.Core.Video;


#pragma warning disable 219
namespace SmashPlayer.Src.Core.Base
{
    public class CompositePlayer : IPlayer
    {
        /// <summary>
        /// Chosen by UpdateMasterPlayer. It is null until the first init callback or Update, and
        /// again when there are no children.
        /// </summary>
        private IPlayer masterPlayer;

        /// <summary>
        /// Parent this composite registered with through Attach. While it is set, the composite
        /// does not auto-play on load.
        /// </summary>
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
            // Reports normal speed 1 before a master is chosen. The setter changes every child,
            // not just the master.
            get { return masterPlayer != null ? masterPlayer.playbackSpeed : 1; }
            set
            {
                for (int i = 0; i < childrenPlayers.Count; i++) childrenPlayers[i].playbackSpeed = value;
            }
        }

        public float playTimeS
        {
            // Reports 0 before a master is chosen.
            get { return masterPlayer != null ? masterPlayer.playTimeS : 0; }
        }

        public bool playIndependently
        {
            get { throw new NotImplementedException(); }
            set { throw new NotImplementedException(); }
        }

        public bool playOnLoaded { get; set; }

        public bool loop { get; set; }

        public bool playEnd
        {
            get
            {
                // Children that are not initialized (failed or still loading) are skipped, so with
                // no children, or none initialized, playEnd is true.
                for (int i = 0; i < childrenPlayers.Count; i++)
                {
                    IPlayer player = childrenPlayers[i];
                    if (player.Initialized && !player.playEnd)
                    {
                        return false;
                    }
                }
                return true;
            }
        }

        public StreamInfo mediaInfo
        {
            get { return masterPlayer != null ? masterPlayer.mediaInfo : null; }
        }

        public bool useCompositePath { get; set; }

        public bool IsMediaEnable { get; set; }

        public void Attach(IPlayer playerAttached)
        {
            // Detaching first keeps the composite registered with at most one parent. Passing null
            // only detaches.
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
            // Duplicates are rejected so the event handlers below are never subscribed twice for
            // one child.
            if (childrenPlayers.Contains(player)) throw new ApplicationException("player has already registered.");
            childrenPlayers.Add(player);
            // When the second registration leaves the list as [VideoPlayer, AudioPlayer], the two
            // are swapped. This puts audio first, which makes it the clock in SyncPlay and the
            // first choice in UpdateMasterPlayer. The check uses exact types, so subclasses and
            // other orders are left as they are.
            if (childrenPlayers.Count == 2 && childrenPlayers[0].GetType() == typeof(VideoPlayer) &&
                childrenPlayers[1].GetType() == typeof(AudioPlayer))
            {
                IPlayer player1 = childrenPlayers[0];
                childrenPlayers[0] = childrenPlayers[1];
                childrenPlayers[1] = player1;
            }

            player.eventDisatcher.initializedEvent += OnInitSuccess;
            player.eventDisatcher.initializeFailedEvent += OnInitFailure;
            player.eventDisatcher.playEndEvent += OnPlayEnd;
        }

        public void DeRegister(IPlayer player)
        {
            // Throws when the player was never registered, so a double Detach cannot silently drop
            // handlers.
            if (!childrenPlayers.Contains(player)) throw new ApplicationException("player not registered yet.");
            childrenPlayers.Remove(player);
            player.eventDisatcher.initializedEvent -= OnInitSuccess;
            player.eventDisatcher.initializeFailedEvent -= OnInitFailure;
            player.eventDisatcher.playEndEvent -= OnPlayEnd;
        }

        /// <summary>
        /// Only resets Initialized and forwards the url. The children's init callbacks then decide
        /// the composite's result.
        /// </summary>
        public void Open(string url)
        {
            Initialized = false;
            for (int i = 0; i < childrenPlayers.Count; i++)
            {
                IPlayer player = childrenPlayers[i];
                player.Open(url);
            }
        }


        /// <summary>
        /// Called for each child that loads. It returns while any child is still neither
        /// Initialized nor InitializeFailure. For example, if video succeeds while audio is still
        /// initializing, nothing fires until audio settles.
        /// </summary>
        public void OnInitSuccess()
        {
            UpdateMasterPlayer();
            for (int i = 0; i < childrenPlayers.Count; i++)
            {
                IPlayer player = childrenPlayers[i];
                if (player.playState != PlayState.Initialized &&
                    player.playState != PlayState.InitializeFailure) return;
            }
            OnInitialzedEvent();
        }

        /// <summary>
        /// Waits the same way as OnInitSuccess. If any child loaded, the composite reports success,
        /// so media with one bad stream still plays. Only when every child failed does it report
        /// failure, passing the last child's exception.
        /// </summary>
        public void OnInitFailure(Exception exceptionFailure)
        {
            UpdateMasterPlayer();
            bool hasEnableMedia = false;
            for (int i = 0; i < childrenPlayers.Count; i++)
            {
                IPlayer player = childrenPlayers[i];
                if (player.playState != PlayState.Initialized &&
                    player.playState != PlayState.InitializeFailure) return;
                if (player.playState == PlayState.Initialized) hasEnableMedia = true;
            }
            if (hasEnableMedia) OnInitialzedEvent();
            else OnInitializeFailedEvent(exceptionFailure);
        }

        private void OnInitialzedEvent()
        {
            playState = PlayState.Initialized;
            Initialized = true;
            eventDisatcher.OnInitialized();
            // Auto-play happens only when standalone; a parent is expected to call Play itself.
            if (playerAttached == null && playOnLoaded) Play();
        }

        private void OnInitializeFailedEvent(Exception exceptionFailure)
        {
            playState = PlayState.InitializeFailure;
            eventDisatcher.OnInitializedFailed(exceptionFailure);
        }

        /// <summary>
        /// Runs each time one child ends. The composite's end event fires only after every
        /// initialized child has ended, and with loop set, Seek(0) restarts all children together.
        /// </summary>
        public void OnPlayEnd()
        {
            if (playEnd)
            {
                eventDisatcher.OnPlayEnd();
                if (loop) Seek(0);
            }
        }

        public void Close()
        {
            // Close is skipped only when nothing is loaded or loading: children still loading are
            // closed too, so their loads are cancelled.
            if (!Initialized && !childrenPlayers.Exists(p => p.playState == PlayState.Initializing)) return;
            playState = PlayState.Stop;
            Initialized = false;
            for (int i = 0; i < childrenPlayers.Count; i++)
            {
                childrenPlayers[i].Close();
            }
        }

        public void Play()
        {
            // Ignored before initialization. A repeated Play does not re-issue Play to the
            // children.
            if (!Initialized) return;
            if (playState == PlayState.Play) return;
            playState = PlayState.Play;
            for (int i = 0; i < childrenPlayers.Count; i++)
            {
                childrenPlayers[i].Play();
            }
        }

        public void Play(float playTimeS)
        {
            throw new NotImplementedException();
        }

        public void Pause()
        {
            // Same guards as Play: nothing happens before initialization or when already paused.
            if (!Initialized) return;
            if (playState == PlayState.Pause) return;
            playState = PlayState.Pause;
            for (int i = 0; i < childrenPlayers.Count; i++)
            {
                childrenPlayers[i].Pause();
            }
        }

        /// <summary>
        /// Time is in milliseconds, as MediaPlayer.Seek divides it by 1000. The call is forwarded
        /// in any state once initialized.
        /// </summary>
        public void Seek(float timeMs)
        {
            if (!Initialized) return;
            for (int i = 0; i < childrenPlayers.Count; i++)
            {
                childrenPlayers[i].Seek(timeMs);
            }
        }

        /// <summary>
        /// This only works in Play state. The play mode is set first so the leading active child
        /// runs on its own, then the others are synced to it, and finally the master is re-picked
        /// for the reported time.
        /// </summary>
        public void Update(float deltaTime)
        {
            if (playState == PlayState.Play)
            {
                UpdatePlayMode();
                SyncPlay();
                UpdateMasterPlayer();
            }
        }

        /// <summary>
        /// Always uses the first child as the clock; the local masterPlayer hides the field. For
        /// example, with audio at 12.5 s every other child gets Play(12.5). Once the first child
        /// has ended or is not initialized, the others are no longer synced.
        /// </summary>
        private void SyncPlay()
        {
            if (childrenPlayers.Count < 2) return;
            IPlayer masterPlayer = childrenPlayers[0];
            float masterPlayTimeS = masterPlayer.playTimeS;
            if (masterPlayer.Initialized && !masterPlayer.playEnd)
            {
                for (int i = 1; i < childrenPlayers.Count; i++)
                {
                    IPlayer childPlayer = childrenPlayers[i];
                    childPlayer.Play(masterPlayTimeS);
                }
            }
        }

        /// <summary>
        /// The first initialized, not-ended child gets playIndependently true, and each later
        /// active child gets false. Ended or uninitialized children keep their setting. For
        /// example, with [audio ended, video active], video becomes independent.
        /// </summary>
        private void UpdatePlayMode()
        {
            bool freeToPlayMode = false;
            for (int i = 0; i < childrenPlayers.Count; i++)
            {
                IPlayer player = childrenPlayers[i];
                if (player.Initialized && !player.playEnd)
                {
                    player.playIndependently = !freeToPlayMode;
                    if (!freeToPlayMode) freeToPlayMode = true;
                }
            }
        }

        /// <summary>
        /// Preference order: first initialized child that has not ended, then first initialized
        /// child, then the first child, then null. For example, with [audio ended, video playing],
        /// video becomes master, so playTimeS keeps advancing after audio ends.
        /// </summary>
        private void UpdateMasterPlayer()
        {
            for (int i = 0; i < childrenPlayers.Count; i++)
            {
                IPlayer player = childrenPlayers[i];
                if (player.Initialized && !player.playEnd)
                {
                    masterPlayer = player;
                    return;
                }
            }
            for (int i = 0; i < childrenPlayers.Count; i++)
            {
                IPlayer player = childrenPlayers[i];
                if (player.Initialized)
                {
                    masterPlayer = player;
                    return;
                }
            }
            if (childrenPlayers.Count > 0)
            {
                masterPlayer = childrenPlayers[0];
            }
            else masterPlayer = null;
        }
    }
}
#pragma warning restore 219
