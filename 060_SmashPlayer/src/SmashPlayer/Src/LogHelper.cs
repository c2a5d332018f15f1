/*
 * Static logger that prefixes each message with its level and local time. It writes the line to a
 * per-day file and, in the desktop editors and on Android, to the Unity console. Initialize must
 * run first: it sets the directory, the retention days and the switch-file path, decides whether
 * console output is allowed, then purges old files. Each public Log call builds the head, appends
 * the text and hands the result to both writers.
 */
using System;
using System.Text;
using System.IO;
using UnityEngine;

namespace SmashPlayer.Src {
	/// <summary>
	/// 日志辅助类
	/// </summary>
	public class LogHelper 
	{
		public enum LogType
		{
			Info = 0,

			Warning = 1,

			Error = 2,
		}

		/// <summary>
		/// Shared across threads so that appends from concurrent callers are serialized.
		/// </summary>
		private static object locker = new object();

		private static string logDirectoryPath = string.Empty;

		private static int logMaxCacheDays = 5;

		private static string logMarkFile = "log.config";

		/// <summary>
		/// File logging is on only while this file exists under the app root. The check runs on
		/// every write, so creating or deleting the file toggles logging at run time.
		/// </summary>
		private static string logMarkFilePath = string.Empty;

		/// <summary>
		/// False until Initialize, and the switch path is empty until then, so earlier log calls
		/// reach neither the console nor a file.
		/// </summary>
		private static bool isCanWriteConsole = false;

		/// <summary>
		/// 初始化
		/// </summary>
		/// <param name="appRootDirPath">appRootDirPath</param>
		/// <param name="logDirPath">logDirPath</param>
		/// <param name="maxCacheDays">maxCacheDays</param>
		public static void Initialize( string appRootDirPath, string logDirPath, int maxCacheDays ) {
			logDirectoryPath = logDirPath;

			logMaxCacheDays = maxCacheDays;

			logMarkFilePath = Path.Combine( appRootDirPath, logMarkFile );

			isCanWriteConsole = ( Application.platform == RuntimePlatform.OSXEditor || Application.platform == RuntimePlatform.WindowsEditor ||
			                     Application.platform == RuntimePlatform.Android );

			// Must follow the field assignments, because it reads logDirectoryPath and
			// logMaxCacheDays.
			DeleteOutdatedFile();
		}
		
		/// <summary>
		/// 获取日志目录
		/// </summary>
		/// <returns></returns>
		public static string GetLogDirectory() {
			return logDirectoryPath;
		}

		/// <summary>
		/// 记录文本日志
		/// </summary>
		/// <param name="message">消息</param>
		public static void Log( string message, LogType logType = LogType.Info ) {

			string logPath = Path.Combine( logDirectoryPath, LogFileName() );

			string logHead = LogHead( logType );

			string logContent = logHead + message;

			WirteLogFile( logPath, logContent );

			WriteConsole( logContent, logType );
		}

		public static void LogError( System.Exception e, string message = "" ) {
			
			string logPath = Path.Combine( logDirectoryPath, LogFileName() );

			string logHead = LogHead( LogType.Error );

			// The exception's source, message and stack trace follow the caller's message on new
			// lines, joined by CRLF.
			string logContent = logHead + message + "\r\n" + string.Format( "Target:{0},Message:{1}\r\n{2}", e.Source, e.Message, e.StackTrace );
			
			WirteLogFile( logPath, logContent );

			WriteConsole( logContent, LogType.Error );
		}

		/// <summary>
		/// 记录文本日志
		/// </summary>
		/// <param name="message">消息</param>
		public static void LogError( string message ) {

			string logPath = Path.Combine( logDirectoryPath, LogFileName() );

			string logHead = LogHead( LogType.Error );

			string logContent = logHead + message;

			WirteLogFile( logPath, logContent );
			
			WriteConsole( logContent, LogType.Error );
		}


