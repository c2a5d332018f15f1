/*
 * Exposes text entries as static, read-only string properties on the partial class
 * MultiLanguageDef, with one property per lookup ID. Every getter passes a string literal to
 * MultiLanguageManager.Instance.GetStringByID and returns the result unchanged. Each literal is
 * spelled exactly like the property's own name. This part of the class declares no fields, so
 * every read reaches the manager through its static Instance member again. Many runs of properties
 * share an ID prefix, such as Common_, CSM_, EduRes_, MenuBar_, PhotoWall_ or ShapeExpandPart_.
 * The order in which the properties are declared has no effect on any lookup.
 */
using MultiLanguage;

namespace SylaTec
{

    public partial class MultiLanguageDef
    {
        /// <summary>
        /// This getter sets the pattern that every property below repeats. It is static and has no
        /// setter, so callers read it as MultiLanguageDef.Common_StartPlay_CurPage without an
        /// instance and cannot assign to it. The value is computed on each read rather than stored.
        /// Two reads can return different strings if what the manager returns for the same ID
        /// changes between them.
        /// </summary>
        public static string Common_StartPlay_CurPage
        {
            get
            {
               // The ID is a separate literal, not derived from the property name through nameof
               // or reflection. Renaming the property changes only what callers type; the same ID
               // is still looked up. Editing the literal changes which entry is fetched, even
               // though the property name stays the same.
               return MultiLanguageManager.Instance.GetStringByID("Common_StartPlay_CurPage");
            }
        }

        /// <summary>
        /// This property and Common_StartPlay_CurPage differ only in the ID they pass. The pair
        /// shows that the common stem of related IDs stays in each literal. Neither getter builds
        /// its ID from the other one.
        /// </summary>
        public static string Common_StartPlay_FirstPage
        {
            get
            {
               return MultiLanguageManager.Instance.GetStringByID("Common_StartPlay_FirstPage");
            }
        }

        /// <summary>
        /// Common_Text is looked up through the same shared Instance as every other entry. Callers
        /// that read several of these properties in a row all go through that one manager object,
        /// with no per-property state in between.
        /// </summary>
        public static string Common_Text
        {
            get
            {
               return MultiLanguageManager.Instance.GetStringByID("Common_Text");
            }
        }

        /// <summary>
        /// A worked case: reading MultiLanguageDef.Common_Tips_Scan_QR_Code evaluates
        /// MultiLanguageManager.Instance.GetStringByID("Common_Tips_Scan_QR_Code"). It then hands
        /// back whatever string that call returns, with no trimming, formatting or fallback applied
        /// here.
        /// </summary>
        public static string Common_Tips_Scan_QR_Code
        {
            get
            {
               return MultiLanguageManager.Instance.GetStringByID("Common_Tips_Scan_QR_Code");
            }
        }

        public static string Common_Transmission_record
        {
            get
            {
               return MultiLanguageManager.Instance.GetStringByID("Common_Transmission_record");
            }
        }

        public static string Common_Video_Setting
        {
            get
            {
               return MultiLanguageManager.Instance.GetStringByID("Common_Video_Setting");
            }
        }

        public static string Common_Win_Play
        {
            get
            {
               return MultiLanguageManager.Instance.GetStringByID("Common_Win_Play");
            }
        }

        /// <summary>
        /// Common_Yes, Common_Retry and Common_Exit are three short, independent entries. A caller
        /// that needs a different wording for just one of them changes only that entry's ID. The
        /// others are unaffected, because no getter reads another getter.
        /// </summary>
        public static string Common_Yes
        {
            get
            {
               return MultiLanguageManager.Instance.GetStringByID("Common_Yes");
            }
        }

        /// <summary>
        /// Adding an entry to this file means copying one of these blocks and setting both the
        /// property name and the literal. The existing entries keep the two identical, and the
        /// literal alone decides what is fetched.
        /// </summary>
        public static string Common_Retry
        {
            get
            {
               return MultiLanguageManager.Instance.GetStringByID("Common_Retry");
            }
        }

        public static string Common_Exit
        {
            get
            {
               return MultiLanguageManager.Instance.GetStringByID("Common_Exit");
            }
        }

        public static string Common_Model
        {
            get
            {
               return MultiLanguageManager.Instance.GetStringByID("Common_Model");
            }
        }

        public static string Common_WordCard
        {
            get
            {
               return MultiLanguageManager.Instance.GetStringByID("Common_WordCard");
            }
        }

        public static string Common_WorkHard_Loading
        {
            get
            {
               return MultiLanguageManager.Instance.GetStringByID("Common_WorkHard_Loading");
            }
        }

        /// <summary>
        /// The CSM_ run starts here and follows the same shape as the Common_ entries above. Only
        /// the prefix of the ID literal distinguishes the runs. Nothing in this class groups them
        /// into separate types or dictionaries.
        /// </summary>
        public static string CSM_JuniorHigh
        {
            get
            {
               return MultiLanguageManager.Instance.GetStringByID("CSM_JuniorHigh");
            }
        }

