/*
 * One playlist row. Init stores a file path and shows its file name. Turning the toggle on raises
 * onPlayFile with that path; turning it off raises nothing.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

using System.IO;

namespace SmashPlayer.Src.Player {
	public class PlayFile : MonoBehaviour {

		public Toggle toggle;
		public Text txtFile;

		// Use this for initialization
		void Start () {
			toggle.onValueChanged.AddListener(OnClick);
		}

		/// <summary>
		/// A concrete subclass so the string event can be instantiated.
		/// </summary>
		public class PlayFileEvent : UnityEvent<string>{}
		public UnityEvent<string> onPlayFile = new PlayFileEvent();

		string filePath = string.Empty;
		public void Init( string filePath ) {

			this.filePath = filePath;

			txtFile.text = Path.GetFileName(filePath);
		}

		void OnClick(bool value){
			if(value){
				onPlayFile.Invoke(filePath);
			}
		}
	}
}
