/*
 * On start, lists the MediaTests folder under streaming assets, skipping Unity .meta entries, and
 * creates one PlayFile row per entry under this object. Selecting a row loads its path into the
 * assigned controller.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

using System.IO;

namespace SmashPlayer.Src.Player {
	public class PlayList : MonoBehaviour {

		public SmashPlayController player;
		public GameObject prefabPlayFile;

		// Use this for initialization
		void Start () {

			string dirPath = Path.Combine(Application.streamingAssetsPath, "MediaTests");
			List<FileSystemInfo> files = GetFiles(dirPath);

			CreatePlayList(files);
		}

		void CreatePlayListItem(string filePath){
			GameObject go = GameObject.Instantiate(prefabPlayFile);
			// Rows are parented under this object, so its layout arranges them.
			go.transform.SetParent(this.transform);
			// Activated explicitly in case the prefab is stored inactive.
			go.SetActive(true);

			PlayFile playFile = go.GetComponent<PlayFile>();
			playFile.Init(filePath);
			playFile.onPlayFile.AddListener(this.OnPlayItem);
		}

		List<FileSystemInfo> GetFiles(string dir){
			List<FileSystemInfo> files = new List<FileSystemInfo>();
			// If the folder is missing or unreadable, a warning is logged and an empty list is
			// returned, so no rows are created.
			try{
				DirectoryInfo info = new DirectoryInfo(dir);
				// Subdirectories are returned along with files, so each one also gets a row.
				FileSystemInfo[] subs = info.GetFileSystemInfos();

				for(int i=0; i<subs.Length; i++){
					FileSystemInfo fsi = subs[i];
					if(!fsi.FullName.EndsWith(".meta")) files.Add(fsi);
				}


			}catch(Exception e){
				Debug.LogWarning("GetFiles Error:" + e + "," + e.StackTrace);
			}

			return files;
		}

		void CreatePlayList(List<FileSystemInfo> files){
			for(int i=0; i<files.Count; i++){
				FileSystemInfo fsi = files[i];

				CreatePlayListItem(fsi.FullName);
			}
		}

		void OnPlayItem(string filePath){
			// With no controller assigned, selection is ignored.
			if(player != null)player.Load(filePath);
		}

	}
}
