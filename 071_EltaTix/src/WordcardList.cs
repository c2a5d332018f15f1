/*
 * Dialog that lists word cards as list items and shows each card's download state. SetData clones
 * one item per entity, caches its parts in a Node keyed by Identifier, loads the thumbnail, and
 * wires Preview and Insert to WordcardProcess with different callbacks. While entered, the dialog
 * listens to the download manager's progress and status events and maps them back to nodes through
 * that key. A loading overlay is attached to an item on first use. _isPreview, set by whichever
 * button was clicked last, decides whether a finished download just hides the overlay or shows a
 * success result.
 */
using System;
using System.Collections.Generic;
using ND3DPPTCommon;
using ND3DPPTCommon.Extension;
using EltaTix.ResourcesCenterData;
using EltaTix.ResourcesCenterData.DataModel;
using PriviZo.DataProvider.BaseData;
using PriviZo.Network.ContentManager;
using UnityEngine;
using UnityEngine.UI;

namespace EltaTix
{
    /// <summary>
    /// 词卡列表
    /// </summary>
    [UIResInfo(ResPath = "ThirdPlugins/3DPPTEditor/resourcecenter.ab", ResName = "WordcardList.prefab")]
    public class WordcardList : DlgBase
    {
        /// <summary>
        /// Holds the child components of one CommonListItem clone, found by fixed paths so they
        /// need not be searched again. The constructor throws if any of those paths is missing from
        /// the item.
        /// </summary>
        private class Node
        {
            public Transform root;
            public Text nameText;
            public Button insertBtn;
            public Button previewBtn;
            public Button singleBtn;
            public RectTransform splitLine;
            public RawImage thumImg;
            public RectTransform mask;
            public Image newIcon;
            public Image hotIcon;
            public Image essenceIcon;
            public Image downloadFinishIcon;
            /// <summary>
            /// Created lazily by the download handlers, so it stays null until the first download
            /// event for this card.
            /// </summary>
            public ResourceLoadHandler loadHandler;

            public Node(Transform root)
            {
                this.root = root;
                nameText = root.Find("Mask/NameBg/Name").GetComponent<Text>();
                insertBtn = root.Find("Bottom/Menu/InsertBtn").GetComponent<Button>();
                previewBtn = root.Find("Bottom/Menu/PreViewBtn").GetComponent<Button>();
                singleBtn = root.Find("Bottom/Menu/SingleBtn").GetComponent<Button>();
                splitLine = root.Find("Bottom/Menu/Split").GetComponent<RectTransform>();
                thumImg = root.Find("Mask/Thumbnail").GetComponent<RawImage>();
                mask = root.Find("Mask").GetComponent<RectTransform>();
                newIcon = root.Find("Mask/Labels/New").GetComponent<Image>();
                hotIcon = root.Find("Mask/Labels/Hot").GetComponent<Image>();
                essenceIcon = root.Find("Mask/Labels/Essence").GetComponent<Image>();
                downloadFinishIcon = root.Find("DownloadFinish").GetComponent<Image>();
            }
        }

        /// <summary>
        /// 当返回
        /// </summary>
        public System.Action onBack;
        
        [TransformBind("Top/BackBtn")]
        private Button _backBtn;
        [TransformBind("Scroll View/Viewport/Content")]
        private RectTransform _contentTr;
        private bool _isPreview = false;
        /// <summary>
        /// Keyed by entity Identifier, which is the same key the download events carry.
        /// </summary>
        private Dictionary<string, Node> _nodes = new Dictionary<string, Node>();

        protected override void OnEnter()
        {
            base.OnEnter();
            this.AutoSetField(transform);
            _backBtn.onClick.AddListener(() =>
            {
                onBack?.Invoke();
            });
            // These subscriptions are removed again in OnExit, so the manager stops calling this
            // dialog after it exits.
            HttpDownloadBigFileManager.Instance.OnProgressChangeEvent.AddListener(OnItemProgressChanged);
            HttpDownloadBigFileManager.Instance.OnObjectStatusChangeEvent.AddListener(OnItemStatusChanged);
        }

        protected override void OnExit()
        {
            base.OnExit();
            HttpDownloadBigFileManager.Instance.OnProgressChangeEvent.RemoveListener(OnItemProgressChanged);
            HttpDownloadBigFileManager.Instance.OnObjectStatusChangeEvent.RemoveListener(OnItemStatusChanged);
        }

