/*
 * Hosts components created outside any VLGameObject. A lazily created, persistent manager object
 * gives each added component its own child GameObject named after its type and finds components by
 * searching those children. Init must run before any add or lookup, because they use mGO.
 */
using System;
using AssemblyManager;
using UnityEngine;

namespace FrameworkCore
{
	public class VLTmpCompMgr : MonoBehaviour
	{
		private static VLTmpCompMgr instance;
		public static VLTmpCompMgr Instance
		{
			get
			{
				if(null == instance)
				{
					instance = new GameObject("VLTmpCompMgr").AddComponent<VLTmpCompMgr>();
					DontDestroyOnLoad(instance.gameObject);
				}

				return instance;
			}
		}
		
		private bool isInit = false;
		
		private GameObject mGO;
		public void Init()
		{
			if(isInit)
			{
				return;
			}
			isInit = true;
			
			mGO = this.gameObject;
		}
		
		public T AddVLComponent<T>()where T : VLComponent
		{
			GameObject objTmpComp = new GameObject(typeof(T).Name);
			objTmpComp.transform.SetParent(mGO.transform);

			return objTmpComp.AddComponent(typeof(T)) as T;
		}
		
		public VLComponent AddVLComponent(string scriptName)
		{
			Type type = AssemblyMgr.Instance.GetAssignedType(scriptName);
			if(type == null)
			{
				return null;
			}
			GameObject objTmpComp = new GameObject(type.Name);
			objTmpComp.transform.SetParent(mGO.transform);

			VLComponent vlComponent = objTmpComp.AddComponent(type) as VLComponent;
			return vlComponent;
		}
		
		public VLComponent GetVLComponent(string scriptName)
		{
			Type type = AssemblyMgr.Instance.GetAssignedType(scriptName);
			if(type == null)
			{
				return null;
			}
			
			// Returns the first match in hierarchy order among active children, so when several
			// share a type only the first is found.
			VLComponent componet = mGO.GetComponentInChildren(type) as VLComponent;
			return componet;
		}
		
		public T GetVLComponent<T>()where T : VLComponent
		{
			T componet = mGO.GetComponentInChildren<T>();
			return componet;
		}

		//VLComponent VLComponent 销毁 
		public void DestroyVLComp(VLComponent vlComponent)
        {
            // Destroys the holder child object, not just the component.
            Destroy(vlComponent.gameObject);
        }
	}
}
