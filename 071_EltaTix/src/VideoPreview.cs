/*
 * Previews a video resource inside the resource preview dialog, creating the video player view on
 * first entry and reusing it after that. SetData fills the title, size, tags and like count, then
 * plays a local copy or starts a download. Download status callbacks load the file once it
 * completes and move insertState from DownLoad back to Hide. Insert either uses the local file at
 * once or inserts a placeholder, and OnInsertComplete records the result.
 */
using System;
using EltaTix.ResourcesCenterData;
using EltaTix.ResourcesCenterData.DataModel;
using SylaTec;
using UnityEngine;
using UnityEngine.UI;

namespace EltaTix
{
	[UIResInfo(ResPath = "ThirdPlugins/3DPPTEditor/resourcecenter.ab", ResName = "DlgResourcePreview.prefab")]
	public class VideoPreview : PreviewWindowBase
	{
		private ResourceEntity _entity;
		protected VideoPlayerPreview videoPlayer;
		private string _tip;
		/// <summary>
		/// SetData and the callbacks dereference videoPlayer, so they depend on this setup having
		/// run.
		/// </summary>
		protected override void OnEnter()
		{
			base.OnEnter();
		    var parentFormBounce = this.transform;
		    var contetFormBounce = transform.Find("ResourcePreview")?.GetComponent<Transform>();
			
			contetFormBounce.AddComponent<FormBounce>();
			contetFormBounce.AddComponent<CanvasGroup>();
			parentFormBounce.AddComponent<FormBounce>();
			// The player prefab is instantiated once per dialog instance and made the first child
			// of _viewContent, so later siblings draw over it.
			if (videoPlayer == null)
			{
				GameObject go = RCUtil.LoadAsset<GameObject>("VideoView.prefab");
				GameObject playerGo = Instantiate(go) as GameObject;
				playerGo.transform.SetParent(_viewContent.transform, false);
				videoPlayer = playerGo.AddComponent<VideoPlayerPreview>();
				playerGo.transform.SetAsFirstSibling();
			}
			videoPlayer.Init();
			ShowPageSelector = false;
			SetContentBgColor(Color.black);
			if (_infoText) _infoText.gameObject.SetActive(true);		
            if (likedBtn) likedBtn.gameObject.SetActive(true);
            if (_thumListPanel) _thumListPanel.gameObject.SetActive(false);
			// Prefix for the progress text that OnItemProgressChanged builds.
			if (_progressTips) { _tip = "正在下载"; }
		}



		#region api

		public void SetData(ResourceEntity entity)
		{
			_entity = entity;

			// The cover thumbnail loads asynchronously and is passed to the player when it
			// arrives.
			ResourcesCenterDataMgr.Instance.LoadThumbnail(_entity.CoverUrl, (Texture2D t2d) =>
				{
					videoPlayer.SetTex(t2d);
				});
			
			insertState = PreviewInsertState.Hide;
			_titleText.fontSize = 16;
			_titleText.text = _entity.Title;
			_infoText.text = "文件大小：" + FileSizeToString(_entity.TotalSourceSize);
			newIcon.gameObject.SetActive(entity.IsNewTag);
			hotIcon.gameObject.SetActive(entity.IsHotTag);
			essenceIcon.gameObject.SetActive(entity.IsFineTag);

			ResourcesCenterDataMgr.Instance.UpdateDownloadsAndLikes(_entity.Identifier, (ResourcesCenterDataMgr.DownLoadLikeInfo info)=>
				{
					likedBtnText.text = string.Format("赞({0})", info.Likes);
				});

			// 本地已经存在视频 , 先从本地加载
            string loaclPath = ResourcesCenterDataMgr.Instance.LoadFile("Video", _entity.Identifier, "");
			if (!string.IsNullOrEmpty(loaclPath))
			{
				videoPlayer.LoadVideo(loaclPath);
			}
			else
			{
				// Without a local copy, the insert state shows downloading until
				// OnItemStatusChanged reports Complete or Error.
				insertState = PreviewInsertState.DownLoad;
                ResourcesCenterDataMgr.Instance.DownloadFile("Video", _entity);
			}
		}



