/*
 * A singleton that opens the corpus editor page inside a panel's RawImage and later sends
 * JavaScript commands to that page. CreateWebImage builds the URL and appends the login tokens and
 * user ID. It then finds or adds an NdrWebUIComponent on the panel's WebImage, caches it, and
 * opens the URL at the panel's size. SendJsCommand does nothing until that cached component
 * exists.
 */
using CEF;
using EvvoTix;
using EvvoTix.CefHelper;
using PriviZo.Network.Login;
using UnityEngine;

namespace EvvoTix
{
	public class AICorpusEditorMgr
	{
		private static AICorpusEditorMgr _instance;
		/// <summary>
		/// The instance is created on first access and is never replaced.
		/// </summary>
		public static AICorpusEditorMgr Instance
		{
			get
			{
				if (null == _instance)
				{
					_instance = new AICorpusEditorMgr();
				}
				return _instance;
			}
		}
		public void CreateWebImage(UIDlgAICorpusEditorPanel uiAICorpusPanel)
		{
			if (null != uiAICorpusPanel)
			{
				string url = string.Format("https://{0}?hide_side_nav={1}&app_id={2}#/ai/my-product?", AICorpusEditorHelper.AICorpusEditorHost, "true",AICorpusEditorHelper.AIAPP_ID);
				bool isLogin = PriviZo.Network.Login.LoginModule.Instance.isLogin;


				// The tokens follow the "#/ai/my-product?" part, so they become query pairs inside
				// the URL fragment. They are not escaped.
				url = url + "access_token=" + PriviZo.Network.Login.LoginModule.Instance.GetAccessToken() + "&mac_key=" + PriviZo.Network.Login.LoginModule.Instance.GetMackey() + "&refresh_token=" +
					PriviZo.Network.Login.LoginModule.Instance.GetRefreshToken()
					+ "&user_id=" + PriviZo.Network.Login.LoginModule.Instance.GetUserId();
				
				// The component is looked up only while the cache is empty. After that, later
				// calls reuse it even when a different panel is passed.
				if(null == _webUIComponnet && null != uiAICorpusPanel.WebImage)
				{
					_webUIComponnet = uiAICorpusPanel.WebImage.transform.GetComponent<NdrWebUIComponent>();
					if (!_webUIComponnet)
					{
						_webUIComponnet = uiAICorpusPanel.WebImage.gameObject.AddComponent<NdrWebUIComponent>();
					}
				}

				
				if (null != _webUIComponnet && !string.IsNullOrEmpty(url))
				{
					// The pixel size is the panel's sizeDelta truncated to int. After ShowDialog
					// on a 1920x1080 screen this is 1536x864.
					_webUIComponnet.OpenUrl(url, (int)uiAICorpusPanel.uiPanel.sizeDelta.x, (int)uiAICorpusPanel.uiPanel.sizeDelta.y, UrlType.Custom);
				}
				return;
			}
			Debug.LogError("UIDlgAICorpusEditorPanel is null");
		}
		private NdrWebUIComponent _webUIComponnet = null;

		public void SendJsCommand(string arg1,string arg2)
		{
			if (null != _webUIComponnet)
			{
				string result = "createCommand('"+ EscapeJs(arg1)+"','"+ EscapeJs(arg2)+"')";
				_webUIComponnet.ExecuteJs(result);
			}
		}

		private static string EscapeJs(string value)
		{
			if (null == value)
			{
				return string.Empty;
			}
			// Backslashes are doubled first so the backslashes added by the later replacements are
			// not doubled again. For example, it's becomes it\'s.
			return value.Replace("\\", "\\\\").Replace("'", "\\'").Replace("\r", "\\r").Replace("\n", "\\n");
		}
	}
	


}
