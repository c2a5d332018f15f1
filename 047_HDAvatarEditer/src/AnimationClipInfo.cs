using System.Collections.Generic;
using UnityEngine;

namespace HDAvatarEditer
{
	public struct AnimationClipInfo
	{
		public int layerIndex;// animation layer index
		public string name;// qualified animation clip name
		public float beginTime;// animation begin time
		public bool IsPlay;// has it been playing?
		public float Length;// animation clip play length
		public bool IsUseIK;// is this animation using ik?
		public List<IKInfo> listIKInfo;// IK information

		/// <summary>
		/// Zeroes position and rotation IK weights for every goal. A null list does nothing.
		/// </summary>
		public void ResetIKWeight(Animator animator)
		{
			if(listIKInfo == null)
			{
				return;
			}
			foreach(IKInfo info in listIKInfo)
			{
				animator.SetIKPositionWeight(info.avatarIKGoal, 0f);
				animator.SetIKRotationWeight(info.avatarIKGoal, 0f);
			}
		}
	}
}
