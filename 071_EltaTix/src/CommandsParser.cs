/*
 * Reads the process command line once, turns recognized switches into a cached CommandsParam, and
 * then acts on that cache. Parse fills the cache, sets the edit-entry flag in Web play mode, and
 * records a statistic when play mode was requested. ApplyCacheCommands opens the cached file, and
 * SendSetupSuccessMsg reports a successful start to the launcher window through the injected
 * sender. Both of those read only the cache, so before Parse runs they find a null path and a zero
 * handle and do nothing. The nested message classes are the JSON payloads sent back to the
 * launcher.
 */
using System;
using ND3DPPTCommon;
using GalroRo;
using SylaTec;
using PriviZo.Statistic;
using UnityEngine;

namespace EltaTix
{
	public class CommandsParser
	{
		/// <summary>
		/// Plain value type, so CommandParam returns a copy. Editing a field of that copy does not
		/// change the parser's cache.
		/// </summary>
		public struct CommandsParam
		{
			public string filePath;
			public int pageIndex;
			public bool hide;
			public IntPtr hwnd;

			//播放模式下，打开文件自动播放 1： 表示以播放模式打开文件，播放当前页 0： 默认打开
			public bool isOpenWithPlayMode;

			public override string ToString()
			{
				return string.Format("FilePath:{0} PageIndex:{1} Hide:{2} Hwnd:{3} isOpenWithPlayMode：{4}",
					filePath, pageIndex, hide, hwnd, isOpenWithPlayMode);
			}
		}

		private ILauncherSender _sender;
		/// <summary>
		/// Until Parse replaces it, filePath is null and hwnd is IntPtr.Zero, which makes
		/// ApplyCommands and SendSetupSuccessMsg no-ops.
		/// </summary>
		private CommandsParam _commandParam = new CommandsParam();


		private bool _isOpenWithPlayMode = false;

		public CommandsParser(ILauncherSender _sender)
		{
			this._sender = _sender;
		}

		public CommandsParam CommandParam
		{
			get { return _commandParam; }
			internal set { _commandParam = value; }
		}

		public bool IsOpenWithPlayMode
		{
			get { return _isOpenWithPlayMode; }
			set { _isOpenWithPlayMode = value; }
		}

