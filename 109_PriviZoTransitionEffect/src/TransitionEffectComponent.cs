/*
 * Acts as a process-wide facade over one EffectManager. Initialize creates a root GameObject that
 * persists across scene loads, adds the manager to it and sets the shared asset bundle folder. It
 * then subscribes private handlers to the manager's events. Each handler forwards to the matching
 * public UnityAction field when a caller has set one. The start, query and exit methods pass
 * straight through to the manager. They silently do nothing until Initialize has run, because
 * _effectMgr stays null until then.
 */
namespace PriviZo.TransitionEffect
{
	using System.Collections.Generic;
	using UnityEngine;
	using UnityEngine.Events;

	public class TransitionEffectComponent
	{
		/// <summary>
		/// Double-checked locking creates a single instance even if threads race on first access.
		/// The outer check avoids taking the lock after that.
		/// </summary>
		public static TransitionEffectComponent Instance
		{
			get
			{
				if(_instance == null)
				{
					lock( locker )
					{
						if(_instance == null)
						{
							_instance = new TransitionEffectComponent();
						}
					}
				}

				return _instance;
			}
		}

		public GameObject _rootGObj = null;

		private static TransitionEffectComponent _instance = null;
		private static object locker = new object();

		/// <summary>
		/// Every public operation tests this before using it.
		/// </summary>
		private EffectManager _effectMgr = null;

		/// <summary>
		/// Callers assign these listeners. The private handlers at the bottom invoke them and skip
		/// any that are null.
		/// </summary>
		public UnityAction OnTransitEffectEndListener = null;
		public UnityAction OnTransEffectMidListener = null;
		public UnityAction OnTransEffectAddCompListener = null;
		public UnityAction OnTransitEffectStartListener = null;
		public UnityAction OnTransEffectPathStartListener = null;
		public UnityAction OnTransitEfctCompletedListener = null;
		public UnityAction OnTransitExitListener = null;

		public int MainCamCullingMask { get; set; }

		public EffectManager EffectMgr
		{
			get {
				return _effectMgr;
			}
		}

		public void Initialize(string assetbundlePath)
		{
			string name = "TransitionEffect";
			// An existing root is reused, so a repeated call does not create a second GameObject.
			if(_rootGObj == null)
			{
				_rootGObj = new GameObject(name);
				GameObject.DontDestroyOnLoad(_rootGObj);
			}

			if(_rootGObj != null)
			{
				_effectMgr = _rootGObj.AddComponent<EffectManager>();
				// The folder is set before Init so code reached from Init can build asset bundle
				// paths from it.
				EffectManager.DefaultAssetBundleFolder = assetbundlePath;
				// Removing each handler before adding it keeps it from being subscribed twice to
				// the same manager.
				_effectMgr.OnTransEffectInListener -= this.OnTransitEffectStart;
				_effectMgr.OnTransEffectInListener += this.OnTransitEffectStart;

				_effectMgr.OnTransEffectAddCompListener -= this.OnTransEffectAddComp;
				_effectMgr.OnTransEffectAddCompListener += this.OnTransEffectAddComp;

				_effectMgr.OnTransEffectOutListener -= this.OnTransitEffectEnd;
				_effectMgr.OnTransEffectOutListener += this.OnTransitEffectEnd;

				_effectMgr.OnTransEffectMidListener -= this.OnTransitEffectMid;
				_effectMgr.OnTransEffectMidListener += this.OnTransitEffectMid;

				_effectMgr.OnTransitEfctCompletedListener -= this.OnTransitEffectComplete;
				_effectMgr.OnTransitEfctCompletedListener += this.OnTransitEffectComplete;

				_effectMgr.OnTransEffectPathStart -= this.OnTransitionPathStart;
				_effectMgr.OnTransEffectPathStart += this.OnTransitionPathStart;

				_effectMgr.Init(_rootGObj);
			}
		}

		public void Destroy()
		{
			// Unity defers GameObject.Destroy to the end of the frame, so _effectMgr can still be
			// used on the next lines.
			GameObject.Destroy(_rootGObj);
			if(_effectMgr != null)
			{
				_effectMgr.Destroy();
			}
		}

