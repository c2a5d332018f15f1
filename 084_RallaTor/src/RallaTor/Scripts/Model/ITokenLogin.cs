/*
 * Contract for signing in with a token, cloning a token, and choosing the UC host version and
 * environment; results come through the two events.
 */
using PriviZo.Network.Login;


namespace RallaTor.Scripts.Model
{
    public interface ITokenLogin
    {
        void TokenLogin(string token);
        void TokenClone(string token, string method);

        string GetUcHost();

        void SetUCHost(LoginModule.UCHostVersion hostVer, LoginModule.UCHostEnvironment env);

        LoginSuccessEvent OnLoginSuccessEvent { get; set; }
        LoginFailedEvent OnLoginFailedEvent { get; set; }

    }
}
