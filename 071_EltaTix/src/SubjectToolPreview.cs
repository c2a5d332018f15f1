/*
 * Previews an interactive subject tool, or a word card, inside an embedded web view in the shared
 * preview dialog, with page selection and likes hidden. OnEnter creates the web view once, fixed
 * at cefSize, and SetData opens the content in it. When a subject tool has no local path yet, its
 * resources are loaded first and OnLoadResEnd opens the page. The insert button then places a word
 * card or a web item into the slide, depending on the flag SetData stored.
 */
using CEF;
using EltaTix.ResourcesCenterData;
using EltaTix.ResourcesCenterData.DataModel;
using SylaTec;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

namespace EltaTix
{
    [UIResInfo(ResPath = "ThirdPlugins/3DPPTEditor/resourcecenter.ab", ResName = "DlgResourcePreview.prefab")]
    public class SubjectToolPreview : PreviewWindowBase
    {
        /// <summary>
        /// The same size is used for the on-screen view and for the width and height handed to the
        /// web view when content is opened.
        /// </summary>
        private static Vector2 cefSize = new Vector2(887, 468);
        private ResourceEntity _entity;
        private RectTransform cefRectTransform;

        protected NdWebUIComponent cefPlayer;

        protected override void OnEnter()
        {
            base.OnEnter();
            Transform root = transform;
            Transform resourcePreview = transform.Find("ResourcePreview")?.GetComponent<Transform>();
            resourcePreview.AddComponent<FormBounce>();
            resourcePreview.AddComponent<CanvasGroup>();
            root.AddComponent<FormBounce>();
            // The web view is built on the first entry only; later entries reuse cefPlayer and
            // cefRectTransform.
            if (cefPlayer == null)
            {
                GameObject prefab = RCUtil.LoadAsset<GameObject>("CEFView.prefab");
                GameObject go = Instantiate(prefab);
                go.transform.SetParent(_viewContent.transform, false);
                go.transform.SetAsFirstSibling();
                cefRectTransform = go.transform.Find("CEFImage").GetComponent<RectTransform>();
                cefPlayer = cefRectTransform.AddComponent<NdWebUIComponent>();
                cefRectTransform.sizeDelta = cefSize;
                cefRectTransform.localPosition = new Vector3(0, 15);
            }
            likedBtn.gameObject.SetActive(false);
            ShowPageSelector = false;
            SetContentBgColor(Color.white);
        }

        public void SetData(ResourceEntity entity, bool isWordCard = false)
        {
            _entity = entity;
            _isWordCard = isWordCard;
            _titleText.text = _entity.Title;
            _infoText.text = "文件大小：" + FileSizeToString(_entity.TotalSourceSize);
            newIcon.gameObject.SetActive(entity.IsNewTag);
            hotIcon.gameObject.SetActive(entity.IsHotTag);
            essenceIcon.gameObject.SetActive(entity.IsFineTag);
            if (isWordCard)
            {
                cefPlayer.OpenWordCard(_entity.WordcardToolPath, _entity.WordcardResPath, (int)cefSize.x, (int)cefSize.y);
            }
            else
            {
                // A non-empty local path is opened directly; otherwise the resources are fetched
                // first and the page opens from OnLoadResEnd.
                if (string.IsNullOrEmpty(_entity.SubjectToolLocalPath))
                {
                    ResourcesCenterDataMgr.Instance.LoadSubjectToolPath(_entity, OnLoadResEnd);
                }
                else
                {
                    cefPlayer.OpenUrl(_entity.SubjectToolLocalPath, (int)cefSize.x, (int)cefSize.y, UrlType.Custom);
                }
            }
        }

        private void OnLoadResEnd(ResourceEntity entity)
        {
            // Reads the path from the stored _entity, not from the entity argument, so it opens
            // correctly only if the load filled in SubjectToolLocalPath on that same object.
            cefPlayer.OpenUrl(_entity.SubjectToolLocalPath, (int)cefSize.x, (int)cefSize.y, UrlType.Custom);
        }

        protected override void OnInsertBtn()
        {
            base.OnInsertBtn();
            // Insert is called synchronously between the two state changes, so the state passes
            // through DownLoad and ends at InsertComplet when the call returns.
            if (_isWordCard)
            {
                insertState = PreviewInsertState.DownLoad;
                InsertItemWordCard insert = new InsertItemWordCard();
                insert.Insert(_entity.WordcardResPath);
                insertState = PreviewInsertState.InsertComplet;
            }
            else
            {
                insertState = PreviewInsertState.DownLoad;
                InsertItemCef insert = new InsertItemCef();
                insert.SetCefWidth(700);
                insert.SetCefHeight(500);
                insert.Insert(_entity.SubjectToolLocalPath);
                insertState = PreviewInsertState.InsertComplet;
            }
        }

        /// <summary>
        /// Set by SetData and read by OnInsertBtn to decide between a word-card insert and a
        /// web-item insert.
        /// </summary>
        private bool _isWordCard = false;
    }
}
