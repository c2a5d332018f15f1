/*
 * Keeps a process-wide, lock-guarded record of which character identifiers have a download in
 * flight. A caller marks an identifier before starting a download and removes the mark when it
 * completes. Other code queries the mark to skip duplicate requests.
 */
using System.Collections.Generic;
using System.Security.Policy;
using UnityEngine;

namespace AIAssistant
{
    public class CharacterDownloadManager
    {
        private static CharacterDownloadManager _instance;
        private static object _locker = new object();
        public static CharacterDownloadManager Instance
        {
            get
            {
                if (_instance == null)
                {
                    lock (_locker)
                    {
                        if (_instance == null)
                        {
                            _instance = new CharacterDownloadManager();
                        }
                    }
                }
                return _instance;
            }
        }

        /// <summary>
        /// Only true values are ever stored, so an identifier that is absent reads as not
        /// downloading.
        /// </summary>
        private Dictionary<string, bool> downloadingDic = new Dictionary<string, bool>();
        private object _dlDiclocker = new object();

        private CharacterDownloadManager()
        {

        }

        public bool IsCharacterDownloading(string strGuid)
        {
            lock (_dlDiclocker)
            {
                bool bDownloading = false;
                downloadingDic.TryGetValue(strGuid, out bDownloading);
                return bDownloading;
            }
        }

        /// <summary>
        /// Dictionary.Add throws ArgumentException if the identifier is already marked, which is
        /// why the caller in CharacterModuleManager checks IsCharacterDownloading first.
        /// </summary>
        public void AddCharacterDownloading(string strGuid)
        {
            lock (_dlDiclocker)
            {
                downloadingDic.Add(strGuid, true);
            }
        }

        public void RemoveCharacterDownloading(string strGuid)
        {
            lock (_dlDiclocker)
            {
                downloadingDic.Remove(strGuid);
            }
        }
    }
}
