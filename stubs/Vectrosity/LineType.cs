// Stands in for Vectrosity's Vectrosity.LineType: whether the points form one connected line or separate pairs.
namespace Vectrosity
{
    public enum LineType
    {
        Continuous,
        Discrete,
        Points
    }
}
