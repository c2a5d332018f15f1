/*
 * Unity component that drives an IPlayer created by a subclass's OnCreatePlayer. Serialized
 * settings are pushed into the player once per enable, and player events are forwarded as
 * UnityEvents. In play mode, events are hooked in Awake and unhooked in OnDestroy. In edit mode,
 * they are hooked in OnEnable and unhooked in OnDisable. Disabling always closes the media, and
 * Update advances the player only while playing.
 */
using System;
using UnityEngine;
using UnityEngine.Events;



namespace SmashPlayer.Src.UnityComponent {
	[ExecuteInEditMode]
	public class SmashMediaPlayer : SmashMediaPlayerBase{
		public bool Initialized{
			get{return player.Initialized;}
		}

		public UnityEvent onInitialized = new UnityEvent();
		public UnityEvent onInitializeFailed = new UnityEvent();
		public UnityEvent onPlayEnd = new UnityEvent();
		[NonSerialized]public Exception exceptionInitializeFailed;

		/// <summary>
		/// Both the setter and OnInitPlayer forward the value to the player even when it is
		/// unchanged.
		/// </summary>
		public string url{
			get{return m_Url;}
			set{
				if(m_Url != value) m_Url = value;
				player.url = m_Url;
			}
		}

		public bool useManagerFilePath = false;

		[SerializeField]
		string m_Url = string.Empty;
		public bool loadOnAwake = false;

		public bool playOnLoaded{
			get{return player.playOnLoaded;}
			set{
				if(m_PlayOnLoaded != value) m_PlayOnLoaded = value;
				player.playOnLoaded = value;
			}
		}
		[SerializeField]
		bool m_PlayOnLoaded = false;

		public bool loop{
			get{return player.loop;}
			set{
				if(m_Loop != value) m_Loop = value;
				player.loop = value;
			}
		}
		[SerializeField]
		bool m_Loop = false;

		public float playbackSpeed{
			get{return m_PlaybackSpeed;}
			set{
				// Out-of-range speeds are clamped to 0..2, e.g. 3 becomes 2 and -1 becomes 0.
				value = Mathf.Clamp(value, 0f, 2f);
				if(m_PlaybackSpeed != value) m_PlaybackSpeed = value;
				player.playbackSpeed = m_PlaybackSpeed;
			}
		}
		[SerializeField]
		[Range(0, 2)]
		float m_PlaybackSpeed = 1f;

		/// <summary>
		/// A subclass must assign player in OnCreatePlayer, or construction throws.
		/// </summary>
		public SmashMediaPlayer() {
			OnCreatePlayer();
			if(player == null) throw new ApplicationException("you have to create mediaplayer in OnCreatePlayer().");
		}

		protected virtual void OnCreatePlayer() {}

		void Awake() {
			OnAwake();
			if(Application.isPlaying) RegisterEvent();
		}
		protected virtual void OnAwake() {}

		void RegisterEvent() {
			player.eventDisatcher.initializedEvent += OnInitializedEvent;
			player.eventDisatcher.initializeFailedEvent += OnInitializeFailedEvent;
			player.eventDisatcher.playEndEvent += OnPlayEndEvent;
		}
		void DeRegisterEvent() {
			player.eventDisatcher.initializedEvent -= OnInitializedEvent;
			player.eventDisatcher.initializeFailedEvent -= OnInitializeFailedEvent;
			player.eventDisatcher.playEndEvent -= OnPlayEndEvent;
		}

		protected virtual void OnInitializedEvent() {
			onInitialized.Invoke();
		}
		protected virtual void OnInitializeFailedEvent(Exception exception) {
			exceptionInitializeFailed = exception;
			onInitializeFailed.Invoke();
		}
		protected virtual void OnPlayEndEvent() {
			onPlayEnd.Invoke();
		}

		/// <summary>
		/// Copies the serialized inspector values into the player through the property setters.
		/// </summary>
		public virtual void OnInitPlayer() {
			url = m_Url;
			playOnLoaded = m_PlayOnLoaded;
			loop = m_Loop;
			playbackSpeed = m_PlaybackSpeed;
		}

		[NonSerialized]
		bool initPlayer = false;
		/// <summary>
		/// Runs at most once between enable and disable; OnDisable clears the flag.
		/// </summary>
		public void InitPlayer() {
			if(initPlayer) return;
			initPlayer = true;

			OnInitPlayer();
		}

		protected override void OnEnable() {
			base.OnEnable();

			InitPlayer();

			if(!Application.isPlaying) RegisterEvent();

			// Auto-load happens only in play mode and only when this player is not attached to
			// another.
			if(Application.isPlaying && playerAttached == null && loadOnAwake) Load(url);
		}
		protected override void OnDisable() {
			base.OnDisable();
			initPlayer = false;

			if(!Application.isPlaying) DeRegisterEvent();
			// Disabling closes the media, so re-enabling needs a new Load.
			UnLoad();
		}
		protected override void OnDestroy() {
			base.OnDestroy();
			if(Application.isPlaying) DeRegisterEvent();
		}
		
		void Update() {
			OnUpdate();
		}
		protected virtual void OnUpdate() {
			// In edit mode the player does not advance here; the public Update(deltaTime) lets a
			// caller drive it.
			if(Application.isPlaying) player.Update(Time.deltaTime);
		}
		public void Update(float deltaTime) {
			player.Update(deltaTime);
		}

		public void Load(string filePath) {
			Debug.Log(System.DateTime.Now + " Load.." + filePath);
			url = filePath;
			player.Open(filePath);
		}

		public void UnLoad() {
			Debug.Log(System.DateTime.Now + " UnLoad");
			player.Close();
		}

		public void Play() {
			player.Play();
		}

		public void Pause() {
			player.Pause();
		}

		/// <summary>
		/// The time is in milliseconds.
		/// </summary>
		public void Seek(float timeMs) {
			player.Seek(timeMs);
		}

		/// <summary>
		/// Stopping is the same as unloading.
		/// </summary>
		public void Stop() {
			UnLoad();
		}

	}

}
