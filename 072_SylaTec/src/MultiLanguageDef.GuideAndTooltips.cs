/*
 * Maps each static property to a localized string by passing a fixed key to the shared
 * MultiLanguageManager.Instance and returning whatever GetStringByID gives back. Nothing is
 * stored: every read of a property runs the lookup again, so callers always get the manager's
 * answer at that moment, and any caller that keeps the result keeps that text. Most keys match the
 * property name exactly, but the table-menu and toolbar/text-editing groups pass different keys.
 * Many getters also turn each two-character backslash-n sequence in the returned text into a real
 * line break, while others return the text untouched.
 */
using MultiLanguage;

namespace SylaTec
{
    public partial class MultiLanguageDef
    {
        /// <summary>
        /// The key is a literal string, so the compiler never checks it against the string table; a
        /// misspelled key only shows up when this getter runs. Renaming the property leaves the
        /// lookup intact, but renaming the key string changes which entry is read.
        /// </summary>
        public static string Guide_Revolution_Congratulation { get { return MultiLanguageManager.Instance.GetStringByID("Guide_Revolution_Congratulation"); } }
        /// <summary>
        /// Description, Operation and Congratulation strings for one guide step each use a separate
        /// key, so showing all three costs three separate lookups through the manager.
        /// </summary>
        public static string Guide_3DRotation_Description { get { return MultiLanguageManager.Instance.GetStringByID("Guide_3DRotation_Description"); } } 
        public static string Guide_3DRotation_Operation1 { get { return MultiLanguageManager.Instance.GetStringByID("Guide_3DRotation_Operation1"); } }
        public static string Guide_3DRotation_Operation2 { get { return MultiLanguageManager.Instance.GetStringByID("Guide_3DRotation_Operation2"); } }
        public static string Guide_3DRotation_Congratulation { get { return MultiLanguageManager.Instance.GetStringByID("Guide_3DRotation_Congratulation"); } }
        public static string Guide_FarAndNear_Description { get { return MultiLanguageManager.Instance.GetStringByID("Guide_FarAndNear_Description"); } }
        public static string Guide_FarAndNear_Congratulation { get { return MultiLanguageManager.Instance.GetStringByID("Guide_FarAndNear_Congratulation"); } }
        /// <summary>
        /// These guide texts are returned exactly as the manager supplies them, with no newline
        /// conversion, unlike the TIP_ getters further down.
        /// </summary>
        public static string Guide_CourseSelection { get { return MultiLanguageManager.Instance.GetStringByID("Guide_CourseSelection"); } }
        public static string Guide_Course_PrepareTips { get { return MultiLanguageManager.Instance.GetStringByID("Guide_Course_PrepareTips"); } }
        /// <summary>
        /// Title and content come from separate keys, so a translation can change one without
        /// touching the other.
        /// </summary>
        public static string Guide_EduRes_Title { get { return MultiLanguageManager.Instance.GetStringByID("Guide_EduRes_Title"); } }
        public static string Guide_EduRes_Content { get { return MultiLanguageManager.Instance.GetStringByID("Guide_EduRes_Content"); } }
        public static string Guide_ThemeBackground_Title { get { return MultiLanguageManager.Instance.GetStringByID("Guide_ThemeBackground_Title"); } }
        /// <summary>
        /// The key is passed exactly as written, including the lowercase "content" that differs
        /// from the neighbouring Title key's casing.
        /// </summary>
        public static string Guide_ThemeBackground_content { get { return MultiLanguageManager.Instance.GetStringByID("Guide_ThemeBackground_content"); } }
        public static string Guide_SwitchEffect_Title { get { return MultiLanguageManager.Instance.GetStringByID("Guide_SwitchEffect_Title"); } }
        public static string Guide_SwitchEffect_Content { get { return MultiLanguageManager.Instance.GetStringByID("Guide_SwitchEffect_Content"); } }
        public static string Guide_Play_Content { get { return MultiLanguageManager.Instance.GetStringByID("Guide_Play_Content"); } }
        public static string Guide_KonwledgeCard_Content { get { return MultiLanguageManager.Instance.GetStringByID("Guide_KonwledgeCard_Content"); } }
        /// <summary>
        /// The KCard strings follow the same key-equals-name rule as the rest of the guide group,
        /// so a new step can be added by copying one line and changing both name and key together.
        /// </summary>
        public static string Guide_KCard_NewPage_Title { get { return MultiLanguageManager.Instance.GetStringByID("Guide_KCard_NewPage_Title"); } }
        public static string Guide_KCard_NewPage_Content { get { return MultiLanguageManager.Instance.GetStringByID("Guide_KCard_NewPage_Content"); } }
        public static string Guide_KCard_Copy_Title { get { return MultiLanguageManager.Instance.GetStringByID("Guide_KCard_Copy_Title"); } }
        public static string Guide_KCard_Copy_Content { get { return MultiLanguageManager.Instance.GetStringByID("Guide_KCard_Copy_Content"); } }
        /// <summary>
        /// Operation1 to Operation3 are three independent keys; the number in the name is part of
        /// the key, not an index computed at run time.
        /// </summary>
        public static string Guide_KCard_Operation1 { get { return MultiLanguageManager.Instance.GetStringByID("Guide_KCard_Operation1"); } }
        public static string Guide_KCard_Operation2 { get { return MultiLanguageManager.Instance.GetStringByID("Guide_KCard_Operation2"); } }
        public static string Guide_KCard_Operation3 { get { return MultiLanguageManager.Instance.GetStringByID("Guide_KCard_Operation3"); } }
        public static string Guide_PlayMenu_Operation { get { return MultiLanguageManager.Instance.GetStringByID("Guide_PlayMenu_Operation"); } }
        public static string Guide_FinishGuider { get { return MultiLanguageManager.Instance.GetStringByID("Guide_FinishGuider"); } }
        /// <summary>
        /// This key starts with Common_ rather than Guide_, but it is looked up the same way as the
        /// guide strings around it.
        /// </summary>
        public static string Common_Operation_ResetRotation { get { return MultiLanguageManager.Instance.GetStringByID("Common_Operation_ResetRotation"); } }

