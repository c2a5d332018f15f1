/*
 * Holds the settings of one word cloud as BaseData: its texts, layout type, keyword colour mode,
 * repeat flag, background alpha, play order, sphere radius, font name and loop time.
 */
using System.Collections.Generic;
using UnityEngine;
using PriviZo.DataProvider.BaseData;
using PriviZo.FlyingText3D;

namespace PriviZo.WordCloud
{
    public class ItemDataWordCloud : BaseData
    {
        
        public List<WordCloudText> Texts;
        /// <summary>  
        /// 类型（0：自定义特殊字体；1：自定义自然形态）  
        /// </summary>  
        public WordCloudType Type;
        /// <summary>  
        /// 颜色类型（1：关键字随文本颜色一致，2：关键字特殊化）  
        /// </summary>  
        public WordCloudColorType ColorType;

        /// <summary>  
        /// 重复（0:否，1:是）  
        /// </summary>  
        public bool Repeat;

        /// <summary>  
        /// 只有自然形态类型（type=1）才会有  
        /// 背景透明度  
        /// </summary>  
        public float BGAlpha ;

        /// <summary>  
        /// 播放类型（0：顺序播放，1：随机播放，2：无限轮播）  
        /// </summary>  
        public WordCloudPlayType PlayType;


        /// <summary>  
        /// 文字球体半径  
        /// </summary>  
        public float Radius;

        /// <summary>  
        /// 使用具体的字体名字  
        /// </summary>  
        public string FontName;

        public float LoopTime;

        /// <summary>
        /// Defaults give an empty Texts list, the font currently set in Text3DSetting.FontName and
        /// a LoopTime of 10; other fields keep their type defaults.
        /// </summary>
        public ItemDataWordCloud()
        {
            Texts=new List<WordCloudText>();
            FontName = Text3DSetting.FontName;
            LoopTime = 10;
        }
    }
}
