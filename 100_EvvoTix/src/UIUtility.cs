/*
 * Searches a GameObject's hierarchy depth-first for a child with a given name. Transform.Find is
 * tried at each level before the search recurses into the children in index order.
 * FindDeepChildComp returns that child's component of type T, or null if there is no match or no
 * such component.
 */
using UnityEngine;
using UnityEngine.UI;

namespace EvvoTix
{
	public class UIUtility
	{
		public static Transform FindDeepChild(GameObject _target, string _childName, bool includeInactive=true)
		{
			Transform result = null;

			result = _target.transform.Find(_childName);
			if (null == result)
			{
				int nChildCount = _target.transform.childCount;
				for (int i = 0; i < nChildCount; ++i)
				{
					Transform childTrans = _target.transform.GetChild(i);
					// The active filter only governs which children are recursed into. The direct
					// Find at each level still returns inactive children.
					if(includeInactive || childTrans.gameObject.activeSelf)
					{
						result = FindDeepChild(childTrans.gameObject, _childName, includeInactive);
						if(result != null)
						{
							return result;
						}
					}
				}
			}
			return result;
		}

		public static T FindDeepChildComp<T>(GameObject _target, string _childName, bool includeInactive = true) where T : Component
		{
			var trans = FindDeepChild(_target, _childName, includeInactive);
			if(null != trans)
			{
				return trans.gameObject.GetComponent<T>();
			}
			return null;
		}
	}

}
