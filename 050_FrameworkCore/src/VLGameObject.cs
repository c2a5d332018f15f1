/*
 * Component that sits beside a Unity GameObject and carries its editor metadata, a runtime flag
 * and a lazily found VLTransform. It also adds, finds and removes VLComponents by type, type name
 * or guid. Every add path sets the component's vlGameObject and guid. SetMonoBehaviourRuntime then
 * starts runtime on a VLMonoBehaviour if this object is already in runtime, and the public adds
 * finish with AwakeComponent. The NoAwake variants stop before that last step. BeginRunTime and
 * EndRunTime set the flag and pass the call on to each VLMonoBehaviour on the object.
 */
using System;
using UnityEngine;
using FrameworkCore.Attribute;

namespace FrameworkCore
{
    public class VLGameObject : VLObject
    {
        string m_strIcon = string.Empty;
        string m_strDescription = string.Empty;
        protected bool m_bActive = true;
        private VLTransform m_pTransform;
        /// <summary>
        /// Cached result of the base GetInstanceID; 0 means it has not been read yet.
        /// </summary>
        [VLHideSerializeField]
        private int m_instanceID;

        private uint m_idObj;
        private bool m_bRunTime = false;

        /// <summary>
        /// Supplies the transform directly; without this call vlTransform looks it up on first
        /// access.
        /// </summary>
        public void Init(VLTransform pTransfrom)
        {
            m_pTransform = pTransfrom;
        }

        public int GetInstanceID()
        {
            if (m_instanceID == 0)
            {
                m_instanceID = base.GetInstanceID();
            }
            return m_instanceID;
        }

        public uint IdObject
        {
            get { return m_idObj; }
            set { m_idObj = value; }
        }

        public bool RunTime
        {
            get { return m_bRunTime;}
            set { m_bRunTime = value;}
        }

        public VLTransform vlTransform
        {
            get
            {
                // If the GameObject has no VLTransform the result stays null, and the lookup
                // repeats on the next access.
                if (m_pTransform == null)
                    m_pTransform = this.gameObject.GetComponent<VLTransform>();
                return m_pTransform;
            }
        } 

        public string Description
        {
            get { return m_strDescription; }
            set { m_strDescription = value; }
        }

        public string ICON
        {
            get { return m_strIcon; }
            set { m_strIcon = value; }
        }

        public string Name
        {
            get { return this.gameObject.name; }
            set { this.gameObject.name = value; }
        }

        /// <summary>
        /// Only a stored flag; setting it does not activate or deactivate the GameObject.
        /// </summary>
        public bool IsActive
        {
            get { return m_bActive; }
            set { m_bActive = value; }
        }

        public T AddComponent<T>(string guid) where T : VLComponent
        {
            // Owner and guid are set before the awake step so OnVLAwake can read them, and runtime
            // is started before awake as well.
            T com = this.gameObject.AddComponent<T>();
            if (com == null)
            {
                return null;
            }

            //设置组件的基础属性
            com.vlGameObject = this;
            // A null or empty guid gets a fresh one; a given guid is kept as is.
            if (string.IsNullOrEmpty(guid))
            {
                com.guid = VLFunc.GetGUID();
            }
            else
            {
                com.guid = guid;
            }

            //设置组件的运行时状态
            SetMonoBehaviourRuntime(com);
            //调用组件的启动流程
            AwakeComponent(com);

            return com;
        }
        public T AddComponent<T>() where T : VLComponent
        {
            return AddComponent<T>(null);
        }

        public T GetComponent<T>()  where T:VLComponent
        {
            return this.gameObject.GetComponent<T>();
        }

        public T[] GetComponents<T>() where T:VLComponent
        {
            return this.gameObject.GetComponents<T>();
        }

        /// <summary>
        /// Linear search that returns the first component whose GUID equals guid, or null.
        /// </summary>
        public VLComponent GetComponent(string guid)
        {
            VLComponent[] coms = GetComponents<VLComponent>();
            foreach (var com in coms)
            {
                if (com == null)
                    continue;
                if(com.GUID == guid)
                    return com;
            }
            return null;
        }

        public VLComponent AddComponent(Type t)
        {
            VLComponent com = this.gameObject.AddComponent(t) as VLComponent;
            if (com == null)
            {
                return null;
            }
            com.vlGameObject = this;
            com.guid = VLFunc.GetGUID();

            //设置组件的运行时状态
            SetMonoBehaviourRuntime(com);

            //调用组件的启动流程
            AwakeComponent(com);

            return com;
        }

        public VLComponent AddComponent(string scripType)
        {
            // The type name is resolved through AssemblyMgr; an unknown name returns null without
            // adding anything.
            Type type = AssemblyManager.AssemblyMgr.Instance.GetAssignedType(scripType);
            if (type == null)
                return null;
            return AddComponent(type);
        }

