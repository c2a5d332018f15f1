/*
 * Turns character data, or a character that is already loaded, into a placed and animated scene
 * object. Both generate paths clone the character into a CharacterEx and make sure the model sits
 * under a child named EditorRole, wrapping it in a new root object when that child is absent, and
 * move that child to an offset. GenerateCharacterComplete then names, layers and parents the root,
 * and InitCharacterAnimation loads the animator controller from the streaming-assets bundle that
 * getAnimatorUrl picks. Only after the controller loads is EditorRole rescaled and returned to the
 * origin and the callbacks raised; failures call failureAct instead. Existence checks and
 * downloads are forwarded to CharacterModule unchanged.
 */
using CharacterComponent;
using ND3DPPTCommon;
using System.Collections.Generic;
using System.IO;
using System;
using UnityEngine;

namespace AIAssistant
{
    public static class CharacterModuleHelper
    {


        /// <summary>
        /// Raised after each successful InitCharacterAnimation, following the per-call callBack,
        /// with the finished character. It is not raised when generation fails.
        /// </summary>
        public static Action<CharacterEx> OnGenerateCharacterCompleted;

        //用唯一标识ID 产生角色 (UnityEngine.Transform parent, int LayerID (Characters.layer)) //C端接口
        public static void GenerateCharacter(CharacterDataEx itemData, UnityEngine.Transform parent, UnityEngine.Events.UnityAction<CharacterEx> callBack = null, UnityEngine.Events.UnityAction failureAct = null)
        {
            // The result arrives later through the CreateCharacter lambda. A null itemData invokes
            // failureAct at once without calling the module.
            Debug.Log(" ## Uni Output ## cls:CharacterModuleHelper func:GenerateCharacter info: Generate Character ");
            if (itemData != null)
            {
                DebugLog.Info("开始创建角色:" + itemData.Name);
                TimerDebugger.Instance.LogTimeSinceStart("CharacterModule createCharacter start");
                CharacterComponent.CharacterModule.Instance.CreateCharacter(itemData,
                    (CharacterComponent.Character character, string error) =>
                    {
                        if (character != null)
                        {
                            CharacterEx characterEx = CharacterEx.Clone(character);
                            TimerDebugger.Instance.LogTimeSinceStart("CharacterModule createCharacter complete");

                            // When the model has no EditorRole child, the model itself is renamed
                            // EditorRole and placed under a new empty GameObject, which becomes
                            // CharacterObj. Later lookups of the EditorRole child therefore
                            // succeed in both cases.
                            Transform chaTrans = characterEx.CharacterObj.transform.Find("EditorRole");
                            if (chaTrans == null)
                            {
                                GameObject obj = new GameObject();
                                characterEx.CharacterObj.name = "EditorRole";
                                characterEx.CharacterObj.transform.SetParent(obj.transform);
                                chaTrans = character.CharacterObj.transform;
                                characterEx.CharacterObj = obj;
                            }
                            // The EditorRole child stays at this offset until
                            // InitCharacterAnimation moves it back to zero once the animator
                            // controller has loaded. If that load fails, it keeps this offset.
                            chaTrans.localPosition = new Vector3(500, 0, 0);

                            GenerateCharacterComplete(characterEx, parent);

                            InitCharacterAnimation(characterEx, callBack, failureAct);
                        }
                        else
                        {
                            Debug.Log(" ## Uni Output ## cls:CharacterModuleHelper func:GenerateCharacter info: create character fail: " + error);
                            if (failureAct != null)
                            {
                                failureAct();
                            }
                        }
                    });
            }
            else
            {
                if (failureAct != null)
                {
                    failureAct();
                }
                return;
            }
        }

        /// <summary>
        /// This variant is for a character that has already been downloaded and runs straight
        /// through without a module callback. Unlike the data overload, a null character returns
        /// without calling failureAct. The optional blender is passed on to InitCharacterAnimation.
        /// </summary>
        public static void GenerateCharacter(CharacterComponent.Character character, UnityEngine.Transform parent, UnityEngine.Events.UnityAction<CharacterEx> callBack = null, UnityEngine.Events.UnityAction failureAct = null, AnimationBlender blender =null)
        {
            if (character != null)
            {
                CharacterEx characterEx = CharacterEx.Clone(character);
                TimerDebugger.Instance.LogTimeSinceStart("CharacterModule createCharacter complete");

                Transform chaTrans = characterEx.CharacterObj.transform.Find("EditorRole");
                if (chaTrans == null)
                {
                    GameObject obj = new GameObject();
                    characterEx.CharacterObj.name = "EditorRole";
                    characterEx.CharacterObj.transform.SetParent(obj.transform);
                    chaTrans = character.CharacterObj.transform;
                    characterEx.CharacterObj = obj;
                }
                // The child is shrunk to a tenth and offset here. InitCharacterAnimation later
                // resets it to scale 100 or 130 and position zero.
                chaTrans.localScale= 0.1f * Vector3.one;
                chaTrans.localPosition = new Vector3(0, 500, 0);

                // The EditorRole child gets the role layer directly here, in addition to the
                // TransformUtility.SetLayer call on the root in GenerateCharacterComplete.
                chaTrans.gameObject.layer = AIAssistantManager.Instance.LaunchParams.roleLayerID;

                GenerateCharacterComplete(characterEx, parent);
                InitCharacterAnimation(characterEx, callBack, failureAct, blender);

            }
        }

