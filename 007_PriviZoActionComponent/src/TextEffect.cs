/*
 * Applies a temporary text formatting change through module hooks and undoes it when stopped.
 * PlayTextEffect reads the value from before the change through OnGetBeforeEffectValue. Bold,
 * italic and font-style changes are set once through OnSetFontEffectEvent and held by a coroutine
 * for the duration. Any other style is treated as a size change and tweened with DOTween as a
 * multiple of the starting size. OnStop, reached from Revert, Complete or the end of the
 * coroutine, kills the tween or stops the coroutine and restores the starting value through the
 * module events. It then resets the current style to None, so a second stop does nothing.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

namespace PriviZo.ActionComponent
{
    /// <summary>
    /// 文字字体字号
    /// </summary>
    internal class TextEffect : EffectBase
    {
        private Tweener tween;
        private Coroutine _curRunCoroutine = null;
        private TextEffectStyle _curRunEffectStyle = TextEffectStyle.None;
        /// <summary>
        /// The value from before the change, which is handed back when the effect stops; for size
        /// changes it has to be a boxed float.
        /// </summary>
        private object beforeEffectValue = null;
        private GameObject _objText;

        private int _paragraphInfoIndex = -1;

        public void PlayTextEffect(GameObject textObj, TextEffectStyle textEffectStyle, string to, float duration, int ParagraphInfoIndex = -1)
        {
            _objText = textObj;
            _paragraphInfoIndex = ParagraphInfoIndex;
            _curRunEffectStyle = textEffectStyle;
            if (ActionModule.Instance.OnGetBeforeEffectValue != null)
            {
                beforeEffectValue = ActionModule.Instance.OnGetBeforeEffectValue(textObj, textEffectStyle);
                // Nothing is played when the hook gives no starting value or this object is
                // inactive, and no completion signal exists for that case.
                if (beforeEffectValue != null && this.gameObject.activeSelf)
                {
                    if (textEffectStyle == TextEffectStyle.TextFontBold
                        || textEffectStyle == TextEffectStyle.TextFontItalic)
                    {
                        if (ActionManager.Instance != null)
                        {
                            // Bold and italic are switched on by passing true as the value; OnStop
                            // later passes the saved starting value back.
                            _curRunCoroutine = ActionManager.Instance.InvokeStartCoroutine(SetFontEffect(textEffectStyle, true, duration));
                        }
                    }
                    else if (textEffectStyle == TextEffectStyle.TextFontStyle)
                    {
                        if (ActionManager.Instance != null)
                        {
                            _curRunCoroutine = ActionManager.Instance.InvokeStartCoroutine(SetFontEffect(textEffectStyle, to, duration));
                        }
                    }
                    else
                    {
                        // The unboxing cast needs a float. With a starting size of 20 and to =
                        // "1.5", the size tweens from 20 to 30 over the duration; float.Parse
                        // reads "to" using the current culture.
                        float beforeTextSize = (float)beforeEffectValue;
                        // OnUpdate sends each interpolated size to the text. OnComplete and OnKill
                        // both send the starting size, so the text ends at its original size
                        // whether the tween finishes or is killed.
                        tween = DOTween.To(() =>
                                beforeTextSize,
                                x => beforeTextSize = x,
                                (float)beforeTextSize * float.Parse(to), duration)
                            .OnUpdate(() =>
                                TextSizeTweenUpdate(beforeTextSize))
                            .OnComplete(() =>
                                SetTextFontSize((float)beforeEffectValue))
                            .OnKill(() =>
                                SetTextFontSize((float)beforeEffectValue));
                    }
                }
            }
        }

        IEnumerator SetFontEffect(TextEffectStyle textEffectStyle, object value, float duration)
        {
            // The style is applied once at the start; the loop below only holds it for the
            // duration before OnStop undoes it.
            ActionModuleEvent.OnSetFontEffectEvent.Invoke(_objText, textEffectStyle, value, _paragraphInfoIndex);
            float timer = 0;
            while (timer <= duration)
            {
                timer += Time.deltaTime;
                yield return null;
            }
            OnStop();
        }

        private void OnStop()
        {
            // Which branch runs depends on the style stored by PlayTextEffect, not on whether a
            // tween or coroutine actually exists.
            if ((_curRunEffectStyle != TextEffectStyle.None))
            {
                if (_curRunEffectStyle == TextEffectStyle.TextFontSize)
                {
                    if (tween != null)
                    {
                        tween.Kill();
                        tween = null;
                    }
                }
                else
                {
                    if (_curRunCoroutine != null)
                    {
                        if (ActionManager.Instance != null)
                        {
                            ActionManager.Instance.StopCoroutine(_curRunCoroutine);
                        }
                        _curRunCoroutine = null;
                    }
                    // Sends the saved starting value back, so the text returns to its state from
                    // before the effect.
                    ActionModuleEvent.OnStopFontEffectEvent.Invoke(_objText, _curRunEffectStyle, beforeEffectValue, _paragraphInfoIndex);
                }
                // Resetting to None makes a repeated stop, for example Complete after the
                // coroutine has already ended, do nothing.
                _curRunEffectStyle = TextEffectStyle.None;
            }
        }

        internal override void Revert()
        {
            OnStop();
            base.Revert();
        }

        internal override void Complete()
        {
            OnStop();
            base.Complete();
        }

        void TextSizeTweenUpdate(float textSize)
        {
            SetTextFontSize(textSize);
        }

        void SetTextFontSize(float textFontSize)
        {
            ActionModuleEvent.OnSetTextFontSizeEvent.Invoke(_objText, textFontSize);
        }
    }
}
