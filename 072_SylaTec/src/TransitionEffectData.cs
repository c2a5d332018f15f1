/*
 * Plain data containers for transition effects with no behavior of their own. TransitionEffectData
 * groups a list of TransitionData records with an EffectData, whose two dictionaries hold
 * radial-blur and 2D-fade settings keyed by string. Every string field starts empty and every
 * collection starts allocated, so a fresh object gives readers empty values rather than null.
 */
using System.Collections.Generic;
using UnityEngine;
using PriviZo.TransitionEffect;

namespace SylaTec
{
    public class TransitionEffectData
    {
        public List<TransitionData> TransitionDatas = new List<TransitionData>();
        public EffectData EffectDatas = new EffectData();
    }

    public class EffectData
    {
        public Dictionary<string, CustomRadialBlurEffect.CustomRadialBlurEffectData> RadialBlurEffectDatas = new Dictionary<string, CustomRadialBlurEffect.CustomRadialBlurEffectData>();
        public Dictionary<string, CustomTwoDFadeEffect.CustomTwoDFadeEffectData> TwoDFadeEffectDatas = new Dictionary<string, CustomTwoDFadeEffect.CustomTwoDFadeEffectData>();
    }
    /// <summary>
    /// 主题的所有数据
    /// </summary>
    public class TransitionData
    {
        public string EffectDataKey = string.Empty;
        public int EffectID = 0;
        /// <summary>
        /// 包含正退的效果
        /// </summary>
        public string ThumbImagePath = string.Empty;
        public string PicImage = string.Empty;              //实际转场资源中的图标
        public string ThemeText = string.Empty;
        public List<string> Tags = new List<string>();
        /// <summary>
        /// 用于特效逻辑分类
        /// </summary>
        public string ThemeType = string.Empty;
        /// <summary>
        /// 用于资源分类
        /// </summary>
        public int EffectType = 0;
        /// <summary>
        /// 主题的默认播放时长
        /// </summary>
        public float Duration = 0.6f;
        /// <summary>
        /// Untyped and null at first; readers must cast it to whatever type was stored.
        /// </summary>
        public object Data = null;
        /// <summary>
        /// 转场正向所需要的资源
        /// </summary>
        public string ForwardMediaPath = string.Empty;
        /// <summary>
        /// 转场反向所需要的资源
        /// </summary>
        public string ReverseMediaPath = string.Empty;
        /// <summary>
        /// 转场正向所需要的动画资源
        /// </summary>
        public string ContentAnimationInForward = string.Empty;      //转场正向入画动画
        public string ContentAnimationOutForward = string.Empty;   //转场正向出画动画
        /// <summary>
        /// 转场反向所需要的动画资源
        /// </summary>
        public string ContentAnimationInReverse = string.Empty;   //转场反向入画动画
        public string ContentAnimationOutReverse = string.Empty;  //转场反向出画动画

        // 转场使用ShaderFX的XML文件
        public string XmlPath1 = string.Empty;
        public string XmlPath2 = string.Empty;
        public string XmlPath3 = string.Empty;
        public string XmlPath4 = string.Empty;

        /// <summary>
        /// Has no initializer, so it is 0 until set.
        /// </summary>
        public int ShowIndex;//数据中配置的显示位置

        public bool IsDefault = false;//是否是默认的特效（播放后回调，编辑时显示高亮框)

        /// <summary>
        /// true 代表数据下载成功显示在界面上
        /// </summary>
        public bool isNew = false;
    }
}
