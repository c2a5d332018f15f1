/*
 * Converts imported animation entries into editor action records. GetActionIdByType sends a preset
 * name string to a lookup for its animation category and returns an ActionTypeID, with isSupport
 * reporting whether the match is exact or a fallback. CreateActionData takes that ID, finds its
 * default settings in DefaultAction, has ActionModule create the action for the item, and copies
 * start, speed, hide and audio settings from the AnimData. A None ID, an empty target id or a
 * missing default entry yields null. The class keeps no state of its own, and each lookup is an
 * exact, case-sensitive string switch.
 */
using System.IO;
using PriviZo.ActionComponent;
using PriviZo.PPTParse;
using GarreLor;

namespace SylaTec.LO
{
    internal class LOActionDataFactory
    {
        /// <summary>
        /// Returns null in three cases: actionID is None, the AnimData has no target id, or no
        /// default entry exists for the ID (or the defaults table is null). Callers must handle
        /// null. isSupport from the lookups is not read here, so fallback IDs still produce a full
        /// action.
        /// </summary>
        public ActionData CreateActionData(AnimData animData, ActionTypeID actionID, string itemId)
        {
            if (actionID == ActionTypeID.None)
            {
                return null;    
            }
            
            ActionData actionData = null;
            // An animation without a target id gets no action, even when its preset name was
            // recognised.
            if (string.IsNullOrEmpty(animData.AnimTargetId) == false
                && DefaultAction.Instance.AllActionInfoDic != null)
            {
                // The dictionary is keyed by the integer value of ActionTypeID. A missing key
                // leaves defautInfo null, and the method then returns null.
                DefaultAction.Instance.AllActionInfoDic.TryGetValue((int) actionID, out var defautInfo);
                if (defautInfo != null)
                {
                    // The created action's type comes from the default entry's actionNumId, not
                    // directly from actionID. The lines below dereference actionData without a
                    // null check, so CreateAction is expected to return an instance here.
                    actionData = ActionModule.Instance.CreateAction(itemId,
                        (ActionTypeID) defautInfo.actionNumId);
                    actionData.actionTemplateId = defautInfo.actionTemplateId;
                    actionData.groupId = defautInfo.groupId;
                    actionData.startType = GetActionDataStartType(animData.AnimStartType);
                    // The speed enum is matched by member name between the two enum types. If the
                    // name has no counterpart, TryParse fails and speedType keeps the value
                    // CreateAction gave it.
                    if (System.Enum.TryParse(animData.SpeedType.ToString(), out PriviZo.ActionComponent.ActionSpeedType speedType)) actionData.speedType = speedType;
                    actionData.animPresetSubType = animData.AnimPresetSubType;
                    actionData.isPlayOverHide = animData.isPlayOverHide;

                    // isNextClickHide is only derived when the action does not already hide at the
                    // end of playback. Otherwise it keeps its created value. It becomes true only
                    // for the exact target state "hidden".
                    if (!actionData.isPlayOverHide)
                    {
                        actionData.isNextClickHide = animData.AnimTo == "hidden";
                    }

                    // May set soundPath and soundId from the resource cache when the audio file
                    // exists on disk.
                    GetAudioCacheID(animData, actionData);
                    // These three assignments run whether or not an audio path was given, the file
                    // exists or caching succeeded, so every created action is marked with a custom
                    // sound type.
                    actionData.soundPath = animData.AnimAudioFilePath;
                    actionData.soundType = ActionSoundType.Custom;
                    actionData.itemId = itemId;
                }
            }

            return actionData;
        }

        /// <summary>
        /// Does nothing unless the path is non-empty and File.Exists finds it. It then records the
        /// local path first, so soundPath is set even if the cache callback never supplies a
        /// result.
        /// </summary>
        private void GetAudioCacheID(AnimData animationdata, ActionData actionData)
        {
            if (!string.IsNullOrEmpty(animationdata.AnimAudioFilePath)
                && File.Exists(animationdata.AnimAudioFilePath))
            {
                actionData.soundPath = animationdata.AnimAudioFilePath;
                // The callback ignores errorMsg. On a null result dictionary the action keeps the
                // local path and its existing soundId.
                ResFactory.Instance.SaveLocalResourceToCache(animationdata.AnimAudioFilePath, (resDic, errorMsg) =>
                {
                    if (null != resDic)
                    {
                        // Each entry overwrites the previous one, so with several entries the last
                        // one enumerated decides soundId and soundPath. An empty dictionary
                        // changes nothing.
                        foreach (var item in resDic)
                        {
                            actionData.soundId = item.Key;
                            actionData.soundPath = item.Value;
                        }
                    }
                }, null);
            }
        }

