/*
 * Holds the settable texture update rate and the Unity yield instructions a coroutine can wait on,
 * including one for the current choice.
 */
using UnityEngine;

namespace CEF
{
    public interface IUpdateTextureManager
    {
        UpdateTextureRate UpdateRate
        {
            get;
            set;
        }

        YieldInstruction WaitforMillSecondInstruction
        {
            get;
        }


        YieldInstruction WaitforFixedUpdateInstruction
        {
            get;
        }

        YieldInstruction CurrentUpdateInstruction
        {
            get;
        }
    }
}
