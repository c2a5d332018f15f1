using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using UnityEngine;

namespace EffectBackGround
{
    /// <summary>
    /// 特效背景公共数据: the backgrounds of StreamingAssets/Res/EffectBack/EffectBackDataConfig.json by type, and the
    /// control class of each type (the class marked with its EffectBackStyle).
    /// </summary>
    public class EffectCommon
    {
        private static EffectCommon _instance;

        public static EffectCommon Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new EffectCommon();
                }
                return _instance;
            }
        }

        /// <summary>
        /// Raised when a background has changed what is drawn.
        /// </summary>
        public static Action UpdateRender;

        public Dictionary<EffectBackTypeEnum, EffectBackData> AllConfForEnums = new Dictionary<EffectBackTypeEnum, EffectBackData>();

        /// <summary>The backgrounds of each page of the editor's background dialog, in config order.</summary>
        public List<EffectBackData> StaticBackConf = new List<EffectBackData>();
        public List<EffectBackData> DynamicBackConf = new List<EffectBackData>();
        public List<EffectBackData> ParticlesBackConf = new List<EffectBackData>();

        /// <summary>The categories of the dialog's dropdowns (ClassificationConfig.json): id to the language key of its name.</summary>
        public Dictionary<int, string> ClassiFicationConf = new Dictionary<int, string>();

        /// <summary>The static and the dynamic backgrounds by category id, the categories in ClassiFicationConf's order, empty ones left out.</summary>
        public Dictionary<int, List<EffectBackData>> StaticBackDrops = new Dictionary<int, List<EffectBackData>>();
        public Dictionary<int, List<EffectBackData>> DynamicBackDrops = new Dictionary<int, List<EffectBackData>>();

        /// <summary>The page (static, dynamic, particles) each background type is listed on.</summary>
        public Dictionary<EffectBackTypeEnum, BackAnimStyleEnum> EffectBackTypeEnumForStyles = new Dictionary<EffectBackTypeEnum, BackAnimStyleEnum>();

        private readonly Dictionary<EffectBackTypeEnum, Type> _controls = new Dictionary<EffectBackTypeEnum, Type>();

        public void InitData()
        {
            AllConfForEnums.Clear();
            StaticBackConf.Clear();
            DynamicBackConf.Clear();
            ParticlesBackConf.Clear();
            EffectBackTypeEnumForStyles.Clear();
            ClassiFicationConf.Clear();
            StaticBackDrops.Clear();
            DynamicBackDrops.Clear();
            string classificationPath = Path.Combine(Application.streamingAssetsPath, EffectStyleData.ClassificationFile);
            if (File.Exists(classificationPath))
            {
                ClassiFicationConf = JsonConvert.DeserializeObject<Dictionary<int, string>>(File.ReadAllText(classificationPath));
            }
            string path = Path.Combine(Application.streamingAssetsPath, EffectStyleData.EffectBackDataConfigFile);
            if (File.Exists(path))
            {
                foreach (EffectBackData data in JsonConvert.DeserializeObject<List<EffectBackData>>(File.ReadAllText(path)))
                {
                    AllConfForEnums[data.EffectBackTypeEnum] = data;
                    EffectBackTypeEnumForStyles[data.EffectBackTypeEnum] = data.BackAnimStyleEnum;
                    switch (data.BackAnimStyleEnum)
                    {
                        case BackAnimStyleEnum.StaticBack:
                            StaticBackConf.Add(data);
                            break;
                        case BackAnimStyleEnum.DynamicBack:
                            DynamicBackConf.Add(data);
                            break;
                        case BackAnimStyleEnum.ParticlesBack:
                            ParticlesBackConf.Add(data);
                            break;
                    }
                }
            }
            else
            {
                LogHelper.Log("dll:EffectBackGround  Can't find " + path, LogHelper.LogType.Error);
            }
            foreach (int category in ClassiFicationConf.Keys)
            {
                List<EffectBackData> statics = StaticBackConf.FindAll(data => data.classification == category);
                if (statics.Count > 0)
                {
                    StaticBackDrops[category] = statics;
                }
                List<EffectBackData> dynamics = DynamicBackConf.FindAll(data => data.classification == category);
                if (dynamics.Count > 0)
                {
                    DynamicBackDrops[category] = dynamics;
                }
            }

            _controls.Clear();
            foreach (Type type in typeof(EffectCommon).Assembly.GetTypes())
            {
                EffectBackStyleAttribute style = (EffectBackStyleAttribute)Attribute.GetCustomAttribute(type, typeof(EffectBackStyleAttribute));
                if (style != null)
                {
                    _controls[style.EffectBackType] = type;
                }
            }
        }

        /// <summary>
        /// A new control for the backgrounds of the type; null when no class is marked with it.
        /// </summary>
        public IEffectBackControl CreateControl(EffectBackTypeEnum effectBackType)
        {
            Type type;
            return _controls.TryGetValue(effectBackType, out type) ? (IEffectBackControl)Activator.CreateInstance(type) : null;
        }
    }
}
