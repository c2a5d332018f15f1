/*
 * Builds the text format bar from six sub-bars. OnInitialise loads each one from its own asset
 * bundle and parents it under this bar, then registers them all for horizontal adaptation. The
 * format set, word art and reset bars join a single HoriAdaptGroup directly. The text and
 * paragraph bars are instead collected by the common text bar, which joins the group with priority
 * level 1.
 */
using EltaTix.UI.ScreenAdapt;
using System.IO;
using UnityEngine;
using SylaTec;
using Autofac;
namespace EltaTix
{
    internal sealed class TextFormatMenuBar : MenuBarBase
    {
        private TextCommonMenuBar _textCommonMenuBar;
        private TextFormatSetMenuBar _textFormatSetMenuBar;
        private TextMenuBar _textMenuBar;
        private ParagraphMenuBar _paragraphMenuBar;
        private WordArtMenuBar _wordArtMenuBar;
        private ResetItemMenuBar _resetItemMenubar;


        protected override void OnInitialise()
        {
            base.OnInitialise();
            // SetParent appends each loaded sub-bar as the last child, so the call order here sets
            // their sibling order under this transform.
            _textFormatSetMenuBar = BindMenuBar<TextFormatSetMenuBar>(this.transform, Path.Combine(Application.streamingAssetsPath, SylaTec.PathConfig.menuBarAssetsDir + "textformatsetmenubar.ab"));
            _textCommonMenuBar = BindMenuBar<TextCommonMenuBar>(this.transform, Path.Combine(Application.streamingAssetsPath, SylaTec.PathConfig.menuBarAssetsDir + "textcommonpanel.ab"));
            _textMenuBar = BindMenuBar<TextMenuBar>(this.transform, Path.Combine(Application.streamingAssetsPath, SylaTec.PathConfig.menuBarAssetsDir + "textmenubar.ab"));
            _paragraphMenuBar = BindMenuBar<ParagraphMenuBar>(this.transform, Path.Combine(Application.streamingAssetsPath, SylaTec.PathConfig.menuBarAssetsDir + "textparagraphmenubar.ab"));
            // The paragraph bar is still loaded when its module item is inactive; it is only
            // hidden.
            _paragraphMenuBar?.gameObject.SetActive(ModuleUIManager.Instance.IsItemActive("TextFormatMenuBar_TextParagraph"));
            _wordArtMenuBar = BindMenuBar<WordArtMenuBar>(this.transform, Path.Combine(Application.streamingAssetsPath, SylaTec.PathConfig.menuBarAssetsDir + "textwordartmenubar.ab"));
            _resetItemMenubar = BindMenuBar<ResetItemMenuBar>(this.transform, Path.Combine(Application.streamingAssetsPath, SylaTec.PathConfig.menuBarAssetsDir + "resetitemmenubar.ab"));
            _resetItemMenubar.ShowSplit(false);
            // Runs after every load because it dereferences all six sub-bars, so each bundle is
            // expected to have loaded.
            RegeistHoriAdapt();
        }

        private T BindMenuBar<T>(Transform parent, string path) where T : MenuBarBase
        {
            T retScript = default(T);
            // When the bundle yields no object the result stays default, which leaves the caller's
            // field null.
            GameObject tmp = LoadABGameObject(path);
            if (tmp != null)
            {
                tmp.transform.SetParent(parent, false);
                retScript = tmp.AddComponent<T>();
            }
            return retScript;
        }
     
        private void RegeistHoriAdapt()
        {
            // Shared group that the common text bar and the directly registered bars join.
            var comps = transform.AddComponent<HoriAdaptGroup>();
            var com = _textCommonMenuBar.gameObject.AddComponent<HoriAdaptTextCommon>();
            com.container = _textCommonMenuBar;
            com.group = comps;
            com.priorityLevel = 1;
            com.Register();
            // The text and paragraph bars are handed to the common text bar instead of registering
            // with the group themselves.
            var com1 = _textMenuBar.transform.AddComponent<HoriAdaptDontDeal>();
            
            _textCommonMenuBar.CollectMenuBar(com1);
            var com2 = _paragraphMenuBar.transform.AddComponent<HoriAdaptDontDeal>();
            _textCommonMenuBar.CollectMenuBar(com2);

            var com3 = _textFormatSetMenuBar.transform.AddComponent<HoriAdaptDontDeal>();
            com3.group = comps;
            com3.Register();
            var com5 = _wordArtMenuBar.transform.AddComponent<HoriAdaptDontDeal>();
            com5.group = comps;
            com5.Register();   
            var com6 = _resetItemMenubar.transform.AddComponent<HoriAdaptDontDeal>();
            com6.group = comps;
            com6.Register();
        }
    }
}
