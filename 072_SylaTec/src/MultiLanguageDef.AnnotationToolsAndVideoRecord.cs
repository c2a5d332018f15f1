/*
 * Gives display texts for the annotation tools (arrow, brush, eraser, laser, pointer and their
 * options) and for the video recording dialogs as static properties. Each property asks
 * MultiLanguageManager.Instance for the string stored under a fixed ID. The IDs are written out by
 * hand and often differ from the property name, so callers find a text by property name but the
 * text itself comes from the ID. Nothing is cached in this class; every read makes a fresh call to
 * the manager. The rest of the class holds fixed strings that skip the manager: file dialog
 * filters made of a label, a NUL, semicolon-separated patterns and a closing NUL, plain identifier
 * strings, culture tags and a resource path.
 */
using MultiLanguage;

namespace SylaTec
{

    /// <summary>
    /// 多语言接口定义（ID、默认值）
    /// </summary>
    public partial class MultiLanguageDef
    {
        /// <summary>
        /// 视频录制
        /// </summary>
        public static string UIDlgQualitySetting_Important_Tips
        {
            get
            {
                // Here the property name and the ID are the same text, but only the literal
                // decides which string is shown, so renaming the property leaves the lookup
                // unchanged.
                return MultiLanguageManager.Instance.GetStringByID("UIDlgQualitySetting_Important_Tips");
            }
        }
        public static string UIDlgQualitySetting_Heigher_Tips_Content
        {
            get
            {
                // The literal is the lookup key handed to the manager, so it has to stay spelled
                // exactly as written, Heigher included.
                return MultiLanguageManager.Instance.GetStringByID("UIDlgQualitySetting_Heigher_Tips_Content");
            }
        }
        public static string DlgPublicSetup_Tips
        {
            get
            {
                // The three DlgPublicSetup texts share a prefix but are looked up independently,
                // each with its own call.
                return MultiLanguageManager.Instance.GetStringByID("DlgPublicSetup_Tips");
            }
        }
        public static string DlgPublicSetup_Cancel_Confirm
        {
            get
            {
                return MultiLanguageManager.Instance.GetStringByID("DlgPublicSetup_Cancel_Confirm");
            }
        }
        public static string DlgPublicSetup_Apply_Confirm
        {
            get
            {
                return MultiLanguageManager.Instance.GetStringByID("DlgPublicSetup_Apply_Confirm");
            }
        }
        /// <summary>
        /// 箭头
        /// </summary>
        public static string Arrow
        {
            get
            {
                // The tool name IDs carry a PlayModeTools_ prefix that the property names drop, so
                // Arrow reads PlayModeTools_Arrow.
                return MultiLanguageManager.Instance.GetStringByID("PlayModeTools_Arrow");
            }
        }
        /// <summary>
        /// 画笔
        /// </summary>
        public static string Brush
        {
            get
            {
                return MultiLanguageManager.Instance.GetStringByID("PlayModeTools_Brush");
            }
        }
        /// <summary>
        /// 橡皮
        /// </summary>
        public static string Erase
        {
            get
            {
                // Erase reads PlayModeTools_Erase; the property and the ID suffix match here.
                return MultiLanguageManager.Instance.GetStringByID("PlayModeTools_Erase");
            }
        }
        /// <summary>
        /// 激光笔
        /// </summary>
        public static string LaserPen
        {
            get
            {
                // LaserPen reads PlayModeTools_Laser, so the property name does not give the ID
                // suffix in this case.
                return MultiLanguageManager.Instance.GetStringByID("PlayModeTools_Laser");
            }
        }
        /// <summary>
        /// 指向设置
        /// </summary>
        public static string PointerOptions
        {
            get
            {
                // Pointer and its options use MenuItem_ IDs, a different prefix from the tool
                // names above.
                return MultiLanguageManager.Instance.GetStringByID("MenuItem_Pointer_Options");
            }
        }
        /// <summary>
        /// 指向
        /// </summary>
        public static string Pointer
        {
            get
            {
                return MultiLanguageManager.Instance.GetStringByID("MenuItem_Pointer");
            }
        }
        /// <summary>
        /// 彩虹激光笔
        /// </summary>
        public static string Rainbow
        {
            get
            {
                // The three laser styles share the MenuItem_Laser_ prefix, and each property name
                // is just the style part of its ID.
                return MultiLanguageManager.Instance.GetStringByID("MenuItem_Laser_Rainbow");
            }
        }
        /// <summary>
        /// 桃花激光笔
        /// </summary>
        public static string PeachBlossom
        {
            get
            {
                return MultiLanguageManager.Instance.GetStringByID("MenuItem_Laser_PeachBlossom");
            }
        }
        /// <summary>
        /// 雪花激光笔
        /// </summary>
        public static string Snow
        {
            get
            {
                return MultiLanguageManager.Instance.GetStringByID("MenuItem_Laser_Snow");
            }
        }
        /// <summary>
        /// 普通画笔
        /// </summary>
        public static string NormalBrush
        {
            get
            {
                // The brush IDs also use the MenuItem_ prefix, which the property names leave out.
                return MultiLanguageManager.Instance.GetStringByID("MenuItem_Normal_Brush");
            }
        }
        /// <summary>
        /// 魔法画笔
        /// </summary>
        public static string MagicBrush
        {
            get
            {
                return MultiLanguageManager.Instance.GetStringByID("MenuItem_Magic_Brush");
            }
        }
        /// <summary>
        /// 开心笔
        /// </summary>
        public static string SmileBrush
        {
            get
            {
                // The three magic brush variants extend MenuItem_Magic_Brush with a suffix, and
                // each property name follows that suffix plus Brush.
                return MultiLanguageManager.Instance.GetStringByID("MenuItem_Magic_Brush_Smile");
            }
        }
        /// <summary>
        /// 伤心笔
        /// </summary>
        public static string ShineBrush
        {
            get
            {
                return MultiLanguageManager.Instance.GetStringByID("MenuItem_Magic_Brush_Shine");
            }
        }
        /// <summary>
        /// 酷笔
        /// </summary>
        public static string DazzleBrush
        {
            get
            {
                return MultiLanguageManager.Instance.GetStringByID("MenuItem_Magic_Brush_Dazzle");
            }
        }
        /// <summary>
        /// 笔触颜色设置
        /// </summary>
        public static string InkMarkColor
        {
            get
            {
                // Reads MenuItem_Ink_Mark_Color; the property name drops the prefix and the Color
                // part moves to the end.
                return MultiLanguageManager.Instance.GetStringByID("MenuItem_Ink_Mark_Color");
            }
        }
        /// <summary>
        /// 老师标记
        /// </summary>
        public static string ClearInkMark
        {
            get
            {
                // Reads MenuItem_Clear_Ink_Mark, while ClearInckMack further down reads
                // Clear_Ink_Mark, a separate ID without the prefix, so the two can hold different
                // texts.
                return MultiLanguageManager.Instance.GetStringByID("MenuItem_Clear_Ink_Mark");
            }
        }
        /// <summary>
        /// 箭头设置
        /// </summary>
        public static string ArrowOptions
        {
            get
            {
                // The arrow option IDs take the form MenuItem_Arrow_ plus the option, matching the
                // property name after Arrow.
                return MultiLanguageManager.Instance.GetStringByID("MenuItem_Arrow_Options");
            }
        }
        /// <summary>
        /// 箭头自动
        /// </summary>
        public static string ArrowAuto
        {
            get
            {
                return MultiLanguageManager.Instance.GetStringByID("MenuItem_Arrow_Auto");
            }
        }
        /// <summary>
        /// 箭头显示
        /// </summary>
        public static string ArrowVisiable
        {
            get
            {
                // Visiable and Invisiable are spelled the same in the property and the ID, so a
                // search for either finds both.
                return MultiLanguageManager.Instance.GetStringByID("MenuItem_Arrow_Visiable");
            }
        }
        /// <summary>
        /// 箭头消失
        /// </summary>
        public static string ArrowInvisiable
        {
            get
            {
                return MultiLanguageManager.Instance.GetStringByID("MenuItem_Arrow_Invisiable");
            }
        }
        /// <summary>
        /// 清除标记
        /// </summary>
        public static string ClearInckMack
        {
            get
            {
                // Reads the unprefixed Clear_Ink_Mark ID, not the MenuItem_ one used by
                // ClearInkMark.
                return MultiLanguageManager.Instance.GetStringByID("Clear_Ink_Mark");
            }
        }


