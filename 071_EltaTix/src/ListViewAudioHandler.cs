/*
 * List adapter for audio resources, where each item is a compact row with play and insert buttons.
 * Each row's Node is kept in _nodes by resource identifier, so download progress, status changes
 * and preview callbacks can find the row again. Playing looks for a local file on a background
 * task, opens an AudioPreview when the file exists, and otherwise starts a download with
 * waitForPlay set so the Complete status can open the preview later. Inserting uses the local file
 * directly or hands the entity to an InsertPlaceholder that reports success or failure.
 * setAudioReady and setAudioPause switch a row's icons between its playing and idle states.
 */
using System;
using System.Collections.Generic;
using GalroRo;
using EltaTix.ResourcesCenterData;
using EltaTix.ResourcesCenterData.DataModel;
using PriviZo.Network.ContentManager;
using UnityEngine;
using UnityEngine.UI;
using UniRx;

namespace EltaTix
{
	public class ListViewAudioHandler : BaseListViewHandler
	{
		/// <summary>
		/// Keyed by entity identifier; Dictionary.Add throws on a duplicate key, so each identifier
		/// can be built only once between ClearAll calls.
		/// </summary>
		private Dictionary<string, Node> _nodes = new Dictionary<string, Node>();

		public ListViewAudioHandler()
		{
		}

		/// <summary>
		/// Uses fixed row sizes instead of measuring the template: 428 by 65 in the search list and
		/// 310 by 65 elsewhere.
		/// </summary>
		public override Vector2 getItemSize()
		{
			if (IsShowAtSearchList)
			{
				return new Vector2(428f, 65f);
			}
			return new Vector2(310f, 65f);
		}

		/// <summary>
		/// Also drops the row lookup, so later download callbacks for old rows find nothing and do
		/// nothing.
		/// </summary>
		public override void ClearAll()
		{
			base.ClearAll();
			_nodes.Clear();
		}

		public override Transform GetItem(int index, Transform parent = null)
		{
			// Indexes _data directly, so SetData must already have been given a non-null entity
			// whose Items contain this index.
			var entity = _data.Items[index];

			var root = GameObject.Instantiate(Template).GetComponent<RectTransform>();

			// Node here is the private nested class below, which hides the base class's Node
			// inside this class.
			var node = new Node(root);
			_nodes.Add(entity.Identifier, node);

			// The row shows the title cut to 10; the hover tip set below shows up to 50.
			node.nameText.text = StrHelper.CutString(entity.Title, 10);
			ResourcesCenterDataMgr.Instance.UpdateDownloadsAndLikes(entity.Identifier,
				(info) => { node.downloadText.text = info.DownloadCount.ToString(); });
			node.durationText.text = StrHelper.GenTimeStr(entity.AudioDuration);
			node.insertBtn.onClick.AddListener(() => { OnItemInsert(node, entity); });
			node.playBtn.onClick.AddListener(() => { OnItemPlay(node, entity); });

			// Rows start idle, with the download mark hidden until the local-file check below
			// finds a file.
			node.animationImg.gameObject.SetActive(false);
			node.pauseImg.gameObject.SetActive(false);
			node.newIcon.gameObject.SetActive(entity.IsNewTag);
			node.hotIcon.gameObject.SetActive(entity.IsHotTag);
			node.essenceIcon.gameObject.SetActive(entity.IsFineTag);
			node.downloadFinishIcon.gameObject.SetActive(false);

			MouseHoverTip.AddMouseHoverTip(node.nameText.gameObject, StrHelper.CutString(entity.Title, 50));

			node.entity = entity;

			// LoadFile runs off the main thread, and ObserveOnMainThread brings the result back
			// before any UI object is touched.
			Observable.Start(() =>
			{
				var path = ResourcesCenterDataMgr.Instance.LoadFile("Audio", entity.Identifier);
				return path;
			}).ObserveOnMainThread().Subscribe((string filePath) =>
			{
				if (!string.IsNullOrEmpty(filePath))
				{
					node.downloadFinishIcon.gameObject.SetActive(true);
				}
			});

			return root;
		}

		public override string GetTemplatePath()
		{
			return "AudioListItem.prefab";
		}

