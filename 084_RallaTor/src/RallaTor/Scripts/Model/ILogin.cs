/*
 * Contract for account sign-in: credential login with an organization config, visitor login and
 * account setup, refresh-token login, logout, and third-party URLs. The methods return nothing, so
 * outcomes arrive only through the two event properties.
 */
using RallaTor.Scripts.Core;
using RallaTor.Scripts.Data;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace RallaTor.Scripts.Model
{
    public interface ILogin
    {
        void Login(string username, string password, OrganizationConfig org);
        void VisitorLogin();
        void SetVisitorAccount(string username, string password, OrganizationConfig org);
        void RefreshLogin(string username, string refreshToken);
        void Logout();

        string ThirdPartyUrl(PriviZo.Network.Login.LoginModule.ThirdPlatformType type);

        LoginSuccessEvent OnLoginSuccessEvent { get; set; }
        LoginFailedEvent OnLoginFailedEvent { get; set; }
    }
}
