/*
 * Drives a cascading picker in Unity UI: a grade list, then up to three nested subject levels,
 * then a version list, then two levels of copies. Each Set method clears and hides its own panel
 * and every panel below it, then fills its panel by passing a model list, a container, a toggle
 * group and a click handler to the parent view's AddItems. Inside this class, a subject item that
 * has level_items opens the next subject level; otherwise the chosen subjects go to the caller's
 * callback. The caller fills the version and copies stages through the callbacks it receives. The
 * AutoSelect methods set isOn on the toggles whose model identifier matches. SetDatas must run
 * first because it stores the parent view that every other method uses.
 */
using ND3DPPTCommon.Extension;
using EltaTix.ChapterEditor.Items;
using PriviZo.ChapterSelection;
using System;
using System.Collections.Generic;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

namespace EltaTix.ChapterEditor.TeachingMaterial
{
    public class UITeachingKpro : MonoBehaviour
    {
        /// <summary>
        /// Assigned in Awake by UiBind.AutoSetField from the child path and component type in the
        /// attribute, so one path such as gradepanel/other supplies both this RectTransform and the
        /// ToggleGroup below.
        /// </summary>
        [TransformBind("gradepanel/other", typeof(RectTransform))]
        private RectTransform _gradepanelother = null;

        [TransformBind("gradepanel/other", typeof(ToggleGroup))]
        private ToggleGroup _otherToggleGroup = null;

        [TransformBind("subjecttitle", typeof(RectTransform))]
        private RectTransform _subjecttitle = null;

        /// <summary>
        /// Spinner for the subject stage; Awake rotates it every frame while it is active.
        /// </summary>
        [TransformBind("subjecttitle/loadingimg", typeof(Image))]
        private Image _loadingImage = null;

        [TransformBind("subjecttitle/loadingtxt", typeof(Text))]
        private Text _loadingText = null;



        [TransformBind("subjectpanel", typeof(RectTransform))]
        private RectTransform _subjectPanel = null;

        [TransformBind("subjectpanel", typeof(ToggleGroup))]
        private ToggleGroup _subjectToggleGroup = null;

        /// <summary>
        /// Second subject level; items go into its content child, and the panel height is matched
        /// to that content after filling.
        /// </summary>
        [TransformBind("subjectpanel2", typeof(RectTransform))]
        private RectTransform _subjectLevelTwoPanel = null;

        [TransformBind("subjectpanel2", typeof(ToggleGroup))]
        private ToggleGroup _subjectLevelTwoToggleGroup = null;

        [TransformBind("subjectpanel2/content", typeof(RectTransform))]
        private RectTransform _subjectLevelTwoPanelContent = null;

        [TransformBind("subjectpanel3", typeof(RectTransform))]
        private RectTransform _subjectLevelThreePanel = null;

        [TransformBind("subjectpanel3", typeof(ToggleGroup))]
        private ToggleGroup _subjectLevelThreeToggleGroup = null;

        [TransformBind("subjectpanel3/content", typeof(RectTransform))]
        private RectTransform _subjectLevelThreePanelContent = null;



        /// <summary>
        /// Title row for the version stage, with its own spinner and text, which Awake rotates in
        /// the same way.
        /// </summary>
        [TransformBind("versiontitle", typeof(RectTransform))]
        private RectTransform _versiontitlePanel = null;
        [TransformBind("versiontitle/loadingimg", typeof(Image))]
        private Image _versionLoadingImage = null;
        [TransformBind("versiontitle/loadingtxt", typeof(Text))]
        private Text _versionLoadingText = null;

        [TransformBind("versionpanel", typeof(RectTransform))]
        private RectTransform _versionPanel = null;
        [TransformBind("versionpanel", typeof(ToggleGroup))]
        private ToggleGroup _versionToggleGroup = null;



        [TransformBind("copiespanel", typeof(ToggleGroup))]
        private ToggleGroup _copiesToggleGroup = null;

        [TransformBind("copiespanel", typeof(RectTransform))]
        private RectTransform _copiespanel = null;

        [TransformBind("copiespanel/content", typeof(RectTransform))]
        private RectTransform _copiespanelContent = null;



        /// <summary>
        /// Second copies level, bound under the path copiesPane2 as written; filled only by
        /// SetCopiesSubDatas.
        /// </summary>
        [TransformBind("copiespane2", typeof(ToggleGroup))]
        private ToggleGroup _copiesPanel2ToggleGroup = null;

        [TransformBind("copiespane2", typeof(RectTransform))]
        private RectTransform _copiesPanel2 = null;

