/*
 * Mirrors a Unity Transform for a VL object. Serialized fields hold position, rotation, scale and
 * parent; Init applies them when the component's VL Awake runs, and VL Update copies the live
 * values back into them. Parenting relies on a fixed layout: a VL object's children sit under a
 * child named "children", and objects with no VL parent go under a scene object named "EditNPC".
 */
using System;
using UnityEngine;
using FrameworkCore.Attribute;
using System.Collections.Generic;

namespace FrameworkCore
{
	public class VLTransform : VLComponent
	{
		#region impliment
	    
		/// <summary>
		/// These are cached copies. Init pushes them to the Unity transform, and OnVLUpdate copies
		/// the live values back into all of them.
		/// </summary>
		[VLSerializeField]
		public Vector3               m_localPosition;
		[VLSerializeField]
		public Quaternion            m_LocalRotation;
		[VLSerializeField]
		private Vector3					m_eulerAngles;
		[VLSerializeField]
		public Vector3               m_localScale = Vector3.one;
		
		[VLSerializeField]
		public VLTransform m_parent = null;
		//内部使用
		private Transform m_pTransform=null;
		/// <summary>
		/// The parent is stored even when no "children" node exists, and then the Unity parent
		/// stays as it was. GameObject.Find sees only active objects, so a missing or inactive
		/// EditNPC also leaves the parent unchanged.
		/// </summary>
		public void SetParent(VLTransform vlParentTransform)
		{
			m_parent = vlParentTransform;
			if (vlParentTransform != null)
			{
				Transform childrenTransform = vlParentTransform.transform.Find("children");
				if (childrenTransform != null)
				{
					transform.SetParent(childrenTransform);
				}
			}
			else
			{
				GameObject editNpcGameObject = GameObject.Find("EditNPC");
				if (editNpcGameObject)
				{
					transform.SetParent(editNpcGameObject.transform);
				}
			}
		}
		
		public VLTransform GetParent()
		{
			// Reverses SetParent's layout by going up past the "children" node to the owner, whose
			// VLGameObject supplies the parent transform; null before OnVLAwake caches
			// m_pTransform.
			if (m_pTransform != null && m_pTransform.parent != null && m_pTransform.parent.parent != null)
			{
					VLGameObject vlParentGameObject = m_pTransform.parent.parent.GetComponent<VLGameObject>();
					if (vlParentGameObject != null)
					{
						return vlParentGameObject.vlTransform;
					}
				}
			
			return null;
		}
	    // Returns the index of the Transform in the parent.
		public int GetSiblingIndex()
		{
			// This and the other sibling calls use m_pTransform, so OnVLAwake must have run first.
			return m_pTransform.GetSiblingIndex();
		}
	    
	    // Sets the index of the transform.
		public void SetSiblingIndex(int index)
		{
			m_pTransform.SetSiblingIndex(index);
		}

	    // Move the transform to the start of the local transform list.
		public void SetAsFirstSibling()
		{
			m_pTransform.SetAsFirstSibling();
		}

	    // Move the transform to the end of the local transform list.
	    public void SetAsLastSibling()
	    {
	        m_pTransform.SetAsLastSibling();
	    }
		
		public void Init()
		{
			if(null != m_parent)
			{
				SetParent(m_parent);
			}
			
			LocalPosition = m_localPosition;
			LocalScale = m_localScale;
			// Rotation choice: if the stored quaternion disagrees with the stored angles and the
			// angles are zero, the quaternion wins; otherwise the angles do. E.g. angles (0,90,0)
			// with an identity quaternion give Euler(0,90,0). When both agree the quaternion is
			// applied.
			if(false == m_LocalRotation.Equals(Quaternion.Euler(m_eulerAngles)))
			{
				//for Editor add olg ini data
				if(m_eulerAngles.Equals(Vector3.zero))
				{
					LocalRotation = m_LocalRotation;
				}
				else
				{
					LocalRotation = Quaternion.Euler(m_eulerAngles);
				}
			}
			else
			{
				LocalRotation = m_LocalRotation;
			}
		}
		
		private void OnVLAwake()
		{
			// Caching must come before Init, whose property setters write through m_pTransform.
			m_pTransform = transform;

			vlGameObject.Init(this);
			
			Init();
		}
		
		#endregion
		
		#region ParamItem
		
		[VLParameterItem]
		public Vector3 LocalPosition
		{
		    get { 	return m_pTransform.localPosition;}
		    set{	m_pTransform.localPosition = value;}
		}
		
		[VLParameterItem]
		public Vector3 LocalScale
		{
		    get { 	return m_pTransform.localScale;}
		    set	{	m_pTransform.localScale = value;}
		}
		
		[VLParameterItem]
		public Vector3 EulerAngles
		{
			// Unlike the other properties, this one reads and writes world-space angles.
			get { 	return m_pTransform.eulerAngles;}
			set	{	m_pTransform.eulerAngles = value;}
		}
		
		public Quaternion LocalRotation
		{
			get { 	return m_pTransform.localRotation;}
			set	{	m_pTransform.localRotation = value;}
		}
		
		#endregion
		
		#region Editor 
		
		private void OnVLUpdate()
		{
			if(m_pTransform == null)
			{
				return;
			}
			
			//cache for Editor
			m_localPosition = m_pTransform.localPosition;
			m_localScale = m_pTransform.localScale;
			m_LocalRotation = m_pTransform.localRotation;
			m_eulerAngles = m_pTransform.localEulerAngles;
		}
		
		public List<int> GetVLGameObjectInChild()
		{
			if (null == m_pTransform)
			{
				return null;
			}
			
			Transform childTransform = m_pTransform.Find("children");
			if (null == childTransform)
			{
				return null;
			}

			List<int> listInt = new List<int>();
			if (null == listInt)
			{
				return null;
			}
			// GetComponentsInChildren searches every depth under "children", so nested
			// grandchildren are listed too, and it skips inactive objects.
			foreach (var obj in childTransform.GetComponentsInChildren<VLGameObject>())
			{
				if (null == obj)
				{
					continue;
				}
				
				listInt.Add(obj.GetInstanceID());
			}
			
			return listInt;
		}
		#endregion
	}
}
