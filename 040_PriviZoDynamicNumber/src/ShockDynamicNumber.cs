/*
 * Animates a number by stepping its displayed text one unit at a time from a start value toward an
 * end value. Each step runs a 0.3-second "shock", in which the text grows from 0.2 scale and
 * slides back from a forward offset. A 1-second timer tween also runs, and its completion reads
 * the shown text back and advances it. The three tweens, the text object and aniState are shared
 * by every method. Pause, Resume and Stop act on all three tweens, but only the timer tween
 * changes aniState, audio and events. Stop and OnAnimationOver end playback with different
 * callbacks.
 */
using DG.Tweening;
using PriviZo.FlyingText3D;
using UnityEngine;

namespace PriviZo.DynamicNumber
{
    public class ShockDynamicNumber : DynamicNumber
    {
        /// <summary>
        /// Collider on this object, sized by UpdateCollider to cover the text child; SetData
        /// creates it when absent.
        /// </summary>
        BoxCollider _boxCollider = null;
        /// <summary>
        /// Text object created from the start value; later steps pass it back into CreateText to
        /// show the next number.
        /// </summary>
        GameObject _obj;
        Tween _tweenerScale;
        Tween _tweenerPosition;
        /// <summary>
        /// One-second timer whose completion advances the number; Pause, Resume and Stop use it
        /// alone to decide state, audio and the stop event.
        /// </summary>
        Tween _tweener;
        /// <summary>
        /// Parsed in Play and compared in OnJumpToNextNumber to pick the counting direction.
        /// </summary>
        decimal _startVal = 0;
        decimal _endVal = 0;

        public override void SetData(DynamicNumberData data)
        {
            base.SetData(data);
            // SetData must ensure a collider exists before ShowStartText, because UpdateCollider
            // writes its size.
            _boxCollider = this.GetComponent<BoxCollider>();
            if (_boxCollider == null)
            {
                _boxCollider = this.gameObject.AddComponent<BoxCollider>();
            }
            ShowStartText();
        }

        public override void ShowStartText()
        {
            // Killing the tweens first stops any pending step from firing against the text about
            // to be destroyed.
            Stop();
            DestroyDNChild();
            CreateStartText();
        }


        public override void UpdateCollider()
        {
            // When stopped, the collider is sized to the longer of the start and end strings, laid
            // out as one left-justified line of unlimited width, so it fits the widest value the
            // count will show. While animating, it uses the child's collider scaled by the current
            // shock scale.
            if (_obj == null) return;
            BoxCollider bc = _obj.GetComponent<BoxCollider>();
            Vector3 size = bc.size;
            if (aniState == AnimationState.Stop)
            {
                var flyingTextInfo = _obj.GetComponent<TextObjectInfo>();
                var info = TextInfo.ParseTextInfo(flyingTextInfo);
                info.paragraphInfo = null;
                info.paragraphExtend.justify = Justify.Left;
                info.isInfinityLineWidth = true;
                // Longer by character count, with ties going to endValue; for start "10" and end
                // "0", "10" is measured.
                info.text = _data.startValue.Length > _data.endValue.Length ? _data.startValue : _data.endValue;
                var attribute = FlyingText.ParseToAttribute(info);
                TextDataConversionUtility.Conversion(ref attribute);
                size.x = attribute.realWidth + attribute.padding.Horizontal;
                size.y = attribute.realHeight + attribute.padding.Vertical;

            }
            else
            {
                // Mid-shock the child is still scaling up from 0.2, so the collider follows its
                // current size.
                Vector3 scale = _obj.transform.localScale;
                size.x *= scale.x;
                size.y *= scale.y;
                size.z *= scale.z;
            }
            _boxCollider.size = GetRealSize(bc.GetComponent<TextObjectInfo>(), size);
        }

        public override void Play()
        {
            // ShowStartText calls Stop, so restarting while a count is running raises onPlayStop
            // before the new run.
            ShowStartText();
            aniState = AnimationState.Play;
            // decimal.Parse throws a FormatException if either value is not numeric.
            _startVal = decimal.Parse(_data.startValue);
            _endVal = decimal.Parse(_data.endValue);
            LoadAudioSource();
            DoAnimation();
        }
        public override void Pause()
        {
            if (_tweenerScale != null && _tweenerScale.IsPlaying())
            {
                _tweenerScale.Pause();
            }
            if (_tweenerPosition != null && _tweenerPosition.IsPlaying())
            {
                _tweenerPosition.Pause();
            }
            // Only the timer's pause switches aniState and audio, so a pause after the 0.3-second
            // shock has ended still pauses the count.
            if (_tweener != null && _tweener.IsPlaying())
            {
                PauseAudio();
                aniState = AnimationState.Pause;
                _tweener.Pause();
            }
        }

