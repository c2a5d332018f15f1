/*
 * Holds the saved settings for an audio item as public fields: title, play options, volume,
 * auto-hide timer, an optional cut section and an icon path. The IItemAudioData properties read
 * and write these fields directly. The constructor gives a new item zero position and rotation,
 * unit scale and a 90 by 90 size. The transform properties use new to re-expose BaseData's members
 * and forward to base; the adapt overrides only call BaseData's versions.
 */
using UnityEngine;
using PriviZo.DataProvider.BaseData;


namespace PriviZo.MediaComponent
{
    #region 音频数据类
    public class ItemDataAudio : BaseData, IItemAudioData
    {
        public string fileTitle = string.Empty;   //音频文件显示的名称
        public bool isCrossPPTPlay;//是否跨PPT播放
        public bool isHideWhenPlay; //播放过程中是否隐藏
        public bool isLoop;       //是否循环播放
        public AudioStartType startType = AudioStartType.click;    //启动方式
        public float volume = 1f;//音量

        public float controlTimer = 0;	//几秒隐藏

        /// <summary>
        /// AudioPlayerView reads startLocation and audioDuration to find the section end, and
        /// endLocation is not read there. These are plain fields, so nothing here keeps
        /// audioDuration equal to endLocation minus startLocation.
        /// </summary>
        public bool bCutAudio = false; /**< 是否分段 */
        public float startLocation = 0.0f;/**< 从多少秒开始 */
        public float endLocation = 0.0f;  /**< 播放到多少秒结束 */
        public float audioDuration = 0.0f;  /**< 音频持续时间（终止时间 - 开始时间）*/

        public string iconPath;
        public ItemDataAudio()
        {
            LocalPosition = Vector3.zero;
            LocalRotation = Vector3.zero;
            LocalScale = Vector3.one;
            Width = 90;
            Height = 90;
        }


        #region IItemAudioData 成员

        /// <summary>
        /// Declared with new, so a call made through a BaseData reference goes to the base member
        /// directly; both paths reach the same stored value.
        /// </summary>
        public new Vector3 LocalPosition
        {
            get
            {
                return base.LocalPosition;
            }
            set
            {
                base.LocalPosition = value;
            }
        }

        public new Vector3 LocalRotation
        {
            get
            {
                return base.LocalRotation;
            }
            set
            {
                base.LocalRotation = value;
            }

        }
        //本地scale
        public new Vector3 LocalScale
        {
            get
            {
                return base.LocalScale;
            }
            set
            {
                base.LocalScale = value;
            }
        }


        public bool IsCrossPPTPlay
        {
            get
            {
                return isCrossPPTPlay;
            }
            set
            {
                isCrossPPTPlay = value;
            }
        }

        public bool IsHideWhenPlay
        {
            get
            {
                return isHideWhenPlay;
            }
            set
            {
                isHideWhenPlay = value;
            }
        }

        public bool IsLoop
        {
            get
            {
                return isLoop;
            }
            set
            {
                isLoop = value;
            }
        }


        public AudioStartType StartType
        {
            get
            {
                return startType;
            }
            set
            {
                startType = value;
            }
        }

        public float Volume
        {
            get
            {
                return volume;
            }
            set
            {
                volume = value;
            }
        }

        public float ControlTimer
        {
            get
            {
                return controlTimer;
            }
            set
            {
                controlTimer = value;
            }
        }

        public string FileTitle
        {
            get
            {
                return fileTitle;
            }
            set
            {
                fileTitle = value;
            }
        }

        /// <summary>
        /// PPT5.5SP1适配变更
        /// </summary>
        public override void BackwardAdapt()
        {
            base.BackwardAdapt();
        }

        /// <summary>
        /// PPT5.5SP1适配变更
        /// </summary>
        public override void ForwardAdapt()
        {
            base.ForwardAdapt();
        }
        #endregion
    }
    #endregion
}
