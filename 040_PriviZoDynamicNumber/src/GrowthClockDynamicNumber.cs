/*
 * Animates a number counting from a start value to an end value as a flip clock: a DOTween float
 * drives OnUpdateAnimation, which picks the shown ("down") and next ("up") integers, rebuilds
 * their digit objects, and starts a ClockAnimation card for each digit place that changes. Digits
 * sit right-aligned in fixed-width cells sized from the widest glyph among 0 to 9, and places are
 * keyed by slot index within _maxWordNum. Play must run before the update path, since it parses
 * the values and sets _intervalTime and _checkTime. Stop, Pause and Resume act on the tween and on
 * every stored ClockAnimation. Replaced digit objects go through a FIFO pool that
 * ResetTextToDefault destroys. With a background effect, the down layer, card fronts and panels
 * are skipped, and up digits under a running card are passed to the culling utility with 0.5 until
 * that card ends.
 */
using UnityEngine;
using System.Collections.Generic;
using PriviZo.FlyingText3D;
using DG.Tweening;
using System;
using System.Linq;

namespace PriviZo.DynamicNumber
{
    /// <summary>
    /// 带翻页效果的增长数字
    /// </summary>
    public sealed class GrowthClockDynamicNumber : DynamicNumber
    {
        /// <summary>
        /// 面片Z值的缩放值
        /// </summary>
        const float PanelZScale = 1f;
        /// <summary>
        /// 当有背景时字体偏移背景的值
        /// </summary>
        const float PnaleZPositionOffset = 0.08f;


        /// <summary>
        /// Collider on the root object, which UpdateCollider resizes to cover the digits and
        /// padding; SetData adds one if none exists.
        /// </summary>
        BoxCollider _boxCollider = null;
        /// <summary>
        /// 字体动画信息
        /// </summary>
        Dictionary<int, ClockAnimation> _dicAnimation = new Dictionary<int, ClockAnimation>();

        /// <summary>
        /// 显示向前翻一页的文字根节点
        /// </summary>
        GameObject _upTextObj;
        /// <summary>
        /// 翻页物体的间隔时间
        /// </summary>
        float _intervalTime = 0.01f;
        /// <summary>
        /// 检测的时间
        /// </summary>
        float _checkTime = 0f;
        /// <summary>
        /// 显示向上翻页文字的根节点
        /// </summary>
        GameObject _downTextObj;
        /// <summary>
        /// 翻书的文字<位置,文字>
        /// </summary>
        Dictionary<int, char> _flipWordInfo = new Dictionary<int, char>();
        /// <summary>
        /// 上一个用于读的数字
        /// </summary>
        decimal _prevDownValue = -1;
        /// <summary>
        /// 开始数字
        /// </summary>
        decimal _startVal;
        /// <summary>
        /// 结束数字
        /// </summary>
        decimal _endVal;
        /// <summary>
        /// 数字的最大长度
        /// </summary>
        int _maxWordNum = 0;
        /// <summary>
        /// 显示的最大数字的长度
        /// </summary>
        int _currentShowingTextCount = 0;
        /// <summary>
        /// 文字的宽度
        /// </summary>
        float _maxWordWidth;
        /// <summary>
        /// 文字的高度
        /// </summary>
        float _maxWordHeight;
        /// <summary>
        /// 回收的文字池
        /// </summary>
        List<GameObject> _poolsText = new List<GameObject>();
        /// <summary>
        ///  会随着数字翻转的背景
        /// </summary>
        Transform _panel = null;
        /// <summary>
        /// 时钟翻页的文字
        /// </summary>
        TextInfo _flipWordTextInfo = new TextInfo();
        /// <summary>
        /// 时钟数字的节点
        /// </summary>
        GameObject _clockNumber;
        //动画对象
        //动画类型固定为DG.Tweening.Core.TweenerCore<float, float, DG.Tweening.Plugins.Options.FloatOptions>
        Tween _tweener;

        /// <summary>
        /// Stores the data through the base class, makes sure a root BoxCollider exists, then
        /// rebuilds the start text, so calling it mid-run also stops a playing animation.
        /// </summary>
        public override void SetData(DynamicNumberData data)
        {
            base.SetData(data);
            _boxCollider = GetComponent<BoxCollider>();
            if (_boxCollider == null)
            {
                _boxCollider = gameObject.AddComponent<BoxCollider>();
            }
            ShowStartText();
        }

        /// <summary>
        /// Stop runs first, so the tween and card animations are killed and the pool emptied before
        /// the layer roots are destroyed and the start digits rebuilt.
        /// </summary>
        public override void ShowStartText()
        {
            Stop();
            DestroyDNChild();
            CreateStartText();
        }

