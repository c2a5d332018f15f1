/*
 * Contract for moving forward to a new state or back to the previous one.
 */
namespace RallaTor.Scripts.Core.State
{
    public interface IContext
    {
        void NextState(IState nextState);
        void PreviousState();
        IState CurrentState { get; }
    }
}
