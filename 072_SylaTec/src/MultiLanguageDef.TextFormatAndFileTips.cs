/*
 * Exposes localized interface text as static, read-only string properties on the partial
 * MultiLanguageDef class, each resolving one fixed key through
 * MultiLanguageManager.Instance.GetStringByID at the moment it is read. No value is cached: every
 * read repeats the lookup, so text fetched after the manager changes language reflects the new
 * language, while strings a caller already stored keep their old wording. The properties share no
 * state of their own; the manager singleton is their only common dependency, and no call order is
 * imposed beyond the manager being ready to answer. Most keys are spelled exactly like their
 * property names, but a few are not, so the key must always be read from the getter's literal
 * rather than inferred from the name.
 */
using UnityEngine;
using MultiLanguage;
using UnityEngine.Events;

namespace SylaTec
{
    public partial class MultiLanguageDef
    {
        /// <summary>
        /// Static with only a getter, so callers read it as MultiLanguageDef.STR_REMARK_TOGGLE
        /// without an instance and nothing can assign to it; the same holds for every property
        /// below.
        /// </summary>
        public static string STR_REMARK_TOGGLE
        {
            // The lookup runs on each read rather than once at startup, so the returned text
            // follows whichever language the manager has active at that instant.
            get { return MultiLanguageManager.Instance.GetStringByID("STR_REMARK_TOGGLE"); }
        }
        /// <summary>
        /// The EDULIST_ entries begin here; each passes a key spelled the same as its property, so
        /// renaming the property alone would leave the old key in the string literal.
        /// </summary>
        public static string EDULIST_INSERT_EBOOK
        {
            // A caller that copies this string into a label keeps the earlier wording after a
            // language switch; reading the property again is what picks up the new text.
            get { return MultiLanguageManager.Instance.GetStringByID("EDULIST_INSERT_EBOOK"); }
        }
        public static string EDULIST_INSERT_COURSEWARE
        {
            // Reading this property twice makes two separate GetStringByID calls; nothing is
            // memoised between reads, so a hot loop pays for the lookup every time.
            get { return MultiLanguageManager.Instance.GetStringByID("EDULIST_INSERT_COURSEWARE"); }
        }
        public static string EDULIST_INSERT_SCREENPREVIEW
        {
            get { return MultiLanguageManager.Instance.GetStringByID("EDULIST_INSERT_SCREENPREVIEW"); }
        }
        /// <summary>
        /// The two PPTMODEL keys, INSERTCURRENT and INSERTALL, are distinct entries, so their
        /// wording can be translated independently of each other.
        /// </summary>
        public static string EDULIST_PPTMODEL_INSERTCURRENT_TEXT
        {
            get { return MultiLanguageManager.Instance.GetStringByID("EDULIST_PPTMODEL_INSERTCURRENT_TEXT"); }
        }
        public static string EDULIST_PPTMODEL_INSERTALL_TEXT
        {
            get { return MultiLanguageManager.Instance.GetStringByID("EDULIST_PPTMODEL_INSERTALL_TEXT"); }
        }
        public static string EDULIST_QUIT_SCREENPREVIEW
        {
            get { return MultiLanguageManager.Instance.GetStringByID("EDULIST_QUIT_SCREENPREVIEW"); }
        }
        public static string EDULIST_INSERT_TEXT
        {
            get { return MultiLanguageManager.Instance.GetStringByID("EDULIST_INSERT_TEXT"); }
        }
        public static string EDULIST_DOWNLOAD_TEXT
        {
            get { return MultiLanguageManager.Instance.GetStringByID("EDULIST_DOWNLOAD_TEXT"); }
        }
        public static string EDULIST_OPEN
        {
            get { return MultiLanguageManager.Instance.GetStringByID("EDULIST_OPEN"); }
        }
        public static string EDULIST_IMPORT_ERROR
        {
            // Like every getter in this file, this returns whatever GetStringByID yields for the
            // key; no fallback text is supplied here if the entry is absent.
            get { return MultiLanguageManager.Instance.GetStringByID("EDULIST_IMPORT_ERROR"); }
        }
        public static string WEBPLAYER_LOADINGFRAMEFAILED
        {
            // The property name is all upper-case but the key passed is
            // WEBPLAYER_LoadingFrameFailed in mixed case; that literal spelling, not the
            // property's, is what reaches GetStringByID.
            get { return MultiLanguageManager.Instance.GetStringByID("WEBPLAYER_LoadingFrameFailed"); }
        }
        public static string WEBPLAYER_CRASHED
        {
            // Here the key matches the property name exactly, unlike the getter just above, so
            // this entry follows the usual name-equals-key pattern.
            get { return MultiLanguageManager.Instance.GetStringByID("WEBPLAYER_CRASHED"); }
        }
        public static string STR_INPUT_TIP
        {
            get { return MultiLanguageManager.Instance.GetStringByID("STR_INPUT_TIP"); }
        }
        /// <summary>
        /// The STR_DOWNLOADING_ and STR_DOWNLOADED_ keys below differ by only a few letters;
        /// checking the literal when adding a translation matters, because a slightly different key
        /// selects a different entry.
        /// </summary>
        public static string STR_DOWNLOADING_TOGGLE
        {
            get { return MultiLanguageManager.Instance.GetStringByID("STR_DOWNLOADING_TOGGLE"); }
        }
        public static string STR_DIWBLOADING_WAIT
        {
            // Property and key share this exact spelling, STR_DIWBLOADING_WAIT; changing one
            // without the other would make the getter ask for an entry the property name no longer
            // matches.
            get { return MultiLanguageManager.Instance.GetStringByID("STR_DIWBLOADING_WAIT"); }
        }
        public static string STR_DOWNLOADING_EMPTY_TIP
        {
            get { return MultiLanguageManager.Instance.GetStringByID("STR_DOWNLOADING_EMPTY_TIP"); }
        }

