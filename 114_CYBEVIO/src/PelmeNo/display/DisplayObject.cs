/*
 * Extension methods that give any GameObject a display-list style API over Unity's Transform
 * hierarchy, plus event, collider, position, scale and bounds helpers. Event calls go to a
 * DisplayHelper component. Adding a listener creates that component on demand through helper,
 * while removing, dispatching and querying only look it up, and return false or do nothing when it
 * is absent. Child operations map to sibling indexes, and addChild refuses any move that would
 * make an object its own ancestor. Bounds helpers take the eight corners of each renderer's world
 * box from getBounds and fit a box around them in world or local space.
 */
using UnityEngine;
using System.Collections.Generic;
using PelmeNo.events;

namespace PelmeNo.display
{



    public static class DisplayObject
	{
		//==========IEventDispatcher
        public static void addEventListener(this GameObject thiz, string type, EventListener listener, EventPhase phase = EventPhase.CAPTURING_PHASE, int priority = 0, bool useWeakReference = false ){

			// Creates and initialises a DisplayHelper when the object has none, so the first
			// listener sets up event handling.
			helper (thiz).addEventListener (type, listener, phase, priority, useWeakReference );
		}
		
		public static void removeEventListener(this GameObject thiz, string type, EventListener listener, EventPhase phase = EventPhase.CAPTURING_PHASE )
		{
			// Looked up with present false, so removing a listener never adds a component.
			DisplayHelper helper_tmp = helper (thiz, false);	
			if (helper_tmp)
			{
				helper_tmp.removeEventListener (type, listener, phase);
			}
		}
		
		public static bool dispatchEvent(this GameObject thiz, Ivent ivent)
		{
			DisplayHelper helper_tmp = helper (thiz, false);
			// Unity's bool conversion treats a missing or destroyed helper as false, so the result
			// is false rather than an exception.
			return (helper_tmp && helper_tmp.dispatchEvent (ivent));
		}

		public static bool hasEventListener(this GameObject thiz)
		{
			DisplayHelper helper_tmp = helper (thiz, false);
			return (helper_tmp && helper_tmp.hasEventListener ());
		}

        public static bool hasEventListener(this GameObject thiz, string type )
		{
			DisplayHelper helper_tmp = helper (thiz, false);
			return (helper_tmp && helper_tmp.hasEventListener (type));
		}
		
		public static bool hasEventListener(this GameObject thiz, string type, EventListener listener)
		{
			DisplayHelper helper_tmp = helper (thiz, false);
			return (helper_tmp && helper_tmp.hasEventListener (type, listener));
		}
		
		public static bool hasEventListener(this GameObject thiz, string type, EventListener listener, EventPhase phase )
		{
			DisplayHelper helper_tmp = helper (thiz, false);
			return (helper_tmp && helper_tmp.hasEventListener ( type, listener, phase));
		}
		
		//==========DisplayObjectContainer
		public static GameObject getParent( this GameObject thiz)
		{
			if(thiz.transform.parent ) return thiz.transform.parent.gameObject;
			return null;
		}

        public static void setParent(this GameObject thiz, GameObject parent )
		{
			// A null parent detaches the object to the scene root. Any other parent goes through
			// addChild and its checks, so the call may leave the hierarchy unchanged.
			if(parent == null ){
				thiz.transform.SetParent( null  );
				return;
			}
			parent.addChild (thiz);
		}
		public static bool contains(this GameObject thiz, GameObject child)
		{
			// IsChildOf is also true when child is thiz itself or any deeper descendant, not only
			// a direct child.
			return child.transform.IsChildOf( thiz.transform );
		}
		
		public static int getNumChildren(this GameObject thiz)
		{
			return thiz.transform.childCount;
		}
		
		public static GameObject getChildAt(this GameObject thiz, int index)
		{
			int length = getNumChildren (thiz);
			// The index must lie in 0..childCount-1; any other value returns null instead of
			// reaching GetChild.
			if (index > -1 && index < length && thiz.transform.GetChild (index))
			{
				return thiz.transform.GetChild (index).gameObject;
			}
			return null;
		}

