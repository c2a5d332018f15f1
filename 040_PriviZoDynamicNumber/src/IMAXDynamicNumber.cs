/*
 * Counts the displayed number from the start value to the end value one unit per step. Each step
 * fades the text in over 0.2 s, then waits one second. After that it reads the shown text, moves
 * it one unit toward the end value and starts the next step, until the value passes the end value
 * and onPlayOver fires. Stop kills both tweens, rebuilds the start text at full alpha and raises
 * onPlayStop. The collider on this object is resized after each change: when stopped it is
 * measured from the longer of the start and end strings, otherwise from the child's collider times
 * its scale.
 */
using System;
using DG.Tweening;
using PriviZo.DataProvider.BaseData;
using PriviZo.DataProvider.DataConvert;
using PriviZo.FlyingText3D;
using UnityEngine;
using UnityEngine.Events;

namespace PriviZo.DynamicNumber
{
    public sealed class IMAXDynamicNumber : DynamicNumber
    {
        /// <summary>
        /// Text child currently shown. It is created from the start value and then rewritten in
        /// place on each step.
        /// </summary>
        private GameObject _obj;
        /// <summary>
        /// One-second timer tween for the current step. It is non-null only while a step is running
        /// or paused, and Stop keys its reset and event on that.
        /// </summary>
        private Tween _tweener;
        /// <summary>
        /// 0.2 s fade-in tween for the current step's text alpha.
        /// </summary>
        private Tween _tweenerAlpha1;
        private decimal _startVal;
        private decimal _endVal;
        private BoxCollider _boxCollider = null;

        /// <summary>
        /// Makes sure a BoxCollider exists on this object before ShowStartText, because
        /// UpdateCollider writes the overall size into it.
        /// </summary>
        public override void SetData(DynamicNumberData data)
        {
            base.SetData(data);
            _boxCollider = GetComponent<BoxCollider>();
            if (_boxCollider == null) _boxCollider = gameObject.AddComponent<BoxCollider>();
            ShowStartText();
        }

        /// <summary>
        /// Stop runs first so running tweens are killed and onPlayStop is raised before the
        /// children are destroyed and rebuilt.
        /// </summary>
        public override void ShowStartText()
        {
            Stop();
            DestroyDNChild();
            CreateStartText();
        }

        /// <summary>
        /// Does nothing until a text child exists.
        /// </summary>
        public override void UpdateCollider()
        {
            if (_obj != null)
            {
                BoxCollider collider = _obj.GetComponent<BoxCollider>();
                Vector3 size = collider.size;
                if (aniState == AnimationState.Stop)
                {
                    TextObjectInfo textObj = _obj.GetComponent<TextObjectInfo>();
                    TextInfo tinfo = TextInfo.ParseTextInfo(textObj);
                    tinfo.paragraphInfo = null;
                    tinfo.paragraphExtend.justify = Justify.Center;
                    tinfo.isInfinityLineWidth = true;
                    // Example: start "10", end "5" measures "10". When the lengths are equal,
                    // endValue is used.
                    tinfo.text = _data.startValue.Length > _data.endValue.Length ? _data.startValue : _data.endValue;
                    PriviZo.FlyingText3D.Attribute textAttribute = FlyingText.ParseToAttribute(tinfo);

                    TextDataConversionUtility.Conversion(ref textAttribute);

                    size.x = textAttribute.realWidth + textAttribute.padding.Horizontal;
                    size.y = textAttribute.realHeight + textAttribute.padding.Vertical;
                }
                else
                {
                    Vector3 scale = _obj.transform.localScale;
                    size.x *= scale.x;
                    size.y *= scale.y;
                    size.z *= scale.z;
                }

                _boxCollider.size = GetRealSize(collider.GetComponent<TextObjectInfo>(), size);
            }
        }

        /// <summary>
        /// Resets to the start text before switching to Play. Both values must parse as decimals,
        /// or decimal.Parse throws.
        /// </summary>
        public override void Play()
        {
            ShowStartText();
            aniState = AnimationState.Play;
            _startVal = decimal.Parse(_data.startValue);
            _endVal = decimal.Parse(_data.endValue);
            LoadAudioSource();
            DoAnimation();
        }

        /// <summary>
        /// The fade tween is toggled separately. The state only becomes Pause when the timer tween
        /// was actually running.
        /// </summary>
        public override void Pause()
        {
            if (_tweenerAlpha1 != null && _tweenerAlpha1.IsPlaying())
            {
                _tweenerAlpha1.TogglePause();
            }

            if (_tweener != null && _tweener.IsPlaying())
            {
                aniState = AnimationState.Pause;
                PauseAudio();
                _tweener.Pause();
            }
        }

