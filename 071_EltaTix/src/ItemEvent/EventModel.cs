/*
 * String constants shared by event data and EventListener. EventParamKey names the keys read from
 * an event's param dictionary, and TriggerEventType names the triggers that EventListener compares
 * with each entry's triggerEventType. Matching is by exact, case-sensitive string equality.
 */
namespace EltaTix.ItemEvent
{
    public class EventParamKey
    {
        public const string Path = "Path";
        public const string Assembly = "Assembly";
        public const string Class = "Class";
        public const string DlgName = "DlgName";
        public const string Method = "Method";
        public const string PPTState = "PPTState";
        public const string CustomData = "CustomData";
    }
    public class TriggerEventType
    {
        public const string MouseDown = "MouseDown";
        public const string MouseUp = "MouseUp";
        public const string MouseClick = "MouseClick";
        public const string MouseEnter = "MouseEnter";
        public const string MouseExit = "MouseExit";
        public const string OnEnable = "OnEnable";
        public const string OnDisable = "OnDisable";
    }
}
