/*
 * Base component that forwards Unity's message methods to optional OnVL* methods declared by
 * subclasses, found by name through reflection. Lookups for update, fixed update, late update,
 * enable and disable run once and are cached behind a flag each. Awake, start and destroy are
 * looked up on every call. Unity's own OnEnable is ignored until CallVLAwake has run, and
 * InitComponent runs the awake step before the enable step. That way Unity's enable cannot reach
 * OnVLEnable before OnVLAwake.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using FrameworkCore.Attribute;

namespace FrameworkCore
{
    public class VLComponent : VLObject
    {
        [VLHideSerializeField]
        public VLGameObject vlGameObject;

        /// <summary>
        /// Cached OnVL* methods, null when the subclass declares none; the matching flags below
        /// stop that null from causing a new lookup every frame.
        /// </summary>
        MethodInfo m_OnFixedUpdate;
        MethodInfo m_OnUpdate;
        MethodInfo m_OnLateUpdate;
        MethodInfo m_OnEnable;
        MethodInfo m_OnDisable;


        bool m_enableInit;
        bool m_disableInit;
        bool m_updateInit;
        bool m_fixedUpdateInit;
        bool m_lateUpdateInit;

        /// <summary>
        /// Set by CallVLAwake; while false, Unity's OnEnable, which fires as soon as an enabled
        /// component is added to an active object, does nothing.
        /// </summary>
        private bool isAwake;

        #region Unity Frams
        void Start()
        {
            CallVLStart();
        }

        void Update()
        {
            CallVLUpdate();
        }

        void FixedUpdate()
        {
            CallVLFixedUpdate();
        }

        void LateUpdate()
        {
            CallVLLateUpdate();
        }

        void OnDestroy()
        {
            CallVLDestroy();
        }

        void OnEnable()
        {
            if(!isAwake)
            {
                return;
            }
            CallVLEnable();
        }

        void OnDisable()
        {
            CallVLDisable();
        }
        #endregion

        #region Data
        /// <summary>
        /// Null or empty text returns false and changes nothing. Otherwise the text, the reference
        /// list and this component go to DeSerializeOverWrite, and true only means the text was
        /// non-empty.
        /// </summary>
        internal bool ConvertData(string strCoverData, List<VLComponent> listRefComponent)
        {
            if (strCoverData == null)
            {
                return false;
            }

            if(strCoverData.Length <= 0)
            {
                return false;
            }

            VLSerialize.VLSerializedLoader_VLComponent.DeSerializeOverWrite(strCoverData, listRefComponent, this);

            return true;
        }
        #endregion

        internal void InitComponent()
        {
            CallVLAwake();
            CallVLEnable();
        }

        //不要随便修改此处调用方式 包括方法查找方式
        internal void CallVLAwake()
        {
            MethodInfo oFind = GetMethodRecursion(this.GetType(), "OnVLAwake");

            if (oFind != null)
            {
                // Invoke passes no arguments, so each OnVL* method must take no parameters.
                oFind.Invoke(this, null);
            }
            isAwake = true;
        }

        internal void CallVLStart()
        {
            MethodInfo oFind = GetMethodRecursion(this.GetType(), "OnVLStart");
            if (oFind != null)
            {
                oFind.Invoke(this, null);
            }
        }

        internal void CallVLUpdate()
        {
            if(!m_updateInit)
            {
                m_updateInit = true;
                m_OnUpdate = GetMethodRecursion(this.GetType(), "OnVLUpdate");
            }

            if (m_OnUpdate != null)
            {
                m_OnUpdate.Invoke(this, null);
            }
        }

        internal void CallVLFixedUpdate()
        {
            if (!m_fixedUpdateInit)
            {
                m_fixedUpdateInit = true;
                m_OnFixedUpdate = GetMethodRecursion(this.GetType(), "OnVLFixedUpdate");
            }

            if (m_OnFixedUpdate != null)
            {
                m_OnFixedUpdate.Invoke(this, null);
            }
        }

        internal void CallVLLateUpdate()
        {
            if (!m_lateUpdateInit)
            {
                m_lateUpdateInit = true;
                m_OnLateUpdate = GetMethodRecursion(this.GetType(), "OnVLLateUpdate");
            }

            if (m_OnLateUpdate != null)
            {
                m_OnLateUpdate.Invoke(this, null);
            }
        }

        internal void CallVLDestroy()
        {
            MethodInfo oFind = GetMethodRecursion(this.GetType(), "OnVLDestroy");
            if (oFind != null)
            {
                oFind.Invoke(this, null);
            }
        }

        internal void CallVLEnable()
        {
            if (!m_enableInit)
            {
                m_enableInit = true;
                m_OnEnable = GetMethodRecursion(this.GetType(), "OnVLEnable");
            }

            if (m_OnEnable != null)
            {
                m_OnEnable.Invoke(this, null);
            }
        }

        internal void CallVLDisable()
        {
            if (!m_disableInit)
            {
                m_disableInit = true;
                m_OnDisable = GetMethodRecursion(this.GetType(), "OnVLDisable");
            }

            if (m_OnDisable != null)
            {
                m_OnDisable.Invoke(this, null);
            }
        }

        internal MethodInfo GetMethodRecursion(Type type, string methodName)
        {
            BindingFlags eFlags = BindingFlags.IgnoreCase | BindingFlags.NonPublic | BindingFlags.Public |
                BindingFlags.Instance;
            MethodInfo info = null;
            // The search stops at VLComponent itself, so methods declared there are never matched,
            // and it ends with null at the top of the chain.
            if (type == null || typeof(VLComponent) == type) 
            {
                return null; 
            }//if

            // GetMethod with NonPublic does not return private methods of base classes, hence the
            // walk up the chain: a private OnVLUpdate on B is found for class C : B by the second
            // call. IgnoreCase lets "onVLupdate" match too, and overloads with the same name raise
            // AmbiguousMatchException.
            info = type.GetMethod(methodName, eFlags);
            if (info == null)
            {
                return GetMethodRecursion(type.BaseType , methodName);
            }

            return info;
        }

    }
}