		public void Parse()
		{
			try
			{
				// Element 0 is the executable path, so switches are only looked for when there is
				// more than one element.
				string[] args = Environment.GetCommandLineArgs();
				if (args != null)
				{
					if (args.Length > 1)
					{
						for (int i = 0; i < args.Length; i++)
						{
							LogHelper.Log(string.Format("CommandLineArgs {0} {1}", i, args[i]));
						}

						string filepath = string.Empty;
						int page = 0;
						bool hideWindow = false;
						int wndHandle = 0;
						bool bOpenWithPlayMode = false;

						for (int i = 0; i < args.Length; i++)
						{
							// Every argument is lowercased first, so the stored file path is
							// lowercase as well. Switch prefixes match only in lowercase form.
							string _tempArg = args[i].ToLower();
							string fileExt = System.IO.Path.GetExtension(_tempArg);
							if (!string.IsNullOrEmpty(_tempArg))
							{
								// The checks run in this order and the first match wins. Any
								// argument that begins with "--s" sets play mode, whatever follows
								// the prefix.
								if (_tempArg.StartsWith("--s"))
								{
									//播放模式下，打开文件自动播放 1： 表示以播放模式打开文件，播放当前页 0： 默认打开
									bOpenWithPlayMode = true;
								}
								else if (!string.IsNullOrEmpty(fileExt) && fileExt.Contains(".pptx"))
								{
									// Any argument whose extension contains ".pptx" is taken as
									// the file. When several match, the last one is kept.
									filepath = _tempArg.Trim();
								}
								else if (_tempArg.StartsWith("--page"))
								{
									// "--page=3" splits to "3", so page becomes 3. An argument
									// without "=" or with a non-number throws, the outer catch
									// logs it, and the cache keeps its earlier value.
									page = int.Parse(_tempArg.Split('=')[1].Trim());
								}
								else if (_tempArg.StartsWith("--mode"))
								{
									// Only the exact value "hide" after "=" hides the window.
									// "--mode=show" leaves it false.
									hideWindow = "hide".Equals(_tempArg.Split('=')[1], StringComparison.OrdinalIgnoreCase);
								}
								else if (_tempArg.StartsWith("--hwnd"))
								{
									// The handle arrives as a decimal int and is stored as an
									// IntPtr in the cache.
									wndHandle = int.Parse(_tempArg.Split('=')[1].Trim());
								}
							}
						}

						LogHelper.Log("Cls:CommandsParser Func:Parse  filePath:" + filepath
							+ ";pageIndex:" + page
							+ ";hide:" + hideWindow
							+ ";bOpenWithPlayMode:" + bOpenWithPlayMode);


						_commandParam = new CommandsParam()
						{
							filePath = filepath,
							pageIndex = page,
							hide = hideWindow,
							hwnd = new IntPtr(wndHandle),
							isOpenWithPlayMode = bOpenWithPlayMode
						};

						// In Web play mode, launching with no file enters editing. Launching with
						// a file does not.
						if (RunEnvironment.Instance.PlayModeType == PlayModeType.Web)
						{
							if (filepath == string.Empty)
							{
								EditControl.Instance.isEnterEdit = true;
							}
							else
							{
								EditControl.Instance.isEnterEdit = false;
							}
						}


						// Mirrors the parsed flag into the public property. Later code can then
						// read it without touching the struct.
						_isOpenWithPlayMode = _commandParam.isOpenWithPlayMode;
						if (_isOpenWithPlayMode)
						{
							StatisticManager.Instance.StatisticEvent(StatisticEventImpl.Instance.statisticData[StatisticEventType.RightKey_PlayPPT]);
						}
						LogHelper.Log(string.Format("CommandsParser Parse isEnterEdit:{0}, bOpenWithPlayMode:{1} ",
							EditControl.Instance.isEnterEdit, bOpenWithPlayMode));
					}
				}
			}
			catch (Exception e)
			{
				LogHelper.LogError(e, "");
			}
		}




		public void ApplyCacheCommands()
		{
			ApplyCommands(_commandParam);
		}

		/// <summary>
		/// Opening needs a non-negative page and a non-empty path. The page passed on is pageIndex
		/// - 1, so "--page=3" opens index 2 and the default 0 passes -1. The callback clears the
		/// cached path, so a later ApplyCacheCommands does not open the file again.
		/// </summary>
		private void ApplyCommands(CommandsParam param)
		{
			LogHelper.Log("$$ApplyCommands pageIndex:" + param.pageIndex + ";param.filePath:" + param.filePath);
			if (param.pageIndex >= 0 && !string.IsNullOrEmpty(param.filePath))
			{
				OpenFile.OpenSync(param.filePath, () =>
				{
					_commandParam.filePath = string.Empty;
				}, param.pageIndex - 1);
			}
		}

		public void SendSetupSuccessMsg()
		{
			// Nothing is sent unless a nonzero "--hwnd" was parsed and a sender was supplied. The
			// handle is narrowed back to int for the sender.
			if (_commandParam.hwnd != IntPtr.Zero)
			{
				if (_sender != null)
				{
					LauncherMessage msg = new LauncherMessage()
					{
						launchSuccess = true,
					};
					_sender.Send((int)_commandParam.hwnd, msg);
				}
			}
		}

		#region 云课堂情景模式相关消息

		/// <summary>
		/// Acknowledgement returned to the launcher after startup, serialized with event_type 101
		/// and launchSuccess.
		/// </summary>
		private class LauncherMessage : LauncherSendMessage
		{
			public bool launchSuccess;

			public LauncherMessage()
			{
				event_type = 101; // start
			}
		}

		public class InitMessage : LauncherSendMessage
		{
			public InitMessage()
			{
				event_type = 1001; // start
			}
		}

		/// <summary>
		/// The event type comes from the given enum value. allCount is always 3 when built this
		/// way.
		/// </summary>
		public class YanYiMessage : LauncherSendMessage
		{
			public int allCount; // 总数
			public YanYiMessage(LauncherPostMessageType MeTy)
			{
				allCount = 3;
				event_type = (int)MeTy;
			}
		}

		#endregion
	}
}
