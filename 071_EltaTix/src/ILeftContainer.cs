/*
 * Contract for a left container that appends dialogs at a context index, shows or removes them.
 */
namespace EltaTix
{
    internal interface ILeftContainer
    {
        void AppendInLeftContainer(DlgBase dlg, int ContextIndex);
        void ShowInLeftContainer(DlgBase dlg);
        void RemoveFromLeftContainer(DlgBase dlg);
    }
}
