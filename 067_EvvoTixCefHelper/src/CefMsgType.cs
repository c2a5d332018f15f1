/*
 * Named message codes, each with an explicit, non-sequential numeric value.
 */
namespace EvvoTix.CefHelper
{
    public enum CefMsgType
    {
        CEF_MSG_INVOKEMETHODPPT=40001,
        CEE_MSG_PLAYERLOADED=30004,
        CEE_MSG_LOADED=30005,
        CEE_MSG_GETTEXT=50004,
    }
}
