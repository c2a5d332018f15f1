/*
 * Contract for objects told when they gain or lose focus.
 */
namespace EltaTix
{
    public interface IFocusable
    {
        void GotFocus();
        void LostFocus();
    }
}
