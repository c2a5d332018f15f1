/*
 * Creates the reachability checker that NetMonitor installs by default in Awake.
 */
namespace PriviZo.NetMonitor
{
    public class UnityNetCheckerFactory : INetCheckerFactory
    {
        public INetChecker CreateChecker()
        {
            return new UnityNetChecker();
        }
    }
}