        /// <summary>
        /// 导出界面提示
        /// </summary>
        public static string VideoRecord_DlgExportMovie_Toast_Tips
        {
            get
            {
                // Every VideoRecord_ property reads the ID left after removing that prefix from
                // its name; VideoRecord_DlgExportMovie_Toast_Tips, for example, reads
                // DlgExportMovie_Toast_Tips.
                return MultiLanguageManager.Instance.GetStringByID("DlgExportMovie_Toast_Tips");
            }
        }
        /// <summary>
        /// 删除视频完成
        /// </summary>
        public static string VideoRecord_DlgOutputResult_Toast_Tips
        {
            get
            {
                return MultiLanguageManager.Instance.GetStringByID("DlgOutputResult_Toast_Tips");
            }
        }
        /// <summary>
        /// 视频平均码率
        /// </summary>
        public static string VideoRecord_DlgQualitySetting_MouseTips_Kbps
        {
            get
            {
                // The Kbps and Fps tips are separate IDs under DlgQualitySetting_MouseTips_, one
                // text per value shown.
                return MultiLanguageManager.Instance.GetStringByID("DlgQualitySetting_MouseTips_Kbps");
            }
        }
        /// <summary>
        ///  视频平均帧数
        /// </summary>
        public static string VideoRecord_DlgQualitySetting_MouseTips_Fps
        {
            get
            {
                return MultiLanguageManager.Instance.GetStringByID("DlgQualitySetting_MouseTips_Fps");
            }
        }

