/*
 * Stores login data per UserKey: push, pop, delete or clear entries, and Serialize or DeSerialize
 * the whole set.
 */
namespace RallaTor.Scripts.ViewModel.LoginPanelData
{
    public interface ILoginPanelData
    {
        void Push(LoginPanelData.UserKey userName, UserLoginData userLoginData);
        UserLoginData Pop();
        UserLoginData Pop(LoginPanelData.UserKey user);
        void DeleteLoginData(LoginPanelData.UserKey user);
        void Serialize();
        void DeSerialize();
        void Clear();

    }
}