        [TransformBind("copiespane2/content", typeof(RectTransform))]
        private RectTransform _copiesPanel2Content = null;

        /// <summary>
        /// Raised with the level-two list right after it is built, so outer code can choose an
        /// item, for example through AutoSelectSubject2.
        /// </summary>
        public Action<List<BookTypeModel>> KproAutoSelectSubjectStep2;

        /// <summary>
        /// Raised with the level-three list right after it is built, matching the level-two event.
        /// </summary>
        public Action<List<BookTypeModel>> KproAutoSelectSubjectStep3;


        /// <summary>
        /// Set by SetDatas; any other public method called before it throws a
        /// NullReferenceException on AddItems or scroolRect.
        /// </summary>
        private UICourseTeachingMaterialView _parentView;
        /// <summary>
        /// Selected subject at levels one, two and three. A click at a shallower level resets the
        /// deeper ones to null, so a leaf at level one reports (subject, null, null).
        /// </summary>
        private BookTypeModel _currentClickSubject;
        private BookTypeModel _currentClickSubject1;
        private BookTypeModel _currentClickSubject2;
        /// <summary>
        /// Spacing for the level-two and level-three lists, always (9, -15); the other lists use
        /// the parent view's shared spacing.
        /// </summary>
        private Vector2 _spacing;

        void Awake()
        {
            UiBind.AutoSetField(this, transform);

            // Two per-frame subscriptions spin the two loading images by -10 degrees about z each
            // frame while active, so speed follows frame rate: at 60 fps that is 600 degrees per
            // second. The Unity object check skips an image that has been destroyed.
            Observable.EveryGameObjectUpdate()
                .Subscribe(l =>
                {
                    if (_loadingImage && _loadingImage.gameObject.activeSelf)
                    {
                        _loadingImage.transform.Rotate(Vector3.forward, -10);
                    }
                });
            Observable.EveryGameObjectUpdate()
                .Subscribe(l =>
                {
                    if (_versionLoadingImage && _versionLoadingImage.gameObject.activeSelf)
                    {
                        _versionLoadingImage.transform.Rotate(Vector3.forward, -10);
                    }
                });
        }

        /// <summary>
        /// Shows or hides the subject spinner and text. It is turned on when a grade is clicked,
        /// and hiding it is left to callers.
        /// </summary>
        public void ActiveSubjectLoading(bool active)
        {
            _loadingImage?.gameObject.SetActive(active);
            _loadingText?.gameObject.SetActive(active);
        }

        /// <summary>
        /// Shows or hides the version-stage spinner and text. It is turned on when a level-one
        /// subject is clicked.
        /// </summary>
        public void ActivePublishingLoading(bool active)
        {
            _versionLoadingImage?.gameObject.SetActive(active);
            _versionLoadingText?.gameObject.SetActive(active);
        }

        /// <summary>
        /// Rebuilds the grade list and hides every later stage. A grade click shows the subject
        /// spinner before callBack runs, so it is visible while the caller loads subjects.
        /// </summary>
        public void SetDatas(UICourseTeachingMaterialView parentView, List<BookTypeModel> kpro, Action<BookTypeModel> callBack)
        {
            _parentView = parentView;
            // Clears old grade items first so that repeated calls do not stack duplicates.
            ChapterCourseMgr.RemoveAllChild(_gradepanelother);
            _parentView.AddItems(kpro, _gradepanelother, _otherToggleGroup, UICourseTeachingMaterialView._spacing, model =>
            {
                ActiveSubjectLoading(true);
                callBack?.Invoke(model);
            });

            _subjecttitle.gameObject.SetActive(false);
            _subjectPanel.gameObject.SetActive(false);
            _subjectLevelTwoPanel.gameObject.SetActive(false);
            _subjectLevelThreePanel.gameObject.SetActive(false);
            _versiontitlePanel.gameObject.SetActive(false);
            _versionPanel.gameObject.SetActive(false);
            _copiespanel.gameObject.SetActive(false);
            _copiesPanel2.gameObject.SetActive(false);
        }

        public void AutoSelectGrade(BookTypeModel model)
        {
            // Walks the children back to front and turns on every toggle whose identifier matches,
            // without stopping at the first match. Each child needs a UICourseToggleItem, or the
            // Model access throws. The other AutoSelect methods follow the same pattern.
            for (int i = _gradepanelother.childCount - 1; i >= 0; i--)
            {
                Transform child = _gradepanelother.GetChild(i);
                UICourseToggleItem courseToggle = child.GetComponent<UICourseToggleItem>();
                if (courseToggle.Model.identifier == model.identifier)
                {
                    Toggle t = courseToggle.GetComponent<Toggle>();
                    t.isOn = true;
                }
            }
        }