        /// <summary>
        /// CSM_LastStep and CSM_NextStep are separate lookups with separate IDs. A caller showing
        /// both reads two properties and so makes two GetStringByID calls.
        /// </summary>
        public static string CSM_LastStep
        {
            get
            {
               return MultiLanguageManager.Instance.GetStringByID("CSM_LastStep");
            }
        }

        public static string CSM_NextStep
        {
            get
            {
               return MultiLanguageManager.Instance.GetStringByID("CSM_NextStep");
            }
        }

        public static string CSM_PrepareLessons
        {
            get
            {
               return MultiLanguageManager.Instance.GetStringByID("CSM_PrepareLessons");
            }
        }

        /// <summary>
        /// CSM_Primary sits beside CSM_JuniorHigh and CSM_SeniorHigh, but the getters are
        /// alphabetical rather than grouped by meaning. Reordering them changes nothing at run
        /// time, because each one is self-contained.
        /// </summary>
        public static string CSM_Primary
        {
            get
            {
               return MultiLanguageManager.Instance.GetStringByID("CSM_Primary");
            }
        }

        public static string CSM_Select_ChildVersion
        {
            get
            {
               return MultiLanguageManager.Instance.GetStringByID("CSM_Select_ChildVersion");
            }
        }

        public static string CSM_SelectChapter
        {
            get
            {
               return MultiLanguageManager.Instance.GetStringByID("CSM_SelectChapter");
            }
        }

        public static string CSM_SelectCourse
        {
            get
            {
               return MultiLanguageManager.Instance.GetStringByID("CSM_SelectCourse");
            }
        }

        /// <summary>
        /// CSM_SelectCourseVersion and CSM_Select_ChildVersion use different underscore placement
        /// in both the property name and the literal. A search for one spelling will not find the
        /// other, so keep the exact characters when referring to either.
        /// </summary>
        public static string CSM_SelectCourseVersion
        {
            get
            {
               return MultiLanguageManager.Instance.GetStringByID("CSM_SelectCourseVersion");
            }
        }

        public static string CSM_SelectGrade
        {
            get
            {
               return MultiLanguageManager.Instance.GetStringByID("CSM_SelectGrade");
            }
        }

        public static string CSM_SelectPart
        {
            get
            {
               return MultiLanguageManager.Instance.GetStringByID("CSM_SelectPart");
            }
        }

        public static string CSM_SelectSection
        {
            get
            {
               return MultiLanguageManager.Instance.GetStringByID("CSM_SelectSection");
            }
        }

        public static string CSM_SelectSubject
        {
            get
            {
               return MultiLanguageManager.Instance.GetStringByID("CSM_SelectSubject");
            }
        }

        public static string CSM_SeniorHigh
        {
            get
            {
               return MultiLanguageManager.Instance.GetStringByID("CSM_SeniorHigh");
            }
        }

        public static string CSM_StartMaking
        {
            get
            {
               return MultiLanguageManager.Instance.GetStringByID("CSM_StartMaking");
            }
        }

        /// <summary>
        /// The CSM_Tips_ entries return the whole string from the manager. Any placeholders inside
        /// that string are not filled in by this getter, so a caller that needs formatting has to
        /// apply it after reading the property.
        /// </summary>
        public static string CSM_Tips_Congratulation
        {
            get
            {
               return MultiLanguageManager.Instance.GetStringByID("CSM_Tips_Congratulation");
            }
        }

        public static string CSM_Tips_FinishTip
        {
            get
            {
               return MultiLanguageManager.Instance.GetStringByID("CSM_Tips_FinishTip");
            }
        }

        /// <summary>
        /// The EduRes_ run begins here and is the largest group in this part of the class. As with
        /// the groups above, each getter is a single call with its own literal, and the ID text is
        /// case-sensitive as written here.
        /// </summary>
        public static string EduRes_3DResource
        {
            get
            {
               return MultiLanguageManager.Instance.GetStringByID("EduRes_3DResource");
            }
        }

        public static string EduRes_Abstract
        {
            get
            {
               return MultiLanguageManager.Instance.GetStringByID("EduRes_Abstract");
            }
        }

        /// <summary>
        /// EduRes_Apply_All_PPT and EduRes_Apply_CurPPT are neighbours whose IDs differ in more
        /// than one token. Copying one block to make a new entry requires editing the whole
        /// literal, not just its last word.
        /// </summary>
        public static string EduRes_Apply_All_PPT
        {
            get
            {
               return MultiLanguageManager.Instance.GetStringByID("EduRes_Apply_All_PPT");
            }
        }

        public static string EduRes_Apply_CurPPT
        {
            get
            {
               return MultiLanguageManager.Instance.GetStringByID("EduRes_Apply_CurPPT");
            }
        }

        public static string EduRes_Audition
        {
            get
            {
               return MultiLanguageManager.Instance.GetStringByID("EduRes_Audition");
            }
        }

