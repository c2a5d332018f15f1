/*
 * Shows a browsable list of image resources in the shared preview dialog, using the full file once
 * it is local and its thumbnail until then. SetData turns the resource list into page-selector
 * items. Each selection fills in the title, size, tag icons and like count, and loads the picture.
 * If the file is not local yet, a download starts and OnItemStatusChanged swaps in the full image
 * when it completes. _entitys and the base class's _items stay index-aligned, so _selectedIndex
 * addresses both, and insertState tracks the insert or download progress that the base window
 * reacts to.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using _3DPPT_IMAGE;
using EltaTix.ResourcesCenterData.DataModel;
using EltaTix.ResourcesCenterData;

namespace EltaTix
{
    /// <summary>
    /// Uses the same bundle path and prefab name as the other preview windows, so they share one
    /// dialog layout and each adds its own view into _viewContent.
    /// </summary>
    [UIResInfo(ResPath = "ThirdPlugins/3DPPTEditor/resourcecenter.ab", ResName = "DlgResourcePreview.prefab")]
    public class ImagePreview : PreviewWindowBase
    {
        protected RawImage _previewImage;
        /// <summary>
        /// Kept from SetData; its order matches the ItemEntity list handed to SetItemEntities,
        /// which is what lets _entitys[_selectedIndex] and _items[_selectedIndex] refer to the same
        /// resource.
        /// </summary>
        List<ResourceEntity> _entitys;

        protected override void OnEnter()
        {
            base.OnEnter();
            // The bounce and CanvasGroup components are added only when the panel has neither, so
            // re-entering the window does not stack duplicates.
            if (_previewRect != null && _previewRect.GetComponent<FormBounce>() == null && _previewRect.GetComponent<CanvasGroup>() == null)
            {
                _previewRect.gameObject.AddComponent<FormBounce>();
                _previewRect.gameObject.AddComponent<CanvasGroup>();
            }
            if (transform.GetComponent<FormBounce>() == null)
            {
                gameObject.AddComponent<FormBounce>();
            }

            // The RawImage view is created on the first entry only and reused afterwards, so
            // repeated OnEnter calls keep a single image under _viewContent.
            if (_previewImage == null)
            {
                GameObject prefab = RCUtil.LoadAsset<GameObject>("RawImageView.prefab");
                GameObject go = Instantiate(prefab);
                go.transform.SetParent(_viewContent.transform, false);
                // Putting it first among the siblings draws the image beneath the content's other
                // children.
                go.transform.SetAsFirstSibling();
                _previewImage = go.GetComponent<RawImage>();
            }
            if (_infoText) _infoText.gameObject.SetActive(true);
            if (likedBtn) likedBtn.gameObject.SetActive(true);
            ShowPageSelector = true;
            SetContentBgColor(new Color(0, 0, 0, 0));
        }

        /// <summary>
        /// For example, if entity is the third of five resources, index is 2, five items are built
        /// in the same order and the selector opens on item 2; an entity missing from the list logs
        /// an error and leaves the previous items in place.
        /// </summary>
        public void SetData(ResourceEntity entity, List<ResourceEntity> entitys)
        {
            _entitys = entitys;
            int index = _entitys.IndexOf(entity);
            if (index == -1)
            {
                Debug.LogErrorFormat("数据出错");
                return;
            }
            List<ItemEntity> itemEntitys = new List<ItemEntity>();
            foreach(var t in _entitys)
            {
                ItemEntity item = new ItemEntity();
                item.identifier = t.Identifier;
                item.thumImgUrl = t.CoverUrl;
                // Each resource must have at least one entry in Previews, or this indexing throws
                // and SetData fails.
                item.previewImgUrl = t.Previews[0]; 
                itemEntitys.Add(item);
            }

            SetItemEntities(itemEntitys, index);
        }

        /// <summary>
        /// Reads the resource through _selectedIndex, as set by the base call, rather than through
        /// the index argument; every following step relies on that call having run first.
        /// </summary>
        protected override void OnSelectItem(int index)
        {
            base.OnSelectItem(index);
            ItemEntity item = _items[_selectedIndex];

            _titleText.text = _entitys[_selectedIndex].Title;
            _infoText.text = "文件大小：" + FileSizeToString(_entitys[_selectedIndex].TotalSourceSize);
            newIcon.gameObject.SetActive(_entitys[_selectedIndex].IsNewTag);
            hotIcon.gameObject.SetActive(_entitys[_selectedIndex].IsHotTag);
            essenceIcon.gameObject.SetActive(_entitys[_selectedIndex].IsFineTag);
            ResourcesCenterDataMgr.Instance.UpdateDownloadsAndLikes(item.identifier, delegate (ResourcesCenterDataMgr.DownLoadLikeInfo info)
            {
                likedBtnText.text = string.Format("赞({0})", info.Likes);
            });

            // Reset before the local-file check, so a selection whose file is already local ends
            // in Hide and one that needs downloading moves to DownLoad below.
            insertState = PreviewInsertState.Hide;

            // The thumbnail is shown first as a placeholder; if the full file is already local it
            // replaces it at once, and a thumbnail callback that arrives later is then ignored.
            ResourcesCenterDataMgr.Instance.LoadThumbnail(item.thumImgUrl, delegate (Texture2D t2d)
            {
                // Drops a thumbnail that arrives after the user has moved to another item.
                if (_items[_selectedIndex].identifier != item.identifier) return;
                if (!string.IsNullOrEmpty(ResourcesCenterDataMgr.Instance.LoadFile("Image", item.identifier))) return;
                _previewImage.texture = t2d;
                ResizePreviewImage();
            });
            string filePath = ResourcesCenterDataMgr.Instance.LoadFile("Image", item.identifier);
            if (!string.IsNullOrEmpty(filePath))
            {
                _previewImage.texture = ImageLoader.Instance.LoadTexture2D(filePath);
                ResizePreviewImage();
            }
            else
            {
                // The full image arrives later through OnItemStatusChanged, which loads it and
                // returns the state to Hide.
                insertState = PreviewInsertState.DownLoad;
              
                ResourcesCenterDataMgr.Instance.DownloadFile("Image",_entitys[_selectedIndex]);
            }
        }
        protected override void OnLikedBtn()
        {
            base.OnLikedBtn();
            ResourcesCenterDataMgr.Instance.UpdateDownloadsAndLikes(_items[_selectedIndex].identifier, delegate (ResourcesCenterDataMgr.DownLoadLikeInfo info)
            {
                // The count shown is the fetched value plus one, added in the callback before
                // UpdataImageCumulativeInfo is called for the same item.
                info.Likes++;
                likedBtnText.text = string.Format("赞({0})", info.Likes);
                ResourcesCenterDataMgr.Instance.UpdataImageCumulativeInfo(_items[_selectedIndex].identifier);
            });
        }

        protected override void OnItemStatusChanged(PriviZo.Network.ContentManager.DownloadObjectItem newItem)
        {
            base.OnItemStatusChanged(newItem);
            // Download events for any resource other than the current selection are ignored, so a
            // finished download for an item the user has left does not replace the image.
            if (_items[_selectedIndex].identifier == newItem.identifier)
            {
                if (newItem.downloadStatus == PriviZo.Network.ContentManager.DownloadStatus.Complete)
                {
                    string filePath = ResourcesCenterDataMgr.Instance.LoadFile("Image", _items[_selectedIndex].identifier);
                    _previewImage.texture = ImageLoader.Instance.LoadTexture2D(filePath);
                    ResizePreviewImage();
                    // Complete and Error both move DownLoad back to Hide; any other insert state
                    // is left as it is.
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

        /// <summary>
        /// With no texture the view fills viewContentRect; otherwise the texture's pixel size and
        /// viewContentRect are passed to RCUtil.ContentSizeContain, which gives the view's size.
        /// </summary>
        private void ResizePreviewImage()
        {
            RectTransform rt = _previewImage.GetComponent<RectTransform>();
            if (_previewImage.texture == null)
            {
                rt.sizeDelta = viewContentRect;
            }
            else rt.sizeDelta = RCUtil.ContentSizeContain(new Vector2(_previewImage.texture.width, _previewImage.texture.height), viewContentRect);
        }


        protected override void OnFullScreenBtn()
        {
            base.OnFullScreenBtn();
            var obj = UIManager.Instance.Open<ImagePreviewFullScreen>();
            obj.SetData(_entitys[_selectedIndex]);
        }


        /// <summary>
        /// A local file is inserted at once and reported as complete. Otherwise a placeholder is
        /// inserted, with -1 passed where PPTPreview passes the page index, and OnInsertComplete
        /// receives the result later.
        /// </summary>
        protected override void OnInsertBtn()
        {
            base.OnInsertBtn();
            ResourceEntity entity = _entitys[_selectedIndex];
            string filePath = ResourcesCenterDataMgr.Instance.LoadFile("Image", entity.Identifier);
            if (!string.IsNullOrEmpty(filePath))
            {
                InsertItemImage insert = new InsertItemImage();
                insert.Insert(filePath);
                OnInsertComplete(true);
            }
            else
            {
                insertState = PreviewInsertState.DownLoad;
                InsertPlaceholder insert = new InsertPlaceholder();
                insert.onInsertComplete = OnInsertComplete;
                insert.FakeInsert("Image", entity, -1);
            }
        }

        /// <summary>
        /// Shared completion callback for direct and placeholder inserts: true gives InsertComplet,
        /// false gives InsertFalse.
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
    }
}