        /// <summary>
        /// No newline conversion is applied here, so a stored backslash-n would reach the caller as
        /// two characters.
        /// </summary>
        public static string TEXT_RESTORE_ROTATE_MOUSE_TIP { get { return MultiLanguageManager.Instance.GetStringByID("TEXT_RESTORE_ROTATE_MOUSE_TIP"); } }

        /// <summary>
        /// Each basic operation has a Title and Content pair under its own keys; adding a new
        /// operation means adding both keys to the table and both properties here.
        /// </summary>
        public static string BasicOperation_3DRotate_Title { get { return MultiLanguageManager.Instance.GetStringByID("BasicOperation_3DRotate_Title"); } }
        public static string BasicOperation_3DRotate_Content { get { return MultiLanguageManager.Instance.GetStringByID("BasicOperation_3DRotate_Content"); } }

        /// <summary>
        /// Same Title and Content pattern as the rotate pair above, with scale in the key.
        /// </summary>
        public static string BasicOperation_3DScale_Title { get { return MultiLanguageManager.Instance.GetStringByID("BasicOperation_3DScale_Title"); } }
        public static string BasicOperation_3DScale_Content { get { return MultiLanguageManager.Instance.GetStringByID("BasicOperation_3DScale_Content"); } }

        /// <summary>
        /// Same pair pattern again; the key text includes "MoveStep" exactly as shown.
        /// </summary>
        public static string BasicOperation_3DMoveStep_Title { get { return MultiLanguageManager.Instance.GetStringByID("BasicOperation_3DMoveStep_Title"); } }
        public static string BasicOperation_3DMoveStep_Content { get { return MultiLanguageManager.Instance.GetStringByID("BasicOperation_3DMoveStep_Content"); } }

        /// <summary>
        /// Single key returned unchanged; callers get the raw table text.
        /// </summary>
        public static string ItemPosition_OutOfView { get { return MultiLanguageManager.Instance.GetStringByID("ItemPosition_OutOfView"); } }

