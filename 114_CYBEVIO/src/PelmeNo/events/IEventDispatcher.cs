namespace PelmeNo.events
{
    /// <summary>
    /// Every listener receives the dispatched event object.
    /// </summary>
    public delegate void EventListener(Ivent ivent); 
    /// <summary>
    /// Phase numbers start at 1, so a default(EventPhase) of 0 matches no named phase.
    /// </summary>
    public enum EventPhase
    {
        /// <summary>
        /// 捕获阶段
        /// </summary>
        CAPTURING_PHASE=1,
        /// <summary>
        /// 目标阶段
        /// </summary>
        AT_TARGET = 2,
        /// <summary>
        /// 冒泡阶段
        /// </summary>
        BUBBLING_PHASE = 3
    }
    public interface IEventDispatcher
    {
        /// <summary>
        /// 添加事件监听
        /// </summary>
        /// <param name="type">事件类型</param>
        /// <param name="listener">事件监听器</param>
        /// <param name="phase"></param>
        /// <param name="priority"></param>
        /// <param name="useWeakReference"></param>
        void addEventListener(string type, EventListener listener, EventPhase phase = EventPhase.CAPTURING_PHASE,
            int priority = 0, bool useWeakReference = false); 

        /// <summary>
        /// 移除事件监听
        /// </summary>
        /// <param name="type">事件类型</param>
        /// <param name="listener">事件监听器</param>
        /// <param name="phase"></param>
        void removeEventListener(string type, EventListener listener, EventPhase phase = EventPhase.CAPTURING_PHASE); 

        /// <summary>
        /// 移除所有事件监听
        /// </summary>
        void clearEventListener();

        /// <summary>
        /// 移除指定类型的所有事件监听
        /// </summary>
        /// <param name="type"></param>
        void clearEventListener(string type);

        /// <summary>
        /// 发送事件
        /// </summary>
        /// <param name="ivent"></param>
        /// <returns>是否成功</returns>
        bool dispatchEvent(Ivent ivent); 

        /// <summary>
        /// 是否有事件监听
        /// </summary>
        /// <returns></returns>
        bool hasEventListener(); 

        /// <summary>
        /// 是否有指定类型的事件监听
        /// </summary>
        /// <param name="type"></param>
        /// <returns></returns>
        bool hasEventListener(string type); 

        /// <summary>
        /// 是否有指定类型了的指定事件监听
        /// </summary>
        /// <param name="type"></param>
        /// <param name="listener"></param>
        /// <returns></returns>
        bool hasEventListener(string type, EventListener listener);

        /// <summary>
        /// Matches only when the listener is registered for this type in this exact phase.
        /// </summary>
        bool hasEventListener(string type, EventListener listener, EventPhase phase); 
    }
}
