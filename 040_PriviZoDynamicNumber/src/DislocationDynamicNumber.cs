/*
 * Shows a number as a row of zeros and, on Play, rolls each digit like a reel until the digits of
 * endValue are reached, then replaces the reels with one text of endValue. Play splits endValue
 * into per-digit texts and pairs each with a second text under a per-digit root. Each root is
 * handed to a DislocationAnimation that moves it vertically, while one DOTween float tween lasting
 * _data.time seconds marks the overall end. Each animation's update callback leapfrogs the two
 * texts so one always holds the incoming digit. Stop, Pause, Resume and the enable and disable
 * hooks keep aniState, the tween and the animations in step, and RestData drops the per-play
 * state.
 */
using DG.Tweening;
using PriviZo.FlyingText3D;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

namespace PriviZo.DynamicNumber
{
    /// <summary>
    /// 基础变位动态数字。
    /// 当数字位数增加时会错乱，不推荐使用
    /// </summary>
    public sealed class DislocationDynamicNumber : DynamicNumber
    {
        /// <summary>
        /// 动画停止时间相对与动画时间的偏移量。
        /// </summary>
        private const float StopAheadTime = 0.5f;

        /// <summary>
        /// Collider on this object that UpdateCollider sizes to the built text; SetData adds one if
        /// none exists.
        /// </summary>
        private BoxCollider _boxCollider = null;

        /// <summary>
        /// Indexed from the least significant digit, so index 0 is the last character of endValue;
        /// start values are set to 0 in CreateNumbersSplitText.
        /// </summary>
        private int[] _startNumbers;
        private int[] _endNumbers;
        /// <summary>
        /// Two texts per digit whose roles swap during the roll; both arrays have the same length
        /// as _startNumbers.
        /// </summary>
        private GameObject[] _showingObj;
        private GameObject[] _willShowObj;
        /// <summary>
        /// Height of one digit step; the travel of each animation and the step index in
        /// OnOneNumberAnimationUpdate are measured in this unit.
        /// </summary>
        private float _wordHeight;
        /// <summary>
        /// Per-digit parents that the animations move; entry i holds _showingObj[i] and
        /// _willShowObj[i].
        /// </summary>
        private List<GameObject> _animationObj = new List<GameObject>();
        private Tween _tweener = null;
        private DislocationAnimation[] _animations = null;
        /// <summary>
        /// Set when Stop runs while the object is inactive, so OnEnable rebuilds the zero row.
        /// </summary>
        private bool _rebuildOnEnable = false;

        public override void SetData(DynamicNumberData data)
        {
            base.SetData(data);
            // The collider must exist before ShowStartText, because CreateNumbers calls
            // UpdateCollider, which writes _boxCollider.size.
            _boxCollider = GetComponent<BoxCollider>();
            if (_boxCollider == null)
            {
                _boxCollider = gameObject.AddComponent<BoxCollider>();
            }
            ShowStartText();
        }

        public override void ShowStartText()
        {
            // Any running roll is stopped first; the result is one text holding as many zeros as
            // endValue has characters.
            Stop();
            DestroyDNChild();
            CreateNumbers();
        }

        /// <summary>
        /// 根据数字更新碰撞盒大小。
        /// </summary>
        public override void UpdateCollider()
        {
            // The text built most recently is expected to be the last child; objects passed to
            // Destroy earlier in the frame stay children until the frame ends.
            if (transform.childCount > 0)
            {
                var lastChild = transform.GetChild(transform.childCount - 1);
                var bCollider = lastChild.GetComponent<BoxCollider>();
                if (bCollider != null)
                {
                    // The child's collider size is in its local space, so it is multiplied by the
                    // child's scale: size (4, 1, 0.1) with scale (0.5, 0.5, 1) gives (2, 0.5,
                    // 0.1). GetRealSize can then only enlarge it.
                    var size = bCollider.size;
                    var scale = lastChild.localScale;
                    size.x *= scale.x;
                    size.y *= scale.y;
                    size.z *= scale.z;
                    _boxCollider.size = GetRealSize(bCollider.GetComponent<TextObjectInfo>(), size);
                }
            }
        }

