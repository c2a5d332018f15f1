/*
 * Ensures an instance's root object carries a control component of type T, adding it if absent,
 * then binds the instance to it.
 */
using PriviZo.DataProvider.BaseData;
using UnityEngine;

namespace EltaTix {
	public class ControlHelper {
		public static void AddControl<T> (BaseInstance inst) where T : MonoBehaviour {

			if ( inst == null ) {
				return;
			}

			T component = inst.Root.GetComponent<T>();
			if ( component == null ) {
				component = inst.Root.AddComponent<T>();
			}

			( component as IBaseControl ).Inst = inst;
		}
	}
}
