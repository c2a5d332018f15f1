/*
 * Loads or downloads characters by plugin type behind a lazily created singleton. 1.5 data loads
 * synchronously from the bundle at Url. 2 and MHQ data reload from filePath when an earlier
 * download recorded one; otherwise they go to CharacterDownload2_1 with Url as the resource id,
 * and the returned path is stored in the same CharacterData. Other plugin types reach no case, so
 * their callback is never called.
 */
using System;
using ND3DPPTCommon;
using UnityEngine;
using GarreLor;
using System.IO;

namespace CharacterComponent
{
   
    public class CharacterDownloadManager
    {
        private static CharacterDownloadManager _instance = null;
        public static CharacterDownloadManager Instance
        {
            get
            {
                // Same double-checked lock as the other singletons; the private constructor leaves
                // Instance as the only way to obtain one.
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
        private CharacterDownloadManager()
        {
        }

        /// <summary>
        /// 角色是否已下载
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        public bool IsCharacterExist(CharacterData data)
        {
            // Starts true, so 1.5 data and any type without a case count as present; only 2 data
            // asks CharacterDownload2_1.
            bool isExist = true;
            switch (data.CharacterPluginType)
            {
                case CharacterPluginEnum.CHARACTERPLUGIN_1_5:
                    break;
                case CharacterPluginEnum.CHARACTERPLUGIN_2:
                    isExist = CharacterDownload2_1.IsCharacterExist(data);
                    break;
            }
            return isExist;
        }

        private static void LoadCharacterFromAB(CharacterData data,Action<Character, string> callback)
        {
            // A Url like "a/b/hero.ab" splits into folder "a/b", file "hero.ab" and bundle name
            // "hero". The load is synchronous, and the callback runs before this method returns.
            string folderPath = Path.GetDirectoryName(data.Url);
            string fileName = Path.GetFileName(data.Url);
            string bundleName = Path.GetFileNameWithoutExtension(data.Url);
            GameObject loadAsset = LoadAssetsByAssetBundle.Instance.LoadAssetAndAutoUnload<GameObject>(Path.Combine(folderPath, fileName),
                bundleName,false);
            if (loadAsset != null)
            {
                GameObject go = GameObject.Instantiate(loadAsset);
                if (callback != null)
                {
                    Character character = new Character(data, go);
                    callback(character, string.Empty);
                }
            }
            else
            {
                if (callback != null)
                {
                    callback(null, "Load AssetBundle " + bundleName + "Failed");
                }
            }
        }

        private static void LoadCharacterFromAB(string filePath, CharacterData data, Action<Character, string> callback)
        {
            // Unlike the Url overload, this reloads from a path that an earlier download recorded,
            // and it reports asynchronously through ResFactory.
            ResFactory.Instance.LoadResByPath(LoaderResType.GameObject, filePath, delegate (ResLoaderData downloadInfo)
            {
                if (string.IsNullOrEmpty(downloadInfo.errorMsg))
                {
                    GameObject go = GameObject.Instantiate(downloadInfo.Get() as GameObject);
                    if (callback != null)
                    {
                        Character character = new Character(data, go);
                        callback(character, string.Empty);
                    }
                }
                else
                {
                    if (callback != null)
                    {
                        callback(null, "Load file " + filePath + "Failed");
                    }
                }
            });
        }

        public void DownloadCharacter(CharacterData data, Action<Character, string> callback, Action<float> cbProcess)
        {
            switch (data.CharacterPluginType)
            {
                case CharacterPluginEnum.CHARACTERPLUGIN_1_5:
                    LoadCharacterFromAB(data, callback);
                    break;
                // The AI presenter's local (MHQ) characters are cached bundles named by their resource id, as 2.x ones are.
                case CharacterPluginEnum.MHQPlugin:
                case CharacterPluginEnum.CHARACTERPLUGIN_2:
                    // A non-empty filePath means an earlier call already fetched this character.
                    // For example, a first call with an empty filePath downloads and writes the
                    // returned path; a second call with the same data then loads that path
                    // directly.
                    if (!string.IsNullOrEmpty(data.filePath))
                    {
                        LoadCharacterFromAB(data.filePath,data,callback);
                    }
                    else
                    {
                        CharacterDownload2_1.DownloadCharacter(data.Url, (bool suc, GameObject charGO, string filePath) =>
                        {
                            string err = "";
                            Character character = null;
                            if (suc)
                            {
                                character = new Character(data, charGO);
                                // Data returns the very CharacterData that was passed in, so this
                                // write lands in the caller's object and steers its next call to
                                // the cached branch.
                                character.Data.filePath = filePath;
                            }
                            else
                            {
                                // Every failure cause collapses into this one message.
                                err = "Create Character failed!";
                            }
                            if (callback != null)
                            {
                                callback(character, err);
                            }
                        }, (float fx) =>
                        {
                            // Progress is forwarded only when the caller supplied a handler.
                            if (cbProcess != null)
                            {
                                cbProcess(fx);
                            }
                        });
                    }
                   
                    break;

            }
        }

        static object _locker = new object();
    }
}
