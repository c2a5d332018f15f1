/*
 * Contract for a right container that appends, shows or removes dialogs.
 */
namespace EltaTix
{
    internal interface IRightContainer
    {
        void AppendInRightContainer(DlgBase dlg);
        void ShowInRightContainer(DlgBase dlg);
        void RemoveFromRightContainer(DlgBase dlg);
    }
}