        /// <summary>
        /// The downloaded empty-list key is separate from the downloading one above, so each list
        /// can show its own message.
        /// </summary>
        public static string STR_DOWNLOADED_EMPTY_TIP
        {
            get { return MultiLanguageManager.Instance.GetStringByID("STR_DOWNLOADED_EMPTY_TIP"); }
        }
        public static string STR_DOWNLOADING_DELETE_TIP
        {
            get { return MultiLanguageManager.Instance.GetStringByID("STR_DOWNLOADING_DELETE_TIP"); }
        }

        public static string STR_DOWNLOADED_EDIETE_TIP
        {
            // The key literal carries the spelling EDIETE just as the property does; the table
            // lookup goes strictly by that literal.
            get { return MultiLanguageManager.Instance.GetStringByID("STR_DOWNLOADED_EDIETE_TIP"); }
        }

        /// <summary>
        /// The STR_PPT_ entries start here; most pass their own name as the key, but
        /// STR_PPT_OPEN_FAILED and STR_PPT_PARSE_FAILED further down use keys under a COMMON_
        /// prefix instead.
        /// </summary>
        public static string STR_PPT_SAVE_PATH_OPENED_TIP
        {
            get { return MultiLanguageManager.Instance.GetStringByID("STR_PPT_SAVE_PATH_OPENED_TIP"); }
        }

        public static string STR_PPT_NOT_SAVE_TIP
        {
            get { return MultiLanguageManager.Instance.GetStringByID("STR_PPT_NOT_SAVE_TIP"); }
        }

        public static string STR_UPDATE_PPT_NOT_SAVE_TIP
        {
            // STR_UPDATE_PPT_NOT_SAVE_TIP and STR_PPT_NOT_SAVE_TIP above are two keys, so the
            // not-saved prompt can be worded differently for the update case.
            get { return MultiLanguageManager.Instance.GetStringByID("STR_UPDATE_PPT_NOT_SAVE_TIP"); }
        }

        public static string STR_PPT_SAVE_SAME_FILE_TIP
        {
            get { return MultiLanguageManager.Instance.GetStringByID("STR_PPT_SAVE_SAME_FILE_TIP"); }
        }

        /// <summary>
        /// STR_PPT_SAVE_FAILED and STR_PPT_SAVE_FAILED_UNKNOWN below are two separate keys; even
        /// though one is a prefix of the other, each is passed whole to GetStringByID.
        /// </summary>
        public static string STR_PPT_SAVE_FAILED
        {
            get { return MultiLanguageManager.Instance.GetStringByID("STR_PPT_SAVE_FAILED"); }
        }
        public static string STR_PPT_SAVE_FAILED_UNKNOWN
        {
            get { return MultiLanguageManager.Instance.GetStringByID("STR_PPT_SAVE_FAILED_UNKNOWN"); }
        }

