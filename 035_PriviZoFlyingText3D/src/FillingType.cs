/*
 * Fill modes TrueColor, None, GradientColor and Texture, marked as DataStruct.
 */
using PriviZo.DataProvider.DataConvert;

namespace PriviZo.FlyingText3D
{
    [DataStruct]
    public enum FillingType
    {
        TrueColor = 0,
        None = 1,
        GradientColor = 2,
        Texture = 3,
    }
}
