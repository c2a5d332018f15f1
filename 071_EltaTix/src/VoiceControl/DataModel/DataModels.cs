/*
 * Defines the serializable voice-control settings tree. A VoiceSetting holds a version and a list
 * of configs, and each config groups keyword commands under a VoiceConfigType. Each command names
 * a preview asset and lists the operations that trigger it, each with a wake-up phrase, a voice
 * phrase and a page index. VoiceControlAssetType holds the string tags that a command's AssetType
 * is compared against when a preview is chosen.
 */
using System;
using System.Collections.Generic;

namespace EltaTix.VoiceControl.DataModel
{
    public class VoiceControlAssetType
    {
        public const string AssetDefault = "";
        public const string AssetAnimation = "animation";
        public const string AssetAudio = "audio";
        public const string AssetAnimationFileWork = "filework";
        public const string AssetAnimationFileEncourage = "encourage";

    }

    [Serializable]
    public class VoiceSetting
    {
        public int Version;
        public List<VoiceControlConfig> Configs;
    }

    [Serializable]
    public class VoiceControlConfig
    {
        public string Title;
        public VoiceConfigType Type;
        public List<VoiceControlCommand> Commands;
    }

    [Serializable]
    public class VoiceControlCommand
    {
        public string KeyWord;
        public string AssetName;
        public string AssetType;
        public List<VoiceControlOperation> Items;
    }

    [Serializable]
    public class VoiceControlOperation
    {
        public string Guid;
        public string Title;
        public VoiceOperationType Type;
        public string WakeupCommond;
        public float WakeupDuration;
        public string VoiceCommond;
        public int JumpPageIndex;

        /// <summary>
        /// Member-wise copy. Every field is a value type or a string, so the copy shares no mutable
        /// state with the source.
        /// </summary>
        public VoiceControlOperation Clone()
        {

            VoiceControlOperation result = new VoiceControlOperation
            {
                Guid = Guid,
                Title = Title,
                Type = Type,
                WakeupCommond = WakeupCommond,
                WakeupDuration = WakeupDuration,
                VoiceCommond = VoiceCommond,
                JumpPageIndex = JumpPageIndex
            };
            return result;
        }
    }
}
