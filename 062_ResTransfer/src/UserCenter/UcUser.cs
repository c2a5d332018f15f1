/*
 * User record that the user center returns from GetUser, deserialized by property name. UCManager
 * also builds one after login with only UserId set, leaving every other property null or default.
 */
using System;
using System.Collections.Generic;

namespace ResTransfer.UserCenter
{
    public class UcUser
    {
        public string UserId { get; set; }

        public string UserName { get; set; }

        public string NickName { get; set; }

        public string NickNameFull { get; set; }

        public string NickNameShort { get; set; }

        public DateTime CreateTime { get; set; }

        public Dictionary<string, string> RealmExinfo { get; set; }

        public Dictionary<string, object> OrgExinfo { get; set; }

        public string Password { get; set; }

        public string OldUid { get; set; }

        public string AccessToken { get; set; }

        public string Code { get; set; }
    }
}