        /// <summary>
        /// Does nothing until CreateStartText has built the up root. The z size comes from the
        /// collider of the first TextObjectInfo child, scaled; x and y are rebuilt from cell
        /// counts, glyph sizes and padding.
        /// </summary>
        public override void UpdateCollider()
        {
            if (_upTextObj != null)
            {
                TextObjectInfo textInfo = _upTextObj.GetComponentInChildren<TextObjectInfo>();
                BoxCollider col = textInfo.gameObject.GetComponent<BoxCollider>();
                Vector3 size = col.size;
                // While stopped, the box covers the larger of the start and end strings at their
                // own scales, so it keeps one size between runs. Example: start "9" at scale 1,
                // end "100" at scale 2, cell width 0.5, padding 0 gives max(0.5, 3) = 3.
                if (aniState == AnimationState.Stop)
                {
                    float sizeXStart = _data.startValue.Length * _maxWordWidth * _data.startScale + _data.textInfo.padding.Horizontal;
                    float sizeXEnd = _data.endValue.Length * _maxWordWidth * _data.endScale + _data.textInfo.padding.Horizontal;
                    size.x = Mathf.Max(sizeXStart, sizeXEnd);
                    size.y = Mathf.Max(_maxWordHeight * _data.startScale + _data.textInfo.padding.Vertical, _maxWordHeight * _data.endScale + _data.textInfo.padding.Vertical);
                    size.z *= Mathf.Max(_data.startScale, _data.endScale);
                    _boxCollider.size = GetRealSize(textInfo, size);
                }
                else
                {
                    // During play the box follows the shown cell count and the live scale, e.g. 3
                    // cells × 0.6 × scale 2 + padding 0.4 = 4.0.
                    Vector3 scale = _upTextObj.transform.localScale;
                    size.x = _currentShowingTextCount * _maxWordWidth * scale.x + _data.textInfo.padding.Horizontal;
                    size.y = _maxWordHeight * scale.y + _data.textInfo.padding.Vertical;
                    size.z *= scale.z;
                    _boxCollider.size = GetRealSize(textInfo, size);
                }
                // _panel exists only without a background effect; its unit quad is stretched to
                // the same width and height as the live digit block.
                if (_panel != null)
                {
                    Vector3 scale = _upTextObj.transform.localScale;
                    _panel.localScale = new Vector3(_currentShowingTextCount * _maxWordWidth * scale.x + _data.textInfo.padding.Horizontal, _maxWordHeight * scale.y + _data.textInfo.padding.Vertical, PanelZScale);
                }
            }
        }

        /// <summary>
        /// 播放动画
        /// </summary>
        public override void Play()
        {
            // Stop first restores the start text and clears state, so calling Play again restarts
            // rather than continuing.
            Stop();
            aniState = AnimationState.Play;
            CalcWordMaxSize();
            _prevDownValue = -1;
            // Both values go through decimal.Parse, so they must be numeric strings; _maxWordNum
            // is the longer string length and fixes the slot space used by flip keys and animation
            // keys.
            _startVal = decimal.Parse(_data.startValue);
            _endVal = decimal.Parse(_data.endValue);
            _maxWordNum = Mathf.Max(_data.startValue.Length, _data.endValue.Length);
            // _intervalTime is the time per displayed value: the total time split over the count
            // of values from start to end inclusive. Example: 0 to 9 over 2 s gives 2 / 10 = 0.2
            // s; equal values use the whole time.
            if (_startVal == _endVal)
            {
                _intervalTime = _data.time;
            }
            else
            {
                if (_startVal > _endVal)
                {
                    _intervalTime = (float)((decimal)_data.time / (_startVal - _endVal + 1));
                }
                else
                {
                    _intervalTime = (float)((decimal)_data.time / (_endVal - _startVal + 1));
                }
            }

            // Flip cards use a clone of the text settings with half the depth and no paragraph
            // info, so setting its text per card leaves _data.textInfo unchanged.
            _flipWordTextInfo = (TextInfo)_data.textInfo.Clone();
            _flipWordTextInfo.richInfo.depth *= 0.5f;
            _flipWordTextInfo.paragraphInfo = null;

                // The tween drives this captured local from 0 to _data.time linearly over
                // _data.time seconds, so the value passed to OnUpdateAnimation equals elapsed
                // seconds.
                float time = 0;
            _tweener = DOTween.To(() => time, x => time = x, _data.time, _data.time)
                  .SetEase(Ease.Linear)
                  .OnUpdate(() => OnUpdateAnimation(time))
                  .OnComplete(() => OnAnimationOver());
            // The first frame is drawn at once with _checkTime 0 so the start value shows without
            // waiting for a tween update; _checkTime is then set to one interval so the next
            // change waits for it.
            _checkTime = 0f;
            OnUpdateAnimation(0);
            _checkTime = _intervalTime;
        }

