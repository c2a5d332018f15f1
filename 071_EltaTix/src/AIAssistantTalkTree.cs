/*
 * Scrollable list control for the talk items: it resets both scrollbars one frame after start,
 * keeps the horizontal bar at zero whenever the UI fitter runs, and renumbers the items through
 * Refresh.
 */
using ND3DPPTCommon;
using PriviZo.UIFitter;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace EltaTix
{
	public class AIAssistantTalkTree : UIListTreeCtrl
	{
		private Scrollbar _scrollBarV;
		private Scrollbar _scrollBarH;

		protected override void Awake()
		{
			base.Awake();
			_scrollBarV = transform.FindComponent<Scrollbar>("Scrollbar Vertical");
			_scrollBarH = transform.FindComponent<Scrollbar>("Scrollbar Horizontal");
		}
		protected override void Start()
		{
			base.Start();
			StartCoroutine(ResetHorizontal());
		}

		IEnumerator ResetHorizontal()
		{
			// Waiting one frame lets the layout settle before the bars are reset.
			yield return null;
			_scrollBarV.value = 0;
			_scrollBarH.value = 0;
		}
		protected override void OnEnable()
		{
			base.OnEnable();
			UIFitterGroupManager.Instance.OnFitter += Instance_OnFitter;
		}

		protected override void OnDisable()
		{
			base.OnDisable();
			UIFitterGroupManager.Instance.OnFitter -= Instance_OnFitter;
		}

		public void Refresh(bool isActivateInput = false)
		{
			var i = 0;
			for (var index = 0; index < TreeRootList.Count; index++)
			{
                (TreeRootList[index].treeItem as AIAssistantTalkItem)?.SetNumber(++i, isActivateInput);
            }
		}



		public void SetScrollBarValue(float value)
		{
			Task.CreateTask(DoSetScrollBarValue(value), true);
		}

		private IEnumerator DoSetScrollBarValue(float value)
		{
			// The 0.2 s delay lets layout finish before the vertical position is applied.
			yield return new WaitForSeconds(0.2f);
			_scrollBarV.value = value;
		}
		private void Instance_OnFitter(float arg1, float arg2)
		{
			_scrollBarH.value = 0;
		}
	}
}
