/*
 * Central table of string constants for the assistant. It holds file-system paths built from
 * Unity's streaming-assets folder and the user's Documents folder, asset bundle and asset names,
 * intent and slot-key names for JSON messages, JSON templates with numbered placeholders, and
 * on-screen and spoken Chinese text. Every member is a public static mutable string field with an
 * initializer. C# runs these initializers in textual order the first time the class is touched, so
 * later paths read the earlier ones they combine. Nothing rebuilds derived paths, so assigning a
 * new value to a base field such as PATH_ConfigDir after first use leaves every path built from it
 * unchanged.
 */
using System;
using System.IO;
using UnityEngine;

namespace AIAssistant
{
    public class StrConfig
    {
        /// <summary>
        /// Per-user root: the Documents folder joined with Unity's product name. For example, a
        /// product named Guide gives Documents\Guide. Everything under it is separate from the
        /// streaming-assets tree shipped with the build.
        /// </summary>
        public static string PATH_LocalTemp = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), Application.productName);
        /// <summary>
        /// A bare relative folder name, not joined to any root here, so whoever uses it must supply
        /// the base directory.
        /// </summary>
        public static string PATH_Dir_Photo = "Photo";
        /// <summary>
        /// StreamingAssets/ThirdPlugins/AIAssistant/Config, the parent folder of most config files
        /// below. It must stay above every field that combines it, or those initializers would read
        /// null.
        /// </summary>
        public static string PATH_ConfigDir = Path.Combine(Application.streamingAssetsPath, "ThirdPlugins", "AIAssistant", "Config");
        public static string PATH_StreamingAssets = Application.streamingAssetsPath;
        /// <summary>
        /// Path.Combine keeps the forward slash inside the second segment, so this resolves to
        /// StreamingAssets/AIAssistant/BubbleSettings. That is a sibling of ThirdPlugins, not the
        /// ThirdPlugins/AIAssistant folder used by PATH_ConfigDir.
        /// </summary>
        public static string PATH_BubbleSettingFolder = Path.Combine(PATH_StreamingAssets, "AIAssistant/BubbleSettings");
        /// <summary>
        /// Root of the UIOutput tree; the three fields that follow are its UIPanel, Bubble and
        /// ViewItems subfolders.
        /// </summary>
        public static string PATH_UIOUTPUT = Path.Combine(PATH_StreamingAssets, "UIOutput");
        public static string PATH_UIOUTPUT_UIPANEL = Path.Combine(PATH_UIOUTPUT, "UIPanel");
        public static string PATH_UIOUTPUT_BUBBLE = Path.Combine(PATH_UIOUTPUT, "Bubble");
        public static string PATH_UIOUTPUT_VIEWITEMS = Path.Combine(PATH_UIOUTPUT, "ViewItems");
        /// <summary>
        /// The product name appears twice here. For a product named Guide this is
        /// Documents/Guide/GuideAvatar.
        /// </summary>
        public static string PATH_CHARACTER_HEADFOLDER = Path.Combine(PATH_LocalTemp, Application.productName + "Avatar");
        /// <summary>
        /// The config files from here to PATH_UnityApp all sit directly in PATH_ConfigDir, and
        /// their extensions name their format (JSON, INI, XML).
        /// </summary>
        public static string PATH_menuConfig = Path.Combine(PATH_ConfigDir, "menu.json");
        public static string PATH_menuforkConfig = Path.Combine(PATH_ConfigDir, "menufork.json");
        public static string PATH_SettingConfig = Path.Combine(PATH_ConfigDir, "Setting.ini");
        public static string PATH_PhotoGrapherSetting = Path.Combine(PATH_ConfigDir, "PhotoGrapherSetting.json");
        public static string PATH_ChatBubbleSetting = Path.Combine(PATH_ConfigDir, "ChatBubbleSetting.json");
        public static string PATH_HaisiCharacterSetting = Path.Combine(PATH_ConfigDir, "CharacterHaisiSetting.json");
        public static string PATH_CharacterData = Path.Combine(PATH_ConfigDir, "Character.json");
        /// <summary>
        /// Per-user AI_Config folder under the Documents root. Only PATH_WebCamSetting is built
        /// from it in this class.
        /// </summary>
        public static string PATH_Global_Configuration = Path.Combine(PATH_LocalTemp, "AI_Config");
        /// <summary>
        /// Same file name as PATH_Local_WebCamSetting. This copy lives under the per-user Documents
        /// tree, while that one lives in the shipped config folder.
        /// </summary>
        public static string PATH_WebCamSetting = Path.Combine(PATH_Global_Configuration, "WebCameraSetting.json");
        /// <summary>
        /// Shipped copy of WebCameraSetting.json, next to the other config files in PATH_ConfigDir.
        /// </summary>
        public static string PATH_Local_WebCamSetting = Path.Combine(PATH_ConfigDir, "WebCameraSetting.json");
        public static string PATH_GESTURERECONGNIZER = Path.Combine(PATH_ConfigDir, "GestureRecongnizer.xml");
        public static string PATH_CharacterAnimation = Path.Combine(PATH_ConfigDir, "CharacterAnimation.ini");
        public static string PATH_UnityApp = Path.Combine(PATH_ConfigDir, "UnityApp.ini");
        /// <summary>
        /// Documents/&lt;product&gt;/Config, a per-user folder distinct from both PATH_ConfigDir
        /// and PATH_Global_Configuration.
        /// </summary>
        public static string PATH_Appdata_SettingFolder = Path.Combine(PATH_LocalTemp, "Config");
        /// <summary>
        /// A second Setting.ini. It is the per-user counterpart of PATH_SettingConfig, which points
        /// into the shipped config folder.
        /// </summary>
        public static string PATH_Appdata_SettingIniPath = Path.Combine(PATH_Appdata_SettingFolder, "Setting.ini");

        /// <summary>
        /// The same ThirdPlugins folder that contains AIAssistant/Config, so external executables
        /// and the config tree share one parent.
        /// </summary>
        public static string PATH_ExternalExe_Folder = Path.Combine(PATH_StreamingAssets, "ThirdPlugins");
        /// <summary>
        /// Full path to an executable inside its own NatureLanProcess subfolder of ThirdPlugins.
        /// </summary>
        public static string PATH_ExternalExe_Voice = Path.Combine(PATH_ExternalExe_Folder, "NatureLanProcess/NatureLanProcess.exe");

        /// <summary>
        /// Relative path with forward slashes, not anchored to any root. It points under the
        /// UIOutput/Bubble layout, and its file name is BUBBLETYPE_MiniBubble followed by .json.
        /// </summary>
        public static string PATH_Bubble_Minimize = "UIOutput/Bubble/MinimizeBubble.json";

        /// <summary>
        /// Built by string concatenation with backslash separators rather than Path.Combine. The
        /// resulting bundle folder is ThirdPlugins/AIAssistant/AssetBundle/Windows under streaming
        /// assets.
        /// </summary>
        public static string PATH_ABFolder = Application.streamingAssetsPath + "\\ThirdPlugins\\AIAssistant\\AssetBundle\\Windows";

        /// <summary>
        /// Asset bundle names are kept lowercase, which matches how Unity stores bundle names.
        /// </summary>
        public static string ABName_Effect = "aieffectres";
        public static string ABName_UIRes = "aiassistant_uires";
        public static string ABName_NPCRes = "ainpc";
        public static string ABName_CharacterDisplayRes = "characterdisplayres";
        public static string ABName_CharacterIconRes = "charactericonres";
        public static string ABName_LightEffect_Haisi = "lighteffect_haisi";
        public static string ABName_LightEffect_Weiqi = "lighteffect_weiqi";
        public static string ABName_PhotoGrapherRes = "photographerres";
        public static string ABName_AudioClips = "audioclips";
        public static string ABName_CharacterAnimatorController = "characteranimatorcontroller";
        public static string ABName_UIFrameRes = "uiframeres";
        public static string ABName_NormalAnimatorCtller = "normalanimatorcontroller";

        /// <summary>
        /// Name of one asset, not a bundle, unlike the ABName_ fields above it.
        /// </summary>
        public static string AssetName_PortraitorMask = "mask_portraitor";

        /// <summary>
        /// Holds the same string as ABName_UIFrameRes, so both names refer to one bundle.
        /// </summary>
        public static string AB_UIFrame = "uiframeres";
        public static string FILENAME_USERGUIDE = "UserGuide.ini";

        /// <summary>
        /// Identifier string for one coroutine, kept here so starting and stopping code can agree
        /// on the key.
        /// </summary>
        public static string COROUTINEID_CharacterTransition = "coroutine_CharacterTransition";

        /// <summary>
        /// Event channel names, followed by the function names sent on the bubble dialogue channel
        /// (Show, Hide, SetPosition, SetBubble).
        /// </summary>
        public static string Event_UIModule = "uiModule";
        public static string Event_BubbleDialogue = "BubbleDialogue";
        public static string Event_Func_Bubble_Show = "Show";
        public static string Event_Func_Bubble_Hide = "Hide";
        public static string Event_Func_Bubble_SetPosition = "SetPosition";
        public static string Event_Func_Bubble_SetBubble = "SetBubble";
        public static string ANIM_ActStart = "ActStart";
        public static string ANIM_ActReturn = "ActReturn";
        public static string ANIM_ActId = "ActId";
        public static string NAME_ChangeClothes = "更换服饰";
        /// <summary>
        /// Asset names for the default outfit and three alternatives.
        /// </summary>
        public static string Asset_ClothesDefault = "clothes_default";
        public static string Asset_BikiniPink = "bikini_pink";
        public static string Asset_BikiniGray = "bikini_gray";
        public static string Asset_BikiniPurple = "bikini_purple";
        /// <summary>
        /// Names of the list-menu, chat-bubble, backpack and input-bar UI assets.
        /// </summary>
        public static string Asset_ListMenu = "ListMenu";
        public static string Asset_ListMenuButton = "ListMenuButton";
        public static string Asset_ListMenuChildMenu = "ListMenuChildMenu";
        public static string Asset_ListMenuScrollMenu = "ListMenuScrollMenu";
        public static string Asset_ListMenuScrollBtn = "ListMenuScrollButton";
        public static string Asset_ListMenuToggle = "ListMenuToggle";
        public static string Asset_ChatBubble = "ChatBubble";
        public static string Asset_Backpack = "Backpack";
        public static string Asset_InputBar = "InputBar";


        /// <summary>
        /// Intent names. These are the values that go into the "intent" field of the MESSAGE_Temp
        /// templates. Most begin with 3D_, but this one and MESSAGE_Intent_Character_SpeechRandom
        /// do not.
        /// </summary>
        public static string MESSAGE_Intent_Custom = "Custom_Control";
        public static string MESSAGE_Intent_AppFork = "3D_AppFork";
        public static string MESSAGE_Intent_Menu = "3D_Item_Order";
        public static string MESSAGE_Intent_MenuInteractive = "3D_Menu_SetInteractable";
        public static string MESSAGE_Intent_Response_Touch = "3D_touchResponse";
        public static string MESSAGE_Intent_ChangeSize_Big = "3D_ChangeSize_Big";
        public static string MESSAGE_Intent_ChangeSize_Small = "3D_ChangeSize_Small";
        public static string MESSAGE_Intent_InitComplete = "3D_APPInitComplete";
        public static string MESSAGE_Intent_WindowInfo = "3D_WindowInfo";
        /// <summary>
        /// A Response_ name placed among the intents. Its value starts with 3D_Response_ like the
        /// other responses further down.
        /// </summary>
        public static string MESSAGE_Response_CharacterRectInfo = "3D_Response_CharacterRectInfo";
        public static string MESSAGE_Intent_Response_Menu = "3D_menuResponse";
        public static string MESSAGE_Intent_RequestWindowShowState = "3D_WindowShowState";
        public static string MESSAGE_Intent_WindowPosition = "3D_WindowChangePosition";
        public static string MESSAGE_Intent_WindowSize = "3D_WindowChangeSize";
        public static string MESSAGE_Intent_ShowCharacterSwitchUI = "3D_CharacterSwitchUI";
        public static string MESSAGE_Intent_CharacterTransformState = "3D_Character_TransformState";
        public static string MESSAGE_Intent_PhotoGrapher = "3D_PhotoGrapher";
        public static string MESSAGE_Intent_PhotoGrapher_Group = "3D_PhotoGrapher_GroupPhoto";
        public static string MESSAGE_Intent_Speech_Status = "3D_Speech_Status";
        public static string MESSAGE_Intent_PhotoGrapher_2DCodeRecieve = "3D_PhotoGrapher_2dCode";
        public static string MESSAGE_Intent_FaceShape = "3D_Face";
        public static string MESSAGE_Intent_Say = "3D_Say";
        public static string MESSAGE_Intent_Action = "3D_Action";
        public static string MESSAGE_Intent_Character_Speech = "3D_Character_Speech";
        /// <summary>
        /// Begins with Random_ rather than 3D_, so a check on the 3D_ prefix alone would not match
        /// it.
        /// </summary>
        public static string MESSAGE_Intent_Character_SpeechRandom = "Random_3D_Say";
        public static string MESSAGE_Intent_Character_bubbleText = "3D_Character_bubbleText";
        public static string MESSAGE_Intent_Character_Animation = "3D_Character_Animation";
        public static string MESSAGE_Intent_Character_Switch = "3D_Character_Switch";
        public static string MESSAGE_Intent_Character_SwitchUI = "3D_Character_SwitchUI";
        public static string MESSAGE_Intent_Character_Transform = "3D_Character_Transform";
        public static string MESSAGE_Intent_Character_FaceShaper = "3D_Character_FaceShaper";
        public static string MESSAGE_Intent_App = "3D_App";
        public static string MESSAGE_Intent_UI = "3D_UI";
        public static string MESSAGE_Intent_Window_Position = "3D_Window_Position";
        public static string MESSAGE_Intent_CharacterRectPosition = "3D_Window_CharacterRectPosition";
        public static string MESSAGE_Intent_Window_Size = "3D_Window_Size";
        public static string MESSAGE_Intent_Window_Size_H = "3D_Window_Size_H";
        public static string MESSAGE_Intent_Window_Size_W = "3D_Window_Size_W";
        public static string MESSAGE_Intent_Window_Position_X = "3D_Window_Position_X";
        public static string MESSAGE_Intent_Window_Position_Y = "3D_Window_Position_Y";

        public static string MESSAGE_Intent_Voice_Awake = "3D_Voice_Awake";
        public static string MESSAGE_Intent_Notifier = "3D_Notifier";
        public static string MESSAGE_Intent_CharacterTouch = "3D_Character_Touch";
        public static string MESSAGE_Intent_Window_Style = "3D_Window_Style";
        public static string MESSAGE_Intent_EventSource = "3D_Intent_EventSource";
        public static string MESSAGE_Intent_VolumeChanged = "3D_InterAction_VolumeChanged";
        public static string MESSAGE_Intent_Shake = "3D_InterAction_Shake";
        public static string MESSAGE_Intent_Window_SetRestrictedArea = "3D_Window_SetRestrictedArea";
        public static string MESSAGE_Intent_TimerControl = "3D_Timer_Control";
        public static string MESSAGE_Intent_MenuRemove = "3D_Menu_Remove";

        public static string MESSAGE_Intent_CharacterEx_Network = "3D_CharacterEx_Network";
        public static string MESSAGE_Intent_CharacterEx_Download = "3D_CharacterEx_Download";
        public static string MESSAGE_Intent_CharacterEx_Switch = "3D_CharacterEx_Switch";

        public static string MESSAGE_Intent_Character_Expression = "3D_Character_Expression";
        public static string MESSAGE_Intent_Character_Avatar = "3D_Character_Avatar";

        public static string MESSAGE_Intent_WaitTime = "3D_WaitTime";
        public static string MESSAGE_Intent_Menu_SpeekList_Add = "3D_Menu_SpeekList_Add";
        public static string MESSAGE_Intent_Menu_SpeekList_Remove = "3D_Menu_SpeekList_Remove";
        public static string MESSAGE_Intent_LeaveText_Set = "3D_LeaveText_Set";

        public static string MESSAGE_Intent_Character_SpeekParam = "3D_Character_SpeekParam";
        public static string MESSAGE_Intent_Character_Param = "3D_Character_Param";

        /// <summary>
        /// From here the values mostly use the 3D_Request_ and 3D_Response_ prefixes, marking
        /// queries and the replies to them.
        /// </summary>
        public static string MESSAGE_Response_WindowInfo = "3D_Response_WindowInfo";
        public static string MESSAGE_Intent_CharacterStatus = "3D_Request_CharacterStatus";
        public static string MESSAGE_Intent_CharacterInfo = "3D_Request_CharacterInfo";
        public static string MESSAGE_Intent_RequestWindowSP = "3D_Request_Window_SP";
        public static string MESSAGE_Response_CharacterStatus = "3D_Response_CharacterStatus";
        public static string MESSAGE_Response_NotifierEvent = "3D_Notifier_Event";
        public static string MESSAGE_Response_WindowStyle = "3D_Response_WindowStyle";
        public static string MESSAGE_Response_MeetingControl = "3D_Response_MeetingControl";
        public static string MESSAGE_Response_Avatar = "3D_Response_Character_Avatar";
        public static string MESSAGE_Response_CharacterEx_DownloadProcess = "3D_Response_CharacterEx_DownloadProcess";
        public static string MESSAGE_Response_CharacterEx_DownloadFinish = "3D_Response_CharacterEx_DownloadFinish";
        public static string MESSAGE_Response_CharacterEx_SwitchFinish = "3D_Response_CharacterEx_SwitchFinish";
        public static string MESSAGE_Response_CharacterEx_ShowMore = "3D_Response_CharacterEx_ShowMore";
        public static string MESSAGE_Response_CharacterEx_AppQuit = "3D_Response_CharacterEx_AppQuit";

        /// <summary>
        /// Same string as MESSAGE_Response_Avatar, so a receiver cannot tell the two apart by
        /// intent name alone.
        /// </summary>
        public static string MESSAGE_Response_CharacterEx_Avatar = "3D_Response_Character_Avatar";

        public static string MESSAGE_Response_AppQuit = "3D_Response_AppQuit";
        public static string MESSAGE_Response_Command_Complete = "3D_Response_CommandComplete";
        public static string MESSAGE_Response_EventCollect = "3D_Response_DataCollect";

        public static string MESSAGE_Intent_Voicelaunch = "3D_Voice_Launch";
        /// <summary>
        /// {0} is the intent, and {1} and {2} are the key and normValue of the single slot, both
        /// written inside quotes.
        /// </summary>
        public static string MESSAGE_Temp = @"{""intent"":""{0}"",""slots"":[{""key"":""{1}"",""normValue"":""{2}""}]}"; // 一个参数模板
        /// <summary>
        /// Each added slot takes the next pair of numbers. Slot n uses {2n-1} for its key and {2n}
        /// for its value, so the four-slot template ends at {8}.
        /// </summary>
        public static string MESSAGE_Temp_paramTwo = @"{""intent"":""{0}"",""slots"":[{""key"":""{1}"",""normValue"":""{2}""},{""key"":""{3}"",""normValue"":""{4}""}]}"; // 两个参数模板
        public static string MESSAGE_Temp_paramTree = @"{""intent"":""{0}"",""slots"":[{""key"":""{1}"",""normValue"":""{2}""},{""key"":""{3}"",""normValue"":""{4}""},{""key"":""{5}"",""normValue"":""{6}""}]}"; // 三个参数模板
        public static string MESSAGE_Temp_paramFour = @"{""intent"":""{0}"",""slots"":[{""key"":""{1}"",""normValue"":""{2}""},{""key"":""{3}"",""normValue"":""{4}""},{""key"":""{5}"",""normValue"":""{6}""},{""key"":""{7}"",""normValue"":""{8}""}]}"; // 四个参数模板
        /// <summary>
        /// Every value except timestamp {3} is written without quotes, so only numbers or JSON
        /// literals keep the result valid JSON. onPlayer is {6}.
        /// </summary>
        public static string MESSAGE_Temp_TouchResponse = "{\"eventType\":{0},\"x\":{1},\"y\":{2},\"timestamp\":\"{3}\",\"touchType\":{4},\"touchCount\":{5},\"onPlayer\":{6}}";

        /// <summary>
        /// x and y are placed unquoted as bare numbers.
        /// </summary>
        public static string MESSAGE_Temp_WindowInfo = "{\"x\":{0},\"y\":{1}}";
        /// <summary>
        /// requestId is {6} even though it appears first. {0} to {5} are isDisplay, x, y, width,
        /// height and style, and {7} to {10} are the character rectangle. Here normValue is a JSON
        /// object rather than a quoted string.
        /// </summary>
        public static string MESSAGE_Temp_WindowInfoResponse = @"{""intent"":""3D_Response_WindowInfo"",""slots"":[{""key"":""windowInfo"",""normValue"":{""requestId"":""{6}"",""isDisplay"":{0},""x"":{1},""y"":{2},""width"":{3},""height"":{4},""style"":{5},""characterX"":{7},""characterY"":{8},""characterW"":{9},""characterH"":{10}}}]}";
        /// <summary>
        /// Variant with both normal and minimum sizes. widthNor and heightNor use {3} and {4},
        /// widthMin and heightMin use {7} and {8}, and the character rectangle moves to {9} through
        /// {12}.
        /// </summary>
        public static string MESSAGE_Temp_WindowInfoResponse_SP = @"{""intent"":""3D_Response_WindowInfo_SP"",""slots"":[{""key"":""windowInfo"",""normValue"":{""requestId"":""{6}"",""isDisplay"":{0},""x"":{1},""y"":{2},""widthNor"":{3},""heightNor"":{4},""widthMin"":{7},""heightMin"":{8},""style"":{5},""characterX"":{9},""characterY"":{10},""characterW"":{11},""characterH"":{12}}}]}";

        /// <summary>
        /// The name {0} is quoted and the id {1} is a bare number. requestId {2} travels as a
        /// separate second slot rather than inside the object, and the first slot's key is
        /// windowInfo even though it carries character data.
        /// </summary>
        public static string MESSAGE_Temp_CharacterInfoResponse = @"{""intent"":""3D_Response_CharacterInfo"",""slots"":[{""key"":""windowInfo"",""normValue"":{""name"":""{0}"",""id"":{1}}},{""key"":""requestId"",""normValue"":""{2}""}]}";

        /// <summary>
        /// Slot key names, compared against the "key" field of incoming or outgoing slots.
        /// </summary>
        public static string MESSAGE_Key_menuMsg = "menuId";
        public static string MESSAGE_Key_touchMsg = "touchInfo";
        public static string MESSAGE_Key_InitState = "initState";
        public static string MESSAGE_Key_WindowPosition_Change = "windowPosition_Change";
        public static string MESSAGE_Key_PhotoGrapher_PhotoUrl = "photoUrl";
        public static string MESSAGE_Key_Type = "type";

        public static string MESSAGE_Key_SelfHWND = "selfHWND";
        public static string MESSAGE_Key_ParentHWND = "parentHWND";

        public static string MESSAGE_Key_RequestId = "requestId";

        /// <summary>
        /// Declared after the message constants, but PATH_ConfigDir is initialized earlier in the
        /// class, so this combine sees a built path.
        /// </summary>
        public static string PATH_ResourceDataBytes = Path.Combine(PATH_ConfigDir, "ResourcesData.bytes");

        #region Text
        /// <summary>
        /// User-facing Chinese text for speech and bubbles. Txt_GenerateCharacter carries one {0}
        /// placeholder for an argument.
        /// </summary>
        public static string Txt_CharacterSwitch_Greet = "你好，我的朋友！";
        public static string Txt_PhotoGrapher_TakeFullScreenPhoto = "准备拍照";
        public static string Txt_ShapeFace_OpenSpeech = "好的，请注视摄像头，对我说“拍照”";
        public static string Txt_ShapeFace_SuccessSpeech = "怎么样，很合适吧？不满意可以“重新拍照换脸”";
        public static string Txt_ShapeFace_FailureSpeech = "识别失败了，再来一次吧";
        public static string Txt_GroupPhoto_OpenSpeech = "请站在我身边，对我说“拍照”";
        public static string Txt_SelectUI_OpenSpeech = "告诉我，你喜欢的角色名字吧！";
        public static string Txt_SelectUI_TipSpeech = "请先选择你喜欢的导览员";
        public static string Txt_MicroPhone_NotExist = "未检测到你有语音输入设备，请检查你的设备状况！";
        public static string Txt_GreetForListen = "请问需要什么帮助?";
        public static string Txt_Loading = "正在加载...";
        public static string Txt_CharacterIniting = "正在初始化角色模块2.0";
        public static string Txt_GenerateCharacter = "正在生成角色:{0}";
        public static string Txt_Hide = "再见";
        public static string Txt_Reader_Open = "打开输入";
        public static string Txt_Reader_Close = "关闭输入";

        /// <summary>
        /// Tag names for stacked entries.
        /// </summary>
        public static string TAG_Stack_UIExit = "Stack_UIEXit";
        public static string TAG_Stack_TakePhoto = "Stack_TakePhoto";
        #endregion

        #region name config
        public static string CAM_Name_Face = "faceCamera";
        public static string CAM_Name_Photo = "photoCamera";
        #endregion

        #region Lock Name Config
        /// <summary>
        /// Lock name shared by code that takes photos.
        /// </summary>
        public static string LOCK_TakePhoto = "lock_photo";
        #endregion

        #region Layer Config

        /// <summary>
        /// Layer name, looked up by string.
        /// </summary>
        public static string Layer_CharacterEditor = "CharacterEditor";
        #endregion

        #region BubbleType Config

        /// <summary>
        /// Matches the file name in PATH_Bubble_Minimize without its .json extension.
        /// </summary>
        public static string BUBBLETYPE_MiniBubble = "MinimizeBubble";
        #endregion

        #region CommandQueueTag Config

        /// <summary>
        /// Tags naming separate command queues: a default queue and an interaction queue.
        /// </summary>
        public static string CMDQUEUE_Default = "default";
        public static string CMDQUEUE_InterAction = "interaction";
        #endregion

        #region message action config

        /// <summary>
        /// Action name used to route the window-info reply.
        /// </summary>
        public static string MessageActionName_SendWindowInfo = "ResponseWindowInfo";
        #endregion

        #region anim config
        public static string Character_Animation_Extend = "Extend";
        #endregion
    }
}