        public static string STR_PPT_OPEN_FAILED
        {
            // The key is COMMON_OPEN_FILE_FAIL rather than the property name, so this text is
            // whatever that COMMON_ entry holds, and editing that entry would change every reader
            // of the same key.
            get { return MultiLanguageManager.Instance.GetStringByID("COMMON_OPEN_FILE_FAIL"); }
        }
        public static string STR_PPT_PARSE_FAILED
        {
            // Likewise the key here is COMMON_PPT_PARSE_FAILED, not STR_PPT_PARSE_FAILED;
            // searching the string table for the property name would not find the entry this
            // getter uses.
            get { return MultiLanguageManager.Instance.GetStringByID("COMMON_PPT_PARSE_FAILED"); }
        }
        public static string STR_PPT_SAVE_BACKUP_FILE_TIP
        {
            // Back to the usual pattern: key and property name match again from here on.
            get { return MultiLanguageManager.Instance.GetStringByID("STR_PPT_SAVE_BACKUP_FILE_TIP"); }
        }
        public static string DOWNLOAD_OCCUPYING
        {
            // Unlike its neighbours this key has no STR_ prefix; the literal must match the table
            // with the prefix exactly as written, which here means none.
            get { return MultiLanguageManager.Instance.GetStringByID("DOWNLOAD_OCCUPYING"); }
        }
        /// <summary>
        /// From here the TEXT_ entries come in TITLE and CONTENT pairs for one feature each; the
        /// two members of a pair are independent lookups with their own keys, so a caller needing
        /// both makes two calls.
        /// </summary>
        public static string TEXT_TITLE_FONT_TYPE
        {
            get { return MultiLanguageManager.Instance.GetStringByID("TEXT_TITLE_FONT_TYPE"); }
        }
        public static string TEXT_CONTENT_FONT_TYPE
        {
            get { return MultiLanguageManager.Instance.GetStringByID("TEXT_CONTENT_FONT_TYPE"); }
        }
        /// <summary>
        /// The font-size pair follows the same rule: TEXT_TITLE_FONT_SIZE and
        /// TEXT_CONTENT_FONT_SIZE are distinct keys, each fetched on its own read.
        /// </summary>
        public static string TEXT_TITLE_FONT_SIZE
        {
            get { return MultiLanguageManager.Instance.GetStringByID("TEXT_TITLE_FONT_SIZE"); }
        }
        public static string TEXT_CONTENT_FONT_SIZE
        {
            get { return MultiLanguageManager.Instance.GetStringByID("TEXT_CONTENT_FONT_SIZE"); }
        }
        /// <summary>
        /// ADD and REDUCE each have a title and a content key, giving four separate lookups for the
        /// font-size step properties in this stretch.
        /// </summary>
        public static string TEXT_TITLE_ADD_FONT_SIZE
        {
            get { return MultiLanguageManager.Instance.GetStringByID("TEXT_TITLE_ADD_FONT_SIZE"); }
        }
        public static string TEXT_CONTENT_ADD_FONT_SIZE
        {
            get { return MultiLanguageManager.Instance.GetStringByID("TEXT_CONTENT_ADD_FONT_SIZE"); }
        }
        public static string TEXT_TITLE_REDUCE_FONT_SIZE
        {
            get { return MultiLanguageManager.Instance.GetStringByID("TEXT_TITLE_REDUCE_FONT_SIZE"); }
        }
        public static string TEXT_CONTENT_REDUCE_FONT_SIZE
        {
            get { return MultiLanguageManager.Instance.GetStringByID("TEXT_CONTENT_REDUCE_FONT_SIZE"); }
        }
        /// <summary>
        /// The clear-format pair sits between the size and style pairs; its keys follow the
        /// TEXT_TITLE_ and TEXT_CONTENT_ prefixes like the rest.
        /// </summary>
        public static string TEXT_TITLE_CLEAR_FORMAT
        {
            get { return MultiLanguageManager.Instance.GetStringByID("TEXT_TITLE_CLEAR_FORMAT"); }
        }
        public static string TEXT_CONTENT_CLEAR_FORMAT
        {
            get { return MultiLanguageManager.Instance.GetStringByID("TEXT_CONTENT_CLEAR_FORMAT"); }
        }
        /// <summary>
        /// Bold, italic, underline, strikeline and shadow each have a title and a content property,
        /// ten lookups in all for this run of style entries.
        /// </summary>
        public static string TEXT_TITLE_BOLD
        {
            get { return MultiLanguageManager.Instance.GetStringByID("TEXT_TITLE_BOLD"); }
        }

        public static string TEXT_CONTENT_BOLD
        {
            get { return MultiLanguageManager.Instance.GetStringByID("TEXT_CONTENT_BOLD"); }
        }
        public static string TEXT_TITLE_ITALIC
        {
            get { return MultiLanguageManager.Instance.GetStringByID("TEXT_TITLE_ITALIC"); }
        }
        public static string TEXT_CONTENT_ITALIC
        {
            get { return MultiLanguageManager.Instance.GetStringByID("TEXT_CONTENT_ITALIC"); }
        }
        public static string TEXT_TITLE_UNDERLINE
        {
            get { return MultiLanguageManager.Instance.GetStringByID("TEXT_TITLE_UNDERLINE"); }
        }
        public static string TEXT_CONTENT_UNDERLINE
        {
            get { return MultiLanguageManager.Instance.GetStringByID("TEXT_CONTENT_UNDERLINE"); }
        }
        public static string TEXT_TITLE_STRIKELINE
        {
            get { return MultiLanguageManager.Instance.GetStringByID("TEXT_TITLE_STRIKELINE"); }
        }
        public static string TEXT_CONTENT_STRIKELINE
        {
            get { return MultiLanguageManager.Instance.GetStringByID("TEXT_CONTENT_STRIKELINE"); }
        }
        public static string TEXT_TITLE_SHADOW
        {
            get { return MultiLanguageManager.Instance.GetStringByID("TEXT_TITLE_SHADOW"); }
        }

