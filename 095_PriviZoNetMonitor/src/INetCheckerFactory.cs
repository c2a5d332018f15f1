/*
 * The factory contract that NetMonitor uses to obtain the checker it polls each frame.
 */
namespace PriviZo.NetMonitor
{
    public interface INetCheckerFactory
    {
        INetChecker CreateChecker();
    }
}
