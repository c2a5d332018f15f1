/*
 * State handler contracts; IUserLoginState repeats the method but does not extend IState.
 */
namespace RallaTor.Scripts.Core.State
{
    public interface IState
    {
        void StateHandler(IContext context);
    }
    public interface IUserLoginState
    {
        void StateHandler(IContext context);
    }
}