		public void Exit()
		{
			if(_effectMgr != null)
			{
				// The state is read before StopEffect so the exit listener fires only when an
				// effect was running at the moment of the call.
				bool wasPlaying = _effectMgr.bPlaying;
				_effectMgr.StopEffect();
				if(wasPlaying && OnTransitExitListener != null)
				{
					OnTransitExitListener();
				}
			}
		}

		/// <summary>
		/// T picks the effect class. All arguments are forwarded unchanged, and speed defaults to
		/// 1.
		/// </summary>
		public void StartEffect<T>(Vector3 startPos, Vector3 destPos, Vector3 startRot, Vector3 destRot, bool bMoveBack = false, float speed = 1.0f)
			where T : EffectBase
		{
			if(_effectMgr != null)
			{
				_effectMgr.StartEffect<T>(startPos, destPos, startRot, destRot, bMoveBack, speed);
			}
		}
		/// <summary>
		/// Selects the effect by enum value and forwards the two path strings and the data key to
		/// the manager.
		/// </summary>
		public void StartEffect(EffectType effectType, Vector3 startPos, Vector3 destPos, 
			Vector3 startRot, Vector3 destRot, string pathXml1, string pathXml2, string effectDataKey, bool bMoveBack = false, float speed = 1.0f)
		{
			if(_effectMgr != null)
			{
				_effectMgr.StartEffect(effectType, startPos, destPos, startRot, destRot, pathXml1, pathXml2, effectDataKey, bMoveBack, speed);
			}
		}

		/// <summary>
		/// The given items are handed to the manager's 2D move effect.
		/// </summary>
		public void StartTwoDMoveEffect(Vector3 startPos, Vector3 destPos,
			Vector3 startRot, Vector3 destRot, List<GameObject> items, bool bMoveBack = false, float speed = 1.0f)
		{
			if(_effectMgr != null)
			{
				_effectMgr.Start2DMoveEffect(startPos, destPos, startRot, destRot, items, bMoveBack, speed);
			}
		}
		public void StartTwoDFadeEffect(Vector3 startPos, Vector3 destPos,
			Vector3 startRot, Vector3 destRot,
			string pathXml1, string pathXml2, string effectDataKey,
			List<GameObject> items, 
			bool bMoveBack = false, float speed = 1.0f)
		{
			if (_effectMgr != null)
			{
				_effectMgr.StartTwoDFadeEffect(startPos, destPos, startRot, destRot, pathXml1, pathXml2, effectDataKey, items, bMoveBack, speed);
			}
		}
		/// <summary>
		/// Returns false before Initialize or after the manager is gone.
		/// </summary>
		public bool IsPlaying()
		{
			bool isPlaying = false;
			if(_effectMgr != null)
			{
				isPlaying = _effectMgr.bPlaying;
			}
			return isPlaying;
		}

		/// <summary>
		/// Each handler below relays one manager event to its public listener.
		/// </summary>
		private void OnTransEffectAddComp()
		{
			if(OnTransEffectAddCompListener != null)
			{
				OnTransEffectAddCompListener();
			}
		}

		private void OnTransitEffectStart()
		{
			if(OnTransitEffectStartListener != null)
			{
				OnTransitEffectStartListener();
			}
		}

		private void OnTransitEffectEnd()
		{
			if(OnTransitEffectEndListener != null)
			{
				OnTransitEffectEndListener();
			}
		}

		private void OnTransitEffectComplete()
		{
			if(OnTransitEfctCompletedListener != null)
			{
				OnTransitEfctCompletedListener();
			}
		}

		private void OnTransitEffectMid()
		{
			if(OnTransEffectMidListener != null)
			{
				OnTransEffectMidListener();
			}
		}

		private void OnTransitionPathStart()
		{
			if(OnTransEffectPathStartListener != null)
			{
				OnTransEffectPathStartListener();
			}
		}
	}
}