		#endregion


		#region override from baseclass

		protected override void OnLikedBtn()
		{
			base.OnLikedBtn();
			ResourcesCenterDataMgr.Instance.UpdateDownloadsAndLikes(_entity.Identifier, (ResourcesCenterDataMgr.DownLoadLikeInfo info)=>
				{
					// The fetched like count is incremented locally before display, and the
					// cumulative info update is sent for this entity.
					info.Likes++;
					likedBtnText.text = string.Format("赞({0})",info.Likes);
					ResourcesCenterDataMgr.Instance.UpdataVideoCumulativeInfo(_entity.Identifier);
				});	
		}

		protected override void OnItemProgressChanged(string identifier, PriviZo.Network.ContentManager.DownloadObjectItem item)
		{
			if (item.downloadStatus == PriviZo.Network.ContentManager.DownloadStatus.Downloading)
			{
				if (_progressTips && _progressTips.gameObject.activeSelf)
				{
					// totalProgress is rounded to four decimals and then multiplied by 100; for
					// example, 0.25 shows the prefix followed by 25%.
					string text = string.Format("{0}{1}%",_tip , (Math.Round (item.totalProgress, 4)*100));
					_progressTips.text = text;
				}
			}
		}

		protected override void OnItemStatusChanged(PriviZo.Network.ContentManager.DownloadObjectItem newItem)
		{
			// Handles only status changes for this preview's entity. Complete loads the stored
			// file into the player, while Error only resets the insert state.
			if (_entity.Identifier == newItem.identifier)
			{
				if (newItem.downloadStatus == PriviZo.Network.ContentManager.DownloadStatus.Complete)
				{
                    string loaclPath = ResourcesCenterDataMgr.Instance.LoadFile("Video", _entity.Identifier, "");
					videoPlayer.LoadVideo(loaclPath);
					if (insertState == PreviewInsertState.DownLoad)
					{
						insertState = PreviewInsertState.Hide;
					}
				}
				else if (newItem.downloadStatus == PriviZo.Network.ContentManager.DownloadStatus.Error)
				{
					if (insertState == PreviewInsertState.DownLoad)
					{
						insertState = PreviewInsertState.Hide;
					}
				}
			
			}
		}

		protected override void OnInsertBtn()
		{
			base.OnInsertBtn();
		
            string loaclPath = ResourcesCenterDataMgr.Instance.LoadFile("Video", _entity.Identifier, "");
			// A video already stored locally is inserted at once and reported as successful.
			if (!string.IsNullOrEmpty(loaclPath))
			{
                InsertItemVideo insertAction = new InsertItemVideo();
                insertAction.Insert(loaclPath, null);
				OnInsertComplete(true);
			}
			else
			{
				insertState = PreviewInsertState.DownLoad;
                // Otherwise a placeholder insert is started with OnInsertComplete as its callback,
                // and the state stays DownLoad until that callback runs.
                InsertPlaceholder ip = new InsertPlaceholder();
                ip.onInsertComplete = OnInsertComplete;
                ip.FakeInsert("Video", _entity);
			}

		}

        protected override void OnFullScreenBtn()
        {
            base.OnFullScreenBtn();
            var view = UIManager.Instance.Open<VideoPreviewFullScreen>();
            view.SetData(_entity);
        }

		/// <summary>
		/// Maps the insert result to InsertComplet on success and InsertFalse on failure.
		/// </summary>
		protected void OnInsertComplete(bool complete)
		{
			if (complete)
			{
				insertState = PreviewInsertState.InsertComplet;
			}
			else
			{
				insertState = PreviewInsertState.InsertFalse;
			}
		}

		#endregion

	}
}
