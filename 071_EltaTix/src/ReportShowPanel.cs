/*
 * Builds the parse-report detail panel for the current file. It offers an effect tab listing
 * unsupported fonts and animations, and a tab listing other unsupported elements. Awake gets three
 * flags from ParseReportManager, localises the labels, and chooses the layout padding, the visible
 * tab and the title text from those flags. It then turns a toggle on, whose listener fills the
 * matching panel. Each scroll list is created and loaded the first time its panel is shown and
 * reused afterwards. ReplaceFont and ReplaceAnim write the user's choices from those rows back
 * into the text and animation data, and they do nothing for lists never created.
 */
using System.Collections.Generic;
using Autofac;
using GalroRo;
using EltaTix.UI;
using PriviZo.DataProvider.BaseData;
using PriviZo.FlyingText3D.ItemText;
using UnityEngine;
using UnityEngine.UI;
using SylaTec;
using MultiLanguage;
using System;


namespace EltaTix
{
    internal class ReportShowPanel : MonoBehaviour {

        private Transform _fontPanel;
        private Transform _animPanel;
        private Transform _morePanel;
        /// <summary>
        /// These stay null until ShowEffectPanel or ShowMorePanel first creates them. ReplaceFont
        /// and ReplaceAnim use a null list to mean nothing to apply.
        /// </summary>
        private CustomScrollList _fontScrollList;
        private CustomScrollList _animScrollList;
        private CustomScrollList _moreScrollList;
        /// <summary>
        /// The title-setting action chosen in Awake for the case that applies, then run again on
        /// each language change.
        /// </summary>
        private Action _langChangedAction;

        /// <summary>
        /// Only rows whose HasChange() is true are applied. Each such row's character infos get the
        /// new font family. Then all texts that used the old font are collected without duplicates
        /// and redrawn once after the loop. Example: if two changed rows both touch the same text,
        /// the collected list holds it once, so UpdateText runs once for it.
        /// </summary>
        public void ReplaceFont()
        {
            if(_fontScrollList == null)
            {
                return;
            }
            var updateList = new List<ItemText>();
            string curFileId = ((BaseData)FileManager.Instance.CurrentFile.fileData).Id;
            var itemList = _fontScrollList.GetAllItems<ParseResultFontScrollItemView>();
            if(itemList != null)
            {
                for (int i = 0; i < itemList.Count; i++)
                {
                    var item = itemList[i];
                    if(item.HasChange())
                    {
                        var sourceFont = item.GetOldFontName();
                        var replaceFont = item.GetNewFontName();
                        var charInfoList = item.GetCharInfo();
                        charInfoList.ForEach(x=>x.fontFamilyName = replaceFont);
                        var itemLists = ParseReportItemMgrBase<ParseReportFontItemMgr>.GetInstance(curFileId).GetUnsupportedItemText(sourceFont);
                        itemLists.ForEach(x=>
                        {
                            if(!updateList.Contains(x)) updateList.Add(x);
                        });
                    }
                }
            }
            // Texts are redrawn only after every row's font names have been set, so a text with
            // characters from several replaced fonts is rebuilt once with all of its changes.
            updateList.ForEach(x => x.UpdateText(false));
        }

        /// <summary>
        /// Unlike ReplaceFont, every row is written whether or not it changed. Each action's
        /// template id is set to the row's new animation value in string form.
        /// </summary>
        public void ReplaceAnim()
        {
            if(_animScrollList == null)
            {
                return;
            }
            var itemList = _animScrollList.GetAllItems<ParseResultAnimScrollItemView>();
            if(itemList != null)
            {
                for (int i = 0; i < itemList.Count; i++) {
                    var animItemDataArrs = itemList [i].GetActionDatas ();
                    var newAnimType = itemList [i].GetNewAnim();
                    var newAnimStr = newAnimType.ToString();
                    for (int j = 0; j < animItemDataArrs.Count; j++) {
                        animItemDataArrs[j].actionTemplateId = newAnimStr;
                    }
                }
            }
        }