        /// <summary>
        /// 暂停
        /// </summary>
        public override void Pause()
        {
            // Acts only while the tween is playing; each ClockAnimation is paused too, so cards in
            // mid-flip freeze with the count.
            if (_tweener != null && _tweener.IsPlaying())
            {
                aniState = AnimationState.Pause;
                _tweener.Pause();
                if (_dicAnimation != null)
                {
                    foreach (var item in _dicAnimation)
                    {
                        item.Value.Pause();
                    }
                }
            }
        }

        /// <summary>
        /// 继续
        /// </summary>
        public override void Resume()
        {
            // Acts only on a tween that exists and is not playing; TogglePause restarts it and
            // every stored card resumes.
            if (_tweener != null && !_tweener.IsPlaying())
            {
                aniState = AnimationState.Play;
                _tweener.TogglePause();
                if (_dicAnimation != null)
                {
                    foreach (var item in _dicAnimation)
                    {
                        item.Value.Resume();
                    }
                }
            }
        }

        /// <summary>
        /// 停止
        /// </summary>
        public override void Stop()
        {
            // _tweener is set only during a run, since ResetData clears it on finish. Kill(false)
            // ends the tween without its OnComplete, so OnAnimationOver does not fire; the start
            // text is rebuilt and onPlayStop raised instead. After a natural finish this branch is
            // skipped and the final digits stay.
            if (_tweener != null)
            {
                aniState = AnimationState.Stop;
                _tweener.Kill(false);
                if (_dicAnimation != null)
                {
                    foreach (var item in _dicAnimation)
                    {
                        item.Value.Stop();
                    }
                }
                DestroyDNChild();
                CreateStartText();
                onPlayStop?.Invoke(_data);
            }
            // Runs on every Stop, even with no tween, to drop the down layer, destroy pooled
            // objects and clear card and flip records.
            ResetTextToDefault();
            ResetData();
        }

        void OnEnable()
        {
            // Re-enabling while playing or paused resets to the start text; with OnDisable, a
            // disable then enable ends the run through Stop.
            if (aniState != AnimationState.Stop)
            {
                Stop();
            }
        }

        void OnDisable()
        {
            // A disabled object pauses rather than stops, so a playing count freezes while hidden.
            if (aniState == AnimationState.Play)
            {
                Pause();
            }
        }