        public static string EduRes_Course
        {
            get
            {
               return MultiLanguageManager.Instance.GetStringByID("EduRes_Course");
            }
        }

        public static string EduRes_Delete_All
        {
            get
            {
               return MultiLanguageManager.Instance.GetStringByID("EduRes_Delete_All");
            }
        }

        public static string EduRes_Delete_AllRecord
        {
            get
            {
               return MultiLanguageManager.Instance.GetStringByID("EduRes_Delete_AllRecord");
            }
        }

        public static string EduRes_Detail
        {
            get
            {
               return MultiLanguageManager.Instance.GetStringByID("EduRes_Detail");
            }
        }

        public static string EduRes_Downloaded
        {
            get
            {
               return MultiLanguageManager.Instance.GetStringByID("EduRes_Downloaded");
            }
        }

        public static string EduRes_Downloaded_Finish
        {
            get
            {
               return MultiLanguageManager.Instance.GetStringByID("EduRes_Downloaded_Finish");
            }
        }

        public static string EduRes_Edu_ResLibrary
        {
            get
            {
               return MultiLanguageManager.Instance.GetStringByID("EduRes_Edu_ResLibrary");
            }
        }

        public static string EduRes_Elec_Course
        {
            get
            {
               return MultiLanguageManager.Instance.GetStringByID("EduRes_Elec_Course");
            }
        }

        /// <summary>
        /// EduRes_Enter_Search_Keyword and EduRes_Search are independent. Reading one does not warm
        /// up or affect the other, since this class keeps no cache between reads.
        /// </summary>
        public static string EduRes_Enter_Search_Keyword
        {
            get
            {
               return MultiLanguageManager.Instance.GetStringByID("EduRes_Enter_Search_Keyword");
            }
        }

        public static string EduRes_Exercise
        {
            get
            {
               return MultiLanguageManager.Instance.GetStringByID("EduRes_Exercise");
            }
        }

        public static string EduRes_Exit_FullScreen
        {
            get
            {
               return MultiLanguageManager.Instance.GetStringByID("EduRes_Exit_FullScreen");
            }
        }

        public static string EduRes_Expand
        {
            get
            {
               return MultiLanguageManager.Instance.GetStringByID("EduRes_Expand");
            }
        }

        public static string EduRes_Expand_WordCard
        {
            get
            {
               return MultiLanguageManager.Instance.GetStringByID("EduRes_Expand_WordCard");
            }
        }

        public static string EduRes_File_Size
        {
            get
            {
               return MultiLanguageManager.Instance.GetStringByID("EduRes_File_Size");
            }
        }

        public static string EduRes_Filter
        {
            get
            {
               return MultiLanguageManager.Instance.GetStringByID("EduRes_Filter");
            }
        }

        public static string EduRes_Insert
        {
            get
            {
               return MultiLanguageManager.Instance.GetStringByID("EduRes_Insert");
            }
        }

        public static string EduRes_Insert_Course
        {
            get
            {
               return MultiLanguageManager.Instance.GetStringByID("EduRes_Insert_Course");
            }
        }

        public static string EduRes_Insert_ElecCourse
        {
            get
            {
               return MultiLanguageManager.Instance.GetStringByID("EduRes_Insert_ElecCourse");
            }
        }

        public static string EduRes_InteractExercise
        {
            get
            {
               return MultiLanguageManager.Instance.GetStringByID("EduRes_InteractExercise");
            }
        }

        public static string EduRes_Media
        {
            get
            {
               return MultiLanguageManager.Instance.GetStringByID("EduRes_Media");
            }
        }

        public static string EduRes_PackUp
        {
            get
            {
               return MultiLanguageManager.Instance.GetStringByID("EduRes_PackUp");
            }
        }

        public static string EduRes_Page
        {
            get
            {
               return MultiLanguageManager.Instance.GetStringByID("EduRes_Page");
            }
        }

        public static string EduRes_Pause_All
        {
            get
            {
               return MultiLanguageManager.Instance.GetStringByID("EduRes_Pause_All");
            }
        }

        public static string EduRes_PPTModel
        {
            get
            {
               return MultiLanguageManager.Instance.GetStringByID("EduRes_PPTModel");
            }
        }

        public static string EduRes_PreView_FullScreen
        {
            get
            {
               return MultiLanguageManager.Instance.GetStringByID("EduRes_PreView_FullScreen");
            }
        }

        public static string EduRes_Search
        {
            get
            {
               return MultiLanguageManager.Instance.GetStringByID("EduRes_Search");
            }
        }

        public static string EduRes_Start_All
        {
            get
            {
               return MultiLanguageManager.Instance.GetStringByID("EduRes_Start_All");
            }
        }

        public static string EduRes_SubjectTools
        {
            get
            {
               return MultiLanguageManager.Instance.GetStringByID("EduRes_SubjectTools");
            }
        }

        public static string EduRes_SubjectTools_Kit
        {
            get
            {
               return MultiLanguageManager.Instance.GetStringByID("EduRes_SubjectTools_Kit");
            }
        }

