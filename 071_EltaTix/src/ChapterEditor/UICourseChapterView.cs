/*
 * Drives a four-level textbook chapter picker. The top panel shows the current teaching material
 * (grade, subject, publisher, cover), and below it are four columns: chapter, section, sub section
 * and end section. Init builds the index-aligned lists and sprites, InitTeachmaterialInfoDatas
 * stores the control and fills the info panel, and InitChapterDatas fills the first column.
 * Selecting an item fetches its children from the control and fills the next column, or collapses
 * the view when there are none. The toolbar buttons let the user step back to an earlier column,
 * and each column's fill asks the control, through AutoChapterStep, to preselect an item using a
 * ShowAutoChapterStep method.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using System;
using PriviZo.ChapterSelection;
using EltaTix.ChapterEditor.Items;
using EltaTix.ResourcesCenterData;
using ND3DPPTCommon.Extension;
using ND3DPPTCommon;

namespace EltaTix.ChapterEditor
{
    public class UICourseChapterView : MonoBehaviour
    {
        #region ui path路径
        [TransformBind("panel/teachmaterialinfo/titlebg", typeof(RectTransform))]
        private RectTransform _titleBgPanel;
        [TransformBind("panel/teachmaterialinfo/titlebg/Text", typeof(Text))]
        private Text _titleText;

        //教材信息
        [TransformBind("panel/teachmaterialinfo/grade/Text", typeof(Text))]
        private Text _gradeText;
        [TransformBind("panel/teachmaterialinfo/subject/txt1", typeof(Text))]
        private Text _subjectText;
        [TransformBind("panel/teachmaterialinfo/subject/txt2", typeof(Text))]
        private Text _subjectText2;
        [TransformBind("panel/teachmaterialinfo/version/txt1", typeof(Text))]
        private Text _versionText;
        [TransformBind("panel/teachmaterialinfo/version/txt2", typeof(Text))]
        private Text _versionText2;
        [TransformBind("panel/teachmaterialinfo/cover/bg", typeof(RectTransform))]
        private RectTransform _iconBg;
        [TransformBind("panel/teachmaterialinfo/cover/bg/icon", typeof(RawImage))]
        private RawImage _iconImg;
        [TransformBind("panel/teachmaterialinfo/cover/def", typeof(RawImage))]
        private RawImage _iconDef;
        [TransformBind("panel/teachmaterialinfo/cover/def/Text", typeof(Text))]
        private Text _iconText;
        [TransformBind("panel/teachmaterialinfo/Button", typeof(Button))]
        private Button _gotoMaterialSelect;

        [TransformBind("panel/chapterlist/toppanel/GameObject/imagenode/img2-2", typeof(Image))]
        private Image _image22;
        [TransformBind("panel/chapterlist/toppanel/GameObject/imagenode/img3-3", typeof(Image))]
        private Image _image33;
        [TransformBind("panel/chapterlist/toppanel/GameObject/imagenode/img4-4", typeof(Image))]
        private Image _image44;
        [TransformBind("panel/chapterlist/toppanel/GameObject/imagenode/img5-5", typeof(Image))]
        private Image _image55;

        [TransformBind("panel/chapterlist/toppanel/Text", typeof(Text))]
        private Text _step2TitleText;

        [TransformBind("panel/chapterlist/toppanel/GameObject/icon1", typeof(Button))]
        private Button _chapteIcon1;
        [TransformBind("panel/chapterlist/toppanel/GameObject/icon1/textup", typeof(Text))]
        private Text _chapteIcon1TopText;
        [TransformBind("panel/chapterlist/toppanel/GameObject/icon2", typeof(Button))]
        private Button _chapteIcon2;
        [TransformBind("panel/chapterlist/toppanel/GameObject/icon2/textup", typeof(Text))]
        private Text _chapteIcon2TopText;
        [TransformBind("panel/chapterlist/toppanel/GameObject/icon3", typeof(Button))]
        private Button _chapteIcon3;
        [TransformBind("panel/chapterlist/toppanel/GameObject/icon3/textup", typeof(Text))]
        private Text _chapteIcon3TopText;
        [TransformBind("panel/chapterlist/toppanel/GameObject/icon4", typeof(Button))]
        private Button _chapteIcon4;
        [TransformBind("panel/chapterlist/toppanel/GameObject/icon4/textup", typeof(Text))]
        private Text _chapteIcon4TopText;

        [TransformBind("panel/chapterlist/bottompanel", typeof(RectTransform))]
        private RectTransform _bottomPanel;
        [TransformBind("panel/chapterlist/bottompanel", typeof(HorizontalLayoutGroup))]
        private HorizontalLayoutGroup _bottomPanelLayout;

        [TransformBind("panel/chapterlist/bottompanel/panel1", typeof(RectTransform))]
        private RectTransform _dataPanelChapter;
        [TransformBind("panel/chapterlist/bottompanel/panel1/Viewport/Content", typeof(RectTransform))]
        private RectTransform _dataPanelChapterContent;
        [TransformBind("panel/chapterlist/bottompanel/panel1", typeof(ToggleGroup))]
        private ToggleGroup _dataToggleGroupChapter;
        [TransformBind("panel/chapterlist/bottompanel/panel1", typeof(LayoutElement))]
        private LayoutElement _dataLayoutElementChapter;
        [TransformBind("panel/chapterlist/bottompanel/panel1", typeof(ScrollRect))]
        private ScrollRect _dataPanelChapterScrollRect;

        [TransformBind("panel/chapterlist/bottompanel/panel2", typeof(RectTransform))]
        private RectTransform _dataPanelSection;
        [TransformBind("panel/chapterlist/bottompanel/panel2/Viewport/Content", typeof(RectTransform))]
        private RectTransform _dataPanelSectionContent;
        [TransformBind("panel/chapterlist/bottompanel/panel2", typeof(ToggleGroup))]
        private ToggleGroup _dataToggleGroupSection;
        [TransformBind("panel/chapterlist/bottompanel/panel2", typeof(LayoutElement))]
        private LayoutElement _dataLayoutElementSection;
        [TransformBind("panel/chapterlist/bottompanel/panel2", typeof(ScrollRect))]
        private ScrollRect _dataPanelSectionScrollRect;

        [TransformBind("panel/chapterlist/bottompanel/panel3", typeof(RectTransform))]
        private RectTransform _dataPanelSubSection;
        [TransformBind("panel/chapterlist/bottompanel/panel3/Viewport/Content", typeof(RectTransform))]
        private RectTransform _dataPanelSubSectionContent;
        [TransformBind("panel/chapterlist/bottompanel/panel3", typeof(ToggleGroup))]
        private ToggleGroup _dataToggleGroupSubSection;
        [TransformBind("panel/chapterlist/bottompanel/panel3", typeof(LayoutElement))]
        private LayoutElement _dataLayoutElementSubSection;
        [TransformBind("panel/chapterlist/bottompanel/panel3", typeof(ScrollRect))]
        private ScrollRect _dataPanelSubSectionScrollRect;

        [TransformBind("panel/chapterlist/bottompanel/panel4", typeof(RectTransform))]
        private RectTransform _dataPanelEndSection;
        [TransformBind("panel/chapterlist/bottompanel/panel4/Viewport/Content", typeof(RectTransform))]
        private RectTransform _dataPanelEndSectionContent;
        [TransformBind("panel/chapterlist/bottompanel/panel4", typeof(ToggleGroup))]
        private ToggleGroup _dataToggleGroupEndSection;
        [TransformBind("panel/chapterlist/bottompanel/panel4", typeof(LayoutElement))]
        private LayoutElement _dataLayoutElementEndSection;

        [TransformBind("bottom/nextstep", typeof(Button))]
        private Button _goToNext;
        [TransformBind("bottom/nextstep/Text", typeof(Text))]
        private Text _goToNextText;
        #endregion

        /// <summary>
        /// Prefab loaded in Init and instantiated by SetDatas once for each chapter entry in every
        /// column.
        /// </summary>
        private GameObject _toggleItemSrc;

        /// <summary>
        /// Together with _panels, this list is indexed 0..3 by column (chapter, section, sub
        /// section, end section), and RestView reads both lists at the same index.
        /// </summary>
        private List<LayoutElement> _panelLayouts;

        private List<RectTransform> _panels;

        /// <summary>
        /// Mirrors _goToNext.interactable; the click listener checks this flag as well before
        /// starting the lesson.
        /// </summary>
        private bool _isSelect;

        /// <summary>
        /// The toolbar button, toggle group, title text and progress image at index i all belong to
        /// column i, so these lists must keep the order set in Init.
        /// </summary>
        private List<Button> _toolbarButtons;

        private List<ToggleGroup> _chapterDataToggleGroups;

        private List<Text> _chaptTitleTexts;

        private List<Image> _chapteProgress;

        /// <summary>
        /// _selected marks steps the user can go back to, _selectCur marks the first step not yet
        /// reached, and _selectUn marks later steps and a step just clicked.
        /// </summary>
        private Sprite _selected;

        private Sprite _selectUn;

        private Sprite _selectCur;

        /// <summary>
        /// Raised by the next-step button only while _isSelect is true.
        /// </summary>
        public Action PreparesLessonBegin { private get; set; }

        /// <summary>
        /// Receives the selected item at any depth, or null when the user goes back to the first
        /// column through the first toolbar button.
        /// </summary>
        public Action<ChapterInfo> OnChapterClick { private get; set; }

        public Action OnTeachingMaterialClick { get; set; }


        /// <summary>
        /// Set in InitTeachmaterialInfoDatas; every chapter-column method reads it, so that method
        /// must run before InitChapterDatas.
        /// </summary>
        private UICourseSelectControl _control;

        #region Init

        /// <summary>
        /// 初始化ui
        /// </summary>
        public void Init()
        {
            // The bound fields used below are never assigned elsewhere in this class, so this call
            // must come before any of them are read.
            UiBind.AutoSetField(this, transform);
            // 这两个title作为两种状态入口，常驻
            this._titleText.text = "第一步：<size=16><color=#ffdc73>教材信息</color></size>";
            this._step2TitleText.text = "第二步：<color=#7ecef4>章节信息</color>";
            // The three textures below become sprites pivoted at their centre, each covering the
            // full texture.
            _toggleItemSrc = LoadAssetsByAssetBundle.Instance.LoadAssetAndAutoUnload<GameObject>(ChapterCourseMgr.SpriteAbPath, "UIChapterNameItem.prefab", false);

            Texture2D selected = LoadAssetsByAssetBundle.Instance.LoadAssetAndAutoUnload<Texture2D>(ChapterCourseMgr.SpriteAbPath, "chapter_selected.png", false);
            this._selected = Sprite.Create(selected, new Rect(0, 0, selected.width, selected.height), new Vector2(0.5f, 0.5f));
            Texture2D selectedUn = LoadAssetsByAssetBundle.Instance.LoadAssetAndAutoUnload<Texture2D>(ChapterCourseMgr.SpriteAbPath, "chapter_selected-un.png", false);
            this._selectUn = Sprite.Create(selectedUn, new Rect(0, 0, selectedUn.width, selectedUn.height), new Vector2(0.5f, 0.5f));
            Texture2D selectedCur = LoadAssetsByAssetBundle.Instance.LoadAssetAndAutoUnload<Texture2D>(ChapterCourseMgr.SpriteAbPath, "chapter_selected-cur.png", false);
            this._selectCur = Sprite.Create(selectedCur, new Rect(0, 0, selectedCur.width, selectedCur.height), new Vector2(0.5f, 0.5f));
            // 初始化UI背景,控制可见/不可见
            _panelLayouts = new List<LayoutElement>() { _dataLayoutElementChapter, _dataLayoutElementSection, _dataLayoutElementSubSection, _dataLayoutElementEndSection };
            // RestView and CalculateFiexible index _panels and _panelLayouts together, so both
            // lists need the same column order.
            _panels = new List<RectTransform>() { _dataPanelChapter, _dataPanelSection, _dataPanelSubSection, _dataPanelEndSection };
            //初始化步骤数据
            _toolbarButtons = new List<Button>() { _chapteIcon1, _chapteIcon2, _chapteIcon3, _chapteIcon4 };
            _chapterDataToggleGroups = new List<ToggleGroup> { _dataToggleGroupChapter, _dataToggleGroupSection, _dataToggleGroupSubSection, _dataToggleGroupEndSection };
            _chaptTitleTexts = new List<Text> { _chapteIcon1TopText, _chapteIcon2TopText, _chapteIcon3TopText, _chapteIcon4TopText };
            _chapteProgress = new List<Image> { _image22, _image33, _image44, _image55 };
            // Starting state: all step titles visible, next step disabled and greyed, and every
            // progress image hidden.
            ResetTopText();
            ResetNextStepButton(false);
            ResetTopProgress();
            // 绑定UI事件
            _goToNext.onClick.AddListener(() =>
            {
                if (_isSelect)
                {
                    PreparesLessonBegin?.Invoke();
                }
            });
            // The handler checks interactable, so the two-second tip at the pointer appears only
            // when a press lands on the disabled button.
            UIEventListen.Get(_goToNext.gameObject).onDown = (data) =>
            {
                if (!_goToNext.interactable)
                {
                    DlgTip.ShowTip("未完成章节信息选择", 2f, data.position);
                }
            };
            _gotoMaterialSelect.onClick.AddListener(() =>
            {
                OnTeachingMaterialClick?.Invoke();
            });
        }

        private void ResetTopText()
        {
            foreach (var item in _chaptTitleTexts)
            {
                item.gameObject.SetActive(true);
            }
        }

        /// <summary>
        /// Keeps _isSelect, the button's interactable state and the label colour in step: white
        /// when enabled, grey (0.52, 0.56, 0.59) when disabled.
        /// </summary>
        private void ResetNextStepButton(bool select)
        {
            _isSelect = select;

            this._goToNext.interactable = _isSelect;
            if (select)
            {
                this._goToNextText.color = new Color(1, 1, 1);
            }
            else
            {
                this._goToNextText.color = new Color(0.52f, 0.56f, 0.59f);
            }
        }


        private void ResetTopProgress()
        {
            foreach (var item in _chapteProgress)
            {
                item.gameObject.SetActive(false);
            }
        }
        #endregion

        #region Teachinfomaterial
        /// <summary>
        /// Resets the toolbar to four unreachable steps, so step 1 gets _selectCur, the rest get
        /// _selectUn, and all titles are cleared.
        /// </summary>
        public void InitTeachmaterialInfoDatas(UICourseSelectControl control)
        {
            _control = control;
            ResetNextStepButton(false);
            ResetToolbarButtons(new List<bool>() { false, false, false, false }, true);
            // With no period name only the grade is shown; otherwise the label becomes "period
            // grade", joined by one space.
            if (string.IsNullOrEmpty(_control.GetCurrentSelectPeriodName))
            {
                this._gradeText.text = _control.GetCurrentSelectGradeName;
            }
            else
            {
                this._gradeText.text = string.Format("{0} {1}", _control.GetCurrentSelectPeriodName, _control.GetCurrentSelectGradeName);
            }
            var subs = _control.GetCurrentSelectSubjectName;
            // The subject and publisher getters are read at indexes 0 and 1, and each string is
            // passed through StrHelper.CutString with a limit of 7.
            _subjectText.text = StrHelper.CutString(subs[0], 7);
            var isEmpty = string.IsNullOrEmpty(subs[1]);
            _subjectText2.text = StrHelper.CutString(subs[1], 7);
            // The second line is hidden when its string is empty, and SetActive is called only
            // when the visible state actually has to change.
            if (_subjectText2.gameObject.activeSelf != !isEmpty)
                _subjectText2.gameObject.SetActive(!isEmpty);

            var sers = _control.GetCurrentSelectPublishing;
            _versionText.text = StrHelper.CutString(sers[0], 7);
            isEmpty = string.IsNullOrEmpty(sers[1]);
            _versionText2.text = StrHelper.CutString(sers[1], 7);
            if (_versionText2.gameObject.activeSelf != !isEmpty)
                _versionText2.gameObject.SetActive(!isEmpty);

            // The cover placeholder label uses the first publisher string without the 7-character
            // cut.
            _iconText.text = _control.GetCurrentSelectPublishing[0];
            // With no cover path, the default placeholder is shown; otherwise the cover background
            // is shown and the thumbnail texture is assigned whenever LoadThumbnail calls back.
            if (string.IsNullOrEmpty(_control.GetCurrentMaterialCovel()))
            {
                _iconDef.gameObject.SetActive(true);
                _iconBg.gameObject.SetActive(false);
            }
            else
            {
                _iconBg.gameObject.SetActive(true);
                _iconDef.gameObject.SetActive(false);
                ResourcesCenterDataMgr.Instance.LoadThumbnail(_control.GetCurrentMaterialCovel(), (t2D) =>
                {
                    this._iconImg.texture = t2D;
                });
            }

            _control.UpdateChapterRoadPath();
        }

        /// <summary>
        /// Rebuilds the step toolbar. For example, with {true, true, false, false} and haveNext
        /// true, buttons 0 and 1 become clickable with _selected and their progress images show,
        /// button 2 gets _selectCur, button 3 gets _selectUn, and titles 2 and 3 are cleared. With
        /// haveNext false, buttons 2 and 3 are hidden instead and their progress images are shown.
        /// interactables must hold at most four entries.
        /// </summary>
        private void ResetToolbarButtons(List<bool> interactables, bool haveNext)
        {
            bool isFisrtUn = false;
            for (int i = 0; i < interactables.Count; i++)
            {
                Button button = _toolbarButtons[i];
                bool interactable = interactables[i];
                button.interactable = interactable;
                _chapteProgress[i].gameObject.SetActive(interactable);

                if (interactable)
                {
                    // A for-loop variable is shared by all closures, so i is copied into temp to
                    // give each listener its own column index.
                    int temp = i;
                    button.image.sprite = _selected;
                    // Listeners are replaced rather than added, since this method runs again on
                    // every selection and would otherwise stack handlers.
                    button.onClick.RemoveAllListeners();
                    button.onClick.AddListener(() =>
                    {
                        button.interactable = false;
                        button.image.sprite = _selectUn;
                        ResetTopProgress();
                        // Index 0 always stays visible. For temp 2, newer becomes {true, true,
                        // true, false}, so columns 0 to 2 stay open.
                        var newer = new List<bool>() { true, false, false, false };
                        for (int ii = 0; ii <= temp; ii++)
                        {
                            newer[ii] = true;
                        }
                        RestView(newer);


                        // Clears the clicked column and every column after it: toggles off, titles
                        // emptied, sprites set to _selectUn. Earlier columns keep their selection.
                        for (int ii = temp; ii < _chapterDataToggleGroups.Count; ii++)
                        {
                            _chapterDataToggleGroups[ii].SetAllTogglesOff();
                            _chaptTitleTexts[ii].text = string.Empty;
                            _toolbarButtons[ii].image.sprite = _selectUn;
                        }
                        // Only a return to the first column rebuilds the toolbar, reports a null
                        // selection and disables the next step; deeper returns leave the toolbar
                        // and next-step state as they are.
                        if (temp == 0)
                        {
                            ResetToolbarButtons(newer, true);
                            OnChapterClick?.Invoke(null);
                            ResetNextStepButton(false);
                        }
                    });
                }
                else
                {
                    if (!isFisrtUn)
                    {
                        button.image.sprite = _selectCur;
                        isFisrtUn = true;
                    }
                    else
                    {
                        button.image.sprite = _selectUn;
                    }
                    if (haveNext)
                    {
                        _chapteProgress[i].gameObject.SetActive(false);
                        button.gameObject.SetActive(true);
                    }
                    else
                    {
                        _chapteProgress[i].gameObject.SetActive(true);
                        button.gameObject.SetActive(false);
                    }
                    _chaptTitleTexts[i].text = string.Empty;
                }
            }
        }
        #endregion

        #region chaper

        /// <summary>
        /// Calls RemoveAllChild on the first column's content before adding new items, and shows
        /// only that column. A null root list stops here, while an empty list simply adds no items.
        /// </summary>
        public void InitChapterDatas()
        {
            ChapterCourseMgr.RemoveAllChild(_dataPanelChapterContent);
            RestView(new List<bool> { true, false, false, false });
            if (_control.GetRootChapters == null)
            {
                return;
            }
            SetDatas(_control.GetRootChapters,
                _dataPanelChapterContent, _dataToggleGroupChapter, (model, item, isOn) =>
                {
                    // Toggle events also arrive when an item is switched off; only the switch-on
                    // event drives the cascade.
                    if (!isOn)
                        return;

                    // Any selection in the first column enables the next step, and deeper columns
                    // leave it enabled.
                    ResetNextStepButton(true);
                    List<ChapterInfo> bookChildren = _control.GetSelectChapterInfos(model.identifier);

                    var result = new List<bool> { true, false, false, false };
                    // haveNext is true only when children exist, so the next step shows as a
                    // button rather than a progress image.
                    ResetToolbarButtons(result, bookChildren.Count > 0);//课本

                    // When there are no children, the view collapses back to the first column;
                    // otherwise InitSectionDatas fills and opens column two.
                    if (bookChildren.Count <= 0)
                    {
                        RestView(result);
                        //没有单元，不允许选择那就完事了
                    }
                    else
                    {
                        InitSectionDatas(bookChildren);
                    }

                    //点击数据更新
                    _chaptTitleTexts[0].text = model.title;
                    OnChapterClick?.Invoke(model);
                    ScrollToClickItem(_dataPanelChapterScrollRect, item);
                });

            // Hands ShowAutoChapterStep1 to the control so it can preselect a first-column item.
            _control.AutoChapterStep(ShowAutoChapterStep1);
        }

        /// <summary>
        /// Only visible panels get a new width; hidden panels keep their previous sizeDelta until
        /// they are shown again.
        /// </summary>
        private void RestView(List<bool> showViews)
        {
            var layouts = CalculateFiexible(showViews);
            for (int k = showViews.Count - 1; k >= 0; k--)
            {
                _panelLayouts[k].gameObject.SetActive(showViews[k]);
                if (showViews[k])
                {
                    _panels[k].sizeDelta = new Vector2(layouts[k], _panels[k].sizeDelta.y);
                }
            }

        }

        /// <summary>
        /// Treats the visible columns as a prefix, which every caller in this class provides, since
        /// index 0 is always true. With n visible columns, the first n-1 get their layout's
        /// minWidth and the last visible one takes the rest. Example: a 1000-wide panel, left and
        /// right padding 10 each, spacing 5 and two visible columns gives count 1, width
        /// 1000-25=975, and margin 975 minus the minWidth of column 0. With a minWidth of 200 the
        /// result is {200, 775, 0, 0}.
        /// </summary>
        private List<float> CalculateFiexible(List<bool> showviews)
        {
            var found = showviews.FindAll(new Predicate<bool>(b => { if (b) return true; else return false; }));
            var count = found.Count - 1;//最后一个将是自动
            var width = _bottomPanel.sizeDelta.x;
            var padding = _bottomPanelLayout.padding.left + _bottomPanelLayout.padding.right + _bottomPanelLayout.spacing * count;
            width = width - padding;
            // The remaining space is computed from column 0's minWidth, while the fixed entries
            // use each column's own minWidth.
            var margin = width - count * _panelLayouts[0].minWidth;
            var newRects = new List<float>();
            for (int i = 0; i < showviews.Count; i++)
            {
                if (i < count)
                {
                    newRects.Add(_panelLayouts[i].minWidth);
                }
                else if (i == count)
                {
                    newRects.Add(margin);
                }
                else
                {
                    newRects.Add(0);
                }
            }
            return newRects;
        }
        /// <summary>
        /// Waits one frame, then calls RefreshSize on every UIChapterNameItem under the panel at
        /// index.
        /// </summary>
        IEnumerator RefreshItem(int index)
        {
            yield return null;
            var parent = _panels[index];
            var items = parent.GetComponentsInChildren<UIChapterNameItem>();
            foreach (var item in items)
            {
                item.RefreshSize();
            }

        }
        /// <summary>
        /// Creates one item per entry, in list order, and registers it with the column's toggle
        /// group and callback. An empty list adds nothing.
        /// </summary>
        private void SetDatas(List<ChapterInfo> datas, RectTransform parent, ToggleGroup group, Action<ChapterInfo, UIChapterNameItem, bool> callback)
        {
            foreach (ChapterInfo data in datas)
            {
                GameObject item1 = GameObject.Instantiate(_toggleItemSrc) as GameObject;
                if (item1 != null)
                {
                    var item = item1.AddComponent<UIChapterNameItem>();
                    item.InitData(data, group, callback);
                    var transI1 = item1.transform;
                    transI1.localRotation = Quaternion.identity;
                    transI1.localScale = Vector3.one;
                    // worldPositionStays is false, so the item takes the content's local space
                    // after its rotation and scale are reset.
                    transI1.SetParent(parent, false);
                }
            }
        }

        /// <summary>
        /// Moves the content so its y equals the item's distance from the top minus one item
        /// height. Example: an item at y -240 with height 60 sets the content y to 180.
        /// </summary>
        private void ScrollToClickItem(ScrollRect rect, UIChapterNameItem item)
        {
            var contracRt = rect.content;
            var rt = item.GetComponent<RectTransform>();
            var newValue = Mathf.Abs(rt.anchoredPosition.y) - rt.rect.height;
            var pos = contracRt.anchoredPosition;
            contracRt.anchoredPosition = new Vector2(pos.x, newValue);
        }

        #endregion

        #region section

        /// <summary>
        /// Same pattern as the first column, one level deeper: column two is rebuilt, and a
        /// selection cascades into InitSubSectionDatas or collapses to two columns.
        /// </summary>
        private void InitSectionDatas(List<ChapterInfo> rootChapters)
        {
            ChapterCourseMgr.RemoveAllChild(_dataPanelSectionContent);
            RestView(new List<bool> { true, true, false, false });
            SetDatas(rootChapters, this._dataPanelSectionContent, _dataToggleGroupSection, (model, item, isOn) =>
            {
                if (!isOn)
                    return;
                List<ChapterInfo> bookChildren = _control.GetSelectChapterInfos(model.identifier);


                // Columns 0 and 1 stay reachable, and the toolbar marks step 3 as current or shows
                // it as a progress image, depending on whether children exist.
                var result = new List<bool> { true, true, false, false };
                ResetToolbarButtons(result, bookChildren.Count > 0);//课本

                if (bookChildren.Count <= 0)
                {
                    RestView(result);
                    //没有单元，不允许选择那就完事了
                }
                else
                {
                    InitSubSectionDatas(bookChildren);
                }

                //点击数据更新
                _chaptTitleTexts[1].text = model.title;
                OnChapterClick?.Invoke(model);
                ScrollToClickItem(_dataPanelSectionScrollRect, item);
            });

            _control.AutoChapterStep(ShowAutoChapterStep2);
        }

        #endregion

        #region sub section

        /// <summary>
        /// Third column. Selecting an item with children opens the fourth column; without children
        /// the view collapses to three columns.
        /// </summary>
        private void InitSubSectionDatas(List<ChapterInfo> rootChapters)
        {
            ChapterCourseMgr.RemoveAllChild(_dataPanelSubSectionContent);
            RestView(new List<bool> { true, true, true, false });
            SetDatas(rootChapters, this._dataPanelSubSectionContent, _dataToggleGroupSubSection, (model, item, isOn) =>
            {
                if (!isOn)
                    return;
                List<ChapterInfo> bookChildren = _control.GetSelectChapterInfos(model.identifier);

                var result = new List<bool> { true, true, true, false };
                ResetToolbarButtons(result, bookChildren.Count > 0);//课本

                if (bookChildren.Count <= 0)
                {
                    RestView(result);
                    //没有单元，不允许选择那就完事了
                }
                else
                {
                    InitEndSectionDatas(bookChildren);
                }
                //点击数据更新
                _chaptTitleTexts[2].text = model.title;
                OnChapterClick?.Invoke(model);
                ScrollToClickItem(_dataPanelSubSectionScrollRect, item);
            });
            _control.AutoChapterStep(ShowAutoChapterStep3);
        }

        #endregion

        #region end section

        /// <summary>
        /// Last level. Its items have no child lookup or scroll call, and a selection marks all
        /// four steps reachable and leaves all four columns visible.
        /// </summary>
        void InitEndSectionDatas(List<ChapterInfo> rootChapters)
        {

            ChapterCourseMgr.RemoveAllChild(_dataPanelEndSectionContent);
            RestView(new List<bool> { true, true, true, true });
            SetDatas(rootChapters, this._dataPanelEndSectionContent, _dataToggleGroupEndSection, (model, item, isOn) =>
            {
                if (!isOn)
                    return;
                var result = new List<bool> { true, true, true, true };
                // With every entry true there is no unreachable step, so haveNext is never read
                // here.
                ResetToolbarButtons(result, false);//课本
                RestView(result);
                //点击数据更新
                _chaptTitleTexts[3].text = model.title;
                OnChapterClick?.Invoke(model);
            });
            _control.AutoChapterStep(ShowAutoChapterStep4);
        }
        #endregion

        #region 跳转至设置步骤
        /// <summary>
        /// Turns on the Toggle of every first-column item whose identifier matches info, the same
        /// Toggle a user click would set. Every child is expected to carry UIChapterNameItem, which
        /// holds for items created by SetDatas.
        /// </summary>
        public void ShowAutoChapterStep1(ChapterInfo info)
        {
            for (int i = _dataPanelChapterContent.childCount - 1; i >= 0; i--)
            {
                var child = _dataPanelChapterContent.GetChild(i);
                var item1 = child.GetComponent<UIChapterNameItem>();
                if (item1.Model.identifier == info.identifier)
                {
                    var toggle = item1.GetComponent<Toggle>();
                    toggle.isOn = true;
                }
            }
        }

        /// <summary>
        /// Same lookup against the section column.
        /// </summary>
        public void ShowAutoChapterStep2(ChapterInfo info)
        {
            for (int i = _dataPanelSectionContent.childCount - 1; i >= 0; i--)
            {
                var child = _dataPanelSectionContent.GetChild(i);
                var item1 = child.GetComponent<UIChapterNameItem>();
                if (item1.Model.identifier == info.identifier)
                {
                    var toggle = item1.GetComponent<Toggle>();
                    toggle.isOn = true;
                }
            }
        }
        /// <summary>
        /// Same lookup against the sub section column.
        /// </summary>
        public void ShowAutoChapterStep3(ChapterInfo info)
        {
            for (int i = _dataPanelSubSectionContent.childCount - 1; i >= 0; i--)
            {
                var child = _dataPanelSubSectionContent.GetChild(i);
                var item1 = child.GetComponent<UIChapterNameItem>();
                if (item1.Model.identifier == info.identifier)
                {
                    var toggle = item1.GetComponent<Toggle>();
                    toggle.isOn = true;
                }
            }
        }
        /// <summary>
        /// Same lookup against the end section column.
        /// </summary>
        public void ShowAutoChapterStep4(ChapterInfo info)
        {
            for (int i = _dataPanelEndSectionContent.childCount - 1; i >= 0; i--)
            {
                var child = _dataPanelEndSectionContent.GetChild(i);
                var item1 = child.GetComponent<UIChapterNameItem>();
                if (item1.Model.identifier == info.identifier)
                {
                    var toggle = item1.GetComponent<Toggle>();
                    toggle.isOn = true;
                }
            }
        }
        #endregion
    }
}