        public static string TEXT_CONTENT_SHADOW
        {
            get { return MultiLanguageManager.Instance.GetStringByID("TEXT_CONTENT_SHADOW"); }
        }
        /// <summary>
        /// The letter-spacing keys are separate from the line-spacing keys further down, so the two
        /// settings can carry different wording.
        /// </summary>
        public static string TEXT_TITLE_LETTER_SPACING
        {
            get { return MultiLanguageManager.Instance.GetStringByID("TEXT_TITLE_LETTER_SPACING"); }
        }
        public static string TEXT_CONTENT_LETTER_SPACING
        {
            get { return MultiLanguageManager.Instance.GetStringByID("TEXT_CONTENT_LETTER_SPACING"); }
        }
        public static string TEXT_TITLE_CHANGE_CASE
        {
            get { return MultiLanguageManager.Instance.GetStringByID("TEXT_TITLE_CHANGE_CASE"); }
        }
        public static string TEXT_CONTENT_CHANGE_CASE
        {
            get { return MultiLanguageManager.Instance.GetStringByID("TEXT_CONTENT_CHANGE_CASE"); }
        }
        /// <summary>
        /// The color pair is two entries like the others; the property returns only text, never a
        /// color value.
        /// </summary>
        public static string TEXT_TITLE_COLOR
        {
            get { return MultiLanguageManager.Instance.GetStringByID("TEXT_TITLE_COLOR"); }
        }
        public static string TEXT_CONTENT_COLOR
        {
            get { return MultiLanguageManager.Instance.GetStringByID("TEXT_CONTENT_COLOR"); }
        }
        public static string TEXT_TITLE_DIRECTION
        {
            get { return MultiLanguageManager.Instance.GetStringByID("TEXT_TITLE_DIRECTION"); }
        }
        public static string TEXT_CONTENT_DIRECTION
        {
            get { return MultiLanguageManager.Instance.GetStringByID("TEXT_CONTENT_DIRECTION"); }
        }
        /// <summary>
        /// The shape-filling pair follows the same title-then-content order as every TEXT_ pair in
        /// this file.
        /// </summary>
        public static string TEXT_TITLE_SHAPE_FILLING
        {
            get { return MultiLanguageManager.Instance.GetStringByID("TEXT_TITLE_SHAPE_FILLING"); }
        }
        public static string TEXT_CONTENT_SHAPE_FILLING
        {
            get { return MultiLanguageManager.Instance.GetStringByID("TEXT_CONTENT_SHAPE_FILLING"); }
        }
        /// <summary>
        /// The alignment properties run left, center, right, block and stretch, each with a title
        /// and a content key, so ten lookups cover the whole set.
        /// </summary>
        public static string TEXT_TITLE_LEFT_ALIGN
        {
            get { return MultiLanguageManager.Instance.GetStringByID("TEXT_TITLE_LEFT_ALIGN"); }
        }
        public static string TEXT_CONTENT_LEFT_ALIGN
        {
            get { return MultiLanguageManager.Instance.GetStringByID("TEXT_CONTENT_LEFT_ALIGN"); }
        }
        public static string TEXT_TITLE_CENTER_ALIGN
        {
            get { return MultiLanguageManager.Instance.GetStringByID("TEXT_TITLE_CENTER_ALIGN"); }
        }
        public static string TEXT_CONTENT_CENTER_ALIGN
        {
            get { return MultiLanguageManager.Instance.GetStringByID("TEXT_CONTENT_CENTER_ALIGN"); }
        }
        public static string TEXT_TITLE_RIGHT_ALIGN
        {
            get { return MultiLanguageManager.Instance.GetStringByID("TEXT_TITLE_RIGHT_ALIGN"); }
        }
        public static string TEXT_CONTENT_RIGHT_ALIGN
        {
            get { return MultiLanguageManager.Instance.GetStringByID("TEXT_CONTENT_RIGHT_ALIGN"); }
        }
        public static string TEXT_TITLE_BLOCK_ALIGN
        {
            get { return MultiLanguageManager.Instance.GetStringByID("TEXT_TITLE_BLOCK_ALIGN"); }
        }
        public static string TEXT_CONTENT_BLOCK_ALIGN
        {
            get { return MultiLanguageManager.Instance.GetStringByID("TEXT_CONTENT_BLOCK_ALIGN"); }
        }
        public static string TEXT_TITLE_STRETCH_ALIGN
        {
            get { return MultiLanguageManager.Instance.GetStringByID("TEXT_TITLE_STRETCH_ALIGN"); }
        }
        public static string TEXT_CONTENT_STRETCH_ALIGN
        {
            get { return MultiLanguageManager.Instance.GetStringByID("TEXT_CONTENT_STRETCH_ALIGN"); }
        }
        public static string TEXT_TITLE_LINE_SPACINT
        {
            // The key is spelled TEXT_TITLE_LINE_SPACINT exactly like the property; the content
            // key below uses the same spelling, and the table must contain those literals.
            get { return MultiLanguageManager.Instance.GetStringByID("TEXT_TITLE_LINE_SPACINT"); }
        }
        public static string TEXT_CONTENT_LINE_SPACINT
        {
            get { return MultiLanguageManager.Instance.GetStringByID("TEXT_CONTENT_LINE_SPACINT"); }
        }

