/*
 * Assembles the format toolbar by loading each sub-bar prefab from an asset bundle under streaming
 * assets, parenting it here and attaching its bar component. It then registers the bars with a
 * horizontal adaptation group. The text bar is bound only when its UI item is active, and the
 * paragraph bar only when both the text and paragraph items are active. BindMenuBar returns null
 * for a bundle that fails to load. RegeistHoriAdapt uses the text common, form style, form setting
 * and reset bars directly, so those four must load.
 */
using System.IO;
using SylaTec;
using UnityEngine;
using UnityEngine.UI;

namespace EltaTix
{
    sealed class FormFormatMenuBar : MenuBarBase
    {
        private TextCommonMenuBar _textCommonMenuBar;
        private TextMenuBar       _textMenubar;
        private ParagraphMenuBar  _paragraphMenuBar;
        private FormStyleMenuBar _formStyleMenuBar;
        private FormSettingMenuBar _formSettingMenuBar;
        private ResetItemMenuBar _resetItemMenuBar;

        protected override void OnInitialise()
        {
            base.OnInitialise();

            _textCommonMenuBar = this.BindMenuBar<TextCommonMenuBar>(
                transform, Path.Combine(Application.streamingAssetsPath, "ThirdPlugins/3DPPTEditor/textcommonpanel.ab"));

            // The paragraph check is nested inside this one, so turning off the text bar item also
            // drops the paragraph bar.
            if (ModuleUIManager.Instance.IsItemActive("FormFormatMenuBar_TextMenuBar"))
            {
                _textMenubar = this.BindMenuBar<TextMenuBar>(
                    transform, Path.Combine(Application.streamingAssetsPath, "ThirdPlugins/3DPPTEditor/textmenubar.ab"));

                if (ModuleUIManager.Instance.IsItemActive("FormFormatMenuBar_ParagraphMenuBar"))
                {
                    _paragraphMenuBar = this.BindMenuBar<ParagraphMenuBar>(
                        transform,
                        Path.Combine(Application.streamingAssetsPath,
                                     "ThirdPlugins/3DPPTEditor/textparagraphmenubar.ab"));
                }
            }
            _formStyleMenuBar = this.BindMenuBar<FormStyleMenuBar>(transform,
                                                                   Path.Combine(Application.streamingAssetsPath,
                                                                                "ThirdPlugins/3DPPTEditor/formstylemenubar.ab"));
            _formSettingMenuBar = this.BindMenuBar<FormSettingMenuBar>(transform,
                                                                   Path.Combine(Application.streamingAssetsPath,
                                                                                "ThirdPlugins/3DPPTEditor/formsettingmenubar.ab"));
            _resetItemMenuBar = this.BindMenuBar<ResetItemMenuBar>(transform,
                                                                   Path.Combine(Application.streamingAssetsPath,
                                                                                "ThirdPlugins/3DPPTEditor/resetitemmenubar.ab"));
            // Must run after every bar is bound; it skips the text and paragraph bars, which stay
            // null when their items are inactive.
            RegeistHoriAdapt();
        }

        /// <summary>
        /// Loads the prefab through the base class loader and attaches it with worldPositionStays
        /// false, so its local layout values are kept under the new parent. It then adds a fresh T
        /// component and returns null if nothing loaded.
        /// </summary>
        private T BindMenuBar<T>(Transform parent, string path) where T : MenuBarBase
        {
            T t = null;
            var menubarGo = LoadABGameObject(path);
            if (menubarGo != null)
            {
                menubarGo.transform.SetParent(parent, false);
                t = menubarGo.AddComponent<T>();
            }
            return t;
        }

        /// <summary>
        /// Creates one HoriAdaptGroup on this object and wires each bar to it. The text common bar
        /// gets priority 1 and the form style bar priority 2. The form setting bar gets a fixed
        /// width of 350 scaled by ScaleRatio, for example 525 at a ratio of 1.5. The reset bar
        /// registers with neither a priority nor a width.
        /// </summary>
        private void RegeistHoriAdapt()
        {
            var hag = transform.AddComponent<UI.ScreenAdapt.HoriAdaptGroup>();
            var htaTextCommon = _textCommonMenuBar.gameObject.AddComponent<UI.ScreenAdapt.HoriAdaptTextCommon>();
            htaTextCommon.container = _textCommonMenuBar;
            htaTextCommon.group = hag;
            htaTextCommon.priorityLevel = 1;
            htaTextCommon.Register();
            if (_textMenubar != null)
            {
                // The text and paragraph adapters are not given the group or registered. Instead
                // they are handed to the text common bar through CollectMenuBar.
                var htaTextMenuBar = _textMenubar.transform.AddComponent<UI.ScreenAdapt.HoriAdaptDontDeal>();
                _textCommonMenuBar.CollectMenuBar(htaTextMenuBar);
            }
            if (_paragraphMenuBar != null)
            {
                var htaParagraphMenuBar = _paragraphMenuBar.transform.AddComponent<UI.ScreenAdapt.HoriAdaptDontDeal>();
                _textCommonMenuBar.CollectMenuBar(htaParagraphMenuBar);
            }
            var htaFormStyleMenuBar = _formStyleMenuBar.transform.AddComponent<UI.ScreenAdapt.HoriAdaptFormStyleMenuBar>();
            htaFormStyleMenuBar.group = hag;
            htaFormStyleMenuBar.priorityLevel = 2;
            htaFormStyleMenuBar.Register();
            var htaFormSettingMenuBar = _formSettingMenuBar.transform.AddComponent<UI.ScreenAdapt.HoriAdaptDontDeal>();
            htaFormSettingMenuBar.group = hag;
            htaFormSettingMenuBar.fixedWidth = 350 * ScreenResolutionHelper.ScaleRatio;
            htaFormSettingMenuBar.Register();
            var htaResetItemMenuBar = _resetItemMenuBar.transform.AddComponent<UI.ScreenAdapt.HoriAdaptDontDeal>();
            htaResetItemMenuBar.group = hag;
            htaResetItemMenuBar.Register();
        }
    }
}
