/*
 * Runs the apply-to-all and restore-default buttons of the transition editor. Apply writes one
 * transition effect to every page of the current file as a single undoable step. When the settings
 * bar is linked, it also writes that bar's sound effect path and switch time. The effect is the
 * one selected in the effect menu bar or, with no selection, the one matching the current page's
 * effect ID. The restore button is made non-interactive and hidden at initialisation. The undo
 * helpers take a snapshot before the change and one after, and register the step only when the
 * pair is valid.
 */
using SylaTec;
using PriviZo.Statistic;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using PriviZo.PPTPage;
using PriviZo.UndoRedo;
using GalroRo;
using EltaTix.UndoRedoOperations;

namespace EltaTix
{
    public sealed class SwitchApplyMenuBar : MenuBarBase
    {
        /// <summary>
        /// Linked from outside. Without it, the apply step has no effect and undo is not recorded.
        /// Without SwitchSettingsMenuBar, only the effect ID is written.
        /// </summary>
        public SwitchEffectMenuBar SwitchEffectMenu = null;
        public SwitchSettingsMenuBar SwitchSettingsMenuBar = null;

        private Button _applyBtn;
        private Text _textApply;
        private Button _restoreDefaultBtn;
        private Text _textRestore;

        protected override void OnInitialise()
        {
            base.OnInitialise();

            _applyBtn = transform.Find("ApplyToAllBtn").GetComponent<Button>();
            _applyBtn?.onClick.AddListener(OnApplyToAllClickEvent);
            _textApply = transform.Find("ApplyToAllBtn/Text").GetComponent<Text>();
            _restoreDefaultBtn = transform.Find("RestoreDefaultBtn").GetComponent<Button>();
            _restoreDefaultBtn?.onClick.AddListener(OnRestoreDefaultClickEvent);
            _textRestore = transform.Find("RestoreDefaultBtn/Text").GetComponent<Text>();
            // The restore button starts non-interactive with a dark grey label, and its object is
            // then deactivated.
            RefreshRestoreBtn(false);
            transform.Find("RestoreDefaultBtn")?.gameObject?.SetActive(false);
        }  

        protected override void SetLanguage()
        {
            base.SetLanguage();
            if (_applyBtn != null && _textApply !=null)
            {
                _textApply.text = MultiLanguageDef.SwitchMenuBar_ApplyToAllBtn;
                MouseHoverTip.AddMouseHoverTip(_applyBtn.gameObject, MultiLanguageDef.SwitchMenuBar_ApplyBtn, TextAnchor.MiddleRight, true);
            }
            if(_restoreDefaultBtn != null && _textRestore != null)
            {
                _textRestore.text = MultiLanguageDef.SwitchMenuBar_RestoreDefault;
                MouseHoverTip.AddMouseHoverTip(_restoreDefaultBtn.gameObject, MultiLanguageDef.SwitchMenuBar_RestoreBtn, TextAnchor.MiddleRight, true);
            }
        }

        /// <summary>
        /// 应用到所有页面
        /// </summary>
        private void OnApplyToAllClickEvent()
        {
            // With no selection, reapplies the current page's effect to every page.
            // SwitchEffectMenu is checked for null before it is dereferenced here.
            if (SwitchEffectMenu != null && SwitchEffectMenu.SelectItemData == null)
            {
                int pageEffectType = SwitchEffectMenu.GetCurrentEffectID();
                if (SwitchEffectMenu.TransitionManager.CurrTransitionDatas != null)
                {
                    // If several transitions share the current effect ID, only the first is
                    // applied.
                    var tempSelectItemData = SwitchEffectMenu.TransitionManager.CurrTransitionDatas.Where(x => x.EffectID == pageEffectType).ToList();
                    if (tempSelectItemData.Count > 0)
                    {
                        OnApplyAll(tempSelectItemData[0]);
                    }
                }
            }
            else
            {
                // Passes the selected data. When SwitchEffectMenu is null, this is null and
                // OnApplyAll does nothing.
                OnApplyAll(SwitchEffectMenu?.SelectItemData);
            }
            // The toast and the statistics event are sent whether or not any page changed.
            DlgToast.ShowToast(MultiLanguageDef.PageEffect_ApplyToAll);
            //发送统计事件
            PriviZo.Statistic.StatisticManager.Instance.StatisticEvent(StatisticEventImpl.Instance.statisticData[StatisticEventType.Switch_Effect_Apply_All]);
        }

