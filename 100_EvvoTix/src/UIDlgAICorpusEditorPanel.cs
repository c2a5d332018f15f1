/*
 * Wraps a dialog built on the RectTransform uiPanel, which must be assigned before Init runs. Init
 * finds the WebImage and BtnClose children, makes sure WebImage carries an NdrWebUIComponent, and
 * wires the close button. ShowDialog and CloseDialog toggle the panel's visibility.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using EvvoTix;
using EvvoTix.CefHelper;
using UnityEngine.Video;

namespace EvvoTix
{
	public class UIDlgAICorpusEditorPanel
	{
		public RawImage WebImage
		{
			get
			{
				return _webImage;
			}
		}

		private RawImage _webImage = null;

		private Button _btnClose = null;

		public RectTransform uiPanel = null;

		public void CloseDialog()
		{
			if (null != uiPanel)
				uiPanel.gameObject.SetActive(false);
		}
		public void ShowDialog()
		{
			if (null != uiPanel)
			{
				uiPanel.gameObject.SetActive(true);

				uiPanel.SetAsLastSibling();
				// The size is 80% of the current screen in each axis. The manager reads this size
				// when it opens the page, so ShowDialog should run first.
				uiPanel.sizeDelta = new Vector2(Screen.width * 0.8f, Screen.height * 0.8f);
			}
		}
		public bool Init()
		{
			//WebImage
			_webImage = UIUtility.FindDeepChildComp<RawImage>(uiPanel.gameObject, "WebImage");
			// The component is added here so the manager's GetComponent lookup finds it rather
			// than adding another.
			if (null != _webImage && !_webImage.GetComponent<NdrWebUIComponent>())
			{
				_webImage.gameObject.AddComponent<NdrWebUIComponent>();
			}
			//BtnClose
			_btnClose = UIUtility.FindDeepChildComp<Button>(uiPanel.gameObject, "BtnClose");
			if (null != _btnClose)
			{
				_btnClose.onClick.AddListener(OnBtnCloseClick);
			}
			return true;
		}

		private void OnBtnCloseClick()
		{
			CloseDialog();
		}




	}
}