        /// <summary>
        /// The EduRes_SubjectTypes_ entries run from All to Science as separate properties rather
        /// than one indexed lookup. A new subject therefore needs its own property and literal in
        /// this block to be reachable through MultiLanguageDef.
        /// </summary>
        public static string EduRes_SubjectTypes_All
        {
            get
            {
               return MultiLanguageManager.Instance.GetStringByID("EduRes_SubjectTypes_All");
            }
        }

        public static string EduRes_SubjectTypes_Chinese
        {
            get
            {
               return MultiLanguageManager.Instance.GetStringByID("EduRes_SubjectTypes_Chinese");
            }
        }

        public static string EduRes_SubjectTypes_English
        {
            get
            {
               return MultiLanguageManager.Instance.GetStringByID("EduRes_SubjectTypes_English");
            }
        }

        public static string EduRes_SubjectTypes_Math
        {
            get
            {
               return MultiLanguageManager.Instance.GetStringByID("EduRes_SubjectTypes_Math");
            }
        }

        public static string EduRes_SubjectTypes_Physics
        {
            get
            {
               return MultiLanguageManager.Instance.GetStringByID("EduRes_SubjectTypes_Physics");
            }
        }

        public static string EduRes_SubjectTypes_Science
        {
            get
            {
               return MultiLanguageManager.Instance.GetStringByID("EduRes_SubjectTypes_Science");
            }
        }

        /// <summary>
        /// The EduRes_Tips_No_ entries continue here and resume further down after the EduRes_VR_
        /// entries. Their position in the file has no bearing on lookup, so a new tip can go in
        /// either place.
        /// </summary>
        public static string EduRes_Tips_No_3DRes
        {
            get
            {
                return MultiLanguageManager.Instance.GetStringByID("EduRes_Tips_No_3DRes");
            }
        }

        public static string EduRes_Tips_No_CourseRes
        {
            get
            {
               return MultiLanguageManager.Instance.GetStringByID("EduRes_Tips_No_CourseRes");
            }
        }

        public static string EduRes_Tips_No_PPTModelRes
        {
            get
            {
               return MultiLanguageManager.Instance.GetStringByID("EduRes_Tips_No_PPTModelRes");
            }
        }

        public static string EduRes_Tips_No_SubjectToolRes
        {
            get
            {
               return MultiLanguageManager.Instance.GetStringByID("EduRes_Tips_No_SubjectToolRes");
            }
        }

        public static string EduRes_Tips_No_WordCard
        {
            get
            {
               return MultiLanguageManager.Instance.GetStringByID("EduRes_Tips_No_WordCard");
            }
        }

        public static string EduRes_Totals
        {
            get
            {
               return MultiLanguageManager.Instance.GetStringByID("EduRes_Totals");
            }
        }

        public static string EduRes_Vi_Download
        {
            get
            {
               return MultiLanguageManager.Instance.GetStringByID("EduRes_Vi_Download");
            }
        }

        public static string EduRes_View_All_SubjectTools
        {
            get
            {
               return MultiLanguageManager.Instance.GetStringByID("EduRes_View_All_SubjectTools");
            }
        }

        public static string EduRes_View_More
        {
            get
            {
               return MultiLanguageManager.Instance.GetStringByID("EduRes_View_More");
            }
        }

        public static string EduRes_VR_Course
        {
            get
            {
               return MultiLanguageManager.Instance.GetStringByID("EduRes_VR_Course");
            }
        }

        public static string EduRes_VR_Res
        {
            get
            {
               return MultiLanguageManager.Instance.GetStringByID("EduRes_VR_Res");
            }
        }

        /// <summary>
        /// EduRes_VR_NORes and EduRes_VR_NOCourseRes keep their mixed-case spelling in the literal.
        /// The ID passed to GetStringByID is the exact text in quotes, so any change in letter case
        /// makes the getter ask for a different ID.
        /// </summary>
        public static string EduRes_VR_NORes
        {
            get
            {
                return MultiLanguageManager.Instance.GetStringByID("EduRes_VR_NORes");
            }
        }

        public static string EduRes_VR_NOCourseRes
        {
            get
            {
                return MultiLanguageManager.Instance.GetStringByID("EduRes_VR_NOCourseRes");
            }
        }

        public static string EduRes_Tips_No_Image
        {
            get
            {
                return MultiLanguageManager.Instance.GetStringByID("EduRes_Tips_No_Image");
            }
        }

        public static string EduRes_Tips_No_Video
        {
            get
            {
                return MultiLanguageManager.Instance.GetStringByID("EduRes_Tips_No_Video");
            }
        }

        public static string EduRes_Tips_No_Flash
        {
            get
            {
                return MultiLanguageManager.Instance.GetStringByID("EduRes_Tips_No_Flash");
            }
        }
        /// <summary>
        /// This block directly follows the previous closing brace without a blank line. It is still
        /// an ordinary property declaration with the same single-call getter as its neighbours.
        /// </summary>
        public static string EduRes_Tips_No_Audio
        {
            get
            {
                return MultiLanguageManager.Instance.GetStringByID("EduRes_Tips_No_Audio");
            }
        }

