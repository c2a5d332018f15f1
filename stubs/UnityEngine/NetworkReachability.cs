// Stands in for Unity's UnityEngine.NetworkReachability: what Application.internetReachability reports.
namespace UnityEngine
{
    public enum NetworkReachability
    {
        NotReachable,
        ReachableViaCarrierDataNetwork,
        ReachableViaLocalAreaNetwork,
    }
}
