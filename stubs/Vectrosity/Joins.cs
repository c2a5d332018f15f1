// Stands in for Vectrosity's Vectrosity.Joins: how the segments of a line meet.
namespace Vectrosity
{
    public enum Joins
    {
        Fill,
        Weld,
        None
    }
}