        /// <summary>
        /// The PARAGRAPH_ properties repeat the title/content pairing under a different prefix; the
        /// prefix is part of each key and has to appear in the table too.
        /// </summary>
        public static string PARAGRAPH_TITLE_MARKS
        {
            get { return MultiLanguageManager.Instance.GetStringByID("PARAGRAPH_TITLE_MARKS"); }
        }
        public static string PARAGRAPH_CONTENT_MARKS
        {
            get { return MultiLanguageManager.Instance.GetStringByID("PARAGRAPH_CONTENT_MARKS"); }
        }

        public static string PARAGRAPH_TITLE_IDENTIFIER
        {
            get { return MultiLanguageManager.Instance.GetStringByID("PARAGRAPH_TITLE_IDENTIFIER"); }
        }
        public static string PARAGRAPH_CONTENT_IDENTIFIER
        {
            get { return MultiLanguageManager.Instance.GetStringByID("PARAGRAPH_CONTENT_IDENTIFIER"); }
        }

        /// <summary>
        /// Decrease and increase indent are four keys in total, a title and a content for each
        /// direction.
        /// </summary>
        public static string PARAGRAPH_TITLE_DECREASE_INDENT
        {
            get { return MultiLanguageManager.Instance.GetStringByID("PARAGRAPH_TITLE_DECREASE_INDENT"); }
        }
        public static string PARAGRAPH_CONTENT_DECREASE_INDENT
        {
            get { return MultiLanguageManager.Instance.GetStringByID("PARAGRAPH_CONTENT_DECREASE_INDENT"); }
        }

        public static string PARAGRAPH_TITLE_INCREASE_INDENT
        {
            get { return MultiLanguageManager.Instance.GetStringByID("PARAGRAPH_TITLE_INCREASE_INDENT"); }
        }
        public static string PARAGRAPH_CONTENT_INCREASE_INDENT
        {
            get { return MultiLanguageManager.Instance.GetStringByID("PARAGRAPH_CONTENT_INCREASE_INDENT"); }
        }

        public static string PARAGRAPH_TITLE_ROW_SPACEING
        {
            // The key ROW_SPACEING is passed exactly as written and is a different entry from the
            // TEXT_ line-spacing keys above.
            get { return MultiLanguageManager.Instance.GetStringByID("PARAGRAPH_TITLE_ROW_SPACEING"); }
        }
        public static string PARAGRAPH_CONTENT_ROW_SPACEING
        {
            get { return MultiLanguageManager.Instance.GetStringByID("PARAGRAPH_CONTENT_ROW_SPACEING"); }
        }
        public static string TEXT_TITLE_TEXTOUTLINE
        {
            // Outline and background below are two more title/content pairs, four keys together,
            // each fetched on its own.
            get { return MultiLanguageManager.Instance.GetStringByID("TEXT_TITLE_TEXTOUTLINE"); }
        }
        public static string TEXT_CONTENT_TEXTOUTLINE
        {
            get { return MultiLanguageManager.Instance.GetStringByID("TEXT_CONTENT_TEXTOUTLINE"); }
        }

        public static string TEXT_TITLE_TEXTBACKGROUND
        {
            get { return MultiLanguageManager.Instance.GetStringByID("TEXT_TITLE_TEXTBACKGROUND"); }
        }
        public static string TEXT_CONTENT_TEXTBACKGROUND
        {
            get { return MultiLanguageManager.Instance.GetStringByID("TEXT_CONTENT_TEXTBACKGROUND"); }
        }

        public static string TEXT_DEPTH_TITLE
        {
            // This pair puts TITLE and CONTENT after the feature word rather than before it,
            // unlike the TEXT_TITLE_ pattern above; the getter's literal decides the key
            // regardless of that ordering.
            get { return MultiLanguageManager.Instance.GetStringByID("TEXT_DEPTH_TITLE"); }
        }
        public static string TEXT_EDPTH_CONTENT
        {
            // The content key is spelled TEXT_EDPTH_CONTENT, matching its property rather than
            // TEXT_DEPTH_TITLE above, so the two entries are looked up under differently spelled
            // keys.
            get { return MultiLanguageManager.Instance.GetStringByID("TEXT_EDPTH_CONTENT"); }
        }

