/*
 * Logs each Unity lifecycle step, including the constructor, so their order can be observed.
 * ExecuteInEditMode makes these messages appear in the editor outside play mode as well.
 */
using UnityEngine;


namespace SmashPlayer.Src.UnityComponent {
	[ExecuteInEditMode]
	public class TestUnityEditor : MonoBehaviour{
		public TestUnityEditor() {
			Debug.Log("Constructor");
		}

		void Awake() {
			Debug.Log("Awake");
		}
		// Use this for initialization
		void Start () {
			Debug.Log("Start");
		}
		
		void OnEnable(){
			Debug.Log("OnEnable");
		}
		
		void OnDisable(){
			Debug.Log("OnDisable");
		}

		void OnDestroy(){
			Debug.Log("OnDestroy");
		}

		void Update(){

		}

		[ContextMenu("DebugField")]
		void DebugField(){
		}
	}
}
