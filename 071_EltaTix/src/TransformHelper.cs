/*
 * Static helpers that place one UI rect over another by matching a pivot point in screen space,
 * add or remove a MonoBehaviour without duplicating it, and find a named child's component. The
 * three FindComponent overloads that take a callback go through the two-argument one and attach
 * the callback to a Button, Toggle or Dropdown.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using UnityEngine.Events;

namespace EltaTix {
	public static class TransformHelper {
		/// <summary>
		/// Finds the pivot point on the target's screen rectangle and gives the UI rect the same
		/// pivot, so its pivot lands there. For example, target corners (100,50) and (300,150) with
		/// pivot (0.5,1) give the point (200,150). Returns false and leaves the position unchanged
		/// if the conversion fails. The parent of uiRectTransform must have a RectTransform.
		/// </summary>
		public static bool MoveUIToTargetPos (Camera camera, RectTransform uiRectTransform, RectTransform targetRectTransform, Vector2 pivot, bool isRound = false) {
			if ( camera == null || uiRectTransform == null || targetRectTransform == null ) return false;

            Vector2[] fromCorners = GetScreenCorners(camera, targetRectTransform);

			if ( fromCorners == null ) return false;

			// GetWorldCorners orders the corners bottom-left, top-left, top-right, bottom-right,
			// so indices 0 and 2 are opposite corners.
			Vector2 fromBottomLeft = fromCorners[ 0 ];
			Vector2 fromTopRight = fromCorners[ 2 ];

			Vector2 pivotPointInScreenSpace = new Vector2(
				fromBottomLeft.x + ( fromTopRight.x - fromBottomLeft.x ) * pivot.x,
				fromBottomLeft.y + ( fromTopRight.y - fromBottomLeft.y ) * pivot.y
			);

			uiRectTransform.pivot = pivot;

			// Snaps to whole pixels, for example 200.4 becomes 200.
			if ( isRound ) {
				pivotPointInScreenSpace.x = Mathf.Round(pivotPointInScreenSpace.x);
				pivotPointInScreenSpace.y = Mathf.Round(pivotPointInScreenSpace.y);
			}
			
			Vector2 targetLocalPos;
			// Converts into the parent's local space because localPosition is relative to the
			// parent. The z value is kept.
			bool ret = RectTransformUtility.ScreenPointToLocalPointInRectangle(uiRectTransform.parent.GetComponent<RectTransform>(),
				pivotPointInScreenSpace, camera, out targetLocalPos);
			if(ret) {
				uiRectTransform.localPosition = new Vector3(targetLocalPos.x, targetLocalPos.y,
					uiRectTransform.localPosition.z);
			}
            return ret;

		}

		/// <summary>
		/// Returns null for a null argument. Otherwise it returns the four screen points in
		/// GetWorldCorners order.
		/// </summary>
		private static Vector2[] GetScreenCorners (Camera camera, RectTransform rectTransform) {

			if ( camera == null || rectTransform == null ) return null;
			
			Vector3[] worldCorners = new Vector3[ 4 ];
			rectTransform.GetWorldCorners(worldCorners);

			Vector2[] screenCorners = new Vector2[ 4 ];
				
			for ( int i = 0; i < worldCorners.Length; i++ ) {
				
                screenCorners[ i ] = RectTransformUtility.WorldToScreenPoint(camera, worldCorners[ i ]);

			}

			return screenCorners;
		}

        /// <summary>
        /// 挂载组件
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="obj"></param>
        /// <returns></returns>
        public static T AttachComponent<T>(GameObject obj) where T : MonoBehaviour
        {
            // A null object gives null. An existing component is returned as is, so repeated calls
            // never add a second one.
            if (obj == null)
            {
                return null;
            }

            T component = default(T);
            component = obj.GetComponent<T>();
            if (component == null)
            {
                component = obj.AddComponent<T>();
            }
            return component;
        }

        /// <summary>
        /// 移除组件
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="obj"></param>
        public static void DetachComponent<T>(GameObject obj) where T: MonoBehaviour
        {
            if (obj == null)
            {
                return;
            }

            // Removes only the first component of type T. Destroy takes effect after the current
            // frame's update, so GetComponent in the same frame can still find it.
            T component = obj.GetComponent<T>();
            if (component != null)
            {
                GameObject.Destroy(component);
            }
        }

        /// <summary>
        /// 根据名称查找组件
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="transform"></param>
        /// <param name="gameObjectName"></param>
        /// <returns></returns>
        public static T FindComponent<T>(this Transform transform, string gameObjectName) where T : Component
        {
            // A null or empty name gives null. Transform.Find looks at direct children or a
            // slash-separated path, and returns null on a miss, as does a missing component.
            if (string.IsNullOrEmpty(gameObjectName)) return null;

            Transform findTransform = transform.Find(gameObjectName);
            return findTransform?.GetComponent<T>();
        }

        /// <summary>
        /// 根据名称查找组件
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="transform"></param>
        /// <param name="gameObjectName"></param>
        /// <param name="action"></param>
        /// <returns></returns>
        public static T FindComponent<T>(this Transform transform, string gameObjectName, UnityAction action) where T : Component
        {
            T com = transform.FindComponent<T>(gameObjectName);
            if (com != null && action != null)
            {
                // The action is wired only when the found component is a Button. Other types are
                // returned without wiring, and each call adds the listener again.
                if (com is Button)
                {
                    (com as Button).onClick.AddListener(action);
                }
            }

            return com;
        }

        /// <summary>
        /// 根据名称查找组件
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="transform"></param>
        /// <param name="gameObjectName"></param>
        /// <param name="action"></param>
        /// <returns></returns>
        public static T FindComponent<T>(this Transform transform, string gameObjectName, UnityAction<bool> action) where T : Component
        {
            T com = transform.FindComponent<T>(gameObjectName);
            if (com != null && action != null)
            {
                // Wires the bool callback only when the found component is a Toggle.
                if (com is Toggle)
                {
                    (com as Toggle).onValueChanged.AddListener(action);
                }
            }

            return com;
        }

        /// <summary>
        /// 根据名称查找组件
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="transform"></param>
        /// <param name="gameObjectName"></param>
        /// <param name="action"></param>
        /// <returns></returns>
        public static T FindComponent<T>(this Transform transform, string gameObjectName, UnityAction<int> action) where T : Component
        {
            T com = transform.FindComponent<T>(gameObjectName);
            if (com != null && action != null)
            {
                // Wires the int callback only when the found component is a Dropdown, whose
                // onValueChanged reports the chosen option index.
                if (com is Dropdown)
                {
                    (com as Dropdown).onValueChanged.AddListener(action);
                }
            }

            return com;
        }
	}
}