        /// <summary>
        /// The getters from here to EduRes_Wordcard_Preview use a one-line accessor body, but the
        /// behaviour is the same as in the expanded form. Each still makes one call to
        /// GetStringByID with a literal equal to its property name.
        /// </summary>
        public static string EduRes_BtnMore
        {
            get { return MultiLanguageManager.Instance.GetStringByID("EduRes_BtnMore"); }
        }

        public static string EduRes_BtnLoading
        {
            get { return MultiLanguageManager.Instance.GetStringByID("EduRes_BtnLoading"); }
        }

        public static string EduRes_LoadingWait
        {
            get { return MultiLanguageManager.Instance.GetStringByID("EduRes_LoadingWait"); }
        }

        public static string EduRes_Wordcard_Preview
        {
            get { return MultiLanguageManager.Instance.GetStringByID("EduRes_Wordcard_Preview"); }
        }

        /// <summary>
        /// The ExpandRightHand_ run uses the same lookup as the other groups.
        /// ExpandRightHand_TextOutLine and ShapeExpandPart_TextOutLine are distinct properties with
        /// distinct IDs, so each one is fetched separately.
        /// </summary>
        public static string ExpandRightHand_Animation
        {
            get
            {
                return MultiLanguageManager.Instance.GetStringByID("ExpandRightHand_Animation");
            }
        }

        public static string ExpandRightHand_Frame
        {
            get
            {
                return MultiLanguageManager.Instance.GetStringByID("ExpandRightHand_Frame");
            }
        }

        public static string ExpandRightHand_Chart
        {
            get
            {
                return MultiLanguageManager.Instance.GetStringByID("ExpandRightHand_Chart");
            }
        }

        public static string ExpandRightHand_ImageWall
        {
            get
            {
                return MultiLanguageManager.Instance.GetStringByID("ExpandRightHand_ImageWall");
            }
        }

        public static string ExpandRightHand_Shape
        {
            get
            {
                return MultiLanguageManager.Instance.GetStringByID("ExpandRightHand_Shape");
            }
        }

        public static string ExpandRightHand_TextOutLine
        {
            get
            {
                return MultiLanguageManager.Instance.GetStringByID("ExpandRightHand_TextOutLine");
            }
        }

        /// <summary>
        /// The MenuBar_ entries begin here. MenuBar_Chart is a separate property from
        /// ExpandRightHand_Chart, and the two pass different literals, so changing one does not
        /// change the other.
        /// </summary>
        public static string MenuBar_ArtText
        {
            get
            {
                return MultiLanguageManager.Instance.GetStringByID("MenuBar_ArtText");
            }
        }

        public static string MenuBar_Audio
        {
            get
            {
                return MultiLanguageManager.Instance.GetStringByID("MenuBar_Audio");
            }
        }

        public static string MenuBar_Chart
        {
            get
            {
                return MultiLanguageManager.Instance.GetStringByID("MenuBar_Chart");
            }
        }

        public static string MenuBar_Table
        {
            get
            {
                return MultiLanguageManager.Instance.GetStringByID("MenuBar_Table");
            }
        }

        public static string MenuBar_3dModel
        {
            get
            {
                return MultiLanguageManager.Instance.GetStringByID("MenuBar_3dModel");
            }
        }

        public static string MenuBar_Formula
        {
            get
            {
                return MultiLanguageManager.Instance.GetStringByID("MenuBar_Formula");
            }
        }

        public static string MenuBar_InsertMore
        {
            get
            {
                return MultiLanguageManager.Instance.GetStringByID("MenuBar_InsertMore");
            }
        }

        public static string MenuBar_Copy
        {
            get
            {
                return MultiLanguageManager.Instance.GetStringByID("MenuBar_Copy");
            }
        }

        public static string MenuBar_Cut
        {
            get
            {
                return MultiLanguageManager.Instance.GetStringByID("MenuBar_Cut");
            }
        }

        public static string MenuBar_Default_Styles
        {
            get
            {
                return MultiLanguageManager.Instance.GetStringByID("MenuBar_Default_Styles");
            }
        }

        public static string MenuBar_Export
        {
            get
            {
                return MultiLanguageManager.Instance.GetStringByID("MenuBar_Export");
            }
        }

        public static string MenuBar_Switch
        {
            get
            {
                return MultiLanguageManager.Instance.GetStringByID("MenuBar_Switch");
            }
        }

        public static string MenuBar_Flash
        {
            get
            {
                return MultiLanguageManager.Instance.GetStringByID("MenuBar_Flash");
            }
        }

        public static string MenuBar_Format
        {
            get
            {
                return MultiLanguageManager.Instance.GetStringByID("MenuBar_Format");
            }
        }

        public static string MenuBar_Play
        {
            get
            {
                return MultiLanguageManager.Instance.GetStringByID("MenuBar_Play");
            }
        }