		public static GameObject getChildByName(this GameObject thiz, string name)
		{
			int length = getNumChildren (thiz);
			// Checks direct children only and returns the first whose name matches exactly.
			for (int i = 0; i < length; i++) {
				
				if(getChildAt (thiz, i).name == name){
					return getChildAt (thiz, i);
				}
			}
			return null;
		}

		public static GameObject getGrandchildByName(this GameObject thiz, string name)
		{
			// Transform.Find takes a direct child's name or a slash-separated path such as
			// "body/arm", which is how deeper objects are reached.
			Transform result = thiz.transform.Find( name );
			if(result) {
				return result.gameObject;
			}
			return null;
		}

		public static int getChildIndex(this GameObject thiz, GameObject child)
		{
			// contains also accepts deeper descendants and thiz itself; those are not found by the
			// direct-child loop and still give -1.
			if ( !contains (thiz, child ) )
			{
				return -1;
			}
			int length = getNumChildren ( thiz  );
			for (int i = 0; i < length; i++)
			{
				if (getChildAt (thiz, i) == child)
				{
					return i;
				}
			}
			return -1;
		}
		
		public static void setChildIndex(this GameObject thiz, GameObject child, int index)
		{
			// Out-of-range indexes are ignored, not clamped.
			if ( contains( thiz, child ) && index > -1 && index < getNumChildren (thiz))
			{
				child.transform.SetSiblingIndex( index);
			}
		}
		
		public static void swapChildren(this GameObject thiz, GameObject child1, GameObject child2)
		{
			int index1 = getChildIndex ( thiz, child1 );
			int index2 = getChildIndex ( thiz, child2 );
			// Both objects must be direct children, otherwise nothing moves.
			if (index1 > -1 && index2 > -1)
			{
				swapChildrenAt (thiz, index1, index2);
			}
		}
		
		public static void swapChildrenAt(this GameObject thiz, int index1, int index2 ) {

			int length = getNumChildren (thiz);
			// Equal indexes are excluded because the second move below would then shift a
			// different child.
			if (index1 > -1 && index1 < length && index2 > -1 && index2 < length && index1 != index2 ) {
				int min = index1 < index2 ? index1 : index2 ; 
				int max = index1 < index2 ? index2 : index1;
                // Example with children P,Q,R,S and indexes 1 and 3: S moves to 1, giving P,S,Q,R.
                // Q has shifted to min+1 = 2 and moves to 3, giving P,S,R,Q, so only the two
                // targets trade places.
                getChildAt (thiz, max).transform.SetSiblingIndex (min);
				getChildAt (thiz, min + 1).transform.SetSiblingIndex (max);
			}
		}
		
		
		public static GameObject addChild(this GameObject thiz, GameObject child)
		{
			
			// Returns null when child is already thiz or anywhere beneath it, so an existing
			// descendant is not lifted to a direct child.
			if ( !contains (thiz, child) )
			{
				Transform parent = thiz.transform;
				// Walks from thiz up to the root. If child lies on that path, parenting would form
				// a loop, so the call refuses.
				while(parent ) {
					if (parent == child.transform )
					{
						return null;
					}
					parent = parent.parent ;
				}

                // One-argument SetParent keeps the child's world position, so its local position,
                // rotation and scale change to make up for the new parent.
                child.transform.SetParent( thiz.transform ); 
				return child;
			}
			return null;
		}
		
		public static GameObject addChildAt(this GameObject thiz, GameObject child , int index )
		{
			int numCount = getNumChildren (thiz);

			// index may equal the child count taken before the add, which means append at the end.
			if (index > -1 && index <= numCount )
			{
				child = thiz.addChild (child);
				if (child)
				{
					// addChild leaves the new child last, so this moves it into place. When
					// addChild returns null (already contained, or it would form a loop), the
					// whole call returns null.
					child.transform.SetSiblingIndex ( index);
					return child;
				}
			}
			return null;
		}
		
		public static GameObject removeChild(this GameObject thiz, GameObject child)
		{
			

			// contains matches any depth, including thiz, and the match is detached from its own
			// parent to the scene root.
			if ( contains(thiz, child )	)
			{
				
				child.transform.SetParent( null );
				return child;
			}
			return null;
		}
		