        /// <summary>
        /// The panorama menu label and the insert dialog strings below are plain lookups; nothing
        /// here joins them into one message.
        /// </summary>
        public static string MenuBar_Image_Panorama { get { return MultiLanguageManager.Instance.GetStringByID("MenuBar_Image_Panorama"); } }
        public static string Panorama_Insert_Title { get { return MultiLanguageManager.Instance.GetStringByID("Panorama_Insert_Title"); } }
        public static string Panorama_Insert_Tips { get { return MultiLanguageManager.Instance.GetStringByID("Panorama_Insert_Tips"); } }
        /// <summary>
        /// Toast texts are returned without any processing, so any substitution of values into them
        /// is left to the caller.
        /// </summary>
        public static string Panorama_Toast_CountsTips { get { return MultiLanguageManager.Instance.GetStringByID("Panorama_Toast_CountsTips"); } }
        public static string Panorama_Toast_ImageValidTips { get { return MultiLanguageManager.Instance.GetStringByID("Panorama_Toast_ImageValidTips"); } }
        public static string Panorama_Toast_Resolution { get { return MultiLanguageManager.Instance.GetStringByID("Panorama_Toast_Resolution"); } }
        /// <summary>
        /// Last panorama entry; like the others it asks the manager again on every read.
        /// </summary>
        public static string Panorama_Toast_Failed { get { return MultiLanguageManager.Instance.GetStringByID("Panorama_Toast_Failed"); } }

        // 提示对话
        public static string DLGALERT_OK { get { return MultiLanguageManager.Instance.GetStringByID("DLGALERT_OK"); } }
        public static string DLGALERT_YES { get { return MultiLanguageManager.Instance.GetStringByID("DLGALERT_YES"); } }
        public static string DLGALERT_NO { get { return MultiLanguageManager.Instance.GetStringByID("DLGALERT_NO"); } }
        public static string DLGALERT_CONFIRM { get { return MultiLanguageManager.Instance.GetStringByID("DLGALERT_CONFIRM"); } }

        //菜单选项

        public static string TEXT_TABLESETTING { get { return MultiLanguageManager.Instance.GetStringByID("RM_MENUCONST_TABLESETTING"); } }
        public static string TEXT_TABLEINSERT { get { return MultiLanguageManager.Instance.GetStringByID("RM_MENUCONST_TABLEINSERT"); } }
        public static string TEXT_DELETEROW { get { return MultiLanguageManager.Instance.GetStringByID("RM_MENUCONST_DELETEROW"); } }
        public static string TEXT_DELETECOLUMN { get { return MultiLanguageManager.Instance.GetStringByID("RM_MENUCONSTT_DELETECOLUMN"); } }
        /// <summary>
        /// The property says FROMLEFT while the key ends in INSERTCOLUMNLEFT; the key string, not
        /// the property name, decides which entry is read.
        /// </summary>
        public static string TEXT_INSERTCOLUMNFROMLEFT { get { return MultiLanguageManager.Instance.GetStringByID("RM_MENUCONST_INSERTCOLUMNLEFT"); } }
        public static string TEXT_INSERTCOLUMNFROMRIGHT { get { return MultiLanguageManager.Instance.GetStringByID("RM_MENUCONST_INSERTCOLUMNRIGHT"); } }
        /// <summary>
        /// Same mapping for rows: FROMUP and FROMDOWN in the property names correspond to
        /// INSERTROWUP and INSERTROWDOWN in the keys.
        /// </summary>
        public static string TEXT_INSERTROWFROMUP { get { return MultiLanguageManager.Instance.GetStringByID("RM_MENUCONST_INSERTROWUP"); } }
        public static string TEXT_INSERTROWFROMDOWN { get { return MultiLanguageManager.Instance.GetStringByID("RM_MENUCONST_INSERTROWDOWN"); } }
        /// <summary>
        /// This menu entry goes back to a key equal to its property name.
        /// </summary>
        public static string MenuItem_Form_Delete { get { return MultiLanguageManager.Instance.GetStringByID("MenuItem_Form_Delete"); } }

        //表格插入提示
        public static string STR_INSERT_FORM_TITLE { get { return MultiLanguageManager.Instance.GetStringByID("STR_INSERT_FORM_TITLE"); } }
        public static string STR_INSERT_FORM_CONTENT { get { return MultiLanguageManager.Instance.GetStringByID("STR_INSERT_FORM_CONTENT"); } }

