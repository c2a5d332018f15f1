/*
 * Menu bar that applies preset word-art styles to the 3D text currently being edited. OnInitialise
 * binds the buttons and hides a template item. The first RefreshPanel clones a fixed number of
 * WordArtItem slots from that template, and ShowPage fills them one page at a time from
 * WordArtConfig. Each refresh collects the edited texts from TextSelection, enables controls by
 * the supported functions, and reads the shared word-art tag to highlight the matching slot.
 * Hovering a slot previews a style without undo, leaving it restores the text, and clicking it
 * applies the style with an undo record. While enabled, text input, selection and form-cell events
 * each trigger a refresh.
 */
using Autofac;
using Autofac.Core;
using System;
using System.Collections.Generic;
using ND3DPPTCommon;
using GalroRo;
using EltaTix.UndoRedoOperations;
using SylaTec;
using PriviZo.DataProvider.BaseData;
using PriviZo.FlyingText3D;
using PriviZo.FlyingText3D.ItemText;
using PriviZo.Form.Drag;
using PriviZo.Form.Events;
using PriviZo.Statistic;
using PriviZo.UndoRedo;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace EltaTix
{
    internal sealed class WordArtMenuBar : MenuBarBase
    {
        /// <summary>
        /// Slots per page, and also the number of WordArtItem clones created. ShowPage's slot index
        /// j therefore runs from 0 to this value minus 1.
        /// </summary>
        const int WORD_ART_PAGE_ITEM_COUNT = 6;

        /// <summary>
        /// Zero-based page shown in the slots. It is reset to 0 on every enable and changed by one
        /// via the up and down buttons. ShowPage stores it without clamping; disabling those
        /// buttons at the first and last page keeps it in range.
        /// </summary>
        int _wordArtShowingPageIndex = 0;
        GameObject _wordArtItemPrefab = null;
        List<WordArtItem> _wordArtItems = new List<WordArtItem>();

        /// <summary>
        /// Text state recorded when a preview starts. Non-null means a preview is active, which
        /// On3DTextValueChanged uses to suppress refreshes. OnCancelPreview and OnDisable set it
        /// back to null.
        /// </summary>
        List<TextPreviewHelper.RecordInfo> _tempRecordInfo = null;

        RectTransform _wordArtContainerRT = null;

        Button _btnUp = null;
        Button _btnDown = null;
        Button _btnMore = null;

        Button _btnFillText = null;
        Button _btnFillTextMore = null;                        

        Button _btnFillOutline = null;
        Button _btnFillOutlineMore = null;                   

        Button _btnTextGB = null;

        protected override void OnInitialise()
        {
            base.OnInitialise();

            // OnMorePage uses this container's top-left corner to position the full word-art
            // dialog.
            _wordArtContainerRT = transform.FindDeepChildComponent<RectTransform>("Top/WordArt");

            _btnUp = BindButton("Top/WordArt/TurnPage/BtnUp", OnUpPage);
            _btnDown = BindButton("Top/WordArt/TurnPage/BtnDown", OnDownPage);
            _btnMore = BindButton("Top/WordArt/TurnPage/BtnMore", OnMorePage);

            _btnFillText = BindButton("Top/Fill/BtnFillText", OnFillText);
            _btnFillTextMore = BindButton("Top/Fill/BtnFillTextMore", OnFillTextMore);
            
            _btnFillOutline = BindButton("Top/Fill/BtnFillOutline", OnFillOutline);
            _btnFillOutlineMore = BindButton("Top/Fill/BtnFillOUtlineMore", OnFillOutlineMore);            

            _btnTextGB = BindButton("Top/BtnTextBG", OnTextBG);
            
            
            // The template stays inactive and serves only as the source for clones. Each clone is
            // parented beside it, under the same group.
            _wordArtItemPrefab = transform.FindDeepChild("Top/WordArt/Group/WordArtPrefab").gameObject;
            _wordArtItemPrefab.SetActive(false);
        }

        protected override void SetLanguage()
        {
            base.SetLanguage();
            // Tips are added only to the first three slots, and only once InitWordArt has created
            // them. Before the first refresh the list is empty and this block is skipped.
            if (_wordArtItems.Count >= 3)
            {
                MouseHoverTip.AddMouseHoverTip(_wordArtItems[0].gameObject, MultiLanguageDef.TIP_WordArtPrefab1);
                MouseHoverTip.AddMouseHoverTip(_wordArtItems[1].gameObject, MultiLanguageDef.TIP_WordArtPrefab2);
                MouseHoverTip.AddMouseHoverTip(_wordArtItems[2].gameObject, MultiLanguageDef.TIP_WordArtPrefab3);
            }
            MouseHoverTip.AddMouseHoverTip(_btnTextGB.gameObject, MultiLanguageDef.TIP_BtnTextBG);
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            Text3DInputUtility.Instance.AddEnterEditListener(OnEnterEditText);
            Text3DInputUtility.Instance.AddCaretPositionChangeListener(OnTextCaretPositionChange);
            Text3DInputUtility.Instance.AddSelectChangeListener(OnTextSelectChange);
            Text3DInputUtility.Instance.AddValueChangeListener(On3DTextValueChanged);
            FormEventManager.Instance.AddSelectCellChangeListener(OnFormSelectCellChange);
           
            // Clearing a text style triggers a refresh through this handler. OnDisable removes it
            // together with the input and form listeners.
            Text3DUtility.onClearTextStyle += RefreshPanel;
            // Each enable starts from the first page before the refresh below builds and shows it.
            _wordArtShowingPageIndex = 0;

            RefreshPanel();
        }

        protected override void OnDisable()
        {
            base.OnDisable();
            _tempRecordInfo = null;
            Text3DInputUtility.Instance.RemoveEnterEditListener(OnEnterEditText);
            Text3DInputUtility.Instance.RemoveCaretPositionChangeListener(OnTextCaretPositionChange);
            Text3DInputUtility.Instance.RemoveSelectChangeListener(OnTextSelectChange);
            Text3DInputUtility.Instance.RemoveValueChangeListener(On3DTextValueChanged);
            FormEventManager.Instance.RemoverSelectCellChangeListener(OnFormSelectCellChange);
           
            Text3DUtility.onClearTextStyle -= RefreshPanel;
        }

        protected override void RefreshPanel()
        {
            // While hidden, the refresh does nothing. OnEnable refreshes again, so the panel
            // catches up once shown.
            if (!gameObject.activeInHierarchy)
                return;

            base.RefreshPanel();
            // The slots must exist before InteractableAll and ShowPage index into _wordArtItems.
            InitWordArt();

            Dictionary<BaseInstance, List<ItemText>> editItemTexts = DependencyInjection.Container.Resolve<TextSelection>().CollectEditItemText();
            //没有编辑的文本
            if (editItemTexts.Count == 0)
            {
                // With nothing being edited, every control is disabled. Passing null resets the
                // current word-art type to None, so no slot is highlighted.
                InteractableAll(false);
                DealTextEffect(null);
            }
            else
            {
                // Otherwise controls follow the functions supported by all edited texts. The
                // current type comes from the rich tags the texts have in common.
                InteractableAll(Text3DUtility.GetMenuBarSupportFunc(editItemTexts));                
                DealTextEffect(Text3DUtility.GetMultiItemTextSameRichTag(editItemTexts));              
            }

            // ShowPage runs last because it reads CurrentTextSetting.WordArtType for highlighting.
            // It also overrides the up and down interactability set just above.
            ShowPage(_wordArtShowingPageIndex);

            // The hover tips are re-applied on every refresh.
            SetLanguage();
        }

        protected override void InteractableAll(bool interactable)
        {

            base.InteractableAll(interactable);

            Interactable(_btnUp, interactable);
            Interactable(_btnDown, interactable);
            Interactable(_btnMore, interactable);
            Interactable(_btnFillText, interactable);
            Interactable(_btnFillTextMore, interactable);
            Interactable(_btnFillOutline, interactable);
            Interactable(_btnFillOutlineMore, interactable);
            Interactable(_btnTextGB, interactable);

            for(int i =0; i < _wordArtItems.Count; ++i)
            {
                _wordArtItems[i].Interactable(interactable);
            }
        }

        /// <summary>
        /// One flag, word-art support, gates paging, more, fill, outline and every slot; the
        /// background button is gated separately. A null list disables everything, because
        /// SupportFunc returns false for null.
        /// </summary>
        void InteractableAll(List<TextMenuBarSupport> supports)
        {
            bool artTextFlag = SupportFunc(supports, TextMenuBarSupport.WordArt);
            Interactable(_btnUp, artTextFlag);
            Interactable(_btnDown, artTextFlag);
            Interactable(_btnMore, artTextFlag);            
            Interactable(_btnFillText, artTextFlag);
            Interactable(_btnFillTextMore, artTextFlag);            
            Interactable(_btnFillOutline, artTextFlag);
            Interactable(_btnFillOutlineMore, artTextFlag);

            Interactable(_btnTextGB, SupportFunc(supports, TextMenuBarSupport.Background));

            for (int i = 0; i < _wordArtItems.Count; ++i)
            {
                _wordArtItems[i].Interactable(artTextFlag);
            }
        }

        bool SupportFunc(List<TextMenuBarSupport> supports, TextMenuBarSupport func)
        {
            return supports != null && supports.Contains(func);
        }

        /// <summary>
        /// 选择的文本中是否有wordart,有才能启用选项
        /// </summary>
        /// <param name="richTagList"></param>
        void DealTextEffect(List<RichTagInfo> richTagList)
        {
            // Starting from None means a list without a word-art tag, or with an unparsable value,
            // leaves None. Only the first WordArtType tag counts, and the loop stops there even
            // when parsing fails. For example, a tagValue of "2" sets the type to (WordArtType)2.
            CurrentTextSetting.WordArtType = WordArtType.None;

            if (richTagList != null)
            {
                for (int i = 0; i < richTagList.Count; ++i)
                {
                    RichTagInfo tagInfo = richTagList[i];
                    if (tagInfo.tagType == RichTextTagType.WordArtType)
                    {
                        int wordArtType;
                        if (int.TryParse(tagInfo.tagValue, out wordArtType))
                        {
                            CurrentTextSetting.WordArtType = (WordArtType)wordArtType;
                        }
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// 分页显示艺术字
        /// </summary>
        void InitWordArt()
        {
            //先填满多个艺术字Item，然后通过Active活隐藏Item
            if (_wordArtItems.Count == 0)
            {
                // This runs only while the list is empty, so the slots are created once. No slots
                // are made while the config list is null. When they are made, exactly
                // WORD_ART_PAGE_ITEM_COUNT are created whatever the config size.
                List<WordArtJsonInfo> wordArts = WordArtConfig.wordArtConfigs;
                if (wordArts != null)
                {
                    List<WordArtJsonInfo> tempWordArts = WordArtConfig.wordArtConfigs;
                    for (int i = 0; i < WORD_ART_PAGE_ITEM_COUNT; ++i)
                    {
                        GameObject go = GameObject.Instantiate(_wordArtItemPrefab);
                        go.transform.SetParent(_wordArtItemPrefab.transform.parent, false);
                        go.SetActive(true);
                        WordArtItem item = go.AddComponent<WordArtItem>();

                        // Removing before adding guarantees a single subscription per event on
                        // each newly added component.
                        item.onClick.RemoveListener(OnSetWordArt);
                        item.onClick.AddListener(OnSetWordArt);

                        item.onPreview.RemoveListener(OnPreviewWordArt);
                        item.onPreview.AddListener(OnPreviewWordArt);

                        item.onCancelPreview.RemoveListener(OnCancelPreviewWordArt);
                        item.onCancelPreview.AddListener(OnCancelPreviewWordArt);

                        _wordArtItems.Add(item);
                    }

                }
            }
        }

        void OnSetWordArt(WordArtJsonInfo wordArtInfo)
        {
            // Restoring any active preview first means the undo record starts from the text as it
            // was before hovering, not from the previewed style.
            OnCancelPreview();

            StatisticManager.Instance.StatisticEventMap(StatisticEventImpl.Instance.GetEventId(StatisticEventType.TextMenu_ArtTextSet),
            new Dictionary<string, string>()
            {
                {"WordArtType", wordArtInfo.wordArtType.ToString() }
            });

            // Setting the type before applying gives an immediate value. The refresh at the end of
            // SetWordArt then re-derives it from the applied tags.
            CurrentTextSetting.WordArtType = wordArtInfo.wordArtType;

            ProfilerLog.StartRecord("文本-设置艺术字");
            SetWordArt(wordArtInfo, true);
            ProfilerLog.EndRecord();
        }

        void OnPreviewWordArt(WordArtJsonInfo wordArtInfo)
        {
            // The record is taken before the style is applied so OnCancelPreview can restore it,
            // and gizmos stay off until then. With recordChange false, no undo entry is made and
            // no refresh follows.
            _tempRecordInfo = TextPreviewHelper.RecordPreviewText();
            Text3DUtility.SetEnableGizmos(false);
            SetWordArt(wordArtInfo, false);
        }

        void OnCancelPreviewWordArt(WordArtJsonInfo wordArtInfo)
        {
            OnCancelPreview();

            // When the text input has focus, the same seven tag types that SetWordArt writes are
            // also removed from the input through RemoveInputRichTag.
            if (Text3DInputUtility.Instance.isFocus)
            {
                Text3DInputUtility.Instance.input.RemoveInputRichTag(RichTextTagType.Color);
                Text3DInputUtility.Instance.input.RemoveInputRichTag(RichTextTagType.FillType);
                Text3DInputUtility.Instance.input.RemoveInputRichTag(RichTextTagType.EdgeColor);
                Text3DInputUtility.Instance.input.RemoveInputRichTag(RichTextTagType.EdgeFillType);
                Text3DInputUtility.Instance.input.RemoveInputRichTag(RichTextTagType.WordArtGlyphType);
                Text3DInputUtility.Instance.input.RemoveInputRichTag(RichTextTagType.WordArtType);
                Text3DInputUtility.Instance.input.RemoveInputRichTag(RichTextTagType.Depth);
            }
        }

        void OnCancelPreview()
        {
            // Clearing the record after restoring ends the preview state that On3DTextValueChanged
            // checks, so value changes refresh the panel again.
            TextPreviewHelper.RestorePreviewText(_tempRecordInfo);
            _tempRecordInfo = null;
            Text3DUtility.SetEnableGizmos(true);
        }

        void SetWordArt(WordArtJsonInfo wordArtInfo, bool recordChange)
        {
            Dictionary<BaseInstance, List<ItemText>> editItemTexts = DependencyInjection.Container.Resolve<TextSelection>().CollectEditItemText();

            // The result is null when not recording; OnEndChangeTextProperty treats null as "no
            // undo and no refresh".
            UndoRedoItemTextModify undoRedo = OnStartChangeTextProperty(editItemTexts, recordChange);

            // Seven tags are written to every edited text. Colours are encoded by ColorTool, enum
            // fields are written as their integer value in decimal (an underlying value of 1
            // becomes "1"), and Depth is always "3".
            DependencyInjection.Container.Resolve<RichText>().RichEffect(editItemTexts, RichTextTagType.Color, ColorTool.EncodeColor(wordArtInfo.textColor));
            DependencyInjection.Container.Resolve<RichText>().RichEffect(editItemTexts, RichTextTagType.FillType, ((int)wordArtInfo.textFillType).ToString());

            DependencyInjection.Container.Resolve<RichText>().RichEffect(editItemTexts, RichTextTagType.EdgeColor, ColorTool.EncodeColor(wordArtInfo.edgeColor));
            DependencyInjection.Container.Resolve<RichText>().RichEffect(editItemTexts, RichTextTagType.EdgeFillType, ((int)wordArtInfo.edgeFillType).ToString());

            DependencyInjection.Container.Resolve<RichText>().RichEffect(editItemTexts, RichTextTagType.WordArtGlyphType, ((int)wordArtInfo.glyphType).ToString());

            DependencyInjection.Container.Resolve<RichText>().RichEffect(editItemTexts, RichTextTagType.WordArtType, ((int)wordArtInfo.wordArtType).ToString());

            DependencyInjection.Container.Resolve<RichText>().RichEffect(editItemTexts, RichTextTagType.Depth, "3");

            // This runs even without recording, so text containers and borders are updated after a
            // preview as well.
            OnEndChangeTextProperty(editItemTexts, undoRedo);
        }

        void ClearWordArt()
        {
            Dictionary<BaseInstance, List<ItemText>> editItemTexts = DependencyInjection.Container.Resolve<TextSelection>().CollectEditItemText();
            // Clearing is always recorded for undo. It resets the same seven tag types that
            // SetWordArt writes.
            UndoRedoItemTextModify undoRedo = OnStartChangeTextProperty(editItemTexts, true);

            DependencyInjection.Container.Resolve<RichText>().ResetRichEffect(editItemTexts, RichTextTagType.Color);
            DependencyInjection.Container.Resolve<RichText>().ResetRichEffect(editItemTexts, RichTextTagType.FillType);

            DependencyInjection.Container.Resolve<RichText>().ResetRichEffect(editItemTexts, RichTextTagType.EdgeColor);
            DependencyInjection.Container.Resolve<RichText>().ResetRichEffect(editItemTexts, RichTextTagType.EdgeFillType);

            DependencyInjection.Container.Resolve<RichText>().ResetRichEffect(editItemTexts, RichTextTagType.WordArtGlyphType);

            DependencyInjection.Container.Resolve<RichText>().ResetRichEffect(editItemTexts, RichTextTagType.WordArtType);
            DependencyInjection.Container.Resolve<RichText>().ResetRichEffect(editItemTexts, RichTextTagType.Depth);
            OnEndChangeTextProperty(editItemTexts, undoRedo);
        }

        void OnFillText()
        {
            DlgToast.ShowToast("文本填充功能还未支持");
        }

        void OnFillTextMore()
        {
            DlgToast.ShowToast("文本填充功能还未支持");
        }

        void OnFillOutline()
        {
            DlgToast.ShowToast("文本轮廓功能还未支持");
        }

        void OnFillOutlineMore()
        {
            DlgToast.ShowToast("文本轮廓功能还未支持");
        }

        private void OnTextBG()
        {
            // Acts as a toggle: it opens the background dialog if none exists, closes it if
            // visible, and shows it again if hidden.
            DlgBase dlg = UIManager.Instance.GetExistDlg<DlgTextBackground>();
            if (dlg == null)
            {
                UIManager.Instance.Open<DlgTextBackground>();
            }
            else
            {
                if (dlg.gameObject.activeSelf)
                {
                    UIManager.Instance.Close(dlg);
                }
                else
                {
                    UIManager.Instance.ShowDlg(dlg, true);
                }
            }
        }


        /// <summary>
        /// 修改文本之前调用
        /// 记录修改前的文本属性
        /// </summary>
        UndoRedoItemTextModify OnStartChangeTextProperty(Dictionary<BaseInstance, List<ItemText>> editItemTexts, bool recodeChange)
        {

            // Only a recorded change gets an undo object; otherwise null is returned.
            UndoRedoItemTextModify undoRedo = null;
            if (recodeChange)
            {
                undoRedo = new UndoRedoItemTextModify();
                undoRedo.StartRecord(editItemTexts);
            }
            return undoRedo;
        }

        /// <summary>
        /// 保存到编辑的文本属性
        /// 调整文本框的位置及大小
        /// </summary>
        void OnEndChangeTextProperty(Dictionary<BaseInstance, List<ItemText>> editItemTexts, UndoRedoItemTextModify undoRedo)
        {
            // The container and border update runs before EndRecord is taken.
            DependencyInjection.Container.Resolve<TextSelection>().UpdateItemTextConainterAndAutoAdjustBorder(editItemTexts);

            if (undoRedo != null)
            {
                undoRedo.EndRecord();
                // Only a valid record is pushed to the undo manager and followed by a page
                // snapshot. The refresh below runs whenever a record was started, whether valid or
                // not.
                if (undoRedo.IsVaild())
                {
                    UndoRedoManager.Instance.AddOperation(undoRedo);
                    if (FileManager.Instance.CurrentFile != null)
                        //当前页创建一张快照
                        SnapshotHelper.SnapshotPage(FileManager.Instance.CurrentFile.CurrentPage);
                }
                RefreshPanel();
            }
        }                                      

        void OnUpPage()
        {
            // No clamping happens here; ShowPage disables this button on the first page.
            ShowPage(_wordArtShowingPageIndex - 1);
        }

        void OnDownPage()
        {
            // No clamping happens here either; ShowPage disables this button on the last page.
            ShowPage(_wordArtShowingPageIndex + 1);
        }

        void OnMorePage()
        {
            // Unity fills the corners in the order bottom-left, top-left, top-right, bottom-right,
            // so index 1 is the container's top-left. It is converted to screen space with the UI
            // camera and passed with the current type for highlighting.
            Vector3[] corners = new Vector3[4];
            _wordArtContainerRT.GetWorldCorners(corners);
            Vector2 pos = RectTransformUtility.WorldToScreenPoint(CameraManager.UICamera, corners[1]);
            DlgWordArt dlg = UIManager.Instance.Open<DlgWordArt>();
            dlg.SetWordArtPanel(pos, CurrentTextSetting.WordArtType);
            // The dialog reports back through the two-argument OnSetWordArt overload below.
            dlg.onWordArtChange.AddListener(OnSetWordArt);
        }

        //DlgWordArt的回调
        void OnSetWordArt(DlgWordArt.State state, WordArtJsonInfo info)
        {
            // Preview records the text and applies a style without undo. Set restores, then
            // applies with undo. Both cancel states only restore, and Clear resets the tags with
            // undo.
            switch (state)
            {
                //预览
                case DlgWordArt.State.Preview:
                    OnPreviewWordArt(info);
                    break;

                //设置
                case DlgWordArt.State.Set:
                    OnSetWordArt(info);
                    break;

                //取消
                case DlgWordArt.State.Cancel:
                case DlgWordArt.State.CancelAndClosePanel:
                    OnCancelPreview();
                    break;

                //清除艺术字效果
                case DlgWordArt.State.Clear:
                    ClearWordArt();
                    break;
            }
        }

        void ShowPage(int pageIndex)
        {
            _wordArtShowingPageIndex = pageIndex;

            List<WordArtJsonInfo> wordArts = WordArtConfig.wordArtConfigs;

            // Ceiling division: 14 configs give 14/6 = 2 with a remainder of 2, so 3 pages.
            int pageCount = wordArts.Count / WORD_ART_PAGE_ITEM_COUNT;
            if (wordArts.Count % WORD_ART_PAGE_ITEM_COUNT > 0)
                ++pageCount;

            // Page 2 covers config indices 12 to 17. With 14 configs, slots 0 and 1 show entries
            // 12 and 13, and slots 2 to 5 are hidden.
            int showingStartIndex = pageIndex * WORD_ART_PAGE_ITEM_COUNT;
            int showingEndIndexNext = showingStartIndex + WORD_ART_PAGE_ITEM_COUNT;

            for (int i = showingStartIndex, j = 0; i < showingEndIndexNext; i++, j++)
            {
                if (i < wordArts.Count)
                {
                    _wordArtItems[j].SetItem(wordArts[i]);
                    _wordArtItems[j].gameObject.SetActive(true);
                    // A slot is highlighted when its type equals the current type set by
                    // DealTextEffect or OnSetWordArt.
                    _wordArtItems[j].HighLightItem(CurrentTextSetting.WordArtType == wordArts[i].wordArtType);
                }
                else
                {
                    _wordArtItems[j].gameObject.SetActive(false);
                }
            }

            // Both paging buttons are disabled when there is a single page or nothing is being
            // edited. Otherwise the first page enables only down, the last page enables only up,
            // and pages in between enable both.
            if (pageCount <= 1 || DependencyInjection.Container.Resolve<TextSelection>().CollectEditItemText().Count == 0)
            {
                Interactable(_btnUp, false);
                Interactable(_btnDown, false);
            }
            else if (pageIndex <= 0)
            {
                Interactable(_btnUp, false);
                Interactable(_btnDown, true);
            }
            else if (pageIndex + 1 >= pageCount)
            {
                Interactable(_btnUp, true);
                Interactable(_btnDown, false);
            }
            else
            {
                Interactable(_btnUp, true);
                Interactable(_btnDown, true);
            }
        }


        void OnEnterEditText()
        {
            RefreshPanel();
        }

        /// <summary>
        /// Like the enter-edit, selection and form-cell handlers, this ignores its arguments and
        /// refreshes the whole panel.
        /// </summary>
        void OnTextCaretPositionChange(int caretPosition)
        {
            RefreshPanel();
        }

        void OnTextSelectChange(int anchorPosition, int focusPosition)
        {
            RefreshPanel();
        }

        //因为点击工具栏按钮 3D文本会更新 点击工具条时 不刷新面板
        void On3DTextValueChanged(Transform textTrans, string text)
        {
            // Applying a preview changes the text and raises this event. Skipping the refresh
            // while _tempRecordInfo is set keeps the panel from rebuilding during a hover.
            if (_tempRecordInfo == null)
            {
                RefreshPanel();
            }
        }

        void OnFormSelectCellChange(FormItemDrag.SelectedItemCellData cellData)
        {
            // Changing the selected form cell can change which texts are being edited, so the
            // panel is rebuilt.
            RefreshPanel();
        }
    }
}