        /// <summary>
        /// Maps the imported start-mode string to the editor's start type. Unknown, null or empty
        /// values fall back to SingleClick.
        /// </summary>
        private ActionStartType GetActionDataStartType(string animStartType)
        {
            var startType = ActionStartType.SingleClick;
            // Both "default" and "on-click" map to SingleClick, the same value as the fallback.
            // Only the two "previous" strings change the result. Matching is case-sensitive, so
            // "With-Previous" yields SingleClick.
            switch (animStartType)
            {
                case "default":
                    startType = ActionStartType.SingleClick;
                    break;
                case "on-click":
                    startType = ActionStartType.SingleClick;
                    break;
                case "with-previous":
                    startType = ActionStartType.WithPrevious;
                    break;
                case "after-previous":
                    startType = ActionStartType.AfterPrevious;
                    break;
            }

            return startType;
        }

        /// <summary>
        /// isSupport starts true. An AnimType outside the four handled categories returns None with
        /// isSupport still true, and CreateActionData then returns null for it. Example:
        /// ("ooo-exit-pinwheel", Exit) returns Disappear with isSupport false.
        /// </summary>
        public ActionTypeID GetActionIdByType(string animPresetId, AnimType animType, out bool isSupport)
        {
            isSupport = true;
            ActionTypeID actionTypeId = ActionTypeID.None;
            switch (animType)
            {
                case AnimType.Entrance:
                    actionTypeId = GetEnterActionIdByName(animPresetId, out isSupport);
                    break;
                case AnimType.Emphasis:
                    actionTypeId = GetEmphasisActionIdByName(animPresetId, out isSupport);
                    break;
                case AnimType.Exit:
                    actionTypeId = GetExitActionIdByName(animPresetId, out isSupport);
                    break;
                case AnimType.MotionPath:
                    actionTypeId = GetMotionPathActionIdByName(animPresetId, out isSupport);
                    break;
            }

            return actionTypeId;
        }

        /// <summary>
        /// A null or empty name returns None with isSupport true. An unrecognised name falls back
        /// to Appear with isSupport false, so any entrance with a name still produces an action.
        /// </summary>
        private ActionTypeID GetEnterActionIdByName(string actionName, out bool isSupport)
        {
            ActionTypeID actionTypeId = ActionTypeID.None;
            isSupport = true;
            if (string.IsNullOrEmpty(actionName))
            {
                return actionTypeId;
            }

            switch (actionName)
            {
                case "ooo-entrance-venetian-blinds":
                    actionTypeId = ActionTypeID.BlindIn;
                    break;
                case "ooo-entrance-fly-in":
                    actionTypeId = ActionTypeID.FlyIn;
                    break;
                case "ooo-entrance-diamond":
                    actionTypeId = ActionTypeID.RhombusIn;
                    break;
                case "ooo-entrance-wheel":
                    actionTypeId = ActionTypeID.WheelIn;
                    break;
                case "ooo-entrance-circle":
                    actionTypeId = ActionTypeID.CircleIn;
                    break;
                case "ooo-entrance-box":
                    actionTypeId = ActionTypeID.BoxIn;
                    break;
                case "ooo-entrance-bounce":
                    actionTypeId = ActionTypeID.JumpIn;
                    break;
                // Swivel and boomerang share RotateMoveIn, but only boomerang counts as an exact
                // match.
                case "ooo-entrance-swivel":
                    actionTypeId = ActionTypeID.RotateMoveIn;
                    isSupport = false;
                    break;
                case "ooo-entrance-boomerang":
                    actionTypeId = ActionTypeID.RotateMoveIn;
                    break;
                case "ooo-entrance-pinwheel":
                    actionTypeId = ActionTypeID.RotateIn;
                    break;
                // This name maps to EnterFade, while the plain fade-in below maps to FadeIn. Both
                // count as supported.
                case "ooo-entrance-fade-in-and-swivel":
                    actionTypeId = ActionTypeID.EnterFade;
                    break;
                case "ooo-entrance-fade-in":
                    actionTypeId = ActionTypeID.FadeIn;
                    break;
                case "ooo-entrance-appear":
                    actionTypeId = ActionTypeID.Appear;
                    break;
                // The unknown-name fallback is Appear, flagged unsupported so callers can tell it
                // apart from the real "ooo-entrance-appear" case above.
                default:
                    isSupport = false;
                    actionTypeId = ActionTypeID.Appear;
                    break;
            }

            return actionTypeId;
        }