        public override void Play()
        {
            Stop();
            DestroyDNChild();
            CreateNumbersSplitText();
            if (IsValid())
            {
                float time = _data.time;
                aniState = AnimationState.Play;
                _willShowObj = new GameObject[_startNumbers.Length];
                for (int i = 0; i < _startNumbers.Length; ++i)
                {
                    // The "1" is a placeholder; OnOneNumberAnimationUpdate rewrites this text's
                    // digit as the roll advances.
                    _willShowObj[i] = CreateText("1", null);
                }

                // Must run after CreateNumbersSplitText, because it needs _wordHeight for the
                // vertical offset.
                SortWillShowingGameObjectPosition(_willShowObj);

                // Each root sits where its showing digit was and takes that text at its origin.
                // The second text is reparented keeping its world position, so it ends up one
                // _wordHeight below the root for even indices and above it for odd ones.
                for (int i = 0; i < _showingObj.Length; ++i)
                {
                    var animationRoot = new GameObject(i.ToString());
                    animationRoot.transform.SetParent(transform, false);
                    animationRoot.transform.localPosition = _showingObj[i].transform.localPosition;
                    _showingObj[i].transform.SetParent(animationRoot.transform, false);
                    _showingObj[i].transform.localPosition = Vector3.zero;
                    _animationObj.Add(animationRoot);
                    _willShowObj[i].transform.SetParent(animationRoot.transform, true);
                }

                // 只创建了一个Tween，原来模仿着dotween创建过一个结构很相似的类，但是eachtween内部是个字典，无法实现同一时间设置多个相同结构文本的设想
                // 于是抛弃使用dotween实现动画思路，还是要使用自己搭结构用unity的特效顺序来弄。
                // 虽然看起来有点蠢，但核心思想并没有改变，就是获得数字，然后设置位移动画罢了。
                float t = 0;
                // The tween only counts a float from 0 to time over time seconds; its completion
                // calls OnAnimationComplete, while the digits themselves are moved by the
                // DislocationAnimation instances.
                _tweener = DOTween.To(() => t, x => t = x, time, time)
                    .OnComplete(OnAnimationComplete);

                // Spreads the 0.5 s stop lead over the digits: 3 digits give an interval of 0.25,
                // and a single digit gets 0, so it moves for the full time.
                float interval = _showingObj.Length >= 2 ? StopAheadTime / (_showingObj.Length - 1) : 0;

                _animations = new DislocationAnimation[_animationObj.Count];
                for (int i = 0; i < _animationObj.Count; ++i)
                {
                    // Number of steps from start to target; a target equal to the start (0 here)
                    // becomes 10, so that digit still rolls one full turn.
                    int n = Mathf.Abs(_endNumbers[i] - _startNumbers[i]);
                    if (n == 0)
                    {
                        n = 10;
                    }

                    // 每个数字停留的时间不一长，加点变化。
                    float targetTime = time;
                    // With time 2 and 3 digits the move times are 2, 1.75 and 1.5, so higher-order
                    // digits settle first and the units digit last. With time 0.4 the lead is
                    // halved, giving 0.4, 0.275 and 0.15.
                    if (interval > 0)
                    {
                        if (time > StopAheadTime)
                        {
                            targetTime = time - interval * i;
                        }
                        else
                        {
                            targetTime = time - interval * i * StopAheadTime;
                        }
                    }
                    // Extra full turns: time 4 gives 3.5 divided by a random value in [1.5, 2],
                    // which is 1.75 to 2.33 and floors to 1 or 2; a time of 0.5 or less keeps 1.
                    int offset = 1;
                    if (time > StopAheadTime)
                    {
                        offset = Mathf.Max(1, Mathf.FloorToInt((time - StopAheadTime) / UnityEngine.Random.Range(1.5f, 2)));
                    }

                    // num modulo 10 equals the target digit: target 7 with offset 1 gives 17
                    // steps, and target 0 gives 10 + 10 = 20.
                    int num = n + offset * 10;

                    // Neighbouring digits roll in opposite directions, matching the side where
                    // SortWillShowingGameObjectPosition put their second text.
                    bool isUp = i % 2 == 0;

                    _animations[i] = new DislocationAnimation();
                    _animations[i].SetData(new DislocationAnimationData()
                    {
                        tran = _animationObj[i].transform,
                        moveTime = targetTime,
                        targetYPosition = isUp ? _wordHeight * num : -_wordHeight * num,
                        ease = Ease.InOutQuad,
                        isMoveUp = isUp,
                        showingText = _showingObj[i].GetComponentInChildren<TextObjectInfo>(),
                        willShowText = _willShowObj[i].GetComponentInChildren<TextObjectInfo>(),
                        workHeight = _wordHeight,
                    });
                    _animations[i].onUpdate.AddListener(OnOneNumberAnimationUpdate);
                    _animations[i].Play();
                }
            }
        }

