/*
 * Abstract adapter that a list view asks for the item count, the item size and the built item at
 * each index. Subclasses supply the prefab path and build the items. SetData stores the result
 * entity, copies the search keyword from ResourcesCenterDataMgr and then fires onDataUpdate, so
 * listeners can rebuild from the new data. The template prefab is loaded on first access and
 * cached for later items. The nested Node binds a fixed child hierarchy of an item prefab and
 * wires hover handlers that swap a name banner for a detail panel.
 */
using System;
using EltaTix.ResourcesCenterData;
using EltaTix.ResourcesCenterData.DataModel;
using PriviZo.Network.ContentManager;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace EltaTix
{
	/*单条列表Item视图*/
	public abstract class BaseListViewHandler
	{
		/// <summary>
		/// Invoked at the end of SetData; when it is null, SetData skips it.
		/// </summary>
		public Action onDataUpdate;
		public Action<DlgBase> onOpenSubList;

		public string searnkeyword = string.Empty;

		/// <summary>
		/// Current result set; it is null before SetData and after ClearAll, and getItemCount then
		/// reports zero.
		/// </summary>
		public ResourceResultEntity _data = null;

		protected Vector2 _size;

		protected GameObject _template = null;

		public bool IsShowAtSearchList { get; set; }

		/// <summary>
		/// Loads the asset at GetTemplatePath on first access and reuses it afterwards; Unity
		/// objects compare equal to null once destroyed, so a destroyed template is loaded again.
		/// </summary>
		protected GameObject Template
		{
			get
			{
				if (_template == null)
				{
					_template = RCUtil.LoadAsset<GameObject>(GetTemplatePath());
				}
				return _template;
			}
		}

		public int getItemCount()
		{
			return _data == null ? 0 : _data.Count;
		}

		/// <summary>
		/// Measures the template's RectTransform, so by default every item is as large as the
		/// prefab itself; the result is also cached in _size.
		/// </summary>
		public virtual Vector2 getItemSize()
		{
			var rect = Template.GetComponent<RectTransform>();
			_size = new Vector2(rect.rect.width, rect.rect.height);

			return _size;
		}

		/// <summary>
		/// Implementations build the item for entry index of _data and place it under parent when
		/// one is given.
		/// </summary>
		public abstract Transform GetItem(int index, Transform parent = null);

		public abstract string GetTemplatePath();

		public void SetData(ResourceResultEntity data)
		{
			this._data = data;
			// The keyword is copied before onDataUpdate runs, so listeners reading searnkeyword
			// inside that callback see the current value.
			searnkeyword = ResourcesCenterDataMgr.Instance._searchKeyword;

			if (onDataUpdate != null)
			{
				onDataUpdate();
			}
		}

		public virtual void ClearAll()
		{
			_data = null;
		}

		/// <summary>
		/// Hook for download progress; the base does nothing, so only handlers that track their
		/// rows override it.
		/// </summary>
		public virtual void OnItemProgressChanged(string identifier, DownloadObjectItem item)
		{

		}

		/// <summary>
		/// Hook for download status changes; empty here, like OnItemProgressChanged.
		/// </summary>
		public virtual void OnItemStatusChanged(DownloadObjectItem newItem)
		{

		}

		/// <summary>
		/// Holds the named children of one item prefab, each looked up by path in the constructor;
		/// every listed path must exist with the expected component, or the lookup throws during
		/// construction.
		/// </summary>
		public class Node
		{
			public Transform root;
			public Text nameText;
			public Text pageText;
			public Text sizeText;
			public Text durationText;
			public Button insertBtn;
			public Button previewBtn;
			public Button singleBtn;

			public RectTransform nameBg;
			public RectTransform detailInfo;
			public Text nameText2;
			public Text fromText;
			public Text authorText;
			public Text downloadText;
			public Text praiseText;
			public Text insertText;
			public RectTransform splitLine;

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
				this.nameText = root.Find("Mask/NameBg/Name").GetComponent<Text>();
				this.pageText = root.Find("Mask/Page/Text").GetComponent<Text>();
				this.sizeText = root.Find("Mask/Size/Text").GetComponent<Text>();
				this.durationText = root.Find("Mask/Duration/Text").GetComponent<Text>();
				// Text and Button both come from the InsertBtn object, so that object must carry
				// both components.
				this.insertText = root.Find("Bottom/Menu/InsertBtn").GetComponent<Text>();
				this.insertBtn = root.Find("Bottom/Menu/InsertBtn").GetComponent<Button>();
				this.previewBtn = root.Find("Bottom/Menu/PreViewBtn").GetComponent<Button>();
				this.singleBtn = root.Find("Bottom/Menu/SingleBtn").GetComponent<Button>();
				this.splitLine = root.Find("Bottom/Menu/Split").GetComponent<RectTransform>();

				this.thumImg = root.Find("Mask/Thumbnail").GetComponent<RawImage>();

				this.mask = root.Find("Mask").GetComponent<RectTransform>();
				this.fullMask = root.Find("FullMask").GetComponent<RectTransform>();
				this.newIcon = root.Find("Mask/Labels/New").GetComponent<Image>();
				this.hotIcon = root.Find("Mask/Labels/Hot").GetComponent<Image>();
				this.essenceIcon = root.Find("Mask/Labels/Essence").GetComponent<Image>();
				this.downloadFinishIcon = root.Find("DownloadFinish").GetComponent<Image>();

				this.nameBg = root.Find("Mask/NameBg").GetComponent<RectTransform>();
				this.detailInfo = root.Find("Mask/DetailInfo").GetComponent<RectTransform>();
				this.nameText2 = root.Find("Mask/DetailInfo/Title").GetComponent<Text>();
				this.fromText = root.Find("Mask/DetailInfo/From/Text").GetComponent<Text>();
				this.authorText = root.Find("Mask/DetailInfo/Author/Text").GetComponent<Text>();
				this.downloadText = root.Find("Mask/DetailInfo/Bottom/Download/Text").GetComponent<Text>();
				this.praiseText = root.Find("Mask/DetailInfo/Bottom/Praise/Text").GetComponent<Text>();
			}

			/// <summary>
			/// Assigns enter and exit handlers on the name banner; because they are assigned rather
			/// than added, a second call replaces the first pair.
			/// </summary>
			public void SetupHoverEvent(ResourceEntity entity)
			{
				UIEventListen.Get(nameBg.gameObject).onEnter = delegate (PointerEventData data)
				{
					nameBg.GetComponent<CanvasGroup>().alpha = 0;
					detailInfo.gameObject.SetActive(true);
					// Cuts the title one character shorter per pass, starting at 30, until the
					// detail title's preferred height is at most 37; for example, a title that is
					// too tall at 30 and 29 but fits at 28 ends up cut to 28.
					int maxLen = 30;
					bool isMoreLine = false;
					do
					{
						nameText2.text = StrHelper.CutString(entity.Title, maxLen);
						isMoreLine = nameText2.preferredHeight > 37;
						maxLen--;
					} while (isMoreLine);

					if (!string.IsNullOrEmpty(entity.Sponsor))
					{
						fromText.transform.parent.gameObject.SetActive(true);
						fromText.text = entity.Sponsor;
					}
					else
					{
						fromText.transform.parent.gameObject.SetActive(false);
					}
					if (!string.IsNullOrEmpty(entity.Author))
					{
						authorText.transform.parent.gameObject.SetActive(true);
						authorText.text = entity.Author;
					}
					else
					{
						authorText.transform.parent.gameObject.SetActive(false);
					}

					// Counts are requested on every hover, and the callback writes them into this
					// node's texts whenever they arrive.
					ResourcesCenterDataMgr.Instance.UpdateDownloadsAndLikes(entity.Identifier,
						(info) =>
						{
							downloadText.text = info.DownloadCount.ToString();
							praiseText.text = info.Likes.ToString();
						});
				};
				// Restores the banner to 0.8 alpha and hides the detail panel again.
				UIEventListen.Get(nameBg.gameObject).onExit = delegate (PointerEventData data)
				{
					nameBg.GetComponent<CanvasGroup>().alpha = 0.8f;
					detailInfo.gameObject.SetActive(false);
				};
			}
		}
	}
}
