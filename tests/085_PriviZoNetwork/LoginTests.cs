/*
 * Drives the network module's UC login, registration and download against a local peer started for
 * each test. The peer's Handler chooses the status and body for every request, and its Requests
 * array records what was sent. Login tests check the request body and the token fields kept
 * afterwards, the header test recomputes the MAC signature, registration tests decrypt the fields
 * sent, and the download test checks the written file and the reported index. xUnit builds a new
 * instance for each test and disposes it when the test ends, so every test finishes signed out.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using BestHTTP;
using PriviZo.Network;
using PriviZo.Network.Login;
using PriviZo.Network.Login.Register.Data;
using PriviZo.Network.Login.Register.Sms;
using Xunit;

namespace Tests.PriviZoNetwork
{
    public class LoginTests : IDisposable
    {
        // Each test leaves the UC login signed out, as later tests expect.
        public void Dispose()
        {
            LoginModule.Instance.CLogoff();
        }

        /// <summary>
        /// A fixed token reply; the tests later check its user_id, access_token and mac_key.
        /// </summary>
        private const string Token = "{\"user_id\":\"1001\",\"access_token\":\"AT1\",\"refresh_token\":\"RT1\",\"mac_key\":\"KEY1\",\"mac_algorithm\":\"hmac-sha-256\",\"expires_at\":\"2030-01-01T00:00:00.000+0800\",\"server_time\":\"2026-01-01T00:00:00.000+0800\"}";

        private static string Hash(string password)
        {
            // Hashes the password as the login request is expected to carry it: MD5 over the
            // password plus a fixed suffix, encoded as ISO-8859-1 so each character is one byte,
            // written as lowercase hex without dashes.
            byte[] hash = MD5.Create().ComputeHash(Encoding.GetEncoding("ISO-8859-1").GetBytes(password + "£¬¡£fdjf,jkgfkl"));
            return BitConverter.ToString(hash).Replace("-", "").ToLowerInvariant();
        }

        private static void Login()
        {
            bool done = false;
            // onLoginComplete is assigned, not added to, so each call replaces the handler an
            // earlier test left.
            LoginModule.Instance.onLoginComplete = args => done = true;
            LoginModule.Instance.CLogin("teacher@school.example", "secret", "ND");
            UcPeer.RunFramesUntil(() => done);
            Assert.True(done);
        }

        [Fact]
        public void AccountLoginSendsTheHashedPasswordAndKeepsTheToken()
        {
            LocalPeer uc = UcPeer.Start();
            // Only a POST to the tokens path gets 201 with the token; any other request gets 404
            // with the same body.
            uc.Handler = r => UcPeer.Reply(r.Method == "POST" && r.Path == "/v0.93/tokens" ? 201 : 404, Token);

            Login();

            // The last recorded request is taken to be the login call.
            LocalPeer.Request sent = uc.Requests[uc.Requests.Length - 1];
            Assert.Contains("\"login_name\":\"teacher@school.example\"", sent.Body);
            Assert.Contains("\"password\":\"" + Hash("secret") + "\"", sent.Body);
            Assert.Contains("\"org_name\":\"ND\"", sent.Body);
            Assert.True(LoginModule.Instance.isLogin);
            Assert.Equal("1001", LoginModule.Instance.GetUserId());
            Assert.Equal("AT1", LoginModule.Instance.GetAccessToken());
            Assert.Equal("KEY1", LoginModule.Instance.GetMackey());
        }

        [Fact]
        public void ALoginFromPreparedLoginDataIsSentAndSignsIn()
        {
            LocalPeer uc = UcPeer.Start();
            uc.Handler = r => UcPeer.Reply(r.Method == "POST" && r.Path == "/v0.93/tokens" ? 201 : 404, Token);
            LoginData data = new LoginData("teacher@school.example", "secret");
            // The request data is filled in by hand here, with the password already hashed, so
            // CLogin(data) must send it as given.
            data.loginRequestData = new LoginRequestData { login_name = "teacher@school.example", password = Hash("secret"), org_name = "ND" };
            bool done = false;
            LoginModule.Instance.onLoginComplete = args => done = true;

            LoginModule.Instance.CLogin(data);
            UcPeer.RunFramesUntil(() => done);

            Assert.True(done);
            Assert.Equal("AT1", LoginModule.Instance.GetAccessToken());
        }

        [Fact]
        public void RejectedLoginCallsTheFailureAndAnIntranetAccountHasNoOrganisation()
        {
            LocalPeer uc = UcPeer.Start();
            uc.Handler = r => UcPeer.Reply(401, "{\"code\":\"UC/PASSWORD_NOT_CORRECT\",\"message\":\"wrong\",\"host_id\":\"h1\"}");
            bool failed = false, completed = false;
            LoginModule.Instance.onLoginComplete = args => completed = true;
            LoginModule.Instance.onLoginFailed = (req, args) => failed = true;

            LoginModule.Instance.CLogin("bob@intranet", "bad", "ND");
            UcPeer.RunFramesUntil(() => failed);

            Assert.True(failed);
            Assert.False(completed);
            // The organisation passed in is not sent for this account: the body carries an empty
            // org_name.
            Assert.Contains("\"org_name\":\"\"", uc.Requests[uc.Requests.Length - 1].Body);
        }

        [Fact]
        public void LoginHeaderSignsTheRequestWithTheMacKey()
        {
            LocalPeer uc = UcPeer.Start();
            uc.Handler = r => UcPeer.Reply(201, Token);
            Login();

            // The header is built from the access token and mac key that Login stored.
            string header = LoginModule.Instance.GetLoginHeader(HTTPMethods.Get, "/v0.1/resources?id=7", "res.example");

            // The nonce must be digits, a colon and eight upper-case letters or digits, and the
            // header must contain nothing beyond these three fields.
            Match m = Regex.Match(header, "^MAC id=\"AT1\",nonce=\"(\\d+:[0-9A-Z]{8})\",mac=\"(.+)\"$");
            Assert.True(m.Success, header);
            // The expected MAC is HMAC-SHA256, keyed with the mac key, over nonce, method, request
            // URI and host, each followed by a newline, for example
            // "<nonce>\nGET\n/v0.1/resources?id=7\nres.example\n".
            byte[] mac = new HMACSHA256(Encoding.ASCII.GetBytes("KEY1")).ComputeHash(
                Encoding.ASCII.GetBytes(m.Groups[1].Value + "\nGET\n/v0.1/resources?id=7\nres.example\n"));
            Assert.Equal(Convert.ToBase64String(mac), m.Groups[2].Value);
        }

        [Fact]
        public void TokenLoginChecksTheTokenAndRefusesAMalformedOne()
        {
            LocalPeer uc = UcPeer.Start();
            uc.Handler = r => UcPeer.Reply(r.Path == "/v0.93/tokens/AT9/actions/valid" ? 201 : 404, Token);
            bool done = false;
            LoginModule.Instance.onTokenValidLoginComplete = () => done = true;

            // A Bearer header is refused with false; the MAC header returns true and starts the
            // validity check for AT9, whose reply token (AT1) then becomes the stored one.
            Assert.False(LoginModule.Instance.GetTokenValidLogin("Bearer AT9"));
            Assert.True(LoginModule.Instance.GetTokenValidLogin("MAC id=\"AT9\",nonce=\"1:ABCDEFGH\",mac=\"bWFj\",request_uri=\"/x\",host=\"h.example\""));
            UcPeer.RunFramesUntil(() => done);

            Assert.True(done);
            Assert.Equal("AT1", LoginModule.Instance.GetAccessToken());
            string body = uc.Requests[uc.Requests.Length - 1].Body;
            // The check body carries the header's mac, nonce, request_uri and host, with
            // http_method GET even though the header names no method.
            Assert.Contains("\"mac\":\"bWFj\",\"nonce\":\"1:ABCDEFGH\",\"http_method\":\"GET\",\"request_uri\":\"/x\",\"host\":\"h.example\"", body);
        }

        [Fact]
        public void MobileRegistrationEncryptsTheAccountWithTheSessionKey()
        {
            LocalPeer uc = UcPeer.Start();
            // The session request gets a session id and key, and every other request gets the
            // registered user.
            uc.Handler = r => r.Path == "/v0.93/session"
                ? UcPeer.Reply(201, "{\"session_id\":\"S1\",\"session_key\":\"k3y-8byt\",\"op_count\":0,\"is_normal\":true}")
                : UcPeer.Reply(201, "{\"user_id\":\"2002\",\"nick_name\":\"Ann\"}");
            SmsRegisterResponseData registered = null;
            MobileRegisterSession session = new MobileRegisterSession(
                new SmsRegisterRequestData { mobile = "13800000000", password = "pw", mobile_code = "1234", country_code = "+86" }, "");
            session.onRegisterSuccess += data => registered = data;

            session.Register();
            UcPeer.RunFramesUntil(() => registered != null);

            Assert.Equal("2002", registered.user_id);
            LocalPeer.Request sent = uc.Requests[uc.Requests.Length - 1];
            Assert.Equal("/v0.93/users?auto_login=False", sent.Path);
            Assert.Contains("\"session_id\":\"S1\"", sent.Body);
            // mobile and password are sent DES-encrypted in ECB mode with the session key and
            // base64-encoded; the password is hashed before encryption, so decrypting it gives
            // Hash("pw").
            Assert.Equal("13800000000", Decrypt(Field(sent.Body, "mobile"), "k3y-8byt"));
            Assert.Equal(Hash("pw"), Decrypt(Field(sent.Body, "password"), "k3y-8byt"));
        }

        [Fact]
        public void MobileRegistrationWhoseSessionIsRefusedReportsTheFailure()
        {
            LocalPeer uc = UcPeer.Start();
            // Every request is refused with 403, the session request included, and the error's
            // code must reach onRegisterFailed.
            uc.Handler = r => UcPeer.Reply(403, "{\"code\":\"UC/REQUEST_TOO_FREQUENT\",\"message\":\"busy\",\"host_id\":\"h1\"}");
            ErrorData failure = null;
            MobileRegisterSession session = new MobileRegisterSession(
                new SmsRegisterRequestData { mobile = "13800000000", password = "pw", mobile_code = "1234", country_code = "+86" }, "");
            session.onRegisterFailed += error => failure = error;

            session.Register();
            UcPeer.RunFramesUntil(() => failure != null);

            Assert.Equal("UC/REQUEST_TOO_FREQUENT", failure?.code);
        }

        [Fact]
        public void BigFileIsDownloadedIntoTheGivenFile()
        {
            using (LocalPeer files = new LocalPeer(false))
            {
                string content = new string('x', 10000);
                files.Handler = r => UcPeer.Reply(200, content);
                // The Guid-named folder is never created by the test, so the download has to
                // create it.
                string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"), "big.bin");
                int completed = -1;

                // The test passes 3 as the last argument and expects that index back through the
                // completion callback; completed starts at -1 so that any reported index, 0
                // included, ends the wait.
                NetworkModule.Instance.CDownloadBigFile("http://127.0.0.1:" + files.Port + "/big.bin", path, index => completed = index, null, 0, 3);
                UcPeer.RunFramesUntil(() => completed >= 0);

                Assert.Equal(3, completed);
                Assert.Equal(content, File.ReadAllText(path));
            }
        }

        private static string Field(string json, string name)
        {
            // When the field is missing the match fails and Groups[1].Value is an empty string, so
            // Field never returns null.
            return Regex.Match(json, "\"" + name + "\":\"([^\"]*)\"").Groups[1].Value;
        }

        private static string Decrypt(string base64, string key)
        {
            // Reverses the request's encryption: the ASCII key must be 8 bytes, as DES requires,
            // and TransformFinalBlock removes the default PKCS7 padding.
            DES des = DES.Create();
            des.Key = Encoding.ASCII.GetBytes(key);
            des.Mode = CipherMode.ECB;
            byte[] data = Convert.FromBase64String(base64);
            return Encoding.ASCII.GetString(des.CreateDecryptor().TransformFinalBlock(data, 0, data.Length));
        }
    }
}