		public static GameObject removeChildAt(this GameObject thiz, int index)
		{
			int length = getNumChildren (thiz);
			if (index > -1 && index < length)
			{
				GameObject child = getChildAt ( thiz, index);
				
				// Detached to the scene root while its world position is kept.
				child.transform.SetParent( null  );
				return child;
			}
			return null;
		}
		
		public static bool isAncestorOf(this GameObject thiz, GameObject grandchid)
		{

			// Starts at grandchid itself, so an object counts as its own ancestor.
			Transform parent = grandchid.transform;
			while(parent ) {
				if (parent == thiz.transform )
				{
					return true;
				}
				parent = parent.parent ;
			}
			
			return false;
		}
		//==========General
		public static void destroy(this GameObject thiz)
		{
            // Unity delays the destruction to the end of the current frame, so the object stays in
            // the hierarchy until then.
            Object.Destroy(thiz);
		}
	
		public static DisplayHelper helper(this GameObject thiz, bool present = true )
		{
			DisplayHelper helper = thiz.GetComponent<DisplayHelper> ();
			// With present true a missing helper is added and initialised. With false the result
			// may be null, which callers test through Unity's bool conversion.
			if ( present && helper == null) {
				helper = thiz.AddComponent<DisplayHelper> ();
				// AddComponent runs Awake, and so Init, only on an active object. This call covers
				// inactive objects and is harmless otherwise because of Init's null guard.
				helper.Init ();
			}
			return helper;
		}

        public static void addCollider ( this GameObject thiz ,  int level = 0)
        {
            // Level 0 gives every mesh in the hierarchy its own convex MeshCollider. Level 1 puts
            // one BoxCollider on thiz, fitted to the combined local bounds. Level 2 and any other
            // value add nothing.
            switch (level)
            {
                case 0:

                    MeshFilter[] meshFilters = thiz.GetComponentsInChildren<MeshFilter>();
                    foreach (MeshFilter meshFilter in meshFilters)
                    {
                        MeshCollider collider = meshFilter.gameObject.GetComponent<MeshCollider>();
                        // An existing MeshCollider is reused and reconfigured rather than
                        // duplicated.
                        collider = collider ? collider : meshFilter.gameObject.AddComponent<MeshCollider>();
                        collider.sharedMesh = meshFilter.mesh;
                        collider.convex = true;
                    }
                    break;

                case 1:

                  
                    // Local bounds are needed because a BoxCollider's center and size are in the
                    // object's own space.
                    Bounds bounds = getLocalBounds( thiz );

                  
                    BoxCollider boxCollider = thiz.GetComponent<BoxCollider>();
                    boxCollider = boxCollider ? boxCollider : thiz.AddComponent<BoxCollider>();
                    boxCollider.center = bounds.center;
                    boxCollider.size = bounds.size;
                    break;

                case 2:
                    break;
            }
            

        }

        public static void setInternalEventEnable( this GameObject thiz ,  bool enable)
        {
            if (enable)
            {
                // helper() creates the component if needed. Starting the tick makes DisplayHelper
                // raycast the mouse each tick and dispatch its internal mouse events.
                thiz.helper(  ).startTick();
            }
            else
            {
                thiz.helper(  ).stopTick();
            }


        }

        
        
		//==========Transform
		public static float getX( this GameObject thiz)
        {
			// These accessors use local position, relative to the parent; setGlobalY is the one in
			// this block that works in world space.
			return thiz.transform.localPosition . x;
		}

        public static void setX( this GameObject thiz , float x)
        {
			// Vector3 is a struct, so changing one axis means rebuilding the whole localPosition
			// and assigning it back.
			thiz.transform.localPosition = new Vector3 (x , thiz.transform.localPosition.y , thiz.transform.localPosition.z );
		}

        public static float getY(  this GameObject thiz)
        {
			return thiz.transform.localPosition . y;
		}

        public static void setY( this GameObject thiz , float y)
        {
			thiz.transform.localPosition = new Vector3 ( thiz.transform.localPosition.x ,  y, thiz.transform.localPosition.z );
		}

        public static float getZ( this GameObject thiz)
        {
			return thiz.transform.localPosition . z;
		}

