using PriviZo.DataProvider.DataConvert;

namespace EffectBackGround
{
    /// <summary>
    /// 特效背景动效类型
    /// </summary>
    [DataStructAttribute]
    public enum BackAnimStyleEnum
    {
        None = 0,       // 无动效
        StaticBack = 1, // 静态背景
        DynamicBack = 2,    // 动态背景
        ParticlesBack = 3,  // 粒子背景
    }

    /// <summary>
    /// 特效类型
    /// </summary>
    [DataStructAttribute]
    public enum EffectBackTypeEnum
    {
        // 无
        None = 0,

        // 静态
        StaticType1 = 100,
        /// <summary>
        /// 居中-内部无发光、圆形背景样式-融合流光
        /// </summary>
        StaticType2 = 101,
        /// <summary>
        /// Static types start at 100 while dynamic types use 1 to 6. This keeps the two groups from
        /// sharing a value within one enum.
        /// </summary>
        StaticType3 = 102,
        StaticType4 = 103,
        StaticType5 = 104,
        StaticType6 = 105,
        StaticType7 = 106,
        StaticType8 = 107,
        StaticType9 = 108,

        // 动态
        Fujimans = 1,
        DotFlow = 2,
        ChineseStyle= 3,
        SloshingFire= 4,
        DotFlow2 = 5,
        Fire= 6,

        // The editor's (071) names: the two particle backgrounds whose density its slider sets,
        // and the type a text cut out by dragging is laid out tight for.
        Particles_Handwriting = 7,
        Dynamic_Particle = 8,
        EffectError = -1,
    }

    /// <summary>
    /// 展示类型
    /// </summary>
    public enum AbShowType
    {
        /// <summary>
        /// Zero is the default value, so an unset field reads as None.
        /// </summary>
        None = 0,
        ImgShow = 1,   // 图片展示
        ThreeDModel=2   // 3D 模型展示
    }

}
