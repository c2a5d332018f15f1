/*
 * Opens and closes the voice settings panel and forwards every data query and edit from that panel
 * to VoiceControlDataManager.Instance. OpenVoiceSettingPanel creates a new instance, keeps it in
 * the static _proxy and hands it to the view. Closing through the view's close action saves the
 * data manager, closes the view and drops that instance. The static helpers load assets from the
 * panel's asset bundle and clear a panel's children.
 */
using System.Collections.Generic;
using ND3DPPTCommon;
using UnityEngine;
using UnityEngine.UI;
using EltaTix.VoiceControl.DataModel;

namespace EltaTix.VoiceControl
{
    public class VoiceSettingProxy
    {
        /// <summary>
        /// Holds the instance for the current panel session. Each open replaces it and close sets
        /// it back to null.
        /// </summary>
        private static VoiceSettingProxy _proxy = null;

        private static string VoiceSettingPrefabPath = Application.streamingAssetsPath + "/ThirdPlugins/3DPPTEditor/voicesetting.ab";

        private void Open()
        {
            var view = UIManager.Instance.Open<VoiceSettingView>();
            if (view != null)
            {
                // Closing from the view goes to CloseVoiceSettingPanel, which saves before the
                // view is closed.
                view.OnCloseAction = CloseVoiceSettingPanel;
                view.Init(_proxy);
            }
            else
            {
                Debug.LogError("语音设置界面错误");
            }
        }

        private void Close()
        {
            UIManager.Instance.Close<VoiceSettingView>();
        }

        public List<VoiceControlConfig> GetCurrentConfig
        {
            get { return VoiceControlDataManager.Instance.Configs; }
        }

        public List<VoiceControlCommand> GetCurrentCommands(VoiceConfigType type)
        {
            return VoiceControlDataManager.Instance.GetCommands(type);
        }

        public List<VoiceControlOperation> GetCurrentOperations(string keyword)
        {
            return VoiceControlDataManager.Instance.GetOperation(keyword);
        }

        public bool FindOperationByVoice(string voiceCommond, string guid)
        {
            return VoiceControlDataManager.Instance.FindOperationByVoice(voiceCommond, guid);
        }

        public bool FindOperationByWakeupCommond(string commond, string guid)
        {
            return VoiceControlDataManager.Instance.FindOperationByWakeupCommond(commond, guid);
        }

        /// <summary>
        /// jumpPageIndex defaults to -1, the same value the view passes when it starts a new
        /// command.
        /// </summary>
        public bool AdddCommond(VoiceConfigType type, string keyWord, string title, string wakeupCommond, string voiceCommond, int jumpPageIndex = -1)
        {
            return VoiceControlDataManager.Instance.AdddCommond(type, keyWord, title, wakeupCommond, voiceCommond, jumpPageIndex);
        }

        public bool RemoveCommand(string guid)
        {
            return VoiceControlDataManager.Instance.RemoveCommand(guid);
        }

        public VoiceControlOperation FindCommandByGuid(string guid)
        {
            return VoiceControlDataManager.Instance.FindCommandByGuid(guid);
        }

        public bool EditorCommond(string guid, string wakeupCommond, string voiceCommond, int jumpPageIndex)
        {
            return VoiceControlDataManager.Instance.EditorCommond(guid, wakeupCommond, voiceCommond, jumpPageIndex);
        }

        public static void OpenVoiceSettingPanel()
        {
            _proxy = new VoiceSettingProxy();
            _proxy.Open();
        }

        private static void CloseVoiceSettingPanel()
        {
            // Saves first so edits made in the panel are kept. This runs even when _proxy is
            // already null.
            VoiceControlDataManager.Instance.Save();
            _proxy?.Close();
            _proxy = null;
        }

        public static T LoadAsset<T>(string prefabName) where T : Object
        {
            T t = LoadAssetsByAssetBundle.Instance.LoadAssetAndAutoUnload<T>(VoiceSettingPrefabPath, prefabName);
            return t;
        }

        public static void RemoveAllChild(RectTransform panel)
        {
            // Walks from the last child down to index 0, so the indices of children not yet
            // visited stay valid while DestroyImmediate removes each one at once.
            for (var i = panel.childCount - 1; i >= 0; i--)
            {
                var trans = panel.GetChild(i);
                Object.DestroyImmediate(trans.gameObject);
            }
        }
    }
}
