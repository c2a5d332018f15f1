/*
 * Declares one boolean query, IsClickTarget, for implementing types to answer.
 */
namespace RenleNix.UISystem
{
    public interface IClickTarget
    {
        bool IsClickTarget();
    }
}
