/*
 * Fetches an online function switch configuration and turns it into a list of deactivated UI
 * modules. UpdateConfig does this only when a marker file exists beside the data folder: it loads
 * and applies the cached config from StreamingAssets, then asks the configuration service for a
 * newer one, keyed by MAC address, channel id and the cached id and version. Request sends the GET
 * and passes success and body to RequestCallback, which parses the reply and, when it holds real
 * data, overwrites the cache and reapplies it. ChangeToModuleUIConfig writes the disabled module
 * ids to ModuleUIActive.json and tells ModuleUIManager to reload. curOnlineConfig is the state
 * every step reads and replaces.
 */
using HTTPModule;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.NetworkInformation;
using System.Text;
using UnityEngine;

namespace SylaTec
{
    public class OnlineFunctionManager
    {
        private static OnlineFunctionManager _instantce = null;
        /// <summary>
        /// Lazily created singleton with double-checked locking on the static locker, so concurrent
        /// first calls still build a single instance.
        /// </summary>
        public static OnlineFunctionManager Instantce
        {
            get
            {
                if (_instantce == null)
                {
                    lock (locker)
                    {
                        if (_instantce == null)
                        {
                            _instantce = new OnlineFunctionManager();
                        }
                    }
                }
               
                return _instantce;
            }
        }

        private readonly string OnlineFunctionConfigPath = Path.Combine(Application.streamingAssetsPath,"Config/OnlineFunctionConfig");
        private readonly string ModuleUIActiveJsonPath=Path.Combine(Application.streamingAssetsPath,"Config/ModuleUIActive.json");
        /// <summary>
        /// UpdateConfig only checks whether a file exists at this path; its contents are never
        /// read.
        /// </summary>
        private readonly string OnlineFunctionSwitchPath = Path.Combine(Application.dataPath,"../OnlineFunctionSwitch");
        private readonly string host = "https://config-service.example";
        private readonly string TaldanexAppID = "YOUR_APP_ID";

        /// <summary>
        /// Starts as an all-default config, so the first request sends id 0 and version 0 when no
        /// cached file exists.
        /// </summary>
        private OnlineFunctionConfig curOnlineConfig = new OnlineFunctionConfig();
        private bool OnlineFunctionIsUsed = true;
        private OnlineFunctionManager()
        {

        }
        public void Init()
        {
        }
        /// <summary>
        /// Drops the current config; if a later UpdateConfig finds no cache file it stays null, and
        /// the ?. in the query then sends empty id and version values.
        /// </summary>
        public void Release()
        {
            curOnlineConfig = null;
        }

        private void UpdateConfig()
        {
            try
            {
                if (File.Exists(OnlineFunctionSwitchPath))
                {
                    OnlineFunctionIsUsed = true;
                }
                else
                {
                    OnlineFunctionIsUsed = false;
                }

                if (OnlineFunctionIsUsed)
                {
                    string mac = GetMac();
                    int ChannelId = GetChannelId();

                    // Applying the cached file first switches modules to their last known state
                    // even if the request below fails, and its id and version tell the service
                    // what the client already has.
                    LoadConfig(OnlineFunctionConfigPath);

                    // For mac 001122334455, channel 2 and cached id 7 version 3 the query ends
                    // mac_code=001122334455&level_two_channel_id=2&configuration_info_id=7&configuration_info_version_code=3.
                    string url = $"/v0.1/visitor/configuration_tasks?mac_code={mac}&level_two_channel_id={ChannelId}&configuration_info_id={curOnlineConfig?.Config_Info_Id}&configuration_info_version_code={curOnlineConfig?.Config_Info_Version}";
                    Request(host, url, RequestCallback);
                }
            }
            catch (Exception ex)
            {
                // Exceptions thrown before the request is sent are logged here and end the update.
                Debug.LogError($" #CS:OnlineFunctionManager | Func:UpdateConifg | Info: {ex} # ");
            }
        }


  

