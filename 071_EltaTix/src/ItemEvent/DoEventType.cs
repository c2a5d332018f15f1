/*
 * Holds two string constants, LoadUI and Class, each equal to its own name.
 */
namespace EltaTix.ItemEvent
{
    public class DoEventType
    {
        public const string LoadUI = "LoadUI";
        public const string Class = "Class";
    }
}