        /// <summary>
        /// Called each tween update with elapsed seconds. Scale updates every frame; digits are
        /// recomputed only once time passes _checkTime and the shown value changes, in which case
        /// both layers are rebuilt, changed places get new cards, and onPlayUpdate fires.
        /// </summary>
        void OnUpdateAnimation(float time)
        {
            // Linear scale between start and end scale; e.g. startScale 1, endScale 2, at 0.5 of 1
            // s gives 1.5. The same scale is copied to the down root and card root so all layers
            // stay aligned.
            float scale = _data.startScale + (_data.endScale - _data.startScale) * (time / _data.time);
            //管理放大缩小_upTextObj.transform.localScale
            _upTextObj.transform.localScale = new Vector3(scale, scale, scale);
            if (_downTextObj != null)
            {
                _downTextObj.transform.localScale = _upTextObj.transform.localScale;
            }
            _clockNumber.transform.localScale = _upTextObj.transform.localScale;
            //管理文字翻页
            if (time < _checkTime)
            {
                // Before the next check only the collider follows the new scale.
                UpdateCollider();
                return;
            }
            // Sets the next check time to a whole multiple of _intervalTime, computed from the
            // current time and the previous check time.
            _checkTime = (Mathf.FloorToInt(time / _checkTime) + 1) * _intervalTime;

            //计算应该显示的数字
            decimal downDecimal;
            decimal upDecimal;
            // The shown value maps elapsed time to one of the values from start to end inclusive,
            // clamped at the end. Counting up 0 to 9 over 1 s at 0.55 s: floor(0 + 10 × 0.55) = 5.
            // Counting down 9 to 0 at 0.55 s: ceiling(9 − 10 × 0.55) = ceiling(3.5) = 4.
            if (_startVal < _endVal)
            {
                downDecimal = Math.Floor(_startVal + (_endVal - _startVal + 1) * (decimal)(time / _data.time));
                if (downDecimal > _endVal)
                {
                    downDecimal = _endVal;
                }
            }
            else
            {
                downDecimal = Math.Ceiling(_startVal + (_endVal - _startVal - 1) * (decimal)(time / _data.time));
                if (downDecimal < _endVal)
                {
                    downDecimal = _endVal;
                }
            }
            //不是最后一帧 但是和上一帧的数字一样，不需要翻下一帧
            if (_prevDownValue == downDecimal)
            {
                // Value unchanged since the last rebuild: only the collider is refreshed, so
                // repeated frames create no objects.
                UpdateCollider();
                return;
            }

            // The up value is the next value in the counting direction, held at the end value, so
            // the last step shows the end value on both layers.
            _prevDownValue = downDecimal;
            upDecimal = downDecimal;
            if (_startVal < _endVal)
            {
                if (upDecimal + 1 <= _endVal)
                {
                    upDecimal += 1;
                }
            }
            else
            {
                if (upDecimal - 1 >= _endVal)
                {
                    upDecimal -= 1;
                }
            }

            // "f0" formats with no decimal places; the longer of the two strings sets how many
            // cells are laid out this step.
            string upStr = upDecimal.ToString("f0");
            string downStr = downDecimal.ToString("f0");

            _currentShowingTextCount = Mathf.Max(upStr.Length, downStr.Length);
            // With a background there is no down layer, so any left over is destroyed; otherwise
            // the down digits are built fresh or rebuilt from the pool inside the existing root,
            // right-aligned in the shown cell count.
            if (HasBackground())
            {
                if (_downTextObj != null)
                {
                    UnityEngine.Object.Destroy(_downTextObj);
                    _downTextObj = null;
                }
            }
            else
            {
                if (_downTextObj == null)
                {
                    //创建向下翻页的时钟
                    _downTextObj = new GameObject("DownText");
                    _downTextObj.transform.SetParent(transform, false);
                    List<GameObject> downObjs = CreateTextByWord(downStr);
                    for (int i = 0; i < downObjs.Count; i++)
                    {
                        downObjs[i].transform.SetParent(_downTextObj.transform, false);
                    }
                    SortWordPosition(downObjs, _currentShowingTextCount);
                }
                else
                {
                    List<GameObject> downObjs = CreateTextByWord(downStr, _downTextObj);
                    for (int i = 0; i < downObjs.Count; i++)
                    {
                        downObjs[i].transform.SetParent(_downTextObj.transform, false);
                    }
                    SortWordPosition(downObjs, _currentShowingTextCount);
                }

                // The down layer goes to the culling utility with flag true, while up digits and
                // card fronts use false.
                DynamicNumberUtility.CullingGameObject(_downTextObj, true, 0.5f);
            }

            //计算数字翻页信息
            _flipWordInfo.Clear();
            // _flipWordInfo maps a slot key, counted right-aligned within _maxWordNum, to the
            // character on a card's front; only places that differ get a key. Counting up 99 to
            // 100 with _maxWordNum 3: keys 1 and 2 get '9', and the new leading key 0 gets the up
            // digit '1'.
            if (upStr.Length > downStr.Length)
            {
                int total = upStr.Length - downStr.Length;
                for (int i = downStr.Length - 1; i >= 0; i--)
                {
                    if (downStr[i] != upStr[i + total])
                    {
                        _flipWordInfo[_maxWordNum - downStr.Length + i] = downStr[i];
                    }
                }
                for (int i = 0; i < total; i++)
                {
                    _flipWordInfo[_maxWordNum - upStr.Length + i] = upStr[i];
                }
            }
            else if (upStr.Length < downStr.Length)
            {
                // Counting down 100 to 99 with _maxWordNum 3: keys 1 and 2 get the down digit '0',
                // and the vanishing leading key 0 gets '1' from the down string.
                int total = downStr.Length - upStr.Length;
                for (int i = upStr.Length - 1; i >= 0; i--)
                {
                    if (upStr[i] != downStr[i + total])
                    {
                        _flipWordInfo[_maxWordNum - upStr.Length + i] = downStr[i + total];
                    }
                }
                for (int i = 0; i < total; i++)
                {
                    _flipWordInfo[_maxWordNum - downStr.Length + i] = downStr[i];
                }
            }
            else
            {
                // Same length: each differing position keeps its down digit, e.g. 19 to 20 gives
                // key 0 '1' and key 1 '9'.
                for (int i = 0; i < upStr.Length; i++)
                {
                    if (upStr[i] != downStr[i])
                    {
                        _flipWordInfo[_maxWordNum - upStr.Length + i] = downStr[i];
                    }
                }
            }

            //创建向上翻页的时钟
            List<GameObject> upObjs = CreateTextByWord(upStr, _upTextObj);
            // The up digits replace the old children of the up root, reusing pooled objects. With
            // a background, a digit whose slot flips now or still has a running card gets 0.5 so
            // the card covers it, others 0; OnOneClockAnimationOver later sets it to 0. Without a
            // background every up digit gets 0.5.
            for (int i = 0; i < upObjs.Count; i++)
            {
                upObjs[i].transform.SetParent(_upTextObj.transform, false);
                if (HasBackground())
                {
                    int index = _maxWordNum - upObjs.Count + i;
                    bool cull = false;
                    if (_flipWordInfo.ContainsKey(index))
                    {
                        cull = true;
                    }
                    else
                    {
                        if (_dicAnimation.TryGetValue(index, out ClockAnimation animation) && animation.animationTran != null)
                        {
                            cull = true;
                        }
                    }
                    if (cull)
                    {
                        DynamicNumberUtility.CullingGameObject(upObjs[i], false, 0.5f);
                    }
                    else
                    {
                        DynamicNumberUtility.CullingGameObject(upObjs[i], false, 0f);
                    }
                }
                else
                {
                    DynamicNumberUtility.CullingGameObject(upObjs[i], false, 0.5f);
                }
            }
            // Right-aligns the up digits in the shown cell count so the units place stays in the
            // same cell as the number grows.
            SortWordPosition(upObjs, _currentShowingTextCount);
            //创建翻页数字
            for (int i = 0; i < _flipWordInfo.Count; i++)
            {
                // A new flip at a slot replaces any card still running there: its animation is
                // stopped and its object destroyed before the new card is made.
                var kvp = _flipWordInfo.ElementAt(i);
                //关闭上一次对应的动画
                if (_dicAnimation.TryGetValue(kvp.Key, out ClockAnimation prevFlipAnimation))
                {
                    prevFlipAnimation.Stop();
                    if (prevFlipAnimation.animationTran != null)
                    {
                        UnityEngine.Object.Destroy(prevFlipAnimation.animationTran.gameObject);
                        prevFlipAnimation.animationTran = null;
                    }
                }
                //创建翻页数字
                GameObject clock = new GameObject(kvp.Value.ToString());
                // Each card hangs under the card root; _flipWordTextInfo is shared, so its text is
                // set again for every card.
                clock.transform.SetParent(_clockNumber.transform, false);
                _flipWordTextInfo.text = kvp.Value.ToString();
                GameObject clockText0 = null;
                // Front face, only without a background: the flip character moved toward the
                // viewer by half its depth plus the offset, using the collider depth when the
                // created text has one.
                if (!HasBackground())
                {
                    clockText0 = CreateTextByWordFromPool(_flipWordTextInfo);
                    clockText0.transform.SetParent(clock.transform, false);
                    BoxCollider collider = clockText0.GetComponentInChildren<BoxCollider>();
                    if (collider == null)
                    {
                        clockText0.transform.localPosition = new Vector3(0, 0, -_flipWordTextInfo.richInfo.depth * 0.5f - PnaleZPositionOffset);
                    }
                    else
                    {
                        clockText0.transform.localPosition = new Vector3(0, 0, -collider.size.z * 0.5f - PnaleZPositionOffset);
                    }
                }

                //update start clock
                GameObject clockText1 = null;
                // The back face is skipped only for a leading place that disappears as the string
                // shrinks. For equal lengths or any key past the first shown cell it holds the
                // next digit in the counting direction, wrapping 9 to 0 up or 0 to 9 down; the
                // first shown cell of a longer string keeps its own character.
                if (downStr.Length <= upStr.Length || kvp.Key >= downStr.Length - upStr.Length)
                {
                    if (upStr.Length == downStr.Length || kvp.Key > _maxWordNum - _currentShowingTextCount)
                    {
                        //只是不同位数的向前置换
                        int digit = int.Parse(_flipWordTextInfo.text);
                        if (_startVal > _endVal)
                        {
                            digit = (digit - 1 + 10) % 10;
                        }
                        else
                        {
                            digit = (digit + 1) % 10;
                        }
                        _flipWordTextInfo.text = digit.ToString();
                    }
                    clockText1 = CreateTextByWordFromPool(_flipWordTextInfo);
                    clockText1.transform.SetParent(clock.transform, false);
                    BoxCollider collider = clockText1.GetComponentInChildren<BoxCollider>();
                    if (collider == null)
                    {
                        clockText1.transform.localPosition = new Vector3(0, 0, _flipWordTextInfo.richInfo.depth * 0.5f + PnaleZPositionOffset);
                    }
                    else
                    {
                        clockText1.transform.localPosition = new Vector3(0, 0, collider.size.z * 0.5f + PnaleZPositionOffset);
                    }
                    // Euler(0, 180, 180) equals a half turn about the X axis, so the back digit
                    // faces the other way and sits upside down relative to the front.
                    clockText1.transform.localRotation = Quaternion.Euler(0, 180, 180);
                }

                //update end clock

                Transform panelTrans = null;
                // Without a background each card gets its own panel, a unit quad scaled to one
                // glyph cell, reusing a ClockPanel child if one is found.
                if (!HasBackground())
                {
                    panelTrans = clock.transform.Find("ClockPanel");
                    if (panelTrans == null)
                    {
                        panelTrans = CreatePanel().transform;
                        panelTrans.name = "ClockPanel";
                        panelTrans.SetParent(clock.transform, false);
                        panelTrans.localScale = new Vector3(_maxWordWidth, _maxWordHeight, PanelZScale);
                    }
                }
                // The slot key is shifted by the unused leading slots to a cell index within the
                // shown width, then turned into that cell's centred x.
                clock.transform.localPosition = new Vector3(GetXPosition(kvp.Key - (_maxWordNum - _currentShowingTextCount), _currentShowingTextCount), 0, 0);
                DynamicNumberUtility.CullingGameObject(clockText0, false, 0.5f);
                DynamicNumberUtility.CullingGameObject(clockText1, true, 0.5f);
                DynamicNumberUtility.CullingGameObject(panelTrans?.gameObject, false, 0.5f);

                //播放翻页数字动画
                ClockAnimation animation = new ClockAnimation();
                // Card duration grows with the place's distance from the rightmost slot: the units
                // place takes one interval, higher places 10 intervals per step of distance,
                // capped near 0.3 s by rounding down to whole intervals and never below one
                // interval. With interval 0.05: units 0.05 s; tens 0.5 s capped to 6 × 0.05 = 0.3
                // s.
                float animationTime = _intervalTime;
                if (_maxWordNum - kvp.Key - 1 > 0)
                {
                    animationTime = (_maxWordNum - kvp.Key - 1) * 10 * _intervalTime;
                    if (animationTime > 0.3f)
                    {
                        animationTime = Mathf.FloorToInt(0.3f / _intervalTime) * _intervalTime;
                    }
                    animationTime = Mathf.Max(animationTime, _intervalTime);
                }
                // The card is stored by slot so a later flip, Pause, Resume or Stop can reach it;
                // its finish callback destroys its object.
                animation.SetData(clock.transform, animationTime, kvp.Key);
                animation.onOver.AddListener(OnOneClockAnimationOver);
                animation.Play();
                _dicAnimation[kvp.Key] = animation;
            }

            //跟随时钟翻页时，需要更新动画生成器的位置
            if (_flipWordInfo.Count > 0)
            {
                // The shown width can change on this step, so each card that still has an object
                // is moved to its slot's new x.
                foreach (var item in _dicAnimation)
                {
                    //只有开始显示位数的才需要，如果是更改的是之前的数字，_dicAnimation的ClockAnimation无效
                    if (item.Value.animationTran != null)
                    {
                        item.Value.animationTran.localPosition = new Vector3(GetXPosition(item.Key - (_maxWordNum - _currentShowingTextCount), _currentShowingTextCount), 0, 0);
                    }
                }
            }

            // Collider and panel follow the new width before listeners hear of the update.
            UpdateCollider();
            onPlayUpdate?.Invoke(_data);
        }



