/*
 * Adds no members, so it behaves exactly like FocusItemText.
 */
namespace EltaTix
{
    class FocusChart3D : FocusItemText
    {
    }
}