        private void Awake() 
        {
            string curFileId = ((BaseData)FileManager.Instance.CurrentFile.fileData).Id;
            var reportManager = DependencyInjection.Container.Resolve<ParseReportManager>();
            bool hasUnsupportedFontItem;
            bool hasUnsupportedAnimItem;
            bool hasUnsupportedOtherItem;
            reportManager.GetParseResultData(curFileId, out hasUnsupportedFontItem, out hasUnsupportedAnimItem, out hasUnsupportedOtherItem);
            // The flags are out values copied into locals, and the toggle listeners below capture
            // them, so later clicks use the values from this moment.
            var title = transform.Find("Title").GetComponent<Text>();

            var togPanel = transform.Find("TogPanel");
            var effectTog = togPanel.Find("EffectTog").GetComponent<Toggle>();
            effectTog.transform.Find("Label").AddComponent<MultiLanguageHelper>().UpdateLanguageKey("ParseReport_ReplaceEffect");
            // Both toggles are set off before their listeners are added, so these assignments
            // trigger nothing. The isOn = true set further down is what first fires a listener and
            // fills a panel.
            effectTog.isOn = false;
            var norColorBlock = effectTog.colors;
            // ColorBlock is a struct, so this is a separate copy. Changing its colours to the
            // highlight colour leaves norColorBlock unchanged for the off state.
            var enableColorBlock = norColorBlock;
            enableColorBlock.pressedColor = enableColorBlock.highlightedColor = enableColorBlock.normalColor = new Color32(248, 184, 67, 255);
            effectTog.onValueChanged.AddListener((bool arg0) => {
                if(arg0)
                {
                    // Turning the toggle on refreshes panel visibility each time. The lists
                    // themselves load only once.
                    ShowEffectPanel(hasUnsupportedFontItem, hasUnsupportedAnimItem);
                }
                effectTog.colors = arg0 ? enableColorBlock : norColorBlock;
            });

            var otherTog = togPanel.Find("MoreTog").GetComponent<Toggle>();
            otherTog.transform.Find("Label").AddComponent<MultiLanguageHelper>().UpdateLanguageKey("ParseReport_MorePlan");
            otherTog.isOn = false;
            otherTog.onValueChanged.AddListener((bool arg0) => {
                if(arg0)
                { 
                    // The statistic is recorded each time the tab is turned on, including the
                    // automatic switch-on below.
                    ParseReportStatistic.ShowMoreReport();
                    ShowMorePanel();
                }
                otherTog.colors = arg0 ? enableColorBlock : norColorBlock;
            });

            var panelParent = transform.Find("Panel");
            //Font
            _fontPanel = panelParent.Find("FontPanel");
            _fontPanel.Find("Title").AddComponent<MultiLanguageHelper>()
                .UpdateLanguageKey("ParseReport_FontTip");
            var fontScrollTitlePanel = _fontPanel.Find("BG/TitlePanel");
            fontScrollTitlePanel.Find("Text").AddComponent<MultiLanguageHelper>()
                .UpdateLanguageKey("ParseReport_MissingFont");
            fontScrollTitlePanel.Find("Text (1)").AddComponent<MultiLanguageHelper>()
                .UpdateLanguageKey("ParseReport_ReplaceFont");
            //Anim
            _animPanel = panelParent.Find("AnimPanel");
            _animPanel.Find("Title").AddComponent<MultiLanguageHelper>()
                .UpdateLanguageKey("ParseReport_AnimTip");
            var animScrollTitlePanel = _animPanel.Find("BG/TitlePanel");
            animScrollTitlePanel.Find("Text").AddComponent<MultiLanguageHelper>()
                .UpdateLanguageKey("ParseReport_MissingAnim");
            animScrollTitlePanel.Find("Text (1)").AddComponent<MultiLanguageHelper>()
                .UpdateLanguageKey("ParseReport_ReplaceAnim");
            //Other
            _morePanel = panelParent.Find("MorePanel");
            var moreScrollTitlePanel = _morePanel.Find("BG/TitlePanel");
            moreScrollTitlePanel.Find("Text").AddComponent<MultiLanguageHelper>()
                .UpdateLanguageKey("ParseReport_Sign");
            moreScrollTitlePanel.Find("Text (1)").AddComponent<MultiLanguageHelper>()
                .UpdateLanguageKey("ParseReport_EleType");
            moreScrollTitlePanel.Find("Text (2)").AddComponent<MultiLanguageHelper>()
                .UpdateLanguageKey("ParseReport_ElePage");
            moreScrollTitlePanel.Find("Text (3)").AddComponent<MultiLanguageHelper>()
                .UpdateLanguageKey("ParseReport_EleOriAtt");
            moreScrollTitlePanel.Find("Text (4)").AddComponent<MultiLanguageHelper>()
                .UpdateLanguageKey("ParseReport_EleShowAtt");
            // Three layouts are possible. With both kinds present, the tab bar is shown and the
            // effect tab opens. With effect items only, the tab bar is hidden and the effect tab
            // opens. Otherwise, the tab bar is hidden and the other-elements tab opens. Each
            // padding value is multiplied by the screen scale ratio.
            bool hasEffect = hasUnsupportedFontItem || hasUnsupportedAnimItem;
            var contentFitter = this.GetComponent<VerticalLayoutGroup>();
            if(hasEffect && hasUnsupportedOtherItem)
            {
                contentFitter.padding.top = 66 * ScreenResolutionHelper.ScaleRatio;
                togPanel.gameObject.SetActive(true);
                // Setting this fires the listener registered above, which shows and loads the
                // effect panel.
                effectTog.isOn = true;
                _langChangedAction = () => {
                    switch (MultiLanguageManager.Instance.CurrentLanguageType)
                    {
                        case "SimplifiedChinese":
                            title.text = "提示：部分元素使用了某些当前不支持的属性或功能，已为您调整了呈现效果，您可以进行替换或查看";
                            break;
                        case "TraditionalChinese":
                            title.text = "提示：部分元素使用了某些當前不支持的内容或功能，已為您調整了呈現效果，您可以進行替換或查看";
                            break;
                        case "English":
                            title.text = "Notes: Some effects in the presentation are not available in Yanyi. You can check or change the substitutions here";
                        break;
                        default:
                            title.text = null;
                        break;
                    }
                };
            }
            else
            {
                // The title moves into the space of the hidden tab bar.
                title.transform.position = togPanel.position;
                togPanel.gameObject.SetActive(false);
                if(hasEffect){ contentFitter.padding.top = 32 * ScreenResolutionHelper.ScaleRatio;
                    effectTog.isOn = true;
                    _langChangedAction = () => {
                        switch (MultiLanguageManager.Instance.CurrentLanguageType)
                        {
                            case "SimplifiedChinese":
                                title.text = "提示：部分元素使用了某些当前不支持的属性或功能，已为您调整了呈现效果，您可以进行替换";
                                break;
                            case "TraditionalChinese":
                                title.text = "提示：部分元素使用了某些當前不支持的内容或功能，已為您調整了呈現效果，您可以進行替換";
                                break;
                            case "English":
                                title.text = "Notes: Some effects in the presentation are not available in Yanyi. You can change the substitutions here";
                            break;
                            default:
                                title.text = null;
                            break;
                        }
                    };   
                }
                else
                {
                    contentFitter.padding.top = 56 * ScreenResolutionHelper.ScaleRatio;
                    // This branch covers every case without font or animation items, including one
                    // with no other items either, and it opens the other-elements panel.
                    otherTog.isOn = true;
                    _langChangedAction = () => {
                        switch (MultiLanguageManager.Instance.CurrentLanguageType)
                        {
                            case "SimplifiedChinese":
                                title.text = "提示：部分元素使用了某些当前不支持的属性或功能，已为您调整了呈现效果，您可以进行查看";
                            break;
                            case "TraditionalChinese":
                                title.text = "提示：部分元素使用了某些當前不支持的内容或功能，已為您調整了呈現效果，您可以進行查看";
                            break;
                            case "English":
                                title.text = "Notes: Some effects in the presentation are not available in Yanyi. You can check the substitutions here";
                            break;

                            default:
                                title.text = null;
                            break;
                        }
                    };
                }
            }

            MultiLanguageManager.Instance.OnLanguageChanged += OnLanguageChanged;
            // Called once directly so the title is filled now instead of waiting for the first
            // language change.
            OnLanguageChanged(null, null);
        }

