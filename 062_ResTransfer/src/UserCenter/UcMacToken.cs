/*
 * Carries the login result from the user center: the MAC credentials used to sign requests, the
 * refresh token and expiry, the server's clock, and a Code that UCManager treats as an error when
 * it is non-empty. JsonProperty attributes map the service's snake_case keys onto the properties,
 * while Email, Code and IsIgnoreRefresh use their property names.
 */
using System;
using Newtonsoft.Json;

namespace ResTransfer.UserCenter
{
    public class UcMacToken
    {
        [JsonProperty("user_id")] public string UserId { get; set; }

        public string Email { get; set; }

        [JsonProperty("access_token")] public string AccessToken { get; set; }

        /// <summary>
        /// Compared with NetworkTime.Now in UCManager.ShouldRefreshToken to decide when a refresh
        /// is due.
        /// </summary>
        [JsonProperty("expires_at")] public DateTime ExpiresAt { get; set; }

        [JsonProperty("refresh_token")] public string RefreshToken { get; set; }

        [JsonProperty("mac_key")] public string MacKey { get; set; }

        [JsonProperty("mac_algorithm")] public string MacAlgorithm { get; set; }

        [JsonProperty("server_time")] public DateTime ServerTime { get; set; }

        public string Code { get; set; }

        public bool IsIgnoreRefresh { get; set; }

        public UcMacToken()
        {

        }
        /// <summary>
        /// Leaves ExpiresAt, RefreshToken, MacAlgorithm and Code at their defaults.
        /// </summary>
        public UcMacToken(string strAccessToken, DateTime dtServerTime, string strMacKey,string strUserID)
        {
            UserId = strUserID;
            AccessToken = strAccessToken;
            MacKey = strMacKey;
            ServerTime = dtServerTime;
        }


        /// <summary>
        /// Code defaults to an empty string, which UCManager.Login reads as success.
        /// </summary>
        public UcMacToken(string strUserID,string strAccessToken,DateTime dtExpiresAt,string strRefreshToken ,string strMacKey,DateTime dtServerTime,string strCode="")
        {
            UserId = strUserID;
            AccessToken = strAccessToken;
            ExpiresAt = dtExpiresAt;
            RefreshToken = strRefreshToken;
            MacKey = strMacKey;
            ServerTime = dtServerTime;
            Code = strCode;
        }
        
        

    }
}
