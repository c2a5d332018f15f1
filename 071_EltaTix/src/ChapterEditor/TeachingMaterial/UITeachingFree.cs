/*
 * Drives a cascading textbook picker with grade, subject, publisher and volume sections. SetDatas
 * must run first: it stores the parent view that every later list-building call uses, fills the
 * two grade lists and hides all lower sections. SetSubjectDatas, SetPressDatas and SetCopiesDatas
 * each clear their own list and the lists below it, show their section, hide the sections below,
 * and scroll the parent view to it. Each selection callback hands the chosen model to the caller,
 * who then supplies the next level's data. The AutoSelect methods switch on a toggle by model
 * identifier, and two per-frame subscriptions spin the loading icons.
 */
using PriviZo.ChapterSelection;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using UiBind = ND3DPPTCommon.Extension.UiBind;
using TransformBind = ND3DPPTCommon.Extension.TransformBindAttribute;
using EltaTix.ChapterEditor.Items;

namespace EltaTix.ChapterEditor.TeachingMaterial
{
    public class UITeachingFree : MonoBehaviour
    {
        #region field

        #region base

        [TransformBind("gradepanel/primaryp", typeof(RectTransform))]
        private RectTransform _gradepanelPrimaryp;

        //年级

        [TransformBind("gradepanel/primaryp/items", typeof(ToggleGroup))]
        private ToggleGroup _primarypGroup;

        /// <summary>
        /// Same object as _primarypGroup; its children are the primary grade toggles built by
        /// SetDatas, which AutoSelectGrade searches first.
        /// </summary>
        [TransformBind("gradepanel/primaryp/items", typeof(RectTransform))]
        private RectTransform _primarypRectTransform;

        [TransformBind("gradepanel/middle", typeof(RectTransform))]
        private RectTransform _gradepanelMiddle;

        /// <summary>
        /// Middle-school grade items; they are registered in _primarypGroup too, since this list
        /// has no toggle group of its own.
        /// </summary>
        [TransformBind("gradepanel/middle/items", typeof(RectTransform))]
        private RectTransform _middlepRectTransform;

        //科目
        [TransformBind("subjecttitle", typeof(RectTransform))]
        private RectTransform _subjecttitle;

        [TransformBind("subjecttitle/loadingimg", typeof(Image))]
        private Image _loadingImage;

        [TransformBind("subjecttitle/loadingtxt", typeof(Text))]
        private Text _loadingText;

        [TransformBind("subjectpanel", typeof(RectTransform))]
        private RectTransform _subjectPanel;

        /// <summary>
        /// Passed to AddItems with the subject items, so the group keeps one subject on at a time.
        /// </summary>
        [TransformBind("subjectpanel", typeof(ToggleGroup))]
        private ToggleGroup _subjectToggleGroup;

        //版本
        [TransformBind("versiontitle", typeof(RectTransform))]
        private RectTransform _versiontitlePanel;

        [TransformBind("versiontitle/loadingimg", typeof(Image))]
        private Image _versionLoadingImage;

        [TransformBind("versiontitle/loadingtxt", typeof(Text))]
        private Text _versionLoadingText;

        [TransformBind("versionpanel", typeof(RectTransform))]
        private RectTransform _versionPanel;

        [TransformBind("versionpanel", typeof(ToggleGroup))]
        private ToggleGroup _versionToggleGroup;

        //册

        [TransformBind("copiespanel", typeof(RectTransform))]
        private RectTransform _copiespanelParent;

        /// <summary>
        /// Parent of the volume items; SetCopiesDatas copies its height onto _copiespanelParent.
        /// </summary>
        [TransformBind("copiespanel/content", typeof(RectTransform))]
        private RectTransform _copiespanel;
        [TransformBind("copiespanel", typeof(ToggleGroup))]
        private ToggleGroup _copiesToggleGroup;
        [TransformBind("copiespanel/Image", typeof(RectTransform))]
        private RectTransform _imageRectTransform;



        /// <summary>
        /// Set by SetDatas; the other list-building methods dereference it, so calling them before
        /// SetDatas throws.
        /// </summary>
        private UICourseTeachingMaterialView _parentView;

        private RectTransform _current;
        #endregion

        #endregion



