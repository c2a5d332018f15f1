/*
 * Drives a cascading textbook picker with rows for grade, subject (up to four nested levels),
 * publisher version and copies. Each row is rebuilt through the parent view's AddItems and wired
 * to a callback. Selecting an item clears and hides every deeper row, then either fills the next
 * level or reports the selection outward. The four _currentClickSubject fields hold the path
 * chosen so far and are shared by all subject-level callbacks. The AutoSelect methods and the
 * OtherAutoSelectSubjectStep hooks let outside code drive the same cascade by switching on the
 * matching Toggle. SetDatas must run before the other Set methods because they all call through
 * _parentView.
 */
using System;
using System.Collections.Generic;
using ND3DPPTCommon.Extension;
using EltaTix.ChapterEditor.Items;
using PriviZo.ChapterSelection;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

namespace EltaTix.ChapterEditor.TeachingMaterial
{
    public class UITeachingOther : MonoBehaviour
    {
        #region Binds Fields

        [TransformBind("gradepanel/other", typeof(RectTransform))]
        RectTransform _gradepanelother;

        [TransformBind("gradepanel/other", typeof(ToggleGroup))]
        ToggleGroup _otherToggleGroup;

        [TransformBind("subjecttitle", typeof(RectTransform))]
        RectTransform _subjecttitle;

        [TransformBind("subjecttitle/loadingimg", typeof(Image))]
        Image _loadingImage;

        [TransformBind("subjecttitle/loadingtxt", typeof(Text))]
        Text _loadingText;

        [TransformBind("subjectpanel", typeof(RectTransform))]
        RectTransform _subjectPanel;

        [TransformBind("subjectpanel", typeof(ToggleGroup))]
        ToggleGroup _subjectToggleGroup;

        [TransformBind("versiontitle", typeof(RectTransform))]
        RectTransform _versiontitlePanel;

        [TransformBind("versiontitle/loadingimg", typeof(Image))]
        Image _versionLoadingImage;

        [TransformBind("versiontitle/loadingtxt", typeof(Text))]
        Text _versionLoadingText;

        [TransformBind("versionpanel", typeof(RectTransform))]
        RectTransform _versionPanel;

        [TransformBind("versionpanel", typeof(ToggleGroup))]
        ToggleGroup _versionToggleGroup;

        [TransformBind("copiespanel", typeof(RectTransform))]
        RectTransform _copiespanelParent;

        [TransformBind("copiespanel/content", typeof(RectTransform))]
        RectTransform _copiespanel;

        [TransformBind("copiespanel", typeof(ToggleGroup))]
        ToggleGroup _copiesToggleGroup;

        [TransformBind("copiespanel/Image", typeof(RectTransform))]
        RectTransform _imageRectTransform;

        [TransformBind("subjectpanel2", typeof(RectTransform))]
        RectTransform _subjectLevelTwoPanel;

        [TransformBind("subjectpanel2", typeof(ToggleGroup))]
        ToggleGroup _subjectLevelTwoToggleGroup;

        [TransformBind("subjectpanel2/content", typeof(RectTransform))]
        RectTransform _subjectLevelTwoPanelContent;

        [TransformBind("subjectpanel3", typeof(RectTransform))]
        RectTransform _subjectLevelThreePanel;

        [TransformBind("subjectpanel3", typeof(ToggleGroup))]
        ToggleGroup _subjectLevelThreeToggleGroup;

        [TransformBind("subjectpanel3/content", typeof(RectTransform))]
        RectTransform _subjectLevelThreePanelContent;

        [TransformBind("subjectpanel3/content", typeof(Image))]
        Image _subjectLevelThreeImage;

        [TransformBind("subjectpanel4", typeof(RectTransform))]
        RectTransform _subjectLevelFourPanel;

        [TransformBind("subjectpanel4", typeof(ToggleGroup))]
        ToggleGroup _subjectLevelFourToggleGroup;

        [TransformBind("subjectpanel4/content", typeof(RectTransform))]
        RectTransform _subjectLevelFourPanelContent;
        #endregion
        /// <summary>
        /// Parent view assigned in SetDatas; every later Set method and ScrollToChild call
        /// dereferences it, so calling them before SetDatas throws a NullReferenceException.
        /// </summary>
        UICourseTeachingMaterialView _parentView;

