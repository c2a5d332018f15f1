/*
 * Three character kinds, plain, formula and emoji, numbered from zero.
 */
namespace PriviZo.FlyingText3D
{
    public enum CharType
    {
        Char = 0,
        Formula = 1,
        Emoji = 2,
    }
}
