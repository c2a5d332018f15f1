/*
 * Fills a search result panel with up to three result items for one resource category and lets
 * each item be previewed or inserted. SetData clears the previous items and builds a Node for each
 * result from a list-item prefab. It wires the Node's buttons, thumbnail and local-file check,
 * then records it in _nodes under the result's Identifier. That dictionary is the shared state:
 * download events, the insert paths and the course sub list all look items up in it. An identifier
 * that is not on screen is ignored by the event handlers but fails the lookup in OnCourseInsert.
 * Insertion of file-based kinds tries a locally loaded file first and falls back to an
 * InsertPlaceholder whose completion callback marks the item as succeeded or failed.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using EltaTix.ResourcesCenterData;
using System.IO;
using UnityEngine.Events;
using PriviZo.Network.ContentManager;
using SylaTec;
using SylaTec.LO;
using EltaTix.ResourcesCenterData.DataModel;
using UniRx;

namespace EltaTix
{
	public class SearchAllItemContent : MonoBehaviour
	{
		/// <summary>
		/// Keyed by ResourceEntity.Identifier, the same identifier the download manager reports, so
		/// its events reach the matching item; emptied by ClearAll.
		/// </summary>
		private Dictionary<string, Node> _nodes = new Dictionary<string, Node>();
		/// <summary>
		/// Read by the find-more button listener at click time, so it follows the last SetData call
		/// rather than the value at Awake.
		/// </summary>
		private ResourceCategory currentResourceCategory = ResourceCategory.Course;
		/// <summary>
		/// Kept so the course sub list, built later on a toggle change, can pass the same result
		/// set to insert and preview.
		/// </summary>
		private SearchResultEntity currentSearchResultEntity = null;

		private BaseListViewHandler _baseListViewHandler;
		private RectTransform _containerTr;
		private Text TipsText;
		private Button _findMoreBtn;

		public UnityAction<int> _findMoreBtnClick;
		/// <summary>
		/// Taken from the Content object; each item's Mask toggle joins this group, so turning one
		/// on turns the others off.
		/// </summary>
		private ToggleGroup toggleGroup;
		/// <summary>
		/// Rich-text format where {0} is the category label in bold and {1} the total in size 12,
		/// e.g. a label with Total 25 gives "&lt;b&gt;label&lt;/b&gt;
		/// &lt;size=12&gt;(25)&lt;/size&gt; ".
		/// </summary>
		private const string SEARCH_RESULT_All_TIPS = "<b>{0}</b> <size=12>({1})</size> ";

		/// <summary>
		/// Children are walked from the last index down. Destroy takes effect at the end of the
		/// frame, so the objects stay visible until then. Clearing _nodes stops download events
		/// from reaching them at once.
		/// </summary>
		public void ClearAll()
		{
			if (_containerTr.childCount > 0)
			{
				for (int i = _containerTr.childCount - 1; i > -1; i--)
				{
					Destroy(_containerTr.GetChild(i).gameObject);
				}
			}
			_nodes.Clear();
		}

		/// <summary>
		/// Caches children by fixed paths, so the prefab must contain Content with a ToggleGroup,
		/// title/grid/TipsText and title/Button; SetData relies on these fields being set first.
		/// </summary>
		private void Awake()
		{
			_containerTr = transform.Find("Content").GetComponent<RectTransform>();
			toggleGroup = _containerTr.GetComponent<ToggleGroup>();
			TipsText = transform.Find("title/grid/TipsText").GetComponent<Text>();
			_findMoreBtn = transform.Find("title/Button").GetComponent<Button>();

			// Both listeners on the shared download manager are removed again in OnDestroy, so it
			// keeps no reference to a destroyed panel.
			HttpDownloadBigFileManager.Instance.OnProgressChangeEvent.AddListener(OnItemProgressChanged);
			HttpDownloadBigFileManager.Instance.OnObjectStatusChangeEvent.AddListener(OnItemStatusChanged);

			_findMoreBtn.onClick.AddListener(
                () =>
                {
                    FindMoreBtnClick(currentResourceCategory);
                });
		}

		void OnDestroy()
		{
			HttpDownloadBigFileManager.Instance.OnProgressChangeEvent.RemoveListener(OnItemProgressChanged);
			HttpDownloadBigFileManager.Instance.OnObjectStatusChangeEvent.RemoveListener(OnItemStatusChanged);
		}

		/// <summary>
		/// Events for identifiers not in _nodes are ignored. The first event for a shown item
		/// creates its overlay lazily, and later events reuse it.
		/// </summary>
		protected virtual void OnItemProgressChanged(string identifier, DownloadObjectItem item)
		{
			Node node;
			if (_nodes.TryGetValue(identifier, out node))
			{
				if (node.loadHandler == null)
				{
					node.loadHandler = AttchLoadHandler(node.root);
				}
				node.loadHandler.UpdateProgress(item.totalProgress);
			}
		}

		/// <summary>
		/// Only Complete and Pause change the view: Complete shows the finished icon and Pause
		/// hides the overlay. Other statuses only make sure the overlay exists.
		/// </summary>
		protected virtual void OnItemStatusChanged(DownloadObjectItem newItem)
		{

			Node node;
			if (_nodes.TryGetValue(newItem.identifier, out node))
			{
				if (node.loadHandler == null)
				{
					node.loadHandler = AttchLoadHandler(node.root);
				}
				if (newItem.downloadStatus == DownloadStatus.Complete)
				{
					node.downloadFinishIcon.gameObject.SetActive(true);
				}
				else if (newItem.downloadStatus == DownloadStatus.Pause)
				{
					node.loadHandler?.Hide();
				}
			}
		}

		/// <summary>
		/// Instantiates the InsertMask prefab under parent, keeping its local layout, and adds a
		/// fresh ResourceLoadHandler. Each call makes a new overlay, so callers check
		/// node.loadHandler first.
		/// </summary>
		protected ResourceLoadHandler AttchLoadHandler(Transform parent)
		{
			var prefab = RCUtil.LoadAsset<GameObject>("InsertMask.prefab");
			var loading = GameObject.Instantiate(prefab);
			loading.transform.SetParent(parent, false);
			var loadHandler = loading.AddComponent<ResourceLoadHandler>();
			return loadHandler;
		}

		/// <summary>
		/// Datas must not be null, since it is read before ClearAll runs.
		/// </summary>
		public void SetData(ResourceCategory _resourceCategory, SearchResultEntity searchResultEntity)
		{
			var results = searchResultEntity.Datas;
			ClearAll();

			currentResourceCategory = _resourceCategory;
			currentSearchResultEntity = searchResultEntity;
			// The heading uses a fixed label per category and the server's Total, not the shown
			// count. A category outside these cases leaves the previous heading text in place.
			switch (_resourceCategory)
			{
				case ResourceCategory.Course:
					TipsText.text = string.Format(SEARCH_RESULT_All_TIPS, "课件", searchResultEntity.Total);
					break;
				case ResourceCategory.MultiMedia:
					TipsText.text = string.Format(SEARCH_RESULT_All_TIPS, "多媒体", searchResultEntity.Total);
					break;
				case ResourceCategory.BaseExercises:
					TipsText.text = string.Format(SEARCH_RESULT_All_TIPS, "基础习题", searchResultEntity.Total);
					break;
				case ResourceCategory.ColorfulExercises:
					TipsText.text = string.Format(SEARCH_RESULT_All_TIPS, "趣味习题", searchResultEntity.Total);
					break;
				case ResourceCategory.ThreeD:
					TipsText.text = string.Format(SEARCH_RESULT_All_TIPS, "3d资源", searchResultEntity.Total);
					break;
				case ResourceCategory.SubjectTool:
					TipsText.text = string.Format(SEARCH_RESULT_All_TIPS, "学科工具", searchResultEntity.Total);
					break;
			}

			// At most three items are shown: 7 results clamp to 3, 2 stay 2, and an empty list
			// builds nothing after the panel is cleared.
			var displayCount = results.Count;
			displayCount = Mathf.Clamp(displayCount, 0, 3);

			var prefab = RCUtil.LoadAsset<GameObject>("CommonListItem.prefab");
			for (int i = 0; i < displayCount; i++)
			{
				var entity = results[i];
				var item = GameObject.Instantiate(prefab);
				var rect = item.GetComponent<RectTransform>();
				rect.transform.SetParent(_containerTr, false);

				var node = new Node(rect.transform);

				// Packs the arguments in the order OnItemInsertCallBack unpacks them: category,
				// entity, result set, node.
				var evet = node.root.gameObject.AddComponent<ResourceCenterItemEvent>();
				evet.SetData(new object[] { _resourceCategory, entity, searchResultEntity, node }, new Action<object[]>(OnItemInsertCallBack));

				// The thumbnail arrives in a callback. The rect is resized by
				// RCUtil.ContentSizeCover from the texture's pixel size and the current size
				// before the texture is set. The same texture is then handed to the event
				// component.
				ResourcesCenterDataMgr.Instance.LoadThumbnail(entity.CoverUrl,
					(t2d) =>
					{
						var oldSizeDelta = node.thumImg.rectTransform.sizeDelta;
						node.thumImg.rectTransform.sizeDelta = RCUtil.ContentSizeCover(new Vector2(t2d.width, t2d.height), oldSizeDelta);
						node.thumImg.texture = t2d;
						evet.SetTexture(t2d);
					});

				node.insertBtn.onClick.AddListener(() =>
                {
                    OnInsert(_resourceCategory, entity,searchResultEntity,node);
                });
				node.previewBtn.GetComponent<Button>().onClick.AddListener(
                () =>
                {
                    OnPreView(_resourceCategory, entity, searchResultEntity, node);
                });

				// Only Course items expand a sub list, and only when their toggle turns on;
				// turning it off does nothing.
				node.mask.GetComponent<Toggle>().group = toggleGroup;
				if (_resourceCategory == ResourceCategory.Course)
				{
					node.mask.GetComponent<Toggle>().onValueChanged.AddListener(
						(x) =>
						{
							if (x)
								ExpandSubListView(entity);
						});
				}

				node.nameText.text = entity.Title;
				// The size row is shown only for 3D results, and the page row only for courses.
				if (_resourceCategory == ResourceCategory.ThreeD)
				{
					node.sizeTrans.gameObject.SetActive(true);
				}

				node.sizeText.text = StrHelper.GenSizeStr(entity.TotalSourceSize);
				node.newIcon.gameObject.SetActive(entity.IsNewTag);
				node.hotIcon.gameObject.SetActive(entity.IsHotTag);
				node.essenceIcon.gameObject.SetActive(entity.IsFineTag);
				if (_resourceCategory != ResourceCategory.Course)
				{
					node.pageTrans.gameObject.SetActive(false);
				}
				else
				{
					node.pageTrans.gameObject.SetActive(true);
				}
				// Checks for a local copy off the main thread through Observable.Start. It then
				// returns to the main thread before touching the icon, since Unity objects may
				// only be changed there. A null or empty path leaves the icon as the prefab set
				// it.
				Observable.Start(() =>
				{
					string path = ResourcesCenterDataMgr.Instance.LoadFile(searchResultEntity.SubCategory, entity.Identifier);
					return path;
				}
				).ObserveOnMainThread().Subscribe(
					(filePath) =>
					{
						if (!string.IsNullOrEmpty(filePath))
						{
							node.downloadFinishIcon.gameObject.SetActive(true);
						}
					});


				// Dictionary.Add throws if two shown results share an Identifier, which stops the
				// loop at that item.
				_nodes.Add(entity.Identifier, node);
			}
		}
		
		/// <summary>
		/// Any open sub list is closed first, so only one exists. When a SearchListView is open,
		/// the sub list becomes its child and is shifted left by the parent's width; a panel 400
		/// wide puts it at x = -400.
		/// </summary>
		private void ExpandSubListView(ResourceEntity entity)
		{
			UIManager.Instance.Close<ResourcesSubListView>();
			var ui = UIManager.Instance.Open<ResourcesSubListView>();

			SearchListView searchListView = UIManager.Instance.GetExistDlg<SearchListView>();
			if (searchListView != null)
			{
				ui.transform.SetParent(searchListView.transform, false);
				RectTransform currentPannel = searchListView.transform.GetComponent<RectTransform>();
				RectTransform rectTransform = ui.transform.GetComponent<RectTransform>();
				rectTransform.anchoredPosition3D = new Vector3(-currentPannel.sizeDelta.x, 0, 0);
			}

			// One item is built per small preview page, each showing its position; the second of
			// five reads 2/5.
			List<RectTransform> items = new List<RectTransform>();
			GameObject itemPrefab = RCUtil.LoadAsset<GameObject>("CommonListItem2.prefab");
			for (int i = 0; i < entity.PreviewsSmall.Count; i++)
			{
				var previewSmall = entity.PreviewsSmall[i];
				var item = GameObject.Instantiate(itemPrefab);
				var pageText = item.transform.Find("Page/Text").GetComponent<Text>();
				pageText.text = $"{i + 1}/{entity.PreviewsSmall.Count}";

				var rect = item.GetComponent<RectTransform>();
				var img = item.transform.Find("Thumbnail").GetComponent<RawImage>();

				var evet = item.AddComponent<ResourceCenterItemEvent>();
				// Packed in the order OnItemInsertCourseCallBack reads them: entity, result set,
				// page index.
				evet.SetData(new object[] { entity, currentSearchResultEntity, entity.PreviewsSmall.IndexOf(previewSmall) },
					new Action<object[]>(OnItemInsertCourseCallBack));

				ResourcesCenterDataMgr.Instance.LoadThumbnail(previewSmall, (t2d) =>
				{
					img.texture = t2d;
					evet.SetTexture(t2d);
				});

				// Inserts only this page of the course, then closes the sub list.
				item.transform.Find("Bottom/Menu/InsertBtn").GetComponent<Button>().onClick.AddListener(() =>
				{
					var index = entity.PreviewsSmall.IndexOf(previewSmall);
					OnCourseInsert(entity,currentSearchResultEntity, index);

					UIManager.Instance.Close<ResourcesSubListView>();
				});
				// Preview opens the whole entity, not the page. The _nodes lookup needs the entity
				// to still be shown in this panel.
				item.transform.Find("Bottom/Menu/PreViewBtn").GetComponent<Button>().onClick.AddListener(() =>
				{
					var index = entity.PreviewsSmall.IndexOf(previewSmall);
					OnPreView(currentResourceCategory, entity, currentSearchResultEntity,_nodes[entity.Identifier]);

					UIManager.Instance.Close<ResourcesSubListView>();
				});

				item.transform.Find("DownloadFinish").gameObject.SetActive(false);
				items.Add(rect);
			}

			ui.SetData(entity.Title, items);
		}
		/// <summary>
		/// The enum value is passed as the toggle index, so SearchListView's toggles must follow
		/// ResourceCategory's order. Nothing happens when no SearchListView is open.
		/// </summary>
		public void FindMoreBtnClick(ResourceCategory _resourceCategory)
		{
			SearchListView searchListView = UIManager.Instance.GetExistDlg<SearchListView>();
			if (searchListView != null)
			{
				searchListView.SetSwithTog((int)_resourceCategory);
			}

		}

		void InsertImage(string imagePath)
		{
			InsertItemImage insert = new InsertItemImage();
			insert.Insert(imagePath);
		}
		void InsertVideo(string videoPath)
		{
			InsertItemVideo insert = new InsertItemVideo();
			insert.Insert(videoPath, null);
		}
		void InsertAudio(string path)
		{
			InsertItemAudio insert = new InsertItemAudio();
			insert.Insert(path, null);
		}

		/// <summary>
		/// Web-content insert at a fixed 560 by 400, while subject tools use 700 by 500 in
		/// OnLoadResEnd.
		/// </summary>
		void InsertItem(string itemPath)
		{
			InsertItemCef insert = new InsertItemCef();
			insert.SetCefWidth(560);
			insert.SetCefHeight(400);
			insert.Insert(itemPath);
		}

		void InsertModel(string imagePath)
		{
			InsertItemModel insert = new InsertItemModel();
			insert.Insert(imagePath);
		}

		/// <summary>
		/// Unpacks the array built in SetData; the casts throw if the order there changes.
		/// </summary>
		void OnItemInsertCallBack(object[] objs)
		{
			var _resourceCategory = (ResourceCategory)objs[0];
			var entity = (ResourceEntity)objs[1];
			var searchResultEntity = (SearchResultEntity)objs[2];
			var node = (Node)objs[3];
			OnInsert(_resourceCategory,entity, searchResultEntity,node);
		}
		/// <summary>
		/// Chooses the path from the result set's SubCategory, not the category argument. For
		/// file-based kinds a non-empty local path is inserted at once and marked successful.
		/// Otherwise an InsertPlaceholder is inserted and its onInsertComplete marks success or
		/// failure later. Exercises always use the placeholder, subject tools use
		/// LoadSubjectToolPath, and any other subcategory goes to OnCourseInsert.
		/// </summary>
		private void OnInsert(ResourceCategory _resourceCategory, ResourceEntity entity, SearchResultEntity searchResultEntity, Node node)
		{
			var sourceIdentifie = string.Empty;
			InsertPlaceholder insert;
			switch (searchResultEntity.SubCategory)
			{
				case "Image":
					// The overlay is created before the insert so the completion callback has a
					// handler to mark.
					if (node.loadHandler == null)
					{
						node.loadHandler = AttchLoadHandler(node.root);
					}
					sourceIdentifie = ResourcesCenterDataMgr.Instance.LoadFile("Image", entity.Identifier);
					if (!string.IsNullOrEmpty(sourceIdentifie))
					{
						InsertImage(sourceIdentifie);
						node.loadHandler.ShowMarkSuccResult(node.fullMask);
					}
					else
					{
						insert = new InsertPlaceholder();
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
						insert.FakeInsert("Image", entity);
					}
					break;
				case "Video":
					if (node.loadHandler == null)
					{
						node.loadHandler = AttchLoadHandler(node.root);
					}

					sourceIdentifie = ResourcesCenterDataMgr.Instance.LoadFile("Video", entity.Identifier);
					if (!string.IsNullOrEmpty(sourceIdentifie))
					{
						InsertVideo(sourceIdentifie);
						node.loadHandler.ShowMarkSuccResult(node.fullMask);
					}
					else
					{
						insert = new InsertPlaceholder();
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
					break;
				case "Audio":
					if (node.loadHandler == null)
					{
						node.loadHandler = AttchLoadHandler(node.root);
					}
					sourceIdentifie = ResourcesCenterDataMgr.Instance.LoadFile("Audio", entity.Identifier);
					if (!string.IsNullOrEmpty(sourceIdentifie))
					{
						InsertAudio(sourceIdentifie);
						// Audio is marked with the plain result methods, without the full mask the
						// other kinds use.
						node.loadHandler.ShowSuccResult();
					}
					else
					{
						insert = new InsertPlaceholder();
						insert.onInsertComplete = (b) =>
						{
							if (b)
							{
								node.loadHandler.ShowSuccResult();
							}
							else
							{
								node.loadHandler.ShowFialedResult();
							}
						};
						insert.FakeInsert("Audio", entity);
					}
					break;
				case "Animation":
					if (node.loadHandler == null)
					{
						node.loadHandler = AttchLoadHandler(node.root);
					}

					sourceIdentifie = ResourcesCenterDataMgr.Instance.LoadFile("Animation", entity.Identifier);
					if (!string.IsNullOrEmpty(sourceIdentifie))
					{
						InsertItem(sourceIdentifie);
						node.loadHandler.ShowMarkSuccResult(node.fullMask);
					}
					else
					{
						insert = new InsertPlaceholder();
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
						insert.FakeInsert("Animation", entity);
					}
					break;
				case "SubjectTool":
					// No overlay is attached here; OnLoadResEnd does the insert once the tool's
					// local path is known.
					ResourcesCenterDataMgr.Instance.LoadSubjectToolPath(entity, OnLoadResEnd);
					break;
				case "ThreeModel":
					if (node.loadHandler == null)
					{
						node.loadHandler = AttchLoadHandler(node.root);
					}
					sourceIdentifie = ResourcesCenterDataMgr.Instance.LoadFile("ThreeModel", entity.Identifier);
					if (!string.IsNullOrEmpty(sourceIdentifie))
					{
						InsertModel(sourceIdentifie);
						node.loadHandler.ShowMarkSuccResult(node.fullMask);
					}
					else
					{
						insert = new InsertPlaceholder();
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
						insert.FakeInsert("ThreeModel", entity);
					}
					break;
				case "BaseExercises":
					if (node.loadHandler == null)
					{
						node.loadHandler = AttchLoadHandler(node.root);
					}
					insert = new InsertPlaceholder();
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
					insert.FakeInsert("BaseExercises", entity);
					break;
				case "ColorfulExercises":
					if (node.loadHandler == null)
					{
						node.loadHandler = AttchLoadHandler(node.root);
					}
					insert = new InsertPlaceholder();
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
					insert.FakeInsert("ColorfulExercises", entity);
					break;
				default:
					// The page index stays at its default of -1 here; only the sub list passes a
					// page index.
					OnCourseInsert(entity, searchResultEntity);

					break;
			}
		}


		/// <summary>
		/// Unpacks the array built in ExpandSubListView.
		/// </summary>
		void OnItemInsertCourseCallBack(object[] objs)
		{
			var entity = (ResourceEntity)objs[0];
			var searchResultEntity = (SearchResultEntity)objs[1];
			var index = (int)objs[2];
			OnCourseInsert(entity, searchResultEntity, index);

		}
		/// <summary>
		/// The entity must be among the shown items, since _nodes[...] throws for an unknown
		/// identifier. index is -1 from the main list and a page number from the sub list, and it
		/// reaches the parser and the placeholder unchanged.
		/// </summary>
		private void OnCourseInsert(ResourceEntity entity, SearchResultEntity searchResultEntity,int index = -1)
		{
			Debug.LogFormat("OnInsert:{0},{1}", entity.Title, index);

			var node = _nodes[entity.Identifier];
			if (node.loadHandler == null)
			{
				// Uses RCUtil's overlay helper rather than this class's AttchLoadHandler.
				node.loadHandler = RCUtil.AttchLoadHandler(node.root);
			}
			string path = ResourcesCenterDataMgr.Instance.LoadFile(searchResultEntity.SubCategory, entity.Identifier);
			if (searchResultEntity.SubCategory == "Course")
			{
				if (!string.IsNullOrEmpty(path))
				{
					LOParseManager.Instance.StartParse(path, true, index);
					node.loadHandler.ShowMarkSuccResult(node.fullMask);
				}
				else
				{
					var insert = new InsertPlaceholder();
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
					insert.FakeInsert(searchResultEntity.SubCategory, entity, index);
				}
			}
			else if (searchResultEntity.SubCategory == "EBook")
			{
				if (!string.IsNullOrEmpty(path))
				{
					// E-book pages are images stored beside the loaded file. For each preview key
					// a new page is added and the image at that directory plus the FileName from
					// entity.Source is inserted, so three previews add three pages.
					FileInfo fileInfo = new FileInfo(path);
					foreach (var e in entity.Previews)
					{
						RCUtil.AddPage();

						var p = fileInfo.Directory.FullName + "/" + entity.Source[e].FileName;
						Debug.LogFormat("path:{0}", p);
						new InsertItemImage().Insert(p);
					}
					node.loadHandler.ShowMarkSuccResult(node.fullMask);
				}
				else
				{
					var insert = new InsertPlaceholder();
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
					insert.FakeInsert(searchResultEntity.SubCategory, entity, index);
				}

			}
			else
			{
				var insert = new InsertPlaceholder();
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
				insert.FakeInsert(searchResultEntity.SubCategory, entity, index);
			}
		}

		/// <summary>
		/// Callback for LoadSubjectToolPath; inserts the tool's local path as web content at 700 by
		/// 500.
		/// </summary>
		private void OnLoadResEnd(ResourceEntity entity)
		{
			Debug.LogFormat("SubjectToolLocalPath:{0}", entity.SubjectToolLocalPath);
			InsertItemCef insert = new InsertItemCef();
			insert.SetCefWidth(700);
			insert.SetCefHeight(500);
			insert.Insert(entity.SubjectToolLocalPath);
		}

		/// <summary>
		/// Opens a preview window matched to SubCategory; Audio opens nothing. Exercise kinds are
		/// first prepared by the data manager and open the subject-tool preview in its callback.
		/// node.loadHandler may still be null there, hence the null-conditional call.
		/// </summary>
		private void OnPreView(ResourceCategory _resourceCategory, ResourceEntity entity, SearchResultEntity searchResultEntity, Node node)
		{
			switch (searchResultEntity.SubCategory)
			{
				case "Image":
					var ImagePreview = UIManager.Instance.Open<ImagePreview>();
					ImagePreview.SetData(entity, searchResultEntity.Datas);
					break;
				case "Video":
					var VideoPreview = UIManager.Instance.Open<VideoPreview>();
					VideoPreview.SetData(entity);
					break;
				case "Audio":
					break;
				case "Animation":
					var AnimationPreview = UIManager.Instance.Open<AnimationPreview>();
					AnimationPreview.SetData(entity);
					break;
				case "SubjectTool":
					var subjectToolPreview = UIManager.Instance.Open<SubjectToolPreview>();
					subjectToolPreview.SetData(entity, false);
					break;
				case "ThreeModel":
					var threeDPreview = UIManager.Instance.Open<ThreeDPreview>();
					threeDPreview.SetData(entity, searchResultEntity.Datas);
					break;
				case "BaseExercises":
					ResourcesCenterDataMgr.Instance.BaseExercisesProcess(entity, (resourceEntity) =>
					   {
					       node.loadHandler?.ShowSuccResult();
					       var subject = UIManager.Instance.Open<SubjectToolPreview>();
					       subject.SetData(entity,false);

					   });
					break;
				case "ColorfulExercises":
					ResourcesCenterDataMgr.Instance.ColorfulExercisesProcess(entity, (resourceEntity) =>
					{
						node.loadHandler?.ShowSuccResult();
						var subject = UIManager.Instance.Open<SubjectToolPreview>();
						subject.SetData(entity, false);

					});
					break;
				// Courses, e-books and any other subcategory use the document preview, which is
				// given the subcategory name.
				default:
					var PPTPreview = UIManager.Instance.Open<PPTPreview>();
					PPTPreview.SetData(entity,searchResultEntity.SubCategory);
					break;
			}
		}

		/// <summary>
		/// Holds one list item's parts, found once by fixed child paths; a missing path makes the
		/// constructor throw a NullReferenceException. loadHandler starts null and is created on
		/// first need.
		/// </summary>
		private class Node
		{
			public Transform root;
			public Text nameText;
			public Text pageText;
			public Text sizeText;
			public Transform pageTrans;
			public Transform sizeTrans;
			public Button insertBtn;
			public Button previewBtn;
			public RectTransform mask;
			public RectTransform fullMask;
			public RawImage thumImg;
			public Image newIcon;
			public Image hotIcon;
			public Image essenceIcon;
			public Image downloadFinishIcon;
			public ResourceLoadHandler loadHandler;

			public Node(Transform root)
			{
				this.root = root;
				nameText = root.Find("Mask/NameBg/Name").GetComponent<Text>();
				pageTrans = root.Find("Mask/Page");
				sizeTrans = root.Find("Mask/Size");
				pageText = root.Find("Mask/Page/Text").GetComponent<Text>();
				sizeText = root.Find("Mask/Size/Text").GetComponent<Text>();
				insertBtn = root.Find("Bottom/Menu/InsertBtn").GetComponent<Button>();
				previewBtn = root.Find("Bottom/Menu/PreViewBtn").GetComponent<Button>();
				thumImg = root.Find("Mask/Thumbnail").GetComponent<RawImage>();
				mask = root.Find("Mask").GetComponent<RectTransform>();
				fullMask = root.Find("FullMask").GetComponent<RectTransform>();
				newIcon = root.Find("Mask/Labels/New").GetComponent<Image>();
				hotIcon = root.Find("Mask/Labels/Hot").GetComponent<Image>();
				essenceIcon = root.Find("Mask/Labels/Essence").GetComponent<Image>();
				downloadFinishIcon = root.Find("DownloadFinish").GetComponent<Image>();
				// Forces the page row and the Selected object on and enables the toggle whatever
				// the prefab's saved state. SetData then hides the page row again for non-course
				// items.
				root.Find("Mask/Page").gameObject.SetActive(true);
				root.Find("Selected").gameObject.SetActive(true);
				mask.GetComponent<Toggle>().enabled = true;
			}
		}

	}
}
