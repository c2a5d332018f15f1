/*
 * On each enable it finds a descendant Text named Content and stores it. OnDestroy and OnDisable
 * are empty.
 */
using ND3DPPTCommon;
using SylaTec;
using UnityEngine;
using UnityEngine.UI;

namespace EltaTix
{
	internal class DlgModelResourcesTip : MonoBehaviour
	{
		private Text _txtContent = null;
		private void OnEnable()
		{
			_txtContent = transform.FindDeepChildComponent<Text>("Content", true);
		}

		void OnDestroy()
		{

		}

		private void OnDisable()
		{

		}
	}
}