        public override void Pause()
        {
            // Acts only while the overall tween is playing; the digit animations are paused with
            // it so they stay in step.
            if (_tweener != null && _tweener.IsPlaying())
            {
                aniState = AnimationState.Pause;
                _tweener.Pause();
                if (_animations != null)
                {
                    for (int i = 0; i < _animations.Length; i++)
                    {
                        _animations[i].Pause();
                    }
                }
            }
        }

        public override void Resume()
        {
            // Acts only when a tween exists and is not playing, so TogglePause here resumes it.
            if (_tweener != null && !_tweener.IsPlaying())
            {
                aniState = AnimationState.Play;
                _tweener.TogglePause();
                if (_animations != null)
                {
                    for (int i = 0; i < _animations.Length; i++)
                    {
                        _animations[i].GoOn();
                    }
                }
            }
        }

        public override void Stop()
        {
            // Pause freezes the digit animations first. Kill(false) ends the tween without
            // completing it, so OnAnimationComplete and onPlayOver are not raised. When no tween
            // exists the method does nothing, because RestData sets _tweener to null.
            Pause();
            if (_tweener != null)
            {
                aniState = AnimationState.Stop;
                _tweener.Kill(false);
                // Children cannot be rebuilt while the object is inactive. Here only the data is
                // reset, and OnEnable rebuilds the children later.
                if (gameObject.activeInHierarchy)
                {
                    DestroyDNChild();
                    CreateNumbers();
                }
                else
                {
                    _rebuildOnEnable = true;
                }
                RestData();
                // Raised after the per-play state has been cleared.
                onPlayStop?.Invoke(_data);
            }
        }

        private void OnEnable()
        {
            // A roll paused by OnDisable is not resumed: any state other than Stop becomes a full
            // stop, and because the object is now active that stop rebuilds the zero row itself.
            if (aniState != AnimationState.Stop)
            {
                Stop();
            }
            if (_rebuildOnEnable)
            {
                _rebuildOnEnable = false;
                DestroyDNChild();
                CreateNumbers();
            }
        }

        private void OnDisable()
        {
            // Only pauses; OnEnable later turns that pause into a stop.
            if (aniState == AnimationState.Play)
            {
                Pause();
            }
        }

        private void OnAnimationComplete()
        {
            // State becomes Stop before handlers run, and _tweener is cleared, so a later Stop
            // does nothing; the final display is one text of endValue instead of the reels.
            aniState = AnimationState.Stop;
            RestData();
            DestroyDNChild();
            CreateText(_data.endValue, null);
            onPlayOver.Invoke(_data);
        }