        public void SetData(List<ResourceEntity> data)
        {
            Debug.LogFormat("wordcard size:{0}", data.Count);
            var listItemTemp = RCUtil.LoadAsset<GameObject>("CommonListItem.prefab");
            foreach (var entity in data)
            {
                var item = Instantiate(listItemTemp);
                item.transform.SetParent(_contentTr, false);
                var node = new Node(item.transform);
                node.nameText.text = entity.Title;
                // Dictionary.Add throws on a repeated key, and nodes are never removed, so
                // identifiers must be unique across all SetData calls on this dialog.
                _nodes.Add(entity.Identifier, node);
                ResourcesCenterDataMgr.Instance.LoadThumbnail(entity.CoverUrl, (t2d) =>
                {
                    // The sizing happens inside the callback because it needs the loaded texture's
                    // width and height to cover the mask area.
                    node.thumImg.rectTransform.sizeDelta = RCUtil.ContentSizeCover(new Vector2(t2d.width, t2d.height), node.mask.sizeDelta);
                    node.thumImg.texture = t2d;
                });

                string localPath = ResourcesCenterDataMgr.Instance.LoadFile("WordCard", entity.Identifier);
                // A non-empty local path means the card is already stored locally, so the finished
                // mark shows at once.
                node.downloadFinishIcon.gameObject.SetActive(!string.IsNullOrEmpty(localPath));
                node.newIcon.gameObject.SetActive(entity.IsNewTag);
                node.hotIcon.gameObject.SetActive(entity.IsHotTag);
                node.essenceIcon.gameObject.SetActive(entity.IsFineTag);

                node.previewBtn.onClick.AddListener(() =>
                {
                    // The flag is shared by all cards, so the last button pressed decides how
                    // OnItemStatusChanged reports completion for any card.
                    _isPreview = true;
                    ResourcesCenterDataMgr.Instance.WordcardProcess(entity, WordCardProcessCallBack);
                });
                node.insertBtn.onClick.AddListener(() =>
                {
                    _isPreview = false;
                    ResourcesCenterDataMgr.Instance.WordcardProcess(entity, WordCardInsertCallBack);
                });
            }
        }
        void WordCardProcessCallBack(ResourceEntity entity)
        {
            // Preview path: shows the processed entity in SubjectToolPreview, passing true as the
            // second argument.
            var ui = UIManager.Instance.Open<SubjectToolPreview>();
            ui.SetData(entity, true);
        }
        
        void WordCardInsertCallBack(ResourceEntity entity)
        {
            new InsertItemWordCard().Insert(entity.WordcardResPath, null);
        }

        public void OnItemProgressChanged(string identifier, DownloadObjectItem item)
        {
            if (_nodes.TryGetValue(identifier, out var node))
            {
                // The first progress or status event for a card attaches its overlay.
                if (node.loadHandler == null)
                {
                    node.loadHandler = AttchLoadHandler(node.root);
                }

                node.loadHandler.UpdateProgress(item.totalProgress);
            }
        }

        public void OnItemStatusChanged(DownloadObjectItem newItem)
        {
            if (_nodes.TryGetValue(newItem.identifier, out var node))
            {
                if (node.loadHandler == null)
                {
                    node.loadHandler = AttchLoadHandler(node.root);
                }

                // Only Complete and Error change the display; other statuses only make sure the
                // overlay exists.
                if (newItem.downloadStatus == DownloadStatus.Complete)
                {
                    node.downloadFinishIcon.gameObject.SetActive(true);
                    // After a preview the overlay is simply hidden; after an insert it shows a
                    // success result.
                    if (_isPreview)
                    {
                        node.loadHandler.Hide();
                    }
                    else
                    {
                        node.loadHandler.ShowSuccResult();
                    }
                }
                else if (newItem.downloadStatus == DownloadStatus.Error)
                {
                    node.loadHandler.ShowFialedResult();
                }
            }
        }

        protected ResourceLoadHandler AttchLoadHandler(Transform parent)
        {
            // The overlay is cloned from InsertMask.prefab and parented without keeping its world
            // position, so it follows the item's layout. ResourceLoadHandler is added at runtime
            // rather than taken from the prefab.
            var tmp = RCUtil.LoadAsset<GameObject>("InsertMask.prefab");
            var item = Instantiate(tmp);
            item.transform.SetParent(parent, false);
            var hander = item.AddComponent<ResourceLoadHandler>();
            return hander;
        }
    }
}