        public void SetSubjectDatas(List<BookTypeModel> datas, Action<BookTypeModel, BookTypeModel, BookTypeModel> selectModel)
        {
            // A new subject list makes the subject levels, versions and both copies levels stale,
            // so all of them are emptied here.
            ChapterCourseMgr.RemoveAllChild(_subjectPanel);
            ChapterCourseMgr.RemoveAllChild(_subjectLevelTwoPanelContent);
            ChapterCourseMgr.RemoveAllChild(_subjectLevelThreePanelContent);
            ChapterCourseMgr.RemoveAllChild(_versionPanel);
            ChapterCourseMgr.RemoveAllChild(_copiespanelContent);
            ChapterCourseMgr.RemoveAllChild(_copiesPanel2Content);

            _subjecttitle.gameObject.SetActive(true);
            _subjectPanel.gameObject.SetActive(true);
            _subjectLevelTwoPanel.gameObject.SetActive(false);
            _subjectLevelThreePanel.gameObject.SetActive(false);
            _versiontitlePanel.gameObject.SetActive(false);
            _versionPanel.gameObject.SetActive(false);
            _copiespanel.gameObject.SetActive(false);
            _copiesPanel2.gameObject.SetActive(false);

            // A level-one click records the subject, forgets deeper choices, clears levels two and
            // three, and hides all later stages before deciding whether to descend.
            _parentView.AddItems(datas, _subjectPanel, _subjectToggleGroup, UICourseTeachingMaterialView._spacing, model =>
            {
                ActivePublishingLoading(true);
                _currentClickSubject = model;
                _currentClickSubject1 = null;
                _currentClickSubject2 = null;
                ChapterCourseMgr.RemoveAllChild(_subjectLevelTwoPanelContent);
                ChapterCourseMgr.RemoveAllChild(_subjectLevelThreePanelContent);

                _subjectLevelTwoPanel.gameObject.SetActive(false);
                _subjectLevelThreePanel.gameObject.SetActive(false);
                _versiontitlePanel.gameObject.SetActive(false);
                _versionPanel.gameObject.SetActive(false);
                _copiespanel.gameObject.SetActive(false);
                _copiesPanel2.gameObject.SetActive(false);

                // Items with children open level two. Leaf items go straight to selectModel, with
                // null for levels two and three.
                if (model.level_items.Count > 0)
                {
                    _subjectLevelTwoPanel.gameObject.SetActive(true);
                    InitSubjectLevelTwoDatas(model.level_items, selectModel);

                    KproAutoSelectSubjectStep2?.Invoke(model.level_items);
                }
                else
                {
                    selectModel?.Invoke(_currentClickSubject, _currentClickSubject1, _currentClickSubject2);
                }
            });

            // Scrolls the parent's scroll view so the subject title comes into view.
            StartCoroutine(_parentView.ScrollToChild(_parentView.scroolRect, _subjecttitle));
        }



        /// <summary>
        /// Builds level two. Its click handler repeats the level-one logic one level down: it
        /// records the choice, resets level three and hides later stages.
        /// </summary>
        private void InitSubjectLevelTwoDatas(List<BookTypeModel> datas, Action<BookTypeModel, BookTypeModel, BookTypeModel> selectModel)
        {
            // Level two and level three share one field with the same fixed value.
            _spacing = new Vector2(9f, -15f);

            _parentView.AddItems(datas, _subjectLevelTwoPanelContent, _subjectLevelTwoToggleGroup, _spacing, model =>
            {
                _currentClickSubject1 = model;
                _currentClickSubject2 = null;

                ChapterCourseMgr.RemoveAllChild(_subjectLevelThreePanelContent);
                _subjectLevelThreePanel.gameObject.SetActive(false);
                _versiontitlePanel.gameObject.SetActive(false);
                _versionPanel.gameObject.SetActive(false);
                _copiespanel.gameObject.SetActive(false);
                _copiesPanel2.gameObject.SetActive(false);

                // A child list opens level three and raises KproAutoSelectSubjectStep3. A leaf
                // reports (level one, level two, null).
                if (model.level_items.Count > 0)
                {
                    _subjectLevelThreePanel.gameObject.SetActive(true);
                    InitSubjectLevelThreeDatas(model.level_items, selectModel);
                    KproAutoSelectSubjectStep3?.Invoke(model.level_items);
                }
                else
                {
                    selectModel?.Invoke(_currentClickSubject, _currentClickSubject1, _currentClickSubject2);
                }
            });

            // Keeps the panel width and copies the height of the content right after AddItems
            // returns; for example, a panel of 800x100 with content 760x240 becomes 800x240.
            var rsize = _subjectLevelTwoPanel.sizeDelta;
            var esize = _subjectLevelTwoPanelContent.sizeDelta;
            _subjectLevelTwoPanel.sizeDelta = new Vector2(rsize.x, esize.y);
        }

