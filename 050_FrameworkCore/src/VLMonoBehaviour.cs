/*
 * Turns Unity's MonoBehaviour callbacks into VL lifecycle calls that fire only in run mode, so a
 * script can act differently while editing. BeginRunTime calls VL Awake and arms a deferred start.
 * The first run-mode Update or FixedUpdate then calls VL Enable, Start and its own update call.
 * Outside run mode, Update only invokes an OnVLEditorUpdate method found by reflection.
 */
using UnityEngine;
using System.Reflection;
using FrameworkCore.Attribute;

namespace FrameworkCore
{
	/// <summary>
	/// The VLMonoBehaviour , like MonoBehaviour,VLMonoBehaviour define MonoBehaviour Interface.
	/// But You can not call any Unity MonoBehavoiur's function.
	/// There is no MEssageSend between VLMonoBehaviours, right.
	/// This Scripts is a Template for the New Unity File in Editor.
	/// </summary>
	public class VLMonoBehaviour : VLComponent
	{
		public bool enabled
		{
			get { return m_bEnable; }
			set { m_bEnable = value; }
		}
		
		/// <summary>
		/// 获取游戏物件.
		/// </summary>
		public VLGameObject vlGameObject
		{
			get{return base.vlGameObject;}
		}

		#region Internal Variables
		
		private bool m_bStart = false;
		private bool m_bRunTime = false;
		private MethodInfo m_OnEditorUpdate = null;
		private bool m_editorUpdateInit = false;
		
		private bool m_bEnable = true;
		private bool m_bPreEnable = true;
		#endregion
		
		/// <summary>
		/// Acts only on the change from edit to run, so repeated calls do not run Awake again;
		/// clearing m_bStart makes the next Update or FixedUpdate send Enable and Start again.
		/// </summary>
		public void BeginRunTime()
		{
			if(!m_bRunTime)
			{
				m_bPreEnable = enabled;
				m_bStart = false;
				CallVLAwake();
			}
			m_bRunTime = true;
		}
		
		
		/// <summary>
		/// Disable and Destroy are sent once per run; OnDestroy sends them too if the object is
		/// destroyed while still in run mode.
		/// </summary>
		public void EndRunTime()
		{
			if(m_bRunTime)
			{
				this.CallVLDisable();
				this.CallVLDestroy();
			}
			m_bRunTime = false;
		}
		
		#region MonoBehaviour
		private void Awake()  
		{
			
		}
		private void Start()  
		{
			
		}

		private void OnDestroy()
		{
			if(m_bRunTime)
			{
				this.CallVLDisable();
				this.CallVLDestroy();
			}
		}

		private void OnEnable()
		{
		}
		private void OnDisable()
		{
		}

		/// <summary>
		/// Changes to enabled after start are detected only in FixedUpdate, which sends VL Enable
		/// or Disable; Update just stops calling VL Update while disabled.
		/// </summary>
		private void Update()
		{
			if(!enabled)
			{
				return;
			}
			
			if(!m_bRunTime)
			{
				this.CallVLEditorUpdate();
				return;
			}
			
			if(enabled && !m_bStart)
			{
				
				m_bStart = true;
				m_bPreEnable = enabled;
				this.CallVLEnable();
				this.CallVLStart();
				this.CallVLUpdate();
			}
			else
			{
				CallVLUpdate();
			}
		}

		private void FixedUpdate()
		{
			if(!m_bRunTime)
			{
				return;
			}
			if(enabled && !m_bStart)
			{
				
				m_bStart = true;
				m_bPreEnable = enabled;
				this.CallVLEnable();
				this.CallVLStart();
				this.CallVLFixedUpdate();
			}
			else
			{
				if(m_bPreEnable != enabled)
				{
					m_bPreEnable = enabled;
					if(enabled)
					{
						this.CallVLEnable();
					}
					else
					{
						this.CallVLDisable();
					}
				}
				if(enabled)
				{
					this.CallVLFixedUpdate(); 
				}
			}
		}
		private void LateUpdate()
		{
			if(!m_bRunTime)
			{
				return;
			}
			if(!enabled)
			{
				return;
			}
			
			CallVLLateUpdate();
		}
		#endregion
		
		#region internal Function 
		/// <summary>
		///Editor模式下
		/// </summary>
		internal void CallVLEditorUpdate()
		{
			// The lookup runs once; a missing method is cached as null, so later frames skip the
			// reflection.
			if(!m_editorUpdateInit)
			{
				this.m_editorUpdateInit = true;
				this.m_OnEditorUpdate = this.GetMethodRecursion(this.GetType(),"OnVLEditorUpdate");
			}
			if(this.m_OnEditorUpdate != null)
			{
				this.m_OnEditorUpdate.Invoke(this,null);
			}
		}
		#endregion
	}
}