        /// <summary>
        /// Destroys the finished card's object and nulls its transform, which the flip logic reads
        /// as no running card at that slot. With a background the up digit under it is set to 0;
        /// childIndex maps the slot right-aligned: 4 children, _maxWordNum 5, slot 3 gives child 2.
        /// </summary>
        void OnOneClockAnimationOver(ClockAnimation animation, int index)
        {
            UnityEngine.Object.Destroy(animation.animationTran.gameObject);
            animation.animationTran = null;
            if (HasBackground())
            {
                if (_upTextObj != null)
                {
                    int count = _upTextObj.transform.childCount;
                    int childIndex = count - _maxWordNum + index;
                    if (childIndex >= 0 && childIndex < count)
                    {
                        //播放完翻页动画显示文字
                        DynamicNumberUtility.CullingGameObject(_upTextObj.transform.GetChild(childIndex).gameObject, false, 0f);
                    }
                }
            }
        }

        /// <summary>
        /// Tween completion: marks stopped, drops the tween and card records, and clears pooled and
        /// down objects while leaving the up digits in place, then raises onPlayOver.
        /// </summary>
        void OnAnimationOver()
        {
            aniState = AnimationState.Stop;
            ResetData();
            ResetTextToDefault();
            onPlayOver.Invoke(_data);
        }