        /// <summary>
        /// Builds the deepest subject level. Every click here is a leaf, so the callback always
        /// receives all three selections.
        /// </summary>
        private void InitSubjectLevelThreeDatas(List<BookTypeModel> datas, Action<BookTypeModel, BookTypeModel, BookTypeModel> callback)
        {
            _spacing = new Vector2(9f, -15f);

            _parentView.AddItems(datas, _subjectLevelThreePanelContent, _subjectLevelThreeToggleGroup, _spacing, model =>
            {
                // The version and copies panels are hidden but not cleared; SetPressDatas clears
                // them when the caller refills them.
                _currentClickSubject2 = model;
                _versiontitlePanel.gameObject.SetActive(false);
                _versionPanel.gameObject.SetActive(false);
                _copiespanel.gameObject.SetActive(false);
                _copiesPanel2.gameObject.SetActive(false);

                callback?.Invoke(_currentClickSubject, _currentClickSubject1, _currentClickSubject2);
            });

            var rsize = _subjectLevelThreePanel.sizeDelta;
            var esize = _subjectLevelThreePanelContent.sizeDelta;
            _subjectLevelThreePanel.sizeDelta = new Vector2(rsize.x, esize.y);
        }

        /// <summary>
        /// Selects the matching toggle in the level-one subject list.
        /// </summary>
        public void AutoSelectSubject(BookTypeModel model)
        {
            for (int i = _subjectPanel.childCount - 1; i >= 0; i--)
            {
                Transform t1 = _subjectPanel.GetChild(i);
                UICourseToggleItem courseToggle = t1.GetComponent<UICourseToggleItem>();
                if (courseToggle.Model.identifier == model.identifier)
                {
                    Toggle t = courseToggle.GetComponent<Toggle>();
                    t.isOn = true;
                }
            }
        }

        /// <summary>
        /// Selects inside the level-two list; it is meant to follow KproAutoSelectSubjectStep2,
        /// once that list exists.
        /// </summary>
        public void AutoSelectSubject2(BookTypeModel model)
        {
            for (int i = _subjectLevelTwoPanelContent.childCount - 1; i >= 0; i--)
            {
                Transform t1 = _subjectLevelTwoPanelContent.GetChild(i);
                UICourseToggleItem courseToggle = t1.GetComponent<UICourseToggleItem>();
                if (courseToggle.Model.identifier == model.identifier)
                {
                    Toggle t = courseToggle.GetComponent<Toggle>();
                    t.isOn = true;
                }
            }
        }

        /// <summary>
        /// Selects inside the level-three list, after KproAutoSelectSubjectStep3 has built it.
        /// </summary>
        public void AutoSelectSubject3(BookTypeModel model)
        {
            for (int i = _subjectLevelThreePanelContent.childCount - 1; i >= 0; i--)
            {
                Transform t1 = _subjectLevelThreePanelContent.GetChild(i);
                UICourseToggleItem courseToggle = t1.GetComponent<UICourseToggleItem>();
                if (courseToggle.Model.identifier == model.identifier)
                {
                    Toggle t = courseToggle.GetComponent<Toggle>();
                    t.isOn = true;
                }
            }
        }

        /// <summary>
        /// Fills the version list and clears both copies levels, which depend on the chosen
        /// version. Clicks are passed through unchanged.
        /// </summary>
        public void SetPressDatas(List<BookTypeModel> datas, Action<BookTypeModel> callback)
        {
            ChapterCourseMgr.RemoveAllChild(_versionPanel);
            ChapterCourseMgr.RemoveAllChild(_copiespanelContent);
            ChapterCourseMgr.RemoveAllChild(_copiesPanel2Content);

            _versiontitlePanel.gameObject.SetActive(true);
            _versionPanel.gameObject.SetActive(true);
            _copiespanel.gameObject.SetActive(false);
            _copiesPanel2.gameObject.SetActive(false);

            _parentView.AddItems(datas, _versionPanel, _versionToggleGroup, UICourseTeachingMaterialView._spacing, model =>
            {
                callback?.Invoke(model);
            });

            // Scrolls the version title into view after filling.
            StartCoroutine(_parentView.ScrollToChild(_parentView.scroolRect, _versiontitlePanel));
        }