        /// <summary>
        /// This property and its literal both use the spelling Menubar_HyperLink. Code that refers
        /// to it must match that case exactly, and the ID fetched is the quoted text.
        /// </summary>
        public static string Menubar_HyperLink
        {
            get
            {
                return MultiLanguageManager.Instance.GetStringByID("Menubar_HyperLink");
            }
        }

        public static string MenuBar_Image
        {
            get
            {
                return MultiLanguageManager.Instance.GetStringByID("MenuBar_Image");
            }
        }

        public static string MenuBar_Image_Wall
        {
            get
            {
                return MultiLanguageManager.Instance.GetStringByID("MenuBar_Image_Wall");
            }
        }

        public static string MenuBar_Knowledge_Cards
        {
            get
            {
                return MultiLanguageManager.Instance.GetStringByID("MenuBar_Knowledge_Cards");
            }
        }

        public static string MenuBar_Movie
        {
            get
            {
                return MultiLanguageManager.Instance.GetStringByID("MenuBar_Movie");
            }
        }

        public static string MenuBar_New
        {
            get
            {
                return MultiLanguageManager.Instance.GetStringByID("MenuBar_New");
            }
        }

        public static string MenuBar_NewPage
        {
            get
            {
                return MultiLanguageManager.Instance.GetStringByID("MenuBar_NewPage");
            }
        }

        public static string MenuBar_Open
        {
            get
            {
                return MultiLanguageManager.Instance.GetStringByID("MenuBar_Open");
            }
        }

        public static string MenuBar_Paste
        {
            get
            {
                return MultiLanguageManager.Instance.GetStringByID("MenuBar_Paste");
            }
        }

        public static string MenuBar_Recover
        {
            get
            {
                return MultiLanguageManager.Instance.GetStringByID("MenuBar_Recover");
            }
        }

        public static string MenuBar_Save
        {
            get
            {
                return MultiLanguageManager.Instance.GetStringByID("MenuBar_Save");
            }
        }

        public static string MenuBar_Shape
        {
            get
            {
                return MultiLanguageManager.Instance.GetStringByID("MenuBar_Shape");
            }
        }

        public static string MenuBar_Symbol
        {
            get
            {
                return MultiLanguageManager.Instance.GetStringByID("MenuBar_Symbol");
            }
        }

        public static string MenuBar_Question
        {
            get
            {
                return MultiLanguageManager.Instance.GetStringByID("MenuBar_Question");
            }
        }

        public static string MenuBar_Text
        {
            get
            {
                return MultiLanguageManager.Instance.GetStringByID("MenuBar_Text");
            }
        }

        public static string MenuBar_Text_Background
        {
            get
            {
                return MultiLanguageManager.Instance.GetStringByID("MenuBar_Text_Background");
            }
        }

        public static string MenuBar_Text_Horizontal
        {
            get
            {
                return MultiLanguageManager.Instance.GetStringByID("MenuBar_Text_Horizontal");
            }
        }

        public static string MenuBar_Text_Vertical
        {
            get
            {
                return MultiLanguageManager.Instance.GetStringByID("MenuBar_Text_Vertical");
            }
        }

        public static string MenuBar_Undo
        {
            get
            {
                return MultiLanguageManager.Instance.GetStringByID("MenuBar_Undo");
            }
        }

        /// <summary>
        /// OptionBar_CommonSettings is the only OptionBar_ entry in this part of the class. It
        /// still follows the uniform single-lookup getter.
        /// </summary>
        public static string OptionBar_CommonSettings
        {
            get
            {
                return MultiLanguageManager.Instance.GetStringByID("OptionBar_CommonSettings");
            }
        }

        public static string PageEffect_Current_Theme
        {
            get
            {
                return MultiLanguageManager.Instance.GetStringByID("PageEffect_Current_Theme");
            }
        }

        /// <summary>
        /// The literal here is spelled exactly as the property name, PageEffect_Dynamic_Eeffects.
        /// The lookup uses that quoted text as written.
        /// </summary>
        public static string PageEffect_Dynamic_Eeffects
        {
            get
            {
                return MultiLanguageManager.Instance.GetStringByID("PageEffect_Dynamic_Eeffects");
            }
        }

        public static string PageEffect_Turn_Effects
        {
            get
            {
                return MultiLanguageManager.Instance.GetStringByID("PageEffect_Turn_Effects");
            }
        }

        public static string PageEffect_PushPull_Effects
        {
            get
            {
                return MultiLanguageManager.Instance.GetStringByID("PageEffect_PushPull_Effects");
            }
        }

        public static string PageEffect_More_Theme
        {
            get
            {
                return MultiLanguageManager.Instance.GetStringByID("PageEffect_More_Theme");
            }
        }

        /// <summary>
        /// The PhotoFrame_ entries are five independent getters. PhotoFrame_Thick and
        /// PhotoFrame_Thin share no code beyond the repeated call pattern.
        /// </summary>
        public static string PhotoFrame_Border_Width
        {
            get
            {
                return MultiLanguageManager.Instance.GetStringByID("PhotoFrame_Border_Width");
            }
        }

