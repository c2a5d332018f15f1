/*
 * Defines play-state events for Unity EventSystems dispatch. For each handler interface,
 * PlayStateEvents caches an ExecuteEvents.EventFunction that checks the BaseEventData type with
 * ValidateEventData and calls the matching handler method, and exposes it through a getter to pass
 * to ExecuteEvents. EventDataBase and SwitchPageData are the payloads those functions accept.
 */
using UnityEngine.EventSystems;
using ND3DPPTCommon;
using GalroRo;

namespace SylaTec
{
    // 发生事件的对象，触发的数据类型，事件函数类名

    /// <summary>
    /// 演播状态事件
    /// </summary>
    public class PlayStateEvents
    {
        /// <summary>
        /// ValidateEventData throws an ArgumentException when data is not the requested type, so
        /// each event must be raised with the payload class its function expects.
        /// </summary>
        static void Execute(IShowItemHandler handler, BaseEventData data)
        {
            handler.OnShow(ExecuteEvents.ValidateEventData<EventDataBase>(data));
        }

        static void Execute(IHideItemHandler handler, BaseEventData data)
        {
            handler.OnHide(ExecuteEvents.ValidateEventData<EventDataBase>(data));
        }

        /// <summary>
        /// Page-switch events require SwitchPageData; a plain EventDataBase fails the type check.
        /// </summary>
        static void Execute(IStartSwitchPageHandler handler, BaseEventData data)
        {
            handler.OnStartSwitchPage(ExecuteEvents.ValidateEventData<SwitchPageData>(data));
        }

        static void Execute(IEndSwitchPageHandler handler, BaseEventData data)
        {
            handler.OnEndSwitchPage(ExecuteEvents.ValidateEventData<SwitchPageData>(data));
        }

        static void Execute(IEnterPlayStateHandler handler, BaseEventData data)
        {
            handler.OnEnterPlayState(ExecuteEvents.ValidateEventData<EventDataBase>(data));
        }

        static void Execute(ICreatedHandler handler, BaseEventData data)
        {
            handler.OnCreated(ExecuteEvents.ValidateEventData<EventDataBase>(data));
        }

        static void Execute(ISwitchTailPageHandler handler, BaseEventData data)
        {
            handler.OnSwitchTailPage(ExecuteEvents.ValidateEventData<EventDataBase>(data));
        }

        /// <summary>
        /// The interface method is named OnLevelTailPage, and implementers must match that name.
        /// </summary>
        static void Execute(ILeaveTailPageHandler handler, BaseEventData data)
        {
            handler.OnLevelTailPage(ExecuteEvents.ValidateEventData<EventDataBase>(data));
        }

        /// <summary>
        /// Each field selects the Execute overload by its delegate's handler type; creating the
        /// delegates once avoids a new allocation on every dispatch.
        /// </summary>
        static readonly ExecuteEvents.EventFunction<IShowItemHandler> _showItemHandler = Execute;
        static readonly ExecuteEvents.EventFunction<IHideItemHandler> _hideItemHandler = Execute;
        static readonly ExecuteEvents.EventFunction<IStartSwitchPageHandler> _startSwitchPageItemHandler = Execute;
        static readonly ExecuteEvents.EventFunction<IEndSwitchPageHandler> _endSwitchPageItemHandler = Execute;
        static readonly ExecuteEvents.EventFunction<IEnterPlayStateHandler> _enterPlayStateHandler = Execute;
        static readonly ExecuteEvents.EventFunction<ICreatedHandler> _createdHandler = Execute;
        static readonly ExecuteEvents.EventFunction<ISwitchTailPageHandler> _switchTailPageHandler = Execute;
        static readonly ExecuteEvents.EventFunction<ILeaveTailPageHandler> _leaveTailPageHandler = Execute;
        /// <summary>
        /// Getter-only access keeps the shared delegates from being replaced.
        /// </summary>
        public static ExecuteEvents.EventFunction<IShowItemHandler> showItemHandler
        {
            get { return _showItemHandler; }
        }

        public static ExecuteEvents.EventFunction<IHideItemHandler> hideItemHandler
        {
            get { return _hideItemHandler; }
        }

        public static ExecuteEvents.EventFunction<IStartSwitchPageHandler> startSwitchPageItemHandler
        {
            get { return _startSwitchPageItemHandler; }
        }

        public static ExecuteEvents.EventFunction<IEndSwitchPageHandler> endSwitchPageItemHandler
        {
            get { return _endSwitchPageItemHandler; }
        }

        public static ExecuteEvents.EventFunction<IEnterPlayStateHandler> enterPlayStateHandler
        {
            get { return _enterPlayStateHandler; }
        }

        public static ExecuteEvents.EventFunction<ICreatedHandler> createdHandler
        {
            get { return _createdHandler; }
        }

        public static ExecuteEvents.EventFunction<ISwitchTailPageHandler> switchTailPageHandler
        {
            get { return _switchTailPageHandler; }
        }

        public static ExecuteEvents.EventFunction<ILeaveTailPageHandler> leaveTailPageHandler
        {
            get { return _leaveTailPageHandler; }
        }

    }

    public class EventDataBase : BaseEventData
    {
        /// <summary>
        /// Binds to whichever EventSystem is current when the payload is constructed.
        /// </summary>
        public EventDataBase() : base(EventSystem.current)
        {
        }
    }

    /// <summary>
    /// Payload for the start and end page-switch events.
    /// </summary>
    public class SwitchPageData:EventDataBase
    {
        public int switchFromPage;

        public int switchToPage;
    }
    
}