        /// <summary>
        ///  暂停录制
        /// </summary>
        public static string VideoRecord_DlgRecording_MouseTips_PauseReord
        {
            get
            {
                // The recording tips all sit under DlgRecording_MouseTips_, and the suffix
                // spellings must match the language data exactly, Reord included.
                return MultiLanguageManager.Instance.GetStringByID("DlgRecording_MouseTips_PauseReord");
            }
        }
        /// <summary>
        ///  继续录制
        /// </summary>
        public static string VideoRecord_DlgRecording_MouseTips_ContineReord
        {
            get
            {
                return MultiLanguageManager.Instance.GetStringByID("DlgRecording_MouseTips_ContineReord");
            }
        }

        /// <summary>
        ///  录制音频
        /// </summary>
        public static string VideoRecord_DlgRecording_MouseTips_RecordAudio
        {
            get
            {
                return MultiLanguageManager.Instance.GetStringByID("DlgRecording_MouseTips_RecordAudio");
            }
        }
        /// <summary>
        /// 不录制音频
        /// </summary>
        public static string VideoRecord_DlgRecording_MouseTips_BidRecordAudio
        {
            get
            {
                // Holds the opposite of the RecordAudio tip above; the two are separate IDs, and
                // the caller picks one.
                return MultiLanguageManager.Instance.GetStringByID("DlgRecording_MouseTips_BidRecordAudio");
            }
        }
        /// <summary>
        /// 停止录制
        /// </summary>
        public static string VideoRecord_DlgRecording_MouseTips_StopReord
        {
            get
            {
                return MultiLanguageManager.Instance.GetStringByID("DlgRecording_MouseTips_StopReord");
            }
        }
        /// <summary>
        /// 收起记录小窗
        /// </summary>
        public static string VideoRecord_DlgRecording_MouseTips_HideReord
        {
            get
            {
                return MultiLanguageManager.Instance.GetStringByID("DlgRecording_MouseTips_HideReord");
            }
        }
        /// <summary>
        /// 重录制
        /// </summary>
        public static string VideoRecord_DlgRecording_MouseTips_RestartReord
        {
            get
            {
                return MultiLanguageManager.Instance.GetStringByID("DlgRecording_MouseTips_RestartReord");
            }
        }