        public static string PhotoFrame_Clear_Border
        {
            get
            {
                return MultiLanguageManager.Instance.GetStringByID("PhotoFrame_Clear_Border");
            }
        }

        public static string PhotoFrame_Image_Border
        {
            get
            {
                return MultiLanguageManager.Instance.GetStringByID("PhotoFrame_Image_Border");
            }
        }

        public static string PhotoFrame_Thick
        {
            get
            {
                return MultiLanguageManager.Instance.GetStringByID("PhotoFrame_Thick");
            }
        }

        public static string PhotoFrame_Thin
        {
            get
            {
                return MultiLanguageManager.Instance.GetStringByID("PhotoFrame_Thin");
            }
        }

        public static string PhotoWall_AdaptiveView
        {
            get
            {
                return MultiLanguageManager.Instance.GetStringByID("PhotoWall_AdaptiveView");
            }
        }

        public static string PhotoWall_AddImage
        {
            get
            {
                return MultiLanguageManager.Instance.GetStringByID("PhotoWall_AddImage");
            }
        }

        public static string PhotoWall_DisplayMode
        {
            get
            {
                return MultiLanguageManager.Instance.GetStringByID("PhotoWall_DisplayMode");
            }
        }

        public static string PhotoWall_DisplaySetting
        {
            get
            {
                return MultiLanguageManager.Instance.GetStringByID("PhotoWall_DisplaySetting");
            }
        }

        public static string PhotoWall_ImageEditing
        {
            get
            {
                return MultiLanguageManager.Instance.GetStringByID("PhotoWall_ImageEditing");
            }
        }

        public static string PhotoWall_Manual_Play
        {
            get
            {
                return MultiLanguageManager.Instance.GetStringByID("PhotoWall_Manual_Play");
            }
        }

        /// <summary>
        /// PhotoWall_Mode_A, PhotoWall_Mode_B and PhotoWall_Mode_C differ only in their final
        /// letter. A new mode would need one more property with a matching literal, since nothing
        /// here builds the ID from a letter or index.
        /// </summary>
        public static string PhotoWall_Mode_A
        {
            get
            {
                return MultiLanguageManager.Instance.GetStringByID("PhotoWall_Mode_A");
            }
        }

        public static string PhotoWall_Mode_B
        {
            get
            {
                return MultiLanguageManager.Instance.GetStringByID("PhotoWall_Mode_B");
            }
        }

        public static string PhotoWall_Mode_C
        {
            get
            {
                return MultiLanguageManager.Instance.GetStringByID("PhotoWall_Mode_C");
            }
        }

        public static string PhotoWall_OriginalSize
        {
            get
            {
                return MultiLanguageManager.Instance.GetStringByID("PhotoWall_OriginalSize");
            }
        }

        public static string PhotoWall_OtherSettings
        {
            get
            {
                return MultiLanguageManager.Instance.GetStringByID("PhotoWall_OtherSettings");
            }
        }

        public static string PhotoWall_PlayMode
        {
            get
            {
                return MultiLanguageManager.Instance.GetStringByID("PhotoWall_PlayMode");
            }
        }

        /// <summary>
        /// SHAPE_MOREWIDTH is upper case in both the name and the literal, unlike the Shape_
        /// entries after it. Lookup uses the literal exactly, so callers must keep this casing.
        /// </summary>
        public static string SHAPE_MOREWIDTH
        {
            get
            {
                return MultiLanguageManager.Instance.GetStringByID("SHAPE_MOREWIDTH");
            }
        }

        /// <summary>
        /// The Shape_ run passes IDs beginning with "Shape_". The later property named just Shape
        /// passes the bare ID "Shape". These are separate lookups.
        /// </summary>
        public static string Shape_3DEffect
        {
            get
            {
                return MultiLanguageManager.Instance.GetStringByID("Shape_3DEffect");
            }
        }

        public static string Shape_Change_Shape
        {
            get
            {
                return MultiLanguageManager.Instance.GetStringByID("Shape_Change_Shape");
            }
        }

        public static string Shape_Edit_Shape
        {
            get
            {
                return MultiLanguageManager.Instance.GetStringByID("Shape_Edit_Shape");
            }
        }

        public static string Shape_OutLine
        {
            get
            {
                return MultiLanguageManager.Instance.GetStringByID("Shape_OutLine");
            }
        }

        public static string Shape_ShpeStyle
        {
            get
            {
                return MultiLanguageManager.Instance.GetStringByID("Shape_ShpeStyle");
            }
        }

        public static string Shape_Title_Label
        {
            get
            {
                return MultiLanguageManager.Instance.GetStringByID("Shape_Title_Label");
            }
        }

        public static string Shape_Title_Star
        {
            get
            {
                return MultiLanguageManager.Instance.GetStringByID("Shape_Title_Star");
            }
        }

