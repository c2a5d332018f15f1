/*
 * Previews a single multi-page resource, such as a courseware deck or an e-book, one page at a
 * time in the shared preview dialog. SetData builds one selector item per page from the small and
 * full preview URL lists. Selecting a page shows its small preview first and then replaces it with
 * the full one. Inserting depends on the sub-category given to SetData. An e-book inserts the
 * chosen page as an image. A course file is handed to LOParseManager, whose page-completed and
 * file-broken events, subscribed in OnEnter and removed in OnDisable, end the insert as success or
 * failure.
 */
using System;
using System.Collections.Generic;
using System.IO;
using SylaTec.LO;
using ND3DPPTCommon.Extension;
using UnityEngine;
using UnityEngine.UI;
using EltaTix.ResourcesCenterData.DataModel;
using EltaTix.ResourcesCenterData;
using SylaTec;

namespace EltaTix
{
    [UIResInfo(ResPath = "ThirdPlugins/3DPPTEditor/resourcecenter.ab", ResName = "DlgResourcePreview.prefab")]
    public class PPTPreview : PreviewWindowBase
    {
        /// <summary>
        /// The single resource being previewed; every page item refers back to it, so per-page data
        /// comes from indexing its lists with _selectedIndex.
        /// </summary>
        private ResourceEntity _entity;

        protected RawImage _previewImage;
        [TransformBind("ResourcePreview/Content/InfoPanel/LeftPanel/CopyrightText")] protected Text _copyrightText;
        [TransformBind("ResourcePreview/Content/InfoPanel/LeftPanel/AuthorText")] protected Text _authorText;

        /// <summary>
        /// Chooses the insert path in OnInsertBtn; only "EBook" and "Course" do anything, and any
        /// other value makes the insert button a no-op.
        /// </summary>
        private string _subCategory;
        protected override void OnEnter()
        {
            base.OnEnter();

            Transform root = transform;
            // The ?. only guards the GetComponent call; if the dialog has no "ResourcePreview"
            // child, the next line fails.
            Transform resourcePreview = transform.Find("ResourcePreview")?.GetComponent<Transform>();
            resourcePreview.AddComponent<FormBounce>();
            resourcePreview.AddComponent<CanvasGroup>();
            root.AddComponent<FormBounce>();
            
            if (_previewImage == null)
            {
                GameObject prefab = RCUtil.LoadAsset<GameObject>("RawImageView.prefab");
                GameObject go = Instantiate(prefab);
                go.transform.SetParent(_viewContent.transform, false);
                _previewImage = go.GetComponent<RawImage>();
            }
            _infoText.gameObject.SetActive(true);
            _copyrightText.gameObject.SetActive(true);
            _authorText.gameObject.SetActive(true);
            ShowPageSelector = true;
            SetContentBgColor(new Color(0, 0, 0, 0));

            // Subscribed on every entry and removed in OnDisable; the two must stay paired so a
            // closed window does not keep receiving parse results.
            LOParseManager.Instance.OnFileBrokenEvent += OnFileBrokenEvent;
            LOParseManager.Instance.OnParsePageCompletedEvent += OnParsePageCompletedEvent;
        }

        protected override void OnDisable()
        {
            LOParseManager.Instance.OnFileBrokenEvent -= OnFileBrokenEvent;
            LOParseManager.Instance.OnParsePageCompletedEvent -= OnParsePageCompletedEvent;
        }

        public void SetData(ResourceEntity entity, string subCategory, int index = 0)
        {
            _entity = entity;
            _subCategory = subCategory;
            // _entity and _subCategory are already stored when a negative index is rejected, so a
            // later insert still sees the new resource.
            if (index < 0)
            {
                Debug.LogErrorFormat("数据出错");
                return;
            }
            // The page count comes from PreviewsSmall, the same list that drives the item loop
            // below.
            _infoText.text = "<color=#FFFFFFFF>共</color><color=#ECCC6DFF>" + _entity.PreviewsSmall.Count + "</color><color=#FFFFFFFF>页</color>";

            if (!string.IsNullOrEmpty(entity.Sponsor))
            {
                _copyrightText.text = entity.Sponsor;
                _copyrightText.gameObject.SetActive(true);
            }
            else
            {
                _copyrightText.gameObject.SetActive(false);
            }
            if (!string.IsNullOrEmpty(entity.Author))
            {
                _authorText.text = entity.Author;
                _authorText.gameObject.SetActive(true);

            }
            else
            {
                _authorText.gameObject.SetActive(false);
            }

            ResourcesCenterDataMgr.Instance.UpdateDownloadsAndLikes(_entity.Identifier, delegate (ResourcesCenterDataMgr.DownLoadLikeInfo info)
            {
                likedBtnText.text = string.Format("赞({0})", info.Likes);
            });
            _titleText.text = _entity.Title;

            List<ItemEntity> items = new List<ItemEntity>();
            // One item per small preview. Previews must hold at least as many entries, since page
            // i pairs PreviewsSmall[i] with Previews[i]; for example, three small previews give
            // three pages whose full images come from Previews[0] to Previews[2].
            for (int i = 0; i < _entity.PreviewsSmall.Count; i++)
            {
                var _previewsSmall = _entity.PreviewsSmall;
                var _previews = _entity.Previews;
                ItemEntity item = new ItemEntity();
                // Pages have no identifier of their own, so the image swap here does not depend on
                // per-item download events.
                item.identifier = string.Empty;
                item.thumImgUrl = _previewsSmall[i];
                item.previewImgUrl = _previews[i];
                items.Add(item);
            }

            SetItemEntities(items, index);
        }



