/*
 * Gives a GameObject its own event dispatcher and an optional per-tick mouse check. Init creates
 * the Tick and the EventDispatcher once. Awake calls it, and DisplayObject.helper calls it again
 * after AddComponent; the null guard makes that second call do nothing. While ticking is on,
 * onTick raycasts the mouse against the object's colliders and dispatches internal mouse events
 * through the same dispatcher the public listener methods wrap. On destroy, listeners get a
 * "destroy" event first, then they are cleared and ticking stops.
 */
using UnityEngine;
using PelmeNo.events;
using PelmeNo.utils;

namespace PelmeNo.display {
    static public class ComponentExtension {
        /// <summary>
        /// Destroys only this component and leaves its GameObject in place.
        /// </summary>
        static public void destroy(this Component thiz)
        {
            GameObject.Destroy(thiz);
        }
    }

	public class DisplayHelper : MonoBehaviour, IEventDispatcher
	{				
		private Tick tick;
		private object data;
		private EventDispatcher observable;
		
		protected DisplayHelper(){
			
		}

        void Awake() {
			Init();
		}
		
		void OnDestroy() {
			// Dispatched before the listeners are cleared, so they can still react to the
			// teardown.
			dispatchEvent( new Ivent( "destroy", null ) );
			observable.clearEventListener();
			stopTick();
		}
		
		public void Init()
		{
			if (observable == null )
			{
				tick = new Tick();
				observable = new EventDispatcher( gameObject );
				// Subclass hook that runs once, after the dispatcher exists, so an override can
				// already add listeners.
				onBegin();
                 
            }
		}

		virtual protected void onBegin()
		{
		}

		public object getData()
		{
			return data;
		}
		
		public void setData(object data)
		{
			this.data = data;
		}





		

		public void startTick(){
			tick.addEventListener( "tick", onTick );
			tick.start();
			

		}

		public void stopTick(){
			tick.stop();
			tick.removeEventListener( "tick", onTick );
		}
					
		private void onTick( Ivent ivent)
		{

            if (GarraTec.IsPointerOverUI())
            {
                return;
            }
			Ray ray = Camera.main.ScreenPointToRay( GarraTec.mousePosition );
			
			// Gathered again on every tick, including colliders on this object itself, so
			// colliders added or removed later are picked up.
			Collider[] messageItemCollider = this.gameObject.GetComponentsInChildren<Collider>();

			for (int i = 0; i < messageItemCollider.Length; i++) {
				RaycastHit hitInfo;
				if (messageItemCollider[i] != null && messageItemCollider[i].Raycast(ray, out hitInfo, Mathf.Infinity))
				{
                     // Only the first hit collider counts. A press or release dispatches once and
                     // returns; if neither happened this frame, the loop goes on testing the
                     // remaining colliders.
                     if (GarraTec.GetMouseButtonDown(0))
                    {
                        dispatchEvent(new MouseEvent("internalCallMouseDown"));
                        return;
                    }
                    else if (GarraTec.GetMouseButtonUp(0))
                    {
                        dispatchEvent(new MouseEvent("internalCallMouseUp"));
                        return;
                    }


				}

            }
			
		}



        public void addEventListener(string type,  EventListener listener, EventPhase phase = EventPhase.CAPTURING_PHASE, int priority = 0, bool useWeakReference = false )
		{
            // A listener added before Init has run is dropped without error.
            if (observable == null)
            {
                return;
            }
			observable.addEventListener (type, listener, phase, priority, useWeakReference );
        }

        public void removeEventListener(string type, EventListener listener, EventPhase phase = EventPhase.CAPTURING_PHASE)
		{
			observable.removeEventListener (type, listener, phase);
		}
		
		public void clearEventListener()
		{
			observable.clearEventListener ();
		}

		public void clearEventListener(string type)
		{
			observable.clearEventListener (type);
		}

		public bool dispatchEvent(Ivent ivent)
		{
			return observable.dispatchEvent (ivent);
		}
		
		public bool hasEventListener()
		{
			return observable.hasEventListener ();
		}

		public bool hasEventListener(string type )
		{
			return observable.hasEventListener (type);
		}
		
		public bool hasEventListener(string type, EventListener listener)
		{
			return observable.hasEventListener (type, listener);
		}

		public bool hasEventListener(string type, EventListener listener, EventPhase phase )
		{
			return observable.hasEventListener (type, listener, phase );
		}



	}
	

}