        public static string Shape_OtherArrowTip
        {
            get
            {
                return MultiLanguageManager.Instance.GetStringByID("Shape_OtherArrowTip");
            }
        }

        /// <summary>
        /// The ShapeExpandPart_ run covers line, fill and colour entries. ShapeExpandPart_None,
        /// ShapeExpandPart_NoFill and ShapeExpandPart_NoLine are three separate IDs, each fetched
        /// by its own getter.
        /// </summary>
        public static string ShapeExpandPart_Clear
        {
            get
            {
                return MultiLanguageManager.Instance.GetStringByID("ShapeExpandPart_Clear");
            }
        }

        public static string ShapeExpandPart_Color
        {
            get
            {
                return MultiLanguageManager.Instance.GetStringByID("ShapeExpandPart_Color");
            }
        }

        public static string ShapeExpandPart_Fill
        {
            get
            {
                return MultiLanguageManager.Instance.GetStringByID("ShapeExpandPart_Fill");
            }
        }

        public static string ShapeExpandPart_Imaginaryline
        {
            get
            {
                return MultiLanguageManager.Instance.GetStringByID("ShapeExpandPart_Imaginaryline");
            }
        }

        public static string ShapeExpandPart_Line
        {
            get
            {
                return MultiLanguageManager.Instance.GetStringByID("ShapeExpandPart_Line");
            }
        }

        public static string ShapeExpandPart_LineWidth
        {
            get
            {
                return MultiLanguageManager.Instance.GetStringByID("ShapeExpandPart_LineWidth");
            }
        }

        public static string ShapeExpandPart_NoFill
        {
            get
            {
                return MultiLanguageManager.Instance.GetStringByID("ShapeExpandPart_NoFill");
            }
        }

        public static string ShapeExpandPart_NoLine
        {
            get
            {
                return MultiLanguageManager.Instance.GetStringByID("ShapeExpandPart_NoLine");
            }
        }

        public static string ShapeExpandPart_None
        {
            get
            {
                return MultiLanguageManager.Instance.GetStringByID("ShapeExpandPart_None");
            }
        }

        public static string ShapeExpandPart_Pound
        {
            get
            {
                return MultiLanguageManager.Instance.GetStringByID("ShapeExpandPart_Pound");
            }
        }

        public static string ShapeExpandPart_PureColor
        {
            get
            {
                return MultiLanguageManager.Instance.GetStringByID("ShapeExpandPart_PureColor");
            }
        }

        /// <summary>
        /// This property and its literal both read ShapeExpangPart_PureColorFill, which differs
        /// from the ShapeExpandPart_ prefix around it. Searches for the surrounding prefix will not
        /// find this entry.
        /// </summary>
        public static string ShapeExpangPart_PureColorFill
        {
            get
            {
                return MultiLanguageManager.Instance.GetStringByID("ShapeExpangPart_PureColorFill");
            }
        }

        /// <summary>
        /// Shape passes the single-word ID "Shape". It is placed among the ShapeExpandPart_ entries
        /// but belongs to no prefix run.
        /// </summary>
        public static string Shape
        {
            get
            {
                return MultiLanguageManager.Instance.GetStringByID("Shape");
            }
        }

        public static string ShapeExpandPart_RealLine
        {
            get
            {
                return MultiLanguageManager.Instance.GetStringByID("ShapeExpandPart_RealLine");
            }
        }

        public static string ShapeExpandPart_RowStyle
        {
            get
            {
                return MultiLanguageManager.Instance.GetStringByID("ShapeExpandPart_RowStyle");
            }
        }

        public static string ShapeExpandPart_TextOutLine
        {
            get
            {
                return MultiLanguageManager.Instance.GetStringByID("ShapeExpandPart_TextOutLine");
            }
        }

        public static string ShapeExpandPart_Transparent
        {
            get
            {
                return MultiLanguageManager.Instance.GetStringByID("ShapeExpandPart_Transparent");
            }
        }

        /// <summary>
        /// The TitleBar_ run closes this part of the class. Its five getters follow the same rule
        /// as every other property here: one call to GetStringByID with the property's own name as
        /// the literal, and the returned string is passed straight to the caller.
        /// </summary>
        public static string TitleBar_About
        {
            get
            {
               return MultiLanguageManager.Instance.GetStringByID("TitleBar_About");
            }
        }

        public static string TitleBar_CheckUpdate
        {
            get
            {
               return MultiLanguageManager.Instance.GetStringByID("TitleBar_CheckUpdate");
            }
        }

        public static string TitleBar_PPT
        {
            get
            {
               return MultiLanguageManager.Instance.GetStringByID("TitleBar_PPT");
            }
        }

        public static string TitleBar_RestoreBackup
        {
            get
            {
               return MultiLanguageManager.Instance.GetStringByID("TitleBar_RestoreBackup");
            }
        }

        public static string TitleBar_Settings
        {
            get
            {
               return MultiLanguageManager.Instance.GetStringByID("TitleBar_Settings");
            }
        }
    }
}
