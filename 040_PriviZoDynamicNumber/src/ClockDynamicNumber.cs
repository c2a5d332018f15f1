/*
 * Shows a number that counts from a start value to an end value like a flip clock, one step per
 * second. Play parses both values, then drives a linear DOTween timeline whose updates call
 * OnUpdateAnimation. Each step rebuilds the up and down digit rows, finds which digit slots
 * change, and starts a ClockAnimation flap for each of them. Slots are counted from the left in a
 * right-aligned space _maxWordNum characters wide, shared by _flipWordInfo, _dicAnimation and the
 * position helpers. Pause and Resume reach the timeline, the audio and every flap, while Stop and
 * the enable callbacks return the display to the start text.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using DG.Tweening;
using PriviZo.FlyingText3D;

namespace PriviZo.DynamicNumber
{
    public sealed class ClockDynamicNumber : DynamicNumber
    {
        private BoxCollider _boxCollider = null;
        /// <summary>
        /// Running flap per digit slot, keyed by slot index in the right-aligned _maxWordNum space;
        /// a later flap on the same slot replaces the earlier one here.
        /// </summary>
        private Dictionary<int, ClockAnimation> _dicAnimation = new Dictionary<int, ClockAnimation>();
        private GameObject _upTextObj = null;
        /// <summary>
        /// The down row exists only when there is no background; with a background it is destroyed
        /// on each step.
        /// </summary>
        private GameObject _downTextObj = null;
        /// <summary>
        /// Parent of all flap objects, placed in front of the text by its depth plus
        /// PnaleZPositionOffset.
        /// </summary>
        private GameObject _clockNumber = null;
        /// <summary>
        /// Master timeline created by Play; it is null once stopped or finished, which Stop uses to
        /// tell whether a run is in progress.
        /// </summary>
        private Tween _tweener = null;
        private float totalPlayTime = 1.0f;
        private float _intervalTime = 0.01f;
        /// <summary>
        /// Timeline time at which the next counting step is due; it advances by _intervalTime on
        /// each step.
        /// </summary>
        private float _checkTime = 0.0f;
        private const float PanelZScale = 1.0f;
        private const float PnaleZPositionOffset = 0.08f;
        /// <summary>
        /// Slot index mapped to the character shown on the front of that slot's flap for the
        /// current step.
        /// </summary>
        private Dictionary<int, char> _flipWordInfo = new Dictionary<int, char>();
        private decimal _startVal = 0.0M;
        private decimal _endVal = 0.0M;
        /// <summary>
        /// Value shown on the down row at the last step; Play sets it one step before the start
        /// value.
        /// </summary>
        private decimal _prevDownValue = -1.0M;
        private int _maxWordNum = 0;
        /// <summary>
        /// Number of characters shown on the current step, the longer of the up and down strings;
        /// it is also the row width used for centring.
        /// </summary>
        private int _currentShowingTextCount = 0;
        private float _maxWordWidth = 0.0f;
        private float _maxWordHeight = 0.0f;
        /// <summary>
        /// Digit objects taken back by CreateTextByWord for reuse, kept inactive and without a
        /// parent.
        /// </summary>
        private List<GameObject> _poolsText = new List<GameObject>();
        private Transform _panel;
        private TextInfo _flipWordTextInfo = new TextInfo();

        public override void SetData(DynamicNumberData data)
        {
            base.SetData(data);

            // A collider is added when absent so that UpdateCollider has one to resize.
            _boxCollider = GetComponent<BoxCollider>();
            if (_boxCollider == null)
            {
                _boxCollider = gameObject.AddComponent<BoxCollider>();
            }

            ShowStartText();
        }

        public override void ShowStartText()
        {
            // Stop ends any run before the start text is rebuilt from scratch.
            Stop();

            DestroyDNChild();
            CreateStartText();
        }

        public override void UpdateCollider()
        {
            if (_upTextObj != null)
            {
                TextObjectInfo textObj = _upTextObj.GetComponentInChildren<TextObjectInfo>();
                Vector3 startColliderSize = textObj.gameObject.GetComponent<BoxCollider>().size;
                // When stopped, the box must fit both the start and the end text at their own
                // scales. Example: startValue "5", endValue "100", word width 0.6, scales 1 and 2,
                // no padding: the widths are 0.6 and 3.6, so x is 3.6.
                if (aniState == AnimationState.Stop)
                {
                    float startWordWidth = _data.startValue.Length * _maxWordWidth * _data.startScale + _data.textInfo.padding.Horizontal;
                    float endWordWidth = _data.endValue.Length * _maxWordWidth * _data.endScale + _data.textInfo.padding.Horizontal;
                    startColliderSize.x = Mathf.Max(startWordWidth, endWordWidth);
                    startColliderSize.y = Mathf.Max(_maxWordHeight * _data.startScale + _data.textInfo.padding.Vertical, _maxWordHeight * _data.endScale + _data.textInfo.padding.Vertical);
                    startColliderSize.z *= Mathf.Max(_data.startScale, _data.endScale);
                    _boxCollider.size = GetRealSize(textObj, startColliderSize);
                }
                else
                {
                    // While running, the size follows the characters shown now and the current
                    // scale set by OnUpdateAnimation.
                    Vector3 scale = _upTextObj.transform.localScale;
                    startColliderSize.x = _currentShowingTextCount * _maxWordWidth * scale.x + _data.textInfo.padding.Horizontal;
                    startColliderSize.y = _maxWordHeight * scale.y + _data.textInfo.padding.Vertical;
                    startColliderSize.z *= scale.z;
                    _boxCollider.size = GetRealSize(textObj, startColliderSize);
                }

                // The panel follows the current row width and height; CreatePanel builds a unit
                // quad, so its local scale equals its size.
                if (_panel != null)
                {
                    Vector3 scale = _upTextObj.transform.localScale;
                    _panel.localScale = new Vector3(_currentShowingTextCount * _maxWordWidth * scale.x + _data.textInfo.padding.Horizontal, _maxWordHeight * scale.y + _data.textInfo.padding.Vertical, PanelZScale);
                }
            }
        }

        public override void Play()
        {
            Stop();

            aniState = AnimationState.Play;

            // Word size must be known before any step positions digits.
            CalcWordMaxSize();

            // Both strings are read with decimal.Parse, which throws on text it cannot read.
            _startVal = decimal.Parse(_data.startValue);
            _endVal = decimal.Parse(_data.endValue);
            _maxWordNum = Mathf.Max(_data.startValue.Length, _data.endValue.Length);

            LoadAudioSource();

            // Start one step before the start value in the counting direction, so that the first
            // step lands on the start value itself.
            if (_startVal >= _endVal)
            {
                _prevDownValue = _startVal + 1.0M;
            }
            else
            {
                _prevDownValue = _startVal - 1.0M;
            }

            // One second per step, plus one for the start value. Example: counting from 5 to 8
            // gives 4 seconds; steps at times 0, 1, 2 and 3 put 5, 6, 7 and 8 on the down row, and
            // time 4 takes no step.
            totalPlayTime = Mathf.Abs((float)(_startVal - _endVal)) + 1.0f;
            _intervalTime = 1.0f;

            // Flap faces use their own text settings, with half the depth and no paragraph info.
            _flipWordTextInfo = (TextInfo)_data.textInfo.Clone();
            _flipWordTextInfo.richInfo.depth *= 0.5f;
            _flipWordTextInfo.paragraphInfo = null;
            float time = 0.0f;
            // The timeline runs time from 0 to totalPlayTime over totalPlayTime seconds, so its
            // value is the number of seconds since the start.
            _tweener = DOTween.To(() => time, x => time = x, totalPlayTime, totalPlayTime).SetEase(Ease.Linear).OnUpdate(() => {
                OnUpdateAnimation(time);
            }).OnComplete(OnAnimationOver);

            // _checkTime is zeroed so the first call passes the interval check and shows the start
            // value at once; it is then set to one interval for the timeline's own updates.
            _checkTime = 0.0f;
            OnUpdateAnimation(0.0f);
            _checkTime = _intervalTime;
        }

        public override void Pause()
        {
            // Only a playing run is paused; the timeline, the audio and every flap pause together
            // so they stay in step.
            if (_tweener != null && _tweener.IsPlaying())
            {
                aniState = AnimationState.Pause;
                _tweener.Pause();
                PauseAudio();

                if (_dicAnimation != null)
                {
                    foreach (KeyValuePair<int, ClockAnimation> item in _dicAnimation)
                    {
                        item.Value.Pause();
                    }
                }
            }
        }

        public override void Resume()
        {
            // Resumes only a run that has a timeline and is not playing; TogglePause restarts the
            // paused timeline.
            if (_tweener != null && !_tweener.IsPlaying())
            {
                aniState = AnimationState.Play;
                _tweener.TogglePause();
                ResumeAudio();

                if (_dicAnimation != null)
                {
                    foreach (KeyValuePair<int, ClockAnimation> item in _dicAnimation)
                    {
                        item.Value.Resume();
                    }
                }
            }
        }

        public override void Stop()
        {
            // Only a run that still has a timeline rebuilds the start text and raises onPlayStop.
            // After OnAnimationOver has cleared _tweener, Stop keeps the shown end value and only
            // resets.
            if (_tweener != null)
            {
                aniState = AnimationState.Stop;
                // Kill(false) skips OnComplete, so OnAnimationOver and onPlayOver do not run on a
                // stop.
                _tweener.Kill(false);

                if (_dicAnimation != null)
                {
                    foreach (KeyValuePair<int, ClockAnimation> item in _dicAnimation)
                    {
                        item.Value.Stop();
                    }
                }
                DestroyDNChild();
                CreateStartText();
                StopAudio();
                if (onPlayStop != null)
                {
                    onPlayStop.Invoke(_data);
                }
            }
            
            ResetTextToDefault();
            ResetData();
        }

        private void OnEnable()
        {
            // Re-enabling an object that was paused or playing ends the run and shows the start
            // text again.
            if (aniState != AnimationState.Stop)
            {
                Stop();
            }
        }

        private void OnDisable()
        {
            // Disabling pauses a playing run; OnEnable later stops that run rather than resuming
            // it.
            if (aniState == AnimationState.Play)
            {
                Pause();
            }
        }

        /// <summary>
        /// Runs on every timeline update. Scale is applied on each call, while the counting step,
        /// the row rebuild and the flap creation happen only once per _intervalTime.
        /// </summary>
        private void OnUpdateAnimation(float time)
        {
            // Scale is interpolated over _data.time and held at endScale once that time is reached.
            float scaleProgress = _data.time > 0.0f ? Mathf.Clamp01(time / _data.time) : 1.0f;
            float scale = _data.startScale + (_data.endScale - _data.startScale) * scaleProgress;
            _upTextObj.transform.localScale = new Vector3(scale, scale, scale);
            if (_downTextObj != null)
            {
                _downTextObj.transform.localScale = _upTextObj.transform.localScale;
            }
            _clockNumber.transform.localScale = _upTextObj.transform.localScale;

            // At the end time no new step is taken; the timeline's OnComplete finishes the run.
            if (time >= totalPlayTime)
            {
                return;
            }

            //减少字符更新频率,每帧更新一次不合理
            if (time < _checkTime)
            {
                return;
            }

            // The due time moves by one interval rather than to the current time, so steps stay on
            // whole intervals.
            _checkTime += _intervalTime;

            decimal downVal;
            if (_startVal < _endVal)
            {
                downVal = _prevDownValue + 1.0M;
            }
            else
            {
                downVal = _prevDownValue - 1.0M;
            }

            if (_prevDownValue == downVal)
            {
                return;
            }

            _prevDownValue = downVal;
            // The up value is the next step, held at the end value once that value is reached.
            // Example, counting from 5 to 8: a down value of 7 gives an up value of 8, and a down
            // value of 8 also gives 8.
            decimal upVal = downVal;
            if (_startVal < _endVal)
            {
                if (upVal + 1.0M <= _endVal)
                {
                    upVal += 1.0M;
                }
            }
            else
            {
                if (upVal - 1.0M >= _endVal)
                {
                    upVal -= 1.0M;
                }
            }

            string upString = upVal.ToString("f0");
            string downString = downVal.ToString("f0");
            _currentShowingTextCount = Mathf.Max(upString.Length, downString.Length);

            // With a background there is no down row; without one, the row is built on the first
            // step and refilled from the pool after that.
            if (HasBackground())
            {
                if (_downTextObj != null)
                {
                    MonoBehaviour.Destroy(_downTextObj);
                    _downTextObj = null;
                }
            }
            else if (_downTextObj == null)
            {
                _downTextObj = new GameObject("DownText");
                _downTextObj.transform.SetParent(transform, false);

                List<GameObject> downChilds = CreateTextByWord(downString);
                for (int i = 0; i < downChilds.Count; ++i)
                {
                    downChilds[i].transform.SetParent(_downTextObj.transform, false);
                }

                SortWordPosition(downChilds, _currentShowingTextCount);
            }
            else
            {
                List<GameObject> downChilds = CreateTextByWord(downString, _downTextObj);
                for (int i = 0; i < downChilds.Count; ++i)
                {
                    downChilds[i].transform.SetParent(_downTextObj.transform, false);
                }

                SortWordPosition(downChilds, _currentShowingTextCount);
            }

            if (_downTextObj != null)
            {
                DynamicNumberUtility.CullingGameObject(_downTextObj, true, 0.5f);
            }

            // Find the slots that change between the down and up strings. Values are the down
            // digit, or, for leading digits that only the longer string has, that string's digit.
            // Example: 99 to 100 with _maxWordNum 3 maps slots 1 and 2 to '9' and slot 0 to '1'.
            _flipWordInfo.Clear();
            if (upString.Length > downString.Length)
            {
                int diff = upString.Length - downString.Length;
                for (int i = downString.Length - 1; i >= 0; --i)
                {
                    if (downString[i] != upString[i + diff])
                    {
                        _flipWordInfo[_maxWordNum - downString.Length + i] = downString[i];
                    }
                }

                for (int i = 0; i < diff; ++i)
                {
                    _flipWordInfo[_maxWordNum - upString.Length + i] = upString[i];
                }
            }
            else if (upString.Length < downString.Length)
            {
                // Counting down to a shorter string, for example 100 to 99 with _maxWordNum 3,
                // maps slots 1 and 2 to '0' and slot 0 to '1'.
                int diff = downString.Length - upString.Length;
                for (int i = upString.Length - 1; i >= 0; --i)
                {
                    if (upString[i] != downString[i + diff])
                    {
                        _flipWordInfo[_maxWordNum - upString.Length + i] = downString[i + diff];
                    }
                }

                for (int i = 0; i < diff; ++i)
                {
                    _flipWordInfo[_maxWordNum - downString.Length + i] = downString[i];
                }
            }
            else
            {
                // For equal lengths only the differing positions flip; for example, 19 to 20 maps
                // both slots, to '1' and '9'.
                for (int i = 0; i < upString.Length; ++i)
                {
                    if (upString[i] != downString[i])
                    {
                        _flipWordInfo[_maxWordNum - upString.Length + i] = downString[i];
                    }
                }
            }

            // Up digits are rebuilt from pooled objects on every step.
            List<GameObject> upChilds = CreateTextByWord(upString, _upTextObj);
            for (int i = 0; i < upChilds.Count; ++i)
            {
                upChilds[i].transform.SetParent(_upTextObj.transform, false);
                if (HasBackground())
                {
                    // Right-aligned slot of this digit, matching the keys of _flipWordInfo and
                    // _dicAnimation.
                    int index = _maxWordNum - upChilds.Count + i;
                    // With a background, a digit under a new or still-running flap gets the 0.5
                    // culling argument and the others get 0.0. OnOneClockAnimationOver sets a slot
                    // back to 0.0 when its flap ends.
                    bool isFlipNumStart = false;
                    if (_flipWordInfo.ContainsKey(index))
                    {
                        isFlipNumStart = true;
                    }
                    else
                    {
                        ClockAnimation animation;
                        if (_dicAnimation.TryGetValue(index, out animation))
                        {
                            if(animation.animationTran != null )
                            {
                                isFlipNumStart = true;
                            }
                        }
                    }

                    if (isFlipNumStart)
                    {
                        DynamicNumberUtility.CullingGameObject(upChilds[i], false, 0.5f);
                    }
                    else
                    {
                        DynamicNumberUtility.CullingGameObject(upChilds[i], false, 0.0f);
                    }
                }
                else
                {
                    DynamicNumberUtility.CullingGameObject(upChilds[i], false, 0.5f);
                }
            }

            SortWordPosition(upChilds, _currentShowingTextCount);

            // Build one flap under _clockNumber for each changed slot.
            for (int index = 0; index < _flipWordInfo.Count; ++index)
            {
                KeyValuePair<int, char> info = _flipWordInfo.ElementAt(index);
                ClockAnimation aniOld;
                // A flap still running on this slot is stopped and its object destroyed before the
                // new flap replaces it in _dicAnimation.
                if (_dicAnimation.TryGetValue(info.Key, out aniOld))
                {
                    aniOld.Stop();
                    if (aniOld.animationTran != null)
                    {
                        MonoBehaviour.Destroy(aniOld.animationTran.gameObject);
                        aniOld.animationTran = null;
                    }
                }

                GameObject numObj = new GameObject(info.Value.ToString());
                numObj.transform.SetParent(_clockNumber.transform, false);

                _flipWordTextInfo.text = info.Value.ToString();

                GameObject numObjSelf = null;
                // Without a background, the front face shows the current digit, placed in front of
                // the flap's centre by half its depth plus the offset.
                if (!HasBackground())
                {
                    numObjSelf = CreateText(_flipWordTextInfo);
                    numObjSelf.transform.SetParent(numObj.transform, false);
                    BoxCollider selfBox = numObjSelf.GetComponentInChildren<BoxCollider>();
                    if (selfBox == null)
                    {
                        numObjSelf.transform.localPosition = new Vector3(0.0f, 0.0f, -_flipWordTextInfo.richInfo.depth * 0.5f - PnaleZPositionOffset);
                    }
                    else
                    {
                        numObjSelf.transform.localPosition = new Vector3(0.0f, 0.0f, -selfBox.size.z * 0.5f - PnaleZPositionOffset);
                    }
                }

                GameObject next = null;
                // No back face is made when the down string is longer and the slot is below the
                // length difference. Example: 100 to 99 with _maxWordNum 3 skips slot 0, whose '1'
                // has no follower.
                if (downString.Length <= upString.Length || info.Key >= (downString.Length - upString.Length))
                {
                    // When the lengths differ, the leftmost slot of the longer string keeps its
                    // own digit on the back, such as the '1' of 100. Other flaps show the next
                    // digit in the counting direction, wrapping 9 to 0 when counting up and 0 to 9
                    // when counting down.
                    if (upString.Length == downString.Length || info.Key > _maxWordNum - _currentShowingTextCount)
                    {
                        int nextNum = int.Parse(_flipWordTextInfo.text);
                        if (_startVal > _endVal)
                        {
                            nextNum = (nextNum - 1 + 10) % 10; 
                        }
                        else
                        {
                            nextNum = (nextNum + 1) % 10; 
                        }
                        _flipWordTextInfo.text = nextNum.ToString();
                    }

                    next = CreateText(_flipWordTextInfo);
                    next.transform.SetParent(numObj.transform, false);

                    BoxCollider nextBox = next.GetComponentInChildren<BoxCollider>();
                    if (nextBox == null)
                    {
                        next.transform.localPosition = new Vector3(0.0f, 0.0f, _flipWordTextInfo.richInfo.depth * 0.5f + PnaleZPositionOffset);
                    }
                    else
                    {
                        next.transform.localPosition = new Vector3(0.0f, 0.0f, nextBox.size.z * 0.5f + PnaleZPositionOffset);
                    }
                    // Euler (0, 180, 180) is a half turn about X, so the back face reads upright
                    // once the flap has turned -180 degrees about X.
                    next.transform.localRotation = Quaternion.Euler(0.0f, 180.0f, 180.0f);
                }

                Transform panel = null;
                if (!HasBackground())
                {
                    panel = numObj.transform.Find("ClockPanel");
                    if (panel == null)
                    {
                        panel = CreatePanel().transform;
                        panel.name = "ClockPanel";
                        panel.SetParent(numObj.transform, false);
                        // The unit panel, scaled to one word's size, backs this flap.
                        panel.localScale = new Vector3(_maxWordWidth, _maxWordHeight, PanelZScale);
                    }
                }

                // Convert the slot from the _maxWordNum space to the row shown now; for example,
                // _maxWordNum 3 with 2 digits shown maps slot 2 to index 1.
                numObj.transform.localPosition = new Vector3(GetXPosition(info.Key - (_maxWordNum - _currentShowingTextCount), _currentShowingTextCount), 0.0f, 0.0f);
                DynamicNumberUtility.CullingGameObject(numObjSelf, false, 0.5f);
                DynamicNumberUtility.CullingGameObject(next, true, 0.5f);
                DynamicNumberUtility.CullingGameObject(panel?.gameObject, false, 0.5f);

                ClockAnimation ani = new ClockAnimation();
                float intervalTime = _intervalTime;
                // flipCount is the number of slots to the right of this one. The duration grows by
                // ten intervals per slot, is cut to the largest whole number of intervals within
                // 0.3, and is at least one interval. With _intervalTime 1, slot 1 of 3 gives 10,
                // which is cut to 0 and raised to 1.
                int flipCount = _maxWordNum - info.Key - 1;
                if (flipCount > 0)
                {
                    intervalTime = flipCount * 10 * _intervalTime;
                    if (intervalTime > 0.3f)
                    {
                        intervalTime = Mathf.FloorToInt(0.3f / _intervalTime) * _intervalTime;
                    }

                    intervalTime = Mathf.Max(intervalTime, _intervalTime);
                }
                ani.SetData(numObj.transform, intervalTime, info.Key);
                // The onOver listener lets a finished flap remove its own object.
                ani.onOver.AddListener(OnOneClockAnimationOver);
                ani.Play();
                _dicAnimation[info.Key] = ani;
            }

            // The row width may have changed on this step, so every live flap moves to its slot's
            // new x position.
            if (_flipWordInfo.Count > 0)
            {
                foreach (KeyValuePair<int, ClockAnimation> item in _dicAnimation)
                {
                    if (item.Value.animationTran != null)
                    {
                        item.Value.animationTran.localPosition = new Vector3(GetXPosition(item.Key - (_maxWordNum - _currentShowingTextCount), _currentShowingTextCount), 0.0f, 0.0f);
                    }
                }
            }

            if (_flipWordInfo.Count > 0)
            {
                PlayAudio();
            }

            UpdateCollider();
            if (onPlayUpdate != null)
            {
                onPlayUpdate.Invoke(_data);
            }
        }

        /// <summary>
        /// Destroys the finished flap and, with a background, sets the up digit under it back to
        /// 0.0 culling. The _dicAnimation entry stays, with a null animationTran that the step code
        /// reads as no flap running. Example: with 2 up children and _maxWordNum 3, slot 1 is child
        /// 0, and slot 0 falls outside the row and is skipped.
        /// </summary>
        private void OnOneClockAnimationOver(ClockAnimation animation, int index)
        {
            MonoBehaviour.Destroy(animation.animationTran.gameObject);
            animation.animationTran = null;

            if (HasBackground() && _upTextObj != null)
            {
                int wordCount = _upTextObj.transform.childCount;
                int wordIndex = wordCount - _maxWordNum + index;
                if (wordIndex >= 0 && wordIndex < wordCount)
                {
                    DynamicNumberUtility.CullingGameObject(_upTextObj.transform.GetChild(wordIndex).gameObject, false, 0.0f);
                }
            }
        }

        /// <summary>
        /// Natural end of the timeline. The last step has left the end value on the up row, so only
        /// the down row, pooled objects and run state are cleared before onPlayOver.
        /// </summary>
        private void OnAnimationOver()
        {
            aniState = AnimationState.Stop;
            StopAudio();
            ResetData();
            ResetTextToDefault();
            onPlayOver.Invoke(_data);
        }

        /// <summary>
        /// Builds the resting display: the start digits under NumberRoot at the larger of the two
        /// scales, a panel behind the text when there is no background, and an empty ClockNumber
        /// parent in front for flaps. Nothing is built when IsValid is false.
        /// </summary>
        private void CreateStartText()
        {
            if (IsValid())
            {
                CalcWordMaxSize();

                float scale = Mathf.Max(_data.startScale, _data.endScale);
                _upTextObj = new GameObject("NumberRoot");
                _upTextObj.transform.SetParent(transform, false);

                _currentShowingTextCount = _data.startValue.Length;
                List<GameObject> childs = CreateTextByWord(_data.startValue);
                // Passing 0 makes the row width equal the digit count, so the start digits are
                // centred.
                SortWordPosition(childs, 0);
                for (int i = 0; i < childs.Count; ++i)
                {
                    childs[i].transform.SetParent(_upTextObj.transform, false);
                }
                _upTextObj.transform.localScale = new Vector3(scale, scale, scale);

                if (HasBackground())
                {
                    if (_panel != null)
                    {
                        MonoBehaviour.Destroy(_panel.gameObject);
                        _panel = null;
                    }
                }
                else if (_panel == null)
                {
                    _panel = CreatePanel().transform;
                    _panel.SetParent(transform, false);
                    // The panel sits behind the text by its depth, while the flap parent sits in
                    // front by the depth plus the offset.
                    _panel.transform.localPosition = new Vector3(0.0f, 0.0f, _data.textInfo.richInfo.depth);
                }

                _clockNumber = new GameObject("ClockNumber");
                _clockNumber.transform.SetParent(transform, false);
                _clockNumber.transform.localScale = new Vector3(scale, scale, scale);
                _clockNumber.transform.localPosition = new Vector3(0.0f, 0.0f, -_data.textInfo.richInfo.depth - PnaleZPositionOffset);

                UpdateCollider();
            }
        }

        /// <summary>
        /// Forgets the timeline and the flaps without stopping them.
        /// </summary>
        private void ResetData()
        {
            _tweener = null;
            _dicAnimation.Clear();
        }

        /// <summary>
        /// Removes the down row and the pooled objects and gives the up row the 0.0 culling
        /// argument, leaving the digits it shows in place.
        /// </summary>
        private void ResetTextToDefault()
        {
            if (_downTextObj != null)
            {
                MonoBehaviour.Destroy(_downTextObj);
                _downTextObj = null;
            }

            if (_upTextObj != null)
            {
                DynamicNumberUtility.CullingGameObject(_upTextObj, false, 0.0f);
            }

            for (int i = 0; i < _poolsText.Count; ++i)
            {
                MonoBehaviour.Destroy(_poolsText[i]);
            }
            _poolsText.Clear();

            _flipWordInfo.Clear();
        }

        /// <summary>
        /// Makes one fresh object per character through CreateText.
        /// </summary>
        private List<GameObject> CreateTextByWord(string text)
        {
            List<GameObject> childs = new List<GameObject>();
            for (int i = 0; i < text.Length; ++i)
            {
                childs.Add(CreateText(text[i].ToString()));
            }

            return childs;
        }

        /// <summary>
        /// Every current child of root goes to the pool first; then each character takes the first
        /// pooled object, or a new one when the pool is empty. A null root falls back to fresh
        /// objects.
        /// </summary>
        private List<GameObject> CreateTextByWord(string text, GameObject root)
        {
            if (root == null)
            {
                return CreateTextByWord(text);
            }

            for (int i = root.transform.childCount - 1; i >= 0; --i)
            {
                AddToPool(root.transform.GetChild(i).gameObject);
            }

            List<GameObject> childs = new List<GameObject>();
            for (int i = 0; i < text.Length; ++i)
            {
                GameObject poolObj = GetFromPool();
                if (poolObj == null)
                {
                    childs.Add(CreateText(text[i].ToString()));
                }
                else
                {
                    poolObj.SetActive(true);
                    childs.Add(CreateText(text[i].ToString(), poolObj));
                }
            }

            return childs;
        }

        /// <summary>
        /// Places objects right-aligned in a centred row of maxWordCount slots, widening the row
        /// when there are more objects. Example: 3 slots, 2 objects, word width 1: x starts at -1
        /// and shifts one slot to 0, so the objects sit at 0 and 1.
        /// </summary>
        private void SortWordPosition(List<GameObject> objs, int maxWordCount)
        {
            if (objs.Count > maxWordCount)
            {
                maxWordCount = objs.Count;
            }

            float maxWordWidht = maxWordCount * _maxWordWidth;
            float x = -maxWordWidht * 0.5f + _maxWordWidth * 0.5f;
            x += (maxWordCount - objs.Count) * _maxWordWidth;
            for (int i = 0; i < objs.Count; ++i)
            {
                objs[i].transform.localPosition = new Vector3(x, 0.0f, 0.0f);
                x += _maxWordWidth;
            }
        }

        /// <summary>
        /// Returns the centre x of slot index in a centred row of maxWordCount slots, with index
        /// clamped into the row; 3 slots of width 1 give -1, 0 and 1.
        /// </summary>
        private float GetXPosition(int index, int maxWordCount)
        {
            if (index >= maxWordCount)
            {
                index = maxWordCount - 1;
            }
            if (index < 0)
            {
                index = 0;
            }

            float maxWordWidht = maxWordCount * _maxWordWidth;
            float x = -maxWordWidht * 0.5f + _maxWordWidth * 0.5f;
            return x + index * _maxWordWidth;
        }

        /// <summary>
        /// Every character gets a slot as wide as the widest digit advance, converted from font
        /// units by size over unitsPerEM; for example, advance 600, unitsPerEM 1000 and size 2 give
        /// 1.2. A missing font leaves the previous sizes.
        /// </summary>
        private void CalcWordMaxSize()
        {
            SharpFontInfo font = FlyingText.GetFont(_data.textInfo.richInfo.fontFamilyName, true);
            if (font != null)
            {
                float maxWidth = 0.0f;
                maxWidth = Mathf.Max(GetCharAdvanceX(font, '0'), maxWidth);
                maxWidth = Mathf.Max(GetCharAdvanceX(font, '1'), maxWidth);
                maxWidth = Mathf.Max(GetCharAdvanceX(font, '2'), maxWidth);
                maxWidth = Mathf.Max(GetCharAdvanceX(font, '3'), maxWidth);
                maxWidth = Mathf.Max(GetCharAdvanceX(font, '4'), maxWidth);
                maxWidth = Mathf.Max(GetCharAdvanceX(font, '5'), maxWidth);
                maxWidth = Mathf.Max(GetCharAdvanceX(font, '6'), maxWidth);
                maxWidth = Mathf.Max(GetCharAdvanceX(font, '7'), maxWidth);
                maxWidth = Mathf.Max(GetCharAdvanceX(font, '8'), maxWidth);
                maxWidth = Mathf.Max(GetCharAdvanceX(font, '9'), maxWidth);

                float scale = _data.textInfo.richInfo.size / font.unitsPerEM;
                _maxWordWidth = maxWidth * scale;
                _maxWordHeight = font.lineHeight * scale;
            }
        }

        /// <summary>
        /// A glyph that cannot be set up counts as width 0.
        /// </summary>
        private float GetCharAdvanceX(SharpFontInfo font, char c)
		{
            if(font.SetGlyphBaseData(c))
            {
                return font.glyphs[c].advanceX;
            }
            return 0.0f;
        }

        /// <summary>
        /// Detaches, hides and resets an object so that GetFromPool can hand it out for any
        /// position.
        /// </summary>
        private void AddToPool(GameObject obj)
        {
            DynamicNumberUtility.CullingGameObject(obj,false, 0.0f);
            _poolsText.Add(obj);
            obj.SetActive(false);
            obj.transform.SetParent(null, false);
            obj.transform.localRotation = Quaternion.identity;
        }

        /// <summary>
        /// Takes the first pooled object, or returns null when the pool is empty.
        /// </summary>
        private GameObject GetFromPool()
        {
            GameObject poolObj = null;
            if (_poolsText.Count > 0)
            {
                poolObj = _poolsText[0];
                _poolsText.RemoveAt(0);
            }
            return poolObj;

        }

        /// <summary>
        /// Destroys only the up row, the down row, the flap parent and the panel; other children of
        /// this object stay.
        /// </summary>
        public override void DestroyDNChild()
        {
            for (int i = transform.childCount - 1; i >= 0; --i)
            {
                GameObject child = transform.GetChild(i).gameObject;
                if (child == _upTextObj || child == _downTextObj || child == _clockNumber)
                {
                    MonoBehaviour.Destroy(child);
                }
            }

            if (_panel != null)
            {
                MonoBehaviour.Destroy(_panel.gameObject);
                _panel = null;
            }
        }

        /// <summary>
        /// A unit quad centred on the origin, so its local scale is its width and height;
        /// Instantiate gives it its own copy of the pooled material.
        /// </summary>
        private GameObject CreatePanel()
        {
            List<Vector3> points = new List<Vector3>();
            points.Add(new Vector3(-0.5f, 0.5f, 0.0f));
            points.Add(new Vector3(0.5f, 0.5f, 0.0f));
            points.Add(new Vector3(0.5f, -0.5f, 0.0f));
            points.Add(new Vector3(-0.5f, -0.5f, 0.0f));
            return ConvexPolygonPlaneMesh.CreateMesh(points, MonoBehaviour.Instantiate(ObjectPool<Material>.Get(StringDefine.TEXT_3D_MAINT)), new Color32(245, 245, 245, 255),true, 3000);
        }

        /// <summary>
        /// With a background there is no down row, no panel and no front face on flaps.
        /// </summary>
        private bool HasBackground()
        {
            return _data.textInfo.effectBackTypeEnum != (int)EffectBackGround.EffectBackTypeEnum.None;
        }
    }

}