        /// <summary>
        /// Sends a GET with JSON headers and the app id header, then reports (success, body)
        /// through callback: success means the request reached the Finished state, and the body is
        /// decoded as UTF-8, or is empty when the response has no data. With an empty host or url
        /// the callback gets (false, null) at once and no request is made.
        /// </summary>
        private void  Request(string host,string url,Action<bool,string> callback)
        {
            if (!string.IsNullOrEmpty(host)&&!string.IsNullOrEmpty(url))
            {
                NDHttpRequest request = new NDHttpRequest(new Uri(host + url));
                request.SetHeader("Accept", "application/json");
                request.SetHeader("Content-Type", "application/json");
                request.SetHeader("taldanex-app-id", TaldanexAppID);
                request.MethodType = HTTPMethods.Get;
                request.callback = (NDHttpRequest originalRequest, NDHttpResponse response) =>
                {
                    bool  isSuccess= originalRequest.State==HTTPRequestStates.Finished;
                    string result = response?.Data==null? string.Empty:Encoding.UTF8.GetString(response.Data);

                    callback?.Invoke(isSuccess, result);
                };

                request.Send();
            }
            else
            {
                callback?.Invoke(false, null);
            }
        }

        /// <summary>
        /// Returns the first reported network interface's physical address as
        /// PhysicalAddress.ToString formats it: hex digits with no separators, such as
        /// 001122334455.
        /// </summary>
        private string GetMac()
        {
            string result = string.Empty;

            NetworkInterface[] networkInterface = NetworkInterface.GetAllNetworkInterfaces();
            result = networkInterface[0].GetPhysicalAddress().ToString();

            return result;
        }

        /// <summary>
        /// Reads ChannelId from skins/config/config.int beside the data folder; the result is 2 in
        /// the editor, when the file is missing, or when the value does not parse.
        /// </summary>
        private int GetChannelId()
        {
            int result = 2;
            if (Application.isEditor)
            {
                result = 2;
            }
            else
            {
                string curConfigPath = Path.Combine(Application.dataPath, "../skins/config/config.int");
                if (File.Exists(curConfigPath))
                {
                    string[] lines = File.ReadAllLines(curConfigPath);
                    foreach (var line in lines)
                    {
                        // Every matching line is handled, so the last ChannelId line decides the
                        // result, and a later unparsable one resets it to 2.
                        if (line.StartsWith("ChannelId"))
                        {
                            // Skips the nine letters of ChannelId plus one separator character:
                            // ChannelId=5 gives 5.
                            string tempChannel = line.Substring(10);
                            try
                            {
                                // TryParse sets result to 0 on failure, so it is put back to 2
                                // here.
                                if (!int.TryParse(tempChannel, out result))
                                { result = 2; }
                            }
                            catch (Exception ex)
                            {
                                Debug.LogError($" # CS:OnlineFuncManager | Func:GetChannelId | Info: {ex} # ");
                            }
                        }
                    }
                }
                else
                {
                    result = 2;
                }
            }
            return result;
        }

        /// <summary>
        /// Failed requests are ignored. ParseConfig returns an all-default config when parsing
        /// fails, so the check below keeps an empty or broken reply from overwriting the cache
        /// file, although curOnlineConfig is still replaced by that result.
        /// </summary>
        private void RequestCallback(bool success, string result)
        {
            if (success)
            {
                if (result != null)
                {
                    curOnlineConfig = ParseConfig(result);
                    // A reply counts as real data when it has a non-zero id or any detail list; a
                    // body holding only configuration_info_id 0 is neither saved nor applied.
                    if (curOnlineConfig.Config_Info_Id != 0 || curOnlineConfig.Details != null)
                    {
                        File.WriteAllText(OnlineFunctionConfigPath, result);
                        ChangeToModuleUIConfig();
                    }
                }
            }
           
         }

        /// <summary>
        /// Parses the file at path into curOnlineConfig and applies it at once; if the file is
        /// missing, an error is logged and curOnlineConfig is left unchanged.
        /// </summary>
        private void LoadConfig(string path)
        {
            if (File.Exists(path))
            {
                string configJson = File.ReadAllText(path);
                curOnlineConfig = ParseConfig(configJson);

                ChangeToModuleUIConfig();
            }
            else
            {
                Debug.LogError($" # CS:OnlineFuncManager | Func:LoadConfig | Info:配置不存在 File.exists(path) is false # ");
            }
        }