		private void OnItemInsert(Node node, ResourceEntity entity)
		{
			// Any open audio preview is closed before inserting.
			var dlg = UIManager.Instance.GetExistDlg<AudioPreview>();
			if (dlg != null)
			{
				UIManager.Instance.Close(dlg);
			}

			// The load handler is attached on first need and then reused for this row's progress
			// and result display.
			if (node.loadHandler == null)
			{
				node.loadHandler = RCUtil.AttchLoadHandler(node.root);
			}
			var path = ResourcesCenterDataMgr.Instance.LoadFile("Audio", entity.Identifier);
			if (!string.IsNullOrEmpty(path))
			{
				// A document with no pages gets one added first, so the audio has a page to go
				// into.
				if (FileManager.Instance.CurrentFile.PageCount == 0)
				{
					RCUtil.AddPage();
				}
				InsertAudio(path);
				node.loadHandler.ShowSuccResult();
			}
			else
			{
				// With no local file, the entity goes to InsertPlaceholder.FakeInsert, whose
				// onInsertComplete flag chooses between the success and failure display.
				var insert = new InsertPlaceholder();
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
		}

		/// <summary>
		/// Works as a toggle: pressing play on the entity already shown in the preview resets the
		/// row to idle and closes the preview, while another entity closes the old preview and goes
		/// on to play.
		/// </summary>
		private void OnItemPlay(Node node, ResourceEntity entity)
		{
			var dlg = UIManager.Instance.GetExistDlg<AudioPreview>();
			if (dlg != null)
			{
				if (dlg.CurrentEntity == entity)
				{
					setAudioPause(entity);
					UIManager.Instance.Close(dlg);
					return;
				}
				else
				{
					UIManager.Instance.Close(dlg);
				}
			}

			// Set before the file check, so that if a download starts, the Complete status in
			// OnItemStatusChanged opens the preview.
			node.waitForPlay = true;
			Observable.Start(() =>
			{
				var path = ResourcesCenterDataMgr.Instance.LoadFile("Audio", entity.Identifier);
				return path;
			}).ObserveOnMainThread().Subscribe((string filePath) =>
			{
				if (!string.IsNullOrEmpty(filePath))
				{
					var preview = UIManager.Instance.Open<AudioPreview>();
					preview.SetData(entity, this);
					setAudioReady(entity);
				}
				else
				{
					// waitForPlay stays true on this path, so a later Complete status for this
					// identifier opens the preview.
					ResourcesCenterDataMgr.Instance.DownloadFile("Audio", entity);
				}
			});
		}

		/// <summary>
		/// Progress for a row without a load handler is ignored; a handler is attached only by
		/// insert or by a status change.
		/// </summary>
		public override void OnItemProgressChanged(string identifier, DownloadObjectItem item)
		{
			if (_nodes.TryGetValue(identifier, out var node))
			{
				node.loadHandler?.UpdateProgress(item.totalProgress);
			}
		}

		/// <summary>
		/// Any status for a known row attaches a load handler if needed. Complete shows success,
		/// refreshes the count and checks the local file again; Error shows failure; Wait hides the
		/// indicator; other statuses change nothing else.
		/// </summary>
		public override void OnItemStatusChanged(DownloadObjectItem newItem)
		{
			if (_nodes.TryGetValue(newItem.identifier, out var node))
			{
				if (node.loadHandler == null)
				{
					node.loadHandler = RCUtil.AttchLoadHandler(node.root);
				}
				if (newItem.downloadStatus == DownloadStatus.Complete)
				{
					node.loadHandler.ShowSuccResult();
					ResourcesCenterDataMgr.Instance.UpdateDownloadsAndLikes(newItem.identifier,
						(info) => { node.downloadText.text = info.DownloadCount.ToString(); });
					Observable.Start(() =>
					{
						var path = ResourcesCenterDataMgr.Instance.LoadFile("Audio", newItem.identifier);
						return path;
					}).ObserveOnMainThread().Subscribe((string filePath) =>
					{
						if (!string.IsNullOrEmpty(filePath))
						{
							node.downloadFinishIcon.gameObject.SetActive(true);
							// Only a row whose play was pressed before its download finished opens
							// a preview, replacing any other preview that is open.
							if (node.waitForPlay)
							{
								var dlg = UIManager.Instance.GetExistDlg<AudioPreview>();
								if (dlg != null)
								{
									UIManager.Instance.Close(dlg);
								}

								var preview = UIManager.Instance.Open<AudioPreview>();
								preview.SetData(node.entity, this);
								setAudioReady(node.entity);
							}
						}
					});
				}
				else if (newItem.downloadStatus == DownloadStatus.Error)
				{
					node.loadHandler?.ShowFialedResult();
				}
				else if (newItem.downloadStatus == DownloadStatus.Wait)
				{
					node.loadHandler?.Hide();
				}
			}
		}

		private void InsertAudio(string path)
		{
			var insertAudio = new InsertItemAudio();
			insertAudio.Insert(path);
		}

		/// <summary>
		/// Returns the row to idle: full duration text, waitForPlay cleared, and the progress image
		/// and play icon shown; an unknown identifier is ignored.
		/// </summary>
		public void setAudioPause(ResourceEntity entity)
		{
			if (_nodes.ContainsKey(entity.Identifier))
			{
				var node = _nodes[entity.Identifier];
				node.durationText.text = StrHelper.GenTimeStr(entity.AudioDuration);
				node.waitForPlay = false;
				node.animationImg.gameObject.SetActive(false);
				node.proImg.gameObject.SetActive(true);
				node.pauseImg.gameObject.SetActive(false);
				node.playImg.gameObject.SetActive(true);
			}
		}

		/// <summary>
		/// Marks the row as playing and clears waitForPlay, so a later Complete status does not
		/// open the preview again; an unknown identifier is ignored.
		/// </summary>
		public void setAudioReady(ResourceEntity entity)
		{
			if (_nodes.ContainsKey(entity.Identifier))
			{
				var node = _nodes[entity.Identifier];
				node.waitForPlay = false;
				node.animationImg.gameObject.SetActive(true);
				node.proImg.gameObject.SetActive(false);
				node.playImg.gameObject.SetActive(false);
				node.pauseImg.gameObject.SetActive(true);
			}
		}

		/// <summary>
		/// Replaces the duration text of a known row with whatever string the caller passes; an
		/// unknown identifier is ignored.
		/// </summary>
		public void ChangAudioTime(ResourceEntity entity, string timestr)
		{
			if (_nodes.ContainsKey(entity.Identifier))
			{
				var node = _nodes[entity.Identifier];
				node.durationText.text = timestr;
			}
		}

		/// <summary>
		/// Audio-row layout; its paths follow a different prefab hierarchy from the base Node's.
		/// </summary>
		private class Node
		{
			public Transform root;
			public AudioSource audioSource;
			public Text nameText;
			public Text durationText;
			public Text downloadText;
			public Button playBtn;
			public Button insertBtn;

			public ResourceLoadHandler loadHandler;
			public bool waitForPlay;
			public bool IsPlayIng;

			public Transform animationImg;
			public Transform proImg;
			public Transform playImg;
			public Transform pauseImg;
			public Transform newIcon;
			public Transform hotIcon;
			public Transform essenceIcon;
			public Transform downloadFinishIcon;

			public Transform detailInfo;
			public Text nameText2;
			/// <summary>
			/// Kept so that OnItemStatusChanged, which receives only an identifier, can pass the
			/// entity to the preview.
			/// </summary>
			public ResourceEntity entity;

			public Node(Transform root)
			{
				this.root = root;
				this.IsPlayIng = false;
				this.audioSource = root.GetComponent<AudioSource>();
				this.nameText = root.Find("Right/Name").GetComponent<Text>();
				this.downloadText = root.Find("Right/Download/Text").GetComponent<Text>();
				this.durationText = root.Find("Icon/Duration").GetComponent<Text>();
				this.playBtn = root.Find("Icon/PlayBtn").GetComponent<Button>();
				this.insertBtn = root.Find("Right/InsertBtn").GetComponent<Button>();
				this.animationImg = root.Find("Icon/AnimImg");
				this.proImg = root.Find("Icon/ProImg");
				this.playImg = root.Find("Icon/PlayBtn/PlayImg");
				this.pauseImg = root.Find("Icon/PlayBtn/PauseImg");
				this.newIcon = root.Find("Icon/Labels/New");
				this.hotIcon = root.Find("Icon/Labels/Hot");
				this.essenceIcon = root.Find("Icon/Labels/Essence");
				this.downloadFinishIcon = root.Find("DownloadFinish");
				this.detailInfo = root.Find("Right/DetailInfo");
				this.nameText2 = root.Find("Right/DetailInfo/Title").GetComponent<Text>();
				// The detail panel starts hidden.
				this.detailInfo.gameObject.SetActive(false);
			}
		}
	}
}
