/*
 * Holds the file-level data of a presentation on top of BaseData: a scene theme id, a scene
 * background path, recent colors, page animations and a voice setting string. Clone starts from
 * the base copy and falls back to a new FileData with the base fields copied by hand when that
 * copy is not a FileData, then copies the file-level fields onto it.
 */
using System.Collections.Generic;
using UnityEngine;

using PriviZo.DataProvider.BaseData;

namespace PriviZo.PPTFile
{
    public class FileData : BaseData
    {
        //默认场景对应的 ID，默认场景不存储模板 ID
        public string sceneThemeId = string.Empty;

        //场景背景路径
        public string imageScenePath = string.Empty;

        //历史颜色
        public List<Color32> historyColors = new List<Color32>();


        //动画
        public List<PageAnimation> animationDatas = new List<PageAnimation>();

        //语音设置的json
        public string voiceSetting = string.Empty;

        /// <summary>
        /// 功能:后向兼容
        /// 日期:2019/5/24
        /// </summary>
        public override void ForwardAdapt()
        {
            base.ForwardAdapt();
        }

        /// <summary>
        /// 功能:前向兼容
        /// 日期:2019/5/24
        /// </summary>
        public override void BackwardAdapt()
        {
            base.BackwardAdapt();
        }


        /// <summary>
        /// 功能:clone data 函数
        /// 日期:2019/5/17
        /// </summary>
        /// <returns></returns>
        public override object Clone()
        {
            // The as-cast yields null when the base copy is null or not a FileData, which sends
            // control to the manual copy below.
            FileData newdata = base.Clone() as FileData;
            if (newdata == null)
            {
                newdata = new FileData();
                newdata.AbsolutePath = this.AbsolutePath;
                newdata.Width = this.Width;
                newdata.Height = this.Height;
                newdata.Id = this.Id;
                newdata.LocalPosition = this.LocalPosition;
                newdata.LocalRotation = this.LocalRotation;
                newdata.LocalScale = this.LocalScale;
                newdata.ResFile = this.ResFile;
            }
            newdata.sceneThemeId = sceneThemeId;
            newdata.imageScenePath = imageScenePath;
            // Only the list reference is assigned here, so the clone and this object refer to the
            // same animation list, unlike historyColors, whose entries are added one by one.
            newdata.animationDatas = animationDatas;
            // A null historyColors leaves the clone's own list as it is.
            if (historyColors != null)
            {
                for (int i = 0; i < historyColors.Count; i++)
                {
                    newdata.historyColors.Add(historyColors[i]);
                }
            }
            newdata.voiceSetting = voiceSetting;
            return newdata;
        }


    }
}
