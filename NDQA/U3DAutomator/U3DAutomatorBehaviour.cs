using UnityEngine;

namespace NDQA.U3DAutomator
{
    /// <summary>
    /// The QA automation SDK's agent (AutomatorTest.dll, which a test machine puts beside the player). The
    /// SDK is an outside test tool and is not rebuilt: the agent object is made and does nothing.
    /// </summary>
    public class U3DAutomatorBehaviour : MonoBehaviour
    {
    }
}