        /// <summary>
        /// Selection path, one entry per subject level. Choosing at level N sets entry N and nulls
        /// every deeper entry, so the tuple passed to selectModel never mixes a new parent with an
        /// old child.
        /// </summary>
        BookTypeModel _currentClickSubject1;
        BookTypeModel _currentClickSubject2;
        BookTypeModel _currentClickSubject3;
        BookTypeModel _currentClickSubject4;
        /// <summary>
        /// Spacing for levels two to four, reassigned before each of those rows is built; the
        /// grade, subject, version and copies rows use the shared static
        /// UICourseTeachingMaterialView._spacing instead.
        /// </summary>
        Vector2 _spacing;

        private void Awake()
        {
            // Runs before the update subscriptions are created, and those subscriptions read
            // _loadingImage and _versionLoadingImage.
            this.AutoSetField(transform);

            // Spins the subject loading icon by 10 degrees per frame while it is active, so the
            // speed follows the frame rate: at 60 fps that is 600 degrees a second. The null check
            // keeps the subscription harmless if the image was not bound.
            Observable.EveryGameObjectUpdate().Subscribe(l =>
            {
                if (_loadingImage != null && _loadingImage.gameObject.activeSelf)
                {
                    _loadingImage.transform.Rotate(Vector3.forward, -10);
                }
            });

            // Same per-frame spin for the version loading icon, gated on its own active state so
            // the two spinners run independently.
            Observable.EveryGameObjectUpdate().Subscribe(l =>
            {
                if (_versionLoadingImage != null && _versionLoadingImage.gameObject.activeSelf)
                {
                    _versionLoadingImage.transform.Rotate(Vector3.forward, -10);
                }
            });
        }

        /// <summary>
        /// Shows or hides the spinner and text under the subject title together; the
        /// null-conditional calls skip whichever part is missing.
        /// </summary>
        public void ActiveSubjectLoading(bool active)
        {
            _loadingImage?.gameObject.SetActive(active);
            _loadingText?.gameObject.SetActive(active);
        }

        /// <summary>
        /// Same toggle for the version title's spinner. It is switched on when a level-one subject
        /// is picked, and nothing in this class switches it off again.
        /// </summary>
        public void ActivePublishingLoading(bool active)
        {
            _versionLoadingImage?.gameObject.SetActive(active);
            _versionLoadingText?.gameObject.SetActive(active);
        }

        public void SetDatas(UICourseTeachingMaterialView parentView, List<BookTypeModel> other,
            Action<BookTypeModel> callBack)
        {
            _parentView = parentView;//绑定父级

            // Clears the grade row first so repeated calls do not stack duplicate items.
            ChapterCourseMgr.RemoveAllChild(_gradepanelother);
            _parentView.AddItems(other, _gradepanelother, _otherToggleGroup, UICourseTeachingMaterialView._spacing,
                (model) =>
                {
                    // The subject spinner goes on before the outer callback runs, so it is visible
                    // while the subject list is fetched. It stays on until someone calls
                    // ActiveSubjectLoading(false).
                    ActiveSubjectLoading(true);
                    callBack?.Invoke(model);
                });

            // A fresh grade list hides every downstream row; they reappear only when their own Set
            // method is called.
            _subjecttitle.gameObject.SetActive(false);
            _subjectPanel.gameObject.SetActive(false);
            _versiontitlePanel.gameObject.SetActive(false);
            _versionPanel.gameObject.SetActive(false);
            _copiespanelParent.gameObject.SetActive(false);
        }

        /// <summary>
        /// Matches on target.title rather than identifier. The loop has no break, so each child
        /// with an equal title is switched on in turn, and with duplicates the lowest-index match
        /// is set last. Setting isOn raises the Toggle's onValueChanged only if the value actually
        /// changes, so an item that is already on is not re-fired.
        /// </summary>
        public void AutoSelectGrade(BookTypeModel current)
        {
            for (int i = _gradepanelother.childCount - 1; i >= 0; i--)
            {
                Transform child = _gradepanelother.GetChild(i);
                // Assumes every child carries a UICourseToggleItem; a child without one makes the
                // Model access throw.
                UICourseToggleItem uiCourseToggleItem = child.GetComponent<UICourseToggleItem>();
                if (uiCourseToggleItem.Model.target.title == current.target.title)
                {
                    var toggle = uiCourseToggleItem.GetComponent<Toggle>();
                    toggle.isOn = true;
                }
            }
        }

