namespace ResTransfer
{
    /// <summary>文件格式</summary>
    public enum FileFormatType
    {
        /// <summary>没有</summary>
        NONE = 0,
        /// <summary>模型</summary>
        MESH,
        /// <summary>特效</summary>
        EFFECT,
        /// <summary>视频</summary>
        MOVIE,
        /// <summary>音频</summary>
        AUDIO,
        /// <summary>材质球</summary>
        MATERIAL,
        /// <summary>图片</summary>
        TEXTURE,
        /// <summary>图片格式的缩略图</summary>
        IMAGE,
        /// <summary>视频360</summary>
        MOVIE_360,
        /// <summary>贴图360</summary>
        TEXTURE_360,
        /// <summary>骨架</summary>
        SKELETAL,
        /// <summary>骨骼动画</summary>
        SKELETAL_ANIMATION,
        /// <summary>字体</summary>
        FONT,
        /// <summary>shader</summary>
        SHADER,
        /// <summary>动画clip文件</summary>
        ANIMATION,
        /// <summary>场景文件</summary>
        UnityScene,
        /// <summary>天空盒</summary>
        SkyBox,
        /// <summary>地形</summary>
        UnityTerrain,
        /// <summary>预设预置</summary>
        PREFAB,
        /// <summary>prefab文件所生成的配置文件</summary>
        CONFIG,
        /// <summary>PPT文件</summary>
        PPT,
        /// <summary>ttf文件</summary>
        TTF_FILE,
        /// <summary>bin文件</summary>
        BIN,

        /// <summary>结束添加枚举项请往这个前边添加</summary>
        END,
    }
}