        /// <summary>
        /// Builds the resting display only if the base IsValid check passes: the start digits under
        /// NumberRoot, centred because a count of 0 lets SortWordPosition use the digit count, at
        /// the start scale.
        /// </summary>
        void CreateStartText()
        {
            if (IsValid())
            {
                CalcWordMaxSize();
                float scale = _data.startScale;
                _upTextObj = new GameObject("NumberRoot");
                _upTextObj.transform.SetParent(transform, false);
                _currentShowingTextCount = _data.startValue.Length;
                List<GameObject> clockTexts = CreateTextByWord(_data.startValue);
                SortWordPosition(clockTexts, 0);
                for (int i = 0; i < clockTexts.Count; i++)
                {
                    clockTexts[i].transform.SetParent(_upTextObj.transform, false);
                }
                _upTextObj.transform.localScale = new Vector3(scale, scale, scale);

                // Without a background a backing panel is created once and placed one depth behind
                // the digits; with one, any earlier panel is removed.
                if (HasBackground())
                {
                    if (_panel != null)
                    {
                        UnityEngine.Object.Destroy(_panel.gameObject);
                        _panel = null;
                    }
                }
                else
                {
                    if (_panel == null)
                    {
                        _panel = CreatePanel().transform;
                        _panel.SetParent(transform, false);
                        _panel.transform.localPosition = new Vector3(0, 0, _data.textInfo.richInfo.depth);
                    }
                }
                // The card root sits in front of the digits by their depth plus the offset and
                // shares their scale, so cards overlap the digits they replace.
                _clockNumber = new GameObject("ClockNumber");
                _clockNumber.transform.SetParent(transform, false);
                _clockNumber.transform.localScale = new Vector3(scale, scale, scale);
                _clockNumber.transform.localPosition = new Vector3(0, 0, -_data.textInfo.richInfo.depth - PnaleZPositionOffset);
                UpdateCollider();
            }
        }


