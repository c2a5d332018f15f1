/*
 * Keeps remembered login entries in memory, keyed by user name plus location, and stores them as
 * JSON in a file through the injected root-path persistence. Push inserts or updates an entry and
 * moves it to the end of the enumeration order, so the parameterless Pop returns the user pushed
 * most recently. DeSerialize replaces the in-memory entries with the file's contents, and
 * Serialize rewrites the file from memory. Clear empties both. Pop only reads the entry it returns
 * and does not remove it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autofac;
using RallaTor.Scripts.Core.Persistence;
using PriviZo.Network.Json;

namespace RallaTor.Scripts.ViewModel.LoginPanelData
{
    /// <summary>
    /// Wraps the list so the JSON root is an object holding a UserLoginData array. DeSerialize
    /// converts older bare-array files into this shape.
    /// </summary>
    [Serializable]
    public class UserLoginDatas
    {
        public List<UserLoginData> UserLoginData;
    }

    /// <summary>
    /// One remembered account. When Push updates an existing entry with isRemeberPassword false, it
    /// blanks encryptPassword, refreshToken and org.
    /// </summary>
    [Serializable]
    public class UserLoginData
    {
        public string userName;
        public string encryptPassword;
        public string refreshToken;
        public string org;
        public bool isVOrg;
        public int location = 0;
        public bool isRemeberPassword;
        public bool isAutoLogin;
    }

    [Register(Singleton = true)]
    public class LoginPanelData : ILoginPanelData
    {
        /// <summary>
        /// Key of the dictionary. As a struct it compares by both fields, so one user name at two
        /// locations gives two separate entries.
        /// </summary>
        public struct UserKey
        {
            public string userName;
            public int location;
        }
        private Dictionary<UserKey, UserLoginData> _userloginDataDic;
        private IRootPathConvertDecorator _rootPersistence;
        private const string JsonDataName = "Login.dat";

        public LoginPanelData(IRootPathConvertDecorator rootPersistence)
        {
            if (rootPersistence == null) throw new ArgumentNullException("rootPersistence");
            _rootPersistence = rootPersistence;
            _userloginDataDic = new Dictionary<UserKey, UserLoginData>();
        }

        /// <summary>
        /// Returns the entry whose key enumerates last, which Push arranges to be the latest pushed
        /// user. Returns null when there are no entries.
        /// </summary>
        public UserLoginData Pop()
        {
            if (_userloginDataDic == null || _userloginDataDic.Count == 0) return null;

            UserKey key = _userloginDataDic.Keys.Last();

            return Pop(key);
        }

        /// <summary>
        /// Does nothing when the key is absent. Unlike Push, removal keeps the existing dictionary
        /// and does not rebuild it.
        /// </summary>
        public void DeleteLoginData(UserKey user)
        {
            if (_userloginDataDic == null || _userloginDataDic.Count == 0) return;
            if (_userloginDataDic.ContainsKey(user))
            {
                _userloginDataDic.Remove(user);
            }
        }

        public UserLoginData Pop(UserKey user)
        {
            if (_userloginDataDic == null || _userloginDataDic.Count == 0 || !_userloginDataDic.ContainsKey(user))
                return null;

            UserLoginData comdata = _userloginDataDic[user];

            return comdata;
        }

        /// <summary>
        /// Both branches copy fields into a stored object instead of keeping the caller's instance.
        /// userName always comes from the key, not from userLoginData.
        /// </summary>
        public void Push(UserKey user, UserLoginData userLoginData)
        {
            if (userLoginData == null) throw new ArgumentNullException("userLoginData");

            if (_userloginDataDic.ContainsKey(user))
            {
                _userloginDataDic[user].userName = user.userName;
                // Example: pushing an existing user with isRemeberPassword false stores empty
                // password, token and org, but still updates the flags, isVOrg and location.
                _userloginDataDic[user].encryptPassword = userLoginData.isRemeberPassword ? userLoginData.encryptPassword : string.Empty;
                _userloginDataDic[user].refreshToken = userLoginData.isRemeberPassword ? userLoginData.refreshToken : string.Empty;
                _userloginDataDic[user].org = userLoginData.isRemeberPassword ? userLoginData.org : string.Empty;
                _userloginDataDic[user].isVOrg = userLoginData.isVOrg;
                _userloginDataDic[user].location = userLoginData.location;
                _userloginDataDic[user].isAutoLogin = userLoginData.isAutoLogin;
                _userloginDataDic[user].isRemeberPassword = userLoginData.isRemeberPassword;
                // The key is removed and then added last to a freshly built dictionary, so this
                // user comes after all others. Pop() relies on this through Keys.Last().
                UserLoginData data = _userloginDataDic[user];
                _userloginDataDic.Remove(user);
                var newDic = new Dictionary<UserKey, UserLoginData>();
                foreach (var item in _userloginDataDic)
                {
                    newDic.Add(item.Key, item.Value);
                }
                newDic.Add(user, data);
                _userloginDataDic = newDic;
            }
            else
            {
                // For a new user the credentials and org are copied as given, whatever
                // isRemeberPassword says.
                var newLoginData = new UserLoginData();
                newLoginData.userName = user.userName;
                newLoginData.org = userLoginData.org;
                newLoginData.isVOrg = userLoginData.isVOrg;
                newLoginData.encryptPassword = userLoginData.encryptPassword;
                newLoginData.refreshToken = userLoginData.refreshToken;
                newLoginData.location = userLoginData.location;
                newLoginData.isAutoLogin = userLoginData.isAutoLogin;
                newLoginData.isRemeberPassword = userLoginData.isRemeberPassword;
                // Same rebuild as in the update branch, so the new user also ends up last.
                var newDic = new Dictionary<UserKey, UserLoginData>();
                foreach (var item in _userloginDataDic)
                {
                    newDic.Add(item.Key, item.Value);
                }
                newDic.Add(user, newLoginData);
                _userloginDataDic = newDic;
            }
        }

        public void Serialize()
        {
            // The existing file is deleted before writing. If ToJson returns null, nothing is
            // written and the old file stays deleted.
            if (_rootPersistence.IsFileExist(JsonDataName))
            {
                _rootPersistence.Delete(JsonDataName);
            }
            // Values are written in enumeration order, and DeSerialize adds them back in the same
            // order, so the latest user stays last across a save and a load.
            var data = _userloginDataDic.Values.ToList();
            var jsondatas = new UserLoginDatas();
            jsondatas.UserLoginData = data;
            var json = JsonConvert.ToJson(jsondatas);
            if (json != null)
            {
                _rootPersistence.Serialize(JsonDataName, json);
            }
        }

        public void DeSerialize()
        {
            if (_rootPersistence.IsFileExist(JsonDataName))
            {
                var content = _rootPersistence.Deserialize(JsonDataName);
                if (content != null)
                {
                    var json = content;
                    // Empty content returns before the in-memory entries are cleared, so they are
                    // kept. Otherwise the file's contents fully replace them.
                    if (string.IsNullOrEmpty(json)) return;
                    if (_userloginDataDic == null)
                    {
                        _userloginDataDic = new Dictionary<UserKey, UserLoginData>();
                    }
                    _userloginDataDic.Clear();
                    // A file holding a bare array such as [{...}] is wrapped as
                    // {"UserLoginData":[{...}]} so it parses as UserLoginDatas.
                    if (json.StartsWith("["))
                    {
                        json = "{\"UserLoginData\":" + json + "}";
                    }                    
                    var datas = JsonConvert.ToObject<UserLoginDatas>(json);
                    foreach (var obj in datas.UserLoginData)
                    {
                        //兼容旧版本数据，未记录租户时使用默认租户
                        if (string.IsNullOrEmpty(obj.org))
                        {
                            // Fills in a fixed default org for an entry that has none.
                            obj.org = "ND";
                        }
                        UserKey key= new UserKey();
                        key.userName = obj.userName;
                        key.location = obj.location;
                        // Entries without a user name are dropped. If the file repeats a key, the
                        // later entry overwrites the earlier one.
                        if (!string.IsNullOrEmpty(obj.userName))
                        {
                            if (_userloginDataDic.ContainsKey(key))
                            {
                                _userloginDataDic[key] = obj;
                            }
                            else
                            {
                                _userloginDataDic.Add(key, obj);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Empties the memory first, then deletes the file, so no Serialize call is needed
        /// afterwards.
        /// </summary>
        public void Clear()
        {
            _userloginDataDic?.Clear();
            if (_rootPersistence.IsFileExist(JsonDataName))
            {
                _rootPersistence.Delete(JsonDataName);
            }
        }
    }
}
