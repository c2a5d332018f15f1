/*
 * Builds list cells for 3D model resources, tracks their download progress and inserts models into
 * the current document. GetItem fills each cell, keys its Node by Identifier in _threeDNodes and
 * checks off the main thread whether the model is already stored locally. Insertion uses the local
 * file at once or starts a placeholder insert; download callbacks then update the cell, and the
 * import result arrives through ModelEventManager. _identifier links these steps: it names the
 * cell that receives the next import result.
 */
using System.Collections.Generic;
using EltaTix.ImportItem;
using EltaTix.ResourcesCenterData;
using EltaTix.ResourcesCenterData.DataModel;
using PriviZo;
using PriviZo.DataProvider.BaseData;
using GalroRo;
using PriviZo.Model;
using PriviZo.Network.ContentManager;
using SylaTec;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

namespace EltaTix
{
    public class ListViewThreeDHandler : BaseListViewHandler
    {
        public override string GetTemplatePath()
        {
            return "CommonListItem.prefab";
        }
        
        public override void ClearAll()
        {
            base.ClearAll();
            _threeDNodes.Clear();
        }
        
        public override Transform GetItem(int index, Transform parent = null)
        {
            var entity = _data.Items[index];
            var root = GameObject.Instantiate(Template).GetComponent<RectTransform>();
                
            var node = new Node(root);
            // Dictionary.Add throws on a repeated Identifier, so each model appears once until
            // ClearAll empties the map.
            _threeDNodes.Add(entity.Identifier, node);

            var obj = node.root.Find("Mask/Size");
            obj.gameObject.SetActive(true);

            node.nameText.text = entity.Title;
            node.sizeText.text = StrHelper.GenSizeStr(entity.TotalSourceSize);
            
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
            
            // 尝试获取本地路径：不为空说明已下载
            UniRx.Observable.Start(() =>
                    {
                        // This lookup runs inside Observable.Start, off the main thread.
                        // ObserveOnMainThread brings the result back because Unity UI objects may
                        // only be changed on the main thread.
                        var path = ResourcesCenterDataMgr.Instance.LoadFile("ThreeModel", entity.Identifier);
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
            Debug.LogFormat("OnInsert:{0},", entity.Title);
            // The listener is added on every insert attempt. OnModelEventImport removes it only
            // after a Success, Fail or Abnormal result for a known cell.
            ModelEventManager.Instance.OnModelEventImport += OnModelEventImport;
            if (ResourcesCenterDataMgr.Instance.NonsupportThreeDResources(entity.FormatType))
            {
                DlgSimpleAlert.Open("暂不支持该资源插入!");
                return;
            }
            // Recorded so the later import event can find this cell. OnItemStatusChanged also
            // overwrites it when a download completes.
            _identifier = entity.Identifier;
            // Here LoadFile runs on the main thread; a non-empty path means the model is already
            // stored locally.
            string path = ResourcesCenterDataMgr.Instance.LoadFile("ThreeModel", entity.Identifier);
            if (!string.IsNullOrEmpty(path))
            {
                if (FileManager.Instance.CurrentFile.PageCount == 0)
                {
                    RCUtil.AddPage();
                }
                InsertModel(path);
            }
            else
            {
                var insert = new InsertPlaceholder();
                insert.onInsertComplete = (b) =>
                {

                };
                // When there is no local file, the placeholder insert takes over. Its completion
                // handler does nothing, so the result mark comes only from OnModelEventImport.
                insert.FakeInsert("ThreeModel", entity);
            }
        }

        private void OnModelEventImport(object sender, ModelEventArgs e)
        {
            // Without a recorded identifier there is no cell to mark, and the listener stays
            // subscribed.
            if (string.IsNullOrEmpty(_identifier))
            {
                return;
            }

            if (_threeDNodes.TryGetValue(_identifier, out var node))
            {
                // The load handler is attached lazily here, so progress updates that arrive before
                // the first import event find no handler and are skipped.
                if (node.loadHandler == null)
                {
                    node.loadHandler = RCUtil.AttchLoadHandler(node.root);
                }

                // Import types other than the three handled below leave the listener in place to
                // wait for a final result.
                if (e.ImportType == ImportTypeEnum.Success)
                {
                    node.loadHandler?.ShowMarkSuccResult(node.fullMask);
                    ModelEventManager.Instance.OnModelEventImport -= OnModelEventImport;
                }
                else if (e.ImportType == ImportTypeEnum.Fail || e.ImportType == ImportTypeEnum.Abnormal)
                {
                    node.loadHandler?.ShowMarkFialedResult(node.fullMask);
                    ModelEventManager.Instance.OnModelEventImport -= OnModelEventImport;
                }
            }
        }
        
        private void OnItemPreView(Node node, ResourceEntity entity)
        {
            var preview = UIManager.Instance.Open<ThreeDPreview>();
            preview.SetData(entity, ResourcesCenterDataMgr.Instance.CurrentResourceResultEntity.Items);
        }
        
        public override void OnItemProgressChanged(string identifier, DownloadObjectItem item)
        {
            if (_threeDNodes.TryGetValue(identifier, out var node))
            {
                node.loadHandler?.UpdateProgress(item.totalProgress);
            }
        }
        
        public override void OnItemStatusChanged(DownloadObjectItem newItem)
        {
            if (_threeDNodes.TryGetValue(newItem.identifier, out var node))
            {
                if (newItem.downloadStatus == DownloadStatus.Complete)
                {
                    // A finished download makes its cell the target of the next import result.
                    _identifier = newItem.identifier;
                    node.downloadFinishIcon.gameObject.SetActive(true);
                }
                else if (newItem.downloadStatus == DownloadStatus.Error)
                {
                    // On error the handler's overlay is hidden; the ?. skips cells that never got
                    // a handler.
                    node.loadHandler?.Hide();
                }
            }
        }

        private void InsertModel(string imagePath)
        {
            // The ImportItemModel is resolved from the Autofac container and its visibility is
            // switched off before the model is inserted.
            Autofac.ResolutionExtensions.Resolve<ImportItemModel>(Autofac.DependencyInjection.Container).
                SetModelVisable(false);//去掉红绿色提示圈圈

            var insert = new InsertItemModel();
            insert.Insert(imagePath,null);
        }
        
        private Dictionary<string, Node> _threeDNodes = new Dictionary<string, Node>();
        private string _identifier;
    }
}
