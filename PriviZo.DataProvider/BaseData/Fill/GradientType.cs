// The project's own kinds of gradient fill.
namespace PriviZo.DataProvider.BaseData.Fill
{
    public enum GradientType
    {
        GT_Linear,
        GT_Circle,
        GT_Roll,
        GT_Spread,
        GT_Shade,
        GT_Title,
    }
}
