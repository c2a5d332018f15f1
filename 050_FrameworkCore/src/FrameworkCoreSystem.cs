/*
 * Sets up the framework's runtime and gives one entry point to it. A lazily created singleton
 * builds two persistent root GameObjects. It finds every script type deriving from
 * VLMonoBehaviourGlobal through AssemblyMgr and creates one child object for each under the engine
 * root, then initialises VLTmpCompMgr. The CreateGameObject calls supply the edit-node root as the
 * default parent and hand the work to VLGameObjectFactory, while component creation and lookup go
 * to VLTmpCompMgr. Init must run first: until then both roots are null, default parents are null
 * and the global-script lookups return null.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using AssemblyManager;
using System.Reflection;

namespace FrameworkCore
{
	//框架控制器
	public class FrameworkCoreSystem
	{
		private static readonly string ENGINE_NAME = "FrameworkCore";
		private static readonly string NPC_NAME = "FrameworkCoreNode";
		private static FrameworkCoreSystem instance;
		public static FrameworkCoreSystem Instance
		{
			get
			{
				// Built on first access and reused after; the constructor does no work, so Init
				// must still be called before the roots exist.
				if(instance == null)
				{
					instance = new FrameworkCoreSystem();
				}
				
				return instance;
			}
		}

		//tagVLEngine根节点一级子节点需要登记构造函数
		private GameObject m_objVLEngine = null;
		/// <summary>
		/// Default parent for every CreateGameObject overload that takes no Transform; null until
		/// CreateRoot runs.
		/// </summary>
		private GameObject m_objEditNpc = null;
		
		public void Init()
		{
			// A live engine root means Init already ran, so repeated calls do nothing; Unity's
			// overloaded bool also treats a destroyed root as absent, so Init would then build
			// both roots again.
			if (m_objVLEngine)
			{
				return;
			}
			// The roots must exist before the loop below, which parents each global script object
			// under the engine root.
			CreateRoot();
			
			//1、添加过滤，VLComponent只在
			AssemblyMgr.Instance.AddFilterType(typeof(VLComponent));
			
			//2、初始化全局脚本
			var list = GetClassByType(typeof(VLMonoBehaviourGlobal));
			// Each subclass gets its own child GameObject named after the type, e.g. a subclass
			// Foo becomes child "Foo" under "FrameworkCore"; AddComponent then runs that
			// component's Awake, which for VLMonoBehaviourGlobal forwards to CallVLAwake.
			foreach(var item in list)
			{
				if(item != null && m_objVLEngine != null)
				{
					GameObject obj = new GameObject(item.Name);
					obj.transform.SetParent(m_objVLEngine.transform);
					obj.AddComponent(item);
				}
			}
			
			//inital the TmpObj
			VLTmpCompMgr.Instance.Init();
		}

		/// <summary>
		/// Both parameters fall back to the class constants when null or empty; Init passes
		/// neither, so the roots are named FrameworkCore and FrameworkCoreNode. DontDestroyOnLoad
		/// keeps both across scene loads.
		/// </summary>
		private void CreateRoot(string vlEngineName = null, string npcName=null)
		{
			
			string vlEngineName2 = ENGINE_NAME;
			string editNpcName = NPC_NAME;
			if (!String.IsNullOrEmpty(vlEngineName))
			{
				vlEngineName2 = vlEngineName;
			}
			if (!String.IsNullOrEmpty(npcName))
			{
				editNpcName = npcName;
			}

			m_objVLEngine = new GameObject (vlEngineName2);
			if (m_objVLEngine != null)
			{
				GameObject.DontDestroyOnLoad (m_objVLEngine);
			}
			
			m_objEditNpc = new GameObject (editNpcName);
			if (m_objEditNpc != null) 
			{
				GameObject.DontDestroyOnLoad (m_objEditNpc);
			}

		}
		
		/// <summary>
		/// Returns a one-element list holding the VLComponent type.
		/// </summary>
		private List<Type> GetFilterType()
		{
			List<Type> listType = new List<Type>();
			Type filterType = typeof(VLComponent);
			if(filterType != null)
			{
				listType.Add(filterType);
			}
			
			return listType;
		}

		//VLEngine create GameObject const member function 
		public List<VLGameObject> CreateGameObject(VLPrefabDataMgr pPrefabDataMgr)
		{
			Transform transform = null;
			// The parent defaults to the edit-node root; before Init it stays null and the factory
			// receives a null parent.
			if (m_objEditNpc != null)
			{
				transform = m_objEditNpc.transform;
			}

			return CreateGameObject(pPrefabDataMgr, transform);
		}
		
		public List<VLGameObject> CreateGameObject(VLPrefabDataMgr pPrefabDataMgr, Transform transform)
		{
			return VLGameObjectFactory.Instance.CreateGameObject(pPrefabDataMgr, transform);
		}
	    
	    public VLGameObject CreateGameObject(VLGameObjectData goData, List<VLComponentData> lstComponentData)
	    {
			Transform transform = null;
			if (m_objEditNpc != null)
			{
				transform = m_objEditNpc.transform;
			}

			return this.CreateGameObject(goData, lstComponentData, transform);
	    }
	    
	    public VLGameObject CreateGameObject(VLGameObjectData goData, List<VLComponentData> lstComponentData, Transform transform)
	    {
	        // A null description returns null. Otherwise it is wrapped in a one-element list so
	        // the list overload does the work, and only the first created object is returned, or
	        // null if none came back.
	        if (goData == null)
	        {
	            return null;
	        }

			List<VLGameObjectData> listObjData = new List<VLGameObjectData>();
			listObjData.Add(goData);
			List<VLGameObject> lstGameObj = this.CreateGameObject(listObjData, lstComponentData, transform);
			if (lstGameObj == null || lstGameObj.Count == 0)
			{
				return null;
			}
			return lstGameObj[0];

	    }
	    
	    public List<VLGameObject> CreateGameObjec(List<VLGameObjectData> lstGoData, List<VLComponentData> lstComponentData)
	    {
			Transform transform = null;
			if (m_objEditNpc != null)
			{
				transform = m_objEditNpc.transform;
			}

	        return this.CreateGameObject(lstGoData, lstComponentData, transform);
	    }
	    
	    public List<VLGameObject> CreateGameObject(List<VLGameObjectData> lstGoData, List<VLComponentData> lstComponentData, Transform transform)
	    {
	        // Null or empty input returns null rather than an empty list, so callers must check
	        // for null.
	        if (lstGoData == null || lstGoData.Count == 0)
	        {
	            return null;
	        }
			
			return VLGameObjectFactory.Instance.CreateGameObject(lstGoData, lstComponentData, transform);
	    }
		
		public VLGameObject CreateGameObject(string strName)
		{
			Transform transform = null;
			if(null != m_objEditNpc)
			{
				transform = m_objEditNpc.transform;
			}
			return VLGameObjectFactory.Instance.CreateGameObject(strName, transform);
		}
		
		public VLGameObject CreateGameObject(string strName, Transform transform)
		{
			return VLGameObjectFactory.Instance.CreateGameObject(strName, transform);
		}
		
		private List<Type> GetClassByType(Type typeClass)
		{
			//1、获取所有类别
			List<Type> listAllType = AssemblyManager.AssemblyMgr.Instance.GetClassTypeList();
			List<Type> listRetType = new List<Type>();
			
			// A missing type list or a null base type gives an empty list, never null.
			if(listAllType == null || typeClass == null)
			{
				return listRetType;
			}
			
			foreach(Type type in listAllType)
			{
				// IsSubclassOf excludes the base type itself, so Init instantiates only types
				// deriving from VLMonoBehaviourGlobal, never that class.
				if(type != null && type.IsSubclassOf(typeClass))
				{
					listRetType.Add(type);
				}
			}
			
			return listRetType;
		}
		
		//返回新的VLMonoBehavior
		public T GetVLMonoBehaviourGlobal<T>()where T : VLMonoBehaviourGlobal
		{
			if(m_objVLEngine == null)
			{
				return null;
			}
			// Searches the engine root and its descendants and returns the first T found;
			// GetComponentInChildren skips inactive objects by default.
			return m_objVLEngine.GetComponentInChildren<T>();
		}
		
		public VLMonoBehaviourGlobal GetVLMonoBehaviourGlobal(string scriptName)
		{
			if(m_objVLEngine == null)
			{
				return null;
			}
			//获取程序集
			Type type = AssemblyMgr.Instance.GetAssignedType(scriptName);
			if(type == null)
			{
				return null;
			}
			
			Component comp = (Component)m_objVLEngine.GetComponentInChildren(type);
			if(comp == null)
			{
				return null;
			}
			return comp as VLMonoBehaviourGlobal;
		}

		public VLComponent AddVLComponent(string scriptName)
        {
			// VLTmpCompMgr creates the component on its own child object. InitComponent is called
			// here only for components that are not VLMonoBehaviour; those are returned as
			// created.
			VLComponent vlComponent = VLTmpCompMgr.Instance.AddVLComponent(scriptName);
			if (null == vlComponent || vlComponent is VLMonoBehaviour)
			{
				return vlComponent;
			}
			
			vlComponent.InitComponent();
			return vlComponent;
        }
		
		public VLComponent GetVLComponent(string scriptName)
		{
			return VLTmpCompMgr.Instance.GetVLComponent(scriptName);
		}

		public T AddVLComponent<T>()where T : VLComponent
        {
			T vlComponent = VLTmpCompMgr.Instance.AddVLComponent<T>();
			if (null == vlComponent || vlComponent is VLMonoBehaviour)
			{
				return vlComponent;
			}

			vlComponent.InitComponent();
			return vlComponent;
		}
		
		public T GetVLComponent<T>()where T : VLComponent
		{
			return VLTmpCompMgr.Instance.GetVLComponent<T>();
		}
		
		public void DestroyVLComp(VLComponent vlComponent)
        {
            VLTmpCompMgr.Instance.DestroyVLComp(vlComponent);
        }
	    
	    public MethodInfo GetMethod(Type type, string methodName)
	    {
	        // IgnoreCase lets "onupdate" match "OnUpdate", and only public instance methods count.
	        // When the lookup on a type fails it repeats on BaseType until that is null, which
	        // returns null. Type.GetMethod throws AmbiguousMatchException when several overloads
	        // match the name.
	        BindingFlags flags = BindingFlags.IgnoreCase |
	                                        BindingFlags.Instance |
	                                        BindingFlags.Public;

	        MethodInfo method = null;
			if(null == type)
			{
				return null;
			}
	        //首先在自己寻找，假如没找到，则递归基类进行寻找
	        method = type.GetMethod(methodName, flags);
	        if(method == null)
	        {
	            return GetMethod(type.BaseType, methodName);
	        }
	        
	        return method;
	    }
	}
}
