// Stands in for Unity's UnityEngine.RuntimePlatform: the platforms the scripts compare against, and the Linux player this stand-in is.
namespace UnityEngine
{
    public enum RuntimePlatform
    {
        OSXEditor,
        OSXPlayer,
        WindowsPlayer,
        WindowsEditor,
        IPhonePlayer,
        Android,
        LinuxPlayer,
        LinuxEditor,
        PS4,
    }
}
