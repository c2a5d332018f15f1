using UnityEngine;

namespace FrameworkCore
{
	/// <summary>
	/// The VLMonoBehaviour , like MonoBehaviour,VLMonoBehaviour define MonoBehaviour Interface.
	/// But You can not call any Unity MonoBehavoiur's function.
	/// There is no MEssageSend between VLMonoBehaviours, right.
	/// This Scripts is a Template for the New Unity File in Editor.
	/// </summary>
	public class VLMonoBehaviourGlobal : VLComponent
	{
		#region MonoBehaviour
		/// <summary>
		/// Every Unity message goes straight to its VL counterpart, with none of the run-time or
		/// enabled checks of VLMonoBehaviour. FrameworkCoreSystem.Init puts one instance of each
		/// subclass under the engine root.
		/// </summary>
		private void Awake()  
		{
			this.CallVLAwake();
		}
		
		private void Start()  
		{
			this.CallVLStart();
		}
		
		private void Update()
		{
			this.CallVLUpdate();
		}
		
		private void FixedUpdate()
		{
			this.CallVLFixedUpdate();
		}
		
		private void LateUpdate()
		{
			this.CallVLLateUpdate();
		}

		private void OnDestroy()
		{
			this.CallVLDestroy();
		}

		private void OnEnable()
		{
			this.CallVLEnable();
		}

		private void OnDisable()
		{
			this.CallVLDisable();
		}
		#endregion			
	}
}
