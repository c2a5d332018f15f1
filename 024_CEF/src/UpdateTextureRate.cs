/*
 * Two update-rate choices, read and set through WebPluginMgr.UpdateTextureRate; the first is 0,
 * the value of a zeroed field.
 */
namespace CEF
{
    public enum UpdateTextureRate
    {
        WaitFor10MilliSeconds = 0,
        WaitForFixedUpdate,
    }
}
