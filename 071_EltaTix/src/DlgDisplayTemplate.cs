/*
 * Drives the template panel that sits beside the page list, showing either a default page or a
 * scrollable list of template rows for the current page's track. OnEnter looks up the child
 * widgets once and docks the panel under the PageViewList dialog. OnEnable and OnDisable add and
 * remove the same file, page, template and track event handlers, and each of those handlers calls
 * RefreshItem. RefreshItem grows or shrinks the pool of cloned rows to match the template count
 * and gives each clone its index, which makes the row load its preview and selection state.
 * Closing while a preview is pending opens the tip dialog instead of closing the panel.
 */
using System;
using System.Collections.Generic;
using PriviZo.PPTPage;
using GalroRo;
using SylaTec;
using UnityEngine;
using UnityEngine.UI;
/// <summary>
/// 模板设置面板
/// </summary>
namespace EltaTix
{
    [UIResInfo(ResPath = "ThirdPlugins/3DPPTEditor/dlgdisplaytemplate.ab")]
    public class DlgDisplayTemplate : DlgModelBase
    {
        /// <summary>
        /// Clones of _item, one per template on the current track once RefreshItem has run; a
        /// clone's position in this list is the TemplateIndex it is given.
        /// </summary>
        private List<GameObject> _items = new List<GameObject>();
        private UnityEngine.UI.Button _btnClose;
        private UnityEngine.UI.Button _btnClearTemplate;
        private Transform _defaultPageTrans;
        private Transform _templatePageTrans;
        /// <summary>
        /// Prototype row inside the scroll content; it is cloned but never stored in _items, and it
        /// is hidden again after each rebuild so only the clones show.
        /// </summary>
        private Transform _item;

        protected override void OnEnter()
        {
            base.OnEnter();
            _btnClose = transform.Find("Container/Title/BtnClose").GetComponent<Button>();
            _btnClose.onClick.AddListener(OnBtnCloseClick);
            _defaultPageTrans = transform.Find("Container/DefaultPage").GetComponent<Transform>();
            _templatePageTrans = transform.Find("Container/TemplatePage").GetComponent<Transform>();
            _btnClearTemplate = _templatePageTrans.Find("Buttom/BtnClearTemplate").GetComponent<Button>();
            _btnClearTemplate.onClick.AddListener(OnBtnClearTemplateClick);
            _item = _templatePageTrans.Find("Scroll View/Viewport/Content/Item").GetComponent<Transform>();
            // The component is added to the prototype before any cloning, so every clone carries
            // its own UIDisplayTemplateItem, which SetItemsState reads.
            _item.AddComponent<UIDisplayTemplateItem>();
            // Anchor min (1,0) and max (1,1) pin the panel to the parent's right edge and stretch
            // it over the full height; the anchored position is then zeroed after reparenting.
            RectTransform rt = transform.GetComponent<RectTransform>();
            rt.anchorMax = new Vector2(1f, 1f);
            rt.anchorMin = new Vector2(1f, 0f);
            PageViewList pageViewList = UIManager.Instance.GetExistDlg<PageViewList>();
            // With worldPositionStays false, the panel keeps its local layout values under
            // PageViewList instead of keeping its world position.
            transform.SetParent(pageViewList.transform, false);
            rt.anchoredPosition = Vector2.zero;
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            PageViewList pageViewList = UIManager.Instance.GetExistDlg<PageViewList>();
            if (pageViewList != null)
            {
                // Page-view collapse stays disabled while this panel is enabled; OnDisable turns
                // it back on.
                pageViewList.EnablePageViewCollapse(false);
            }
            DlgMain dlgMain = UIManager.Instance.GetExistDlg<DlgMain>();
            if (dlgMain != null && dlgMain is ILeftContainer)
            {
                (dlgMain as ILeftContainer).AppendInLeftContainer(this, 1);
            }

            // The list is built once on enable, and the subscriptions below keep it current; each
            // one is removed in OnDisable, so repeated enable cycles do not stack handlers.
            RefreshItem();
            FileManager.Instance.OnSwitchPage += Instance_OnSwitchPage;
            FileManager.Instance.OnFileSwitchCompeleted += Instance_OnFileSwitchCompeleted;
            TemplateController.Instance.templateStateChanged += OnTemplateStateChanged;
            SceneTrackController.Instance.OnPageTrackChanged += Instance_OnPageTrackChanged;
        }

        protected override void OnDisable()
        {
            base.OnDisable();
            DlgMain dlgMain = UIManager.Instance.GetExistDlg<DlgMain>();
            if (dlgMain != null && dlgMain is ILeftContainer)
            {
                (dlgMain as ILeftContainer).RemoveFromLeftContainer(this);
            }
            PageViewList pageViewList = UIManager.Instance.GetExistDlg<PageViewList>();
            if (pageViewList != null)
            {
                pageViewList.EnablePageViewCollapse(true);
            }
            FileManager.Instance.OnSwitchPage -= Instance_OnSwitchPage;
            FileManager.Instance.OnFileSwitchCompeleted -= Instance_OnFileSwitchCompeleted;
            TemplateController.Instance.templateStateChanged -= OnTemplateStateChanged;
            SceneTrackController.Instance.OnPageTrackChanged -= Instance_OnPageTrackChanged;

        }

        protected override void OnExit()
        {
            base.OnExit();
            // Any previewed template is reverted on exit, so a preview is not left on the page
            // after the panel goes away.
            TemplateController.Instance.RevertPreviewTemplate();
        }