        /// <summary>
        /// Same empty-name rule as the entrance lookup. Only three names are exact matches:
        /// grow-and-shrink, spin and bold-reveal. Every other known emphasis is grouped onto
        /// EnlargeShrink, Turntable or BoldShow with isSupport false.
        /// </summary>
        private ActionTypeID GetEmphasisActionIdByName(string actionName, out bool isSupport)
        {
            ActionTypeID actionTypeId = ActionTypeID.None;
            isSupport = true;
            if (string.IsNullOrEmpty(actionName))
            {
                return actionTypeId;
            }

            switch (actionName)
            {
                // EnlargeShrink is the exact match for grow-and-shrink. The colour, flash,
                // flicker, teeter and transparency effects below reuse it as a fallback.
                case "ooo-emphasis-grow-and-shrink":
                    actionTypeId = ActionTypeID.EnlargeShrink;
                    break;
                case "ooo-emphasis-flash-bulb":
                    actionTypeId = ActionTypeID.EnlargeShrink;
                    isSupport = false;
                    break;
                case "ooo-emphasis-flicker":
                    actionTypeId = ActionTypeID.EnlargeShrink;
                    isSupport = false;
                    break;
                case "ooo-emphasis-desaturate":
                    actionTypeId = ActionTypeID.EnlargeShrink;
                    isSupport = false;
                    break;
                case "ooo-emphasis-color-blend":
                    actionTypeId = ActionTypeID.EnlargeShrink;
                    isSupport = false;
                    break;
                case "ooo-emphasis-teeter":
                    actionTypeId = ActionTypeID.EnlargeShrink;
                    isSupport = false;
                    break;
                case "ooo-emphasis-fill-color":
                    actionTypeId = ActionTypeID.EnlargeShrink;
                    isSupport = false;
                    break;
                case "ooo-emphasis-line-color":
                    actionTypeId = ActionTypeID.EnlargeShrink;
                    isSupport = false;
                    break;
                case "ooo-emphasis-transparency":
                    actionTypeId = ActionTypeID.EnlargeShrink;
                    isSupport = false;
                    break;
                case "ooo-emphasis-lighten":
                    actionTypeId = ActionTypeID.EnlargeShrink;
                    isSupport = false;
                    break;
                case "ooo-emphasis-darken":
                    actionTypeId = ActionTypeID.EnlargeShrink;
                    isSupport = false;
                    break;
                case "ooo-emphasis-complementary-color":
                case "ooo-emphasis-complementary-color-2":
                    actionTypeId = ActionTypeID.EnlargeShrink;
                    isSupport = false;
                    break;
                // These four names fall through to one body, giving Turntable flagged unsupported.
                // Only "ooo-emphasis-spin" gets Turntable as a supported match.
                case "ooo-emphasis-contrasting-color":
                case "ooo-emphasis-grow-with-color":
                case "ooo-emphasis-shimmer":
                case "ooo-emphasis-blink":
                    actionTypeId = ActionTypeID.Turntable;
                    isSupport = false;
                    break;
                case "ooo-emphasis-spin":
                    actionTypeId = ActionTypeID.Turntable;
                    break;

                // The font, text colour and word-based effects all fall back to BoldShow. Only
                // bold-reveal is supported.
                case "ooo-emphasis-font-size":
                    actionTypeId = ActionTypeID.BoldShow;
                    isSupport = false;
                    break;
                case "ooo-emphasis-font":
                    actionTypeId = ActionTypeID.BoldShow;
                    isSupport = false;
                    break;
                case "ooo-emphasis-font-style":
                    actionTypeId = ActionTypeID.BoldShow;
                    isSupport = false;
                    break;
                case "ooo-emphasis-color-over-by-word":
                    actionTypeId = ActionTypeID.BoldShow;
                    isSupport = false;
                    break;
                case "ooo-emphasis-bold-reveal":
                    actionTypeId = ActionTypeID.BoldShow;
                    break;
                case "ooo-emphasis-font-color":
                    actionTypeId = ActionTypeID.BoldShow;
                    isSupport = false;
                    break;
                case "ooo-emphasis-reveal-underline":
                    actionTypeId = ActionTypeID.BoldShow;
                    isSupport = false;
                    break;
                case "ooo-emphasis-bold-flash":
                    actionTypeId = ActionTypeID.BoldShow;
                    isSupport = false;
                    break;
                case "ooo-emphasis-wave":
                    actionTypeId = ActionTypeID.BoldShow;
                    isSupport = false;
                    break;
                // Unknown emphasis names fall back to EnlargeShrink, like most of the known
                // unsupported ones.
                default:
                    actionTypeId = ActionTypeID.EnlargeShrink;
                    isSupport = false;
                    break;
            }

            return actionTypeId;
        }

