/*
 * Plays clips on a humanoid's Animator by swapping clips in an override controller, and drives IK
 * weights and targets for clips started with IK data. Init must succeed first: it records the
 * original controller and builds an override controller over the base one. Each play records an
 * AnimationClipInfo per layer, and the IK pass reads these records every frame to set goal weights
 * from curves and targets from timed transforms. TurnAround picks the turn clip nearest a
 * requested angle and rotates the object by the remaining difference.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

namespace HDAvatarEditer
{
	public class HDAvatarAnimCtrl : MonoBehaviour
	{
		Animator m_animator = null;
		RuntimeAnimatorController m_runtimeAnimatorController = null;
		AnimatorOverrideController m_animatorOverrideController = null;
		/// <summary>
		/// One record per layer index; a new play on a layer replaces the earlier record.
		/// </summary>
		Dictionary<int, AnimationClipInfo> m_mapAnimationClipInfo = new Dictionary<int, AnimationClipInfo>();

		/// <summary>
		/// specify layer name and animation clip to play
		/// </summary>
		/// <returns><c>true</c>, if animation was played, <c>false</c> otherwise.</returns>
		/// <param name="layerName">Layer name.</param>
		/// <param name="sourceClipName">the qualified animation clip you want to replace.</param>
		/// <param name="newAnimationClip">New animation clip.</param>
		public bool PlayAnimation(string layerName, string sourceClipName, AnimationClip newAnimationClip)
		{
			if(!CheckParamter(layerName, sourceClipName, newAnimationClip))
			{
				return false;
			}
			int layerIndex = m_animator.GetLayerIndex(layerName);
			// Weight 1 makes the layer fully override the layers below it.
			m_animator.SetLayerWeight(layerIndex, 1f);

			ChangeAnimationClip(layerIndex, sourceClipName, newAnimationClip, false, null);

			return true;
		}

		public bool PlayAnimationWithIK(string layerName, string sourceClipName, AnimationClip newAnimationClip, List<IKInfo> listIKInfo)
		{
			if(!CheckParamter(layerName, sourceClipName, newAnimationClip))
			{
				return false;
			}
			// IK play needs a list, and each goal needs at least one target; any failure returns
			// before the layer or controller is touched.
			if(listIKInfo == null)
			{
				ErrorLog("PlayAnimationWithIK : IK Information is null!!!");
				return false;
			}
			foreach(IKInfo info in listIKInfo)
			{
				if(info.destObjs == null || info.destObjs.Count == 0)
				{
					ErrorLog("PlayAnimationWithIK : IK DestinationObj is null!!!");
					return false;
				}
			}
			int layerIndex = m_animator.GetLayerIndex(layerName);
			m_animator.SetLayerWeight(layerIndex, 1f);

			ChangeAnimationClip(layerIndex, sourceClipName, newAnimationClip, true, listIKInfo);

			return true;
		}

		public bool TurnAround(string layerName, string sourceClipName, float destAngle, List<TurnAroundInfo> listTurnAroundInfo)
		{
			if(m_animator == null || m_animator.runtimeAnimatorController == null)
			{
				return false;
			}
			if(sourceClipName == "")
			{
				return false;
			}
			// GetLayerIndex returns -1 for an unknown name.
			int layerIndex = m_animator.GetLayerIndex(layerName);
			if(layerIndex == -1)
			{
				ErrorLog("Call function TurnAround, layerName = " + layerName + " is not found!!!");
				return false;
			}
			if(!(layerIndex < m_animator.layerCount))
			{
				ErrorLog("layers length is too small!!!");
				return false;
			}
			m_animator.SetLayerWeight(layerIndex, 1f);

			AnimationClip tmpAnimationClip;
			float deltaAngle;
			// The returned clip is null when no entry is closer than the full normalized angle.
			GetTurnAroundInfoByAngle(out tmpAnimationClip, out deltaAngle, listTurnAroundInfo, destAngle);
			Debug.Log("sourceAngle = " + destAngle + 
				", deltaAngle = " + deltaAngle + 
				",AnimationClip = " + (tmpAnimationClip!=null?tmpAnimationClip.name:null));
			// The chosen clip always replaces "BodyAnimClip" on "Base Layer"; with a null clip
			// this play is refused, but the rotation below still applies.
			PlayAnimation("Base Layer", "BodyAnimClip", tmpAnimationClip);

			// Rotating about Y by the leftover angle covers what the clip's own turn does not
			// reach.
			m_animator.gameObject.transform.Rotate(new Vector3(0, deltaAngle, 0));

			return true;
		}
		public bool Init(Animator animator)
		{
			if(animator == null)
			{
				return false;
			}
			// The animator must be on this component's own GameObject, compared by name.
			if(!animator.name.Equals(gameObject.name))
			{
				Debug.Log("HDAvatar component must attach to the animator gameobject!");
				return false;
			}
			if(animator == null || animator.runtimeAnimatorController == null)
			{
				return false;
			}
			m_animator = animator;
			m_runtimeAnimatorController = animator.runtimeAnimatorController;
			m_animatorOverrideController = new AnimatorOverrideController();
			// If the current controller is already an override, its base controller is wrapped
			// instead, so overrides are never nested.
			if(m_runtimeAnimatorController as AnimatorOverrideController != null)
			{
				m_animatorOverrideController.runtimeAnimatorController = (animator.runtimeAnimatorController as AnimatorOverrideController).runtimeAnimatorController;
			}
			else
			{
				m_animatorOverrideController.runtimeAnimatorController = animator.runtimeAnimatorController;
			}
			return true;
		}

		private void Destroy()
		{
			if(m_animator && m_runtimeAnimatorController)
			{
				// Puts back the controller captured by Init, undoing the override assignment.
				m_animator.runtimeAnimatorController = m_runtimeAnimatorController;
			}
		}

		void ErrorLog(string message)
		{
			Debug.Log("Error : " + message);
		}

		bool CheckParamter(string layerName, string sourceClipName, AnimationClip newAnimationClip)
		{
			if(m_animator == null || m_animator.runtimeAnimatorController == null)
			{
				return false;
			}
			if(sourceClipName == "" || newAnimationClip == null)
			{
				return false;
			}
			int layerIndex = m_animator.GetLayerIndex(layerName);
			if(layerIndex == -1)
			{
				ErrorLog("layerName = " + layerName + " is not found!!!");
				return false;
			}
			// Guards against an index past the layer count even after a successful name lookup.
			if(!(layerIndex < m_animator.layerCount))
			{
				ErrorLog("layers length is too small!!!");
				return false;
			}
			return true;
		}

		void ChangeAnimationClip(int layerIndex, string sourceClipName, AnimationClip newAnimationClip, bool IsUseIK, List<IKInfo> listIKInfo)
		{
			AnimationClipInfo tmpAnimationClipInfo;
			if(m_mapAnimationClipInfo.TryGetValue(layerIndex, out tmpAnimationClipInfo))
			{
				// Removing then adding replaces any earlier record on this layer.
				m_mapAnimationClipInfo.Remove(layerIndex);
			}
			tmpAnimationClipInfo = new AnimationClipInfo();
			tmpAnimationClipInfo.layerIndex = layerIndex;
			tmpAnimationClipInfo.name = sourceClipName;
			// beginTime in game seconds is the zero point for the IK pass's normalized time.
			tmpAnimationClipInfo.beginTime = Time.time;
			tmpAnimationClipInfo.IsUseIK = IsUseIK;
			tmpAnimationClipInfo.IsPlay = true;
			tmpAnimationClipInfo.Length = newAnimationClip.length;
			if(tmpAnimationClipInfo.IsUseIK)
			{
				// The IK list is kept only for IK plays; other records hold null.
				tmpAnimationClipInfo.listIKInfo = listIKInfo;
			}
			m_mapAnimationClipInfo.Add(layerIndex, tmpAnimationClipInfo);

			// The override controller's indexer swaps the clip named sourceClipName for the new
			// clip, and assigning the controller makes the Animator use it.
			m_animatorOverrideController[sourceClipName] = newAnimationClip;
			m_animator.runtimeAnimatorController = m_animatorOverrideController;
		}

		/// <summary>
		/// Unity calls this during the IK pass of layers with IK enabled; every recorded layer is
		/// updated each time.
		/// </summary>
		void OnAnimatorIK()
		{
			if(m_animator)
			{
				foreach(KeyValuePair<int, AnimationClipInfo> pair in m_mapAnimationClipInfo)
				{
					CoroutinePlayAnimation(pair.Key);
				}
			}
		}

		void CoroutinePlayAnimation(int layerIndex)
		{
			AnimationClipInfo tmpAnimationClipInfo;
			if(m_mapAnimationClipInfo.TryGetValue(layerIndex, out tmpAnimationClipInfo))
			{
				if(tmpAnimationClipInfo.IsPlay && tmpAnimationClipInfo.IsUseIK)
				{
					float time = Time.time - tmpAnimationClipInfo.beginTime;
					// Elapsed time over clip length, clamped: a 2-second clip 1 second in gives
					// 0.5.
					float normalizedTime = Mathf.Clamp01(time / tmpAnimationClipInfo.Length);
					foreach(IKInfo info in tmpAnimationClipInfo.listIKInfo)
					{
						float weight = info.IKCurve.Evaluate(normalizedTime);
						m_animator.SetIKPositionWeight(info.avatarIKGoal, weight);
						m_animator.SetIKRotationWeight(info.avatarIKGoal, weight);
						if(info.destObjs != null)
						{
							Vector3 destPosition = Vector3.zero;
							Quaternion destRotation = Quaternion.identity;
							// The target is the last entry, in enumeration order, whose key is
							// below the normalized time; with keys 0 and 0.4 at time 0.5 the 0.4
							// transform wins. If no key is below, the goal goes to the origin with
							// identity rotation.
							foreach(KeyValuePair<float, Transform> pair in info.destObjs)
							{
								if(normalizedTime > pair.Key)
								{
									destPosition = pair.Value.position;
									destRotation = pair.Value.rotation;
								}
							}
							m_animator.SetIKPosition(info.avatarIKGoal, destPosition);
							m_animator.SetIKRotation(info.avatarIKGoal, destRotation);
						}
					}
				}				
			}
		}

		bool GetTurnAroundInfoByAngle(out AnimationClip animationClip, out float deltaAngle, List<TurnAroundInfo> listTurnAroundInfo, float destAngle)
		{
			animationClip = null;
			deltaAngle = 0f;

			// Normalizes the angle: positive values become 0 up to 360 (450 becomes 90), others
			// become over 0 up to 360 (-90 becomes 270, 0 and -360 become 360).
			int tmpCount = (int)(destAngle / 360f);
			if(destAngle > 0)
			{
				destAngle -= tmpCount * 360f;
			}
			else
			{
				destAngle -= tmpCount * 360f;
				destAngle = 360 + destAngle;
			}
			// Starting from the full angle means a clip is chosen only if it leaves a smaller
			// remainder.
			deltaAngle = destAngle;

			foreach(TurnAroundInfo info in listTurnAroundInfo)
			{
				if(info.angle > 0)
				{
					// Picks the clip whose angle is nearest; with a target of 100 and clips at 90
					// and 270, the 90 clip leaves a remainder of 10.
					if(Mathf.Abs(deltaAngle) > Mathf.Abs(destAngle - info.angle))
					{
						deltaAngle = destAngle - info.angle;
						animationClip = info.animationClip;
					}
				}
				else
				{
					// Zero and negative clip angles map onto the positive circle: -90 becomes 270
					// and 0 becomes 360; on ties the earlier entry stays, since the test is
					// strict.
					float tmpTurnAroundAngle = 360f + info.angle;
					if(Mathf.Abs(deltaAngle) > Mathf.Abs(destAngle - tmpTurnAroundAngle))
					{
						deltaAngle = destAngle - tmpTurnAroundAngle;
						animationClip = info.animationClip;
					}
				}
			}
			return true;
		}
	}

}
