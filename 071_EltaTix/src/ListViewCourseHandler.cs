/*
 * Builds and drives the list rows for one resource sub-category. The string given to the
 * constructor switches behaviour between the "Course", "EBook" and "LessonPlan" paths, with a
 * default path for any other value. GetItem instantiates a row from the template, stores its Node
 * in _nodes under the entity identifier, and wires the buttons, thumbnail, cached marker and
 * selection toggle. Download callbacks and insert results find their row again through that
 * dictionary. A course insert subscribes to parse-manager events, which mark success or failure on
 * the row named by _identifier and then unsubscribe. Selecting a row can open a per-page sub-list
 * whose items call back into the same insert and preview methods.
 */
using PriviZo.DataProvider.BaseData;
using PriviZo.Network.ContentManager;
using GalroRo;
using SylaTec.LO;
using EltaTix.ResourcesCenterData;
using EltaTix.ResourcesCenterData.DataModel;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using UniRx;
using SylaTec;

namespace EltaTix
{
    public class ListViewCourseHandler : BaseListViewHandler
    {
        /// <summary>
        /// Compared against "Course", "EBook" and "LessonPlan" throughout, and also passed as the
        /// category argument to LoadFile and DownloadFile.
        /// </summary>
        string _subCategory;
        /// <summary>
        /// Identifier of the row most recently inserted, or whose download status last changed. The
        /// parse event handlers read it to decide which row to mark, so only one pending result is
        /// tracked at a time.
        /// </summary>
        string _identifier;
        /// <summary>
        /// Rows by entity identifier: filled in GetItem, emptied in ClearAll, and looked up by the
        /// download and parse callbacks.
        /// </summary>
        Dictionary<string, Node> _nodes = new Dictionary<string, Node>();

        /// <summary>
        /// Set by a Course insert and cleared by the first accepted page-complete event, so later
        /// pages of the same parse do not mark the row again.
        /// </summary>
        bool _showMaskTag;
        /// <summary>
        /// fileId of the last parse reported as successful. Page-complete events that carry this
        /// same id are ignored; OnInsert resets it to null so the next parse is accepted.
        /// </summary>
        string _fileId;

        /// <summary>
        /// The mask tag starts off, so no page-complete event can mark a row before an insert has
        /// happened.
        /// </summary>
        public ListViewCourseHandler(string subCategory)
        {
            this._subCategory = subCategory;
            _showMaskTag = false;
        }

        /// <summary>
        /// Receives {entity, index} from ResourceCenterItemEvent. Index is -1 for whole-resource
        /// rows (set in GetItem) or a page position from the sub-list.
        /// </summary>
        void OnItemInsertCallBack(object[] objs)
        {
            ResourceEntity entity = (ResourceEntity)objs[0];
            int index = (int)objs[1];
            OnInsert(entity, index);
        }