        //表格插入
        public static string Title_Form_Insert { get { return MultiLanguageManager.Instance.GetStringByID("Title_Form_Insert"); } }
        public static string Title_Form_CustomInsert { get { return MultiLanguageManager.Instance.GetStringByID("Title_Form_CustomInsert"); } }
        public static string Title_BottomColorFill { get { return MultiLanguageManager.Instance.GetStringByID("Title_BottomColorFill"); } }
        public static string Title_Template { get { return MultiLanguageManager.Instance.GetStringByID("Title_Template"); } }
        public static string Title_Row { get { return MultiLanguageManager.Instance.GetStringByID("Title_Row"); } }
        public static string Title_Column { get { return MultiLanguageManager.Instance.GetStringByID("Title_Column"); } }

        //行为属性
        public static string TIP_ActionItemEnterFade_Model { get { return MultiLanguageManager.Instance.GetStringByID("TIP_ActionItemEnterFade_Model").Replace("\\n", "\n"); } }
        /// <summary>
        /// Same lookup-then-convert order as the model variant above, under a separate key.
        /// </summary>
        public static string TIP_ActionItemEnterFade_Text { get { return MultiLanguageManager.Instance.GetStringByID("TIP_ActionItemEnterFade_Text").Replace("\\n", "\n");} }

        /// <summary>
        /// Each of these action tips applies the same backslash-n conversion, so their table
        /// entries may contain the escaped form.
        /// </summary>
        public static string TIP_BtnActionPreview { get { return MultiLanguageManager.Instance.GetStringByID("TIP_BtnActionPreview").Replace("\\n", "\n");} }
        public static string TIP_BtnActionEffectSelection { get { return MultiLanguageManager.Instance.GetStringByID("TIP_BtnActionEffectSelection").Replace("\\n", "\n");} }
        public static string TIP_BtnAddAction { get { return MultiLanguageManager.Instance.GetStringByID("TIP_BtnAddAction").Replace("\\n", "\n");} }
        public static string TIP_BtnDeleteAction { get { return MultiLanguageManager.Instance.GetStringByID("TIP_BtnDeleteAction").Replace("\\n", "\n");} }
        public static string TIP_BtnActionWindow { get { return MultiLanguageManager.Instance.GetStringByID("TIP_BtnActionWindow").Replace("\\n", "\n");} }
        public static string TIP_StartPanel { get { return MultiLanguageManager.Instance.GetStringByID("TIP_StartPanel").Replace("\\n", "\n");} }
        public static string TIP_SpeedPanel { get { return MultiLanguageManager.Instance.GetStringByID("TIP_SpeedPanel").Replace("\\n", "\n");} }
        public static string TIP_SoundPanel { get { return MultiLanguageManager.Instance.GetStringByID("TIP_SoundPanel").Replace("\\n", "\n");} }
        /// <summary>
        /// The move-front and move-back tips skip the conversion, so their text is returned exactly
        /// as the manager gives it.
        /// </summary>
        public static string TIP_BtnMoveFront { get { return MultiLanguageManager.Instance.GetStringByID("TIP_BtnMoveFront");} }
        public static string TIP_BtnMoveBack { get { return MultiLanguageManager.Instance.GetStringByID("TIP_BtnMoveBack");} }

        //文本格式化工具
        public static string TIP_WordArtPrefab1 { get { return MultiLanguageManager.Instance.GetStringByID("TIP_WordArtPrefab1"); } }
        public static string TIP_WordArtPrefab2 { get { return MultiLanguageManager.Instance.GetStringByID("TIP_WordArtPrefab2"); } }
        public static string TIP_WordArtPrefab3 { get { return MultiLanguageManager.Instance.GetStringByID("TIP_WordArtPrefab3"); } }

