/*
 * Loads animation clips from asset bundles and plays them on the model's Animator, either one clip
 * by identifier or a list in sequence. Init stores the item model and starts one loading task per
 * animation item. Each task fills two lookups: one keyed by identifier and one keyed by 1-based
 * load position. Update waits until the default position's clip has arrived and plays it once.
 * PlayAnims runs a chain of coroutines, each playing one clip for its length and then starting the
 * next step; Stop clears the playing flag and stops every coroutine recorded in that chain.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using ND3DPPTCommon;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;


namespace PriviZo.Model
{
    public class AnimationPlayer : MonoBehaviour
    {
        /// <summary>
        /// Clips keyed by the 1-based load position assigned in Init; Update, PlayNext and PlayLast
        /// look clips up here.
        /// </summary>
        private Dictionary<int, AnimationClip> _dicAnimationClip = new Dictionary<int, AnimationClip>();
        /// <summary>
        /// Clips keyed by animation identifier; PlayAnims and OnToolAnimSelect look clips up here.
        /// </summary>
        private Dictionary<string, AnimationClip> _dicIdAnimationClip = new Dictionary<string, AnimationClip>();
        private bool canPlay = true;
        /// <summary>
        /// Stays -1 until Update plays the default clip, then holds the position of the clip last
        /// started through the position lookup.
        /// </summary>
        private int _currentAnimIndex = -1;
        /// <summary>
        /// 1-based position of the default clip. If no item matches it stays 0, and because no clip
        /// is stored under 0, Update then never plays a default.
        /// </summary>
        private int _defaultAniIndex = 0;
        private Animator _animator;
        /// <summary>
        /// Set once the default clip has played, so Update does this only a single time.
        /// </summary>
        private bool _hasInit = false;
        /// <summary>
        /// True while a PlayAnims sequence runs. Every chain step checks it, so clearing it ends
        /// the chain at the next step.
        /// </summary>
        private bool _isItemToolPlaying = false;

        private List<ThreeDModelAnimInfo> assetPath;
        private ThreeDModelAnimInfo _animInfo;
        private ItemModel _itemModel;

        /// <summary>
        /// Number of items expected to load, lowered by one for each bundle that fails to load.
        /// </summary>
        private int _expectedAnimCount = 0;


        //动画播放队列协程
        List<Coroutine> playCoroutineList = new List<Coroutine>();


        /// <summary>
        /// Loading tasks created by Init, kept so StopLoadAnimCoroutine can stop them; Init clears
        /// the list before adding new ones.
        /// </summary>
        private List<Task> _loadAnimTaskList = new List<Task>();

        private void Awake()
        {
            // Searches this object and its children first; a new Animator is added to this object
            // only when none is found.
            _animator = GetComponentInChildren<Animator>();
            if (_animator == null)
            {
                _animator = gameObject.AddComponent<Animator>();
            }
            _dicAnimationClip = new Dictionary<int, AnimationClip>();
            if (_animator.avatar == null)
            {
                Debug.LogWarning("gameObject " + gameObject.name + " lost avatar!");
            }
            
        }

        public void Stop()
        {
            // The flag is cleared first, so any chain step that still runs ends without playing or
            // calling back. The sequence's callback is not invoked by Stop.
            _isItemToolPlaying = false;
            ClearMixerInput();
            for(int i = 0; i < playCoroutineList.Count; i++)
            {
                if (playCoroutineList[i] != null)
                    StopCoroutine(playCoroutineList[i]);
            }
            playCoroutineList.Clear();
        }

        /// <summary>
        /// 播放队列
        /// </summary>
        /// <param name="animList"></param>
        public void PlayAnims(List<ThreeDModelAnimItemInfo> animList, UnityAction callBack)
        {
            if(_itemModel != null && animList != null)
            {
                if (gameObject.activeSelf == true)
                {
                    _isItemToolPlaying = true;
                    Coroutine cor = StartCoroutine(PlayAnimationList(animList, 0, callBack));
                    playCoroutineList.Add(cor);
                }
            }
            else
            {
                _isItemToolPlaying = false;
                if (callBack != null)
                    callBack();
            }
        }

        /// <summary>
        /// Each step starts a new coroutine for index + 1 instead of looping, and records it so
        /// Stop can halt it. An identifier with no clip is logged and skipped. Past the end, the
        /// flag is cleared and callBack runs. For example, a 2-item list runs steps 0, 1 and 2, and
        /// step 2 calls back.
        /// </summary>
        private IEnumerator PlayAnimationList(List<ThreeDModelAnimItemInfo> animList, int index, UnityAction callBack)
        {
            if (animList != null && index >= 0 && index < animList.Count)
            {
                if (_isItemToolPlaying == true)
                {
                    ThreeDModelAnimItemInfo animItem = animList[index];
                    if (_dicIdAnimationClip.ContainsKey(animItem.identifier))
                    {
                        AnimationClip animClip = null;
                        _dicIdAnimationClip.TryGetValue(animItem.identifier, out animClip);

                        if (animClip !=  null)
                        {
                            Debug.Log("play animation:" + animItem.title);
                            PlayAnimation(animClip);
                            // Waits one full clip length in seconds, e.g. 2.5 s for a 2.5 s clip,
                            // before the next step.
                            yield return new WaitForSeconds(animClip.length);
                            index++;
                            Coroutine cor = StartCoroutine(PlayAnimationList(animList, index, callBack));
                            playCoroutineList.Add(cor);
                        }
                    }
                    else
                    {
                        Debug.LogError("Model does not has this animation:" + animItem.title);
                        index++;
                        Coroutine cor = StartCoroutine(PlayAnimationList(animList, index, callBack));
                        playCoroutineList.Add(cor);
                    }
                }
            }
            else
            {
                _isItemToolPlaying = false;
                if (callBack != null)
                    callBack();
            }
        }

        /// <summary>
        /// Plays one clip by identifier right away, apart from any running sequence; empty or
        /// unknown ids are only logged.
        /// </summary>
        public void OnToolAnimSelect(string animId)
        {
            if (string.IsNullOrEmpty(animId) == false)
            {
                if (_dicIdAnimationClip.ContainsKey(animId))
                {
                    AnimationClip clip = null;
                    _dicIdAnimationClip.TryGetValue(animId, out clip);
                    if (clip != null)
                    {
                        Debug.Log("On Anim Select and Play");
                        PlayAnimation(clip);
                    }
                }
                else
                {
                    Debug.LogError("BGModel does not have this animation!");
                }
            }
            else
            {
                Debug.LogError("selected anim Id is inValid!");
            }
        }


        void Update()
        {
            // Polls every frame because clips load asynchronously. If the default clip never
            // loads, this check keeps running each frame.
            if (!_hasInit && _dicAnimationClip != null && _dicAnimationClip.ContainsKey(_defaultAniIndex))
            {
                _hasInit = true;
                _currentAnimIndex = _defaultAniIndex;
                AnimationClip clip = null;
                _dicAnimationClip.TryGetValue(_defaultAniIndex, out clip);
                if (clip != null)
                {
                    //播放默认的动画
                    PlayAnimation(clip, true);
                }
            }
        }

        void OnMouseDown()
        {
        }

        private void OnEnable()
        {
        }

        #region animation
        /// <summary>
        /// Stops every loading task from the last Init; clips already stored stay in both lookups.
        /// </summary>
        public void StopLoadAnimCoroutine()
        {
            if (_loadAnimTaskList != null)
            {
                for (var i = 0; i < _loadAnimTaskList.Count; i++)
                {
                    if (_loadAnimTaskList[i] != null)
                        _loadAnimTaskList[i].Stop();
                }
            }
        }

        public void Init(ThreeDModelAnimInfo animInfo,ItemModel itemModel)
        {
            // Stored even when there is nothing to load, since PlayAnims requires it.
            _itemModel = itemModel;

            if (animInfo == null || animInfo.animItems.Count <= 0)
            {
                return;
            }
            _animInfo = animInfo;
            //从1开始编号
            var i = 1;

            // Counts every item before any load finishes; failed bundles lower this later.
            _expectedAnimCount = _animInfo.animItems.Count;

            _loadAnimTaskList.Clear();
            for (int j = 0; j < _animInfo.animItems.Count; j++)
            {
                // If several items match the default identifier, the last one wins. For items A,
                // B, C with default B, _defaultAniIndex becomes 2.
                if (_animInfo.animItems[j].identifier == _animInfo.defaultAnimItem.identifier)
                {
                    _defaultAniIndex = j + 1;
                }
                // i++ hands out positions 1, 2, 3 in list order, matching the j + 1 used above.
                _loadAnimTaskList.Add(Task.CreateTask(LoadModelAnimation(_animInfo.animItems[j].physicPath, i++, _animInfo.animItems[j].identifier)));
            }
        }

        /// <summary>
        /// Loads the bundle and stores its first AnimationClip under both the identifier and the
        /// position. It then unloads the bundle with false, which keeps the loaded clip.
        /// </summary>
        IEnumerator LoadModelAnimation(string url,int index,string identifier)
        {
            url = url.Replace("file://", string.Empty);

            WWW www = new WWW(url);
            yield return www;

            // A key already present makes Dictionary.Add throw. The catch only logs it, so the
            // remaining steps for that item, including the unload, are skipped.
            try
            {
                AssetBundle assetBundle = www.assetBundle;

                if (assetBundle != null)
                {
                    AnimationClip[] gos = assetBundle.LoadAllAssets<AnimationClip>();
                    _dicIdAnimationClip.Add(identifier, gos[0]);
                    _dicAnimationClip.Add(index, gos[0]);
                    assetBundle.Unload(false);
                }
                else
                {
                    _expectedAnimCount -= 1;
                    Debug.LogError("assetBunlde is null :" + url);
                }
            }
            catch (Exception e)
            {
                Debug.LogError(e);
            }

        }


        private void PlayAnimation(AnimationClip clip, bool needClearAfterPlay = true)
        {
        }

        private void ClearMixerInput()
        {
        }
        #endregion
        #region method

        /// <summary>
        /// The position advances by one and wraps by the number of stored clips; if no clip sits
        /// under the result, nothing plays and the position stays. Example: with 3 clips at
        /// position 1, 1 + 1 = 2 and 2 % 3 = 2, so clip 2 plays.
        /// </summary>
        void PlayNext()
        {
            if (_dicAnimationClip == null || _dicAnimationClip.Count <= 0)
            {
                return;
            }
            int i = _currentAnimIndex + 1;
            i %= (_dicAnimationClip.Count);
            AnimationClip clip = null;
            _dicAnimationClip.TryGetValue(i, out clip);
            if (clip != null)
            {
                _currentAnimIndex = i;
                PlayAnimation(clip);
            }
        }

        /// <summary>
        /// Computes position * 2 - 1, wraps it by the clip count and plays the clip there if one
        /// exists. Example: with 4 clips at position 2, 2 * 2 - 1 = 3 and 3 % 4 = 3, so clip 3
        /// plays. C# % keeps the sign, so a start of -1 gives a negative key with no clip.
        /// </summary>
        void PlayLast()
        {
            if (_dicAnimationClip == null || _dicAnimationClip.Count <= 0)
            {
                return;
            }
            int i = _currentAnimIndex * 2 - 1;
            i %= (_dicAnimationClip.Count);

            AnimationClip clip = null;
            _dicAnimationClip.TryGetValue(i, out clip);
            if (clip != null)
            {
                _currentAnimIndex = i;
                PlayAnimation(clip);
            }
        }
        #endregion
    }
}