        /// <summary>
        /// The PAGE_THUMBNAIL_ group has four entries, theme, effect, delete and export card, each
        /// a single lookup with no title/content split.
        /// </summary>
        public static string PAGE_THUMBNAIL_CHANGE_THEME
        {
            get { return MultiLanguageManager.Instance.GetStringByID("PAGE_THUMBNAIL_CHANGE_THEME"); }
        }
        public static string PAGE_THUMBNAIL_CHANGE_EFFECT
        {
            get { return MultiLanguageManager.Instance.GetStringByID("PAGE_THUMBNAIL_CHANGE_EFFECT"); }
        }
        public static string PAGE_THUMBNAIL_DELETE
        {
            get { return MultiLanguageManager.Instance.GetStringByID("PAGE_THUMBNAIL_DELETE"); }
        }
        public static string PAGE_THUMBNAIL_EXPORTCARD
        {
            get { return MultiLanguageManager.Instance.GetStringByID("PAGE_THUMBNAIL_EXPORTCARD"); }
        }
        /// <summary>
        /// The EDIT_SCENE_ group holds eight entries, from applying a scene through the loading
        /// message, all passing their property names as keys.
        /// </summary>
        public static string EDIT_SCENE_APPLY_SCENE
        {
            get { return MultiLanguageManager.Instance.GetStringByID("EDIT_SCENE_APPLY_SCENE"); }
        }
        public static string EDIT_SCENE_NETWORK_NOT_REACHABLE
        {
            get { return MultiLanguageManager.Instance.GetStringByID("EDIT_SCENE_NETWORK_NOT_REACHABLE"); }
        }
        public static string EDIT_SCENE_REFRESF_TWICE
        {
            // The key literal keeps the spelling REFRESF exactly as the property name does; the
            // table entry must use that same spelling to be found.
            get { return MultiLanguageManager.Instance.GetStringByID("EDIT_SCENE_REFRESF_TWICE"); }
        }
        public static string EDIT_SCENE_OVERTIME
        {
            get { return MultiLanguageManager.Instance.GetStringByID("EDIT_SCENE_OVERTIME"); }
        }
        public static string EDIT_SCENE_CANCEL
        {
            get { return MultiLanguageManager.Instance.GetStringByID("EDIT_SCENE_CANCEL"); }
        }
        public static string EDIT_SCENE_LOAD_MORE
        {
            // LOAD_MORE and NONE_MORE below are separate keys, so the more-to-load and
            // nothing-left states can show different text.
            get { return MultiLanguageManager.Instance.GetStringByID("EDIT_SCENE_LOAD_MORE"); }
        }
        public static string EDIT_SCENE_NONE_MORE
        {
            get { return MultiLanguageManager.Instance.GetStringByID("EDIT_SCENE_NONE_MORE"); }
        }
        public static string EDIT_SCENE_LOADING_SCENE
        {
            get { return MultiLanguageManager.Instance.GetStringByID("EDIT_SCENE_LOADING_SCENE"); }
        }
        public static string TIP_WORDCARD_NOTSUPPORT
        {
            // The TIP_ entries below each pass their own name as the key, until the multi-model
            // tip that follows them.
            get { return MultiLanguageManager.Instance.GetStringByID("TIP_WORDCARD_NOTSUPPORT"); }
        }
        public static string TIP_INSERTING
        {
            get { return MultiLanguageManager.Instance.GetStringByID("TIP_INSERTING"); }
        }
        public static string TIP_BOUTIQUE_EXIST
        {
            get { return MultiLanguageManager.Instance.GetStringByID("TIP_BOUTIQUE_EXIST"); }
        }
        public static string TTP_InsertMulti3DModel
        {
            // The property is named TTP_InsertMulti3DModel but the key passed is
            // Tip_InsertMulti3DModel; the table entry must carry the Tip_ form used in this
            // literal.
            get { return MultiLanguageManager.Instance.GetStringByID("Tip_InsertMulti3DModel"); }
        }
        
        /// <summary>
        /// The four TITLEBAR keys, maximise, normal, minimise and close, are independent entries,
        /// so each window button can be labelled separately.
        /// </summary>
        public static string TEXT_TITLEBAR_MAXSIZE
        {
            get { return MultiLanguageManager.Instance.GetStringByID("TEXT_TITLEBAR_MAXSIZE"); }
        }
        public static string TEXT_TITLEBAR_NORMALSIZE
        {
            get { return MultiLanguageManager.Instance.GetStringByID("TEXT_TITLEBAR_NORMALSIZE"); }
        }
        public static string TEXT_TITLEBAR_MINISIZE
        {
            get { return MultiLanguageManager.Instance.GetStringByID("TEXT_TITLEBAR_MINISIZE"); }
        }
        public static string TEXT_TITLEBAR_CLOSE
        {
            get { return MultiLanguageManager.Instance.GetStringByID("TEXT_TITLEBAR_CLOSE"); }
        }