        /// <summary>
        /// This tip converts backslash-n, while the border style items just below do not.
        /// </summary>
        public static string TIP_BtnTextBG { get { return MultiLanguageManager.Instance.GetStringByID("TIP_BtnTextBG").Replace("\\n", "\n");} }
        public static string TIP_BorderStyleItem1 { get { return MultiLanguageManager.Instance.GetStringByID("TIP_BorderStyleItem1");} }
        public static string TIP_BorderStyleItem2 { get { return MultiLanguageManager.Instance.GetStringByID("TIP_BorderStyleItem2");} }
        public static string TIP_BorderStyleItem3 { get { return MultiLanguageManager.Instance.GetStringByID("TIP_BorderStyleItem3");} }
        /// <summary>
        /// Clear-border and border-factor tips convert escaped newlines; the plain border style
        /// items above them do not.
        /// </summary>
        public static string TIP_BtnClearBorder { get { return MultiLanguageManager.Instance.GetStringByID("TIP_BtnClearBorder").Replace("\\n", "\n");} }
        public static string TIP_BtnBorderFactor { get { return MultiLanguageManager.Instance.GetStringByID("TIP_BtnBorderFactor").Replace("\\n", "\n");} }
        /// <summary>
        /// Sub, Slider and Add tips are returned as stored, with no newline handling.
        /// </summary>
        public static string TIP_BtnSub { get { return MultiLanguageManager.Instance.GetStringByID("TIP_BtnSub");} }
        public static string TIP_Slider { get { return MultiLanguageManager.Instance.GetStringByID("TIP_Slider");} }
        public static string TIP_BtnAdd { get { return MultiLanguageManager.Instance.GetStringByID("TIP_BtnAdd");} }

        /// <summary>
        /// The play-mode tips below convert escaped newlines after each lookup.
        /// </summary>
        public static string TIP_PlayModePanel { get { return MultiLanguageManager.Instance.GetStringByID("TIP_PlayModePanel").Replace("\\n", "\n");} }
        public static string TIP_LoopToggle { get { return MultiLanguageManager.Instance.GetStringByID("TIP_LoopToggle").Replace("\\n", "\n");} }
        public static string TIP_AcrossSliderToggle { get { return MultiLanguageManager.Instance.GetStringByID("TIP_AcrossSliderToggle").Replace("\\n", "\n");} }
        /// <summary>
        /// Unlike its neighbours, this toggle tip has no Replace call, so its text is returned
        /// unchanged.
        /// </summary>
        public static string TIP_NoneStyleToggle { get { return MultiLanguageManager.Instance.GetStringByID("TIP_NoneStyleToggle");} }
        public static string TIP_HideOnPlayToggle { get { return MultiLanguageManager.Instance.GetStringByID("TIP_HideOnPlayToggle").Replace("\\n", "\n");} }
        public static string TIP_BackgroundToggle { get { return MultiLanguageManager.Instance.GetStringByID("TIP_BackgroundToggle").Replace("\\n", "\n");} }

        /// <summary>
        /// The _V suffix is part of a distinct key, so these texts are translated independently of
        /// the unsuffixed TIP_PlayModePanel and TIP_LoopToggle.
        /// </summary>
        public static string TIP_PlayModePanel_V { get { return MultiLanguageManager.Instance.GetStringByID("TIP_PlayModePanel_V").Replace("\\n", "\n");} }
        public static string TIP_WindowPlayLabel { get { return MultiLanguageManager.Instance.GetStringByID("TIP_WindowPlayLabel").Replace("\\n", "\n");} }
        public static string TIP_SwitchEffectToggle { get { return MultiLanguageManager.Instance.GetStringByID("TIP_SwitchEffectToggle").Replace("\\n", "\n");} }
        /// <summary>
        /// Converted in the same way as the other play-mode tips around it.
        /// </summary>
        public static string TIP_ShowTypePanel { get { return MultiLanguageManager.Instance.GetStringByID("TIP_ShowTypePanel").Replace("\\n", "\n");} }
        public static string TIP_LoopToggle_V { get { return MultiLanguageManager.Instance.GetStringByID("TIP_LoopToggle_V").Replace("\\n", "\n");} }
        public static string TIP_HidePlayerToggle { get { return MultiLanguageManager.Instance.GetStringByID("TIP_HidePlayerToggle").Replace("\\n", "\n");} }

        // 插入形状
        public static string TIP_BtnShapeChange { get { return MultiLanguageManager.Instance.GetStringByID("TIP_BtnShapeChange").Replace("\\n", "\n");} }
        public static string TIP_Btn_Fill { get { return MultiLanguageManager.Instance.GetStringByID("TIP_Btn_Fill").Replace("\\n", "\n");} }
        public static string TIP_Btn_Outline { get { return MultiLanguageManager.Instance.GetStringByID("TIP_Btn_Outline").Replace("\\n", "\n");} }

