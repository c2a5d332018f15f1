/*
 * Builds the scene object for an AI assistant item from its ItemDataAIAssistant. Create sets up
 * the root transform and optional box collider, then generates the character model, either at once
 * or when the character module reports it is initialized. It also registers animation, character
 * and enter/exit resource ids with FileManager under this item. SyncData writes collider edits
 * back into the data, and AddResId and RemoveResId fill or clear the enter and exit resource
 * slots.
 */
using AIAssistant;
using PriviZo.DataProvider.BaseData;
using GalroRo;
using System.Collections.Generic;
using UnityEngine;
using System;
using CharacterComponent;

namespace AIAssistantComponent
{
    public class ItemAIAssistant : BaseInstance
    {
        public CharacterEx character;

        /// <summary>
        /// Typed view of the base Data; it is null if Data holds some other BaseData type.
        /// </summary>
        public ItemDataAIAssistant itemAIAAssistantData
        {
            get { return Data as ItemDataAIAssistant; }
        }

        public ItemAIAssistant(BaseData data)
        {
            Data = data as ItemDataAIAssistant;
        }

        // 表明组件的初始化全部完成
        public override void Create(GameObject parent, Action callback)
        {
            // The base class runs first; the root is only built here if it has not already been
            // created.
            base.Create(parent, callback);
            try
            {
                if (Root == null)
                {
                    Root = new GameObject("AICharacter");
                    if (parent != null)
                    {
                        Root.transform.SetParent(parent.transform, false);
                    }
                    Root.transform.localPosition = Data.LocalPosition;
                    Root.transform.localRotation = Quaternion.Euler(Data.LocalRotation);
                    Root.transform.localScale = Data.LocalScale;

                    // A collider is added or reused only when the stored size is non-zero, so a
                    // zero size in the data means the item keeps no configured collider.
                    if (itemAIAAssistantData?.ColliderSize != Vector3.zero)
                    {
                        BoxCollider boxCollider = Root.GetComponent<BoxCollider>();
                        if (boxCollider == null)
                        {
                            boxCollider = Root.AddComponent<BoxCollider>();
                        }
                        boxCollider.center = itemAIAAssistantData.ColliderCenter;
                        boxCollider.size = itemAIAAssistantData.ColliderSize;
                    }
                }
                Root.tag = "NPC";

                // Seeds two empty slots so that index 0 (enter) and index 1 (exit) exist for
                // AddResId and RemoveResId.
                if (itemAIAAssistantData.resids.Count == 0)
                {
                    itemAIAAssistantData.resids = new List<string>() { string.Empty, string.Empty };
                }

                // Without character data no model can be built, but the callback is still invoked
                // so the caller is not left waiting.
                if (itemAIAAssistantData.characterData == null)
                {
                    Debug.LogError("ItemAIAssistant create failed, characterData is null");
                    callback?.Invoke();
                    return;
                }

                //角色模型加载
                if (CharacterModuleManager.Instance.IsCharacaterMoudleInitComplete())
                {
                    GenerateCharacter(true);
                }
                else
                {
                    // Deferred case: GenerateCharacter runs when the module raises its completion
                    // event, passing its success flag. In this case the callback below runs before
                    // the character exists.
                    CharacterModuleManager.Instance.onCharacterModuleInitComplete += GenerateCharacter;
                }

                callback?.Invoke();

                #region 播放动作
                // Only MHQ-plugin characters carry animations. Every value in the animation table
                // for the character's Url is collected and registered as a resource of this item.
                if (itemAIAAssistantData.characterData.CharacterPluginType == CharacterPluginEnum.MHQPlugin &&
                CharacterAnimationData.Instance.DtAnimation != null)
                {
                    List<string> animationIds = new List<string>();
                    //添加 超级助教角色携带的动作
                    Dictionary<string, string> animations = null;
                    CharacterAnimationData.Instance.DtAnimation.TryGetValue(itemAIAAssistantData.characterData.Url, out animations);
                    if (animations != null)
                    {
                        using (Dictionary<string, string>.Enumerator iter = animations.GetEnumerator())
                        {
                            while (iter.MoveNext())
                            {
                                animationIds.Add(iter.Current.Value);
                            }

                        }
                        FileManager.Instance.AddRes(this, animationIds);
                    }
                }
                #endregion
                // Every slot is registered, including empty enter or exit slots.
                if (itemAIAAssistantData.resids != null && itemAIAAssistantData.resids.Count > 0)
                {
                    for (int i = 0, length = itemAIAAssistantData.resids.Count; i < length; i++)
                    {
                        FileManager.Instance.AddRes(this, itemAIAAssistantData.resids[i]);
                    }
                }
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
        }

        /// <summary>
        /// Does nothing when the module reports failure. On success it looks up the character by
        /// name and uses that entry's Url as the switch-data guid and as a resource id.
        /// </summary>
        private void GenerateCharacter(bool isSuccess)
        {
            if (isSuccess)
            {
                CharacterSwitchData data = new CharacterSwitchData();
                string url = ((CharacterComponent.CharacterData)AIAssistant.CharacterModuleManager.Instance.LocalCharacterDataSet.GetCharacterDataByName(itemAIAAssistantData.characterData.Name)).Url;
                data.SetGuid(url);
                data.SetName(itemAIAAssistantData.characterData.Name);
                data.SetPluginType((int)itemAIAAssistantData.characterData.CharacterPluginType);
                // A previously saved absolute path is handed to the character data before
                // generation. The success handler then copies the path back, so the item data
                // keeps whatever path generation settled on.
                if (!string.IsNullOrEmpty(itemAIAAssistantData.AbsolutePath))
                {
                    itemAIAAssistantData.characterData.filePath = itemAIAAssistantData.AbsolutePath;
                }
                AIAssistant.CharacterModuleManager.Instance.GenerateCharacter(data, Root.transform, delegate (CharacterEx cha)
                {
                    itemAIAAssistantData.AbsolutePath = itemAIAAssistantData.characterData.filePath;
                    // Set only in the success handler, so character stays null until generation
                    // succeeds; SetActive copes with that.
                    character = cha;
                }, delegate ()
                {
                    Debug.LogError("AICharacter Create Failed");
                });
                FileManager.Instance.AddRes(this, url);
            }
        }
        /// <summary>
        /// Copies the live collider back into the data so editor changes persist. If there is no
        /// collider, the stored values stay as they were.
        /// </summary>
        public override void SyncData()
        {
            base.SyncData();

            if (Root != null)
            {
                BoxCollider boxCollider = Root.GetComponent<BoxCollider>();
                if (boxCollider != null)
                {
                    itemAIAAssistantData.ColliderCenter = boxCollider.center;
                    itemAIAAssistantData.ColliderSize = boxCollider.size;
                }
            }
        }

        public void SetActive(bool isActive)
        {
            if (Root != null)
            {
                Root.SetActive(isActive);
            }
            if (character != null)
            {
                character.SetActive(isActive);
            }
        }

        public bool IsActive()
        {
            // Uses activeSelf, so this reports true even when a parent object is inactive.
            if (Root != null && Root.activeSelf)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Enter data fills slot 0 and Exit data fills slot 1. Talk entries leave resids unchanged.
        /// This relies on the two slots Create seeds.
        /// </summary>
        public void AddResId(string filePath, AITalkingData data)
        {
            if (itemAIAAssistantData.resids != null)
            {
                switch (data.Type)
                {
                    case AITalkingDataType.Enter:
                        itemAIAAssistantData.resids[0] = filePath;
                        break;
                    case AITalkingDataType.Exit:
                        itemAIAAssistantData.resids[1] = filePath;
                        break;
                }
            }
        }

        /// <summary>
        /// Clears the enter or exit slot to an empty string rather than removing it, keeping the
        /// two-slot layout that AddResId indexes.
        /// </summary>
        public void RemoveResId(AITalkingData data)
        {
            if (itemAIAAssistantData.resids != null)
            {
                switch (data.Type)
                {
                    case AITalkingDataType.Enter:
                        itemAIAAssistantData.resids[0] = string.Empty;
                        break;
                    case AITalkingDataType.Exit:
                        itemAIAAssistantData.resids[1] = string.Empty;
                        break;
                }
            }
        }
    }
}