        /// <summary>
        /// HINT_PLAYFROMFIRST and HINT_PLAYFROMCURRENT are the short labels; the _TITLE and
        /// _CONTENT variants below are four further keys.
        /// </summary>
        public static string HINT_PLAYFROMFIRST
        {
            get { return MultiLanguageManager.Instance.GetStringByID("HINT_PLAYFROMFIRST"); }
        }
        public static string HINT_PLAYFROMCURRENT
        {
            get { return MultiLanguageManager.Instance.GetStringByID("HINT_PLAYFROMCURRENT"); }
        }
        /// <summary>
        /// Here the TITLE and CONTENT suffixes come at the end of the key rather than after the
        /// prefix as in the TEXT_ pairs; each literal still names its own entry.
        /// </summary>
        public static string HINT_PLAYFROMFIRST_TITLE
        {
            get { return MultiLanguageManager.Instance.GetStringByID("HINT_PLAYFROMFIRST_TITLE"); }
        }
        public static string HINT_PLAYFROMFIRST_CONTENT
        {
            get { return MultiLanguageManager.Instance.GetStringByID("HINT_PLAYFROMFIRST_CONTENT"); }
        }
        public static string HINT_PLAYFROMCURRENT_TITLE
        {
            get { return MultiLanguageManager.Instance.GetStringByID("HINT_PLAYFROMCURRENT_TITLE"); }
        }
        public static string HINT_PLAYFROMCURRENT_CONTENT
        {
            get { return MultiLanguageManager.Instance.GetStringByID("HINT_PLAYFROMCURRENT_CONTENT"); }
        }
        public static string Hint_PlayareaBest
        {
            // From here the Hint_ keys are in mixed case, passed exactly as written, unlike the
            // upper-case HINT_ keys above.
            get { return MultiLanguageManager.Instance.GetStringByID("Hint_PlayareaBest"); }
        }
        public static string Hint_PlayAreaDec
        {
            get { return MultiLanguageManager.Instance.GetStringByID("Hint_PlayAreaDec"); }
        }
        public static string Hint_PlayAreaInc
        {
            get { return MultiLanguageManager.Instance.GetStringByID("Hint_PlayAreaInc"); }
        }
        public static string Hint_PlayAreaShowNumLevel
        {
            // Hint_PlayAreaShowNumLevel and Hint_PlayAreaShowNum below are two distinct keys; one
            // being a prefix of the other does not merge them in the lookup.
            get { return MultiLanguageManager.Instance.GetStringByID("Hint_PlayAreaShowNumLevel"); }
        }
        public static string Hint_PlayAreaShowNum
        {
            get { return MultiLanguageManager.Instance.GetStringByID("Hint_PlayAreaShowNum"); }
        }

        public static string Hint_PlayAreaDec_TITLE
        {
            // The decrease and increase play-area hints each have a _TITLE and _CONTENT key, four
            // entries in total.
            get { return MultiLanguageManager.Instance.GetStringByID("Hint_PlayAreaDec_TITLE"); }
        }
        public static string Hint_PlayAreaDec_CONTENT
        {
            get { return MultiLanguageManager.Instance.GetStringByID("Hint_PlayAreaDec_CONTENT"); }
        }

        public static string Hint_PlayAreaInc_TITLE
        {
            get { return MultiLanguageManager.Instance.GetStringByID("Hint_PlayAreaInc_TITLE"); }
        }
        public static string Hint_PlayAreaInc_CONTENT
        {
            get { return MultiLanguageManager.Instance.GetStringByID("Hint_PlayAreaInc_CONTENT"); }
        }
        public static string TIPS_STAGEITEMRESETBTN
        {
            // This key stands apart from the hint groups and follows the plain name-equals-key
            // form.
            get { return MultiLanguageManager.Instance.GetStringByID("TIPS_STAGEITEMRESETBTN"); }
        }

        // 图片裁剪
        public static string RM_MENUCONST_IMAGECUT
        {
            // The key keeps the RM_MENUCONST_ prefix exactly as written; the lookup needs that
            // full literal.
            get { return MultiLanguageManager.Instance.GetStringByID("RM_MENUCONST_IMAGECUT"); }
        }

        // 图片太小，请重新选择图片！
        public static string COMMON_IMAGECUT_SMALL_TIPS
        {
            get { return MultiLanguageManager.Instance.GetStringByID("COMMON_IMAGECUT_SMALL_TIPS"); }
        }

        // 按比例裁剪
        public static string CutImageTitle_CutByProportion
        {
            // The CutImageTitle_ keys are mixed case and passed unchanged, so the table must hold
            // them with the same capitalisation.
            get { return MultiLanguageManager.Instance.GetStringByID("CutImageTitle_CutByProportion"); }
        }

        // 选择裁剪
        public static string CutImageTitle_CutByShape
        {
            get { return MultiLanguageManager.Instance.GetStringByID("CutImageTitle_CutByShape"); }
        }

        // 原尺寸
        public static string CutImageTitle_CutOldSize
        {
            get { return MultiLanguageManager.Instance.GetStringByID("CutImageTitle_CutOldSize"); }
        }

        // 1:1
        public static string CutImageTitle_CutSize1_1
        {
            // The ratio is written 1_1 because a colon cannot appear in a C# identifier; the key
            // uses the same underscore form, and the same applies to 4_3 and 16_9 below.
            get { return MultiLanguageManager.Instance.GetStringByID("CutImageTitle_CutSize1_1"); }
        }

        // 4:3
        public static string CutImageTitle_CutSize4_3
        {
            get { return MultiLanguageManager.Instance.GetStringByID("CutImageTitle_CutSize4_3"); }
        }

        // 16:9
        public static string CutImageTitle_CutSize16_9
        {
            get { return MultiLanguageManager.Instance.GetStringByID("CutImageTitle_CutSize16_9"); }
        }

        // 自由裁剪
        public static string CutImage_BtnFreeCut
        {
            // These keys use the CutImage_ prefix rather than CutImageTitle_, so they are a
            // separate set of entries.
            get { return MultiLanguageManager.Instance.GetStringByID("CutImage_BtnFreeCut"); }
        }