        /// <summary>
        /// Forwards to CharacterModule. DownloadCharacter below also passes its callbacks through
        /// unchanged.
        /// </summary>
        public static bool IsCharacterExist(CharacterDataEx itemData)
        {
            bool bExist = CharacterComponent.CharacterModule.Instance.IsCharacterExist(itemData);
            return bExist;
        }

        public static void DownloadCharacter(CharacterDataEx itemData, System.Action<CharacterComponent.Character, string> callback, System.Action<float> cbProcess)
        {
            CharacterComponent.CharacterModule.Instance.DownloadCharacter(itemData, callback, cbProcess);
        }

        /// <summary>
        /// The animation component is created before the controller is assigned, and the animation
        /// list and default animation are set only after the controller is in place. If the
        /// controller fails to load, the method returns early: EditorRole keeps the offset and
        /// scale from the generate step, and neither callBack nor OnGenerateCharacterCompleted
        /// runs.
        /// </summary>
        private static void InitCharacterAnimation(CharacterEx character, UnityEngine.Events.UnityAction<CharacterEx> callBack = null, UnityEngine.Events.UnityAction failureAct = null, AnimationBlender blender = null)
        {
            if (character != null && character.CharacterObj != null)
            {
                character.AnimBehaviour = CharacterComponent.CharacterModule.Instance.InitAnimationComponent(character.CharacterObj);

                // The blender is applied only when one is supplied and the URL does not contain
                // the fixed identifier. getAnimatorUrl excludes the same identifier from the
                // character2.0ab bundle.
                if (blender != null && !character.Data.Url.Contains("60b10226-6ad4-4c42-87fd-0476426782b8"))
                {
                    character.CharacterAnimOnline.SetAnimationBlender(blender);
                    character.CharacterAnimOnline.SetAnimator();
                }

                // Splitting the path into directory and file name and combining them again gives
                // the same bundle path that getAnimatorUrl returned. The controller is then looked
                // up inside that bundle by the data's AnimatorName.
                string animatorUrl = getAnimatorUrl(character.DataEx);
                string bundleDir = System.IO.Path.GetDirectoryName(animatorUrl);
                string bundleName = System.IO.Path.GetFileName(animatorUrl);
                RuntimeAnimatorController orginRemoteAnimatorController = LoadAssetsByAssetBundle.Instance.LoadAssetAndAutoUnload<UnityEngine.RuntimeAnimatorController>(Path.Combine(bundleDir, bundleName), character.DataEx.AnimatorName);
                if (orginRemoteAnimatorController == null)
                {
                    Debug.Log("## Uni Output ## cls:CharacterModuleHelper func:InitCharacterAnimation info: get character anim fail !! ");
                    if (failureAct == null)
                    {
                    }
                    else
                        failureAct();
                    return;
                }

                // Instantiating the loaded controller gives this character's AnimBehaviour its own
                // copy rather than the asset from the bundle.
                UnityEngine.RuntimeAnimatorController remoteAnimatorController = UnityEngine.RuntimeAnimatorController.Instantiate(orginRemoteAnimatorController);
                character.AnimBehaviour.SetAnimatorController(remoteAnimatorController);
                AddCharacterAnimationSet(character);
                character.SetDefaultAnimGuidByIni(character.DataEx.Url, character.DataEx.ID.ToString());

                if (character.CharacterObj != null)
                {
                    Transform trans = character.CharacterObj.transform.Find("EditorRole");
                    if (trans != null)
                    {
                        // Two specific character names get scale 100 and all others get 130. The
                        // child is also returned to the local origin, undoing the offset from the
                        // generate step.
                        if(character.DataEx.Name.Equals("刘博士") || character.DataEx.Name.Equals("爱因斯坦"))
                        {
                            trans.localScale = Vector3.one * 100;
                        }
                        else
                        {
                            trans.localScale = Vector3.one * 130;
                        }
                        trans.localPosition = Vector3.zero;
                    }
                }

                if (callBack != null)
                {
                    callBack(character);
                }

                // 生成角色完成
                OnGenerateCharacterCompleted?.Invoke(character);
            }
            else
            {
                Debug.Log("## Uni Output ## cls:CharacterModuleHelper func:InitCharacterAnimation info: character is null ");
                if (failureAct != null)
                {
                    failureAct();
                }
            }
        }

