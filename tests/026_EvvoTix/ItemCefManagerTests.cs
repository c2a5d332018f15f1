/*
 * Checks the lottery address built from a signed-in user's header: signed off, the address stays
 * empty; signed in, it ends with a key that is the Base64 form of a MAC Authorization header for
 * that user and the sign-in host.
 */
using System;
using System.Text;
using EvvoTix;
using PriviZo.Network.Login;
using Xunit;

namespace Tests.EvvoTix
{
    public class ItemCefManagerTests
    {
        [Fact]
        public void LotteryAddressCarriesTheSignedInUsersHeaderAndNeedsASignIn()
        {
            // Other tests sign in at the UC (085, 062, 084): this one starts signed off.
            LoginModule.Instance.CLogoff();
            var data = new ItemDataCefWeb();
            LoginModule.Instance.CLogoff();
            // With no user signed in, CreateLotteryURL leaves urlPath empty.
            data.CreateLotteryURL();
            Assert.Equal(string.Empty, data.urlPath);

            // SignedIn signs a user in for the scope of the using block.
            using (new SignedIn())
            {
                data.CreateLotteryURL();

                string host = LoginModule.Instance.GetUCHost();
                // The key is decoded with the system default encoding; the address must be the
                // fixed login address followed by the key exactly as stored.
                string key = Encoding.Default.GetString(Convert.FromBase64String(data.uckey));
                Assert.Equal("https://draw.example/#/login/" + data.uckey, data.urlPath);
                Assert.StartsWith("Authorization:MAC id=\"AT1\"", key);
                // The header must end with request_uri "/" and the host returned by GetUCHost.
                Assert.EndsWith(",request_uri=\"/\",host=\"" + host + "\"", key);
            }
        }
    }
}
