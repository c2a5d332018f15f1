/*
 * Drives animation events raised on the Animator's GameObject: one jumps the face clip on
 * "MorphLayer" to a set point, and the other two run after a clip reaches its event, either
 * starting the next clip or stopping the Animator. Their rules arrive as comma-separated strings.
 * The count rule keeps per-clip counters in animPlayCountData, and both rules report completion
 * through the public delegates.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace HDAvatarEditer
{
	public class AnimCtrl : MonoBehaviour
	{
		// first,turn to the second frame of FaceAnimClip 
		void PlaySecondFrameAnim(float secondFrameTime)
		{
			Animator m_Animator_0 = this.gameObject.GetComponent<Animator>();
			if(m_Animator_0 == null)
			{
				return;
			}
			int layerIndex = m_Animator_0.GetLayerIndex("MorphLayer");
			// Animator.Play takes a normalized time, so secondFrameTime is a fraction of the clip
			// (0 to 1), not seconds.
			m_Animator_0.Play("FaceAnimClip", layerIndex, secondFrameTime);
		}

		// use time to control playing animation
		// strMessage like"UpClipName,1,0"
		void AnimTimeCtl(string strMessage)
		{
			// Three fields: next clip name, layer index, start offset; int.Parse and float.Parse
			// use the current culture.
			string NextPlayClipName = strMessage.Split(',')[0];
			int layerIndex = int.Parse(strMessage.Split(',')[1]);
			float startOffset = float.Parse(strMessage.Split(',')[2]);
			
			Animator m_Animator_0 = this.gameObject.GetComponent<Animator>();
			if(m_Animator_0 == null)
			{
				return;
			}			
			// A looping state keeps the chain going; a non-looping state ends it.
			if(m_Animator_0.GetCurrentAnimatorStateInfo(layerIndex).loop)
			{
				if(layerIndex == 0)
				{
					// Layer 0 always restarts the next clip from its beginning; other layers start
					// at startOffset, a normalized time.
					m_Animator_0.Play(NextPlayClipName, layerIndex, 0.0f);
				}
				else
				{
					m_Animator_0.Play(NextPlayClipName, layerIndex, startOffset);
				}
				
				if(dele_PlayOnTimeFinished != null)
				{
					dele_PlayOnTimeFinished();
				}
			}
			else
			{
				// Removing this method's events from the clip stops them firing again, and
				// disabling the Animator freezes the pose; the events array is replaced on the
				// clip object itself.
				AnimatorClipInfo[] clipInfo = m_Animator_0.GetCurrentAnimatorClipInfo(layerIndex);
				clipInfo[0].clip.events = clipInfo[0].clip.events
					.Where(x => x.functionName != "AnimTimeCtl")
					.ToArray();
				m_Animator_0.enabled = false;
				
				if(dele_PlayOnTimeFinished != null)
				{
					dele_PlayOnTimeFinished();
				}
			}
			
		}

		/// <summary>
		/// Invoked with no arguments after AnimTimeCtl either chains the next clip or stops the
		/// Animator.
		/// </summary>
		public OnPlayOnTimeFinished dele_PlayOnTimeFinished = null;
		
		
		public OnPlayOnCountFinished dele_PlayOnCountFinished = null;
		// a Dictionary that hold data of the the playing animatio count
		public Dictionary<string, int> animPlayCountData = new Dictionary<string, int>();

		// use count info to control animation playing
		// strMessage like"UpClipName,1,2,UpClipName"
		void AnimCountCtl(string strMessage)
		{
			// Five fields: next clip, layer index, total plays, counter key, start offset;
			// "Walk,1,3,Walk,0.2" replays Walk on layer 1 at 0.2 until the Walk counter reaches 3.
			string NextPlayClipName = strMessage.Split(',')[0];
			int layerIndex = int.Parse(strMessage.Split(',')[1]);
			int total_play_count = int.Parse(strMessage.Split(',')[2]);
			string anim_clip_name = strMessage.Split(',')[3];
			float startOffset = float.Parse(strMessage.Split(',')[4]);
			
			Animator m_Animator_0 = this.gameObject.GetComponent<Animator>();
			if(m_Animator_0 == null)
			{
				return;
			}
			
			// Only an existing counter is incremented; the read below needs the key, so the entry
			// must exist before the first event. Seeded at 0 with total 2: first event gives 1 and
			// replays, second gives 2 and stops.
			if(animPlayCountData.ContainsKey(anim_clip_name))
			{
				animPlayCountData[anim_clip_name]++;	
			}

			if(animPlayCountData[anim_clip_name] >= total_play_count)
			{
				m_Animator_0.enabled = false;

				AnimatorClipInfo[] clipInfo = m_Animator_0.GetCurrentAnimatorClipInfo(layerIndex);
				clipInfo[0].clip.events = clipInfo[0].clip.events
					.Where(x => x.functionName != "AnimCountCtl")
					.ToArray();
				// The counter is dropped, so a later run needs a fresh entry.
				animPlayCountData.Remove(anim_clip_name);
				
				if(dele_PlayOnCountFinished != null)
				{
					dele_PlayOnCountFinished();
				}
			}
			else
			{
				if(layerIndex == 0)
				{
					m_Animator_0.Play(NextPlayClipName, layerIndex, 0.0f);
				}
				else
				{
					m_Animator_0.Play(NextPlayClipName, layerIndex, startOffset);
				}
			}
		}
	}
}
