using System.Collections.Generic;
using PriviZo.DataProvider.DataConvert;
using UnityEngine;

/**视图播放类型*/
[DataStruct]
public enum PhotoWallShowType
{
    /// <summary>
    /// Values follow declaration order, so None is 0 and TypeTiled is 6, while PrimarySecondary is
    /// fixed at 20. Reordering members changes their numbers.
    /// </summary>
    None,
    /// <summary>
    /// 以自定义的方式排列（在编辑器进行排列）
    /// </summary>
    TypeExtend,
    /// <summary>
    /// 两张照片轮播，往复排序
    /// </summary>
    TypeOrder_2,
    /// <summary>
    /// 书翻页动机
    /// </summary>
    PWAnimTurnpage,
    /// <summary>
    /// 轮播，模式0
    /// </summary>
    TypeOrder_4,
    /// <summary>
    /// 环绕04
    /// </summary>
    TypeTiledNRotate,
    /// <summary>
    /// 环绕06
    /// </summary>
    TypeTiled,
    /// <summary>
    /// 主副图切换模式
    /// </summary>
    PrimarySecondary = 20,
}


/// <summary>
/// ClickPlay is 0, so a field that is never set reads as ClickPlay.
/// </summary>
[DataStruct]
public enum PhotoWallPlayMode
{
    ClickPlay,
    AutoPlay
}

/// <summary>
/// Unlike its neighbours, this enum has no DataStruct attribute.
/// </summary>
public enum PhotoItemParentType
{
    /// <summary>
    /// 动机栏
    /// </summary>
    order,
    /// <summary>
    /// 点击对比中的上面部分
    /// </summary>
    contrast,
    /// <summary>
    /// poster
    /// </summary>
    psType
}

/// <summary>
/// RealSize is 0 and is therefore the default.
/// </summary>
[DataStruct]
public enum ItemImageShowType
{
    RealSize,
    SelfAdaption
}

namespace _3DPPT_IMAGE
{
    /// <summary>
    /// 图片墙数据接口
    /// </summary>
    public interface IItemDataPhotoWall
    {
        /// <summary>
        /// 本地坐标
        /// </summary>
        Vector3 LocalPosition { get; set; }
        /// <summary>
        /// 此物体缩放
        /// </summary>
        Vector3 LocalScale { get; set; }
        /// <summary>
        /// 此物体旋转
        /// </summary>
        Vector3 LocalRotation { get; set; }
        /// <summary>
        /// 资源的绝对路径
        /// </summary>
        List<string> ImgPathList { get; set; }

        /// <summary>
        /// 视图类型
        /// </summary>
        PhotoWallShowType ShowType { get; set; }

        /// <summary>
        /// 播放方式
        /// </summary>
        PhotoWallPlayMode PlayMode { get; set; }

        /// <summary>
        /// 图片墙图片的显示模式
        /// </summary>
        ItemImageShowType ImageShowType { get; set; }
        
        /// <summary>
        /// 场景大小
        /// </summary>
        Vector2 ScreenSize { get; set; }
    }
}