        //词云面板
        public static string TIP_StyleItem1 { get { return MultiLanguageManager.Instance.GetStringByID("TIP_StyleItem1");} }
        public static string TIP_StyleItem2 { get { return MultiLanguageManager.Instance.GetStringByID("TIP_StyleItem2");} }
        public static string TIP_StylePrefab1 { get { return MultiLanguageManager.Instance.GetStringByID("TIP_StylePrefab1");} }
        /// <summary>
        /// Colour, alpha and play button tips all use the convert-after-lookup pattern.
        /// </summary>
        public static string TIP_BtnChangeColor { get { return MultiLanguageManager.Instance.GetStringByID("TIP_BtnChangeColor").Replace("\\n", "\n");} }
        public static string TIP_BtnChangeAlpha { get { return MultiLanguageManager.Instance.GetStringByID("TIP_BtnChangeAlpha").Replace("\\n", "\n");} }
        public static string TIP_BtnPlay { get { return MultiLanguageManager.Instance.GetStringByID("TIP_BtnPlay").Replace("\\n", "\n");} }

        // 字体面板
        public static string TIP_Font { get { return MultiLanguageManager.Instance.GetStringByID("TIP_Font").Replace("\\n", "\n");} }
        public static string TIP_Color { get { return MultiLanguageManager.Instance.GetStringByID("TIP_Color").Replace("\\n", "\n");} }
        public static string TIP_BtnTextDirection { get { return MultiLanguageManager.Instance.GetStringByID("TIP_BtnTextDirection").Replace("\\n", "\n");} }
        public static string TIP_BtnWordCloudStyle { get { return MultiLanguageManager.Instance.GetStringByID("TIP_BtnWordCloudStyle").Replace("\\n", "\n");} }

        // 文本面板
        public static string TIP_Text { get { return MultiLanguageManager.Instance.GetStringByID("TIP_Text").Replace("\\n", "\n");} }
        public static string TIP_TextRepeat { get { return MultiLanguageManager.Instance.GetStringByID("TIP_TextRepeat").Replace("\\n", "\n");} }
        public static string TIP_ToggleRandomRepeat { get { return MultiLanguageManager.Instance.GetStringByID("TIP_ToggleRandomRepeat").Replace("\\n", "\n");} }
        public static string TIP_ToggleDontRepeat { get { return MultiLanguageManager.Instance.GetStringByID("TIP_ToggleDontRepeat").Replace("\\n", "\n");} }
        public static string TIP_BtnText { get { return MultiLanguageManager.Instance.GetStringByID("TIP_BtnText").Replace("\\n", "\n");} }

        /// <summary>
        /// The _W suffix makes this a separate key from the unsuffixed and _V play-mode panel tips.
        /// </summary>
        public static string TIP_PlayModePanel_W { get { return MultiLanguageManager.Instance.GetStringByID("TIP_PlayModePanel_W").Replace("\\n", "\n");} }

        // Toolbar
        public static string TIP_BtnSave { get { return MultiLanguageManager.Instance.GetStringByID("Tip_BtnSave").Replace("\\n", "\n");} }
        public static string TIP_BtnUndo { get { return MultiLanguageManager.Instance.GetStringByID("Tip_BtnUndo").Replace("\\n", "\n");} }
        public static string TIP_BtnOpen { get { return MultiLanguageManager.Instance.GetStringByID("Tip_BtnOpen").Replace("\\n", "\n");} }
        public static string TIP_BtnRedo { get { return MultiLanguageManager.Instance.GetStringByID("Tip_BtnRedo").Replace("\\n", "\n");} }
        /// <summary>
        /// The same TIP_ to Tip_ mapping holds for every toolbar tip in this group, and each
        /// converts escaped newlines.
        /// </summary>
        public static string TIP_BtnAddFile { get { return MultiLanguageManager.Instance.GetStringByID("Tip_BtnAddFile").Replace("\\n", "\n");} }
        public static string TIP_BtnPaste { get { return MultiLanguageManager.Instance.GetStringByID("Tip_BtnPaste").Replace("\\n", "\n");} }
        public static string TIP_BtnCut { get { return MultiLanguageManager.Instance.GetStringByID("Tip_BtnCut").Replace("\\n", "\n");} }
        public static string TIP_BtnCopy { get { return MultiLanguageManager.Instance.GetStringByID("Tip_BtnCopy").Replace("\\n", "\n");} }
        public static string TIP_BtnCreate { get { return MultiLanguageManager.Instance.GetStringByID("Tip_BtnCreate").Replace("\\n", "\n");} }