        void Awake()
        {
            // Fills the bound fields from the child paths in their attributes; it runs before the
            // subscriptions below, which read _loadingImage and _versionLoadingImage every frame.
            UiBind.AutoSetField(this, this.transform);

            this._current = GetComponent<RectTransform>();

            //加载图标自动转动
            Observable.EveryGameObjectUpdate()
                 .Subscribe(l =>
                 {
                     if (_loadingImage != null && _loadingImage.gameObject.activeSelf)
                     {
                         // Turning -10 degrees about the z axis each frame spins the icon
                         // clockwise on screen; at 60 frames per second that is 600 degrees a
                         // second, so the speed follows the frame rate.
                         _loadingImage.transform.Rotate(Vector3.forward, -10f);
                     }
                 });
            //加载图标自动转动
            Observable.EveryGameObjectUpdate()
                .Subscribe(l =>
                {
                    // Same spin for the publisher-level icon, as a second, independent
                    // subscription.
                    if (_versionLoadingImage != null && _versionLoadingImage.gameObject.activeSelf)
                        _versionLoadingImage.transform.Rotate(Vector3.forward, -10f);
                });
        }


        public void SetDatas(UICourseTeachingMaterialView parentView, List<BookTypeModel> primarys, List<BookTypeModel> middles, Action<BookTypeModel> callBack)
        {

            // Old grade items are removed first, so repeated calls do not stack duplicates.
            ChapterCourseMgr.RemoveAllChild(this._primarypRectTransform);
            ChapterCourseMgr.RemoveAllChild(this._middlepRectTransform);

            this._parentView = parentView;

            this._parentView.AddItems(primarys,
              this._primarypRectTransform,
              this._primarypGroup,
              UICourseTeachingMaterialView._spacing,
              (model) =>
              {
                  // Shows the subject spinner while the caller loads subjects for the chosen
                  // grade; the subject level does the same for publishers.
                  this.ActiveSubjectLoading(true);
                  callBack?.Invoke(model);
              });

            this._parentView.AddItems(middles,
            this._middlepRectTransform,
            this._primarypGroup,
            UICourseTeachingMaterialView._spacing,
            (model) =>
            {
                this.ActiveSubjectLoading(true);
                callBack?.Invoke(model);
            });

            // Lower sections are only hidden here, not cleared; SetSubjectDatas clears them when
            // it next runs.
            this._subjecttitle.gameObject.SetActive(false);
            this._subjectPanel.gameObject.SetActive(false);
            this._versiontitlePanel.gameObject.SetActive(false);
            this._versionPanel.gameObject.SetActive(false);
            this._copiespanelParent.gameObject.SetActive(false);
        }

        public void AutoSelectGrade(BookTypeModel current)
        {
            bool firstFind = false;
            // Walks the children from last to first and switches on every match. If two children
            // share the identifier, the one at the lower index is set last, and that is the one
            // the group leaves on.
            for (var i = _primarypRectTransform.childCount - 1; i >= 0; i--)
            {
                var itemTransform = _primarypRectTransform.GetChild(i);
                var itemComp = itemTransform.GetComponent<UICourseToggleItem>();
                if (itemComp.Model.identifier == current.identifier)
                {
                    firstFind = true;
                    var itemToggle = itemComp.GetComponent<Toggle>();
                    // Setting isOn from code raises the Toggle's value-changed event, just as a
                    // click would.
                    itemToggle.isOn = true;
                }
            }

            // The middle list is searched only when no primary item matched, so an identifier
            // present in both lists selects the primary item.
            if (!firstFind)
            {
                for (var i = _middlepRectTransform.childCount - 1; i >= 0; i--)
                {
                    var itemTransform = _middlepRectTransform.GetChild(i);
                    var itemComp = itemTransform.GetComponent<UICourseToggleItem>();
                    if (itemComp.Model.identifier == current.identifier)
                    {
                        var itemToggle = itemComp.GetComponent<Toggle>();
                        itemToggle.isOn = true;
                    }
                }
            }
        }


        public void ActiveSubjectLoading(bool active)
        {
            _loadingImage?.gameObject.SetActive(active);
            _loadingText?.gameObject.SetActive(active);
        }

        public void ActivePublishingLoading(bool active)
        {
            _versionLoadingImage?.gameObject.SetActive(active);
            _versionLoadingText?.gameObject.SetActive(active);
        }


