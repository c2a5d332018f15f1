/*
 * Loads the login configuration and the optional local visitor account from the app's streaming
 * assets, with a reader chosen per platform: WWW on Android, a StreamReader on iOS and File
 * elsewhere. LoadLoginConfig fills ConfigData, which LocationManager reads afterwards, and
 * remembers the file path that SetLanguageCode later overwrites. LoadLocalVisitorAccount parses
 * its JSON with LitJson and hands the credentials to whatever ILogin the container resolves. Both
 * loaders drop any characters ahead of the first '{', so a leading marker such as a byte order
 * mark does not break parsing.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Autofac;
using LitJson;
using RallaTor.Scripts.Data;
using RallaTor.Scripts.Location;
using RallaTor.Scripts.Model;
using PriviZo.Network.Json;
using UnityEngine;

namespace RallaTor.Scripts.Settings
{
    [Register(Singleton = true)]
    public class ConfigManager
    {
        /// <summary>
        /// Set by LoadLoginConfig and empty until then, so SetLanguageCode skips the file write if
        /// called earlier.
        /// </summary>
        private string _configPath;

        public ConfigData ConfigData
        {
            get { return _configData; }
        }

        private ConfigData _configData;

        public void SetLanguageCode(string languageCode)
        {
            // Needs a loaded config with a loginGeneral section; otherwise the language code is
            // dropped without error.
            if (_configData != null && _configData.loginGeneral != null)
            {
                _configData.loginGeneral.language_code = languageCode;
                // Serializes the whole config, so the file is rewritten with every in-memory
                // value, not just the language code.
                string content = JsonConvert.ToJson(_configData);
                if (!string.IsNullOrEmpty(_configPath))
                    File.WriteAllText(_configPath, content);
            }
        }

        public void LoadLoginConfig()
        {
            // Paths are joined by plain concatenation, so the LoginConst parts must supply any
            // separators between them.
            string configAbsolutePath = Application.streamingAssetsPath + LoginConst.LoginAssetPath +
                                        LoginConst.LoginConfigPath;
            _configPath = configAbsolutePath;
            var jsonStr = string.Empty;
            if (string.IsNullOrEmpty(configAbsolutePath))
            {
                return;
            }
            if (Application.platform == RuntimePlatform.Android)
            {
                var www = new WWW(configAbsolutePath);
                // Spins on isDone until the request finishes, which makes this load synchronous
                // for the caller.
                while (!www.isDone)
                {
                }
                if (www.error != null)
                {
                    Debug.LogError("LoadLoginConfig Error:"+www.error);
                }
                else
                {
                    if (!string.IsNullOrEmpty(www.text))
                    {
                        jsonStr = www.text;
                        // Trims one character at a time up to the first '{', so a byte order mark
                        // followed by {...} becomes {...}. Text with no '{' ends up empty, leaving
                        // ConfigData unset.
                        while (jsonStr.Length>0 &&jsonStr[0] != '{' )
                        {                            
                            jsonStr = jsonStr.Remove(0, 1);
                        }                       
                    }
                }            
            }
            else if (Application.platform == RuntimePlatform.IPhonePlayer)
            {
               StreamReader SetFile = null;
                // If the file cannot be opened, the method returns early and keeps any previously
                // loaded ConfigData.
                try
                {
                    SetFile = File.OpenText(configAbsolutePath);
                }
                catch (System.Exception)
                {
                    Debug.LogError("LoadLoginConfig Error");
                    return;
                }
                jsonStr = SetFile.ReadToEnd();
                SetFile.Close();
                SetFile.Dispose();
                if (!string.IsNullOrEmpty(jsonStr))
                {
                    while (jsonStr.Length>0&& jsonStr[0] != '{' )
                    {                            
                        jsonStr = jsonStr.Remove(0, 1);
                    }                       
                }
            }
            else
            {
                // When the file is missing on desktop, a template with one empty location and
                // empty entries for all five platforms is written for editing, but jsonStr stays
                // empty, so ConfigData is not set on this run.
                if (!File.Exists(configAbsolutePath))
                {
                    var configTemplate = new ConfigData()
                    {
                        Location = new LocationListModel()
                        {
                            Locations = new List<LocationModel>()
                        },
                        loginGeneral = new LoginGeneral(),
                        ThirdPlatLogin = new ThirdPlatLogin()
                    };
                    configTemplate.Location.Locations.Add(new LocationModel());
                    configTemplate.ThirdPlatLogin = new ThirdPlatLogin()
                    {
                        edmodo = new EdmodoConfig(),
                        facebook = new FacebookConfig(),
                        qq = new QQConfig(),
                        wechat = new WeChatConfig(),
                        weibo = new WeiboConfig(),
                    };

                    var configJsonString = JsonConvert.ToJson(configTemplate);
                    File.WriteAllText(configAbsolutePath, configJsonString);
                }
                else
                {
                    jsonStr = File.ReadAllText(configAbsolutePath);
                }
            }
            
            
            // Empty text skips parsing and leaves ConfigData as it was; parse errors are logged
            // and then rethrown to the caller.
            if (!string.IsNullOrEmpty(jsonStr))
            {
                try
                {
                    _configData = JsonConvert.ToObject<ConfigData>(jsonStr);
                }
                catch (Exception e)
                {
                    Debug.LogError(e);
                    throw;
                }
            }
        }

        public void LoadLocalVisitorAccount()
        {
            // Same path scheme as the login config, ending in LoginConst.LocalVisitorAccountPath
            // instead.
            string configAbsolutePath = Application.streamingAssetsPath + LoginConst.LoginAssetPath +
                                        LoginConst.LocalVisitorAccountPath;
            var jsonStr = string.Empty;

            if (Application.platform == RuntimePlatform.Android)
            {   var www = new WWW(configAbsolutePath);
                while (!www.isDone)
                {
                }
                if (www.error != null)
                {
                    Debug.LogError("LoadLocalVisitorAccount Error:"+www.error);
                }
                else
                {
                    if (!string.IsNullOrEmpty(www.text))
                    {
                        jsonStr = www.text;
                        while (jsonStr.Length > 0 && jsonStr[0] != '{'  )
                        {                            
                            jsonStr = jsonStr.Remove(0, 1);
                        }                       
                    }
                }     
            }
            else if (Application.platform == RuntimePlatform.IPhonePlayer)
              {
               StreamReader SetFile = null;
                try
                {
                    SetFile = File.OpenText(configAbsolutePath);
                }
                catch (System.Exception)
                {
                    Debug.LogError("LoadLoginConfig Error");
                    return;
                }
                jsonStr = SetFile.ReadToEnd();
                SetFile.Close();
                SetFile.Dispose();
                
                    // Unlike the other branches, the iOS read trims without first checking for
                    // empty text; the loop condition alone stops it at length zero.
                    while (jsonStr.Length > 0 && jsonStr[0] != '{'  )
                    {                            
                        jsonStr = jsonStr.Remove(0, 1);
                    }                       
                
            }
            else
            {

                // On desktop a missing file leaves jsonStr empty and nothing is created, unlike
                // the login config.
                if (!string.IsNullOrEmpty(configAbsolutePath))
                {
                    if (File.Exists(configAbsolutePath))
                    {
                        jsonStr = File.ReadAllText(configAbsolutePath);
                    }
                }
            }

            try
            {
                JsonData configJson = JsonMapper.ToObject(jsonStr);
                if (configJson != null)
                {
                    const string enableField = "enable";
                    if (configJson.Contains(enableField) && configJson[enableField].IsBoolean)
                    {
                        const string usernameField = "username";
                        const string passwordField = "password";
                        const string organizationField = "organization";
                        const string orgIdField = "orgIdKey";
                        const string isVOrg = "isVOrg";
                        {
                            // Credentials are read only when the username, password and
                            // organization keys are all present; orgIdKey and isVOrg are optional
                            // and default to a null id and a false flag.
                            if (configJson.Contains(usernameField) && configJson.Contains(passwordField) &&
                                configJson.Contains(organizationField))
                            {
                                var username = configJson[usernameField].ToString();
                                var password = configJson[passwordField].ToString();
                                var orgName = configJson[organizationField].ToString();
                                var org = new OrganizationConfig(orgName);
                                if (configJson.Contains(orgIdField))
                                {
                                    org.org_id = configJson[orgIdField].ToString();
                                }

                                if (configJson.Contains(isVOrg))
                                {
                                    // isVOrg is cast straight to bool, so the JSON value must be a
                                    // boolean.
                                    org.isVOrg = (bool)configJson[isVOrg];
                                }
                                if (!string.IsNullOrEmpty(usernameField) && !string.IsNullOrEmpty(passwordField) &&
                                    !string.IsNullOrEmpty(organizationField))
                                {
                                    // Resolved at call time, so an ILogin registration must exist
                                    // before this loader runs.
                                    var loginComponent = DependencyInjection.Container.Resolve<ILogin>();
                                    loginComponent.SetVisitorAccount(username, password, org);
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {
                throw;
            }
        }
    }
}
