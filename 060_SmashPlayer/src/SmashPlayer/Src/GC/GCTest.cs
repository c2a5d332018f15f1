/*
 * On start, hooks Unity's main-thread and threaded log callbacks, writes a marker log line, and
 * starts a GCThread through Run. Both handlers have empty bodies. The pool holds GCItem objects
 * and has no get or release callbacks.
 */
using System;

using UnityEngine;

using SmashPlayer.Src.Pool;

namespace SmashPlayer.Src.GC {
	public class GCTest : MonoBehaviour{

		class GCItem{}
		ObjectPool<GCItem> gcItemPool = new ObjectPool<GCItem>(null, null);

		// Use this for initialization
		void Start () {
			Application.logMessageReceived += logMessageReceived;
			Application.logMessageReceivedThreaded += logMessageReceivedThreaded;
			Debug.Log("=======");
			GCThread thread = new GCThread();
			thread.Run();
        }

		void logMessageReceived(string condition, string stackTrace, LogType type){

		}

		void logMessageReceivedThreaded(string condition, string stackTrace, LogType type){
        }
	
		// Update is called once per frame
		void Update () {
		}
	}
}