        public static void setZ(this GameObject thiz , float z)
        {
			thiz.transform.localPosition = new Vector3 (thiz.transform.localPosition.x , thiz.transform.localPosition.y , z );
		}

        public static void setPosition( this GameObject thiz , float x , float y , float z)
        {
			thiz.transform.localPosition = new Vector3 ( x ,  y, z );
		}

        public static void setGlobalY(this GameObject thiz, float y)
        {
            thiz.transform.position = new Vector3(thiz.transform.position.x, y, thiz.transform.position.z);

        }
        //==========Global
        public static float getGlobalFront(this GameObject thiz)
        {
            return 0.0f;
        }
        public static float getGlobalBack(this GameObject thiz)
        {
            return 0.0f;
        }
        public static float getGlobalLeft( this GameObject thiz)
        {
			return 0.0f;
		}
        public static float getGlobalRight(this GameObject thiz)
        {
			return 0.0f;
		}
        public static float getGlobalTop(this GameObject thiz)
        {
			Bounds bounds = getGlobalBounds ( thiz );
			// Top of the world bounds box; for example center y 1 and extent 0.5 give 1.5.
			return bounds.center.y + bounds.extents.y;
		}
        public static float getGlobalBootom(this GameObject thiz)
        {
			Bounds bounds = getGlobalBounds ( thiz );
			return bounds.center.y - bounds.extents.y;
        }


        public static void setGlobalBootom(this GameObject thiz, float y)
        {
           
            // Example: a bottom at 2 and a target of 5 give an offset of 3, so the pivot moves up
            // 3 and the child renderers that make up the bounds move with it.
            float  value = getGlobalBootom ( thiz );
			float offset = y - value ;
			
			Vector3 position = thiz.transform.position ;
			thiz.transform.position = new Vector3 (position.x , position.y + offset , position.z );
			
		}

        public static Vector3 getGlobalCenter(this GameObject thiz)
        {
			Bounds bounds = getGlobalBounds( thiz );
			return bounds.center;
		}

        public static void setGlobalCenter(this GameObject thiz, Vector3 center)
        {
			Vector3 position = thiz.transform.position;
			// The offset comes from the bounds center, not the pivot. Pivot (0,0,0), bounds center
			// (0,1,0) and target (4,1,0) move the pivot to (4,0,0).
			Vector3 offset = center - getGlobalCenter( thiz );
            thiz.transform.position = new Vector3(position.x + offset.x, position.y + offset.y, position.z + offset.z);
		}
		
		public static Vector3 globalToLocal(this GameObject thiz, Vector3 point)
		{
            // w = 1 makes the matrix apply translation as well as rotation and scale. The Vector4
            // result turns back into a Vector3 by dropping w.
            return thiz.transform.worldToLocalMatrix * new Vector4(point.x, point.y, point.z, 1.0f);
		}

        public static Vector3 localToGlobal(this GameObject thiz, Vector3 point)
        {
            return thiz.transform.localToWorldMatrix * new Vector4(point.x, point.y, point.z, 1.0f);
        }
        //==========Scale
        public static float getScaleX(this GameObject thiz)
        {

            // The scale accessors all work on local scale, relative to the parent.
            return thiz.transform.localScale.x;
		}

        public static void setScaleX(this GameObject thiz , float scaleX)
        {
			thiz.transform.localScale = new Vector3(scaleX , thiz.transform.localScale.y , thiz.transform.localScale.z );
		}
		
		public static float getScaleY(this GameObject thiz)
        {
			return thiz.transform.localScale.y;
		}

        public static void setScaleY(this GameObject thiz , float scaleY)
        {
			thiz.transform.localScale = new Vector3 (thiz.transform.localScale.x , scaleY , thiz.transform.localScale.z );
		}
		
		public static float getScaleZ(this GameObject thiz)
        {
			return thiz.transform.localScale.z;
		}

        public static void setScaleZ(this GameObject thiz , float scaleZ)
        {
			thiz.transform.localScale = new Vector3 (thiz.transform.localScale.x , thiz.transform.localScale.y , scaleZ );
		}