        public void SetSubjectDatas(List<BookTypeModel> datas, Action<BookTypeModel, BookTypeModel, BookTypeModel, BookTypeModel> selectModel)
        {
            // Clears every row below the grade, including all nested subject levels, version and
            // copies, before the new subject list is built.
            ChapterCourseMgr.RemoveAllChild(_subjectPanel);
            ChapterCourseMgr.RemoveAllChild(_subjectLevelTwoPanelContent);
            ChapterCourseMgr.RemoveAllChild(_subjectLevelThreePanelContent);
            ChapterCourseMgr.RemoveAllChild(_subjectLevelFourPanelContent);
            ChapterCourseMgr.RemoveAllChild(_versionPanel);
            ChapterCourseMgr.RemoveAllChild(_copiespanel);

            _subjecttitle.gameObject.SetActive(true);
            _subjectPanel.gameObject.SetActive(true);
            _subjectLevelTwoPanel.gameObject.SetActive(false);
            _subjectLevelThreePanel.gameObject.SetActive(false);
            _subjectLevelFourPanel.gameObject.SetActive(false);
            _versiontitlePanel.gameObject.SetActive(false);
            _versionPanel.gameObject.SetActive(false);
            _copiespanelParent.gameObject.SetActive(false);
            // Alpha 0 keeps the level-three content image in place but invisible until a level-two
            // pick with children makes it opaque again.
            _subjectLevelThreeImage.color = new Color(1, 1, 1, 0);
            _parentView.AddItems(datas, _subjectPanel, _subjectToggleGroup, UICourseTeachingMaterialView._spacing,
                (model) =>
                {
                    // Picking a level-one subject turns on the version spinner and resets the
                    // whole selection path below level one.
                    ActivePublishingLoading(true);
                    _currentClickSubject1 = model;
                    _currentClickSubject2 = null;
                    _currentClickSubject3 = null;
                    _currentClickSubject4 = null;
                    ChapterCourseMgr.RemoveAllChild(_subjectLevelTwoPanelContent);
                    ChapterCourseMgr.RemoveAllChild(_subjectLevelThreePanelContent);
                    ChapterCourseMgr.RemoveAllChild(_subjectLevelFourPanelContent);

                    _subjectLevelTwoPanel.gameObject.SetActive(false);
                    _subjectLevelThreePanel.gameObject.SetActive(false);
                    _subjectLevelFourPanel.gameObject.SetActive(false);
                    _subjectLevelTwoPanel.gameObject.SetActive(false);
                    _subjectLevelThreeImage.color = new Color(1, 1, 1, 0);
                    // Example: a subject whose level_items holds 3 entries shows level two with
                    // those 3 items and raises OtherAutoSelectSubjectStep2. A subject with an
                    // empty list skips the deeper levels and reports (subject, null, null, null)
                    // straight away.
                    if (model.level_items.Count > 0)
                    {
                        _subjectLevelTwoPanel.gameObject.SetActive(true);
                        InitSubjectLevelTwoDatas(model.level_items, selectModel);
                        OtherAutoSelectSubjectStep2?.Invoke(model.level_items);
                    }
                    else
                    {
                        //不满足第二步--更新基本内容
                        selectModel?.Invoke(_currentClickSubject1, null, null, null);
                    }
                }
            );

            // Scrolls the parent's scroll view to the subject title. The coroutine runs on this
            // component, so it stops if this GameObject is deactivated.
            StartCoroutine(_parentView.ScrollToChild(_parentView.scroolRect, _subjecttitle));
        }
        /// <summary>
        /// Raised with a level-one subject's children right after the level-two row is built, so
        /// outside code can pick one, for example through AutoSelectSubject2.
        /// </summary>
        public System.Action<List<PriviZo.ChapterSelection.BookTypeModel>> OtherAutoSelectSubjectStep2;