        private void OnApplyAll(TransitionData data)
        {
            if (data != null)
            {
                // All pages are gathered first, so the same list is snapshotted before and after
                // the edit.
                int count = FileManager.Instance.CurrentFile.PageCount;
                List<PageInstance> pages = new List<PageInstance>();
                UndoRedoTransition tempUndoRedoTransition;
                for (int i = 0; i < count; i++)
                {
                    PageInstance page = FileManager.Instance.GetPage(FileManager.Instance.CurrentFile, i);
                    pages.Add(page);
                }
                tempUndoRedoTransition = OnStartChangeTransition(pages);
                for (int i = 0; i < count; i++)
                {
                    PageInstance page = pages[i];
                    page.pageData.EffectType = data.EffectID;
                    // Without a settings bar, only the effect ID changes. Each page keeps its own
                    // sound path and switch time.
                    if (this.SwitchSettingsMenuBar != null)
                    {
                        page.pageData.soundEffectPath = this.SwitchSettingsMenuBar.SoundEffectPath();
                        page.pageData.SwitchTime = this.SwitchSettingsMenuBar.CurrentPageTime;
                    }
                }
                OnEndChangeTransition(pages, tempUndoRedoTransition);
                // Refreshes the effect menu items after all pages change.
                SwitchEffectMenu?.RefreshTransitionItems();
            }
        }   

        /// <summary>
        /// 恢复默认
        /// </summary>
        private void OnRestoreDefaultClickEvent()
        {
        }

        /// <summary>
        /// 刷新应用按钮
        /// </summary>
        /// <param name="isRefresh"></param>
        public void RefreshApplyBtn(bool isRefresh)
        {
            if (_applyBtn != null)
            {
                _applyBtn.interactable = isRefresh;
            }
            if(_textApply != null)
            {
                // The label is white when enabled and dark grey when disabled, matching the button
                // state.
                _textApply.color = isRefresh ? new Color32(255, 255, 255, 255) : new Color32(71, 71, 71, 255);
            }
        }

        /// <summary>
        /// 刷新恢复按钮
        /// </summary>
        /// <param name="isRefresh"></param>
        public void RefreshRestoreBtn(bool isRefresh)
        {
            if (_restoreDefaultBtn != null)
            {
                _restoreDefaultBtn.interactable = isRefresh;
            }
            if (_textRestore !=null)
            {
                // Uses the same white or dark grey label colours as the apply button.
                _textRestore.color = isRefresh ? new Color32(255, 255, 255, 255) : new Color32(71, 71, 71, 255);
            }
        }
        private UndoRedoTransition OnStartChangeTransition(List<PageInstance> pages)
        {
            UndoRedoTransition undoRedoTransition = null;
            // Undo is recorded only when SwitchEffectMenu is set, because its refresh method is
            // attached to the undo callback.
            if (pages != null && SwitchEffectMenu!=null)
            {
                undoRedoTransition = new UndoRedoTransition();
                undoRedoTransition.StartRecord(pages);
                undoRedoTransition.onRedoUndo += SwitchEffectMenu.RefreshUndoRedoItem;
            }
            return undoRedoTransition;
        }
        private void OnEndChangeTransition(List<PageInstance> pages, UndoRedoTransition undoRedo)
        {
            if (undoRedo != null)
            {
                undoRedo.EndRecord(pages);
                // Only a valid before-and-after pair is added to the undo manager.
                if (undoRedo.IsVaild())
                {
                    UndoRedoManager.Instance.AddOperation(undoRedo);
                }
            }
        }
    }
}
