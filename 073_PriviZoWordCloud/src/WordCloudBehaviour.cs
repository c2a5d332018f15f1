using UnityEngine;

namespace PriviZo.WordCloud
{
    /// <summary>
    /// 文字云行为
    /// </summary>
    public abstract class WordCloudBehaviour : MonoBehaviour
    {
        /// <summary>
        /// 文字云类型
        /// </summary>
        public virtual WordCloudType wordCloudType
        {
            get
            {
                // Subclasses override this to report their own layout type.
                return WordCloudType.Unknow;
            }
        }
        /// <summary>
        /// 文字云
        /// </summary>
        protected WordCloud wordCloud = null;
        /// <summary>
        /// 生成文字云
        /// </summary>
        /// <param name="wordCloud">文字云</param>
        public virtual void ShowWordCloud(WordCloud wordCloud)
        {
            // Subclasses that override this should call the base so Play and RefreshTransform can
            // read the stored cloud.
            this.wordCloud = wordCloud;
        }
        /// <summary>
        /// 刷新位置
        /// </summary>
        public virtual void RefreshTransform()
        {

        }
        /// <summary>
        /// 播放
        /// </summary>
        /// <param name="playData">播放信息</param>
        public abstract void Play(WordCloudPlayData playData);
        /// <summary>
        /// 停止
        /// </summary>
        public abstract void Stop();
        /// <summary>
        /// 暂停
        /// </summary>
        public abstract void Pause();
        /// <summary>
        /// 继续
        /// </summary>
        public abstract void GoOn();
        /// <summary>
        /// 删除文字云
        /// </summary>
        public abstract void DestroyWordCloud();
        /// <summary>
        /// 是否正在播放
        /// </summary>
        public abstract bool IsPlaying();
        /// <summary>
        /// 停止了
        /// </summary>
        public abstract bool IsStop();
        /// <summary>
        /// 暂停了
        /// </summary>
        public abstract bool IsPause();
    }
}