        /// <summary>
        /// Only drops references; Stop stops each card before this runs.
        /// </summary>
        void ResetData()
        {
            _tweener = null;
            _dicAnimation.Clear();
        }

        /// <summary>
        /// Returns display objects to rest: removes the down layer, passes the up root to the
        /// culling utility with 0, destroys every pooled object and forgets flip info.
        /// </summary>
        void ResetTextToDefault()
        {
            if (_downTextObj != null)
            {
                UnityEngine.Object.Destroy(_downTextObj);
                _downTextObj = null;
            }
            if (_upTextObj != null)
            {
                DynamicNumberUtility.CullingGameObject(_upTextObj, false, 0f);
            }
            for (int i = 0; i < _poolsText.Count; i++)
            {
                UnityEngine.Object.Destroy(_poolsText[i]);
            }
            _poolsText.Clear();
            _flipWordInfo.Clear();
        }

        /// <summary>
        /// One new text object per character from the base CreateText, with nothing reused.
        /// </summary>
        List<GameObject> CreateTextByWord(string text)
        {
            List<GameObject> ret = new List<GameObject>();
            for (int i = 0; i < text.Length; i++)
            {
                ret.Add(CreateText(text[i].ToString()));
            }
            return ret;
        }

        /// <summary>
        /// A pooled object is reactivated and handed to CreateText to rebuild with the character;
        /// with an empty pool a new one is made.
        /// </summary>
        GameObject CreateTextByWordFromPool(char c)
        {
            GameObject obj = GetFromPool();
            if (obj == null)
            {
                return CreateText(c.ToString());
            }
            obj.SetActive(true);
            return CreateText(c.ToString(), obj);
        }

        /// <summary>
        /// Same as the character version but with full text settings, used for card faces.
        /// </summary>
        GameObject CreateTextByWordFromPool(TextInfo textInfo)
        {
            GameObject obj = GetFromPool();
            if (obj == null)
            {
                return CreateText(textInfo);
            }
            obj.SetActive(true);
            return CreateText(textInfo, obj);
        }

        /// <summary>
        /// With no root this builds fresh objects; otherwise every current child goes to the pool
        /// first, back to front, and each character is drawn from the pool. The caller reparents
        /// the results under the root.
        /// </summary>
        List<GameObject> CreateTextByWord(string text, GameObject root)
        {
            if (root == null)
            {
                return CreateTextByWord(text);
            }
            for (int i = root.transform.childCount - 1; i >= 0; --i)
            {
                AddToPool(root.transform.GetChild(i).gameObject);
            }
            List<GameObject> ret = new List<GameObject>();
            for (int i = 0; i < text.Length; i++)
            {
                ret.Add(CreateTextByWordFromPool(text[i]));
            }
            return ret;
        }

        /// <summary>
        /// Right-aligns objs in cells of width _maxWordWidth centred on 0, raising maxWordCount to
        /// the object count when smaller. Width 1, 3 cells, 2 objects: start = -1.5 + 0.5 + 1 = 0,
        /// so digits land at 0 and 1 and the left cell stays empty.
        /// </summary>
        void SortWordPosition(List<GameObject> objs, int maxWordCount)
        {
            if (objs.Count > maxWordCount)
            {
                maxWordCount = objs.Count;
            }
            float totalSize = maxWordCount * _maxWordWidth;
            float startPos = -totalSize * 0.5f + _maxWordWidth * 0.5f;
            startPos += (maxWordCount - objs.Count) * _maxWordWidth;
            for (int i = 0; i < objs.Count; i++)
            {
                objs[i].transform.localPosition = new Vector3(startPos, 0f);
                startPos += _maxWordWidth;
            }
        }

