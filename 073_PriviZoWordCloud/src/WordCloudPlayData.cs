namespace PriviZo.WordCloud
{
    /// <summary>
    /// 播放数据
    /// </summary>
    public class WordCloudPlayData
    {
        /// <summary>
        /// 旋转时间
        /// </summary>
        public float time;
    }
}
