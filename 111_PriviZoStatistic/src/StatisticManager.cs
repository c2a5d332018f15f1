/*
 * Wraps a native analytics library behind a lazily created singleton that forwards initialization,
 * login, events, attribute maps, exceptions and debug mode through P/Invoke. The event, exception
 * and debug-mode wrappers do nothing until Initialize succeeds, because they check a flag that
 * only a successful Init sets. Release, Login and Logout go straight to the library without that
 * check. Dictionary attributes are copied into fixed-size key/value structs, each marshalled into
 * its own unmanaged block, and the pointers are passed to the native call and freed afterwards. A
 * tag component marks objects, and SelectStatistic walks up from a clicked object to the nearest
 * tag to record its event.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using UnityEngine.UI;

namespace PriviZo.Statistic {
    /// <summary>
    /// Cast to int and passed as Init's last argument; Produce is 0, which matches that parameter's
    /// default.
    /// </summary>
    public enum StatisticEnvType {
        Produce = 0,
        Integration = 1,
        PreProduce = 2,
    }

	public class StatisticManager { 
		/// <summary>
		/// Only sdkDirectory is marshalled as UTF-16 (LPWStr); the other strings use the default
		/// ANSI marshalling.
		/// </summary>
		[DllImport("libNDDataSdkEx", EntryPoint="Init")]
		static extern bool Init([MarshalAs(UnmanagedType.LPWStr)]string sdkDirectory, string appKey, string lpszAppVer, string lpszChannel, int envType=0);

		[DllImport("libNDDataSdkEx", EntryPoint="Release")]
		static extern void Release();

		[DllImport("libNDDataSdkEx", EntryPoint="Login")]
		static extern void Login (long userId, string accountId);

		[DllImport("libNDDataSdkEx", EntryPoint="Logout")]
		static extern void Logout();

		[DllImport("libNDDataSdkEx", EntryPoint="AddEvent")]
		static extern void AddEvent(string eventId);

		[DllImport("libNDDataSdkEx", EntryPoint="AddEventAttribute")]
		static extern void AddEventAttribute(string eventId, string attribute);

		/// <summary>
		/// mapAttributes holds pointers to unmanaged MapNode blocks, and count gives how many there
		/// are.
		/// </summary>
		[DllImport("libNDDataSdkEx", EntryPoint="AddEventMap")]
		static extern void AddEventMap(string eventId, System.IntPtr[] mapAttributes, int count);

		[DllImport("libNDDataSdkEx", EntryPoint="AddEventMapValue")]
		static extern void AddEventMapValue(string eventId, System.IntPtr[] mapAttributes, int count, int value);

		[DllImport("libNDDataSdkEx", EntryPoint="AddException")]
		static extern bool AddException(string exceptionType, int level, string exceptionDescription);

		[DllImport("libNDDataSdkEx", EntryPoint="SetDebugMode")]
		static extern void SetDebugMode( bool isDebugMode);

		static StatisticManager _instance = null;
		static object _locker = new object();
		/// <summary>
		/// Double-checked locking: the outer test skips the lock once the instance exists, and the
		/// inner test stops two threads that both saw null from each creating one.
		/// </summary>
		public static StatisticManager Instance {
			get{ 
				if(_instance == null) {
					lock(_locker) {
						if(_instance == null) {
				            _instance = new StatisticManager();
						}
					}
				}
				return _instance;
			}
		}

		/// <summary>
		/// Set only when native Init returns true, and never cleared in this class.
		/// </summary>
		bool _initDone = false;
		private StatisticManager(){
		}

		public bool Initialize(string sdkDirectory, string appKey, string appVersion, string channel, bool debugMode=false, 
			StatisticEnvType envType=StatisticEnvType.Produce) {
			if(Init(sdkDirectory, appKey, appVersion, channel, (int)envType)) {
				Debug.Log("StatisticManager init success");
				_initDone = true;
				// Applied only after the flag is set, because DebugMode ignores calls while
				// _initDone is false.
				DebugMode(debugMode);
			}else {
				Debug.LogError("StatisticManager init error");
			}
			return _initDone;
		}

		public void DoRelease(){
			Release();
		}

		public void LogIn(long userId, string accountId="") {
			Login (userId, accountId);
		}

		public void LogOut() {
			Logout ();
		}

		public void StatisticEvent(string eventId) {
			if (_initDone) {
				AddEvent (eventId);
			}
		}

		public void StatisticEvent(string eventId, string eventAttribute) {
			if (_initDone) {
				AddEventAttribute(eventId, eventAttribute);
			}
		}
		
		/// <summary>
		/// Each string is marshalled inline into a fixed 260-character buffer, so longer keys or
		/// values are truncated by the marshaller.
		/// </summary>
		struct MapNode{
			[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 260)]
			public string Key;
			[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 260)]
			public string Value;
		}
		/// <summary>
		/// Does nothing for a null or empty eventId or a null or empty dictionary. For example, two
		/// entries give two nodes, two blocks of Marshal.SizeOf(MapNode) bytes each, and count 2.
		/// </summary>
		public void StatisticEventMap(string eventId, Dictionary<string, string> dicAttributes) {
			if (_initDone && !string.IsNullOrEmpty(eventId) && dicAttributes != null && dicAttributes.Count > 0) {
                MapNode[] nodes = new MapNode[dicAttributes.Count];
                int i = 0;
                // Nodes are filled in dictionary enumeration order, with i as the next free slot.
                foreach (string key in dicAttributes.Keys) {
                    MapNode node;
                    node = new MapNode();
                    node.Key = key;
                    node.Value = dicAttributes[key];
                    nodes[i] = node;
                    ++i;
                }

                int count = dicAttributes.Count;
                int size = Marshal.SizeOf(typeof(MapNode));
                System.IntPtr[] ptrs = new System.IntPtr[count];
                for(int j=0; j<count; ++j) {
                    ptrs[j]= Marshal.AllocHGlobal(size);
                    // false because the freshly allocated block holds no earlier structure to
                    // release.
                    Marshal.StructureToPtr(nodes[j],ptrs[j],false);
                }
                AddEventMap(eventId, ptrs, count);
                // The blocks are freed as soon as the native call returns, so the native side
                // cannot keep these pointers.
                for(int j=0; j<count; ++j) {
                    Marshal.FreeHGlobal(ptrs[j]);
                }
            }
		}

		/// <summary>
		/// Uses the same marshalling as the overload above and also passes value to the native map
		/// call.
		/// </summary>
		public void StatisticEventMap(string eventId, Dictionary<string, string> dicAttributes, int value) {
			if (_initDone && !string.IsNullOrEmpty(eventId) && dicAttributes != null && dicAttributes.Count > 0) {
				MapNode[] nodes = new MapNode[dicAttributes.Count];
				int i = 0;
				foreach(string key in dicAttributes.Keys) {
					MapNode node;
					node = new MapNode();
					node.Key = key;
					node.Value = dicAttributes[key];
					nodes[i] = node;
					++i;
				}

				int count = dicAttributes.Count;
				int size = Marshal.SizeOf(typeof(MapNode));
				System.IntPtr[] ptrs = new System.IntPtr[count];
				for(int j=0; j<count; ++j) {
					ptrs[j]= Marshal.AllocHGlobal(size);
					Marshal.StructureToPtr(nodes[j],ptrs[j],false);
				}
				AddEventMapValue(eventId, ptrs, count, value);
				for(int j=0; j<count; ++j) {
					Marshal.FreeHGlobal(ptrs[j]);
				}
			}
		}
		
		public void StatisticException(string exceptionType, int level, string exceptionDescription) {
			if (_initDone) {
				AddException(exceptionType, level, exceptionDescription);
			}
		}
		
		public void DebugMode(bool isDebugMode) {
			if(_initDone) {
				SetDebugMode(isDebugMode);
			}
		}

		/// <summary>
		/// Reuses an existing tag rather than adding a second one. A null or empty eventTag leaves
		/// the current tag text unchanged, and a null target returns null.
		/// </summary>
		public StatisticTag AddStatisticTag(GameObject target, string eventTag){
			if (target == null)
				return null;

			StatisticTag statisticTag = target.GetComponent<StatisticTag>();
			if(statisticTag == null){
				statisticTag = target.AddComponent<StatisticTag>();
			}
			if(!string.IsNullOrEmpty(eventTag)){
				statisticTag.EventTag = eventTag;
			}
			return statisticTag;
		}

		public void SelectStatistic(GameObject target) {
			
			if(target!=null)
			{
				// Checks the clicked object first and then its ancestors, so a click on a child
				// counts for a tagged parent.
				var statisticTag = GetComponentInParent<StatisticTag>(target);
				if(statisticTag!=null && !string.IsNullOrEmpty(statisticTag.EventTag))
				{
					// The Selectable is read from the tag's object, not the clicked one. A
					// non-interactable Selectable suppresses the event, while an object without a
					// Selectable records it.
					var select = statisticTag.GetComponent<Selectable>();
					if(select!=null)
					{
						if(select.interactable)
						{
							StatisticEvent(statisticTag.EventTag);
							Debug.Log(string.Format("Click StatisticEvent: Name:{0} TAG:{1}",statisticTag.name,statisticTag.EventTag));
						}
					}
					else
					{
						StatisticEvent(statisticTag.EventTag);
						Debug.Log(string.Format("Click StatisticEvent: Name:{0} TAG:{1}",statisticTag.name,statisticTag.EventTag));
					}
				}
			}
		}


		/// <summary>
		/// Recurses up the transform chain and returns the first T found on obj or an ancestor, or
		/// null at the root.
		/// </summary>
		private static T GetComponentInParent<T>(GameObject obj) where T : Component
		{
			T tr = default(T);
			tr = obj.GetComponent<T>();
			if (tr == null)
			{
				Transform parent = obj.transform.parent;
				if (parent != null)
				{
					tr = GetComponentInParent<T>(parent.gameObject);
				}
			}
			return tr;
		}
	}

	/// <summary>
	/// Only stores the event name that SelectStatistic reports.
	/// </summary>
	public class StatisticTag:MonoBehaviour
	{
		private string _eventTag;

		public string EventTag { 
			get { return _eventTag; } 
			set { _eventTag = value; }
		}
	}

}
