// Stands in for the UC user-centre sign-in (under /uc/ of Server): a plain sign-in that issues a MAC token for any account
// (POST tokens; an account listed in the folder's users.json, login name -> password as the client sends it, only with that
// password), answers the server time, and checks the MAC signature ("Authorization: MAC id=..,nonce=..,mac=..") of the
// repository's write requests with the token's key.
using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using Newtonsoft.Json.Linq;

namespace ResourceServer
{
    internal sealed class SignIn
    {
        private sealed class Token
        {
            public string UserId;
            public string AccessToken;
            public string RefreshToken;
            public string MacKey;
            public DateTime ExpiresAt;
        }

        private readonly Dictionary<string, Token> tokens = new Dictionary<string, Token>();
        private readonly string users;

        public SignIn(string users)
        {
            this.users = users;
        }

        public void Handle(Exchange exchange, string path)
        {
            Match action = Regex.Match(path, "^/tokens/([^/]+)/actions/(valid|refresh)$");
            if (path == "/tokens" && exchange.Method == "POST")
            {
                string loginName = (string)exchange.JsonBody.GetValue("login_name", StringComparison.OrdinalIgnoreCase); // login_Name (062) or login_name (085)
                if (string.IsNullOrEmpty(loginName))
                {
                    exchange.Error(400, "UC/LOGIN_NAME_REQUIRED", "login_name is required");
                    return;
                }
                JObject accounts = File.Exists(users) ? JObject.Parse(File.ReadAllText(users)) : new JObject();
                if (accounts[loginName] != null && (string)accounts[loginName] != (string)exchange.JsonBody["password"])
                {
                    // The UC's error answers carry the host that answered (085 tells them from tokens by it).
                    exchange.Reply(400, new JObject { ["code"] = "UC/PASSWORD_NOT_CORRECT", ["message"] = "wrong password", ["host_id"] = exchange.Request.Url.Host });
                    return;
                }
                exchange.Reply(201, Issue(UserIdOf(loginName)));
            }
            else if (path == "/server/time")
            {
                exchange.Reply(200, new JObject { ["server_time"] = DateTime.Now });
            }
            else if (action.Success && exchange.Method == "POST")
            {
                Token token;
                lock (tokens)
                {
                    token = Find(action.Groups[2].Value == "valid" ? (Func<Token, bool>)(t => t.AccessToken == action.Groups[1].Value)
                        : t => t.RefreshToken == action.Groups[1].Value);
                }
                if (token == null)
                {
                    exchange.Error(401, "UC/AUTH_TOKEN_EXPIRED", "unknown token");
                    return;
                }
                exchange.Reply(201, action.Groups[2].Value == "valid" ? ToJson(token) : Issue(token.UserId));
            }
            else
            {
                exchange.Error(404, "UC/NOT_FOUND", path);
            }
        }

        /// <summary>
        /// The user whose token signed the request, or null when it carries no valid MAC signature.
        /// </summary>
        public string SignerOf(Exchange exchange)
        {
            Match header = Regex.Match(exchange.Request.Headers["Authorization"] ?? "", "^MAC id=\"([^\"]*)\",\\s*nonce=\"([^\"]*)\",\\s*mac=\"([^\"]*)\"$");
            if (!header.Success)
            {
                return null;
            }
            Token token;
            lock (tokens)
            {
                token = Find(t => t.AccessToken == header.Groups[1].Value);
            }
            if (token == null || token.ExpiresAt < DateTime.Now)
            {
                return null;
            }
            string content = string.Format("{0}\n{1}\n{2}\n{3}\n", header.Groups[2].Value, exchange.Method.ToUpperInvariant(), exchange.RawUrl,
                exchange.Request.Url.Host);
            Encoding latin1 = Encoding.GetEncoding("ISO-8859-1");
            string mac = Convert.ToBase64String(new HMACSHA256(latin1.GetBytes(token.MacKey)).ComputeHash(latin1.GetBytes(content)));
            return mac == header.Groups[3].Value ? token.UserId : null;
        }

        private JObject Issue(string userId)
        {
            Token token = new Token
            {
                UserId = userId,
                AccessToken = Guid.NewGuid().ToString("N").ToUpperInvariant(),
                RefreshToken = Guid.NewGuid().ToString("N").ToUpperInvariant(),
                MacKey = Convert.ToBase64String(Guid.NewGuid().ToByteArray()),
                ExpiresAt = DateTime.Now.AddDays(7)
            };
            lock (tokens)
            {
                tokens[token.AccessToken] = token;
            }
            return ToJson(token);
        }

        private Token Find(Func<Token, bool> match)
        {
            foreach (Token token in tokens.Values)
            {
                if (match(token))
                {
                    return token;
                }
            }
            return null;
        }

        private static JObject ToJson(Token token)
        {
            return new JObject
            {
                ["user_id"] = token.UserId,
                ["access_token"] = token.AccessToken,
                ["refresh_token"] = token.RefreshToken,
                ["mac_key"] = token.MacKey,
                ["mac_algorithm"] = "hmac-sha-256",
                ["expires_at"] = token.ExpiresAt,
                ["server_time"] = DateTime.Now
            };
        }

        // The same account always gets the same user id (a number, as the platform's are).
        private static string UserIdOf(string loginName)
        {
            using (MD5 md5 = MD5.Create())
            {
                byte[] hash = md5.ComputeHash(Encoding.UTF8.GetBytes(loginName.ToLowerInvariant()));
                return (BitConverter.ToUInt32(hash, 0) % 900000000u + 100000000u).ToString();
            }
        }
    }
}
