/*
 * Shows the pages of one PPT resource full screen with a page selector. SetData turns each small
 * preview URL and its matching full preview URL into a page entry and passes them with the start
 * index to SetItemEntities. OnSelectItem then loads the small image and, once it arrives, the full
 * preview for the selected page.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using _3DPPT_IMAGE;
using EltaTix.ResourcesCenterData;
using EltaTix.ResourcesCenterData.DataModel;

namespace EltaTix
{
    [UIResInfo(ResPath = "ThirdPlugins/3DPPTEditor/resourcecenter.ab", ResName = "ResourcePreviewFull.prefab")]
    public class PPTPreviewFullScreen : PreviewBase
    {
        /// <summary>
        /// The resource whose pages are shown; SetData sets it even when the index is rejected.
        /// </summary>
        private ResourceEntity _entity;
        protected RawImage _previewImage;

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

        public void SetData(ResourceEntity entity, int index = 0)
        {
            _entity = entity;

            // A negative start index logs an error and leaves the pages unchanged.
            if (index < 0)
            {
                Debug.LogErrorFormat("数据出错");
                return;
            }

            List<ItemEntity> items = new List<ItemEntity>();
            // Previews is read at the same index as PreviewsSmall, so it must hold at least as
            // many entries.
            for (int i = 0; i < _entity.PreviewsSmall.Count; i++)
            {
                ItemEntity itemE = new ItemEntity();
                // Every page gets an empty identifier, so pages are told apart only by their
                // position.
                itemE.identifier = string.Empty;
                itemE.thumImgUrl = _entity.PreviewsSmall[i];
                itemE.previewImgUrl = _entity.Previews[i];
                items.Add(itemE);
            }
            SetItemEntities(items, index);
        }

        protected override void OnSelectItem(int index)
        {
            base.OnSelectItem(index);
            // index is captured by both callbacks below and compared with _selectedIndex when each
            // one arrives.
            var item = _items[index];

            // Loads the small image first for a quick display, then the full preview. Both
            // callbacks write to the same image only while their page is still the selected one.
            ResourcesCenterDataMgr.Instance.LoadThumbnail(item.thumImgUrl, t2d =>
            {
                if (_selectedIndex != index) return;
                _previewImage.texture = t2d;

                // The full preview is requested only after the small image has been shown.
                ResourcesCenterDataMgr.Instance.LoadThumbnail(item.previewImgUrl, t =>
                {
                    if (_selectedIndex != index) return;
                    _previewImage.texture = t;
                });
            });
        }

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