        /// <summary>
        /// Same empty-name rule as the other lookups. Unknown names fall back to Disappear with
        /// isSupport false.
        /// </summary>
        private ActionTypeID GetExitActionIdByName(string actionName, out bool isSupport)
        {
            ActionTypeID actionTypeId = ActionTypeID.None;
            isSupport = true;
            if (string.IsNullOrEmpty(actionName))
            {
                return actionTypeId;
            }

            switch (actionName)
            {
                case "ooo-exit-venetian-blinds":
                    actionTypeId = ActionTypeID.BlindsOut;
                    break;
                case "ooo-exit-fly-out":
                    actionTypeId = ActionTypeID.FlyOut;
                    break;
                case "ooo-exit-diamond":
                    actionTypeId = ActionTypeID.RhombusOut;
                    break;
                case "ooo-exit-wheel":
                    actionTypeId = ActionTypeID.WheelOut;
                    break;
                case "ooo-exit-circle":
                    actionTypeId = ActionTypeID.CircleOut;
                    break;
                case "ooo-exit-box":
                    actionTypeId = ActionTypeID.BoxOut;
                    break;
                case "ooo-exit-bounce":
                    actionTypeId = ActionTypeID.JumpOut;
                    break;
                case "ooo-exit-boomerang":
                    actionTypeId = ActionTypeID.RotateMoveOut;
                    break;
                // Both swivel variants map to OutFade and count as supported. On the entrance
                // side, plain swivel is flagged unsupported.
                case "ooo-exit-swivel":
                case "ooo-exit-fade-out-and-swivel":
                    actionTypeId = ActionTypeID.OutFade;
                    break;
                case "ooo-exit-fade-out":
                    actionTypeId = ActionTypeID.FadeOut;
                    break;
                // Pinwheel reuses Disappear but is flagged unsupported, which sets it apart from
                // "ooo-exit-disappear".
                case "ooo-exit-pinwheel":
                    actionTypeId = ActionTypeID.Disappear;
                    isSupport = false;
                    break;
                case "ooo-exit-disappear":
                    actionTypeId = ActionTypeID.Disappear;
                    break;
                default:
                    actionTypeId = ActionTypeID.Disappear;
                    isSupport = false;
                    break;
            }


            return actionTypeId;
        }

        /// <summary>
        /// Covers only the four straight directions and the two rightward diagonals. Unlike the
        /// other lookups, an unknown name keeps None with isSupport false, so CreateActionData then
        /// returns null and the path is dropped.
        /// </summary>
        private ActionTypeID GetMotionPathActionIdByName(string actionName, out bool isSupport)
        {
            ActionTypeID actionTypeId = ActionTypeID.None;
            isSupport = true;
            if (string.IsNullOrEmpty(actionName))
            {
                return actionTypeId;
            }

            switch (actionName)
            {
                case "ooo-motionpath-up":
                    actionTypeId = ActionTypeID.MoveUp;
                    break;
                case "ooo-motionpath-down":
                    actionTypeId = ActionTypeID.MoveDown;
                    break;
                case "ooo-motionpath-left":
                    actionTypeId = ActionTypeID.MoveLeft;
                    break;
                case "ooo-motionpath-right":
                    actionTypeId = ActionTypeID.MoveRight;
                    break;
                case "ooo-motionpath-diagonal-up-right":
                    actionTypeId = ActionTypeID.MoveRightUp;
                    break;
                case "ooo-motionpath-diagonal-down-right":
                    actionTypeId = ActionTypeID.MoveRightDown;
                    break;
                // actionTypeId is left at None here, so unsupported paths produce no action
                // instead of a fallback one.
                default:
                    isSupport = false;
                    break;
            }

            return actionTypeId;
        }
    }
}