        /// <summary>
        /// Sets up the component like AddComponent but skips AwakeComponent, so its OnVLAwake and
        /// OnVLEnable run only if the caller calls AwakeComponent later.
        /// </summary>
        internal VLComponent AddComponentNoAwake(string scripType)
        {
            Type type = AssemblyManager.AssemblyMgr.Instance.GetAssignedType(scripType);
            if (type == null)
                return null;

            VLComponent com = this.gameObject.AddComponent(type) as VLComponent;
            if (com == null)
            {
                return null;
            }
            com.vlGameObject = this;
            com.guid = VLFunc.GetGUID();

            //设置组件的运行时状态
            SetMonoBehaviourRuntime(com);
            return com;
        }

        /// <summary>
        /// Generic form of AddComponentNoAwake; it always generates a new guid.
        /// </summary>
        internal T AddComponentNoAwake<T>() where T : VLComponent
        {
            T com = this.gameObject.AddComponent<T>();
            if (com == null)
            {
                return null;
            }
            //设置组件的基础属性
            com.vlGameObject = this;
            com.guid = VLFunc.GetGUID();
            //设置组件的运行时状态
            SetMonoBehaviourRuntime(com);
            return com;
        }

        /// <summary>
        /// Removes only the first component of type T; Unity's Destroy takes effect at the end of
        /// the frame, so the component can still be found until then.
        /// </summary>
        public void DelComponent<T>() where T : VLComponent
        {
            T comp = this.gameObject.GetComponent<T>();
            if (comp != null)
            {
                UnityEngine.Object.Destroy(comp);
            }
        }

        internal void ClearAllComponent()
        {
            // Destroys every MonoBehaviour except the VLTransform and this VLGameObject;
            // components that are not MonoBehaviours, such as Unity's Transform, stay.
            UnityEngine.MonoBehaviour[] monoBehaviours = this.gameObject.GetComponents<UnityEngine.MonoBehaviour>();
            foreach (MonoBehaviour mono in monoBehaviours)
            {
                bool isTransform = mono is VLTransform;
                bool isGameobject = mono is VLGameObject;
                if(!(isTransform || isGameobject))
                {
                    UnityEngine.Object.Destroy(mono);
                }
            }
        }

        public void ClearAllVLComponent()
        {
            VLMonoBehaviour[] monoBehaviours = this.gameObject.GetComponents<VLMonoBehaviour>();
            foreach (VLMonoBehaviour mono in monoBehaviours)
            {
                UnityEngine.Object.Destroy(mono);
            }
        }

        public void BeginRunTime()
        {
            // The flag is set before the loop, so components added later also get BeginRunTime
            // through SetMonoBehaviourRuntime.
            m_bRunTime = true;
            VLMonoBehaviour[] monoBehaviours = this.GetComponents<VLMonoBehaviour>();
            if (monoBehaviours == null)
            {
                return;
            }
            int nLen = monoBehaviours.Length;
            for (int i = 0; i < nLen; i++)
            {
                VLMonoBehaviour monoBehav = monoBehaviours[i];
                if (monoBehav == null)
                    continue;
                monoBehav.BeginRunTime();
            }
        }

        public void EndRunTime()
        {
            m_bRunTime = false;
            VLMonoBehaviour[] monoBehaviours = GetComponents<VLMonoBehaviour>();

            if (monoBehaviours == null)
            {
                return;
            }
            int nLen = monoBehaviours.Length;
            for (int i = 0; i < nLen; i++)
            {
                VLMonoBehaviour monoBehav = monoBehaviours[i];
                if (monoBehav == null)
                    continue;
                monoBehav.EndRunTime();
            }
        }

        /// <summary>
        /// Destroys every component with a matching GUID, whereas GetComponent(string) returns only
        /// the first.
        /// </summary>
        public void DelComponent(string guid)
        {
            VLComponent[] coms = GetComponents<VLComponent>();
            foreach (var com in coms)
            {
                if (com == null)
                    continue;

                if (com.GUID == guid)
                    UnityEngine.Object.Destroy(com);
            }
        }



        /// <summary>
        /// Starts runtime only when this object is in runtime and the component is a
        /// VLMonoBehaviour; every other case does nothing.
        /// </summary>
        private void SetMonoBehaviourRuntime(VLComponent com)
        {
            if (com == null)
            {
                return;
            }

            VLMonoBehaviour mono = com as VLMonoBehaviour;
            if(m_bRunTime && mono != null)
            {
                mono.BeginRunTime();
                return;
            }
        }

        /// <summary>
        /// VLMonoBehaviour components are skipped; any other VLComponent gets InitComponent, which
        /// runs its awake step and then its enable step.
        /// </summary>
        internal void AwakeComponent(VLComponent comp)
        {
            if (comp == null || comp is VLMonoBehaviour)
            {
                return;
            }

            comp.InitComponent();
        }

    }
}