        // 原尺寸
        public static string CutImage_OldSize
        {
            // This key differs from CutImageTitle_CutOldSize above, so the two old-size labels are
            // separate entries that can be translated differently.
            get { return MultiLanguageManager.Instance.GetStringByID("CutImage_OldSize"); }
        }


        // 补足画布
        public static string CutImage_CutByGraph
        {
            get { return MultiLanguageManager.Instance.GetStringByID("CutImage_CutByGraph"); }
        }

        // 拖拽文件显示误操作提示
        public static string COMMON_DRAGFILETIPSPANELSHOW
        {
            // The SHOW and HIDE keys below are two entries, letting the shown and hidden states
            // carry different text.
            get { return MultiLanguageManager.Instance.GetStringByID("COMMON_DRAGFILETIPSPANELSHOW"); }
        }

        // 拖拽文件隐藏误操作提示
        public static string COMMON_DRAGFILETIPSPANELHIDE
        {
            get { return MultiLanguageManager.Instance.GetStringByID("COMMON_DRAGFILETIPSPANELHIDE"); }
        }


        /// <summary>
        /// The DragFile_ group holds eleven entries, from the loading message through the exception
        /// notice, all passing their property names as keys.
        /// </summary>
        public static string DragFile_LoadingFile
        {
            get { return MultiLanguageManager.Instance.GetStringByID("DragFile_LoadingFile"); }
        }
        public static string DragFile_Notice_MaxNum
        {
            get { return MultiLanguageManager.Instance.GetStringByID("DragFile_Notice_MaxNum"); }
        }
        public static string DragFile_Common
        {
            get { return MultiLanguageManager.Instance.GetStringByID("DragFile_Common"); }
        }
        public static string DragFile_FileSize
        {
            get { return MultiLanguageManager.Instance.GetStringByID("DragFile_FileSize"); }
        }
        public static string DragFile_FileFormat
        {
            get { return MultiLanguageManager.Instance.GetStringByID("DragFile_FileFormat"); }
        }
        public static string DragFile_Tips_FileFormat
        {
            // DragFile_Tips_FileFormat is a separate key from DragFile_FileFormat above, so the
            // tip and the plain label can read differently.
            get { return MultiLanguageManager.Instance.GetStringByID("DragFile_Tips_FileFormat"); }
        }
        public static string DragFile_PartsFile
        {
            get { return MultiLanguageManager.Instance.GetStringByID("DragFile_PartsFile"); }
        }
        public static string DragFile_TipsFileCount
        {
            get { return MultiLanguageManager.Instance.GetStringByID("DragFile_TipsFileCount"); }
        }
        public static string DragFile_CantInsert
        {
            get { return MultiLanguageManager.Instance.GetStringByID("DragFile_CantInsert"); }
        }
        public static string DragFile_ExceptionFile
        {
            // DragFile_ExceptionFile and DragFile_Exception_Notice below differ by an underscore
            // and a suffix; each is looked up by its full literal.
            get { return MultiLanguageManager.Instance.GetStringByID("DragFile_ExceptionFile"); }
        }
        public static string DragFile_Exception_Notice
        {
            get { return MultiLanguageManager.Instance.GetStringByID("DragFile_Exception_Notice"); }
        }


        public static string VL_LIFE_NAME
        {
            // This key stands alone between the drag-file and image-scene groups and follows the
            // same name-equals-key form.
            get { return MultiLanguageManager.Instance.GetStringByID("VL_LIFE_NAME"); }
        }

        //删除图片（单张）
        public static string IMAGE_SCENE_DELETE_SINGLE_PHOTO
        {
            // The IMAGE_SCENE_ group has five entries, each a plain lookup of its property name.
            get { return MultiLanguageManager.Instance.GetStringByID("IMAGE_SCENE_DELETE_SINGLE_PHOTO"); }
        }

        //删除当前记录
        public static string IMAGE_SCENE_DELETE_WHOLE_RECORD
        {
            get { return MultiLanguageManager.Instance.GetStringByID("IMAGE_SCENE_DELETE_WHOLE_RECORD"); }
        }
        //清除记录
        public static string IMAGE_SCENE_CLEAR_RECORD
        {
            get { return MultiLanguageManager.Instance.GetStringByID("IMAGE_SCENE_CLEAR_RECORD"); }
        }
        //清除记录
        public static string IMAGE_SCENE_CLEAR_RECORD_TIP
        {
            // IMAGE_SCENE_CLEAR_RECORD_TIP is a separate key from IMAGE_SCENE_CLEAR_RECORD above,
            // so the label and its prompt can differ.
            get { return MultiLanguageManager.Instance.GetStringByID("IMAGE_SCENE_CLEAR_RECORD_TIP"); }
        }
        // 重新生成二维码
        public static string IMAGE_SCENE_REGET_QR_CODE
        {
            // New entries added after this one should keep the same getter form, so they also
            // re-read the manager on each access.
            get { return MultiLanguageManager.Instance.GetStringByID("IMAGE_SCENE_REGET_QR_CODE"); }
        }
    }
}