        // UIText
        public static string TIP_UITextFontStyle { get { return MultiLanguageManager.Instance.GetStringByID("Tip_UITextFontStyle").Replace("\\n", "\n");} }
        public static string TIP_UITextFontSize { get { return MultiLanguageManager.Instance.GetStringByID("Tip_UITextFontSize").Replace("\\n", "\n");} }
        public static string TIP_BtnIncreaseFontSize { get { return MultiLanguageManager.Instance.GetStringByID("Tip_BtnIncreaseFontSize").Replace("\\n", "\n");} }
        public static string TIP_BtnDecreaseFontSize { get { return MultiLanguageManager.Instance.GetStringByID("Tip_BtnDecreaseFontSize").Replace("\\n", "\n");} }
        public static string TIP_DropdownFontDirection { get { return MultiLanguageManager.Instance.GetStringByID("Tip_DropdownFontDirection").Replace("\\n", "\n");} }
        /// <summary>
        /// Bold, italic, underline, shadow and strike each have their own key and go through the
        /// same conversion.
        /// </summary>
        public static string TIP_BtnBold { get { return MultiLanguageManager.Instance.GetStringByID("Tip_BtnBold").Replace("\\n", "\n");} }
        public static string TIP_BtnItalic { get { return MultiLanguageManager.Instance.GetStringByID("Tip_BtnItalic").Replace("\\n", "\n");} }
        public static string TIP_BtnUnderline { get { return MultiLanguageManager.Instance.GetStringByID("Tip_BtnUnderline").Replace("\\n", "\n");} }
        public static string TIP_BtnShadow { get { return MultiLanguageManager.Instance.GetStringByID("Tip_BtnShadow").Replace("\\n", "\n");} }
        public static string TIP_BtnStrike { get { return MultiLanguageManager.Instance.GetStringByID("Tip_BtnStrike").Replace("\\n", "\n");} }
        public static string TIP_DropdownKerning { get { return MultiLanguageManager.Instance.GetStringByID("Tip_DropdownKerning").Replace("\\n", "\n");} }
        public static string TIP_DropdownChangeCase { get { return MultiLanguageManager.Instance.GetStringByID("Tip_DropdownChangeCase").Replace("\\n", "\n");} }
        /// <summary>
        /// Colour selection and clear-style tips follow the same mapping and conversion.
        /// </summary>
        public static string TIP_SelectColor { get { return MultiLanguageManager.Instance.GetStringByID("Tip_SelectColor").Replace("\\n", "\n");} }
        public static string TIP_BtnClearStyle { get { return MultiLanguageManager.Instance.GetStringByID("Tip_BtnClearStyle").Replace("\\n", "\n");} }
        /// <summary>
        /// The alignment tips are five independent keys; none is derived from another.
        /// </summary>
        public static string TIP_BtnAlignLeft { get { return MultiLanguageManager.Instance.GetStringByID("Tip_BtnAlignLeft").Replace("\\n", "\n");} }
        public static string TIP_BtnAlignMiddle { get { return MultiLanguageManager.Instance.GetStringByID("Tip_BtnAlignMiddle").Replace("\\n", "\n");} }
        public static string TIP_BtnAlignRight { get { return MultiLanguageManager.Instance.GetStringByID("Tip_BtnAlignRight").Replace("\\n", "\n");} }
        public static string TIP_BtnAlignBlock { get { return MultiLanguageManager.Instance.GetStringByID("Tip_BtnAlignBlock").Replace("\\n", "\n");} }
        public static string TIP_BtnAlignStretch { get { return MultiLanguageManager.Instance.GetStringByID("Tip_BtnAlignStretch").Replace("\\n", "\n");} }
        /// <summary>
        /// Marks, identifier and row spacing tips are each read and converted separately.
        /// </summary>
        public static string TIP_Marks { get { return MultiLanguageManager.Instance.GetStringByID("Tip_Marks").Replace("\\n", "\n");} }
        public static string TIP_Identifier { get { return MultiLanguageManager.Instance.GetStringByID("Tip_Identifier").Replace("\\n", "\n");} }
        public static string TIP_Rowspacing { get { return MultiLanguageManager.Instance.GetStringByID("Tip_Rowspacing").Replace("\\n", "\n");} }
        /// <summary>
        /// The indent buttons use the Tip_ keys shown and convert escaped newlines.
        /// </summary>
        public static string TIP_BtnDecreaseIndent { get { return MultiLanguageManager.Instance.GetStringByID("Tip_BtnDecreaseIndent").Replace("\\n", "\n");} }
        public static string TIP_BtnIncreaseIndent { get { return MultiLanguageManager.Instance.GetStringByID("Tip_BtnIncreaseIndent").Replace("\\n", "\n");} }