        public void SetSubjectDatas(List<BookTypeModel> datas, Action<BookTypeModel> selectModel)
        {
            // Clears the subject, publisher and volume lists, so choices made under a previous
            // grade cannot linger.
            ChapterCourseMgr.RemoveAllChild(this._subjectPanel);
            ChapterCourseMgr.RemoveAllChild(this._versionPanel);
            ChapterCourseMgr.RemoveAllChild(this._copiespanel);


            this._subjecttitle.gameObject.SetActive(true);
            this._subjectPanel.gameObject.SetActive(true);
            this._versiontitlePanel.gameObject.SetActive(false);
            this._versionPanel.gameObject.SetActive(false);
            this._copiespanelParent.gameObject.SetActive(false);


            this._parentView.AddItems(datas,
              this._subjectPanel,
              this._subjectToggleGroup,
              UICourseTeachingMaterialView._spacing,
              (model) =>
              {
                  this.ActivePublishingLoading(true);
                  selectModel?.Invoke(model);
              });

        
            // ScrollToChild runs as a coroutine started on this component, so it ends early if
            // this object is deactivated.
            StartCoroutine(_parentView.ScrollToChild(_parentView.scroolRect, this._subjecttitle));
        }

        //自动选中科目（学科）
        public void AutoSelectSubject(BookTypeModel current)
        {
            // Every match is switched on; with the shared toggle group, the lowest-index match
            // ends up on.
            for (var i = this._subjectPanel.childCount - 1; i >= 0; i--)
            {
                var itemTransform = this._subjectPanel.GetChild(i);
                var itemComp = itemTransform.GetComponent<UICourseToggleItem>();
                if (itemComp.Model.identifier == current.identifier)
                {
                    var itemToggle = itemComp.GetComponent<Toggle>();
                    itemToggle.isOn = true;
                }
            }

        }


       

        public void SetPressDatas(List<BookTypeModel> datas, Action<BookTypeModel> selectModel)
        {
            // Only the publisher and volume lists are cleared; the subject list and its selection
            // stay as they are.
            ChapterCourseMgr.RemoveAllChild(this._versionPanel);
            ChapterCourseMgr.RemoveAllChild(this._copiespanel);

            this._versiontitlePanel.gameObject.SetActive(true);
            this._versionPanel.gameObject.SetActive(true);
            this._copiespanelParent.gameObject.SetActive(false);


            this._parentView.AddItems(datas,
              this._versionPanel,
              this._versionToggleGroup,
              UICourseTeachingMaterialView._spacing,
              (model) =>
              {
                  // No loading indicator is turned on at this level; the callback alone passes the
                  // chosen publisher on.
                  selectModel?.Invoke(model);
              });
            StartCoroutine(_parentView.ScrollToChild(_parentView.scroolRect, this._versiontitlePanel));
        }

        //自动选中出版社
        public void AutoSelectPress(BookTypeModel current)
        {
            for (var i = this._versionPanel.childCount - 1; i >= 0; i--)
            {
                var itemTransform = this._versionPanel.GetChild(i);
                var itemComp = itemTransform.GetComponent<UICourseToggleItem>();
                if (itemComp.Model.identifier == current.identifier)
                {
                    var itemToggle = itemComp.GetComponent<Toggle>();
                    itemToggle.isOn = true;
                }
            }
        }

        public void SetCopiesDatas(List<BookTypeModel> datas, Action<BookTypeModel> selectModel)
        {

            ChapterCourseMgr.RemoveAllChild(this._copiespanel);
            this._copiespanelParent.gameObject.SetActive(true);

            this._parentView.AddItems(datas,
              this._copiespanel,
              this._copiesToggleGroup,
              UICourseTeachingMaterialView._spacing,
              (model) =>
              {
                  selectModel?.Invoke(model);
              });

            // Matches the outer panel's height to its content while keeping the width. For
            // example, content 320 high turns a 500×200 panel into 500×320, so the scroll view
            // reaches the last row.
            Vector2 sizeDelta = this._copiespanelParent.sizeDelta;
            this._copiespanelParent.sizeDelta = new Vector2(sizeDelta.x, this._copiespanel.sizeDelta.y);
            StartCoroutine(_parentView.ScrollToChild(_parentView.scroolRect, this._copiespanelParent));
        }

        //自动选中册
        public void AutoSelectCopies(BookTypeModel current)
        {
            // Same lookup as AutoSelectPress, applied to the volume items.
            for (var i = this._copiespanel.childCount - 1; i >= 0; i--)
            {
                var itemTransform = this._copiespanel.GetChild(i);
                var itemComp = itemTransform.GetComponent<UICourseToggleItem>();
                if (itemComp.Model.identifier == current.identifier)
                {
                    var itemToggle = itemComp.GetComponent<Toggle>();
                    itemToggle.isOn = true;
                }
            }
        }

       



    }
}
