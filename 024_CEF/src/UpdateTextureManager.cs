/*
 * Picks the yield instruction that texture-update coroutines wait on between refreshes. A lazily
 * created singleton holds one cached WaitForSeconds(0.01f) and one WaitForFixedUpdate.
 * CurrentUpdateInstruction returns the fixed-update wait only when UpdateRate is
 * WaitForFixedUpdate, and the 10 ms wait otherwise.
 */
using UnityEngine;

namespace CEF
{
    public class UpdateTextureManager : IUpdateTextureManager
    {
        static UpdateTextureManager _instance = null;
        public static UpdateTextureManager Instance
        {
            get
            {
                if (_instance == null)
                    _instance = new UpdateTextureManager();
                return _instance;
            }
        }
        #region  fiels
        /// <summary>
        /// Created once and reused, so waiting allocates no new instruction.
        /// </summary>
        YieldInstruction _waitforMillisecond = new WaitForSeconds(0.01f);
        YieldInstruction _waitforFixedUpdate = new WaitForFixedUpdate();
        UpdateTextureRate _mode = UpdateTextureRate.WaitFor10MilliSeconds;
        #endregion
        public UpdateTextureRate UpdateRate
        {
            get
            {
                return _mode;
            }
            set
            {
                _mode = value;
            }
        }


        public YieldInstruction WaitforMillSecondInstruction
        {
            get
            {
                return _waitforMillisecond;
            }
        }

        public YieldInstruction WaitforFixedUpdateInstruction
        {
            get
            {
                return _waitforFixedUpdate;
            }
        }

        public YieldInstruction CurrentUpdateInstruction
        {
            get
            {
                if (_mode == UpdateTextureRate.WaitForFixedUpdate)
                {
                    return WaitforFixedUpdateInstruction;
                }
                // Any mode other than WaitForFixedUpdate falls back to the 10 ms wait.
                return WaitforMillSecondInstruction;
            }
        }
    }
}
