/*
 * Builds list rows for image resources and handles inserting and previewing them. GetItem
 * instantiates each row, keys its Node by entity identifier in _imageNodes, and wires the
 * thumbnail, tags, cached marker and buttons. An insert places a cached image directly, adding a
 * page when the document is empty, or else uses a placeholder insert that marks success or failure
 * on the row. Download progress and status callbacks locate rows through the same dictionary.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using PriviZo.Network.ContentManager;
using EltaTix.ResourcesCenterData;
using EltaTix.ResourcesCenterData.DataModel;
using PriviZo.DataProvider.BaseData;
using UniRx;
using SylaTec;
using GalroRo;

namespace EltaTix
{
    public class ListViewImageHandler : BaseListViewHandler
    {
        /// <summary>
        /// Filled in GetItem and emptied in ClearAll; Dictionary.Add throws if an identifier is
        /// added twice without clearing.
        /// </summary>
        Dictionary<string, Node> _imageNodes = new Dictionary<string, Node>();

        public override string GetTemplatePath()
        {
            return "CommonListItem.prefab";
        }
        public override void ClearAll()
        {
            base.ClearAll();
            _imageNodes.Clear();
        }
        public override Transform GetItem(int index, Transform parent = null)
        {
            ResourceEntity entity = _data.Items[index];
            var item = Object.Instantiate(Template).transform;
            var node = new Node(item);
            _imageNodes.Add(entity.Identifier, node);
            node.nameText.text = entity.Title;

            var resourceCenterItemEvent = node.root.AddComponent<ResourceCenterItemEvent>();
            // Event data is {node, entity}, matching the casts in OnItemInsertCallBack.
            resourceCenterItemEvent.SetData(new object[] { node, entity }, OnItemInsertCallBack);


            // 缩略图
            ResourcesCenterDataMgr.Instance.LoadThumbnail(entity.CoverUrl,
                (Texture2D t2d) => {

                    // The slot is resized with RCUtil.ContentSizeCover from the texture size and
                    // the current sizeDelta.
                    Vector2 sizeDelta = node.thumImg.rectTransform.sizeDelta;
                    node.thumImg.rectTransform.sizeDelta = RCUtil.ContentSizeCover(new Vector2(t2d.width, t2d.height), sizeDelta);
                    node.thumImg.texture = t2d;
                    resourceCenterItemEvent.SetTexture(t2d);
                }
            );

            // 标记
            node.newIcon.gameObject.SetActive(entity.IsNewTag);
            node.hotIcon.gameObject.SetActive(entity.IsHotTag);
            node.essenceIcon.gameObject.SetActive(entity.IsFineTag);

            // hoverEvent
            node.SetupHoverEvent(entity);

            // 已缓存标记
            Observable.Start(() => {
                // Background lookup; a non-empty path switches the cached icon on, on the main
                // thread.
                var filePath = ResourcesCenterDataMgr.Instance.LoadFile("Image", entity.Identifier, "",0);
                return filePath;
            })
            .ObserveOnMainThread()
            .Subscribe(filePath => {
                if (!string.IsNullOrEmpty(filePath))
                {
                    node.downloadFinishIcon.gameObject.SetActive(true);
                }
            });

            // 插入
            node.insertBtn.onClick.AddListener(
                delegate () {
                    OnItemInsert(node, entity);
                });

            // 预览
            node.previewBtn.onClick.AddListener(
                delegate () {
                    OnItemPreView(node, entity);
                });

            // The shared ToggleGroup keeps one row selected; no selection listener is added.
            Toggle toggle = node.mask.GetComponent<Toggle>();
            toggle.group = parent.GetComponent<ToggleGroup>();
            return node.root;
        }

        void OnItemInsertCallBack(object[] objs)
        {
            var node = (Node)objs[0];
            var entity = (ResourceEntity)objs[1];
            OnItemInsert(node, entity);
        }
        /// <summary>
        /// The load handler is attached lazily on the first insert. A cached image gets a page
        /// first when the document has zero pages, and is then inserted and marked successful.
        /// </summary>
        void OnItemInsert(Node node,ResourceEntity entity)
        {
            if (node.loadHandler == null)
            {
                node.loadHandler = RCUtil.AttchLoadHandler(node.root);
            }

            var filePath = ResourcesCenterDataMgr.Instance.LoadFile("Image", entity.Identifier,"",0);
            if (!string.IsNullOrEmpty(filePath))
            {
                if (FileManager.Instance.CurrentFile.PageCount == 0) {
                    RCUtil.AddPage();
                }
                InsertImage(filePath);
                node.loadHandler.ShowMarkSuccResult(node.fullMask);
            }
            else
            {
                var insertPlaceholder = new InsertPlaceholder();
                insertPlaceholder.onInsertComplete = delegate (bool b)
                {
                    if (b)
                    {
                        node.loadHandler.ShowMarkSuccResult(node.fullMask);
                    }
                    else
                    {
                        node.loadHandler.ShowMarkFialedResult(node.fullMask);
                    }
                };
                // Uncached: the placeholder reports the outcome, and both success and failure are
                // marked on the row.
                insertPlaceholder.FakeInsert("Image", entity);
            }
        }

        /// <summary>
        /// The preview receives the whole current result list together with the chosen entity.
        /// </summary>
        void OnItemPreView(Node node, ResourceEntity entity)
        {
            var dialog = UIManager.Instance.Open<ImagePreview>();
            dialog.SetData(entity, ResourcesCenterDataMgr.Instance.CurrentResourceResultEntity.Items);
        }

        public override void OnItemProgressChanged(string identifier, DownloadObjectItem item)
        {
            if (_imageNodes.TryGetValue(identifier, out Node node))
            {
                node.loadHandler?.UpdateProgress(item.totalProgress);
            }
        }

        /// <summary>
        /// Complete turns on the cached icon; Remove hides the load overlay.
        /// </summary>
        public override void OnItemStatusChanged(DownloadObjectItem newItem)
        {

            if (_imageNodes.TryGetValue(newItem.identifier, out Node node))
            {
                if (newItem.downloadStatus == DownloadStatus.Complete)
                {
                    node.downloadFinishIcon.gameObject.SetActive(true);
                }
                else if (newItem.downloadStatus == DownloadStatus.Remove)
                {
                    node.loadHandler?.Hide();
                }
            }

        }


        void InsertImage(string imagePath)
        {
            var insertItemImage = new InsertItemImage();
            insertItemImage.Insert(imagePath);
        }
    }
}