        /// <summary>
        /// Centre x of a cell among maxWordCount cells, with the index clamped into range; width 1,
        /// 3 cells, index 2 gives -1 + 2 = 1.
        /// </summary>
        float GetXPosition(int index, int maxWordCount)
        {
            if (index >= maxWordCount)
            {
                index = maxWordCount - 1;
            }
            if (index < 0)
            {
                index = 0;
            }
            float totalSize = maxWordCount * _maxWordWidth;
            float startPos = -totalSize * 0.5f + _maxWordWidth * 0.5f;
            return startPos + index * _maxWordWidth;
        }

        /// <summary>
        ///计算所有字符中的最大长宽
        /// </summary>
        void CalcWordMaxSize()
        {
            // Cell width is the widest advance of digits 0 to 9 so every digit fits one fixed
            // cell; both sizes convert font units by size / unitsPerEM, e.g. advance 1200, 2048
            // units, size 1 gives about 0.586. With no font the earlier sizes stay.
            SharpFontInfo font = FlyingText.GetFont(_data.textInfo.richInfo.fontFamilyName, true);
            if (font != null)
            {
                float advX = 0;
                advX = Mathf.Max(GetCharAdvanceX(font, '0'), advX);
                advX = Mathf.Max(GetCharAdvanceX(font, '1'), advX);
                advX = Mathf.Max(GetCharAdvanceX(font, '2'), advX);
                advX = Mathf.Max(GetCharAdvanceX(font, '3'), advX);
                advX = Mathf.Max(GetCharAdvanceX(font, '4'), advX);
                advX = Mathf.Max(GetCharAdvanceX(font, '5'), advX);
                advX = Mathf.Max(GetCharAdvanceX(font, '6'), advX);
                advX = Mathf.Max(GetCharAdvanceX(font, '7'), advX);
                advX = Mathf.Max(GetCharAdvanceX(font, '8'), advX);
                advX = Mathf.Max(GetCharAdvanceX(font, '9'), advX);
                float wordScale = _data.textInfo.richInfo.size / font.unitsPerEM;
                _maxWordWidth = advX * wordScale;
                _maxWordHeight = font.lineHeight * wordScale;
            }
        }

        /// <summary>
        /// Loads the glyph data for c; a glyph that cannot be loaded counts as zero width.
        /// </summary>
        float GetCharAdvanceX(SharpFontInfo font, char c)
        {
            if (font.SetGlyphBaseData(c))
            {
                return font.glyphs[c].advanceX;
            }
            return 0f;
        }

        /// <summary>
        /// Hides the object and detaches it so it no longer counts among the root's children,
        /// clearing its card rotation and culling value.
        /// </summary>
        void AddToPool(GameObject obj)
        {
            DynamicNumberUtility.CullingGameObject(obj, false, 0);
            _poolsText.Add(obj);
            obj.SetActive(false);
            obj.transform.SetParent(null, false);
            obj.transform.localRotation = Quaternion.identity;
        }

        /// <summary>
        /// Takes the oldest pooled object, or null when the pool is empty.
        /// </summary>
        GameObject GetFromPool()
        {
            GameObject ret = null;
            if (_poolsText.Count > 0)
            {
                ret = _poolsText[0];
                _poolsText.RemoveAt(0);
            }
            return ret;
        }

        /// <summary>
        /// 释放动态对象
        /// </summary>
        public override void DestroyDNChild()
        {
            // Only the three layer roots are destroyed; other children remain, and pooled objects,
            // being detached, are untouched. _panel is removed separately.
            for (int i = transform.childCount - 1; i >= 0; i--)
            {
                GameObject o = transform.GetChild(i).gameObject;
                if (o == _upTextObj || o == _downTextObj || o == _clockNumber)
                {
                    UnityEngine.Object.Destroy(o);
                }
            }
            if (_panel != null)
            {
                UnityEngine.Object.Destroy(_panel.gameObject);
                _panel = null;
            }
        }

        /// <summary>
        /// 创建背景
        /// </summary>
        GameObject CreatePanel()
        {
            // A unit square centred on the origin, sized by callers through localScale; each panel
            // gets its own instantiated copy of the pooled material.
            List<Vector3> vertices = new List<Vector3>() {
                                            new Vector3(-0.5f , 0.5f,0),
                                            new Vector3(0.5f , 0.5f,0),
                                            new Vector3(0.5f , -0.5f,0),
                                            new Vector3(-0.5f , -0.5f,0)};
            return ConvexPolygonPlaneMesh.CreateMesh(vertices, UnityEngine.Object.Instantiate(ObjectPool<Material>.Get(StringDefine.TEXT_3D_MAINT)), new Color32(245, 245, 245, 255), true, 3000);
        }

        /// <summary>
        /// Any nonzero background effect type counts as a background and switches the class to its
        /// single-layer mode.
        /// </summary>
        bool HasBackground()
        {
            return _data.textInfo.effectBackTypeEnum != 0;
        }
    }
}