        public override void Resume()
        {
            // TogglePause resumes here; the !IsPlaying checks keep it from pausing a tween that is
            // running.
            if (_tweenerScale != null && !_tweenerScale.IsPlaying())
            {
                _tweenerScale.TogglePause();
            }
            if (_tweenerPosition != null && !_tweenerPosition.IsPlaying())
            {
                _tweenerPosition.TogglePause();
            }
            if (_tweener != null && !_tweener.IsPlaying())
            {
                ResumeAudio();
                aniState = AnimationState.Play;
                _tweener.TogglePause();
            }
        }

        public override void Stop()
        {
            if(_tweenerScale!=null){
                _tweenerScale.Kill();
                _tweenerScale = null;
            }
            if (_tweenerPosition != null)
            {
                _tweenerPosition.Kill();
                _tweenerPosition = null;
            }
            // The state reset, start-text rebuild, audio stop and onPlayStop happen only while a
            // timer exists, so calling Stop when idle raises no event.
            if (_tweener != null)
            {
                aniState = AnimationState.Stop;
                _tweener.Kill();
                _tweener = null;
                // Text is rebuilt only on an active object; an inactive one is reset later by
                // OnEnable.
                if (this.gameObject.activeInHierarchy)
                {
                    DestroyDNChild();
                    CreateStartText();
                }

                StopAudio();

                if (onPlayStop != null)
                {
                    onPlayStop.Invoke(_data);
                }
            }
        }

        void OnEnable()
        {
            // A number disabled mid-play was paused by OnDisable, so enabling it again resets it
            // to the start text instead of resuming.
            if (aniState != AnimationState.Stop)
            {
                Stop();
            }
        }
        void OnDisable()
        {
            if (aniState == AnimationState.Play)
            {
                Pause();
            }
        }

        void DoAnimation()
        {
            PlayAudio();
            var time = 0.3f;
            _obj.transform.localScale = new Vector3(0.2f, 0.2f, 0.2f);
            _tweenerScale = _obj.transform.DOScale(1.0f, time).SetEase(Ease.InCubic);
            // The local position is saved first, the text is pushed along its forward axis in
            // world space, and DOLocalMove brings it back to the saved spot.
            Vector3 pos = _obj.transform.localPosition;
            _obj.transform.position += _obj.transform.forward * DynamicNumberSetting.ShockMoveDistance;
            _tweenerPosition = _obj.transform.DOLocalMove(pos, time).SetEase(Ease.InCubic);
            // The tweened value is never read; the tween serves only as a one-second timer for the
            // step.
            var circulation = 0f;
            _tweener = DOTween.To(() =>
             {
                 return circulation;
             }, (val) =>
             {
                 circulation = val;
             }, 1.0f, 1.0f).OnComplete(OnJumpToNextNumber);
            // Raised once per step, including the first step shown after Play.
            if (onPlayUpdate != null)
            {
                onPlayUpdate.Invoke(_data);
            }
        }

        /// <summary>
        /// Each step parses the shown text and moves it one unit toward the end value. With start 3
        /// and end 1, it shows 3, 2, 1, and then 0 is below 1, so the count ends. With start 1.5
        /// and end 3, it shows 1.5 and 2.5, then ends at 3.5. Equal values take the increment
        /// branch and end after one step. If the text does not parse, no further step is scheduled.
        /// </summary>
        void OnJumpToNextNumber()
        {
            var txt = _obj.GetComponent<TextObjectInfo>();
            decimal val;
            if (decimal.TryParse(txt.text, out val))
            {
                bool bStop = false;
                if (_startVal > _endVal)
                {
                    val--;

                    if (val < _endVal)
                    {
                        bStop = true;
                    }
                }
                else
                {
                    val++;
                    if (val > _endVal)
                    {
                        bStop = true;
                    }
                }

                if (bStop)
                {
                    OnAnimationOver();
                    return;
                }

                CreateText(val.ToString(), _obj);
                UpdateCollider();
                DoAnimation();
            }
        }

        /// <summary>
        /// By now the 0.3-second shock tweens have finished, so the references are only cleared. A
        /// later Stop finds no timer and does not raise onPlayStop as well.
        /// </summary>
        void OnAnimationOver()
        {
            aniState = AnimationState.Stop;
            StopAudio();
            _tweenerScale = null;
            _tweener = null;
            _tweenerPosition = null;
            onPlayOver.Invoke(_data);
        }

        void CreateStartText()
        {
            if (IsValid())
            {
                _obj = CreateText(_data.startValue);
                // The collider is sized immediately so it matches the start value before any
                // playback.
                UpdateCollider();
            }
        }
        
        public override void DestroyDNChild()
        {
            // Collects every TextObjectInfo in this object and all its descendants, so nested text
            // objects are removed as well.
            var texts = this.GetComponentsInChildren<TextObjectInfo>();
            for (int i = 0; i < texts.Length; i++)
            {
                Destroy(texts[i].gameObject);
            }
        }
    }
}
