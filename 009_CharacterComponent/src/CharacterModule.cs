/*
 * Gives callers one singleton entry point to the character system. Create and Download reject null
 * data or an empty Url with an error callback, then hand off to CharacterBuildFactory and
 * CharacterDownloadManager respectively; only the download path records and reuses a local file.
 * Initialize optionally starts the 2.1 plugin, and Release tears down its scene and empties the
 * animation registry. InitAnimationComponent attaches the behaviour that plays registered
 * animations.
 */
using UnityEngine;
using System;
using HDAvatarEditer;
using ND3DPPTCommon;

namespace CharacterComponent
{
    public class CharacterModule
    {
        private static CharacterModule _instance = null;
        public static CharacterModule Instance
        {
            get
            {
                if (_instance == null)
                {
                    lock (_locker)
                    {
                        if (_instance == null)
                        {
                            _instance = new CharacterModule();
                        }
                    }
                }
                return _instance;
            }
        }
        private CharacterModule()
        {
        }
        /// <summary>
        /// 初始化角色模块
        /// </summary>
        /// <param name="bInitModule2_1">是否初始化2.1模块</param>
        public void Initialize(bool bInitModule2_1,Action<bool> callback = null)
        {
            // With the flag off, success is reported at once and the 2.1 plugin is not
            // initialised. With it on, the result arrives after the plugin's own retries.
            if (bInitModule2_1)
            {
                CharacterPlugin2_1.Initialize((bool success) =>
                {
                    if (callback != null)
                    {
                        callback(success);
                    }
                });
            }
            else
            {
                if (callback != null)
                {
                    callback(true);
                }
            }
                
        }

        /// <summary>
        /// 销毁角色模块
        /// </summary>
        public void Release()
        {
            // After this call AnimationManager holds no animations, so they must be added again
            // before any behaviour can play.
            CharacterPlugin2_1.Release();
            AnimationManager.Instance.Release();
        }

        /// <summary>
        /// 删除角色
        /// </summary>
        /// <param name="go"></param>
        public void DeleteCharacter(GameObject go)
        {
            // Only nodes tracked in CharacterDownload2_1.scenNodes are removed; see
            // CharacterPlugin2_1.DeleteCharacter.
            CharacterPlugin2_1.DeleteCharacter(go);
        }

        /// <summary>
        /// 创建角色
        /// </summary>
        /// <param name="characterData"></param>
        /// <param name="callback"></param>
        public void CreateCharacter(CharacterData characterData, Action<Character, string> callback)
        {
            if (characterData == null || string.IsNullOrEmpty(characterData.Url))
            {
                if (callback != null)
                {
                    callback(null, "CharacterModule :: CreateCharacter : param characterdata is null or url is not valid");
                }
            }
            else
            {
                CharacterBuildFactory.CreateCharacter(characterData, callback);
            }
        }

        /// <summary>
        /// 角色文件是否存在
        /// </summary>
        /// <param name="characterData"></param>
        /// <returns></returns>
        public bool IsCharacterExist(CharacterData characterData)
        {
            // Invalid data counts as absent without asking the download manager.
            if (characterData == null || string.IsNullOrEmpty(characterData.Url))
                return false;
            bool bExist = CharacterDownloadManager.Instance.IsCharacterExist(characterData);
            return bExist;
        }

        /// <summary>
        /// 下载并创建角色
        /// </summary>
        /// <param name="characterData"></param>
        /// <param name="callback"></param>
        /// <param name="cbProcess"></param>
        public void DownloadCharacter(CharacterData characterData, Action<Character, string> callback,Action<float> cbProcess)
        {
            if (characterData == null || string.IsNullOrEmpty(characterData.Url))
            {
                if (callback != null)
                {
                    callback(null, "CharacterModule :: DownloadCharacter : param characterdata is null or url is not valid");
                }
            }
            else
            {
                CharacterDownloadManager.Instance.DownloadCharacter(characterData,callback,cbProcess);
            }
        }

        public CharacterAnimationBehaviour InitAnimationComponent(GameObject go)
        {
            CharacterAnimationBehaviour animBehaviour = null;
            if (go != null)
            {
                // GetComponentInChildren also checks go itself. The behaviour goes on the
                // Animator's own object, where SetAnimatorController finds it with GetComponent.
                Animator animator = go.GetComponentInChildren<Animator>();
                if (animator != null)
                {
                    animBehaviour = animator.gameObject.GetComponent<CharacterAnimationBehaviour>();
                    // An existing behaviour is reused, so calling this twice does not stack
                    // components.
                    if (animBehaviour == null)
                    {
                        animBehaviour = animator.gameObject.AddComponent<CharacterAnimationBehaviour>();
                    }
                }
            }
            // Null when go is null or has no Animator. Callers still need SetAnimatorController
            // and SetAnimationList before playing.
            return animBehaviour;
        }

        static object _locker = new object();
    }
}