        /// <summary>
        /// Selects the matching toggle in the version list.
        /// </summary>
        public void AutoSelectPress(BookTypeModel current)
        {
            for (int i = _versionPanel.childCount - 1; i >= 0; i--)
            {
                Transform t1 = _versionPanel.GetChild(i);
                UICourseToggleItem courseToggle = t1.GetComponent<UICourseToggleItem>();
                if (courseToggle.Model.identifier == current.identifier)
                {
                    Toggle t = courseToggle.GetComponent<Toggle>();
                    t.isOn = true;
                }
            }
        }



        /// <summary>
        /// Fills the first copies level, and clears and hides the second because it depends on this
        /// choice.
        /// </summary>
        public void SetCopiesDatas(List<BookTypeModel> datas, Action<BookTypeModel> selectModel)
        {
            ChapterCourseMgr.RemoveAllChild(_copiespanelContent);
            ChapterCourseMgr.RemoveAllChild(_copiesPanel2Content);

            _copiespanel.gameObject.SetActive(true);
            _copiesPanel2.gameObject.SetActive(false);

            _parentView.AddItems(datas, _copiespanelContent, _copiesToggleGroup, UICourseTeachingMaterialView._spacing, model =>
            {
                selectModel?.Invoke(model);
            });

            // Matches the panel height to its content, as for the subject levels, so the scroll
            // view sees the real height.
            var size = _copiespanel.sizeDelta;
            _copiespanel.sizeDelta = new Vector2(size.x, _copiespanelContent.sizeDelta.y);

            StartCoroutine(_parentView.ScrollToChild(_parentView.scroolRect, _copiespanel));
        }

        /// <summary>
        /// Selects the matching toggle in the first copies level.
        /// </summary>
        public void AutoSelectCopies(BookTypeModel current)
        {
            for (int i = _copiespanelContent.childCount - 1; i >= 0; i--)
            {
                Transform t1 = _copiespanelContent.GetChild(i);
                UICourseToggleItem courseToggle = t1.GetComponent<UICourseToggleItem>();
                if (courseToggle.Model.identifier == current.identifier)
                {
                    Toggle t = courseToggle.GetComponent<Toggle>();
                    t.isOn = true;
                }
            }
        }

        /// <summary>
        /// Empties and hides only the first copies level; the second copies level is left as it is.
        /// </summary>
        public void RemoveCopiesDatas()
        {
            ChapterCourseMgr.RemoveAllChild(_copiespanelContent);
            _copiespanel.gameObject.SetActive(false);
        }

        /// <summary>
        /// Fills the second copies level without touching any other panel, then sizes it to its
        /// content and scrolls it into view.
        /// </summary>
        public void SetCopiesSubDatas(List<BookTypeModel> datas, Action<BookTypeModel> callback)
        {
            ChapterCourseMgr.RemoveAllChild(_copiesPanel2Content);
            _copiesPanel2.gameObject.SetActive(true);

            _parentView.AddItems(datas, _copiesPanel2Content, _copiesPanel2ToggleGroup, UICourseTeachingMaterialView._spacing, model =>
            {
                callback?.Invoke(model);
            });

            var size = _copiesPanel2.sizeDelta;
            _copiesPanel2.sizeDelta = new Vector2(size.x, _copiesPanel2Content.sizeDelta.y);

            StartCoroutine(_parentView.ScrollToChild(_parentView.scroolRect, _copiesPanel2));
        }

        /// <summary>
        /// Empties and hides the second copies level only.
        /// </summary>
        public void RemoveCopiesSubDatas()
        {
            ChapterCourseMgr.RemoveAllChild(_copiesPanel2Content);
            _copiesPanel2.gameObject.SetActive(false);
        }

        /// <summary>
        /// Selects the matching toggle in the second copies level.
        /// </summary>
        public void AutoSelectCopiesSub(BookTypeModel data)
        {
            for (int i = _copiesPanel2Content.childCount - 1; i >= 0; i--)
            {
                Transform t1 = _copiesPanel2Content.GetChild(i);
                UICourseToggleItem courseToggle = t1.GetComponent<UICourseToggleItem>();
                if (courseToggle.Model.identifier == data.identifier)
                {
                    Toggle t = courseToggle.GetComponent<Toggle>();
                    t.isOn = true;
                }
            }
        }
    }
}