        public override void Resume()
        {
            if (_tweenerAlpha1 != null && !_tweenerAlpha1.IsPlaying())
            {
                _tweenerAlpha1.TogglePause();
            }

            if (_tweener != null && !_tweener.IsPlaying())
            {
                aniState = AnimationState.Play;
                ResumeAudio();
                _tweener.TogglePause();
            }
        }

        /// <summary>
        /// Does nothing when _tweener is null, which is the case after a natural finish
        /// (OnAnimationOver clears it). The text is rebuilt only if this object is active in the
        /// hierarchy.
        /// </summary>
        public override void Stop()
        {
            if (_tweenerAlpha1 != null)
            {
                _tweenerAlpha1.Kill();
            }

            if (_tweener != null)
            {
                aniState = AnimationState.Stop;
                _tweener.Kill();
                _tweener = null;
                if (gameObject.activeInHierarchy)
                {
                    DestroyDNChild();
                    CreateStartText();
                }
                ChangeTextAlpha(1);
                StopAudio();

                onPlayStop?.Invoke(_data);
            }
        }

        /// <summary>
        /// A play interrupted by disabling is paused by OnDisable. On re-enable it is stopped and
        /// reset instead of resumed.
        /// </summary>
        private void OnEnable()
        {
            if (aniState != AnimationState.Stop)
            {
                Stop();
            }
        }

        private void OnDisable()
        {
            if (aniState == AnimationState.Play)
            {
                Pause();
            }
        }

        /// <summary>
        /// Reading .materials gives per-renderer material instances, so the alpha change affects
        /// only this text. Materials without a "_Color" property are skipped.
        /// </summary>
        private void ChangeTextAlpha(float alpha)
        {
            if (_obj == null) return;
            MeshRenderer[] mrs = _obj.GetComponentsInChildren<MeshRenderer>();
            for (int i = 0; i < mrs.Length; i++)
            {
                Material[] mats = mrs[i].materials;
                for (int i1 = 0; i1 < mats.Length; i1++)
                {
                    if (mats[i1] == null) continue;
                    if (mats[i1].HasProperty("_Color"))
                    {
                        Color c = mats[i1].GetColor("_Color");
                        c.a = alpha;
                        mats[i1].SetColor("_Color", c);
                    }
                }
            }
        }

        /// <summary>
        /// ratio is captured by the fade tween's closure and climbs 0→1 over 0.2 s. time is only a
        /// timer whose completion triggers the next step.
        /// </summary>
        private void DoAnimation()
        {
            PlayAudio();
            float ratio = 0;
            _tweenerAlpha1 = DOTween.To(() => ratio, x => ratio = x, 1, 0.2f).OnUpdate(() => { ChangeTextAlpha(ratio); });
            float time = 0;
            _tweener = DOTween.To(() => time, x => time = x, 1, 1).SetEase(Ease.Linear).OnComplete(OnJumpToNextNumber);
            onPlayUpdate?.Invoke(_data);
        }

        /// <summary>
        /// Example: start 3, end 1 shows 3, then 2, then 1. The next decrement gives 0, which is
        /// below 1, so the animation ends. If the current text does not parse as a decimal, the
        /// chain simply stops here.
        /// </summary>
        private void OnJumpToNextNumber()
        {
            TextObjectInfo textObj = _obj.GetComponent<TextObjectInfo>();
            if (decimal.TryParse(textObj.text, out decimal currentVal))
            {
                bool canOut = false;
                if (_startVal > _endVal)
                {
                    currentVal--;
                    if (currentVal < _endVal) canOut = true;
                }
                else
                {
                    currentVal++;
                    if (currentVal > _endVal) canOut = true;
                }

                if (canOut)
                {
                    OnAnimationOver();
                }
                else
                {
                    CreateText(currentVal.ToString(), _obj);
                    UpdateCollider();
                    DoAnimation();
                }
            }
        }

        /// <summary>
        /// The tweens have already completed, so the references are only cleared, not killed. A
        /// later Stop therefore does nothing.
        /// </summary>
        private void OnAnimationOver()
        {
            aniState = AnimationState.Stop;
            StopAudio();
            _tweener = null;
            _tweenerAlpha1 = null;
            onPlayOver.Invoke(_data);
        }

        /// <summary>
        /// Only builds text when IsValid() allows it, so _obj can stay as it was.
        /// </summary>
        private void CreateStartText()
        {
            if (IsValid())
            {
                if (_obj != null)
                    DestroyDNChild();
                _obj = CreateText(_data.startValue);
                UpdateCollider();
            }
        }

        /// <summary>
        /// Destroys every descendant carrying TextObjectInfo. Destroy takes effect at the end of
        /// the frame.
        /// </summary>
        public override void DestroyDNChild()
        {
            TextObjectInfo[] allChildObj = GetComponentsInChildren<TextObjectInfo>();
            for (int i = 0; i < allChildObj.Length; i++)
            {
                Destroy(allChildObj[i].gameObject);
            }
        }
    }
}