        /// <summary>
        /// Builds a config from the JSON text field by field, and a missing key leaves that
        /// property at its default. On any exception the error is logged and the partly filled
        /// result is returned; Details is still null if the failure came inside the detail loop,
        /// because the array is assigned only after every entry has been parsed.
        /// </summary>
        private OnlineFunctionConfig ParseConfig(string msg)
        {
            OnlineFunctionConfig result = new OnlineFunctionConfig();
            try
            {
                JObject oj = JObject.Parse(msg);
                JToken jt = null;
                if (oj.TryGetValue("configuration_info_id", out jt))
                {
                    result.Config_Info_Id = jt.Value<int>();
                }
                if (oj.TryGetValue("configuration_info_version_code", out jt))
                {
                    result.Config_Info_Version = jt.Value<int>();
                }
                if (oj.TryGetValue("configuration_task_id", out jt))
                {
                    result.Config_Task_Id = jt.Value<int>();
                }
                if (oj.TryGetValue("configuration_info_name", out jt))
                {
                    result.Config_Info_Name = jt.Value<string>();
                }
                if (oj.TryGetValue("configuration_info_details",out jt))
                {
                    if (jt != null)
                    {
                        var details = jt.Value<JArray>().ToArray();
                        var array = new OnlineFunctionItem[details.Length];
                        for (int i = 0; i < details.Length; i++)
                        {
                            OnlineFunctionItem item = new OnlineFunctionItem();

                            JObject objDetail = details[i] as JObject;
                            if (objDetail.TryGetValue("id", out jt))
                            {
                                item.Id = jt.Value<int>();
                            }
                            if (objDetail.TryGetValue("configuration_info_id", out jt))
                            {
                                item.Config_info_Id = jt.Value<int>();
                            }
                            if (objDetail.TryGetValue("configuration_item_id", out jt))
                            {
                                item.Config_item_Id = jt.Value<int>();
                            }
                            // Only the number 1 counts as true for is_used and enable; 0, 2 or any
                            // other number gives false.
                            if (objDetail.TryGetValue("is_used", out jt))
                            {
                                item.IsUsed = jt.Value<int>() == 1;
                            }
                            if (objDetail.TryGetValue("name",out jt))
                            {
                                item.Name = jt.Value<string>();
                            }
                            if (objDetail.TryGetValue("identity_id", out jt))
                            {
                                item.IdentityId = jt.Value<string>();
                            }
                            if (objDetail.TryGetValue("enable", out jt))
                            {
                                item.Enable = jt.Value<int>()==1;
                            }
                            if (objDetail.TryGetValue("tag_info", out jt))
                            {
                                item.TagInfo = jt.Value<string>();
                            }
                            if (objDetail.TryGetValue("type", out jt))
                            {
                                item.Type = jt.Value<int>();
                            }
                            if (objDetail.TryGetValue("update_time", out jt))
                            {
                                item.UpdateTime = jt.Value<long>();
                            }
                            if (objDetail.TryGetValue("create_time", out jt))
                            {
                                item.CreateTime = jt.Value<long>();
                            }
                            array[i] = item;
                        }
                        result.Details = array;
                    }
                }
            }
            catch (Exception ex)
            {
                Debug.LogError($" # CS:OnlineFunctionManager | Func:ParseConfig | Info: {ex} # ");
            }

            return result;
        }

        /// <summary>
        /// Collects each distinct IdentityId of entries that are used but not enabled, saves that
        /// list to ModuleUIActive.json and asks ModuleUIManager to reload. For entries (A used,
        /// disabled), (A used, disabled), (B used, enabled) and (C unused, disabled) it saves just
        /// [A]. With no config or no Details nothing is written and an error is logged.
        /// </summary>
        private void ChangeToModuleUIConfig()
        {
            if (curOnlineConfig!=null&&curOnlineConfig.Details!=null)
            {
                List<string> deactiveModules = new List<string>();
                foreach (var detail in curOnlineConfig.Details)
                {
                    if (detail.IsUsed)
                    {
                        if (!detail.Enable)
                        {
                            if (!deactiveModules.Contains(detail.IdentityId))
                            {
                                deactiveModules.Add(detail.IdentityId);
                            }
                        }
                    }
                }

                JsonHelper.SaveConfig(deactiveModules, ModuleUIActiveJsonPath);

                ModuleUIManager.Instance.UpdateConfig();
            }
            else
            {
                Debug.LogError(" # CS:OnlineFunctionManager | Func:ChangeToModuleUIConfig | Info:Current OnlineFunctionConifg is null or details is null(count<1) # ");
            }
        }
        private static object locker = new object();
    }
}
