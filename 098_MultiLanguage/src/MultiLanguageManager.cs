/*
 * Keeps a lazily created single instance that maps keys to display text, read from
 * "<directory>/<language>.ini" files decoded as GB2312. Initialize stores the directory and passes
 * the current language to SetLanguage. SetLanguage reloads the table only when the language
 * changes or the table is empty, then raises the change event. On the Windows editor and player
 * the file is read synchronously. On other platforms a WWW coroutine fills the table later and
 * raises the event again when it finishes.
 */
using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using ND3DPPTCommon;
using UnityEngine;

namespace MultiLanguage
{
	public class MultiLanguageManager
	{
		private static object locker =new object();
		/// <summary>
		/// Set back to null by Release, so the next Instance access builds a fresh, empty manager.
		/// </summary>
		private static MultiLanguageManager instance =null;

		/// <summary>
		/// key:ini文件对应的字符串索引；
		/// value：ini对应索引对应的字符串文字
		/// </summary>
		private Dictionary<string,string> _dicStrDef = new Dictionary<string, string>();
		private string _currentLanguageType = string.Empty;

		private string languageDirectory = string.Empty;

		private WeakEvent<EventHandler> weakOnLanguageChanged = new WeakEvent<EventHandler>();

		public static MultiLanguageManager Instance
		{
			get
			{
				if (instance == null)
				{
					lock (locker)
					{
						// The second check inside the lock stops two threads that both saw null
						// from each creating an instance.
						if (instance == null)
						{
							instance = new MultiLanguageManager();
						}
					}
				}

				return instance;
			}
		}

		/// <summary>
		/// 返回当前语言类型
		/// </summary>
		public string  CurrentLanguageType
		{
			get{return _currentLanguageType;}
		}

		private MultiLanguageManager()
		{

		}

		/// <summary>
		/// 初始化配置文件目录坐标
		/// </summary>
		public void Initialize(string languageDirectory)
		{
			this.languageDirectory = languageDirectory;

			//需要重新刷新一下语音路径
			if (_currentLanguageType != null)
			{
				//加载多语言文件
				SetLanguage(_currentLanguageType);
			}

			Debug.Log(string.Format("MultiLanguage Initialize language directory {0}", languageDirectory));
		}

		public void Release()
		{
			// This object keeps its language and subscribers, but later Instance calls get a new
			// manager without them.
			languageDirectory = string.Empty;

			_dicStrDef.Clear();

			instance = null;
		}

		/// <summary>
		/// 设置当前使用的语言资源
		/// </summary>
		public void SetLanguage(string languageType)
		{
			if (languageType == null)
				return;

			bool needLoad = false;
			// Example: with language "a" loaded and entries present, SetLanguage("a") does
			// nothing, while SetLanguage("b") reloads the table and raises the event.
			if (_currentLanguageType != languageType)
			{
				needLoad = true;
			}
			else if (_dicStrDef.Count == 0)
			{
				//需要加载一下，可能刚调用过Initialize()方法
				needLoad = true;
			}

			if (needLoad)
			{
				_currentLanguageType = languageType;
				//因为加载方式不同，因此将后续代码放到加载方法中
				LoadLanguageRes();

				// On non-Windows platforms the table is still empty at this point because loading
				// runs in a coroutine.
				weakOnLanguageChanged.Raise(this, EventArgs.Empty);
			}
		}

		/// <summary>
		/// 根据语言设置加载语言资源
		/// </summary>
		private void LoadLanguageRes()
		{
			try
			{
				// Cleared first so keys from the previous language do not linger. Until a load
				// completes, GetStringByID returns the keys themselves.
				_dicStrDef.Clear();
				string path = GetLanguageResPath(_currentLanguageType);
				if (IsWindows())
				{
					if(!String.IsNullOrEmpty(path) && File.Exists(path))
					{
						string[] strArray = File.ReadAllLines(path, System.Text.Encoding.GetEncoding("GB2312"));
						for(int i = 0; i < strArray.Length; i++)
						{
							AnalysisLine(strArray[i]);
						}
					}
				}
				else
				{
					// Loading is deferred to a coroutine, so this method returns before any entry
					// is parsed.
					Task.CreateTask(WWWLoadConfig(path), true);
				}

				return;
			}
			catch (Exception e)
			{
				Debug.Log(string.Format("Target:{0},Message:{1}\r\n{2}", e.Source, e.Message, e.StackTrace));
			}
		}