        /// <summary>
        /// 点击此按钮，将会暂停录制
        /// </summary>
        public static string VideoRecord_NormalVideoRecorderUtility_StopRecordTip
        {
            get
            {
                // Reads an ID under NormalVideoRecorderUtility_, not the DlgRecording_ prefix used
                // by the tips above.
                return MultiLanguageManager.Instance.GetStringByID("NormalVideoRecorderUtility_StopRecordTip");
            }
        }
        /// <summary>
        /// 请稍等，正在合成视频，完成后可前往下载
        /// </summary>
        public static string VideoRecord_DlgOutputProgress_Tips
        {
            get
            {
                return MultiLanguageManager.Instance.GetStringByID("DlgOutputProgress_Tips");
            }
        }
        /// <summary>
        /// 请稍等，正在合成视频，文件较大耗时较久，完成后可前往下载
        /// </summary>
        public static string VideoRecord_DlgOutputProgress_Tips_BigFile
        {
            get
            {
                // A second variant of DlgOutputProgress_Tips with a _BigFile suffix; each getter
                // returns only its own text, so choosing between the two is left to the caller.
                return MultiLanguageManager.Instance.GetStringByID("DlgOutputProgress_Tips_BigFile");
            }
        }
        /// <summary>
        /// 质量差距较大，确定后将会增大文件体积影响性能
        /// </summary>
        public static string VideoRecord_DlgExportMovie_Quality_Tips
        {
            get
            {
                return MultiLanguageManager.Instance.GetStringByID("DlgExportMovie_Quality_Tips");
            }
        }
        /// <summary>
        /// 请耐心等待364秒...
        /// </summary>
        public static string VideoRecord_DlgOutputProgress_Container_TipTime
        {
            get
            {
                // Only the ID is passed, so the string comes back as the manager holds it; any
                // wait time in it is not filled in by this getter.
                return MultiLanguageManager.Instance.GetStringByID("DlgOutputProgress_Container_TipTime");
            }
        }
        /// <summary>
        /// 文件未保存
        /// </summary>
        public static string VideoRecord_DlgExportMovie_RecordType_NoRecording
        {
            get
            {
                // NoRecording and Recording are two IDs under DlgExportMovie_RecordType_, one for
                // each state.
                return MultiLanguageManager.Instance.GetStringByID("DlgExportMovie_RecordType_NoRecording");
            }
        }
        /// <summary>
        /// 文件已保存
        /// </summary>
        public static string VideoRecord_DlgExportMovie_RecordType_Recording
        {
            get
            {
                return MultiLanguageManager.Instance.GetStringByID("DlgExportMovie_RecordType_Recording");
            }
        }
        /// <summary>
        /// 当前录像未保存，是否退出并保存?
        /// </summary>
        public static string VideoRecord_NormalVideoRecorderUtility_Alert_Save
        {
            get
            {
                // The Save and NoSave alerts are separate IDs differing only in their last part.
                return MultiLanguageManager.Instance.GetStringByID("NormalVideoRecorderUtility_Alert_Save");
            }
        }
        /// <summary>
        /// 当前录像未保存，是否退出?
        /// </summary>
        public static string VideoRecord_NormalVideoRecorderUtility_Alert_NoSave
        {
            get
            {
                return MultiLanguageManager.Instance.GetStringByID("NormalVideoRecorderUtility_Alert_NoSave");
            }
        }



