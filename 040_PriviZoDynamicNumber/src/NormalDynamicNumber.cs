/*
 * Grows the displayed number linearly from the start value to the end value over _data.time
 * seconds. On every tween update it interpolates both the value and a uniform scale between
 * startScale and endScale, then rebuilds the text. The shown value is rounded to an integer. The
 * collider uses the live text size while playing; otherwise it uses the larger of the start and
 * end text sizes at their scales, so it never has to grow during play.
 */
using System;
using DG.Tweening;
using PriviZo.DataProvider.BaseData;
using PriviZo.FlyingText3D;
using UnityEngine;
using UnityEngine.Events;

namespace PriviZo.DynamicNumber
{
    public sealed class NormalDynamicNumber: DynamicNumber
    {
        private GameObject _obj;
        private Tween _tweener;
        private decimal _startVal;
        private decimal _endVal;
        private BoxCollider _boxCollider = null;

        /// <summary>
        /// A BoxCollider is ensured before ShowStartText because UpdateCollider writes into it.
        /// </summary>
        public override void SetData(DynamicNumberData data)
        {
            base.SetData(data);
            _boxCollider = GetComponent<BoxCollider>();
            if (_boxCollider == null) _boxCollider = gameObject.AddComponent<BoxCollider>();
            ShowStartText();
        }

        public override void ShowStartText()
        {
            Stop();
            DestroyDNChild();
            CreateStartText();
        }

        /// <summary>
        /// Only the Play state uses the live measurement. Pause and Stop both take the branch that
        /// fits the largest extent.
        /// </summary>
        public override void UpdateCollider()
        {
            if (_obj != null)
            {
                BoxCollider c = _obj.GetComponent<BoxCollider>();
                Vector3 s = _obj.transform.localScale;
                TextObjectInfo txtObj = _obj.GetComponent<TextObjectInfo>();

                if (aniState == AnimationState.Play)
                {
                    Vector3 size = Vector3.one;
                    size.x = txtObj.realWidth * s.x+txtObj.padding.Horizontal;
                    size.y = txtObj.realHeight * s.y + txtObj.padding.Vertical;
                    size.z = c.size.z * s.z;
                    _boxCollider.size = GetRealSize(txtObj, size);
                }
                else
                {
                    TextInfo tinfo = TextInfo.ParseTextInfo(txtObj);
                    tinfo.paragraphInfo = null;
                    tinfo.paragraphExtend.justify = Justify.Center;
                    tinfo.isInfinityLineWidth = true;
                    tinfo.text = _data.endValue;
                    PriviZo.FlyingText3D.Attribute endAttribute = FlyingText.ParseToAttribute(tinfo);
                    TextDataConversionUtility.Conversion(ref endAttribute);

                    tinfo.text = _data.startValue;
                    tinfo.paragraphInfo = null;
                    PriviZo.FlyingText3D.Attribute startAttribute = FlyingText.ParseToAttribute(tinfo);
                    TextDataConversionUtility.Conversion(ref startAttribute);

                    // Example: start width 2 at startScale 1 and end width 3 at endScale 2 give
                    // max(2, 6) = 6, plus the start text's horizontal padding.
                    float width = Mathf.Max(startAttribute.realWidth * _data.startScale, endAttribute.realWidth * _data.endScale)+startAttribute.padding.Horizontal;
                    float height = Mathf.Max(startAttribute.realHeight * _data.startScale, endAttribute.realHeight * _data.endScale) + startAttribute.padding.Vertical;
                    Vector3 size = new Vector3(width, height, c.size.z * Mathf.Max(_data.startScale, _data.endScale));
                    _boxCollider.size = GetRealSize(txtObj, size);
                }
            }
        }

        /// <summary>
        /// time runs from 0 to _data.time over _data.time seconds, so it equals the elapsed
        /// seconds. Both values must parse as decimals.
        /// </summary>
        public override void Play()
        {
            ShowStartText();
            aniState = AnimationState.Play;
            _startVal = decimal.Parse(_data.startValue);
            _endVal = decimal.Parse(_data.endValue);
            float time = 0;
            _tweener =
                DOTween.To(() => time, x => time = x, _data.time, _data.time).SetEase(Ease.Linear)
                    .OnUpdate(()=>OnUpdateAnimation(time)).OnComplete(OnAnimationOver);
        }

        public override void Pause()
        {
            if (_tweener != null && _tweener.IsPlaying())
            {
                aniState = AnimationState.Pause;
                _tweener.Pause();
            }
        }

        /// <summary>
        /// Only a tween that exists and is not playing is toggled back on.
        /// </summary>
        public override void Resume()
        {
            if (_tweener != null && !_tweener.IsPlaying())
            {
                aniState = AnimationState.Play;
                _tweener.TogglePause();
            }
        }

        /// <summary>
        /// Does nothing when no tween exists, including after a natural finish. The start text is
        /// rebuilt only while this object is active in the hierarchy.
        /// </summary>
        public override void Stop()
        {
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

                onPlayStop?.Invoke(_data);
            }
        }

        /// <summary>
        /// A play interrupted by disabling is stopped and reset on re-enable rather than resumed.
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
        /// Example: start 0, end 100, time 2 s. At 0.5 s, ratio is 0.25 and val is 25. Math.Round
        /// uses banker's rounding by default, so 2.5 shows as 2.
        /// </summary>
        private void OnUpdateAnimation(float time)
        {
            float ratio = time / _data.time;
            float scale = _data.startScale + (_data.endScale - _data.startScale) * ratio;
            _obj.transform.localScale = new Vector3(scale, scale, scale);
            
            decimal val = _startVal + (_endVal - _startVal) * (decimal)ratio;
            CreateText(Math.Round(val).ToString(), _obj);
            UpdateCollider();
            onPlayUpdate?.Invoke(_data);
        }

        /// <summary>
        /// The last update's text stays on screen. Clearing _tweener makes a later Stop do nothing.
        /// </summary>
        private void OnAnimationOver()
        {
            aniState = AnimationState.Stop;
            _tweener = null; 
            onPlayOver.Invoke(_data);
        }

        /// <summary>
        /// startScale is applied before UpdateCollider so the collider matches the starting size.
        /// </summary>
        private void CreateStartText()
        {
            if (IsValid())
            {
                _obj = CreateText(_data.startValue);
                float scale = _data.startScale;
                _obj.transform.localScale = new Vector3(scale, scale, scale);
                UpdateCollider();
            }
        }

        /// <summary>
        /// Removes every descendant with TextObjectInfo. Destroy takes effect at the end of the
        /// frame.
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
