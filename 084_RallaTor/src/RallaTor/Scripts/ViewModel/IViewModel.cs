/*
 * View model contract with separate Initialize and BindingViewModel steps.
 */
namespace RallaTor.Scripts.ViewModel
{
    public interface IViewModel
    {
        void Initialize();
        void BindingViewModel();
    }
}
