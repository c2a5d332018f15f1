/*
 * Turns pointer enter, exit and click on a UI object into UnityEvents that carry the item's id of
 * type T, so one listener can serve many items and tell them apart by id. Callers set the id
 * through SetData or the public field and subscribe to the three events. The EventSystem then
 * calls the handler methods.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

namespace EltaTix
{
    abstract class BtnItemBase<T> : UnityEngine.MonoBehaviour, IPointerEnterHandler, IPointerExitHandler,IPointerClickHandler
    {
        public T id;

        private TypeEvent _onClick = new TypeEvent();
        private TypeEvent _onEnter = new TypeEvent();
        private TypeEvent _onExit = new TypeEvent();

        internal TypeEvent onClickEvent
        {
            get { return _onClick; }
            set { _onClick = value; }
        }

        internal TypeEvent onEnterEvent
        {
            get { return _onEnter; }
            set { _onEnter = value; }
        }

        internal TypeEvent onExitEvent
        {
            get { return _onExit; }
            set { _onExit = value; }
        }

        public void SetData(T id)
        {
            this.id = id;
        }

        public void OnPointerClick(PointerEventData eventData)
        {
            onClickEvent.Invoke(id);
        }

        public void OnPointerEnter(PointerEventData eventData)
        {
            onEnterEvent.Invoke(id);
        }

        public void OnPointerExit(PointerEventData eventData)
        {
            onExitEvent.Invoke(id);
        }

        /// <summary>
        /// Concrete UnityEvent with a T argument. Each item creates its own three instances, and a
        /// setter replaces a whole event together with its listeners.
        /// </summary>
        public class TypeEvent : UnityEngine.Events.UnityEvent<T> { }
    }
}
