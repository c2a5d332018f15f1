/*
 * The contract each checker meets: Record snapshots status, HasChanged compares against it, and
 * HasNetwork reports it.
 */
namespace PriviZo.NetMonitor
{
    public interface INetChecker
    {
        void Record();

        bool HasChanged();

        bool HasNetwork();
    }
}
