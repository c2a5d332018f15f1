using DisplayTemplate;
using System;
using System.Collections.Generic;
using System.Linq;


using UnityEngine;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace EltaTix
{
    public class DisplayTemplateConfig : SylaTec.BaseConfigItem
    {
        /// <summary>
        /// Track index maps to its template list; a repeated TrackIndex in the JSON replaces the
        /// earlier list.
        /// </summary>
        public Dictionary<int, List<TemplateInfo>> DicTrackTemplates = new Dictionary<int, List<TemplateInfo>>();

        /// <summary>
        /// Returns true only when at least one track was read. A track or template missing a
        /// required object such as TemplateLocation or PageLocation throws, is logged, and fails
        /// the whole parse, but tracks already added stay in the dictionary.
        /// </summary>
        protected override bool ParseConfigData(string json)
        {
            bool res = false;
            if (!string.IsNullOrEmpty(json))
            {
                try
                {
                    JObject data = JObject.Parse(json);
                    if (data != null)
                    {
                        JToken jtracks = null;
                        if (data.TryGetValue("Tracks", out jtracks))
                        {
                            JToken[] arrayT = jtracks.ToArray();
                            if (arrayT != null && arrayT.Length > 0)
                            {
                                for (int i = 0; i < arrayT.Length; i++)
                                {
                                    // Value<T> on an absent key yields the default, so a missing
                                    // TrackIndex maps to track 0 and a missing isDefault to false.
                                    int trackIndex = arrayT[i].Value<int>("TrackIndex");
                                    JToken[] arrayInfos = arrayT[i].Value<JToken>("TemplateInfos").ToArray();
                                    List<TemplateInfo> listInfos = new List<TemplateInfo>();
                                    for (int j = 0; j < arrayInfos.Length; j++)
                                    {
                                        TemplateInfo info = new TemplateInfo();
                                        info.ResId = arrayInfos[j].Value<string>("TemplateResId");
                                        info.ThumbnailResId = arrayInfos[j].Value<string>("ThumbnailResId");
                                        info.IsDefault = arrayInfos[j].Value<bool>("isDefault");

                                        JToken jTemplateLocation = arrayInfos[j].Value<JToken>("TemplateLocation");
                                        JToken jpositionTL = jTemplateLocation.Value<JToken>("Position");
                                        JToken jrotationTL = jTemplateLocation.Value<JToken>("Rotation");
                                        JToken jscaleTL = jTemplateLocation.Value<JToken>("Scale");
                                        info.TemplatePosition = new Vector3(jpositionTL.Value<float>("x"), jpositionTL.Value<float>("y"), jpositionTL.Value<float>("z"));
                                        info.TemplateRotation = new Vector3(jrotationTL.Value<float>("x"), jrotationTL.Value<float>("y"), jrotationTL.Value<float>("z"));
                                        info.TemplateScale = new Vector3(jscaleTL.Value<float>("x"), jscaleTL.Value<float>("y"), jscaleTL.Value<float>("z"));

                                        JToken jPageLocation = arrayInfos[j].Value<JToken>("PageLocation");
                                        JToken jpositionPL = jPageLocation.Value<JToken>("Position");
                                        JToken jrotationPL = jPageLocation.Value<JToken>("Rotation");
                                        JToken jscalePL = jPageLocation.Value<JToken>("Scale");
                                        info.PagePosition = new Vector3(jpositionPL.Value<float>("x"), jpositionPL.Value<float>("y"), jpositionPL.Value<float>("z"));
                                        info.PageRotation = new Vector3(jrotationPL.Value<float>("x"), jrotationPL.Value<float>("y"), jrotationPL.Value<float>("z"));
                                        info.PageScale = new Vector3(jscalePL.Value<float>("x"), jscalePL.Value<float>("y"), jscalePL.Value<float>("z"));

                                        listInfos.Add(info);
                                    }
                                    DicTrackTemplates[trackIndex] = listInfos;
                                }
                            }
                        }
                    }

                    if (DicTrackTemplates != null && DicTrackTemplates.Count > 0)
                    {
                        res = true;
                    }
                }
                catch (Exception e)
                {
                    LogHelper.LogError($"{GetType()} ParseConfig Error: {e}");
                }
            }
            else
            {
                LogHelper.LogError($"{GetType()} ParseConfigData Error: json is null");
            }
            return res;
        }
    }
}