        /// <summary>
        /// Selects the level-one subject by identifier. Turning its Toggle on runs the same item
        /// listeners a user selection would, which starts the cascade to the lower levels.
        /// </summary>
        public void AutoSelectSubject(BookTypeModel model)
        {

            for (int i = _subjectPanel.childCount - 1; i >= 0; i--)
            {
                Transform child = _subjectPanel.GetChild(i);
                UICourseToggleItem uiCourseToggleItem = child.GetComponent<UICourseToggleItem>();
                if (uiCourseToggleItem.Model.identifier == model.identifier)
                {
                    var toggle = uiCourseToggleItem.GetComponent<Toggle>();
                    toggle.isOn = true;
                }
            }
        }
        /// <summary>
        /// Hooks for levels three and four, raised with the children list right after that level's
        /// row is built.
        /// </summary>
        public System.Action<List<PriviZo.ChapterSelection.BookTypeModel>> OtherAutoSelectSubjectStep3;
        public System.Action<List<PriviZo.ChapterSelection.BookTypeModel>> OtherAutoSelectSubjectStep4;

        #region 二、三、四级学科

        /// <summary>
        /// Builds level two from the chosen subject's children. selectModel is passed down
        /// unchanged so the deepest level reached reports the full path.
        /// </summary>
        private void InitSubjectLevelTwoDatas(List<BookTypeModel> datas, Action<BookTypeModel, BookTypeModel, BookTypeModel, BookTypeModel> selectModel)
        {
            _spacing = new Vector2(9f, -15f);
            _parentView.AddItems(datas, _subjectLevelTwoPanelContent, _subjectLevelTwoToggleGroup, _spacing,
                model =>
                {
                    // Keeps level one, replaces level two and drops anything chosen at levels
                    // three and four.
                    _currentClickSubject2 = model;
                    _currentClickSubject3 = null;
                    _currentClickSubject4 = null;

                    ChapterCourseMgr.RemoveAllChild(_subjectLevelThreePanelContent);
                    ChapterCourseMgr.RemoveAllChild(_subjectLevelFourPanelContent);

                    _subjectLevelThreePanel.gameObject.SetActive(false);
                    _subjectLevelFourPanel.gameObject.SetActive(false);
                    // A new level-two pick also hides version and copies, because their contents
                    // belonged to the previous path.
                    _versiontitlePanel.gameObject.SetActive(false);
                    _versionPanel.gameObject.SetActive(false);
                    _copiespanelParent.gameObject.SetActive(false);
                    _subjectLevelThreeImage.color = new Color(1, 1, 1, 0);

                    if (model.level_items.Count > 0)
                    {
                        // Level three becomes visible only when the level-two pick has children;
                        // otherwise its image stays transparent from the reset above.
                        _subjectLevelThreeImage.color = new Color(1, 1, 1, 1);
                        _subjectLevelThreePanel.gameObject.SetActive(true);
                        InitSubjectLevelThreeDatas(model.level_items, selectModel);
                        OtherAutoSelectSubjectStep3?.Invoke(model.level_items);
                    }
                    else
                    {
                        //不满足第三步--更新基本内容
                        selectModel?.Invoke(_currentClickSubject1, _currentClickSubject2, null, null);
                    }

                });

            // Resizes the level-two panel to the content's height and keeps its width. Example: a
            // 600x100 panel with 600x240 content becomes 600x240. This relies on the content size
            // read right after AddItems.
            Vector2 originalSize = _subjectLevelTwoPanel.sizeDelta;
            Vector2 contentSize = _subjectLevelTwoPanelContent.sizeDelta;
            _subjectLevelTwoPanel.sizeDelta = new Vector2(originalSize.x, contentSize.y); // 设置新的 scrollRect 高度
        }

