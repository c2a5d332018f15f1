/*
 * Runs when the module loads, reads the design resolution from a JSON file under streaming assets,
 * and gives it, along with a new ratio-based group calculator, to the shared UI fitter group
 * manager.
 */
using System.IO;
using PriviZo.UIFitter;
using Newtonsoft.Json.Linq;

using Tomato.Modularity;
using UnityEngine;

namespace PriviZo.UIFitterPlugin
{
    [Module(ModuleName = "3DPPT_UIFitter_PLUGIN", OnDemand = false)]
    public class UIFitterPlugin : IModule
    {
        #region IModule接口实现

        public void Initialize(object parameter)
        {
            string configPath = Path.Combine(Application.streamingAssetsPath, "Config/DesignResolution.json");

            string jsonText = null;
            // If the file is missing, jsonText stays null and both dimensions stay 0.
            if (File.Exists(configPath))
            {
                jsonText = File.ReadAllText(configPath);
            }

            int designWidth = 0;
            int designHeight = 0;

            if (!string.IsNullOrEmpty(jsonText))
            {
                JObject obj = JObject.Parse(jsonText);
                // A missing DesignWidth or DesignHeight key yields 0 for that dimension.
                designWidth = obj["DesignWidth"]?.ToObject<int>() ?? 0;
                designHeight = obj["DesignHeight"]?.ToObject<int>() ?? 0;
            }

            // Runs even when no config was read, so the manager always receives a calculator.
            UIFitterGroupManager.Instance.GroupCalculator = new GroupRatioCalculator();
            UIFitterGroupManager.Instance.DesignWidth = designWidth;
            UIFitterGroupManager.Instance.DesignHeight = designHeight;
        }

        #endregion
    }
}