        /// <summary>
        /// Reads the entity at the given position of _data.Items. Dictionary.Add throws when an
        /// identifier already has a row, so ClearAll has to run before the list is rebuilt. Parent
        /// is expected to carry the ToggleGroup shared by all rows.
        /// </summary>
        public override Transform GetItem(int index, Transform parent = null)
        {

            ResourceEntity entity = _data.Items[index];

            var item = Object.Instantiate(Template).GetComponent<RectTransform>();

            var node = new Node(item);
            _nodes.Add(entity.Identifier, node);

            // The page label, selection frame and toggle are turned on for every row; the
            // LessonPlan branch hides the selection frame again.
            node.root.Find("Mask/Page").gameObject.SetActive(true);
            node.root.Find("Selected").gameObject.SetActive(true);
            node.mask.GetComponent<Toggle>().enabled = true;

            // 标题
            node.nameText.text = entity.Title;
            // Course titles are wrapped in 《》 unless they already contain 《. For example, "Math"
            // becomes "《Math》", while "《Math》 Unit 1" is left as it is.
            if(_subCategory=="Course")
            {
                if (!entity.Title.Contains ("《"))
                {
                    node.nameText.text ="《" + entity.Title + "》";
                }

            }

            // 页数
            node.pageText.text = string.Format("{0}页", entity.Previews.Count);

            // Lesson-plan rows replace insert, preview and selection with a single download
            // button.
            if (_subCategory == "LessonPlan")
            {
                node.root.Find("Selected").gameObject.SetActive(false);

                // 演示呈现的不要这些
                node.splitLine.gameObject.SetActive(false);
                node.insertBtn.gameObject.SetActive(false);
                node.previewBtn.gameObject.SetActive(false);

                // 下载按钮
                node.singleBtn.gameObject.SetActive(true);
                node.singleBtn.GetComponent<Text>().text = "下载";
                node.singleBtn.onClick.AddListener(delegate () { OnDownload(entity); });
            }
            else
            {
                // 预览、插入
                node.insertBtn.onClick.AddListener(delegate () { OnInsert(entity); });
                node.previewBtn.GetComponent<Button>().onClick.AddListener(delegate () { OnPreView(entity); });
            }

            // The row event carries index -1, so it routes through OnItemInsertCallBack into a
            // whole-resource OnInsert.
            var itemEvent = node.root.AddComponent<ResourceCenterItemEvent>();
            itemEvent.SetData(new object[] { entity, -1 }, OnItemInsertCallBack);


            // 缩略图
            ResourcesCenterDataMgr.Instance.LoadThumbnail(entity.CoverUrl,
                (Texture2D t2d) =>
                {
                    // The slot is resized with RCUtil.ContentSizeCover, using the texture's pixel
                    // size and the slot's current sizeDelta.
                    Vector2 sizeDelta = node.thumImg.rectTransform.sizeDelta;
                    node.thumImg.rectTransform.sizeDelta = RCUtil.ContentSizeCover(new Vector2(t2d.width, t2d.height), sizeDelta);
                    node.thumImg.texture = t2d;
                    itemEvent.SetTexture(t2d);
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
                // Runs on a background thread via Observable.Start; the icon is then set on the
                // main thread. A non-empty path means the file is cached. The icon is only ever
                // switched on here, never off.
                var filePath = ResourcesCenterDataMgr.Instance.LoadFile(_subCategory, entity.Identifier, "",0);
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


            Toggle toggle = node.mask.GetComponent<Toggle>();
            // The shared ToggleGroup lets only one row's toggle be on at a time.
            toggle.group = parent.GetComponent<ToggleGroup>();
            // Only rows that are neither lesson plans nor search results open the sub-list, and
            // only when the toggle turns on.
            if (_subCategory != "LessonPlan")
            {
                // 课件库打开二级页面
                if (!IsShowAtSearchList)
                {
                    toggle.onValueChanged.AddListener(
                        delegate (bool x)
                        {
                            if (x)
                                ExpandSubListView(entity);
                        }
                    );
                }
            }

            return item;
        }

        public override string GetTemplatePath()
        {
            return "CommonListItem.prefab";
        }

        /// <summary>
        /// Also empties _nodes so that GetItem can add the same identifiers again.
        /// </summary>
        public override void ClearAll()
        {
            base.ClearAll();
            _nodes.Clear();
        }

        /// <summary>
        /// Progress appears only after a load handler has been attached lazily by OnDownload or
        /// OnInsert.
        /// </summary>
        public override void OnItemProgressChanged(string identifier, DownloadObjectItem item)
        {
            if (_nodes.TryGetValue(identifier, out Node node))
            {
                node.loadHandler?.UpdateProgress(item.totalProgress);
            }
        }

        /// <summary>
        /// For lesson plans, completion hides the overlay and opens the directory that LoadFile
        /// returns under the "Image" category. Remove hides the overlay for any category.
        /// </summary>
        public override void OnItemStatusChanged(DownloadObjectItem newItem)
        {

            if (_nodes.TryGetValue(newItem.identifier, out Node node))
            {
                // Overwrites the identifier that the parse handlers read, so a pending parse
                // result will mark this row.
                _identifier = newItem.identifier;
                if (newItem.downloadStatus == DownloadStatus.Complete)
                {
                    node.downloadFinishIcon.gameObject.SetActive(true);
                    if (_subCategory == "LessonPlan")
                    {
                        node.loadHandler?.Hide();
                        var dir = ResourcesCenterDataMgr.Instance.LoadFile("Image", newItem.identifier,"",0);
                        RCUtil.OpenDir(dir);
                    }

                }
                else if (newItem.downloadStatus == DownloadStatus.Remove)
                {
                    node.loadHandler?.Hide();
                }
            }
        }


        /// <summary>
        /// A cached file opens directly. Otherwise a load handler is attached and the download
        /// starts; completion arrives later in OnItemStatusChanged.
        /// </summary>
        void OnDownload(ResourceEntity entity)
        {

            var filePath = ResourcesCenterDataMgr.Instance.LoadFile(_subCategory, entity.Identifier,"",0);
            if (!string.IsNullOrEmpty(filePath))
            {
                // 已经缓存，直接使用
                RCUtil.OpenDir(filePath);
            }
            else
            {
                // 未缓存，进行缓存
                var node = _nodes[entity.Identifier];
                if (node.loadHandler == null)
                {
                    node.loadHandler = RCUtil.AttchLoadHandler(node.root);
                }
                ResourcesCenterDataMgr.Instance.DownloadFile(_subCategory, entity);
            }
        }

        /// <summary>
        /// Index -1 means the whole resource; any other value is a page position. Cached courses
        /// and ebooks return early. Every uncached case, and any category other than these two,
        /// falls through to the placeholder insert.
        /// </summary>
        void OnInsert(ResourceEntity entity,int index = -1)
        {

            Debug.LogFormat("OnInsert:{0},{1}", entity.Title, index);
            // The indexer throws KeyNotFoundException if GetItem never built this row.
            var node = _nodes[entity.Identifier];
            if (node.loadHandler == null)
            {
                node.loadHandler = RCUtil.AttchLoadHandler(node.root);
            }

            _identifier = entity.Identifier;
            var filePath = ResourcesCenterDataMgr.Instance.LoadFile(_subCategory, entity.Identifier,"",0);
            if (_subCategory == "Course")
            {
                _showMaskTag = true;
                _fileId = null;
                // Both handlers remove both subscriptions when they fire, so each course insert
                // re-subscribes.
                LOParseManager.Instance.OnFileBrokenEvent += OnFileBrokenEvent;
                LOParseManager.Instance.OnParsePageCompletedEvent += OnParsePageCompleteEvent;
                if (!string.IsNullOrEmpty(filePath))
                {
                    // Parsing starts at the given index. Success or failure is reported later by
                    // the event handlers, not here.
                    LOParseManager.Instance.StartParse(filePath, true, index);
                    return;
                }
            }
            else if (_subCategory == "EBook")
            {

                // Whole ebook: the first preview's file locates the cache directory, and each
                // preview gets a new page plus its image from that directory. For example,
                // previews [a, b, c] produce three AddPage calls and three image inserts.
                if (index == -1)
                {
                    var previewKey = entity.Previews[0];
                    var fileName = entity.Source[previewKey].FileName;
                    filePath = ResourcesCenterDataMgr.Instance.LoadFile(_subCategory, entity.Identifier, fileName, 0);
                    if (!string.IsNullOrEmpty(filePath))
                    {
                        var fileInfo = new FileInfo(filePath);
                        foreach (var previewId in entity.Previews)
                        {

                            RCUtil.AddPage();
                            var previewPath = fileInfo.Directory.FullName + '/' + entity.Source[previewId].FileName;

                            new InsertItemImage().Insert(previewPath);
                        }
                        // loadHandler is non-null here because it is attached above.
                        node.loadHandler.ShowMarkSuccResult(node.fullMask);
                        return;
                    }
                }
                else {
                    // A single page: the index comes from PreviewsSmall in the sub-list and is
                    // used on Previews, so the two lists must line up.
                    var previewKey = entity.Previews[index];
                    var fileName = entity.Source[previewKey].FileName;
                    filePath = ResourcesCenterDataMgr.Instance.LoadFile(_subCategory, entity.Identifier, fileName,index);
                    if (!string.IsNullOrEmpty(filePath))
                    {
                        var fileInfo = new FileInfo(filePath);
                        var previewPath = fileInfo.Directory.FullName + '/' + fileName;

                        new InsertItemImage().Insert(previewPath);
                        node.loadHandler.ShowMarkSuccResult(node.fullMask);
                        return;
                    }
                }

            }

            // Only failure is marked in this callback. For courses, success comes from
            // OnParsePageCompleteEvent.
            var insertPlaceholder = new InsertPlaceholder();
            insertPlaceholder.onInsertComplete = delegate (bool b)
            {
                if (!b)
                {
                    node.loadHandler.ShowMarkFialedResult(node.fullMask);
                }
            };
            insertPlaceholder.FakeInsert(_subCategory, entity, index);
        }

        /// <summary>
        /// Acts only while the mask tag is set and an identifier exists, and skips a fileId already
        /// reported. Otherwise it marks success, records the fileId, clears the tag and
        /// unsubscribes both handlers.
        /// </summary>
        void OnParsePageCompleteEvent(string fileId, string pageId)
        {
            if (_showMaskTag)
            {
                if (string.IsNullOrEmpty(_identifier))
                {
                    return;
                }

                if (fileId.Equals(_fileId))
                {
                    return;
                }

                if (_nodes.TryGetValue(_identifier, out Node node))
                {
                    node.loadHandler.ShowMarkSuccResult(node.fullMask);
                }

                _showMaskTag = false;
                _fileId = fileId;
                LOParseManager.Instance.OnFileBrokenEvent -= OnFileBrokenEvent;
                LOParseManager.Instance.OnParsePageCompletedEvent -= OnParsePageCompleteEvent;
            }


        }

        /// <summary>
        /// Marks failure on the _identifier row and unsubscribes both handlers; _showMaskTag is
        /// left unchanged.
        /// </summary>
        void OnFileBrokenEvent(object sender, System.EventArgs e)
        {
            if (string.IsNullOrEmpty(_identifier))
            {
                return;
            }

            LogHelper.Log(string.Format("OnFileBrokenEvent{0}", _identifier));
            if (_nodes.TryGetValue(_identifier, out Node node))
            {
                LogHelper.Log(string.Format("OnFileBroke{0}", _identifier));
                node.loadHandler.ShowMarkFialedResult(node.fullMask);
            }

            LOParseManager.Instance.OnFileBrokenEvent -= OnFileBrokenEvent;
            LOParseManager.Instance.OnParsePageCompletedEvent -= OnParsePageCompleteEvent;

        }


        /// <summary>
        /// Index defaults to 0, so whole-resource preview starts at the first page.
        /// </summary>
        void OnPreView(ResourceEntity entity,int index = 0)
        {
            Debug.LogFormat("OnPreView:{0},{1},{2}", entity.Title, index, _subCategory);
            var dialog = UIManager.Instance.Open<PPTPreview>();
            dialog.SetData(entity, _subCategory, index);
        }

        /// <summary>
        /// Closes any open sub-list and opens a fresh one. It is reparented under SearchListView in
        /// search mode, then under ResourcesListView whenever that dialog exists, which wins
        /// because it runs last. It is shifted left by the parent's width; for example, a parent
        /// 800 wide gives x = -800.
        /// </summary>
        void ExpandSubListView(ResourceEntity entity)
        {
            UIManager.Instance.Close<ResourcesSubListView>();
            var subListView = UIManager.Instance.Open<ResourcesSubListView>();

            if (this.IsShowAtSearchList)
            {
                var searchListView = UIManager.Instance.GetExistDlg<SearchListView>();
                if (searchListView != null)
                {
                    subListView.transform.SetParent(searchListView.transform, false);
                    var rootRectTransform = searchListView.transform.GetComponent<RectTransform>();
                    subListView.transform.GetComponent<RectTransform>().anchoredPosition3D = new Vector3(-rootRectTransform.sizeDelta.x, 0, 0);
                }
            }
            var resListView = UIManager.Instance.GetExistDlg<ResourcesListView>();
            if (resListView != null)
            {
                subListView.transform.SetParent(resListView.transform, false);
                var rootRectTransform = resListView.transform.GetComponent<RectTransform>();
                subListView.transform.GetComponent<RectTransform>().anchoredPosition3D = new Vector3(-rootRectTransform.sizeDelta.x, 0, 0);
            }

            var itemList = new List<RectTransform>();
            var itemPrefab = RCUtil.LoadAsset<GameObject>("CommonListItem2.prefab");
            // The whole-resource cache path is looked up once; only the EBook branch below uses
            // it, to check each page's file.
            var previewPath = ResourcesCenterDataMgr.Instance.LoadFile(_subCategory, entity.Identifier,"",0);
            for (int i = 0; i < entity.PreviewsSmall.Count; i++)
            {
                var previewSmall = entity.PreviewsSmall[i];
                var item = Object.Instantiate(itemPrefab).GetComponent<RectTransform>();

                // Label is 1-based: the third of five pages reads "3/5".
                item.Find("Page/Text").GetComponent<Text>().text = string.Format("{0}/{1}", i + 1, entity.PreviewsSmall.Count);
                var itemEvent = item.AddComponent<ResourceCenterItemEvent>();
                // IndexOf returns the first match, so it equals i unless the same URL appears
                // twice.
                itemEvent.SetData(new object[] { entity, entity.PreviewsSmall.IndexOf(previewSmall) }, OnItemInsertCallBack);

                var thum = item.Find("Thumbnail").GetComponent<RawImage>();
                ResourcesCenterDataMgr.Instance.LoadThumbnail(previewSmall,
                    (Texture2D t2d)=> {
                        thum.texture = t2d;
                        itemEvent.SetTexture(t2d);
                    }
                );
                item.Find("Bottom/Menu/InsertBtn").GetComponent<Button>().onClick.AddListener(delegate () {
                    var index = entity.PreviewsSmall.IndexOf(previewSmall);
                    OnInsert(entity, index);
                    // The sub-list closes after an insert or a preview.
                    UIManager.Instance.Close<ResourcesSubListView>();
                    
                });
                item.Find("Bottom/Menu/PreViewBtn").GetComponent<Button>().onClick.AddListener(delegate () {
                    var index = entity.PreviewsSmall.IndexOf(previewSmall);
                    OnPreView(entity, index);
                    UIManager.Instance.Close<ResourcesSubListView>();
                });


                // An EBook page counts as downloaded when its file exists beside the cached file.
                // Previews[i] is read here, so Previews must be at least as long as PreviewsSmall.
                if (_subCategory == "EBook" && !string.IsNullOrEmpty(previewPath))
                {
                    var key = entity.Previews[i];
                    var imagePath = new FileInfo(previewPath).Directory.FullName + '/' + entity.Source[key].FileName;
                    var fileInfo = new FileInfo(imagePath);
                    item.Find("DownloadFinish").gameObject.SetActive(fileInfo.Exists);
                }
                else
                {
                    item.Find("DownloadFinish").gameObject.SetActive(false);
                }

                itemList.Add(item);
            }
            subListView.SetData(entity.Title, itemList);
            onOpenSubList?.Invoke(subListView);

        }
        /// <summary>
        /// Caches the template's rect size in _size and returns it.
        /// </summary>
        public override Vector2 getItemSize()
        {
            var rt = Template.GetComponent<RectTransform>();
            _size = new Vector2(rt.rect.width, rt.rect.height);
            return _size;
        }
    }
}
