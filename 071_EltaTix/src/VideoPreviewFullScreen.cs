/*
 * Plays one video resource in the full-screen preview window. OnEnter creates the video view once
 * and initialises it on every entry. SetData gives the page selector a single item built from the
 * cover image. It plays the local file if there is one; otherwise it starts a download, and
 * OnItemStatusChanged loads the video once that download reports Complete.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using EltaTix.ResourcesCenterData.DataModel;
using EltaTix.ResourcesCenterData;

namespace EltaTix
{
    [UIResInfo(ResPath = "ThirdPlugins/3DPPTEditor/resourcecenter.ab", ResName = "ResourcePreviewFull.prefab")]
    public class VideoPreviewFullScreen : FullPreviewBase
    {
        private ResourceEntity _entity;
        protected VideoPlayerPreview videoPlayer;

        protected override void OnEnter()
        {
            base.OnEnter();
            if (videoPlayer == null)
            {
                GameObject prefab = RCUtil.LoadAsset<GameObject>("VideoView.prefab");
                GameObject go = Instantiate(prefab);
                go.transform.SetParent(_viewContent.transform, false);
                videoPlayer = go.AddComponent<VideoPlayerPreview>();
            }
            // Init runs on every entry, including when the player object already exists from an
            // earlier opening.
            videoPlayer.Init();
            ShowPageSelector = false;
            SetContentBgColor(Color.black);
        }

        public void SetData(ResourceEntity entity)
        {
            _entity = entity;
            // The cover thumbnail is requested with an empty callback, so the texture it returns
            // is not used here.
            ResourcesCenterDataMgr.Instance.LoadThumbnail(_entity.CoverUrl, delegate (Texture2D t2d){});
            List<ItemEntity> entitys = new List<ItemEntity>();
            ItemEntity item = new ItemEntity();
            item.identifier = _entity.Identifier;
            item.thumImgUrl = _entity.CoverUrl;
            item.previewImgUrl = _entity.CoverUrl;
            entitys.Add(item);

            // Only one item, at index 0, so the selector holds just this video; the cover URL
            // serves as both its thumbnail and its preview image.
            SetItemEntities(entitys, 0);

            //视频播放
            string filePath = ResourcesCenterDataMgr.Instance.LoadFile("Video", _entity.Identifier);
            if (!string.IsNullOrEmpty(filePath))
            {
                videoPlayer.LoadVideo(filePath);
            }
            else ResourcesCenterDataMgr.Instance.DownloadFile("Video", _entity);
        }

        protected override void OnItemStatusChanged(PriviZo.Network.ContentManager.DownloadObjectItem newItem)
        {
            base.OnItemStatusChanged(newItem);
            // Only the download for this window's video counts; an Error status, or a finish for
            // any other resource, leaves the player untouched.
            if (_entity.Identifier == newItem.identifier)
            {
                if (newItem.downloadStatus == PriviZo.Network.ContentManager.DownloadStatus.Complete)
                {
                    string filePath = ResourcesCenterDataMgr.Instance.LoadFile("Video", _entity.Identifier);
                    videoPlayer.LoadVideo(filePath);
                }
            }
        }

    }
}