        /// <summary>
        /// Collects the id of every animation that CharacterAnimationManager holds for this
        /// character's ID, in list order, and hands the list to the animation behaviour. Nothing
        /// happens when there is no behaviour.
        /// </summary>
        private static void AddCharacterAnimationSet(CharacterEx character)
        {
            if (character != null && character.AnimBehaviour != null)
            {
                var animList = CharacterAnimationManager.Instance.GetAllAnimations(character.DataEx.ID.ToString());

                List<string> animationSet = new List<string>();
                for (int i = 0; i < animList.Count; i++)
                {
                    animationSet.Add(animList[i].id);
                }

                character.AnimBehaviour.SetAnimationList(animationSet);
            }
        }

        /// <summary>
        /// Runs before InitCharacterAnimation on both generate paths. The root is renamed after the
        /// data URL's file name without extension, so a URL ending in role01.ab gives role01. With
        /// a null parent, the character is deleted through the module and its root is destroyed
        /// immediately instead of being shown.
        /// </summary>
        public static void GenerateCharacterComplete(CharacterEx character, UnityEngine.Transform parent)
        {
            if (character != null && character.CharacterObj != null)
            {
                string nameNoExt = System.IO.Path.GetFileNameWithoutExtension(character.DataEx.Url);
                character.CharacterObj.name = nameNoExt;

                Transform chaTrans = character.CharacterObj.transform.Find("EditorRole");
                if (chaTrans != null)
                {

                }

                TransformUtility.SetLayer(character.CharacterObj.transform, AIAssistantManager.Instance.LaunchParams.roleLayerID, false);
                
                if (parent == null)
                {
                    CharacterComponent.CharacterModule.Instance.DeleteCharacter(chaTrans.gameObject);
                    UnityEngine.GameObject.DestroyImmediate(character.CharacterObj);
                }
                else
                {
                    // The WinModule launch type pins the root to the parent's origin at unit
                    // scale, turned 200 degrees around Y. Other launch types apply the position,
                    // rotation and scale stored in the character data.
                    if(AIAssistantManager.Instance.LaunchType==LaunchType.WinModule)
                    {
                        character.CharacterObj.transform.SetParent(parent);
                        character.CharacterObj.transform.localScale = Vector3.one;
                        character.CharacterObj.transform.localPosition = Vector3.zero;
                        character.CharacterObj.transform.localEulerAngles = new Vector3(0, 200, 0);
                    }
                    else
                    {
                        character.CharacterObj.transform.position = character.DataEx.Position;
                        character.CharacterObj.transform.rotation = character.DataEx.Rotation;
                        character.CharacterObj.transform.localScale = character.DataEx.Scale;
                        // SetParent with worldPositionStays false keeps the transform's current
                        // local values rather than adjusting them to preserve the world placement
                        // just set.
                        character.CharacterObj.transform.SetParent(parent, false);
                    }
                    
                    TransformUtility.ReplaceTransShader(character.CharacterObj.transform, "head", new string[] { "eyelash" }, "Unlit/CustomUnlitAlpha");

                    if (character != null)
                    {
                        character.SetActive(true);
                        DebugLog.Info("Generate role <" + character.DataEx.Name + "> success!");
                    }
                }
            }
        }

        /// <summary>
        /// Returns the animator bundle path under the Windows asset-bundle folder in streaming
        /// assets. The default bundle is normalanimatorcontroller; plugin type 2 characters whose
        /// URL lacks the fixed identifier get character2.0ab instead. Null data yields an empty
        /// string.
        /// </summary>
        public static string getAnimatorUrl(CharacterData characterData)
        {
            string retUrl = string.Empty;
            if (characterData != null)
            {
                string pathAnimator = UnityEngine.Application.streamingAssetsPath + @"\ThirdPlugins\AIAssistant\AssetBundle\Windows";
                string bundleNameAnimator = "normalanimatorcontroller";
                if (characterData.CharacterPluginType == CharacterPluginEnum.CHARACTERPLUGIN_2)
                {
                    if(!characterData.Url.Contains("60b10226-6ad4-4c42-87fd-0476426782b8"))
                    bundleNameAnimator = "character2.0ab";
                }
                retUrl = Path.Combine(pathAnimator, bundleNameAnimator);
            }

            return retUrl;
        }
    }
}
