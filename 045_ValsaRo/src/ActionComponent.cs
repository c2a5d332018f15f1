/*
 * Starts the action-animation module from bundled streaming assets, then the action helper, and
 * releases the helper on shutdown. Init builds three paths under the streaming-assets folder and
 * hands them to the module singleton with a null native handle. Any exception is logged rather
 * than thrown, so the components after it still start.
 */
using System;
using SylaTec;

namespace ValsaRo
{
    class ActionComponent : IComponent
    {
        public string ComponentName { get { return "动画"; } }
        #region IComponent

        public void Init(string tempDirctory)
        {
            try
            {
                var configPath = string.Format("{0}/{1}", UnityEngine.Application.streamingAssetsPath, "ThirdPlugins/ActionComponent/3dppt_action.ab");
                var actionsPath = string.Format("{0}/{1}", UnityEngine.Application.streamingAssetsPath, "ThirdPlugins/ActionComponent");
                var actionsFolder = string.Format("{0}/{1}", UnityEngine.Application.streamingAssetsPath, "ThirdPlugins/ActionComponent/Actions");
                PriviZo.ActionComponent.ActionModule.Instance.Initialize(configPath, actionsPath, actionsFolder, IntPtr.Zero);
                SylaTec.ActionHelper.Init();
            }
            catch (Exception e)
            {
                // Only the stack trace is logged here, not the exception message.
                LogHelper.Log("## Uni Output ## cls:ActionComponent func:Init info: Init ActionModule Exception !! " + e.StackTrace);
            }
        }

        public void Release()
        {
            SylaTec.ActionHelper.Release();
        }

        #endregion
    }
}
