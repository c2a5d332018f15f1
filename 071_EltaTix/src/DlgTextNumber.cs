/*
 * Pops up a picker for a text number style next to an anchor rect, showing either the mark grid or
 * the identifier grid of TextNumberContainer items. Hovering an item sends Preview to the caller.
 * Leaving it sends Cancel with the style that was current when the panel opened. Clicking sends
 * Set, logs a statistics event and closes the dialog. After the pointer leaves the container,
 * previews are locked, and a later hover waits half a second before unlocking and previewing.
 */
using System.Collections;
using System.Collections.Generic;
using SylaTec;
using PriviZo;
using PriviZo.FlyingText3D;
using PriviZo.Statistic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace EltaTix
{
	[UIResInfo(ResPath = "ThirdPlugins/3DPPTEditor/dlgtextnumber.ab")]
    public class DlgTextNumber : DlgModelBase,ILockPreview,IModal
	{
		public enum State
		{
			Preview,
			Set,
			Cancel,
			CancelAndClosePanel
		}
		
		
        
		/// <summary>
		/// Grid slot of the style active when the panel was shown; Cancel reports this slot's style
		/// again.
		/// </summary>
		private int _oldIndex = 0;
		private bool _isMarke = false;
		/// <summary>
		/// ShowTextNumberPanel adds callbacks here with +=, so they accumulate until OnExit clears
		/// them.
		/// </summary>
		private System.Action<TextNumberType, State> _onTextNumberChange;
		
		
		
		
		private RectTransform _containerRT;
		private TextNumberContainer _makeContainer;
		private TextNumberContainer _identifierContainer;
		
		/// <summary>
		/// Pending delayed unlock started by a hover while locked; null when nothing is waiting.
		/// </summary>
		private Coroutine _unlockPreviewCoroutine = null;
		
		
		protected override void OnEnter()
		{
			base.OnEnter();
			IsAutoClose = true;
			_containerRT = transform.Find("Container") as RectTransform;
			Transform makeTran = transform.Find("Container/Mark");
			Transform identifierTran = transform.Find("Container/Identifier");
			
			// Both grids share the same three handlers and tell themselves apart by the isMark
			// flag the container passes back.
			_makeContainer = makeTran.GetOrAddComponent<TextNumberContainer>();
			_makeContainer.isMark = true;
			_makeContainer.onMouseEnter += OnMouseEnterItem;
			_makeContainer.onMouseExit += OnMouseExitItem;
			_makeContainer.onMouseClick += OnMouseClickItem;
			
			_identifierContainer = identifierTran.GetOrAddComponent<TextNumberContainer>();
			_identifierContainer.isMark = false;
			_identifierContainer.onMouseEnter += OnMouseEnterItem;
			_identifierContainer.onMouseExit += OnMouseExitItem;
			_identifierContainer.onMouseClick += OnMouseClickItem;

			// Leaving the whole container locks preview, so items crossed on the way back in do
			// not preview at once.
			PointerExitEventListener.Get(_containerRT.gameObject).AddListener(OnMouseExitDlg);  
			isLock = false;
			RegisterModal();
		}
		
		protected override void OnExit()
		{
			base.OnExit();
			_onTextNumberChange = null;
			UnregisterModal();
		}

		/// <summary>
		/// Must run after OnEnter, which sets the container fields. It places the container at the
		/// screen point of the anchor's bottom-left world corner (corner 0), shows only the grid
		/// that matches isMark and checks the slot for numberType.
		/// </summary>
		public void ShowTextNumberPanel(RectTransform anchorRT,bool isMark,TextNumberType numberType,System.Action<TextNumberType, State> action)
		{

			Vector3[] worldCorners = new Vector3[4];
			anchorRT.GetWorldCorners(worldCorners);
			var position = RectTransformUtility.WorldToScreenPoint(SylaTec.CameraManager.UICamera, worldCorners[0]);
			_containerRT.anchoredPosition = position;
			
			_oldIndex = GetTextNumberIndex(isMark, numberType);
			_isMarke = isMark;
			if (isMark)
			{
				_makeContainer.gameObject.SetActive(true);
				_identifierContainer.gameObject.SetActive(false);
				_makeContainer.SelectIndex(_oldIndex);
			}
			else
			{
				_makeContainer.gameObject.SetActive(false);
				_identifierContainer.gameObject.SetActive(true);
				_identifierContainer.SelectIndex(_oldIndex);
			}
			
			
			_onTextNumberChange += action;
		}

		private void OnMouseEnterItem(bool isMark, int index)
		{
			if (isLock)
			{
				StopWatiUnlockPreview();
				_unlockPreviewCoroutine = StartCoroutine(WaitUnlockPreview(isMark,index));
			}
			else
			{
				_isPreview = true;
				_onTextNumberChange?.Invoke(GetTextNumberType(isMark, index), State.Preview); 
			}
		}

		private void OnMouseExitItem(bool isMark, int index)
		{
			// Cancel is sent only if a Preview was sent, so leaving an item during a locked hover
			// reports nothing.
			if (_isPreview)
			{
				_isPreview = false;
				_onTextNumberChange?.Invoke(GetTextNumberType(isMark, _oldIndex), State.Cancel); 
			}
		}

		private bool _isPreview = false;
		private void OnMouseClickItem(bool isMark, int index)
		{
			// Clearing the flag first stops a later exit event from sending Cancel after the Set.
			_isPreview = false;
			if (_onTextNumberChange != null)
			{
				_onTextNumberChange.Invoke(GetTextNumberType(isMark, index), State.Set); 
				//统计
                Dictionary<string, string> keyValuePairs = new Dictionary<string, string>();
                if (isMark)
                {
                    keyValuePairs.Add("MarkName", GetTextNumberType(isMark, index).ToString());
                    StatisticManager.Instance.StatisticEventMap(StatisticEventImpl.Instance.
                        statisticData[StatisticEventType.TextPanel_TextMark], keyValuePairs);
                }
                else
                {
                    keyValuePairs.Add("NumberName", GetTextNumberType(isMark, index).ToString());
                    StatisticManager.Instance.StatisticEventMap(StatisticEventImpl.Instance.
                        statisticData[StatisticEventType.TextPanel_TextNumberMark], keyValuePairs);
                }
			}
			
			// The dialog closes on every click, even when no callback is registered.
			UIManager.Instance.Close(this);
		}
		/// <summary>
		/// Maps a style to a grid slot. Mark styles use their enum value directly, and values above
		/// 7 fall back to 0. Identifier styles use the value minus 7, and negative results fall
		/// back to 0. For example, an identifier style with value 9 gives slot 2.
		/// </summary>
		private int GetTextNumberIndex(bool isMark, TextNumberType numberType)
		{
			int index;
			if (numberType == TextNumberType.None)
			{
				index = 0;
			}
			else
			{
				if (isMark)
				{
					index = (int)numberType;
					if (index>7)
					{
						index = 0;
					}
				}
				else
				{
					index = (int)numberType - 7;
					if (index<0)
					{
						index = 0;
					}
				}
			}
			return index;
		}
		/// <summary>
		/// Reverses GetTextNumberIndex. Slot 0 is None, mark slot n is enum value n, and identifier
		/// slot n is value 7 + n, so identifier slot 2 gives 9.
		/// </summary>
		private TextNumberType GetTextNumberType(bool isMark,int index)
		{
			if (index==0)
			{
				return TextNumberType.None;
			}
			if (isMark)
			{
				return (TextNumberType)index;
			}
			else
			{
				return (TextNumberType)(7 + index);
			}
		}
		
		
		private void OnMouseExitDlg(PointerEventData eventData)
		{
			LockPreview();
		}

		/// <summary>
		/// After 0.5 s the lock is lifted and the hover is replayed, which now takes the unlocked
		/// branch and sends Preview.
		/// </summary>
		IEnumerator WaitUnlockPreview(bool isMark, int index)
		{
			yield return new WaitForSeconds(0.5f);
			UnlockPreview();
			OnMouseEnterItem(isMark, index);
			_unlockPreviewCoroutine = null;
		}

		private void StopWatiUnlockPreview()
		{
			if (_unlockPreviewCoroutine != null)
			{
				StopCoroutine(_unlockPreviewCoroutine);
				_unlockPreviewCoroutine = null;
			}
		}
		
		#region ILockPreview
		public bool isLock { get; set; }
		/// <summary>
		/// Also stops any pending delayed unlock, so it cannot turn previews back on after the
		/// pointer has left.
		/// </summary>
		public void LockPreview()
		{
			isLock = true;
			StopWatiUnlockPreview();
		}

		public void UnlockPreview()
		{
			isLock = false;
		}
		#endregion
		
		#region IModal
		public void RegisterModal()
		{
			ModalProxy.Instance.RegisterModal(this);
		}

		public void UnregisterModal()
		{
			ModalProxy.Instance.UnregisterModal(this);
		}
		#endregion
	}
}
