/*
 * Event-bus message for a request and answer about items hidden by horizontal adaptation:
 * RequestHideItem carries no data, and AnswerHideItem carries the list of item containers.
 */
using System.Collections.Generic;
using ND3DPPTEventBus;

namespace EltaTix.UI.ScreenAdapt
{
    public class GetAdaptItemEvent : BaseEvent
    {
        public static readonly BaseEventType RequestHideItem = new BaseEventType(EventOperationEnum.RequestHideItem);
        public static readonly BaseEventType AnswerHideItem = new BaseEventType(EventOperationEnum.AnswerHideItem);

        public List<HoriAdaptShortcutInsert.GameObjectContainer> GameObjects { get; private set; }

        public GetAdaptItemEvent(BaseEventType type) : base(type)
        {
        }

        public GetAdaptItemEvent(BaseEventType type, List<HoriAdaptShortcutInsert.GameObjectContainer> gameObjects) : base(type)
        {
            // The list is kept only for AnswerHideItem; for any other type GameObjects stays null.
            if (type == AnswerHideItem)
            {
                GameObjects = gameObjects;
            }
        }
    }
}
