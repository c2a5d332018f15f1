/*
 * Holds the character definitions and builds them at construction from the character template
 * table registered in LocalProxy. Each template row is copied into a CharacterDataEx, and its
 * collider and initial-transform strings are parsed into vectors. For every plugin type other than
 * Unity_3DP_2, the Url is rewritten to a full asset bundle path under StreamingAssets. All lookups
 * scan the list in order and return the first match or null.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Common;
using CharacterComponent;
using UnityEngine;
using UnityEngine.Assertions;

namespace AIAssistant
{
    [Serializable]
    public class CharacterDataSet
    {
        /// <summary>
        /// Items are ordered as the template table enumerates them, followed by any items appended
        /// with AddItem.
        /// </summary>
        public List<CharacterDataEx> characterDataList = new List<CharacterDataEx>();

        /// <summary>
        /// With duplicate IDs the first entry in the list wins, and null is returned when nothing
        /// matches.
        /// </summary>
        public CharacterDataEx GetItem(int id)
        {
            for (int i = 0; i < characterDataList.Count; i++)
            {
                if (characterDataList[i].ID == id) return characterDataList[i];
            }

            return null;
        }

        /// <summary>
        /// This matches by exact Name in the same way as GetCharacterDataByName.
        /// </summary>
        public CharacterDataEx GetItem(string name)
        {
            for (int i = 0; i < characterDataList.Count; i++)
            {
                if (characterDataList[i].Name == name) return characterDataList[i];
            }

            return null;
        }

        /// <summary>
        /// Items are appended as given, with no duplicate or null check and no SetCharacterUrl
        /// rewrite, unlike items built by the constructor.
        /// </summary>
        public void AddItem(CharacterDataEx characterData)
        {
            characterDataList.Add(characterData);
        }

        /// <summary>
        /// Constructor-built items store the rewritten full bundle path, except for Unity_3DP_2, so
        /// the caller must pass that form.
        /// </summary>
        public CharacterDataEx GetCharacterDataByUrl(string url)
        {
            for (int i = 0; i < characterDataList.Count; i++)
            {
                if (characterDataList[i].Url == url) return characterDataList[i];
            }

            return null;
        }

        public CharacterDataEx GetCharacterDataByName(string name)
        {
            for (int i = 0; i < characterDataList.Count; i++)
            {
                if (characterDataList[i].Name == name) return characterDataList[i];
            }

            return null;
        }

        public CharacterDataSet()
        {
            var localCharacterTemplate =
                LocalProxy.Retrieve(LocalCharacterTemplate.NAME) as LocalCharacterTemplate;
            var localVoiceTemplate =
                LocalProxy.Retrieve(LocalVoiceTemplate.NAME) as LocalVoiceTemplate;

            // Both templates must be registered. If either is missing, the list stays empty. The
            // voice template serves only as this guard.
            if (localCharacterTemplate == null || localVoiceTemplate == null)
            {
            }
            else
            {
                var dicCharacters = localCharacterTemplate.Table;
                foreach (var keyValuePair in dicCharacters)
                {
                    var characterData = new CharacterDataEx();
                    characterData.ID = keyValuePair.Value.ID;
                    characterData.Name = keyValuePair.Value.Name;
                    characterData.MultiLan = keyValuePair.Value.MultiLan;
                    characterData.Url = keyValuePair.Value.Url;
                    characterData.Sex = keyValuePair.Value.Sex;
                    // The int is cast with no range check, so a value outside the enum passes
                    // through unchanged.
                    characterData.CharacterPluginType = (CharacterPluginEnum)(keyValuePair.Value.characterPluginType);
                    characterData.AnimatorName = keyValuePair.Value.AnimatorName;
                    CommonUtility.ParseVector3(keyValuePair.Value.ColiderCenter, out characterData.ColiderCenter);
                    CommonUtility.ParseVector3(keyValuePair.Value.ColiderSize, out characterData.ColiderSize);
                    characterData.VoiceType = keyValuePair.Value.VoiceID;
                    var defatul = keyValuePair.Value.InitialTransform;
                    // A single InitialTransform string is split into Position, Rotation and Scale.
                    CommonUtility.ParseTransformInfo(defatul, out characterData.Position,
                        out characterData.Rotation, out characterData.Scale);
                    // Url must already hold the template value, because SetCharacterUrl builds on
                    // it.
                    SetCharacterUrl(characterData);
                    characterDataList.Add(characterData);
                }
            }
        }

        public void Clear()
        {
            characterDataList.Clear();
        }

        private void SetCharacterUrl(CharacterDataEx characterData)
        {
            if (null == characterData) return;
            // Unity_3DP_2 keeps the Url exactly as the template gave it.
            if (characterData.CharacterPluginType == CharacterPluginEnum.Unity_3DP_2) return;
            
            var  path=Application.streamingAssetsPath+"/ThirdPlugins/AIAssistant/AssetBundle/Windows/roles";
            var ext = ".assetbundle";
            
            // For example, Url "girl" becomes
            // streamingAssetsPath/ThirdPlugins/AIAssistant/AssetBundle/Windows/roles joined to
            // "girl.assetbundle". If Url is a rooted path, Path.Combine returns it alone and only
            // the extension is added.
            characterData.Url = Path.Combine(path, characterData.Url) + ext;
        }
    }
}