		private void AnalysisLine(string strLine)
		{
			if (!string.IsNullOrEmpty(strLine))
			{
				// The line splits at the first '=', so "k=A=B" stores key "k" with value "A=B".
				// Lines starting with '#' or lacking '=' are skipped, keys and values are not
				// trimmed, and a later duplicate key overwrites an earlier one.
				int nIndex = strLine.IndexOf('=');
				if(strLine[0] != '#' && nIndex >= 0)
				{
					_dicStrDef[strLine.Substring(0, nIndex)] = strLine.Substring(nIndex + 1);
				}
			}
		}

		private IEnumerator WWWLoadConfig(string path)
		{
			WWW www = new WWW(path);
			yield return www;

			if (string.IsNullOrEmpty(www.error))
			{
				try
				{
					string contents = System.Text.Encoding.GetEncoding("GB2312").GetString(www.bytes);
					using (var sr = new StringReader(contents))
					{
						string line;
						while ((line = sr.ReadLine()) != null)
						{
							AnalysisLine(line);
						}
					}
				}
				catch (Exception ex)
				{
					Debug.LogException(ex);
				}
				finally
				{
					// The event is raised even when decoding throws partway, so listeners refresh
					// with whatever lines were parsed. A WWW error raises no event.
					weakOnLanguageChanged.Raise(this, EventArgs.Empty);
				}
			}
			else
			{
				Debug.LogError("Load Multilingual Config Error." + www.error + "   " + path);
			}
		}

		/// <summary>
		/// 获取资源文件的路径
		/// </summary>
		private string GetLanguageResPath(string language)
		{
			string path = string.Empty;
			string dir = languageDirectory;

			if (!string.IsNullOrEmpty(language))
			{
				// Example: directory "Lang" and language "x" give "Lang/x.ini". An empty language
				// leaves the path empty.
				path = string.Format("{0}/{1}.ini", dir, language);
			}

			return path;
		}

		/// <summary>
		/// 根据KEY值获得对应的语言字符串
		/// </summary>
		/// <param name="key">ini数据文件中对应的KEY</param>
		public string GetStringByID(string key)
		{
			// A missing or empty key returns the key itself, so untranslated text shows its key
			// instead of null.
			string value = key;

			if (!string.IsNullOrEmpty(key) && _dicStrDef.ContainsKey(key))
			{
				value = _dicStrDef[key];
			}

			return value;
		}

		/// <summary>
		/// 获的一个key的value的值，存在返回true，否则false
		/// </summary>
		public bool TryGetStringByID(string key , out string value)
		{
			// value stays null whenever false is returned.
			value = null;
			if (!string.IsNullOrEmpty(key) && _dicStrDef.ContainsKey(key))
			{
				value = _dicStrDef[key];
				return true;
			}
			return false;
		}

		/// <summary>
		/// 语言改变事件
		/// </summary>
		public event EventHandler OnLanguageChanged
		{
			add
			{
				// The subscriber is held weakly, so a collected subscriber object stops receiving
				// calls without unsubscribing.
				weakOnLanguageChanged.Add(value);
			}
			remove
			{
				weakOnLanguageChanged.Remove(value);
			}
		}
		//------------------------------------------------------------------------------------
		/// <summary>
		/// 是否为windows系统
		/// </summary>
		private bool IsWindows()
		{
			return (Application.platform == RuntimePlatform.WindowsEditor ||
				    Application.platform == RuntimePlatform.WindowsPlayer);
		}

	}
}
