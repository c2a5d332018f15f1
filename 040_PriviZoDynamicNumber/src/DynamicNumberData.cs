/*
 * Serializable settings for one dynamic number: type, start and end text with their scales, sound
 * switch and path, duration in seconds and the FlyingText style.
 */
using PriviZo.FlyingText3D;
using System;
using UnityEngine;

namespace PriviZo.DynamicNumber
{
    /// <summary>
    /// 动态数字数据结构
    /// </summary>
    [Serializable]
    public class DynamicNumberData : ICloneable
    {
        public DynamicNumberType type; // 动态数字类型
        public string startValue;   // 开始时显示的数字。
        public float startScale;    // 开始时数字的缩放值。
        public string endValue;     // 动画结束时显示的数字。
        public float endScale;       // 动画结束时数字的缩放值。
        public bool isSound;        // 是否启用音效。
        public string soundPath;    // 音效路径。
        public float time;        // 动画时间。
        public TextInfo textInfo;   // 飘字组件数据。具体查看FlyingText的使用。

        public DynamicNumberData()
        {
            // 数据默认初始化。
            time = 1.0f;
            // Defaults are 1 s, scale 1, start "10", end "1", and the default text style with word
            // art turned off.
            startScale = 1.0f;
            endScale = 1.0f;
            startValue = "10";
            endValue = "1";
            textInfo = TextInfo.DefaultTextInfo();
            textInfo.richInfo.wordArtType = WordArtType.None;
            textInfo.richInfo.wordArtGlyphType = WordArtGlyphType.None;
        }

        public object Clone()
        {
            // Each field is copied, and textInfo is taken from textInfo.Clone() rather than shared
            // by reference.
            DynamicNumberData clone = new DynamicNumberData();
            clone.type = type;
            clone.startValue = startValue;
            clone.startScale = startScale;
            clone.endValue = endValue;
            clone.endScale = endScale;
            clone.time = time;
            clone.isSound = isSound;
            clone.soundPath = soundPath;
            clone.textInfo = (TextInfo)textInfo.Clone();
            return clone;
        }
    }
}
