// Stands in for Best HTTP's BestHTTP.HTTPUpdateDelegator: the hidden object whose Update runs HTTPManager's
// main-thread work on the Unity stand-in's frame loop.
using UnityEngine;

namespace BestHTTP
{
    internal sealed class HTTPUpdateDelegator : MonoBehaviour
    {
        void Update()
        {
            HTTPManager.OnUpdate();
        }
    }
}