        private void OnDestroy() 
        {
            // This removes the handler added in Awake, so a destroyed panel is not called when the
            // language changes.
            MultiLanguageManager.Instance.OnLanguageChanged -= OnLanguageChanged;
        }

        private void OnLanguageChanged(object sender, EventArgs e)
        {
            _langChangedAction?.Invoke();
        }

        /// <summary>
        /// The other-elements panel is always hidden here. The font and animation panels show only
        /// when their flag is set, so a tab with only one kind shows one panel.
        /// </summary>
        private void ShowEffectPanel(bool hasUnsupportedFontItem, bool hasUnsupportedAnimItem)
        {
            _morePanel.gameObject.SetActive(false);
            _fontPanel.gameObject.SetActive(hasUnsupportedFontItem);
            _animPanel.gameObject.SetActive(hasUnsupportedAnimItem);
            if(hasUnsupportedFontItem)
            {
                // The list is created once. Coming back to the tab reuses it, so choices the user
                // made in its rows are kept for ReplaceFont.
                if(_fontScrollList == null)
                {
                    var scrollView = _fontPanel.Find("BG/Scroll View");
                    _fontScrollList = scrollView.gameObject.AddComponent<CustomScrollList>();
                    // The prefab row inside the scroll content is the template for each item. The
                    // font manager for the current file id supplies the rows.
                    _fontScrollList.SetItemPrefab(scrollView.Find("Viewport/Content/ItemPrefab"), null);
                    _fontScrollList.RegistItemView<ParseResultFontScrollItemView>();
                    string curFileId = ((BaseData)FileManager.Instance.CurrentFile.fileData).Id;
                    var itemLists = ParseReportItemMgrBase<ParseReportFontItemMgr>.GetInstance(curFileId).GetUnsupportedScrollItem();
                    _fontScrollList.LoadData<ParseResultFontItemData>(itemLists);
                }
            }
            if(hasUnsupportedAnimItem)
            {
                // This follows the same create-once pattern as the font list, using the animation
                // manager's unsupported items and the animation row view.
                if(_animScrollList == null)
                {
                    var scrollView = _animPanel.Find("BG/Scroll View");
                    _animScrollList = scrollView.gameObject.AddComponent<CustomScrollList>();
                    _animScrollList.SetItemPrefab(scrollView.Find("Viewport/Content/ItemPrefab"), null);
                    _animScrollList.RegistItemView<ParseResultAnimScrollItemView>();
                    string curFileId = ((BaseData)FileManager.Instance.CurrentFile.fileData).Id;
                    var itemLists = ParseReportItemMgrBase<ParseReportAnimItemMgr>.GetInstance(curFileId).GetUnsupportedScrollItem();
                    _animScrollList.LoadData<ParseResultAnimItemData>(itemLists);
                }
            }
        }

        /// <summary>
        /// Hides both effect panels, shows the other-elements panel, and loads its list from the
        /// other-items manager the first time only.
        /// </summary>
        private void ShowMorePanel()
        {
            _fontPanel.gameObject.SetActive(false);
            _animPanel.gameObject.SetActive(false);
            _morePanel.gameObject.SetActive(true);
            if(_moreScrollList == null)
            {
                var scrollView = _morePanel.Find("BG/Scroll View");
                _moreScrollList = scrollView.gameObject.AddComponent<CustomScrollList>();
                _moreScrollList.SetItemPrefab(scrollView.Find("Viewport/Content/ItemPrefab"), null);
                _moreScrollList.RegistItemView<ParseResultOtherScrollItemView>();
                string curFileId = ((BaseData)FileManager.Instance.CurrentFile.fileData).Id;
                var itemLists = ParseReportItemMgrBase<ParseReportOtherItemMgr>.GetInstance(curFileId).GetUnsupportedScrollItem();
                _moreScrollList.LoadData<ParseResultOtherItemData>(itemLists);
            }
        }
    }
}