        /// <summary>
        /// A fixed literal rather than a manager lookup, so it reads the same whatever language is
        /// set; the filter strings that follow are fixed in the same way.
        /// </summary>
        public static string COMMON_DEFAYLT_TOOLNAME = "工具配置模板";
        /// <summary>
        /// 公共
        /// </summary>
        public static string COMMON_IMAGE_FILE_FILTER = "图片文件(*.jpg;*.png;*.gif;*.bmp;*.jpeg)\0*.jpg;*.png;*.gif;*.bmp;*.jpeg\0";
        /// <summary>
        /// 公共
        /// </summary>
        public static string COMMON_AUDIO_FILE_FILTER = "音频文件(*.mp3;*.wav;*.wma;*.ape;*.m4a;*.ogg)\0*.mp3;*.wav;*.wma;*.ape;*.m4a;*.ogg\0";
        /// <summary>
        /// 公共
        /// </summary>
        public static string COMMON_Video_FILE_FILTER = "视频文件(*.mp4;*.ogv;*.ogg;*.flv;*.mpeg;*.rmvb;*.rm;*.avi;*.mov;*.asf;*.wmv;*.3gp)\0*.mp4;*.ogv;*.ogg;*.flv;*.mpeg;*.rmvb;*.rm;*.avi;*.mov;*.asf;*.wmv;*.3gp\0";
        /// <summary>
        /// 公共
        /// </summary>
        public static string COMMON_PANORAMA_IMAGE_FILE_FILTER = "图片文件(*.jpg;*.jpeg;*.png;*.bmp)\0*.jpg;*.jpeg;*.png;*.bmp\0";
        /// <summary>
        /// 公共
        /// </summary>
        public static string COMMON_3DPPT_FILE_Save_FILTER = "YanYi File(*.3dpx)\0*.3dpx\0";
        /// <summary>
        /// 公共
        /// </summary>
        public static string COMMON_Config_Card_FILE_FILTER = "配置卡文件(*.3dcp)\0*.3dcp\0";

        /// <summary>
        /// Each OLD_ field holds a string equal to its own name and skips the manager; the NEW_
        /// fields below use the same suffixes.
        /// </summary>
        public static string OLD_Position = "OLD_Position";
        public static string OLD_Rotate = "OLD_Rotate";
        public static string OLD_Loscare = "OLD_Loscare";

        /// <summary>
        /// Width and Height follow the same pattern, each value being the field name itself.
        /// </summary>
        public static string OLD_Width = "OLD_Width";
        public static string OLD_Height = "OLD_Height";

        /// <summary>
        /// The NEW_ fields repeat the OLD_ suffixes, Loscare included, so the two sets line up one
        /// to one.
        /// </summary>
        public static string NEW_Position = "NEW_Position";
        public static string NEW_Rotate = "NEW_Rotate";
        public static string NEW_Loscare = "NEW_Loscare";

        public static string NEW_Width = "NEW_Width";
        public static string NEW_Height = "NEW_Height";

        /// <summary>
        /// Also equal to its own name, like the fields above.
        /// </summary>
        public static string Undo_Video = "Undo_Video";


        /// <summary>
        /// 设置语言类型
        /// </summary>
        public static class I18nLanguage
        {
            /// <summary>
            /// Culture tags in the language-region form of IETF language tags. Being const, their
            /// values are compiled into the code that uses them, unlike the static fields around
            /// them.
            /// </summary>
            public const string zh_CN = "zh-CN";
            public const string zh_HK = "zh-HK";
            public const string en_US = "en-US";
        }
        /// <summary>
        /// Like the OLD_ and NEW_ fields, these hold their own names as values.
        /// </summary>
        public static string CHANGE_VOLUME = "CHANGE_VOLUME";
        public static string Change_SvgFile = "Change_SvgFile";

        /// <summary>
        /// Card and layout identifiers, each equal to its own name; none of them goes through the
        /// manager.
        /// </summary>
        public static string CardRename = "CardRename";
        public static string Carddelete = "Carddelete";
        public static string CardAdd = "CardAdd";
        public static string ChangeLayout = "ChangeLayout";

        /// <summary>
        /// Page add and delete identifiers, again equal to their names.
        /// </summary>
        public static string DeleteCardPage = "DeleteCardPage";
        public static string AddCardPage = "AddCardPage";



        /// <summary>
        /// A resource path rather than an identifier or an ID, returned as a plain string with no
        /// lookup.
        /// </summary>
        public static string Card_TEXTURE_TOGGLE_Down = "UI/Card/btn_卡片_pre";
    }
}