        private void CreateNumbersSplitText()
        {
            if (IsValid())
            {
                // For "352" this gives _endNumbers [2, 5, 3] and three "0" texts. A non-digit
                // character is logged and TryParse leaves that entry 0.
                var e = _data.endValue;
                if (e.Length > 0)
                {
                    _startNumbers = new int[e.Length];
                    _endNumbers = new int[e.Length];
                    _showingObj = new GameObject[e.Length];
                    for (int i = 0; i < _endNumbers.Length; ++i)
                    {
                        _startNumbers[i] = 0;
                        if (!int.TryParse(e[e.Length - 1 - i].ToString(), out _endNumbers[i]))
                        {
                            Debug.LogError("DislocationDynamicNumber: endValue contain non digital text. endValue is " + e);
                        }
                        _showingObj[i] = CreateText("0", null);
                    }

                    SharpFontInfo font = FlyingText.GetFont(_data.textInfo.richInfo.fontFamilyName, true);
                    // 这感觉很奇怪，虽然确实可以获得实际大小，但现在的机制是需要计算的。字体文件值需要放在对应的目录下。
                    if (font != null)
                    {
                        // Word height is the font's line height scaled by font size over units per
                        // em; if the font lookup fails, the measured height of the first zero text
                        // is used.
                        float ratio = _data.textInfo.richInfo.size / font.unitsPerEM;
                        _wordHeight = font.lineHeight * ratio;
                    }
                    else
                    {
                        _wordHeight = _showingObj[0].GetComponent<TextObjectInfo>().realHeight;
                    }
                    SortShowingGameObjectPosition(_showingObj);
                }
                else
                {
                    Debug.LogError("DislocationDynamicNumber: endValue is invalid. endValue is " + e);
                }
            }
            else
            {
                Debug.LogError("DislocationDynamicNumber: DynamicNumber value is null.");
            }
        }

        /// <summary>
        /// 简单生成n个0，n为数字endText的长度。
        /// </summary>
        private void CreateNumbers()
        {
            if (IsValid())
            {
                if (_data.endValue.Length > 0)
                {
                    // For endValue "352" this builds one text "000"; an empty endValue builds
                    // nothing but still updates the collider.
                    StringBuilder builder = new StringBuilder(0);
                    for (int i = 0; i < _data.endValue.Length; ++i)
                    {
                        // Append(0) appends the character '0'.
                        builder.Append(0);
                    }
                    CreateText(builder.ToString(), null);
                }
                UpdateCollider();
            }
        }

        private void RestData()
        {
            // Destroys each DislocationAnimation and drops every per-play reference. Display
            // objects are left alone, so callers rebuild or destroy children themselves.
            if(_animations != null)
            {
                for (int i = 0; i < _animations.Length; i++)
                {
                    _animations[i].Destroy();
                }
            }
            _animations = null;
            _tweener = null;
            _showingObj = null;
            _willShowObj = null;
            _startNumbers = null;
            _endNumbers = null;
            _animationObj.Clear();
        }

