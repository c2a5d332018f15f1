// Stands in for UniRx's UniRx.Triggers.ObservableTriggerExtensions: event observables of a UI component, through
// a trigger component added to its GameObject.
using System;
using UnityEngine.EventSystems;

namespace UniRx.Triggers
{
    public static class ObservableTriggerExtensions
    {
        public static IObservable<BaseEventData> OnSubmitAsObservable(this UIBehaviour component)
        {
            if (component == null || component.gameObject == null)
            {
                return Observable.Empty<BaseEventData>();
            }
            ObservableSubmitTrigger trigger = component.GetComponent<ObservableSubmitTrigger>();
            if (trigger == null)
            {
                trigger = component.gameObject.AddComponent<ObservableSubmitTrigger>();
            }
            return trigger.OnSubmitAsObservable();
        }
    }
}
