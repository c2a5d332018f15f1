/*
 * A lazily created singleton that acts as the media component's entry point. It builds video and
 * audio items from data objects, looks them up through ItemManager, and keeps shared screen and
 * mode state. Initialize sets the asset bundle paths, and EasyMovieUGUI later reads ABBundlePath
 * from there to load the blur shader. When the singleton is created it subscribes to the
 * selection-change event and hides the player controls of media items that drop out of the
 * selection. The host supplies the selection list and the camera rect through delegates; without
 * them, the fallbacks are null and Camera.main.rect.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace PriviZo.MediaComponent
{
	public class MediaModule
	{
		/// <summary>
		/// The first access creates the instance and with it the event subscription. Every later
		/// access returns that same object.
		/// </summary>
		public static MediaModule Instance
		{
			get
			{
				if (MediaModule.instance == null)
				{
					MediaModule.instance = new MediaModule();
				}
				return MediaModule.instance;
			}
		}

		/// <summary>
		/// The listener is added only here, so selection changes raised before Instance is first
		/// read reach no MediaModule handler.
		/// </summary>
		private MediaModule()
		{
			MediaModuleEvent.OnSelectedObjListChangeEvent.AddListener(new UnityAction<List<GameObject>>(this.OnSelectedObjListChange));
		}

		public List<GameObject> CurrentSelectedObjList
		{
			get
			{
				// Returns null when the host has set no delegate.
				if (this.GetCurrentSelectedObjListAction != null)
				{
					return this.GetCurrentSelectedObjListAction();
				}
				return null;
			}
		}

		public Font CustomFont
		{
			get
			{
				return this._customFont;
			}
		}

		public PPT_MODE CurPPTState
		{
			get
			{
				return this._curPPTState;
			}
			set
			{
				this._curPPTState = value;
			}
		}

		public float CurScreenRatio
		{
			get
			{
				return this.curScreenRatio;
			}
			set
			{
				// The value passes through GetScreenRatio first, so the stored ratio may differ
				// from the one assigned.
				this.curScreenRatio = this.GetScreenRatio(value);
			}
		}

		public Vector2 CurScreenResolution
		{
			get
			{
				return this.curScreenResolution;
			}
			set
			{
				this.curScreenResolution = value;
			}
		}

		/// <summary>
		/// Only an exact 2 is changed, for example 2 becomes 2 × 0.6 = 1.2. Every other value, such
		/// as 1.5, is returned unchanged.
		/// </summary>
		private float GetScreenRatio(float ratio)
		{
			if (ratio == 2f)
			{
				ratio *= 0.6f;
			}
			return ratio;
		}

		/// <summary>
		/// A null or empty list hides the controls of every audio and video item. Otherwise only
		/// the items missing from the list are hidden, and selected items are left as they are.
		/// </summary>
		private void OnSelectedObjListChange(List<GameObject> objList)
		{
			if (objList == null || objList.Count == 0)
			{
				using (Dictionary<GameObject, ItemAudio>.KeyCollection.Enumerator enumerator = ItemManager.Instance.DicItemAudio.Keys.GetEnumerator())
				{
					while (enumerator.MoveNext())
					{
						GameObject audioObject = enumerator.Current;
						ItemManager.Instance.DicItemAudio[audioObject].SetMediaPlrCtrlsVisible(false);
					}
				}
				using (Dictionary<GameObject, ItemVideo>.KeyCollection.Enumerator enumerator = ItemManager.Instance.DicItemVideo.Keys.GetEnumerator())
				{
					while (enumerator.MoveNext())
					{
						GameObject videoObject = enumerator.Current;
						ItemManager.Instance.DicItemVideo[videoObject].SetMediaPlrCtrlsVisible(false);
					}
					// This return comes after both dictionaries have been walked, so the selective
					// pass below is skipped.
					return;
				}
			}
			using (Dictionary<GameObject, ItemAudio>.KeyCollection.Enumerator enumerator = ItemManager.Instance.DicItemAudio.Keys.GetEnumerator())
			{
				while (enumerator.MoveNext())
				{
					GameObject audioObject = enumerator.Current;
					// Contains scans the list once for each key, so the cost grows with the item
					// count times the selection size.
					if (!objList.Contains(audioObject))
					{
						ItemManager.Instance.DicItemAudio[audioObject].SetMediaPlrCtrlsVisible(false);
					}
				}
			}
			using (Dictionary<GameObject, ItemVideo>.KeyCollection.Enumerator enumerator = ItemManager.Instance.DicItemVideo.Keys.GetEnumerator())
			{
				while (enumerator.MoveNext())
				{
					GameObject videoObject = enumerator.Current;
					if (!objList.Contains(videoObject))
					{
						ItemManager.Instance.DicItemVideo[videoObject].SetMediaPlrCtrlsVisible(false);
					}
				}
			}
		}

		/// <summary>
		/// Camera.rect is a normalized viewport rect, and AreaWidth and AreaHeight turn it into
		/// pixels. For example, a width of 0.5 on a 1920-pixel screen gives 960.
		/// </summary>
		public Rect MainCamFullRect
		{
			get
			{
				if (this.GetMainCamFullRectAction == null)
				{
					return Camera.main.rect;
				}
				return this.GetMainCamFullRectAction();
			}
		}

		public float AreaWidth
		{
			get
			{
				return this.MainCamFullRect.width * (float)Screen.width;
			}
		}

		public float AreaHeight
		{
			get
			{
				return this.MainCamFullRect.height * (float)Screen.height;
			}
		}

		/// <summary>
		/// Both bundle names are joined onto the given folder. This must run before any blur is
		/// first applied, because that step loads its shader from ABBundlePath.
		/// </summary>
		public void Initialize(string abPath)
		{
			EnvironmentConfig.ABBundlePath = Path.Combine(abPath, "3dppt_media.ab");
			EnvironmentConfig.ABStyleModelPath = Path.Combine(abPath, "3dppt_media_style.ab");
		}

		public void SetCustomFont(Font font)
		{
			this._customFont = font;
		}

		public void Load()
		{
		}

		/// <summary>
		/// Destroys the three shared objects held by MediaResources.
		/// </summary>
		public void UnLoad()
		{
			UnityEngine.Object.Destroy(MediaResources.UIFollow);
			UnityEngine.Object.Destroy(MediaResources.MediaCamera);
			UnityEngine.Object.Destroy(MediaResources.FullScreenCanvas);
		}

		/// <summary>
		/// Copies the interface values into a new ItemDataVideo. VideoPath and AbsolutePath come
		/// through an "as" cast, so the argument must really be an ItemDataVideo, or the
		/// dereference of null throws. ItemDataVideo fields not listed here keep their defaults.
		/// </summary>
		public GameObject CreateVideo(IItemVideoData itemVideoData, GameObject objVideoParent = null, UnityAction onVideoCreateCompletedCallback = null, string name = "default_video")
		{
			ItemDataVideo itemDataVideo = new ItemDataVideo
			{
				StartSetting = itemVideoData.StartSetting,
				MediaMode = itemVideoData.MediaMode,
				FullScreenMode = itemVideoData.FullScreenMode,
				bLoop = itemVideoData.BLoop,
				IsSwitchEffect = itemVideoData.IsSwitchEffect,
				bCtrlsHide = itemVideoData.BCtrlsHide,
				bRewindAfterEnding = itemVideoData.BRewindAfterEnding,
				volumn = itemVideoData.Volumn,
				Height = itemVideoData.Height,
				Width = itemVideoData.Width,
				LocalPosition = itemVideoData.LocalPosition,
				LocalRotation = itemVideoData.LocalRotation,
				LocalScale = itemVideoData.LocalScale,
				videoStyleID = itemVideoData.VideoStyleID,
				VideoPath = (itemVideoData as ItemDataVideo).VideoPath,
				AbsolutePath = (itemVideoData as ItemDataVideo).AbsolutePath
			};
			ItemVideo itemVideo = new ItemVideo(itemDataVideo, onVideoCreateCompletedCallback);
			// objVideoParent may be null, which is its default. The root is renamed only after
			// Create has built it.
			itemVideo.Create(objVideoParent, null);
			itemVideo.Root.name = name;
			return itemVideo.Root;
		}

		public ItemVideo GetVideo(GameObject objVideo)
		{
			return ItemManager.Instance.GetItemVideo(objVideo);
		}

		/// <summary>
		/// Mirrors CreateVideo for audio. AbsolutePath likewise requires the argument to be an
		/// ItemDataAudio.
		/// </summary>
		public GameObject CreateAudio(IItemAudioData itemAudioData, GameObject objAudioParent = null, UnityAction OnAudioCreateCompleted = null, string name = "default_audio")
		{
			ItemDataAudio itemDataAudio = new ItemDataAudio
			{
				isCrossPPTPlay = itemAudioData.IsCrossPPTPlay,
				isHideWhenPlay = itemAudioData.IsHideWhenPlay,
				isLoop = itemAudioData.IsLoop,
				startType = itemAudioData.StartType,
				volume = itemAudioData.Volume,
				controlTimer = itemAudioData.ControlTimer,
				LocalPosition = itemAudioData.LocalPosition,
				LocalRotation = itemAudioData.LocalRotation,
				LocalScale = itemAudioData.LocalScale,
				fileTitle = itemAudioData.FileTitle,
				AbsolutePath = (itemAudioData as ItemDataAudio).AbsolutePath
			};
			ItemAudio itemAudio = new ItemAudio(itemDataAudio, OnAudioCreateCompleted);
			itemAudio.Create(objAudioParent, null);
			itemAudio.Root.name = name;
			return itemAudio.Root;
		}

		public ItemAudio GetAudio(GameObject objAudio)
		{
			return ItemManager.Instance.GetItemAudio(objAudio);
		}

		public void SetFullScreenCanvasPlaneDistance(float distance)
		{
			MediaResources.SetFullScreenCanvasPlaneDistance(distance);
		}

		/// <summary>
		/// Set by the host so that CurrentSelectedObjList can read the current selection.
		/// </summary>
		public Func<List<GameObject>> GetCurrentSelectedObjListAction;

		private Font _customFont;

		/// <summary>
		/// When this is null, MainCamFullRect falls back to Camera.main.rect.
		/// </summary>
		public Func<Rect> GetMainCamFullRectAction;

		private PPT_MODE _curPPTState = PPT_MODE.EDIT_MODE;

		private float curScreenRatio = 1f;

		/// <summary>
		/// Used as the resolution until a caller assigns CurScreenResolution.
		/// </summary>
		private Vector2 curScreenResolution = new Vector2(1920f, 1200f);

		private static MediaModule instance = null;
	}
}
