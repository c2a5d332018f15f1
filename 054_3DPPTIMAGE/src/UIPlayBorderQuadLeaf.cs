/*
 * Loads five PNG frame sequences from folders under a shared image frame path and plays them onto
 * the corners and edges of a child UIBorderQuadLeaf. Start binds each UIFrameAnimation's
 * OnDrawFrame to sprite slots, then starts one loading coroutine per folder. A counter tracks
 * loads in flight; when it returns to zero the sprite lists go to the animators and OnImagesLoaded
 * fires.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using System.IO;

namespace _3DPPT_IMAGE
{
	public class UIPlayBorderQuadLeaf : MonoBehaviour
	{
		//5种边框是用来 呈现5种不同的动画帧序列
		[SerializeField]
		public string coner0Dir = string.Empty;
		[SerializeField]
		public string coner1Dir = string.Empty;
		[SerializeField]
		public string coner2Dir = string.Empty;
		[SerializeField]
		public string edge0Dir = string.Empty;
		[SerializeField]
		public string edge1Dir = string.Empty;
		List<Sprite> corner0Sprites = new List<Sprite>();
		List<Sprite> corner1Sprites = new List<Sprite>();
		List<Sprite> corner2Sprites = new List<Sprite>();
		List<Sprite> edge0Sprites = new List<Sprite>();
		List<Sprite> edge1Sprites = new List<Sprite>();

		//这个参数用来记录 尚未完成的载入任务数
		int loadRefCount = 0;

		//所有动画帧序列载入完成后回调
		public OnVoidHandler OnImagesLoaded;
		void Awake() {
		}

		[SerializeField]
		UIFrameAnimation frameConer0;
		[SerializeField]
		UIFrameAnimation frameConer1;
		[SerializeField]
		UIFrameAnimation frameConer2;
		[SerializeField]
		UIFrameAnimation frameEdge0;
		[SerializeField]
		UIFrameAnimation frameEdge1;
		UIBorderQuadLeaf uiBorder;
		void Start() {
			uiBorder = GetComponentInChildren<UIBorderQuadLeaf> ();
			// Without the child border the component disables itself and skips all wiring and
			// loading.
			if (uiBorder == null) {
				enabled = false;
				Debug.LogError ("missing <UIBorderQuadLeaf> component!");
				return;
			}

			frameConer0.OnDrawFrame = (Sprite sprite) => {
				uiBorder.corner_0 = sprite;
			};
			// If this slot shares corner 0's animator, a separate one with the same FPS is added
			// on that GameObject; otherwise assigning OnDrawFrame below would replace corner 0's
			// callback.
			if (frameConer1 == frameConer0) {
				frameConer1 = frameConer0.gameObject.AddComponent<UIFrameAnimation> ();
				frameConer1.FPS = frameConer0.FPS;
			}
			frameConer1.OnDrawFrame = (Sprite sprite) => {
				uiBorder.corner_1 = sprite;
			};
			if (frameConer2 == frameConer0) {
				frameConer2 = frameConer0.gameObject.AddComponent<UIFrameAnimation> ();
				frameConer2.FPS = frameConer0.FPS;
			}
			frameConer2.OnDrawFrame = (Sprite sprite) => {
				uiBorder.corner_2 = sprite;
			};
			if (frameEdge0 == frameConer0) {
				frameEdge0 = frameConer0.gameObject.AddComponent<UIFrameAnimation> ();
				frameEdge0.FPS = frameConer0.FPS;
			}
			// One edge sequence drives all four edge sprites, so they stay in step.
			frameEdge0.OnDrawFrame = (Sprite sprite) => {
				uiBorder.edgeTop = sprite;
				uiBorder.edgeLeft = sprite;
				uiBorder.edgeRight = sprite;
				uiBorder.edgeBot = sprite;
			};
			if (frameEdge1 == frameConer0) {
				frameEdge1 = frameConer0.gameObject.AddComponent<UIFrameAnimation> ();
				frameEdge1.FPS = frameConer0.FPS;
			}
			frameEdge1.OnDrawFrame = (Sprite sprite) => {
				uiBorder.edge_1 = sprite;
			};

			string frameDir = Singleton<ImageCompInitialize>.Instance.imageFramePath;

			LoadAllImages (Path.Combine (frameDir, coner0Dir), corner0Sprites);
			LoadAllImages (Path.Combine (frameDir, coner1Dir), corner1Sprites);
			LoadAllImages (Path.Combine (frameDir, coner2Dir), corner2Sprites);
			LoadAllImages (Path.Combine (frameDir, edge0Dir), edge0Sprites);
			LoadAllImages (Path.Combine (frameDir, edge1Dir), edge1Sprites);
		}

		void LoadAllImages(string dir, List<Sprite> sprites) {
			// The increment precedes StartCoroutine, so the count is already raised if the
			// coroutine finishes within that call.
			IncreseTaskCount ();
			StartCoroutine (LoadAllImages (dir, sprites, DecreseTaskCount));
		}

		void IncreseTaskCount() {
			++loadRefCount;
		}

		//计数归零时表示全部载入完毕
		void DecreseTaskCount() {
			--loadRefCount;
			if (loadRefCount == 0) {
				AllImagesLoaded ();
			}
		}

		void AllImagesLoaded() {
			// The animators get the same list instances the coroutines filled, not copies.
			frameConer0.frames = corner0Sprites;
			frameConer1.frames = corner1Sprites;
			frameConer2.frames = corner2Sprites;
			frameEdge0.frames = edge0Sprites;
			frameEdge1.frames = edge1Sprites;

			if (OnImagesLoaded != null)
				OnImagesLoaded ();
		}

		IEnumerator LoadAllImages(string dir, List<Sprite> sprites, OnVoidHandler OnLoaded) {
			// Clearing first means a rerun for the same folder replaces frames instead of
			// appending.
			sprites.Clear ();
			List<string> paths = new List<string> ();
			GetAllImages (paths, dir);
			double startTime = Time.time;
			for (int i = 0; i < paths.Count; i++) {
				string path = paths [i];
				// Each file is read through a file URL and awaited before the next, so frames keep
				// the order the directory listing returned.
				WWW www = new WWW (string.Format ("file://{0}", path));
				yield return www;
				if (www != null) {
					Texture2D tex = www.texture;
					sprites.Add (Sprite.Create (tex, new Rect(0,0,tex.width, tex.height), 0.5f * Vector2.one));
				}
				if (www.isDone) {
					www.Dispose ();
				}
			}

			// Reached even when no files were found, so an empty or missing folder still counts
			// down.
			if (OnLoaded != null)
				OnLoaded ();
		}

		void GetAllImages(List<string> imagesPath, string dirPath) {
			DirectoryInfo dir = new DirectoryInfo (dirPath);
			imagesPath.Clear ();
			if (!dir.Exists)
				return;
			FileSystemInfo[] fileinfo = dir.GetFileSystemInfos ();
			foreach (FileSystemInfo fi in fileinfo) {
				//判断输入的路径下的文件夹是否表示为DirectoryInfo类型
				if (File.GetAttributes (fi.FullName).CompareTo (FileAttributes.Directory) != 0) {
					// The last three characters are compared in lower case, so frame.PNG is kept
					// too.
					if (fi.FullName.Substring (fi.FullName.Length - 3).ToLower ().Equals ("png"))
						imagesPath.Add (fi.FullName);
				}
			}
		}
	}
}