        private void OnOneNumberAnimationUpdate(DislocationAnimation animation, DislocationAnimationData aniData)
        {
            // Converts the root's y into a step index. Moving up with _wordHeight 1 and root y
            // 2.4, curIndex is 3 (odd), so willShowText shows 3 at local y -3 (0.6 below the row,
            // rising) and showingText moves to local -2 (0.4 above). When y reaches 3, the 3 sits
            // on the row.
            int dir, curIndex;
            if (aniData.isMoveUp)
            {
                dir = -1;
                curIndex = Mathf.CeilToInt(aniData.tran.localPosition.y / _wordHeight);
            }
            else
            {
                dir = 1;
                curIndex = Mathf.Abs(Mathf.FloorToInt(aniData.tran.localPosition.y / _wordHeight));
            }
            // Even steps render into showingText and odd steps into willShowText; the stored index
            // makes each step re-render once, although this runs every update.
            if (curIndex % 2 == 0)
            {
                if (aniData.showingIndex != curIndex)
                {
                    aniData.showingIndex = curIndex;
                    // Culling会导致Awake在某些时候会延迟调用，这会导致GetValueForType时序上的问题，在此直接接管FlyingText的time缓存了。
                    TextObjectInfo objInfo = aniData.showingText;

                    TextInfo textInfo = TextInfo.ParseTextInfo(objInfo);
                    textInfo.paragraphInfo = null;
                    textInfo.text = "" + (curIndex % 10);
                    FlyingText.GetObject(objInfo.gameObject, null, textInfo, false);
                    objInfo.transform.localPosition = new Vector3(0, curIndex * _wordHeight * dir, 0);
                    aniData.willShowText.transform.localPosition = objInfo.transform.localPosition + new Vector3(0, -dir * _wordHeight, 0);
                    animation.SetCullingByPosition();
                }
            }
            else
            {
                if (aniData.willShowingIndex != curIndex)
                {
                    aniData.willShowingIndex = curIndex;
                    TextObjectInfo objInfo = aniData.willShowText;

                    TextInfo textInfo = TextInfo.ParseTextInfo(objInfo);
                    textInfo.paragraphInfo = null;
                    textInfo.text = "" + (curIndex % 10);
                    FlyingText.GetObject(objInfo.gameObject, null, textInfo, false);
                    objInfo.transform.localPosition = new Vector3(0, curIndex * _wordHeight * dir, 0);
                    aniData.showingText.transform.localPosition = objInfo.transform.localPosition + new Vector3(0, -dir * _wordHeight, 0);
                    animation.SetCullingByPosition();
                }
            }
            // Raised on every animation callback, so once per digit per update.
            onPlayUpdate?.Invoke(_data);
        }

        /// <summary>
        /// 排序数字位置，完全依靠GameObject中文本的大小，所以要在创建时防止被截断。
        /// </summary>
        /// <param name="objs"></param>
        private void SortShowingGameObjectPosition(GameObject[] objs)
        {
            if (objs == null || objs.Length == 0)
            {
                return;
            }

            // Lays the objects out right to left, centred on x = 0: three digits of width 1 get x
            // = 1, 0 and -1, so index 0 (the units digit) is rightmost.
            float total = 0;
            float[] length = new float[objs.Length];
            for (int i = 0; i < objs.Length; ++i)
            {
                length[i] = objs[i].GetComponent<TextObjectInfo>().realWidth;
                total += length[i];
            }

            float sample = total * 0.5f;
            float idx = 0;
            for (int i = 0; i < objs.Length; ++i)
            {
                objs[i].transform.localPosition = new Vector3(sample - idx - length[i] * 0.5f, 0, 0);
                idx += length[i];
            }
        }

        private void SortWillShowingGameObjectPosition(GameObject[] willShow)
        {
            if(willShow == null || willShow.Length == 0)
            {
                return;
            }

            float total = 0;
            float[] length = new float[willShow.Length];
            float[] height = new float[willShow.Length];
            for (int i = 0; i < willShow.Length; ++i)
            {
                length[i] = willShow[i].GetComponent<TextObjectInfo>().realWidth;
                height[i] = willShow[i].GetComponent<TextObjectInfo>().realHeight;
                total += length[i];
                // Each second text gets the shader culling values (up2Down false, ratio 1) before
                // it is placed.
                DynamicNumberUtility.CullingGameObject(willShow[i], false, 1);
            }

            float sample = total * 0.5f;
            float idx = 0;
            for (int i = 0; i < willShow.Length; ++i)
            {
                bool isUp = i % 2 == 0;
                // Same x layout as the showing row; y is one word height below for even indices
                // and above for odd ones.
                willShow[i].transform.localPosition = new Vector3(sample - idx - length[i] * 0.5f, isUp ? -_wordHeight : _wordHeight, 0);
                idx += length[i];
            }
        }

        public override void DestroyDNChild()
        {
            // Matches every object in the hierarchy carrying TextObjectInfo, including texts
            // nested under animation roots; the roots carry none and are not matched. Destroy
            // takes effect at the end of the frame.
            var childs = GetComponentsInChildren<TextObjectInfo>();
            for (int i = 0; i < childs.Length; ++i)
            {
                Destroy(childs[i].gameObject);
            }
        }
    }
}
