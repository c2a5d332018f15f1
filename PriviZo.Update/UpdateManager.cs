using System;
using PriviZo.API.PlatformUpdate;

namespace PriviZo.Update
{
    /// <summary>
    /// The editor's link to the updater SDK (the updater program beside the player and its server). The
    /// updater is an outside service and is not rebuilt: this stand-in loads no SDK, never asks the program
    /// to exit, and answers every check with "nothing new"; no statistics and no update command are sent.
    /// </summary>
    public class UpdateManager
    {
        private static readonly UpdateManager instance = new UpdateManager();

        public static UpdateManager Instance
        {
            get { return instance; }
        }

        public event EventHandler<UpdateProcCallBackEventArgs> OnUpdateProcCallBack;

        public event EventHandler<UpdateStatisticsCallBackEventArgs> OnUpdateStatisticsCallBack;

        public event EventHandler<UpdateCheckCallBackEventArgs> OnUpdateCheckCallBack;

        private string sdkPath;
        private IntPtr ownerWindow;
        private string language;

        private UpdateManager()
        {
        }

        public void LoadUpdateSDK(string path, IntPtr mainWindow)
        {
            sdkPath = path;
            ownerWindow = mainWindow;
            LogHelper.Log(string.Format("UpdateManager: no updater SDK is loaded ({0})", path));
        }

        public void Initialize()
        {
        }

        /// <summary>
        /// Whether an update is waiting to be installed, so that the program must quit: never.
        /// </summary>
        public bool ShouldExit(IntPtr window)
        {
            return false;
        }

        public void SetOptionW(OptionType option, string value)
        {
            if (option == OptionType.NET_UPDATE_CURRENT_LANG)
            {
                language = value;
            }
        }

        /// <summary>
        /// Asks for the updater's statistics events: there are none.
        /// </summary>
        public void GetStatisticsData()
        {
        }

        /// <summary>
        /// The periodic check: nothing new.
        /// </summary>
        public void Detect()
        {
            AnswerNothingNew();
        }

        /// <summary>
        /// The user's check (with the updater's window or without): nothing new.
        /// </summary>
        public void CheckUpdate(bool showWindow)
        {
            AnswerNothingNew();
        }

        /// <summary>
        /// Hands the downloaded package to the updater to install: there is none, nothing is sent.
        /// </summary>
        public void SendCommand()
        {
            LogHelper.Log("UpdateManager: no update command sent");
        }

        /// <summary>
        /// The updater's window of what each version changed: there is no SDK to show it.
        /// </summary>
        public void ShowLogUI()
        {
            LogHelper.Log("UpdateManager: no updater log to show");
        }

        private void AnswerNothingNew()
        {
            var handler = OnUpdateCheckCallBack;
            if (handler != null)
            {
                handler(this, new UpdateCheckCallBackEventArgs { DetectResultData = new DetectResult { bHasUpdate = false, lpcsUpdateType = string.Empty } });
            }
        }
    }
}
