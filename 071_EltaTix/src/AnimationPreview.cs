/*
 * Shows a single animation resource in the preview dialog. OnEnter builds an embedded web player
 * under the view content once. SetData fills the title, size, tags and like count, then points the
 * player at the resource's source path. Download status events for the same identifier reload the
 * player from the local file and clear a pending download overlay. The insert button either
 * inserts the local file directly or, when none is found, starts a placeholder insert that reports
 * back through OnInsertComplete. The dialog closes itself when a state transition leaves
 * FSMStateEnum.Edit.
 */
using DG.Tweening;
using ND3DPPTCommon.Extension;
using EltaTix.ResourcesCenterData;
using EltaTix.ResourcesCenterData.DataModel;
using SylaTec;
using PriviZo.DataProvider;
using PriviZo.DataProvider.BaseData;
using PriviZo.Network.ContentManager;
using UnityEngine;
using UnityEngine.UI;

namespace EltaTix
{
    [UIResInfo(ResPath = "ThirdPlugins/3DPPTEditor/resourcecenter.ab", ResName = "DlgResourcePreview.prefab")]
    public class AnimationPreview : PreviewWindowBase
    {
        private ResourceEntity _entity;

        private RectTransform cefRectTransform;

        protected CEF.NdWebUIComponent cefPlayer;

        protected override void OnEnter()
        {
            // base.OnEnter must run first, because PreviewBase binds _viewContent, _infoText and
            // the other fields there and the steps below use them.
            base.OnEnter();
            var thisTransform = transform;
            var rootPanel = transform.Find("ResourcePreview")?.GetComponent<Transform>();
            rootPanel.AddComponent<FormBounce>();
            rootPanel.AddComponent<CanvasGroup>();
            thisTransform.AddComponent<FormBounce>();
            // The player is built only on the first entry; later entries reuse the same instance
            // and its RectTransform.
            if (cefPlayer == null)
            {
                var cefObj = RCUtil.LoadAsset<GameObject>("CEFView.prefab");
                var inst = Instantiate(cefObj);
                inst.transform.SetParent(_viewContent.transform, false);
                // First sibling, so the player comes before the other children of the view content
                // in draw order and sits behind them.
                inst.transform.SetAsFirstSibling();
                cefRectTransform = inst.transform.Find("CEFImage").GetComponent<RectTransform>();
                cefPlayer = cefRectTransform.AddComponent<CEF.NdWebUIComponent>();
            }
            // A single resource has no pages, so the thumbnail strip and prev/next buttons are
            // hidden.
            ShowPageSelector = false;
            SetContentBgColor(Color.white);
            _infoText.gameObject.SetActive(true);

            // Removed again in OnDisable.
            PPTStateManager.Instance.OnStateTransitionChanged += OnStateTransition;
        }

        private void OnStateTransition(object sender, StateTransitionEventArgs e)
        {
            // Closes whenever the transition leaves Edit, whatever the new state is.
            if (e.PreState == FSMStateEnum.Edit)
            {
                UIManager.Instance.Close(this);
            }
        }

        protected override void OnDisable()
        {
            PPTStateManager.Instance.OnStateTransitionChanged -= OnStateTransition;
        }

        /// <summary>
        /// Expects OnEnter to have run, since it uses cefPlayer and the bound text fields.
        /// </summary>
        public void SetData(ResourceEntity entity)
        {
            _entity = entity;
            _titleText.text = _entity.Title;
            _infoText.text = "文件大小：" + FileSizeToString(_entity.TotalSourceSize);
            newIcon.gameObject.SetActive(entity.IsNewTag);
            hotIcon.gameObject.SetActive(entity.IsHotTag);
            essenceIcon.gameObject.SetActive(entity.IsFineTag);
            // The like count arrives through the callback, so this label may be filled later than
            // the rest.
            ResourcesCenterDataMgr.Instance.UpdateDownloadsAndLikes(_entity.Identifier, (info) =>
            {
                likedBtnText.text = string.Format("赞({0})", info.Likes);
            });
            var sourceEntity = ResourcesCenterDataMgr.Instance.GetSourceEntity(entity);
            // 804 by 438 is the same size as viewContentRect in PreviewBase.
            cefPlayer.OpenUrl(sourceEntity.Path, 804, 438, CEF.UrlType.Custom);
        }

        protected override void OnItemStatusChanged(DownloadObjectItem newItem)
        {
            // Events for other downloads are ignored.
            if (_entity.Identifier == newItem.identifier)
            {
                if (newItem.downloadStatus == DownloadStatus.Complete)
                {
                    // Once the download is complete, the player switches from the source path to
                    // the local file.
                    var file = ResourcesCenterDataMgr.Instance.LoadFile("Animation", _entity.Identifier, "");
                    cefPlayer.OpenUrl(file, 804, 438, CEF.UrlType.Custom);
                    // Only a pending DownLoad overlay is cleared; an insert result already showing
                    // is left alone.
                    if (insertState == PreviewInsertState.DownLoad)
                    {
                        insertState = PreviewInsertState.Hide;
                    }
                }
                else if (newItem.downloadStatus == DownloadStatus.Error)
                {
                    if (insertState == PreviewInsertState.DownLoad)
                    {
                        insertState = PreviewInsertState.Hide;
                    }
                }
            }
        }

        protected override void OnInsertBtn()
        {
            base.OnInsertBtn();
            var file = ResourcesCenterDataMgr.Instance.LoadFile("Animation", _entity.Identifier, "");
            // An empty path means there is no local copy yet.
            if (!string.IsNullOrEmpty(file))
            {
                var insert = new InsertItemCef();
                insert.SetCefWidth(560);
                insert.SetCefHeight(400);
                insert.Insert(file);
                // A direct insert counts as success right away, which shows the success overlay
                // for about one second.
                OnInsertComplete(true);
            }
            else
            {
                // DownLoad shows the spinning progress overlay; the placeholder later calls
                // OnInsertComplete, and a finished or failed download also clears this state in
                // OnItemStatusChanged.
                insertState = PreviewInsertState.DownLoad;
                var replace = new InsertPlaceholder();
                replace.onInsertComplete = OnInsertComplete;
                replace.FakeInsert("Animation", _entity);
            }
        }

        /// <summary>
        /// Maps the insert outcome to the success or failure overlay, each of which PreviewBase
        /// hides again after one second.
        /// </summary>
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
