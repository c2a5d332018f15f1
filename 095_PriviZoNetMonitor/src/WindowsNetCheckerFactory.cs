/*
 * Creates the Windows API checker, which needs no coroutine or settings.
 */
namespace PriviZo.NetMonitor
{
    public class WindowsNetCheckerFactory : INetCheckerFactory
    {
        public INetChecker CreateChecker()
        {
            return new WindowsNetChecker();
        }
    }
}
