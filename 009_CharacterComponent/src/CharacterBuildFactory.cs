/*
 * Builds a Character from CharacterData according to its plugin type. 1.5 data loads synchronously
 * from the asset bundle at Url, while 2 data goes through CharacterPlugin2_1.EditRoleLoad and
 * reports later. Any other plugin type matches no case, so the callback is never called.
 */
using System;
using ND3DPPTCommon;
using UnityEngine;
using System.IO;

namespace CharacterComponent
{
    public static class CharacterBuildFactory
    {
        public static void CreateCharacter(CharacterData data, Action<Character, string> callback)
        {
            switch (data.CharacterPluginType)
            {
                case CharacterPluginEnum.CHARACTERPLUGIN_1_5:
                    LoadCharacterFromAB(data, callback);
                    break;
                case CharacterPluginEnum.CHARACTERPLUGIN_2:
                    // Url serves as the build parameter here. Load progress is discarded, and a
                    // failure reaches the callback as a null Character with a fixed message.
                    CharacterPlugin2_1.EditRoleLoad(data.Url, (bool suc, GameObject charGO) =>
                    {
                        string err = "";
                        Character character = null;
                        if (suc)
                        {
                            character = new Character(data, charGO);
                        }
                        else
                        {
                            err = "Create Character failed!";
                        }
                        if (callback != null)
                        {
                            callback(character, err);
                        }
                    }, (float fx) => { });
                    break;

            }
        }

        private static void LoadCharacterFromAB(CharacterData data, Action<Character, string> callback)
        {
            // The Url is split into parts: for example, "a/b/hero.ab" gives folder "a/b", file
            // "hero.ab" and bundle name "hero".
            string folderPath = Path.GetDirectoryName(data.Url);
            string fileName = Path.GetFileName(data.Url);
            string bundleName = Path.GetFileNameWithoutExtension(data.Url);
            GameObject loadAsset = LoadAssetsByAssetBundle.Instance.LoadAssetAndAutoUnload<GameObject>(Path.Combine(folderPath, fileName),
                bundleName, false);
            if (loadAsset != null)
            {
                GameObject go = GameObject.Instantiate(loadAsset);
                // The object is instantiated even when no callback is given.
                if (callback != null)
                {
                    Character character = new Character(data, go);
                    callback(character, string.Empty);
                }
            }
            else
            {
                if (callback != null)
                    callback(null, "Load Assetbundle error");
            }
        }
    }
}
