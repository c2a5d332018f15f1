/*
 * Turns a set of resource files and thumbnail images into one upload request per item, all sent to
 * a single upload URL derived from the session in the server reply. Every request is registered as
 * an UploadTask in UploadTaskMgr under the item's upload ID. The callbacks of one call share two
 * local structures. A result list grows until its count matches the number of items sent, and then
 * finished receives a successful UploadResult. A progress map keyed by upload ID is passed whole
 * to progressActions on each change. A failing item marks its task Failded and reports an error
 * through finished at once.
 */
using System;
using System.Collections.Generic;
using ResTransfer.Common.HttpClient;
using ResTransfer.RequestInterface;
using ResTransfer.TaskMgr;
using HTTPClient.Module;

namespace ResTransfer.RequestService
{
	class UploadFileData
	{
	}

	/// <summary>
	/// Describes one item to send. File items carry a FileTag and an empty LogoTag, thumbnails the
	/// reverse, and both take dist_path from the server reply and scope 1.
	/// </summary>
	internal class UploadData
	{
		public string DistPath;
		public string LocalPath;
		public string FileTag;
		public string LogoTag;
		public int Scope;
		public string UploadID;

		public UploadData(string dist, string local, string fileTag, string logoTag, int scope, string uploadID)
		{
			this.DistPath = dist;
			this.LocalPath = local;
			this.FileTag = fileTag;
			this.LogoTag = logoTag;
			this.Scope = scope;

			this.UploadID = uploadID;
		}
	}

	/// <summary>
	/// Holds no state apart from the lazily created shared instance; each call to UploadFiles keeps
	/// its own bookkeeping in locals captured by its callbacks.
	/// </summary>
	internal class ResUploadService
	{
		private static ResUploadService instance = null;
		public static ResUploadService Instance
		{
			get
			{
				if (instance == null)
				{
					instance = new ResUploadService();
				}
				return instance;
			}
		}

		/// <summary>
		/// Sends resource files and thumbnails together, and success is reported only once results
		/// for every item in both lists have arrived; for example, 2 files and 1 thumbnail finish
		/// on the third successful callback.
		/// </summary>
		public void UploadFiles(List<FileInfoData> listFiles, List<LogoInfoItem> listLogoFiles, UploadResponceBody urlResponseData, UploadFinished finished, UploadProgressActions progressActions)
		{
			Uri url;
			List<UploadData> listData;

			// The empty-input error is reported only when both lists are null and a finished
			// callback exists; empty but non-null lists do not take this path.
			if (listFiles == null && listLogoFiles == null && finished != null)
			{
				UploadResult value = new UploadResult();
				value.bSuccess = false;
				value.ErrMsg = "上传资源文件和缩略图文件为空";
				finished.Invoke(value);
				return;
			}

			// lastRate and actions are shared by all requests of this call, so progressActions
			// receives the latest progress of every item reported so far, not just the one that
			// changed.
			float lastRate = 0;
			url = CSRequestInterface.GetRealUploadUrl(urlResponseData.session_id, false);

			UploadResult uploadResult = new UploadResult();
			List<UploadFileResult> uploadFiles = new List<UploadFileResult>();
			listData = new List<UploadData>();
			Dictionary<string, float> actions = new Dictionary<string, float>();

			if (listFiles != null && listFiles.Count != 0)
			{
				for (int i = 0; i < listFiles.Count; i++)
				{
					
					UploadData data = new UploadData(urlResponseData.dist_path, listFiles[i].strFilePath, listFiles[i].GetFileTag(),
						"", 1, listFiles[i].strUploadID);
					listData.Add(data);
				}
			}
			if (listLogoFiles != null && listLogoFiles.Count != 0)
			{
				for (int i = 0; i < listLogoFiles.Count; i++)
				{
					LogoInfoItem logoData = listLogoFiles[i];
					UploadData data = new UploadData(urlResponseData.dist_path, logoData.strFilePath, "",
						logoData.GetLogoTag(), 1, logoData.strUploadID);
					listData.Add(data);
				}
			}


			// strUploadID and data are taken per iteration, so each pair of callbacks closes over
			// its own item.
			for (int i = 0; i < listData.Count; i++)
			{
				UploadData data = listData[i];
				string strUploadID = data.UploadID;
				NDCsHttpRequest csRequest = CSRequestInterface.UploadToCS(url, data,
				(UploadFileResult uploadFileResult) =>
				{
					// A null result, a false bSuccess or any error text all count as failure;
					// finished then runs with bSuccess false for this item, and runs again for
					// each later failing item.
					if (uploadFileResult == null || uploadFileResult.bSuccess == false || string.IsNullOrEmpty(uploadFileResult.FileUploadErrMsg) == false)
					{
						UploadTask task = UploadTaskMgr.Instance.FindUploadTask(strUploadID);
						if (task != null)
						{
							task.Status = UploadStatus.Failded;
							UploadTaskMgr.Instance.UpdateUploadTask(strUploadID, task);
						}

						uploadResult.bSuccess = false;
						uploadResult.ErrMsg = "上传出错， Path：" + data.LocalPath + ", ResourceId :" + urlResponseData.uuid;
						finished.Invoke(uploadResult);
						return;
					}
					else
					{
						UploadTask task = UploadTaskMgr.Instance.FindUploadTask(strUploadID);
						if (task != null)
						{
							task.Status = UploadStatus.Success;
							UploadTaskMgr.Instance.UpdateUploadTask(strUploadID, task);
						}

						// Successful tasks are removed from the manager, so only waiting or failed
						// uploads stay registered.
						UploadTaskMgr.Instance.DelUploadTask(strUploadID);
						uploadFiles.Add(uploadFileResult);
						uploadResult.uploadFileResults = uploadFiles;

						// Picks the expected total from whichever lists hold items: files only,
						// thumbnails only, or both counts added together.
						if (listLogoFiles == null || listLogoFiles.Count == 0)
						{
							if (listFiles.Count == uploadResult.uploadFileResults.Count)
							{
								uploadResult.bSuccess = true;
								finished.Invoke(uploadResult);
							}
						}
						else if (listFiles == null || listFiles.Count == 0)
						{
							if (listLogoFiles.Count == uploadResult.uploadFileResults.Count)
							{
								uploadResult.bSuccess = true;
								finished.Invoke(uploadResult);
							}
						}
						else if (listFiles.Count + listLogoFiles.Count == uploadResult.uploadFileResults.Count)
						{
							uploadResult.bSuccess = true;
							finished.Invoke(uploadResult);
						}

					}
				},
				(float progress) =>
				{
					if (Math.Abs(progress - lastRate) > float.MinValue)
					{
						lastRate = progress;
						actions[strUploadID] = progress;
						progressActions(actions);
					}
				});

				// The task is registered after UploadToCS returns the request, under the same
				// upload ID that the callbacks use to look it up.
				UploadTask uploadTask = new UploadTask(urlResponseData.uuid, csRequest); ;
				UploadTaskMgr.Instance.AddUploadTask(strUploadID, uploadTask);
			}
		}

