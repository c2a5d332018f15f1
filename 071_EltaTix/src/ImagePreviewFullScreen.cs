/*
 * Shows one image from the current resource result list full screen, with a page selector over all
 * results. SetData turns each result into an ItemEntity and hands the list and the start index to
 * SetItemEntities. OnSelectItem then shows the thumbnail while the full image is either found
 * locally or requested for download, and OnItemStatusChanged swaps in the local file when that
 * download completes. _items and _entitys are built in the same order, so _selectedIndex addresses
 * the same resource in both.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using _3DPPT_IMAGE;
using PriviZo.Network.ContentManager;
using EltaTix.ResourcesCenterData;
using EltaTix.ResourcesCenterData.DataModel;

namespace EltaTix
{
    [UIResInfo(ResPath = "ThirdPlugins/3DPPTEditor/resourcecenter.ab", ResName = "ResourcePreviewFull.prefab")]
    public class ImagePreviewFullScreen : FullPreviewBase
    {
        /// <summary>
        /// Created on first entry from RawImageView.prefab under _viewContent and reused on later
        /// entries.
        /// </summary>
        protected RawImage _previewImage;
        private List<ResourceEntity> _entitys;

        protected override void OnEnter()
        {
            base.OnEnter();
            if (_previewImage == null)
            {
                var go_raw_image_view = RCUtil.LoadAsset<GameObject>("RawImageView.prefab");
                var raw_image_go = GameObject.Instantiate(go_raw_image_view);
                raw_image_go.transform.SetParent(_viewContent.transform, false);
                _previewImage = raw_image_go.GetComponent<RawImage>();
            }
            ShowPageSelector = true;
            SetContentBgColor(new Color(0, 0, 0, 0));
        }

        public void SetData(ResourceEntity entity)
        {
            // Read anew on each call, so the lookup and the pages follow the current result set.
            _entitys = ResourcesCenterDataMgr.Instance.CurrentResourceResultEntity.Items;
            int index = _entitys.IndexOf(entity);

            // An entity missing from the current results logs an error and leaves the pages
            // unchanged.
            if (index == -1)
            {
                Debug.LogErrorFormat("数据出错");
                return;
            }

            List<ItemEntity> items = new List<ItemEntity>();
            foreach (var e in _entitys)
            {
                ItemEntity itemE = new ItemEntity();
                itemE.identifier = e.Identifier;
                itemE.thumImgUrl = e.CoverUrl;
                // Only the first preview URL is used, so every result needs at least one preview.
                itemE.previewImgUrl = e.Previews[0];
                items.Add(itemE);
            }
            SetItemEntities(items, index);
        }

        protected override void OnSelectItem(int index)
        {
            base.OnSelectItem(index);
            var item = _items[_selectedIndex];

            // The thumbnail callback may arrive after the local file has been shown or the page
            // has changed; it is then ignored.
            ResourcesCenterDataMgr.Instance.LoadThumbnail(item.thumImgUrl, t2d =>
            {
                if (_items[_selectedIndex].identifier != item.identifier ||
                    !string.IsNullOrEmpty(ResourcesCenterDataMgr.Instance.LoadFile("Image", item.identifier)))
                    return;
                _previewImage.texture = t2d;
                ResizePreviewImage();
            });
            string path = ResourcesCenterDataMgr.Instance.LoadFile("Image", item.identifier);
            if (!string.IsNullOrEmpty(path))
            {
                _previewImage.texture = ImageLoader.Instance.LoadTexture2D(path);
                ResizePreviewImage();
            }
            else
            {
                // With no local file yet, the download is requested and the image is replaced
                // later in OnItemStatusChanged.
                ResourcesCenterDataMgr.Instance.DownloadFile("Image", _entitys[_selectedIndex]);
            }
        }

        protected override void OnItemStatusChanged(DownloadObjectItem newItem)
        {
            base.OnItemStatusChanged(newItem);

            // Status changes for pages other than the selected one, and statuses other than
            // Complete, are ignored.
            if (_items[_selectedIndex].identifier == newItem.identifier)
            {
                if (newItem.downloadStatus == DownloadStatus.Complete)
                {
                    string path = ResourcesCenterDataMgr.Instance.LoadFile("Image", _items[_selectedIndex].identifier);
                    _previewImage.texture = ImageLoader.Instance.LoadTexture2D(path);
                    ResizePreviewImage();
                }
            }
        }

        /// <summary>
        /// Fits the texture into an 844x438 box keeping its aspect ratio, and a texture that
        /// already fits keeps its own size. E.g. 1688x438 has ratio 3.85, wider than the box's
        /// 1.93, so it becomes 844x219, while 876x876 has ratio 1 and becomes 438x438.
        /// </summary>
        private void ResizePreviewImage()
        {
            float tw = _previewImage.texture.width;
            float th = _previewImage.texture.height;
            var aspect_ratio = (tw * 1.0f) / th;
            Vector2 maxSize = new Vector2(844, 438);

            RectTransform rt = _previewImage.GetComponent<RectTransform>();

            if (tw <= maxSize.x && th <= maxSize.y)
            {

            }
            else if (aspect_ratio < maxSize.x / maxSize.y)
            {
                tw = maxSize.y * aspect_ratio;
                th = maxSize.y;
            }
            else
            {
                th = maxSize.x / aspect_ratio;
                tw = maxSize.x;
            }
            rt.sizeDelta = new Vector2(tw, th);
        }
    }
}
