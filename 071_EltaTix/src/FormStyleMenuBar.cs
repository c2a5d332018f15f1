/*
 * Shows form style presets from a JSON config, eight to a page, and applies them to the form items
 * currently selected. Hovering a slot previews a style. The first preview in a run hides cell
 * masks and starts an undo record. Cancelling copies each recorded form's starting data back into
 * the live item, and clicking ends the record as one undo step. Enabling the bar and every cell
 * selection change rebuild the panel: the slots are created once, then the current page is filled
 * and highlighted. The "More" button opens a dialog wired to the same three handlers.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using GalroRo;
using SylaTec;
using PriviZo.DataProvider.BaseData;
using PriviZo.Form;
using PriviZo.Form.Drag;
using PriviZo.Form.Events;
using PriviZo.PPTPage;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.UI;

namespace EltaTix
{
    internal sealed class FormStyleMenuBar : MenuBarBase
    {
        private GameObject _styleItemPrefab = null;
        private FormOperation _formOperation = new FormOperation();
        /// <summary>
        /// Set by StartRecord on the first preview of a run. OnCancelPreviewFormStyle reads its
        /// StartRecordInfo to restore the forms, and OnSetFormStyle passes it to
        /// FormOperation.EndRecord.
        /// </summary>
        private EltaTix.UndoRedoOperations.UndoRedoItemFormModify _undoRedo = null;
        /// <summary>
        /// Stays true from the first preview until a commit or cancel, so a run of hover previews
        /// starts only one record.
        /// </summary>
        private bool _isPreview = false;

        private RectTransform _groupRT;
        /// <summary>
        /// Serves as both the number of slot objects created and the page size. ShowPage indexes
        /// _formStyleItems from 0 up to this value, so the two must stay equal.
        /// </summary>
        private const int PAGE_ITEM_COUNT = 8;
        /// <summary>
        /// Kept across refreshes so that RefreshPanel redraws the page that was showing.
        /// </summary>
        private int _showingPageIndex = 0;
        private Button _btnUp, _btnDown, _btnMore;
        private List<FormStyleItem> _formStyleItems = new List<FormStyleItem>();
        private List<FormStyle> _formStyleConfigs = new List<FormStyle>();

        protected override void OnInitialise()
        {
            base.OnInitialise();

            _btnUp = BindButton("Container/TurnPage/BtnUp", OnUpPage);
            _btnDown = BindButton("Container/TurnPage/BtnDown", OnDownPage);
            _btnMore = BindButton("Container/TurnPage/BtnMore", OnMorePage);
            _groupRT = transform.Find("Container/Group") as RectTransform;

            _styleItemPrefab = transform.Find("Container/Group/StylePrefab").gameObject;
            // The template stays hidden. InitFormStyle clones it as siblings under the same
            // parent.
            _styleItemPrefab.SetActive(false);

            // Is null when the file is missing, empty or fails to parse. ShowPage logs this and
            // draws nothing.
            _formStyleConfigs = this.ReadConfig<List<FormStyle>>("FormStyleConfig");
        }

        protected override void OnEnable()
        {
            base.OnEnable();

            // Added here and removed in OnDisable, so a hidden bar never refreshes on selection
            // changes.
            FormEventManager.Instance.AddSelectCellChangeListener(OnFormSelectCellChange);

            RefreshPanel();
        }

        protected override void SetLanguage()
        {
            base.SetLanguage();
            // The tip goes only on the first slot, and only once InitFormStyle has created the
            // slots.
            if (_formStyleItems.Count < 1) {
                return;
            }
            MouseHoverTip.AddMouseHoverTip(_formStyleItems[0].gameObject, MultiLanguageDef.TIP_StylePrefab1, TextAnchor.MiddleLeft, true);
        }

        protected override void OnDisable()
        {
            base.OnDisable();

            FormEventManager.Instance.RemoverSelectCellChangeListener(OnFormSelectCellChange);
        }


        protected override void RefreshPanel()
        {
            base.RefreshPanel();
            // Must run before ShowPage, which indexes into the slot list.
            InitFormStyle();

            ItemFormComp[] selectedForms = GetSelectedItems();
            InteractableAll(selectedForms != null && selectedForms.Length > 0);

            // Runs after InteractableAll, so the page-button state it sets replaces the blanket
            // setting.
            ShowPage(_showingPageIndex);

            SetLanguage();
        }

        protected override void InteractableAll(bool interactable)
        {
            base.InteractableAll(interactable);

            Interactable(_btnUp, interactable);
            Interactable(_btnDown, interactable);
            Interactable(_btnMore, interactable);

            for (int i = 0; i < _formStyleItems.Count; i++) {
                _formStyleItems[i].Interactable(interactable);
            }
        }

        private void InitFormStyle()
        {
            // Slots are created only on the first refresh, and later refreshes reuse them.
            if (_formStyleItems.Count == 0) {
                for (var i = 0; i < PAGE_ITEM_COUNT; i++) {
                    var formStyleItem = UnityEngine.Object.Instantiate(_styleItemPrefab);
                    // Passing false keeps the clone's local layout from the template rather than
                    // its world position.
                    formStyleItem.transform.SetParent(_styleItemPrefab.transform.parent, false);
                    formStyleItem.SetActive(true);

                    FormStyleItem item = formStyleItem.AddComponent<FormStyleItem>();
                    item.onClick.AddListener(OnSetFormStyle);
                    item.onPreview.AddListener(OnPreviewFormStyle);
                    item.onCancelPreview.AddListener(OnCancelPreviewFormStyle);
                    _formStyleItems.Add(item);
                }
            }
        }

        private void OnSetFormStyle(FormStyle style)
        {
            _isPreview = false;
            ShowCellHighlight(true);

            // Highlights the style shared by every selected form. If they differ, the result is
            // empty and no slot is highlighted.
            var styleId = GetFormStyle();
            _formStyleItems.ForEach(x => x.HighLight(styleId));

            FormOperation.EndRecord(_undoRedo);
        }

        void OnPreviewFormStyle(FormStyle style) {
            // Later previews in the same run only apply another style on top. Cancelling therefore
            // returns to the state before the first preview, not to the previous preview.
            if (!_isPreview) {
                _isPreview = true;
                ShowCellHighlight(false);
                StartRecord();
            }
            _formOperation.SetStyle(style);
        }

        void OnCancelPreviewFormStyle(FormStyle style) {
            _isPreview = false;
            ShowCellHighlight(true);
            // For each recorded form, a clone of its starting data is copied into the live item's
            // data. Cell text heights are then recomputed and the form is repositioned with its
            // upper-left corner fixed.
            if (_undoRedo != null && _undoRedo.StartRecordInfo.formItem != null) {
                for (int i = 0; i < _undoRedo.StartRecordInfo.formItem.Count; i++) {
                    // Cloning leaves the snapshot unchanged, so a later cancel in the same run can
                    // restore from it again.
                    var itemForm = _undoRedo.StartRecordInfo.formData[i].Clone() as ItemDataForm;
                    Tools.CopyField<ItemDataForm>(itemForm, _undoRedo.StartRecordInfo.formItem[i].itemDataForm);
                    FormDisplayManager.Instance.RefCellTextHeight(_undoRedo.StartRecordInfo.formItem[i]);
                    FormDisplayManager.Instance.ReCalcFormPosition(_undoRedo.StartRecordInfo.formItem[i], FormDisplayManager.eFixedFormCorner.eFixedUpperLeft, false, true);
                }
            }
        }

        void StartRecord()
        {
            // Only forms whose data has IsRealItem set are recorded.
            _undoRedo = FormOperation.StartRecord(GetSelectedItems().Where(x => x.itemDataForm.IsRealItem).ToList());
        }

        private void ShowCellHighlight(bool show)
        {
            // Masks are left alone while 3D text input has focus.
            if (Text3DInputUtility.Instance.isFocus) { return; }

            var models = GetSelectedItems();
            // Masks are toggled only when exactly one form is selected and it has more than one
            // selected cell.
            if (models != null && models.Length == 1)
            {
                var formItems = models[0].GetSelectedFormItemList();
                if (formItems != null && formItems.Count > 1)
                {
                    formItems.ForEach(x => x.SetItemMaskDisplay(show));
                }
            }
        }

        void OnUpPage()
        {
            // ShowPage does not clamp the index; only the page buttons' interactable state keeps
            // it in range.
            ShowPage(_showingPageIndex - 1);
        }

        void OnDownPage()
        {
            ShowPage(_showingPageIndex + 1);
        }

        void OnMorePage()
        {
            // GetWorldCorners fills bottom-left, top-left, top-right, bottom-right in that order,
            // so corners[1] is the group's top-left corner.
            var corners = new Vector3[4];
            _groupRT.GetWorldCorners(corners);
            var corner = RectTransformUtility.WorldToScreenPoint(CameraManager.UICamera, corners[1]);
            // Makes y relative to the top edge. For example, a screen height of 1080 and a corner
            // at y 1000 give -80.
            corner.y -= Screen.height;
            var dlg = UIManager.Instance.Open<DlgFormStyle>();
            if (dlg != null) {
                dlg.onPreview = OnPreviewFormStyle;
                dlg.onCancelPreview = OnCancelPreviewFormStyle;
                dlg.onSelect = OnSetFormStyle;
                dlg.Set(corner, _formStyleConfigs, GetFormStyle());
            }
        }

        private void ShowPage(int pageIndex)
        {
            if (_formStyleConfigs == null) {
                LogHelper.Log("Form style config is null.", LogHelper.LogType.Error);
                return;
            }

            _showingPageIndex = pageIndex;

            var curFormStyle = GetFormStyle();
            // Rounds up: 17 configs give 2 full pages plus 1 partial page, so 3 in total, while 16
            // give exactly 2.
            var totalPage = _formStyleConfigs.Count / PAGE_ITEM_COUNT;
            if (_formStyleConfigs.Count % PAGE_ITEM_COUNT > 0) {
                totalPage += 1;
            }

            // The end index is exclusive. Page 1 maps configs 8 to 15 onto slots 0 to 7, and slots
            // past the last config are hidden.
            int index = pageIndex * PAGE_ITEM_COUNT + PAGE_ITEM_COUNT;
            for (int i = pageIndex * PAGE_ITEM_COUNT, idx = 0; i < index; i++, idx++)
            {
                if (i < _formStyleConfigs.Count)
                {
                    _formStyleItems[idx].SetItem(_formStyleConfigs[i]);
                    _formStyleItems[idx].gameObject.SetActive(true);
                    _formStyleItems[idx].HighLight(curFormStyle);
                }
                else {
                    _formStyleItems[idx].gameObject.SetActive(false);
                }
            }

            var selectedFormItems = GetSelectedItems();
            // Page buttons are enabled only when there is more than one page and a form is
            // selected.
            if (totalPage > 1 && selectedFormItems != null && selectedFormItems.Length > 0)
            {
                // With 3 pages, page 0 disables Up, and page 2 disables Down because 2 + 1 >= 3.
                if (pageIndex <= 0)
                {
                    Interactable(_btnUp, false);
                    Interactable(_btnDown, true);
                }
                else if (pageIndex + 1 >= totalPage)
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
            else {
                Interactable(_btnUp, false);
                Interactable(_btnDown, false);
            }

        }

        private string GetFormStyle()
        {
            var showStyle = string.Empty;
            var selectedFormItems = GetSelectedItems();
            // Returns an empty id when nothing is selected.
            if (selectedFormItems == null || selectedFormItems.Length == 0) { return showStyle; }

            showStyle = selectedFormItems[0].Style.Id;
            // For styles A, A, B the third item differs, so the result becomes empty.
            for (int i = 1; i < selectedFormItems.Length; i++) {
                if (showStyle != selectedFormItems[i].Style.Id) {
                    showStyle = string.Empty;
                    break;
                }
            }
            return showStyle;
        }

        void OnFormSelectCellChange(FormItemDrag.SelectedItemCellData cellData)
        {
            RefreshPanel();
        }

        private T ReadConfig<T>(string fileName) where T : new()
        {
            // The file is read from ThirdPlugins/Form/<name>.ini under streaming assets and its
            // content is parsed as JSON.
            string strPath = Path.Combine(Application.streamingAssetsPath, string.Format("ThirdPlugins/Form/{0}.ini", fileName));

            if (PlatformUtility.IsWindows)
            {
                // Backslashes from Path.Combine are turned into forward slashes.
                strPath = strPath.Replace('\\', '/');
                if (!File.Exists(strPath))
                {
                    LogHelper.Log(string.Format("File:[{0}] not exist!!", strPath), LogHelper.LogType.Error);
                }
                else
                {
                    try
                    {
                        string strReadTxt = string.Empty;
                        using (StreamReader reader = new StreamReader(strPath))
                        {
                            strReadTxt = reader.ReadToEnd();
                            reader.Close();
                        }

                        // An empty file yields default(T), which is null for a list.
                        if (strReadTxt == string.Empty)
                        {
                            return default(T);
                        }

                        return JsonConvert.DeserializeObject<T>(strReadTxt);
                    }
                    catch (Exception ex)
                    {
                        // Read or parse errors are logged and fall through to default(T).
                        LogHelper.LogError(ex);
                    }
                }
            }
            else
            {
                // On other platforms the text is loaded through WWWUtility instead of the file
                // API.
                var strReadTxt = WWWUtility.LoadTextSync(strPath);
                if (!string.IsNullOrEmpty(strReadTxt))
                {
                    return JsonConvert.DeserializeObject<T>(strReadTxt);
                }
            }
            return default(T);
        }

        private ItemFormComp[] GetSelectedItems()
        {
            ItemFormComp[] res = null;
            // The selection comes from the ItemSelection resolved from the dependency container.
            var models = Autofac.ResolutionExtensions.Resolve<ItemSelection>(Autofac.DependencyInjection.Container).GetSelectedItems();
            if (models != null) {
                var formCompList = models.Where(x => x is ItemFormComp).ToArray();
                // Returns null, not an empty array, when no form is selected, so callers check
                // both null and Length.
                if (formCompList.Length > 0) {
                    res = new ItemFormComp[formCompList.Length];
                    for (int i = 0; i < formCompList.Length; i++) {
                        res[i] = formCompList[i] as ItemFormComp;
                    }
                }
            }
            return res;
        }
    }
}
