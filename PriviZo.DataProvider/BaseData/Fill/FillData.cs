// The project's own base of the fill descriptions that a picture item saves (solid, gradient, texture, pattern, background).
namespace PriviZo.DataProvider.BaseData.Fill
{
    /// <summary>
    /// How a shape is filled; saved with its type name, so it is read back as the same kind.
    /// </summary>
    public abstract class FillData
    {
    }
}
