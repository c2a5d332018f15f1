/*
 * Keeps a registry of upload requests keyed by upload ID, so callers can look them up, change
 * their status, abort one or all, and drop finished ones. Add, delete, clear and stop-all run
 * under one lock, while find and update read and write the dictionary directly.
 */
using HTTPClient.Module;
using System.Collections.Generic;


namespace ResTransfer.TaskMgr
{
	/// <summary>
	/// Status starts as Waiting; the upload service later sets Success or Failded.
	/// </summary>
	public class UploadTask
	{
		/// <summary>
		/// 上传资源ID
		/// </summary>
		public string ResourceID;
		public UploadStatus Status;

		public NDCsHttpRequest csUploadRequest;

		public UploadTask(string resID, NDCsHttpRequest request)
		{
			ResourceID = resID;
			Status = UploadStatus.Waiting;
			csUploadRequest = request;
		}
	}

	public class UploadTaskMgr
	{
		private static UploadTaskMgr instance = null;
		#region 外部接口
		public bool bStopAllUpload = false;
		public int uploadTaskCount = 0;
		#endregion

		/// <summary>
		/// 任务排队管理类（跟后台的资源请求排队不一样）
		/// </summary>
		private Dictionary<string, UploadTask> dicTask;
		private object locker = new object();

		public static UploadTaskMgr Instance
		{
			get
			{
				if (instance == null)
				{
					instance = new UploadTaskMgr();
				}
				return instance;
			}
		}

		public UploadTaskMgr()
		{
			dicTask = new Dictionary<string, UploadTask>();
		}

		#region 增删改、查
		/// <summary>
		/// An empty ID is ignored, and a duplicate ID makes Dictionary.Add throw.
		/// </summary>
		public void AddUploadTask(string id, UploadTask task)
		{
			lock (locker)
			{
				if (string.IsNullOrEmpty(id) == true) return;
				this.dicTask.Add(id, task);
			}
		}

		public void DelUploadTask(string taskID)
		{
			lock (locker)
			{
				if (dicTask.ContainsKey(taskID))
				{
					dicTask.Remove(taskID);
				}
			}
		}

		public void ClearUploadTask()
		{
			lock (locker)
			{
				dicTask.Clear();
			}
		}

		/// <summary>
		/// Replaces only an existing entry; an unknown ID stays absent.
		/// </summary>
		public void UpdateUploadTask(string taskID, UploadTask newTask)
		{
			if (this.FindUploadTask(taskID) == null) return;
			dicTask[taskID] = newTask;

		}

		/// <summary>
		/// 暂停接口
		/// </summary>
		/// <param name="taskID"></param>
		public void StopUploadTask(string taskID)
		{

			UploadTask task = this.FindUploadTask(taskID);
			if (task == null) return;

			// Aborting leaves the task registered; only StopAllUploadTask clears entries after
			// aborting them.
			task.csUploadRequest.Abort();
		}

		public void StopAllUploadTask()
		{
			lock (locker)
			{
				if (this.dicTask != null)
				{
					// The keys are copied first so that the loop does not walk the dictionary that
					// is cleared afterwards.
					List<string> list = new List<string>(this.dicTask.Keys);
					foreach (string key in list)
					{
						UploadTask task = this.FindUploadTask(key);

						task.csUploadRequest.Abort();
					}
				}

				this.dicTask.Clear();
			}
		}

		/// <summary>
		/// 取消接口
		/// </summary>
		/// <param name="taskID"></param>
		public void CancelUploadTask(string taskID)
		{
			//删除任务
			this.DelUploadTask(taskID);
		}

		public UploadTask FindUploadTask(string taskID)
		{
			UploadTask value = null;
			this.dicTask.TryGetValue(taskID, out value);
			return value;
		}

		public void RestartAllUploadTask()
		{
		}

		public void RestartUploadTask(string taskID)
		{
		}

		#endregion

	}
}
