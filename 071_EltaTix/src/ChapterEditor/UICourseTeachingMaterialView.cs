/*
 * Builds the teaching-material step of the chapter selector. It binds its UI parts, owns four
 * alternative content panels, and shows the one that matches the select control's group index (0
 * to 3). InitGradeDatas must run first, because it stores the control that the later methods read;
 * it fills the grade level and reselects any grade the control already reports. Callers then pass
 * subject, press, copies and copies-sub lists in turn, and each call hands the list to the active
 * panel and reselects the remembered entry. AddItems places toggle items in wrapping rows inside a
 * given parent, and the next-step button forwards to SelectNextStep.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using ND3DPPTCommon;
using ND3DPPTCommon.Extension;
using EltaTix.ChapterEditor.Items;
using EltaTix.ChapterEditor.TeachingMaterial;
using SylaTec;
using PriviZo.ChapterSelection;
using UnityEngine;
using UnityEngine.UI;

namespace EltaTix.ChapterEditor
{
    /// <summary>
    /// 教材视图 构建
    /// </summary>
    public class UICourseTeachingMaterialView : MonoBehaviour
    {
        /// <summary>
        /// 标题父视图
        /// </summary>
        [TransformBind("title", typeof(RectTransform))]
        private RectTransform _titlePanel;
        [TransformBind("title/text", typeof(Text))]
        private Text _titleStepText;

        /// <summary>
        /// 子视图的筛选过度面板
        /// </summary>
        [TransformBind("center", typeof(ScrollRect))]
        public ScrollRect scroolRect;

        /// <summary>
        /// Only InitGradeDatas sets this, and its group index decides which of the four panels
        /// every switch below addresses. The Init, Remove and Copies methods dereference it without
        /// a null check, so InitGradeDatas must have run first.
        /// </summary>
        private UICourseSelectControl _selectControl;
        /// <summary>
        /// 免登录
        /// </summary>
        [TransformBind("center/Viewport/ContentFree", typeof(RectTransform))]
        private RectTransform _ContentFree;
        /// <summary>
        /// Panel for group index 0, fetched or added on _ContentFree in Awake; its grade step is
        /// the only one that takes two level lists.
        /// </summary>
        private UITeachingFree _teachingFree;


        /// <summary>
        /// 高版本
        /// </summary>
        [TransformBind("center/Viewport/ContentSenior", typeof(RectTransform))]
        private RectTransform _ContentSenior;
        /// <summary>
        /// Panel for group index 1, fetched or added on _ContentSenior in Awake.
        /// </summary>
        private UITeachingSenior _teachingSenior;


        /// <summary>
        /// 可配置登录
        /// </summary>
        [TransformBind("center/Viewport/Contentkpro", typeof(RectTransform))]
        private RectTransform _ContentKpro;
        /// <summary>
        /// Panel for group index 2, the only one with the copies-sub level and the removal calls;
        /// Awake wires its step-2 and step-3 subject callbacks.
        /// </summary>
        private UITeachingKpro _teachingKpro;


        /// <summary>
        /// 接入配置登录
        /// </summary>
        [TransformBind("center/Viewport/Contentkother", typeof(RectTransform))]
        private RectTransform _ContentkOther;
        /// <summary>
        /// Panel for group index 3, with subject callbacks for steps 2 to 4 wired in Awake.
        /// </summary>
        private UITeachingOther _teachingOther;



        /// <summary>
        /// A click forwards to SelectNextStep. While the button is not interactable, a press shows
        /// a tip instead (see Awake).
        /// </summary>
        [TransformBind("bottom/nextstep", typeof(Button))]

        private Button _nextStep;
        [TransformBind("bottom/nextstep/Text", typeof(Text))]
        private Text _nextStepText;
        /// <summary>
        /// Item子视图
        /// </summary>
        private GameObject _toggleItemSrc;
        /// <summary>
        /// Width of the parent that AddItems is currently filling, used as the wrap limit.
        /// </summary>
        private float _totalWidth;
        /// <summary>
        /// Height the parent has reached during the current AddItems call; it starts at 10 and only
        /// increases.
        /// </summary>
        private float _totalHeight;

        /// <summary>
        /// Static and shared by every instance. AddItem uses it for the left margin after a wrap,
        /// the row gap, the gap between items and the bottom margin, whatever spacing was passed to
        /// AddItems.
        /// </summary>
        public static Vector2 _spacing = new Vector2(9, -7);
        private float _itemBeginPos = 9f;
        private int _lastGroupIndex = -1;


        /// <summary>
        /// Position where the next item goes; each AddItems call resets it and AddItem advances it.
        /// </summary>
        private float _offsetX = _spacing.x;
        private float _offsetY = _spacing.y;


        /// <summary>
        /// Only this class reads it, in the next-step click handler; a null value makes the click
        /// do nothing.
        /// </summary>
        public System.Action SelectNextStep { private get; set; }

        /// <summary>
        /// Latest subject picks reported by the active panel. Only Kpro (three levels) and Other
        /// (four levels) fill the later slots; Free and Senior leave them null.
        /// </summary>
        private BookTypeModel _currentClickSubject1;
        private BookTypeModel _currentClickSubject2;
        private BookTypeModel _currentClickSubject3;
        private BookTypeModel _currentClickSubject4;


        /// <summary>
        /// Field binding must come first, because every later line uses the bound fields. The two
        /// loading calls at the end return without effect while _selectControl is still unset.
        /// </summary>
        private void Awake()
        {
            UiBind.AutoSetField(this, transform);
            // The item prefab is loaded once here and cloned for each entry in AddItems.
            _toggleItemSrc = LoadAssetsByAssetBundle.Instance.LoadAssetAndAutoUnload<GameObject>(ChapterCourseMgr.SpriteAbPath, "UICourseNameItem.prefab");
            _titleStepText.text = "第一步：<color=#7ecef4>教材信息</color>";
            _nextStep.onClick.AddListener(() =>
            {
                SelectNextStep?.Invoke();
            });

            // A disabled Button ignores clicks, so the press is caught on pointer-down to show a
            // tip at the press position explaining why.
            UIEventListen.Get(_nextStep.gameObject).onDown = (UnityEngine.EventSystems.PointerEventData data) =>
            {
                if (_nextStep.interactable == false)
                {
                    DlgTip.ShowTip("未完成章节选择", 2f, data.position);
                }
                
            };

            // GetOrAddComponent reuses a panel component already on the content object or adds
            // one, so each content transform holds its own panel.
            _teachingFree = _ContentFree.GetOrAddComponent<UITeachingFree>();
            _teachingSenior = _ContentSenior.GetOrAddComponent<UITeachingSenior>();
            _teachingKpro = _ContentKpro.GetOrAddComponent<UITeachingKpro>();
            // The panels call these back with their lists, so this view can reselect deeper
            // subject levels from the control's remembered choice.
            _teachingKpro.KproAutoSelectSubjectStep2 = KproAutoSelectSubjectStep2;
            _teachingKpro.KproAutoSelectSubjectStep3 = KproAutoSelectSubjectStep3;


            _teachingOther = _ContentkOther.GetOrAddComponent<UITeachingOther>();
            _teachingOther.OtherAutoSelectSubjectStep2 = OtherAutoSelectSubjectStep2;
            _teachingOther.OtherAutoSelectSubjectStep3 = OtherAutoSelectSubjectStep3;
            _teachingOther.OtherAutoSelectSubjectStep4 = OtherAutoSelectSubjectStep4;

            ActiveSubjectLoading(false);
            ActivePublishingLoading(false);
        }

        /// <summary>
        /// Forwards the subject-loading indicator state to the panel for the current group. It does
        /// nothing before InitGradeDatas or for an index outside 0 to 3.
        /// </summary>
        public void ActiveSubjectLoading(bool active)
        {
            if (_selectControl == null) return;
            int index = _selectControl.GetGroupIndex();
            switch (index)
            {
                case 0:
                    _teachingFree.ActiveSubjectLoading(active);
                    break;
                case 1:
                    _teachingSenior.ActiveSubjectLoading(active);
                    break;
                case 2:
                    _teachingKpro.ActiveSubjectLoading(active);
                    break;
                case 3:
                    _teachingOther.ActiveSubjectLoading(active);
                    break;
            }
        }

        /// <summary>
        /// Same dispatch as ActiveSubjectLoading, for the publishing-loading indicator.
        /// </summary>
        public void ActivePublishingLoading(bool active)
        {
            if (_selectControl == null) return;
            int index = _selectControl.GetGroupIndex();
            switch (index)
            {
                case 0:
                    _teachingFree.ActivePublishingLoading(active);
                    break;
                case 1:
                    _teachingSenior.ActivePublishingLoading(active);
                    break;
                case 2:
                    _teachingKpro.ActivePublishingLoading(active);
                    break;
                case 3:
                    _teachingOther.ActivePublishingLoading(active);
                    break;
            }
        }

        /// <summary>
        /// Enables or disables the next-step button and greys its label when disabled. It returns
        /// early if the button field is not bound yet.
        /// </summary>
        public void UpdateNextStepButton(bool active)
        {
            if (_nextStep == null) return;
            _nextStep.interactable = active;
            if (active)
            {
                _nextStepText.color = new Color(1f, 1f, 1f);
            }
            else
            {
                _nextStepText.color = new Color(0.52f, 0.56f, 0.59f);
            }
        }




        /// <summary>
        /// Stores the control, clears its IsSetChapterFinish flag, hides all four panels, then
        /// shows only the panel for the group index and points the scroll view at that panel's
        /// content. The learning-period list needs two entries for group 0 and one for the others.
        /// After the panel gets its grade data, a grade that the control reports as already
        /// selected is reselected.
        /// </summary>
        public void InitGradeDatas(UICourseSelectControl control, Action<BookTypeModel> callback)
        {
            _selectControl = control;
            List<BookTypeModel> triggers = control.GetLearningPeriod();
            _selectControl.IsSetChapterFinish = false;
            _teachingFree.gameObject.SetActive(false);
            _teachingSenior.gameObject.SetActive(false);
            _teachingKpro.gameObject.SetActive(false);
            _teachingOther.gameObject.SetActive(false);
            // An index outside 0 to 3 leaves every panel hidden and the scroll content unchanged.
            switch (control.GetGroupIndex())
            {
                case 0:
                    // The scroll view scrolls only the active panel's content.
                    scroolRect.content = _ContentFree;
                    _teachingFree.gameObject.SetActive(true);
                    // Group 0 is the only case that passes two level lists, taken from the first
                    // two learning periods.
                    _teachingFree.SetDatas(this, 
                                           triggers[0].level_items, 
                                           triggers[1].level_items,
                                           (model) =>
                    {
                        callback?.Invoke(model);
                    });
                    BookTypeModel book = _selectControl.IsSelectedInFree(triggers[0].level_items, triggers[1].level_items);
                    if (book != null)
                    {
                        _teachingFree.AutoSelectGrade(book);
                    }
                    break;
                case 1:
                    scroolRect.content = _ContentSenior;

                    _teachingSenior.gameObject.SetActive(true);
                    _teachingSenior.SetDatas(this, triggers[0].level_items, (model) =>
                    {
                        callback?.Invoke(model);
                    });
                    BookTypeModel book1 = _selectControl.IsSelectedInSenior(triggers[0].level_items);
                    if (book1 != null)
                    {
                        _teachingSenior.AutoSelectGrade(book1);
                    }
                    break;
                case 2:
                    scroolRect.content = _ContentKpro;

                    _teachingKpro.gameObject.SetActive(true);
                    _teachingKpro.SetDatas(this, triggers[0].level_items, (model) =>
                    {
                        callback?.Invoke(model);
                    });
                    BookTypeModel book2 = _selectControl.IsSelectedInKpro(triggers[0].level_items);
                    if (book2 != null)
                    {
                        _teachingKpro.AutoSelectGrade(book2);
                    }
                    break;
                case 3:
                    scroolRect.content = _ContentkOther;

                    _teachingOther.gameObject.SetActive(true);
                    _teachingOther.SetDatas(this, triggers[0].level_items, (model) =>
                    {
                        callback?.Invoke(model);
                    });
                    // Reselection here uses IsSelectedInSenior, the same check as group 1.
                    BookTypeModel book3 = _selectControl.IsSelectedInSenior(triggers[0].level_items);
                    if (book3 != null)
                    {
                        _teachingOther.AutoSelectGrade(book3);
                    }
                    break;
            }
        }

        /// <summary>
        /// Lays out one toggle per entry inside parent, left to right, in rows that wrap. The
        /// spacing argument sets only the first item's position; wrapping and gaps use the static
        /// _spacing. Example with parent width 300, spacing (9,-7) and items 100 by 40: the first
        /// two items go to (9,-7) and (114,-7). The third needs 100, but only 300-219-9 = 72
        /// remains, so it wraps to (9,-54). The parent height then grows to 40+54+7 = 101.
        /// </summary>
        public void AddItems(List<BookTypeModel> datas,
                             RectTransform parent, 
                             ToggleGroup group,
                             Vector2 spacing, 
                             Action<BookTypeModel> callback)
        {
            // Layout state is reset on each call, so positions from a previous parent don't carry
            // over.
            _totalWidth = parent.sizeDelta.x;
            _totalHeight = 10f;
            _offsetX = spacing.x;
            _offsetY = spacing.y;

            // Each clone gets a fresh UICourseToggleItem tied to the same callback and toggle
            // group. An empty list adds nothing and leaves the parent size unchanged.
            foreach (var item in datas)
            {
                var itemSrc = GameObject.Instantiate(_toggleItemSrc);
                UICourseToggleItem component = itemSrc.AddComponent<UICourseToggleItem>();
                component.InitData(item, callback, group);
                AddItem(parent, component.Currnt(), component.CurrentSizeDelta());
            }
        }

        /// <summary>
        /// Places one item at the running offset. It first wraps to a new row if the item's width
        /// does not fit before the right margin, then grows the parent so the lowest row plus a
        /// bottom margin is covered.
        /// </summary>
        private void AddItem(RectTransform parent, RectTransform item, Vector2 itemSize)
        {
            // An item wider than the whole row still triggers the wrap, even when nothing has been
            // placed in the current row yet, so it starts a new row by itself.
            if (itemSize.x > _totalWidth - _offsetX - _spacing.x)
            {
                //换行
                _offsetX = _spacing.x;
                // Rows step down by the wrapping item's own height plus the gap, so with mixed
                // heights the step depends on the item that wraps.
                _offsetY -= itemSize.y + Mathf.Abs(_spacing.y);
            }
            // The required height is the item's bottom edge (|offsetY| plus item height) plus the
            // bottom margin; within a call, the height only grows.
            if (_totalHeight < itemSize.y + Mathf.Abs(_offsetY) + Mathf.Abs(_spacing.y))
            {
                _totalHeight = itemSize.y + Mathf.Abs(_offsetY) + Mathf.Abs(_spacing.y);
                parent.sizeDelta = new Vector2(parent.sizeDelta.x, _totalHeight);
                // 更新容器大小
            }
            var itemTransform = item.transform;
            // Scale and rotation are reset before parenting. SetParent with false keeps these
            // local values and the anchored position set just before it.
            itemTransform.localScale = Vector3.one;
            itemTransform.localRotation = Quaternion.identity;
            item.anchoredPosition = new Vector2(_offsetX, _offsetY);
            item.SetParent(parent, false);
            // The next item starts 4 units closer than _spacing.x, so with the default spacing the
            // visible gap is 5.
            _offsetX += itemSize.x + _spacing.x - 4;
        }

        /// <summary>
        /// Hands the subject list to the active panel and wraps its callback, so all four subject
        /// slots are stored here and reported together; Free and Senior report one level.
        /// Afterwards, the first-level subject the control reports is reselected. Deeper Kpro and
        /// Other levels are reselected by the step handlers below.
        /// </summary>
        public void InitSubjectDatas(List<BookTypeModel> datas, Action<BookTypeModel, BookTypeModel, BookTypeModel, BookTypeModel> callback)
        {
            switch (_selectControl.GetGroupIndex())
            {
                case 0:
                    _teachingFree.SetSubjectDatas(datas, (model) =>
                    {
                        _currentClickSubject1 = model;
                        callback?.Invoke(_currentClickSubject1, null, null, null);
                    });
                    BookTypeModel book = _selectControl.IsSelectedSubject(datas);
                    if (book != null)
                    {
                        _teachingFree.AutoSelectSubject(book);
                    }
                    break;
                case 1:
                    _teachingSenior.SetSubjectDatas(datas, (model) =>
                    {
                        _currentClickSubject1 = model;
                        callback?.Invoke(_currentClickSubject1, null, null, null);
                    });
                    BookTypeModel book1 = _selectControl.IsSelectedSubject(datas);
                    if (book1 != null)
                    {
                        _teachingSenior.AutoSelectSubject(book1);
                    }
                    break;
                case 2:
                    _teachingKpro.SetSubjectDatas(datas, (model1, model2, model3) =>
                    {
                        _currentClickSubject1 = model1;
                        _currentClickSubject2 = model2;
                        _currentClickSubject3 = model3;
                        callback?.Invoke(_currentClickSubject1, _currentClickSubject2, _currentClickSubject3, null);
                    });
                    BookTypeModel book2 = _selectControl.IsSelectedSubject(datas);
                    if (book2 != null)
                    {
                        _teachingKpro.AutoSelectSubject(book2);
                    }

                    break;
                case 3:
                    _teachingOther.SetSubjectDatas(datas, (model1, model2, model3, model4) =>
                    {
                        _currentClickSubject1 = model1;
                        _currentClickSubject2 = model2;
                        _currentClickSubject3 = model3;
                        _currentClickSubject4 = model4;
                        callback?.Invoke(_currentClickSubject1, _currentClickSubject2, _currentClickSubject3, _currentClickSubject4);
                    });
                    BookTypeModel book3 = _selectControl.IsSelectedSubject(datas);
                    if (book3 != null)
                    {
                        _teachingOther.AutoSelectSubject(book3);
                    }
                    break;
            }
        }

        /// <summary>
        /// Called by the Kpro panel with its second-level subject list. If the control returns a
        /// remembered second-level subject for that list, the panel selects it.
        /// </summary>
        private void KproAutoSelectSubjectStep2(List<BookTypeModel> datas)
        {
            var book = _selectControl.IsSelectSubjectStep2(datas);
            if (book != null)
            {
                _teachingKpro.AutoSelectSubject2(book);
            }
        }

        /// <summary>
        /// Third-level counterpart of the step-2 handler for the Kpro panel.
        /// </summary>
        private void KproAutoSelectSubjectStep3(List<BookTypeModel> datas)
        {
            var book = _selectControl.IsSelectSubejctStep3(datas);
            if (book != null)
            {
                _teachingKpro.AutoSelectSubject3(book);
            }
        }

        /// <summary>
        /// Same as the Kpro step-2 handler, for the Other panel's second level.
        /// </summary>
        private void OtherAutoSelectSubjectStep2(List<BookTypeModel> datas)
        {
            var book = _selectControl.IsSelectSubjectStep2(datas);
            if (book != null)
            {
                _teachingOther.AutoSelectSubject2(book);
            }
        }

        /// <summary>
        /// Third-level handler for the Other panel, using the same control lookup as Kpro step 3.
        /// </summary>
        private void OtherAutoSelectSubjectStep3(List<BookTypeModel> datas)
        {
            var book = _selectControl.IsSelectSubejctStep3(datas);
            if (book != null)
            {
                _teachingOther.AutoSelectSubject3(book);
            }
        }

        /// <summary>
        /// Fourth level, which only the Other panel has; it matches the fourth slot reported in
        /// InitSubjectDatas.
        /// </summary>
        private void OtherAutoSelectSubjectStep4(List<BookTypeModel> datas)
        {
            var book = _selectControl.IsSelectSubjectStep4(datas);
            if (book != null)
            {
                _teachingOther.AutoSelectSubject4(book);
            }
        }

        /// <summary>
        /// Fills the press level of the active panel and reselects the press the control reports.
        /// Unlike the subject step, the callback goes straight to the panel without wrapping.
        /// </summary>
        public void InitPressDatas(List<BookTypeModel> datas, Action<BookTypeModel> callback)
        {
            switch (_selectControl.GetGroupIndex())
            {
                case 0:
                    _teachingFree.SetPressDatas(datas, callback);
                    BookTypeModel book = _selectControl.IsSelectPress(datas);
                    if (book != null)
                    {
                        _teachingFree.AutoSelectPress(book);
                    }
                    break;
                case 1:
                    _teachingSenior.SetPressDatas(datas, callback);
                    BookTypeModel book1 = _selectControl.IsSelectPress(datas);
                    if (book1 != null)
                    {
                        _teachingSenior.AutoSelectPress(book1);
                    }
                    break;
                case 2:
                    _teachingKpro.SetPressDatas(datas, callback);
                    BookTypeModel book2 = _selectControl.IsSelectPress(datas);
                    if (book2 != null)
                    {
                        _teachingKpro.AutoSelectPress(book2);
                    }
                    break;
                case 3:
                    _teachingOther.SetPressDatas(datas, callback);
                    BookTypeModel book3 = _selectControl.IsSelectPress(datas);
                    if (book3 != null)
                    {
                        _teachingOther.AutoSelectPress(book3);
                    }
                    break;
            }
        }

        /// <summary>
        /// Same pattern for the copies level, which all four groups have.
        /// </summary>
        public void InitCopiesDatas(List<BookTypeModel> datas, Action<BookTypeModel> callback)
        {
            switch (_selectControl.GetGroupIndex())
            {
                case 0:
                    _teachingFree.SetCopiesDatas(datas, callback);
                    BookTypeModel book = _selectControl.IsSelectCopies(datas);
                    if (book != null)
                    {
                        _teachingFree.AutoSelectCopies(book);
                    }
                    break;
                case 1:
                    _teachingSenior.SetCopiesDatas(datas, callback);
                    BookTypeModel book1 = _selectControl.IsSelectCopies(datas);
                    if (book1 != null)
                    {
                        _teachingSenior.AutoSelectCopies(book1);
                    }
                    break;
                case 2:
                    _teachingKpro.SetCopiesDatas(datas, callback);
                    BookTypeModel book2 = _selectControl.IsSelectCopies(datas);
                    if (book2 != null)
                    {
                        _teachingKpro.AutoSelectCopies(book2);
                    }
                    break;
                case 3:
                    _teachingOther.SetCopiesDatas(datas, callback);
                    BookTypeModel book3 = _selectControl.IsSelectCopies(datas);
                    if (book3 != null)
                    {
                        _teachingOther.AutoSelectCopies(book3);
                    }
                    break;
            }
        }

        /// <summary>
        /// Clearing copies applies only to group 2; the other cases have empty bodies, so the call
        /// does nothing for them.
        /// </summary>
        public void RemoveCopies()
        {
            switch (_selectControl.GetGroupIndex())
            {
                case 0:
                    break;
                case 1:
                    break;
                case 2:
                    _teachingKpro.RemoveCopiesDatas();
                    break;
                case 3:
                    break;
            }
        }

        /// <summary>
        /// The copies-sub level exists only for group 2; for other groups, the data and callback
        /// are ignored.
        /// </summary>
        public void InitCopiesSubDatas(List<BookTypeModel> datas, Action<BookTypeModel> callback)
        {
            switch (_selectControl.GetGroupIndex())
            {
                case 0:
                    break;
                case 1:
                    break;
                case 2:
                    _teachingKpro.SetCopiesSubDatas(datas, callback);
                    BookTypeModel book2 = _selectControl.IsSelectCopiesSubs(datas);
                    if (book2 != null)
                    {
                        _teachingKpro.AutoSelectCopiesSub(book2);
                    }
                    break;
                case 3:
                    break;
            }
        }

        /// <summary>
        /// Counterpart of InitCopiesSubDatas; only group 2 has data to clear.
        /// </summary>
        public void RemoveCopiesSubs()
        {
            switch (_selectControl.GetGroupIndex())
            {
                case 0:
                    break;
                case 1:
                    break;
                case 2:
                    _teachingKpro.RemoveCopiesSubDatas();
                    break;
                case 3:
                    break;
            }
        }

        /// <summary>
        /// Coroutine to be run with StartCoroutine. It sets the content's y to the child's absolute
        /// anchored y minus the child's height. Example: a child at y = -300 with height 40 puts
        /// the content at y = 260.
        /// </summary>
        public IEnumerator ScrollToChild(ScrollRect scrollRect, RectTransform child)
        {
            // Yielding a plain value waits one frame, so positions assigned in the current frame
            // are applied before they are read.
            yield return 1;
            RectTransform content = scrollRect.content;
            // Abs drops the sign of the child's anchored y, which is negative for a child placed
            // below the top of the content.
            float childY = Mathf.Abs(child.anchoredPosition.y) - child.rect.height; 
            content.anchoredPosition = new Vector2(content.anchoredPosition.x, childY);
        }
    }
}
