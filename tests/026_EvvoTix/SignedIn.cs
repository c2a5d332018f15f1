/*
 * Signs a user in at the local UC peer for the length of a test. The constructor makes the peer
 * answer every request with status 201 and the fixed token body, then starts a login and waits for
 * it. Dispose clears the completion callback, which captures this instance's flag, before signing
 * off.
 */
using System;
using PriviZo.Network.Login;
using Tests.PriviZoNetwork;
using Xunit;

namespace Tests.EvvoTix
{
    /// <summary>A user signed in at the local UC peer (085's tests) for the test's length; Dispose signs off.</summary>
    internal sealed class SignedIn : IDisposable
    {
        public const string Token = "{\"user_id\":\"1001\",\"access_token\":\"AT1\",\"refresh_token\":\"RT1\",\"mac_key\":\"KEY1\",\"mac_algorithm\":\"hmac-sha-256\",\"expires_at\":\"2030-01-01T00:00:00.000+0800\",\"server_time\":\"2026-01-01T00:00:00.000+0800\"}";

        public SignedIn()
        {
            UcPeer.Start().Handler = r => UcPeer.Reply(201, Token);
            bool done = false;
            LoginModule.Instance.onLoginComplete = args => done = true;
            LoginModule.Instance.CLogin("teacher@school.example", "secret", "ND");
            // Login finishes asynchronously, so frames are pumped until the callback set above
            // marks it done; only then is isLogin checked.
            UcPeer.RunFramesUntil(() => done);
            Assert.True(LoginModule.Instance.isLogin);
        }

        public void Dispose()
        {
            LoginModule.Instance.onLoginComplete = null;
            LoginModule.Instance.CLogoff();
        }
    }
}
