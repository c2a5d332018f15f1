/*
 * Keeps one process-wide table that maps a colour type to a palette of text colours. Every read or
 * write first calls Init, which fills the Standard, SkyBlue and Orange palettes once. After that,
 * SetColor can replace or add a palette and GetColor looks one up.
 */
using System.Collections.Generic;
using UnityEngine;

namespace PriviZo.WordCloud
{
    /// <summary>
    /// 文字云颜色设置
    /// </summary>
    public class WordCloudColorConfig
    {
        /// <summary>
        /// 颜色设置
        /// </summary>
        static Dictionary<WordCloudColorType, Color32[]> _colors = new Dictionary<WordCloudColorType, Color32[]>();
        /// <summary>
        /// 是否初始化
        /// </summary>
        static bool _isInit = false;

        /// <summary>
        /// 设置颜色
        /// </summary>
        /// <param name="colorType">颜色类型</param>
        /// <param name="colors">文字颜色列表</param>
        public static void SetColor(WordCloudColorType colorType, Color32[] colors)
        {
            // Init must run first, because otherwise the first later run of Init would overwrite a
            // palette set here with the defaults.
            Init();
            // The array reference is stored as given, so later changes the caller makes to that
            // array show up in what GetColor returns.
            _colors[colorType] = colors;
        }
        /// <summary>
        /// 获得颜色
        /// </summary>
        /// <param name="colorType">文字颜色类型</param>
        /// <param name="colors">列表颜色</param>
        public static bool GetColor(WordCloudColorType colorType, out Color32[] colors)
        {
            Init();
            // For a type with no entry this returns false, and colors is null.
            return _colors.TryGetValue(colorType, out colors);
        }
        /// <summary>
        /// 初始化
        /// </summary>
        public static void Init()
        {
            if (!_isInit)
            {
                // The flag is set before filling and any second call does nothing, so the defaults
                // never overwrite palettes added by SetColor.
                _isInit = true;
                // Each default palette holds eight opaque colours.
                _colors[WordCloudColorType.Standard] = new Color32[] {
                    new Color32(255, 83, 119, 255),
                    new Color32(255, 152, 0, 255),
                    new Color32(255, 237, 37, 255),
                    new Color32(136, 229, 121, 255),
                    new Color32(0, 216, 183, 255),
                    new Color32(0, 174, 255, 255),
                    new Color32(59, 96, 255, 255),
                    new Color32(123, 72, 239, 255)};
                _colors[WordCloudColorType.SkyBlue] = new Color32[] {
                    new Color32(56, 140, 255, 255),
                    new Color32(149, 107, 255, 255),
                    new Color32(0, 228, 255, 255),
                    new Color32(61, 166, 255, 255),
                    new Color32(56, 108, 255, 255),
                    new Color32(61, 166, 255, 255),
                    new Color32(20, 206, 246, 255),
                    new Color32(87, 228, 199, 255) };
                _colors[WordCloudColorType.Orange] = new Color32[] {
                    new Color32(255, 116, 68, 255),
                    new Color32(255, 192, 0, 255),
                    new Color32(255, 86, 74, 255),
                    new Color32(255, 128, 84, 255),
                    new Color32(255, 229, 105, 255),
                    new Color32(255, 238, 121, 255),
                    new Color32(255, 215, 0, 255),
                    new Color32(255, 69, 0, 255) };
            }
        }
    }
}
