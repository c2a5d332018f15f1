namespace PriviZo.FlyingText3D
{
    /// <summary>
    /// 艺术字声光类型
    /// </summary>
    public enum WordArtGlyphType
    {
        // 艺术字所有的光影效果都是 Normal
        None = -1,
        // 一类声光字类型 光影是：又亮又大的球形核心，周围的核心越远光影越弱
        // 形状：球形
        Type1,
        // 二类声光字类型 光影是：又亮又厚的直线条
        // 形状：立体的直线条
        Type2,
        // 艺术字声光类型
        // 纯文字 选区选中的部分有光影效果
        Normal,
        // 三类声光字 （特指那种存在发光的球，比如星星，太阳）
        // 形状：球形
        Type3,
    }
}
