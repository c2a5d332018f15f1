/*
 * Contract for sending a LauncherSendMessage to a window given by integer handle.
 */
namespace EltaTix
{
    public interface ILauncherSender
    {
        void Send(int hwnd, LauncherSendMessage message);
    }
}
