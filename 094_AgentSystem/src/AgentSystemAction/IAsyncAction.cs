/*
 * Extends actions with a running status, a stop call and a completion event carrying a bool.
 */
using System;

namespace AgentSystemAction
{
    public enum ActionStatus
    {
        Ready,
        Running,
        Stop,
    }

    public interface IAsyncAction : IAction
    {
        ActionStatus Status { get; }
        event Action<bool> OnComplete;
        void Stop();
    }
}
