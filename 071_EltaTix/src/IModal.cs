/*
 * Contract for registering and unregistering an object as modal.
 */
namespace EltaTix
{
    internal interface IModal
    {
        void RegisterModal();
        void UnregisterModal();
    }
}
