/*
 * Splits voice operations into System and Custom, with System as the default.
 */
namespace EltaTix.VoiceControl.DataModel
{
    public enum VoiceOperationType
    {
        System,
        Custom
    }
}