        public static void setScale(this GameObject thiz , float x, float y, float z)
        {
			thiz.transform.localScale = new Vector3 ( x , y, z );
		}
		//==========Bounds
		static public Bounds getGlobalBounds(this GameObject thiz )
		{
			// Eight world-space corners per renderer with non-zero extents, filled in by
			// getBounds.
			List< Vector4 > vertices = new List< Vector4 >();
			getBounds ( thiz , vertices );
			Vector4 center = Vector4.zero;
			foreach (Vector4 vertex in vertices) {
				center+= vertex;
			}
			// With no usable renderer, the result is a zero-size box at the object's world
			// position.
			if (vertices .Count > 0) {
				center/=vertices . Count;
			} else {
				center = thiz.transform.position ;
			}
			// Seeding the box at the corners' average keeps the seed inside their hull, so
			// Encapsulate grows it to exactly their extent. A seed at the origin would stretch the
			// box to include the origin.
			Bounds bound = new Bounds (center , Vector3.zero);
			foreach (Vector4 vertex in vertices) {
				bound . Encapsulate ( vertex);
			}

			
			return bound;
		}
        static public float getGlobalRadius(this GameObject thiz)
        {
            Bounds bounds = getGlobalBounds(thiz);
            // Half the box diagonal; extents (1,2,2) give 3.
            return Mathf.Sqrt(bounds.extents.x * bounds.extents.x + bounds.extents.y * bounds.extents.y + bounds.extents.z * bounds.extents.z);
        }
        static public Bounds getLocalBounds(this GameObject thiz)
        {
            List<Vector4> vertices = new List<Vector4>();
            getBounds(thiz, vertices);

            // The corners arrive in world space. This matrix moves them into thiz's own space, so
            // the box is aligned to thiz's local axes.
            Matrix4x4 martix = thiz.transform.worldToLocalMatrix;
            for (int i = 0; i < vertices.Count; i++)
            {
                vertices[i] = martix * vertices[i];
            }
            Vector4 center = Vector4.zero;
            foreach (Vector4 vertex in vertices)
            {
                center += vertex;
            }
            if (vertices.Count > 0)
            {
                center /= vertices.Count;
            }
            else
            {
                // With no renderer, the box has zero size at localPosition.
                center = thiz.transform.localPosition;
            }
            Bounds bound = new Bounds(center, Vector3.zero);
            foreach (Vector4 vertex in vertices)
            {
                bound.Encapsulate(vertex);
            }


            return bound;
        }

        static public float getLocalRadius(this GameObject thiz)
        {
            Bounds bounds = getLocalBounds(thiz);
            return Mathf.Sqrt(bounds.extents.x * bounds.extents.x + bounds.extents.y * bounds.extents.y + bounds.extents.z * bounds.extents.z);
        }

        static private void getBounds(this GameObject thiz, List<Vector4> vertices)
		{

            // Covers renderers on thiz and its active children; inactive ones are skipped by
            // default.
            Renderer[] renders = thiz.GetComponentsInChildren<Renderer>();

            foreach (Renderer render in renders )
            {

                Vector3 center = render.bounds.center;
                Vector3 extents = render.bounds.extents;
                // A renderer with zero extents adds no corners, so it does not pull the bounds
                // toward its position.
                if(extents == Vector3.zero ) {
                    continue;
                }
                // w = 1 so that the matrix multiply in getLocalBounds also translates these
                // points.
                vertices.Add(new Vector4(center.x - extents.x, center.y - extents.y, center.z - extents.z, 1));
                vertices.Add(new Vector4(center.x - extents.x, center.y - extents.y, center.z + extents.z, 1));
                vertices.Add(new Vector4(center.x - extents.x, center.y + extents.y, center.z - extents.z, 1));
                vertices.Add(new Vector4(center.x - extents.x, center.y + extents.y, center.z + extents.z, 1));

                vertices.Add(new Vector4(center.x + extents.x, center.y - extents.y, center.z - extents.z, 1));
                vertices.Add(new Vector4(center.x + extents.x, center.y - extents.y, center.z + extents.z, 1));
                vertices.Add(new Vector4(center.x + extents.x, center.y + extents.y, center.z - extents.z, 1));
                vertices.Add(new Vector4(center.x + extents.x, center.y + extents.y, center.z + extents.z, 1));
            }
			
			

		}





  
      

    }
}
