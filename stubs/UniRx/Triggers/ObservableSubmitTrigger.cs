// Stands in for UniRx's UniRx.Triggers.ObservableSubmitTrigger: a component that tells its subscribers each Submit
// event the EventSystem sends to its GameObject.
using System;
using UnityEngine;
using UnityEngine.EventSystems;

namespace UniRx.Triggers
{
    [DisallowMultipleComponent]
    public class ObservableSubmitTrigger : MonoBehaviour, IEventSystemHandler, ISubmitHandler
    {
        readonly Subject<BaseEventData> onSubmit = new Subject<BaseEventData>();

        void ISubmitHandler.OnSubmit(BaseEventData eventData)
        {
            onSubmit.OnNext(eventData);
        }

        public IObservable<BaseEventData> OnSubmitAsObservable()
        {
            return onSubmit;
        }

        void OnDestroy()
        {
            onSubmit.OnCompleted();
        }
    }
}