        /// <summary>
        /// Same pattern one level down, with the incoming callback forwarded to level four.
        /// </summary>
        private void InitSubjectLevelThreeDatas(List<BookTypeModel> datas, Action<BookTypeModel, BookTypeModel, BookTypeModel, BookTypeModel> callback)
        {
            _spacing = new Vector2(9f, -15f);
            _parentView.AddItems(datas, _subjectLevelThreePanelContent, _subjectLevelThreeToggleGroup, _spacing,
                model =>
                {
                    // Level four is cleared and hidden before the new level-three choice is
                    // recorded, so a stale level-four row never shows under a different parent.
                    ChapterCourseMgr.RemoveAllChild(_subjectLevelFourPanelContent);
                    _subjectLevelFourPanel.gameObject.SetActive(false);

                    _currentClickSubject3 = model;
                    _currentClickSubject4 = null;


                    _versiontitlePanel.gameObject.SetActive(false);
                    _versionPanel.gameObject.SetActive(false);
                    _copiespanelParent.gameObject.SetActive(false);

                    if (model.level_items.Count > 0)
                    {
                        _subjectLevelFourPanel.gameObject.SetActive(true);
                        InitSubjectLevelFourDatas(model.level_items, callback);
                        OtherAutoSelectSubjectStep4?.Invoke(model.level_items);
                    }
                    else
                    {
                        //不满足第四步--更新基本内容
                        callback?.Invoke(_currentClickSubject1, _currentClickSubject2, _currentClickSubject3, null);
                    }

                });

            // Fits the level-three panel height to its content, as for level two.
            Vector2 originalSize = _subjectLevelThreePanel.sizeDelta;
            Vector2 contentSize = _subjectLevelThreePanelContent.sizeDelta;
            _subjectLevelThreePanel.sizeDelta = new Vector2(originalSize.x, contentSize.y); // 设置新的 scrollRect 高度
        }

        /// <summary>
        /// Level four is the last subject level: every pick reports the full four-entry path, and
        /// no further subject row is built.
        /// </summary>
        private void InitSubjectLevelFourDatas(List<BookTypeModel> datas,
            Action<BookTypeModel, BookTypeModel, BookTypeModel, BookTypeModel> callback)
        {
            _spacing = new Vector2(9f, -15f);
            _parentView.AddItems(datas, _subjectLevelFourPanelContent, _subjectLevelFourToggleGroup, _spacing,
                model =>
                {
                    _currentClickSubject4 = model;
                    // Hides version and copies so they are refilled for the new four-level path.
                    _versiontitlePanel.gameObject.SetActive(false);
                    _versionPanel.gameObject.SetActive(false);
                    _copiespanelParent.gameObject.SetActive(false);

                    callback?.Invoke(_currentClickSubject1, _currentClickSubject2, _currentClickSubject3,
                        _currentClickSubject4);
                });

            // Fits the level-four panel height to its content.
            Vector2 originalSize = _subjectLevelFourPanel.sizeDelta;
            Vector2 contentSize = _subjectLevelFourPanelContent.sizeDelta;
            _subjectLevelFourPanel.sizeDelta = new Vector2(originalSize.x, contentSize.y); // 设置新的 scrollRect 高度
        }

        /// <summary>
        /// Identifier-based selection inside the level-two content; only items already built by
        /// InitSubjectLevelTwoDatas can match, so it belongs after OtherAutoSelectSubjectStep2 has
        /// fired.
        /// </summary>
        public void AutoSelectSubject2(BookTypeModel model)
        {
            for (int i = _subjectLevelTwoPanelContent.childCount - 1; i >= 0; i--)
            {
                Transform child = _subjectLevelTwoPanelContent.GetChild(i);
                UICourseToggleItem uiCourseToggleItem = child.GetComponent<UICourseToggleItem>();
                if (uiCourseToggleItem.Model.identifier == model.identifier)
                {
                    var toggle = uiCourseToggleItem.GetComponent<Toggle>();
                    toggle.isOn = true;
                }
            }
        }

        /// <summary>
        /// Same search over level three's content, valid once that row has been built.
        /// </summary>
        public void AutoSelectSubject3(BookTypeModel model)
        {
            for (int i = _subjectLevelThreePanelContent.childCount - 1; i >= 0; i--)
            {
                Transform child = _subjectLevelThreePanelContent.GetChild(i);
                UICourseToggleItem uiCourseToggleItem = child.GetComponent<UICourseToggleItem>();
                if (uiCourseToggleItem.Model.identifier == model.identifier)
                {
                    var toggle = uiCourseToggleItem.GetComponent<Toggle>();
                    toggle.isOn = true;
                }
            }
        }

