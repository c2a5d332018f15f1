/*
 * Thin static wrappers that send messages to LogHelper at Info, Warning or Error level. Each
 * Format variant runs string.Format on its arguments first and then forwards the result at the
 * same level as the plain variant.
 */
using PriviZo.DataProvider;
using UnityEngine;

namespace _3DPPT_IMAGE
{
/// <summary>
/// 日志类
/// 提供LogInfo,LogWarning,LogError三种基础日志
/// 每种日志都提供带参数的带"Format"后缀的方法,对应string.Format的用法
/// </summary>
class Log
{
	/// <summary>
	/// msg must not be null, because ToString is called on it before forwarding.
	/// </summary>
	public static void LogInfo(object msg)
	{

		LogHelper.Log (msg.ToString (), LogHelper.LogType.Info);
	}
	public static void LogInfoFormat(string msg, params object[] args)
	{
		// The format string must match args, or string.Format throws before anything is logged.
		msg = string.Format (msg, args);
		LogHelper.Log (msg.ToString (), LogHelper.LogType.Info);
	}
	public static void LogWarning(object msg)
	{
		LogHelper.Log (msg.ToString (), LogHelper.LogType.Warning);
	}
	public static void LogWarningFormat(string msg, params object[] args)
	{
		msg = string.Format (msg, args);
		LogHelper.Log (msg.ToString (), LogHelper.LogType.Warning);
	}
	public static void LogError(object msg)
	{
		LogHelper.Log (msg.ToString (), LogHelper.LogType.Error);
	}
	public static void LogErrorFormat(string msg, params object[] args)
	{
		msg = string.Format (msg, args);
		LogHelper.Log (msg.ToString (), LogHelper.LogType.Error);
	}
}
}
