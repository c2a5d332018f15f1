/*
 * Holds one action's per-item settings as plain public fields, such as its group, sound, start
 * trigger and speed; ActionBase reads groupId and isPlayOverHide to decide whether the target is
 * shown.
 */
using UnityEngine;

namespace PriviZo.ActionComponent
{
    public class ActionData
    {
        //动作组id 1-入场 2-强调 3-退场
        public int groupId;
        public string actionTemplateId;
        public string itemId;
        /// <summary>
        /// Overwrites groupId with the group held in DefaultAction's info for this data.
        /// </summary>
        public void SyncTemplateData()
        {
            var defaultInfo= DefaultAction.Instance.GetDefaultActionInfo(this);
            groupId = defaultInfo.groupId;
        }
        public ActionSoundType soundType = ActionSoundType.None;
        public string soundId = string.Empty;
        public string soundPath = string.Empty;
        public ActionStartType startType = ActionStartType.SingleClick;
        public ActionSpeedType speedType = ActionSpeedType.Normal;
        public ParamBase baseParam = null;
        public string animPresetSubType = string.Empty;
        public Vector3 actionLocalPosition= Vector3.zero;
        public Vector3 animInitScale = Vector3.one;
        public bool isPlayOverHide = false;
        public bool isNextClickHide = false;
    }
}
