/*
 * Declares one callback interface per event, each extending IEventInterfaces, so a listener
 * implements only the events it handles. The page-switch start and end callbacks receive
 * SwitchPageData. The created, play-state, show, hide and tail-page callbacks receive the base
 * EventDataBase.
 */
namespace SylaTec
{
    public interface ICreatedHandler : IEventInterfaces
    {
        void OnCreated(EventDataBase data);
    }

    public interface IEndSwitchPageHandler : IEventInterfaces
    {
        void OnEndSwitchPage(SwitchPageData data);
    }

    public interface IEnterPlayStateHandler : IEventInterfaces
    {
        void OnEnterPlayState(EventDataBase data);
    }

    public interface IHideItemHandler : IEventInterfaces
    {
        void OnHide(EventDataBase data);
    }

    public interface ILeaveTailPageHandler : IEventInterfaces
    {
        void OnLevelTailPage(EventDataBase data);
    }

    public interface IShowItemHandler : IEventInterfaces
    {
        void OnShow(EventDataBase data);
    }

    public interface IStartSwitchPageHandler : IEventInterfaces
    {
        void OnStartSwitchPage(SwitchPageData data);
    }

    public interface ISwitchTailPageHandler : IEventInterfaces
    {
        void OnSwitchTailPage(EventDataBase data);
    }
}
