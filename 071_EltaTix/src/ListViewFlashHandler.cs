/*
 * Builds list rows for animation resources and handles inserting and previewing them. GetItem
 * instantiates each row, keys its Node by entity identifier in _flashNodes, and wires the
 * thumbnail, tags, cached marker and buttons. An insert places a cached file as a fixed-size CEF
 * item, or else falls back to a placeholder insert that marks success or failure on the row's load
 * handler. Download progress and status callbacks reach rows through the same dictionary.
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
    public class ListViewFlashHandler : BaseListViewHandler
    {
        /// <summary>
        /// Filled in GetItem and emptied in ClearAll; Dictionary.Add throws if an identifier is
        /// added twice without clearing.
        /// </summary>
        Dictionary<string, Node> _flashNodes = new Dictionary<string, Node>();

        public override string GetTemplatePath()
        {
            return "CommonListItem.prefab";
        }
        public override void ClearAll()
        {
            base.ClearAll();
            _flashNodes.Clear();
        }
        public override Transform GetItem(int index, Transform parent = null)
        {
            ResourceEntity entity = _data.Items[index];
            var item = Object.Instantiate(Template).transform;
            var node = new Node(item);
            _flashNodes.Add(entity.Identifier, node);
            node.nameText.text = entity.Title;

            var resourceCenterItemEvent = node.root.AddComponent<ResourceCenterItemEvent>();
            // Event data is {node, entity}, in the order that OnItemInsertCallBack casts it.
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
            Observable.Start(() =>
            {
                // Background lookup; a non-empty path switches the cached icon on, on the main
                // thread.
                var filePath = ResourcesCenterDataMgr.Instance.LoadFile("Image", entity.Identifier, "",0);
                return filePath;
            })
            .ObserveOnMainThread()
            .Subscribe(filePath =>
            {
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

            // The shared ToggleGroup keeps one row selected; this handler adds no selection
            // listener.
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
        /// The load handler is attached lazily on the first insert. With a cached file, a page is
        /// added first when the document has zero pages, so the item has a page to land on.
        /// </summary>
        void OnItemInsert(Node node, ResourceEntity entity)
        {
            if (node.loadHandler == null)
            {
                node.loadHandler = RCUtil.AttchLoadHandler(node.root);
            }

            var filePath = ResourcesCenterDataMgr.Instance.LoadFile("Animation", entity.Identifier,"",0);
            if (!string.IsNullOrEmpty(filePath))
            {
                if (FileManager.Instance.CurrentFile.PageCount == 0) {
                    RCUtil.AddPage();
                }
                InsertItem(filePath);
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
                insertPlaceholder.FakeInsert("Animation", entity);
            }
        }

        void OnItemPreView(Node node, ResourceEntity entity)
        {
            var dialog = UIManager.Instance.Open<AnimationPreview>();
            dialog.SetData(entity);
        }

        public override void OnItemProgressChanged(string identifier, DownloadObjectItem item)
        {
            if (_flashNodes.TryGetValue(identifier, out Node node))
            {
                node.loadHandler?.UpdateProgress(item.totalProgress);
            }
        }

        /// <summary>
        /// Complete turns on the cached icon; Remove hides the load overlay.
        /// </summary>
        public override void OnItemStatusChanged(DownloadObjectItem newItem)
        {

            if (_flashNodes.TryGetValue(newItem.identifier, out Node node))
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


        /// <summary>
        /// Animations are inserted as CEF items at a fixed 560 × 400 size.
        /// </summary>
        void InsertItem(string itemPath)
        {
            var insertItem = new InsertItemCef();
            insertItem.SetCefWidth(560);
            insertItem.SetCefHeight(400);
            insertItem.Insert(itemPath);
        }
    }

}