		/// <summary>
		/// 记录日志
		/// </summary>
		/// <param name="moduleName">模块名</param>
		/// <param name="className">类名</param>
		/// <param name="methodName">方法名</param>
		/// <param name="desc">详细描述</param>
	    /// <param name="timeSpan">方法耗时</param>
		public static void Log( string moduleName, string className, string methodName, string desc, float timeSpan, LogType logType = LogType.Info ) {

			string logPath = Path.Combine( logDirectoryPath, LogFileName() );

			string logHead = LogHead( logType );

			//使用JSON格式记录日志，以便后续的处理
			StringBuilder logContentBuilder = new StringBuilder();

			// Null or empty fields are left out, and each one written ends in a comma. TimeSpan
			// always comes last without a comma, so no trailing comma appears. For example, module
			// "Net", empty others and 1.5 give {"Module":"Net","TimeSpan":"1.5"}.
			logContentBuilder.Append( "{" );

			if ( !string.IsNullOrEmpty( moduleName ) ) {
				logContentBuilder.Append( string.Format( "\"Module\":\"{0}\",", moduleName ) );
			}

			if ( !string.IsNullOrEmpty( className ) ) {
				logContentBuilder.Append( string.Format( "\"Class\":\"{0}\",", className ) );
			}

			if ( !string.IsNullOrEmpty( methodName ) ) {
				logContentBuilder.Append( string.Format( "\"Method\":\"{0}\",", methodName ) );
			}

			if ( !string.IsNullOrEmpty( desc ) ) {
				logContentBuilder.Append( string.Format( "\"Desc\":\"{0}\",", desc ) );
			}

			logContentBuilder.Append( string.Format( "\"TimeSpan\":\"{0}\"", timeSpan ) );

			logContentBuilder.Append( "}" );

			string logContent = logHead + logContentBuilder.ToString();

			WirteLogFile( logPath, logContent );

			WriteConsole( logContent, logType );
		}

		private static string LogHead( LogType logType ) {
			// Yields "Log", the level name, the time as yyyy:MM:dd HH:mm:ss and a colon; the
			// message is appended directly after it.
			return string.Format( "Log {0} {1}:", logType, DateTime.Now.ToString( "yyyy:MM:dd HH:mm:ss" ), logType );
		}


		/// <summary>
		/// 写入日志文件
		/// </summary>
		/// <param name="logPath">日志文件路径</param>
		/// <param name="logContent">日志内容</param>
		private static void WirteLogFile( string logPath, string logContent ) {

			//写文件日志开关，需要建立日志开关文件
			if ( string.IsNullOrEmpty( logMarkFilePath ) || !File.Exists( logMarkFilePath ) ) {
				return;
			}

			// Before Initialize the directory is empty, so nothing is written.
			if ( string.IsNullOrEmpty( logDirectoryPath ) || string.IsNullOrEmpty( logPath ) || string.IsNullOrEmpty( logContent ) ) {
				return;
			}

			lock ( locker ) {
				try {

					// An existing file is opened for appending in UTF-8. Otherwise the directory
					// is created first and AppendText creates the file.
					if ( File.Exists( logPath ) ) {
						using ( StreamWriter write = new StreamWriter( logPath, true, Encoding.UTF8 ) ) {
							write.WriteLine( logContent );
						}
					} else {

						//检查并创建文件目录
						if ( !Directory.Exists( logDirectoryPath ) ) {
							Directory.CreateDirectory( logDirectoryPath );
						}

						//创建日志文件
						FileInfo fileInfo = new FileInfo( logPath );

						using ( StreamWriter write = fileInfo.AppendText() ) {
							write.WriteLine( logContent );
						}
					}

				} catch ( Exception e ) {
					// A failed write is reported to the Unity console and does not propagate to
					// the caller.
					Debug.LogError( e );
				}
			}
		}

		private static void WriteConsole( string logContent, LogType logType ) {

			if ( !isCanWriteConsole ) {
				return;
			}

			if ( string.IsNullOrEmpty( logContent ) ) {
				return;
			}

			switch ( logType ) {
				case LogType.Info:
				Debug.Log( logContent );
				break;

				case LogType.Warning:
				Debug.LogWarning( logContent );
				break;

				case LogType.Error:
				Debug.LogError( logContent );
				break;
			}
		}

		/// <summary>
		/// 删除日志文件
		/// </summary>
		private static void DeleteOutdatedFile() {

			if ( string.IsNullOrEmpty( logDirectoryPath ) || !Directory.Exists( logDirectoryPath ) ) {
				return;
			}

			string[] filePathList = Directory.GetFiles( logDirectoryPath );

			if ( filePathList == null ) {
				return;
			}

			for ( int num = 0; num < filePathList.Length; num++ ) {

				FileInfo fileInfo = new FileInfo( filePathList[num] );

				// Age is counted in whole days, truncated. With 5 cache days, a file 5 days 23
				// hours old stays and one 6 days old is deleted. Every file in the directory is
				// checked, whatever its extension.
				if ( Mathf.Abs( ( DateTime.Now - fileInfo.CreationTime ).Days ) > logMaxCacheDays ) {
					try {
						fileInfo.Delete();
					} catch ( Exception e ) {
						// A failed delete is logged, and the loop continues with the next file.
						LogHelper.LogError( e );
					}
				}
			}
		}

		/// <summary>
		/// 日志文件名称
		/// </summary>
		private static string LogFileName() {
			// One file per local calendar day, so a running session switches to a new file after
			// midnight.
			return string.Format( "{0}.log", DateTime.Now.ToString( "yyyyMMdd" ) );
		}

	}
}