		/// <summary>
		/// Files-only variant of the flow above; it finishes successfully when the result count
		/// equals listFiles.Count.
		/// </summary>
		public void UploadFiles(List<FileInfoData> listFiles, UploadResponceBody urlResponseData, UploadFinished finished, UploadProgressActions progressActions)
		{
			Uri url;

			// Only a null list is rejected here, and only when finished is set.
			if (listFiles == null && finished != null)
			{
				UploadResult value = new UploadResult();
				value.bSuccess = false;
				value.ErrMsg = "资源文件为空";

				finished.Invoke(value);
				return;
			}

			float lastRate = 0;
			url = CSRequestInterface.GetRealUploadUrl(urlResponseData.session_id, false);

			UploadResult uploadResult = new UploadResult();
			List<UploadFileResult> uploadFiles = new List<UploadFileResult>();
			Dictionary<string, float> actions = new Dictionary<string, float>();
			for (int i = 0; i < listFiles.Count; i++)
			{
				string strUploadID = listFiles[i].strUploadID;
				UploadData data = new UploadData(urlResponseData.dist_path, listFiles[i].strFilePath, listFiles[i].GetFileTag(),
					"", 1, strUploadID);

				NDCsHttpRequest csRequest = CSRequestInterface.UploadToCS(url, data,
				(UploadFileResult uploadFileResult) =>
				{
					if (uploadFileResult == null || uploadFileResult.bSuccess == false || string.IsNullOrEmpty(uploadFileResult.FileUploadErrMsg) == false)
					{
						UploadTask task = UploadTaskMgr.Instance.FindUploadTask(strUploadID);
						if (task != null)
						{
							task.Status = UploadStatus.Failded;
							UploadTaskMgr.Instance.UpdateUploadTask(strUploadID, task);
						}

						uploadResult.bSuccess = false;

						uploadResult.ErrMsg = "上传出错， Path：" + data.LocalPath + ", ResourceId :" + urlResponseData.uuid;
						finished.Invoke(uploadResult);
						return;
					}
					else
					{
						UploadTask task = UploadTaskMgr.Instance.FindUploadTask(strUploadID);
						if (task != null)
						{
							task.Status = UploadStatus.Success;
							UploadTaskMgr.Instance.UpdateUploadTask(strUploadID, task);
						}

						UploadTaskMgr.Instance.DelUploadTask(strUploadID);
						uploadFiles.Add(uploadFileResult);
						uploadResult.uploadFileResults = uploadFiles;
						if (listFiles.Count == uploadResult.uploadFileResults.Count)
						{
							uploadResult.bSuccess = true;
							finished.Invoke(uploadResult);
						}
					}
				},
				(float progress) =>
				{
					if (Math.Abs(progress - lastRate) > float.MinValue)
					{
						lastRate = progress;
						actions[strUploadID] = progress;
						progressActions(actions);
					}
				});

				UploadTask uploadTask = new UploadTask(urlResponseData.uuid, csRequest); ;
				UploadTaskMgr.Instance.AddUploadTask(strUploadID, uploadTask);
			}
		}
	}
}
