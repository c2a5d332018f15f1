/*
 * Checks the MAC authorization header the Authorization singleton builds after Init with a token,
 * a key and a server time. The test checks the header's form, a nonce whose millisecond count
 * starts at the server time, and a base64 HMAC-SHA256 over the nonce, upper-cased method, path and
 * host.
 */
using System;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using NorriFen;
using Xunit;

namespace Tests.NorriFen
{
    public class AuthorizationTests
    {
        [Fact]
        public void TheHeaderCarriesTheTokenAServerTimeNonceAndTheMacOfTheRequest()
        {
            var serverTime = new DateTime(2024, 5, 1, 8, 0, 0, DateTimeKind.Utc);
            Authorization.Instance.Init("token-1", "mac-key", serverTime, DateTime.Now);

            string header = Authorization.Instance.GetAuthorization("get", "/v0.93/users/1", "uc.example");

            // The nonce is a millisecond count, a colon and eight letters or digits.
            Match m = Regex.Match(header, "^MAC id=\"token-1\",nonce=\"(\\d+):([A-Za-z0-9]{8})\",mac=\"([^\"]+)\"$");
            Assert.True(m.Success, header);
            long ms = long.Parse(m.Groups[1].Value);
            long serverMs = (long)(serverTime - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalMilliseconds;
            // The nonce's time must fall within a minute after the server time given to Init.
            Assert.InRange(ms, serverMs, serverMs + 60000);
            string nonce = m.Groups[1].Value + ":" + m.Groups[2].Value;
            var hmac = new HMACSHA256(Encoding.GetEncoding("ISO-8859-1").GetBytes("mac-key"));
            // The method is passed as get but signed as GET, and every part ends in a newline.
            string expected = Convert.ToBase64String(hmac.ComputeHash(Encoding.GetEncoding("ISO-8859-1").GetBytes(nonce + "\nGET\n/v0.93/users/1\nuc.example\n")));
            Assert.Equal(expected, m.Groups[3].Value);
            // An empty host gives an empty header.
            Assert.Equal("", Authorization.Instance.GetAuthorization("GET", "/x", ""));
        }
    }
}