        /// <summary>
        /// Same search over level four's content, the deepest level.
        /// </summary>
        public void AutoSelectSubject4(BookTypeModel model)
        {
            for (int i = _subjectLevelFourPanelContent.childCount - 1; i >= 0; i--)
            {
                Transform child = _subjectLevelFourPanelContent.GetChild(i);
                UICourseToggleItem uiCourseToggleItem = child.GetComponent<UICourseToggleItem>();
                if (uiCourseToggleItem.Model.identifier == model.identifier)
                {
                    var toggle = uiCourseToggleItem.GetComponent<Toggle>();
                    toggle.isOn = true;
                }
            }
        }

        #endregion

        /// <summary>
        /// Rebuilds the version row and hides copies, since any copies shown belonged to the
        /// previous version list.
        /// </summary>
        public void SetPressDatas(List<BookTypeModel> datas, Action<BookTypeModel> selectModel)
        {
            ChapterCourseMgr.RemoveAllChild(_versionPanel);
            ChapterCourseMgr.RemoveAllChild(_copiespanel);

            _versiontitlePanel.gameObject.SetActive(true);
            _versionPanel.gameObject.SetActive(true);
            _copiespanelParent.gameObject.SetActive(false);

            // Each version pick is forwarded unchanged; clearing or refilling copies is left to
            // whoever handles selectModel, typically via SetCopiesDatas.
            _parentView.AddItems(datas, _versionPanel, _versionToggleGroup, UICourseTeachingMaterialView._spacing,
                (model) => { selectModel?.Invoke(model); });

            // Brings the version title into view after the row is built.
            StartCoroutine(_parentView.ScrollToChild(_parentView.scroolRect, _versiontitlePanel));
        }

        /// <summary>
        /// Selects a version by identifier among the items built by the latest SetPressDatas call.
        /// </summary>
        public void AutoSelectPress(BookTypeModel current)
        {
            for (int i = _versionPanel.childCount - 1; i >= 0; i--)
            {
                Transform child = _versionPanel.GetChild(i);
                UICourseToggleItem uiCourseToggleItem = child.GetComponent<UICourseToggleItem>();
                if (uiCourseToggleItem.Model.identifier == current.identifier)
                {
                    var toggle = uiCourseToggleItem.GetComponent<Toggle>();
                    toggle.isOn = true;
                }
            }
        }

        /// <summary>
        /// Fills the copies row and fits the outer panel's height to the content height, keeping
        /// its width, before scrolling to it.
        /// </summary>
        public void SetCopiesDatas(List<BookTypeModel> datas, Action<BookTypeModel> selectModel)
        {
            ChapterCourseMgr.RemoveAllChild(_copiespanel);
            _copiespanelParent.gameObject.SetActive(true);

            _parentView.AddItems(datas, _copiespanel, _copiesToggleGroup, UICourseTeachingMaterialView._spacing,
                (model) => { selectModel?.Invoke(model); });
            Vector2 originalSize = _copiespanelParent.sizeDelta;
            _copiespanelParent.sizeDelta = new Vector2(originalSize.x, _copiespanel.sizeDelta.y);
            StartCoroutine(_parentView.ScrollToChild(_parentView.scroolRect, _copiespanelParent));
        }

        /// <summary>
        /// Selects a copy by identifier among the items built by the latest SetCopiesDatas call;
        /// with no match nothing changes.
        /// </summary>
        public void AutoSelectCopies(BookTypeModel current)
        {
            for (int i = _copiespanel.childCount - 1; i >= 0; i--)
            {
                Transform child = _copiespanel.GetChild(i);
                UICourseToggleItem uiCourseToggleItem = child.GetComponent<UICourseToggleItem>();
                if (uiCourseToggleItem.Model.identifier == current.identifier)
                {
                    var toggle = uiCourseToggleItem.GetComponent<Toggle>();
                    toggle.isOn = true;
                }
            }
        }
    }
}