        protected override void OnSelectItem(int index)
        {
            base.OnSelectItem(index);
            ItemEntity item = _items[index];
            _titleText.text = _entity.Title;
            newIcon.gameObject.SetActive(_entity.IsNewTag);
            hotIcon.gameObject.SetActive(_entity.IsHotTag);
            essenceIcon.gameObject.SetActive(_entity.IsFineTag);
            // Two-stage load: the small preview is shown first, and only after it arrives is the
            // full preview requested. Each stage checks that _selectedIndex still equals the page
            // that started it, so a slow response for an earlier page is discarded.
            ResourcesCenterDataMgr.Instance.LoadThumbnail(item.thumImgUrl, delegate (Texture2D t2d)
            {
                if (_selectedIndex != index) return;
                _previewImage.texture = t2d;
                ResizePreviewImage();
                ResourcesCenterDataMgr.Instance.LoadThumbnail(item.previewImgUrl, delegate (Texture2D t)
                {
                    if (_selectedIndex != index) return;
                    _previewImage.texture = t;
                    ResizePreviewImage();
                });
            });
        }


        private void ResizePreviewImage()
        {
            RectTransform rt = _previewImage.GetComponent<RectTransform>();
            if (_previewImage.texture == null)
            {
                rt.sizeDelta = viewContentRect;
            }
            else rt.sizeDelta = RCUtil.ContentSizeContain(new Vector2(_previewImage.texture.width, _previewImage.texture.height), viewContentRect);
        }

        protected override void OnInsertBtn()
        {
            base.OnInsertBtn();
            //课件 图库
            Debug.LogFormat("_entity.Title-->" + _entity.Title + "        " + _subCategory + "    " + _selectedIndex);
            switch (_subCategory)
            {
                case "EBook":
                    // The page's full-preview URL doubles as the key into Source, which gives that
                    // page's raw file name.
                    string previewPath = _entity.Previews[_selectedIndex];
                    string rawFileName = _entity.Source[previewPath].FileName;
                    string imageFilePath = ResourcesCenterDataMgr.Instance.LoadFile(_subCategory, _entity.Identifier,rawFileName, _selectedIndex);
                    if (!string.IsNullOrEmpty(imageFilePath))
                    {
                        FileInfo file = new FileInfo(imageFilePath);
                        // The inserted file is the raw file found in the same folder as the path
                        // LoadFile returned, not that returned path itself.
                        string path = file.Directory.FullName + "/" + rawFileName;

                        // The state is set to complete before the image insert runs.
                        OnInsertComplete(true);
                        InsertItemImage insert = new InsertItemImage();
                        insert.Insert(path);
                    }
                    else
                    {
                        insertState = PreviewInsertState.DownLoad;
                        InsertPlaceholder insert = new InsertPlaceholder();
                        insert.onInsertComplete = OnInsertComplete;
                        insert.FakeInsert(_subCategory, _entity, _selectedIndex);
                    }
                    break;
                case "Course":
                    string filePath = ResourcesCenterDataMgr.Instance.LoadFile(_subCategory, _entity.Identifier);
                    if (!string.IsNullOrEmpty(filePath))
                    {
                        // Parses the whole course file, passing the selected page; success or
                        // failure is reported back through the two LOParseManager handlers below.
                        LOParseManager.Instance.StartParse(filePath, true, _selectedIndex);

                    }
                    else
                    {
                        insertState = PreviewInsertState.DownLoad;
                        InsertPlaceholder insert = new InsertPlaceholder();
                        // Unlike the e-book branch, no onInsertComplete callback is attached here,
                        // so only the LOParseManager events can move the state on from DownLoad.
                        insert.FakeInsert(_subCategory, _entity, _selectedIndex);
                    }
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// fileId and pageId are not examined, so any page-completed event raised while this window
        /// is subscribed marks the insert as complete.
        /// </summary>
        private void OnParsePageCompletedEvent(string fileId, string pageId)
        {
            OnInsertComplete(true);
        }

        private void OnFileBrokenEvent(object sender, EventArgs e)
        {
            OnInsertComplete(false);
        }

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
