using System;
using PriviZo.FlyingText3D;
using UnityEngine;

namespace EffectBackGround
{
    /// <summary>
    /// 文字的特效背景: the background a text has now, and its control.
    /// </summary>
    public class EffectBackItem
    {
        public EffectBackTypeEnum currentEffectBackTypeEnum;

        public IEffectBackControl CurrentEffectBack;

        /// <summary>
        /// Removes the text's background and builds the one of the type under root by its control; None (or a type
        /// without a control) leaves the text without one and its padding back to the default. onChanged runs after.
        /// </summary>
        public void ChangeStyle(EffectBackTypeEnum effectBackType, EffectBackItem effectBackItem, ref TextInfo textInfo, GameObject root, Action onChanged)
        {
            if (CurrentEffectBack != null)
            {
                CurrentEffectBack.Destroy();
            }
            CurrentEffectBack = EffectCommon.Instance.CreateControl(effectBackType);
            if (CurrentEffectBack != null)
            {
                CurrentEffectBack.InitState(effectBackType, effectBackItem, ref textInfo, root);
            }
            else
            {
                IEffectBackControl.ItemTextFitTextBackground(ref textInfo, EffectBackTypeEnum.None);
                currentEffectBackTypeEnum = EffectBackTypeEnum.None;
            }
            onChanged?.Invoke();
        }
    }
}