        /// <summary>
        /// The insert tips keep the TIP_ to Tip_ key mapping and the backslash-n conversion.
        /// </summary>
        public static string TIP_InsertText { get { return MultiLanguageManager.Instance.GetStringByID("Tip_InsertText").Replace("\\n", "\n");} }
        public static string TIP_InsertImage { get { return MultiLanguageManager.Instance.GetStringByID("Tip_InsertImage").Replace("\\n", "\n");} }
        public static string TIP_InsertAudio { get { return MultiLanguageManager.Instance.GetStringByID("Tip_InsertAudio").Replace("\\n", "\n");} }
        public static string TIP_InsertVedio { get { return MultiLanguageManager.Instance.GetStringByID("Tip_InsertVedio").Replace("\\n", "\n");} }
        public static string TIP_InsertShape { get { return MultiLanguageManager.Instance.GetStringByID("Tip_InsertShape").Replace("\\n", "\n");} }
        /// <summary>
        /// The horizontal and vertical text buttons have separate keys, spelled exactly as written.
        /// </summary>
        public static string TIP_BtnInsertHoriontalText { get { return MultiLanguageManager.Instance.GetStringByID("Tip_BtnInsertHoriontalText").Replace("\\n", "\n");} }
        public static string TIP_BtnInsertVerticalText { get { return MultiLanguageManager.Instance.GetStringByID("Tip_BtnInsertVerticalText").Replace("\\n", "\n");} }
        public static string TIP_BtnInsertTextBG { get { return MultiLanguageManager.Instance.GetStringByID("Tip_BtnInsertTextBG").Replace("\\n", "\n");} }
        /// <summary>
        /// Connect-phone and file-transfer tips are plain lookups followed by newline conversion.
        /// </summary>
        public static string TIP_BtnConnectPhone { get { return MultiLanguageManager.Instance.GetStringByID("Tip_BtnConnectPhone").Replace("\\n", "\n");} }
        public static string TIP_BtnFiletransfer { get { return MultiLanguageManager.Instance.GetStringByID("Tip_BtnFiletransfer").Replace("\\n", "\n");} }
        /// <summary>
        /// Hide and show edit tips are separate keys, so each state can carry its own wording.
        /// </summary>
        public static string TIP_BtnHideEdit { get { return MultiLanguageManager.Instance.GetStringByID("Tip_BtnHideEdit").Replace("\\n", "\n");} }
        public static string TIP_BtnShowEdit { get { return MultiLanguageManager.Instance.GetStringByID("Tip_BtnShowEdit").Replace("\\n", "\n");} }
        /// <summary>
        /// The window tips end the group with the same lookup-then-convert pattern as every Tip_
        /// entry above.
        /// </summary>
        public static string TIP_BtnMinimize { get { return MultiLanguageManager.Instance.GetStringByID("Tip_BtnMinimize").Replace("\\n", "\n");} }
        public static string TIP_BtnMaxmize { get { return MultiLanguageManager.Instance.GetStringByID("Tip_BtnMaxmize").Replace("\\n", "\n");} }
    }
}
