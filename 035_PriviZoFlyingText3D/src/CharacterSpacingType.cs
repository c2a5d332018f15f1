/*
 * Five spacing steps, from tightest at zero to loosest at four.
 */
using PriviZo.DataProvider.DataConvert;

namespace PriviZo.FlyingText3D
{
    [DataStruct]
    public enum CharacterSpacingType
    {
        VeryTight = 0,
        CloseTogether = 1,
        Rule = 2,
        Sparse = 3,
        VeryLoose = 4,
    }
}
