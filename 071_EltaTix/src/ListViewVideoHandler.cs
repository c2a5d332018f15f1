/*
 * Builds list cells for video resources and inserts videos into the current document, following
 * the same pattern as the model list. GetItem fills title, duration, tag icons and a thumbnail,
 * keys the Node by Identifier, and checks off the main thread whether the video is stored locally.
 * Insertion attaches a load handler first, so both result paths can call it directly. A local file
 * is inserted and marked successful at once; otherwise a placeholder insert reports success or
 * failure through its completion callback.
 */
using System.Collections.Generic;
using EltaTix.ResourcesCenterData;
using EltaTix.ResourcesCenterData.DataModel;
using PriviZo.Network.ContentManager;
using GalroRo;
using SylaTec;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

namespace EltaTix
{
    public class ListViewVideoHandler : BaseListViewHandler
    {
        public override string GetTemplatePath()
        {
            return "CommonListItem.prefab";
        }
        
        public override void ClearAll()
        {
            base.ClearAll();
            _videoNodes.Clear();
        }
        
        public override Transform GetItem(int index, Transform parent = null)
        {
            var entity = _data.Items[index];
            var root = GameObject.Instantiate(Template).transform;

            var node = new Node(root);
            // Dictionary.Add throws on a repeated Identifier, so each video appears once until
            // ClearAll empties the map.
            _videoNodes.Add(entity.Identifier, node);
            
            node.nameText.text = entity.Title;
            node.durationText.text = StrHelper.GenTimeStr2(entity.VideoDuration);
            var itemEvent = node.root.AddComponent<ResourceCenterItemEvent>();
            // The array order, node then entity, must match the casts in OnItemInsertCallBack.
            itemEvent.SetData(new object[] { node, entity }, OnItemInsertCallBack);
            ResourcesCenterDataMgr.Instance.LoadThumbnail(entity.CoverUrl, t2d =>
            {
                var sizeDelta = node.thumImg.rectTransform.sizeDelta;
                node.thumImg.rectTransform.sizeDelta =
                    RCUtil.ContentSizeCover(new Vector2(t2d.width, t2d.height), sizeDelta);
                node.thumImg.texture = t2d;
                itemEvent.SetTexture(t2d);
            });

            node.newIcon.gameObject.SetActive(entity.IsNewTag);
            node.hotIcon.gameObject.SetActive(entity.IsHotTag);
            node.essenceIcon.gameObject.SetActive(entity.IsFineTag);
            
            node.SetupHoverEvent(entity);
            
            UniRx.Observable.Start(() =>
                    {
                        // This runs on a worker thread, and ObserveOnMainThread brings the icon
                        // update back to Unity's main thread.
                        var path = ResourcesCenterDataMgr.Instance.LoadFile("Video", entity.Identifier);
                        return path;
                    })
                .ObserveOnMainThread()
                .Subscribe(filePath =>
                {
                    if (!string.IsNullOrEmpty(filePath))
                    {
                        Debug.LogFormat("##############{0}", filePath);
                        node.downloadFinishIcon.gameObject.SetActive(true);
                    }
                });

            node.insertBtn.onClick.AddListener(() =>
            {
                OnItemInsert(node, entity);
            });
            
            node.previewBtn.onClick.AddListener(() =>
            {
                OnItemPreView(node, entity);
            });

            var toogle = node.mask.GetComponent<Toggle>(); 
            toogle.group = parent.GetComponent<ToggleGroup>();
            return root;
        }
        
        private void OnItemInsertCallBack(object[] objs)
        {
            Node node = (Node)objs[0];
            ResourceEntity entity = (ResourceEntity)objs[1];
            OnItemInsert(node, entity);
        }
        
        private void OnItemInsert(Node node, ResourceEntity entity)
        {
            // The handler is attached once per cell and reused on later inserts. The insert, the
            // placeholder callback and progress updates all use this same handler.
            if (node.loadHandler == null)
            {
                node.loadHandler = RCUtil.AttchLoadHandler(node.root);
            }
            
            string path = ResourcesCenterDataMgr.Instance.LoadFile("Video", entity.Identifier);
            if (!string.IsNullOrEmpty(path))
            {
                // An empty document gets a page before the video is inserted.
                if (FileManager.Instance.CurrentFile.PageCount == 0)
                {
                    RCUtil.AddPage();
                }
                
                InsertVideo(path);
                // Local insertion is treated as an immediate success, so the mark shows right
                // after InsertVideo returns.
                node.loadHandler.ShowMarkSuccResult(node.fullMask);
            }
            else
            {
                var insert = new InsertPlaceholder();
                // b reports whether the placeholder insert succeeded, and it chooses between the
                // success and failure marks on this cell.
                insert.onInsertComplete = (b) =>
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
                insert.FakeInsert("Video", entity);
                
            }
        }
        
        private void OnItemPreView(Node node, ResourceEntity entity)
        {
            var preview = UIManager.Instance.Open<VideoPreview>();
            preview.SetData(entity);
        }
        
        public override void OnItemProgressChanged(string identifier, DownloadObjectItem item)
        {
            // Progress only shows on cells that have had an insert attempt, because only
            // OnItemInsert attaches a handler.
            if (_videoNodes.TryGetValue(identifier, out var node))
            {
                node.loadHandler?.UpdateProgress(item.totalProgress);
            }
        }
        
        public override void OnItemStatusChanged(DownloadObjectItem newItem)
        {
            if (_videoNodes.TryGetValue(newItem.identifier, out var node))
            {
                if (newItem.downloadStatus == DownloadStatus.Complete)
                {
                    node.downloadFinishIcon.gameObject.SetActive(true);
                }
                else if (newItem.downloadStatus == DownloadStatus.Error)
                {
                    // An error hides the whole overlay. Complete only turns on the downloaded icon
                    // and leaves the result mark to the insert callback.
                    node.loadHandler?.Hide();
                }
            }
        }
        
        private void InsertVideo(string videoPath)
        {
            InsertItemVideo insert = new InsertItemVideo();
            insert.Insert(videoPath, null);
        }
        
        private Dictionary<string, Node> _videoNodes = new Dictionary<string, Node>();
    }
}