        private void OnBtnCloseClick()
        {
            // With a pending preview, closing is handed to the tip dialog, which applies or
            // reverts the preview and then closes this panel itself.
            if (TemplateController.Instance.HavePreviewPage)
            {
                UIManager.Instance.Open<DlgDisplayTemplateTip>();
            }
            else
            {
                CloseSelf();
                DlgMain dlgMain = UIManager.Instance.GetExistDlg<DlgMain>();
                DlgBackgroundChange dlgBackgroundChange = UIManager.Instance.GetExistDlg<DlgBackgroundChange>();
                if (dlgMain != null)
                {
                    if (dlgBackgroundChange == null)
                    {
                        // The negated panel width becomes the bottom panel offset, and only when
                        // the background-change dialog is not open; for example, a 320-wide panel
                        // gives an offset of -320.
                        float dlgWidth = this.gameObject.GetComponent<RectTransform>().sizeDelta.x;
                        dlgMain.SetBottomPanelOffset(-dlgWidth, 0);
                    }
                }
                else
                {
                    Debug.Log("## Uni Output ## cls:DlgDisplayTemplate func:OnBtnCloseClick info: DlgMain not found ");
                }
            }
        }

        private void OnBtnClearTemplateClick()
        {
            if (GalroRo.FileManager.Instance.CurrentFile != null && GalroRo.FileManager.Instance.CurrentFile.CurrentPage != null)
            {
                // Any preview is reverted first, then the current page's template is cancelled and
                // the list is redrawn to match.
                TemplateController.Instance.RevertPreviewTemplate();
                TemplateController.Instance.PageCancelTemplateByUI(GalroRo.FileManager.Instance.CurrentFile,
                    GalroRo.FileManager.Instance.CurrentFile.CurrentPage);
                RefreshItem();
            }
        }
        private void Instance_OnSwitchPage(object sender, PageSwitchEventArgs e)
        {
            RefreshItem();
        }

        private void Instance_OnFileSwitchCompeleted(object sender, FileSwitchEventArgs e)
        {
            RefreshItem();
        }

        private void OnTemplateStateChanged(bool canUse)
        {
            RefreshItem();
        }

        private void Instance_OnPageTrackChanged(System.Object sender, SceneTrackChangedEvent e)
        {
            RefreshItem();
        }
        /// <summary>
        /// Shows the template list only if a current page exists, its track has at least one
        /// template, PageViewList reports at most one selected page, and the controller allows
        /// templates; otherwise the default page shows. A missing PageViewList gives a null list
        /// and so the default page. Exceptions are logged and swallowed, which leaves the panel as
        /// far as it got.
        /// </summary>
        public void RefreshItem()
        {
            try
            {
                // Pending preview loads are cleared before any row is reindexed, because setting
                // TemplateIndex requests new previews from the controller.
                TemplateController.Instance.ClearTemplateNeedLoadPreview();
                PageViewList pageViewList = UIManager.Instance.GetExistDlg<PageViewList>();
                List<PageInstance> targetPagesList = pageViewList?.GetSelectedPages();
                if (GalroRo.FileManager.Instance.CurrentFile != null && GalroRo.FileManager.Instance.CurrentFile.CurrentPage != null &&
                    TemplateController.Instance.GetCurTrackTemplateCount(GalroRo.FileManager.Instance.CurrentFile.CurrentPage.TrackIndex) > 0 && targetPagesList != null
                && targetPagesList.Count <= 1 && TemplateController.Instance.CanUseTemplate)
                {
                    _defaultPageTrans.gameObject.SetActive(false);
                    _templatePageTrans.gameObject.SetActive(true);
                    // The prototype is made active before cloning so that the clones start active;
                    // it is hidden again after the rows are indexed.
                    if (!_item.gameObject.activeSelf)
                    {
                        _item.gameObject.SetActive(true);
                    }

                    if (GalroRo.FileManager.Instance.CurrentFile != null && GalroRo.FileManager.Instance.CurrentFile.CurrentPage != null)
                    {
                        int tempCount = TemplateController.Instance.GetCurTrackTemplateCount(GalroRo.FileManager.Instance.CurrentFile.CurrentPage.TrackIndex);
                        int itemsCount = _items.Count;
                        // Example: with 2 clones and 5 templates, 3 clones are added; with 5
                        // clones and 2 templates, indices 4, 3 and 2 are destroyed, walking
                        // backward so RemoveAt never shifts an index that is still to be visited.
                        if (itemsCount < tempCount)
                        {
                            for (int i = 0; i < tempCount - itemsCount; i++)
                            {
                                _items.Add(GameObject.Instantiate(_item.gameObject, _item.parent));
                            }
                        }
                        else if (itemsCount > tempCount)
                        {
                            for (int i = itemsCount - 1; i >= tempCount; i--)
                            {
                                GameObject.DestroyImmediate(_items[i]);
                                _items.RemoveAt(i);
                            }
                        }

                        // Every clone is reindexed, including those kept from an earlier refresh,
                        // because the track or the current page may have changed.
                        SetItemsState();

                        if (_item.gameObject.activeSelf)
                        {
                            _item.gameObject.SetActive(false);
                        }

                        // Forces the layout to be recomputed now, so the scroll content fits the
                        // new row count in this frame.
                        LayoutRebuilder.ForceRebuildLayoutImmediate(_templatePageTrans as RectTransform);
                    }

                }
                else
                {
                    _defaultPageTrans.gameObject.SetActive(true);
                    _templatePageTrans.gameObject.SetActive(false);
                }

            }
            catch (Exception e)
            {
                Debug.LogError(e);
            }
        }

        /// <summary>
        /// Gives each clone its list position as its TemplateIndex; that setter loads the preview
        /// and sets the selected state.
        /// </summary>
        private void SetItemsState()
        {
            for (int i = 0; i < _items.Count; i++)
            {
                _items[i].GetComponent<UIDisplayTemplateItem>().TemplateIndex = i;
            }
        }
    }

}
