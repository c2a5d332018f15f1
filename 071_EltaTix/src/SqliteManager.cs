/*
 * Keeps backup records and their per-page images in one SQLite database file, data3dppt.db,
 * through a single static SQLiteHelper. InitDB must run first: every other method returns early,
 * or returns an empty list, false or 0, while the helper is null. UnInit destroys the helper so
 * InitDB can open it again. Create methods build the backup and backup_image tables, and insert,
 * update and delete calls go through the helper's column-array API. Queries build SQL text with
 * EscapeSql on string values and map each row into a model. Most backup listings keep only rows
 * from roughly the last month, newest first.
 */
using System;
using SQLiteEditor;
using System.Collections.Generic;
using Mono.Data.Sqlite;
using UnityEngine;

namespace EltaTix
{
	public class SqliteManager
	{
		/// <summary>
		/// Set on every InitDB call, but the helper is built from it only while sqliteHelper is
		/// null.
		/// </summary>
		private static string connectString;
		private static SQLiteHelper sqliteHelper;

		/// <summary>
		/// A null or empty path puts the database in Application.dataPath; any other value is used
		/// as the folder that holds data3dppt.db.
		/// </summary>
		public static void InitDB(string connectPath)
		{
			if (string.IsNullOrEmpty(connectPath))
			{
				connectString = "data source=" + Application.dataPath + "/data3dppt.db";
			}
			else
			{
				connectString = "data source=" + connectPath + "/data3dppt.db";
			}

			// A second InitDB call keeps the existing helper even if the path changed; call UnInit
			// first to switch databases.
			if (sqliteHelper == null)
			{
				sqliteHelper = new SQLiteHelper(connectString);
				LogHelper.Log("SQLiteHelper:" + connectString);
			}

		}

		/// <summary>
		/// 转义SQL字符串中的单引号
		/// </summary>
		private static string EscapeSql(string value)
		{
			// Doubles each single quote so a value stays inside a '...' literal; "it's" becomes
			// "it''s". Null passes through as null.
			return value == null ? null : value.Replace("'", "''");
		}

		/// <summary>
		/// 创建备份表
		/// </summary>
		public static void CreateBackupTable()
		{
			if (sqliteHelper == null) return;
			using (SqliteDataReader reader = sqliteHelper.SelectTable(BackupModel.backupTable))
			{
				// The table is created only when the reader comes back non-null and empty.
				// InsertBackup passes its values in the same order as these column names.
				if (reader != null && !reader.HasRows)
					sqliteHelper.CreateTable(BackupModel.backupTable , new string[] { "backup_id", "file_name", "file_path", "file_size", "page_count", "theme_name", "backup_time", "current_page_id", "status_id", "backups_id", "file_id" }, new string[] { "TEXT", "TEXT", "TEXT", "TEXT", "INT", "DATETIME", "TEXT", "INT", "INT", "TEXT", "TEXT" });
			}
		}

		/// <summary>
		/// 创建备份图片表
		/// </summary>
		public static void CreateBackupImageTable()
		{
			if (sqliteHelper == null) return;
			using (SqliteDataReader reader = sqliteHelper.SelectTable(BackupImageModel.backupImageTable))
			{
				// InsertBackupImage passes its values in this column order: page_num, page_id,
				// backup_id, image_path.
				if (reader != null && !reader.HasRows)
					sqliteHelper.CreateTable(BackupImageModel.backupImageTable,
						new string[] { "page_num", "page_id", "backup_id", "image_path"}, new string[] { "INT", "TEXT", "TEXT", "TEXT" });
			}
		}

		/// <summary>
		/// 插入备份图片数据
		/// </summary>
		/// <param name="imageModel"></param>
		public static void InsertBackupImage(BackupImageModel imageModel)
		{
			if (imageModel == null) return;
			if (sqliteHelper == null) return;
			// The page number is turned into a string because the helper takes all values as
			// strings.
			sqliteHelper.Insert(BackupImageModel.backupImageTable, new string[] { Convert.ToString(imageModel.pageNum),imageModel.pageId,imageModel.backupId,imageModel.imagePath});
		}

		/// <summary>
		/// 插入备份 传入备份Model
		/// </summary>
		/// <param name="model"></param>
		public static void InsertBackup(BackupModel model)
		{
			if (model == null) return;
			if (sqliteHelper == null) return;
			// Eleven values in the backup table's column order, ending with backups_id from
			// backupFilesId and then file_id.
			sqliteHelper.Insert(BackupModel.backupTable, new string[] { model.backupId, model.fileName, model.filePath, model.fileSize, Convert.ToString(model.pageCount), model.themeName
				, model.backupTime, Convert.ToString(model.currentPageId) , Convert.ToString(model.statusId) ,model.backupFilesId,model.fileId});
		}

		/// <summary>
		/// 更新备份的尺寸 自动缩小场景数时使用
		/// </summary>
		/// <param name="model"></param>
		public static void UpdateBackup(BackupModel model)
		{
			if (model == null) return;
			if (String.IsNullOrEmpty(model.backupId)) return; 
			if (sqliteHelper == null) return;
			// Only page_count changes, on the row whose backup_id equals model.backupId; an empty
			// backupId returns before any update.
			sqliteHelper.Update(BackupModel.backupTable,new string[] { "page_count" }, new string[] { Convert.ToString(model.pageCount) }, "backup_id", "=", model.backupId);
		}

		/// <summary>
		/// 更新备份的状态 状态异常时使用
		/// </summary>
		/// <param name="model"></param>
		public static void UpdateBackupStatus(BackupModel model)
		{
			if (model == null) return;
			if (String.IsNullOrEmpty(model.backupFilesId)) return;
			if (sqliteHelper == null) return;
			// Keyed on backups_id rather than backup_id, so every row that shares
			// model.backupFilesId gets the new status_id.
			sqliteHelper.Update(BackupModel.backupTable, new string[] { "status_id" }, new string[] { Convert.ToString(model.statusId) }, "backups_id", "=", model.backupFilesId);
		}

		/// <summary>
		/// 删除备份 
		/// </summary>
		/// <param name="model"></param>
		public static void DeleteBackup(BackupModel model)
		{
			if (model == null) return;
			if (String.IsNullOrEmpty(model.backupId)) return;
			if (sqliteHelper == null) return;
			// Removes only the backup rows for this backupId; the image rows go through
			// DeleteBackupImage.
			sqliteHelper.DeleteAND(BackupModel.backupTable, new string[] { "backup_id" }, new string[] { "=" }, new string[] { model.backupId});
		}

		/// <summary>
		/// 删除备份图片 
		/// </summary>
		/// <param name="model"></param>
		public static void DeleteBackupImage(BackupModel model)
		{
			if (model == null) return;
			if (String.IsNullOrEmpty(model.backupId)) return;
			if (sqliteHelper == null) return;
			// Takes a BackupModel but deletes from backup_image, matching its backup_id column.
			sqliteHelper.DeleteAND(BackupImageModel.backupImageTable, new string[] { "backup_id" }, new string[] { "=" }, new string[] { model.backupId });
		}

		public static List<BackupModel> SelectBackupModel(string keyword)
		{
			// "1=1" lets each optional filter be appended with a leading " and" whether or not the
			// keyword filter came before it.
			string commandText = "SELECT * FROM backup where 1=1 ";
			if (!string.IsNullOrEmpty(keyword))
			{
				// The escaped keyword sits between % wildcards, so "plan" matches any file_name
				// that contains "plan".
				commandText += string.Format(" and file_name like '%{0}%'", EscapeSql(keyword));
			}
			// SQLite's datetime('now', ...) gives a window from one month back plus one day up to
			// one day ahead of now.
			commandText += " and backup_time between datetime('now', '-1 month', '+1 day') and datetime('now','+1 day')"; // 最近1个月
			// file_name desc only orders rows whose backup_time is equal.
			commandText += " order by backup_time desc , file_name desc ";// 时间倒序
			List<BackupModel> backupModelList = new List<BackupModel>();
			if (sqliteHelper == null) return backupModelList;
			using (SqliteDataReader reader = sqliteHelper.ExecuteQuery(commandText))
			{
				// HasRows is checked before each Read; an empty result leaves the list empty.
				while (reader != null && reader.HasRows && reader.Read())
				{
					BackupModel model = new BackupModel();
					model.backupId = reader.GetString(reader.GetOrdinal("backup_id"));
					model.fileName = reader.GetString(reader.GetOrdinal("file_name"));
					model.filePath = reader.GetString(reader.GetOrdinal("file_path"));
					model.fileSize = reader.GetString(reader.GetOrdinal("file_size"));
					model.pageCount = reader.GetInt32(reader.GetOrdinal("page_count"));
					model.themeName = reader.GetString(reader.GetOrdinal("theme_name"));
					// Reformatted to "yyyy-MM-dd HH:mm:ss" so callers get the same text whatever
					// the culture.
					model.backupTime = reader.GetDateTime(reader.GetOrdinal("backup_time")).ToString("yyyy-MM-dd HH:mm:ss");
					model.currentPageId = reader.GetInt32(reader.GetOrdinal("current_page_id"));
					model.statusId = reader.GetInt32(reader.GetOrdinal("status_id"));
					// file_id is not read here, so fileId is left unset; of these queries only
					// SelectBackup reads it.
					model.backupFilesId = reader.GetString(reader.GetOrdinal("backups_id"));

					backupModelList.Add(model);
				}
			}

			return backupModelList;
		}

		/// <summary>
		/// 获取 某个PPT文件对应的备份数据
		/// </summary>
		/// <param name="fileId"></param>
		/// <returns></returns>
		public static List<BackupModel> SelectBackups(string fileId)
		{
            string commandText = "SELECT * FROM backup where 1=1 ";
            // The file_id filter is always added, and the same one-month window and ordering as
            // SelectBackupModel follow.
            commandText += string.Format(" and file_id = '{0}'", EscapeSql(fileId));
            commandText += " and backup_time between datetime('now', '-1 month', '+1 day') and datetime('now','+1 day')"; // 最近1个月
            commandText += " order by backup_time desc , file_name desc ";// 时间倒序

            List<BackupModel> backupModelList = new List<BackupModel>();
			if (sqliteHelper == null) return backupModelList;

			using (SqliteDataReader reader = sqliteHelper.ExecuteQuery(commandText))
			{
				while (reader != null && reader.HasRows && reader.Read())
				{
					BackupModel model = new BackupModel();
					model.backupId = reader.GetString(reader.GetOrdinal("backup_id"));
					model.fileName = reader.GetString(reader.GetOrdinal("file_name"));
					model.filePath = reader.GetString(reader.GetOrdinal("file_path"));
					model.fileSize = reader.GetString(reader.GetOrdinal("file_size"));
					model.pageCount = reader.GetInt32(reader.GetOrdinal("page_count"));
					model.themeName = reader.GetString(reader.GetOrdinal("theme_name"));
					model.backupTime = reader.GetDateTime(reader.GetOrdinal("backup_time")).ToString("yyyy-MM-dd HH:mm:ss");
					model.currentPageId = reader.GetInt32(reader.GetOrdinal("current_page_id"));
					model.statusId = reader.GetInt32(reader.GetOrdinal("status_id"));
					model.backupFilesId = reader.GetString(reader.GetOrdinal("backups_id"));

					backupModelList.Add(model);
				}
			}

			return backupModelList;
		}

		/// <summary>
		/// 获取所有需要删除的备份ID（超过一个月时间的）
		/// </summary>
		/// <returns></returns>
		public static List<BackupModel> SelectOutMonthBackupModel()
		{
			// Strictly older than one month before now, with no keyword or file filter; used to
			// find rows due for removal.
			string commandText = "SELECT * FROM backup where 1=1 and backup_time < datetime('now', '-1 month')";
			List<BackupModel> backupModelList = new List<BackupModel>();
			if (sqliteHelper == null) return backupModelList;
			using (SqliteDataReader reader = sqliteHelper.ExecuteQuery(commandText))
			{
				while (reader != null && reader.HasRows && reader.Read())
				{
					BackupModel model = new BackupModel();
					model.backupId = reader.GetString(reader.GetOrdinal("backup_id"));
					model.fileName = reader.GetString(reader.GetOrdinal("file_name"));
					model.filePath = reader.GetString(reader.GetOrdinal("file_path"));
					model.fileSize = reader.GetString(reader.GetOrdinal("file_size"));
					model.pageCount = reader.GetInt32(reader.GetOrdinal("page_count"));
					model.themeName = reader.GetString(reader.GetOrdinal("theme_name"));
					model.backupTime = reader.GetDateTime(reader.GetOrdinal("backup_time")).ToString("yyyy-MM-dd HH:mm:ss");
					model.currentPageId = reader.GetInt32(reader.GetOrdinal("current_page_id"));
					model.statusId = reader.GetInt32(reader.GetOrdinal("status_id"));
					model.backupFilesId = reader.GetString(reader.GetOrdinal("backups_id"));
					backupModelList.Add(model);
				}
			}

			return backupModelList;
		}

		/// <summary>
		/// 所有的备份数据
		/// </summary>
		/// <returns></returns>
		public static List<BackupModel> SelectBackupAll()
		{
			// No filter or ordering: every row comes back in whatever order SQLite returns it.
			string commandText = "SELECT * FROM backup;";
			List<BackupModel> backupModelList = new List<BackupModel>();
			if (sqliteHelper == null) return backupModelList;
			using (SqliteDataReader reader = sqliteHelper.ExecuteQuery(commandText))
			{
				while (reader != null && reader.HasRows && reader.Read())
				{
					BackupModel model = new BackupModel();
					model.backupId = reader.GetString(reader.GetOrdinal("backup_id"));
					model.fileName = reader.GetString(reader.GetOrdinal("file_name"));
					model.filePath = reader.GetString(reader.GetOrdinal("file_path"));
					model.fileSize = reader.GetString(reader.GetOrdinal("file_size"));
					model.pageCount = reader.GetInt32(reader.GetOrdinal("page_count"));
					model.themeName = reader.GetString(reader.GetOrdinal("theme_name"));
					model.backupTime = reader.GetDateTime(reader.GetOrdinal("backup_time")).ToString("yyyy-MM-dd HH:mm:ss");
					model.currentPageId = reader.GetInt32(reader.GetOrdinal("current_page_id"));
					model.statusId = reader.GetInt32(reader.GetOrdinal("status_id"));
					model.backupFilesId = reader.GetString(reader.GetOrdinal("backups_id"));

					backupModelList.Add(model);
				}
			}
			return backupModelList;
		}

		/// <summary>
		/// 查找指定的备份Id的备份图片数据
		/// </summary>
		/// <param name="backupId"></param>
		/// <returns></returns>
		public static List<BackupImageModel> SelectBackupImageModel(string backupId)
		{
			// Returns every page image stored for one backup; pageNum is read as an integer and
			// the other fields as text.
			string commandText = string.Format("SELECT * FROM backup_image where backup_id='{0}';", EscapeSql(backupId));
			List<BackupImageModel> backupModelList = new List<BackupImageModel>();
			if (sqliteHelper == null) return backupModelList;
			using (SqliteDataReader reader = sqliteHelper.ExecuteQuery(commandText))
			{
				while (reader != null && reader.HasRows && reader.Read())
				{
					BackupImageModel model = new BackupImageModel();
					model.backupId = reader.GetString(reader.GetOrdinal("backup_id"));
					model.pageNum = reader.GetInt32(reader.GetOrdinal("page_num"));
					model.pageId = reader.GetString(reader.GetOrdinal("page_id"));
					model.imagePath = reader.GetString(reader.GetOrdinal("image_path"));
					backupModelList.Add(model);
				}
			}
			return backupModelList;
		}

		/// <summary>
		/// 查询是否存在指定的备份Id和页id的缩略图
		/// </summary>
		/// <param name="backupId"></param>
		/// <param name="pageId"></param>
		/// <returns></returns>
		public static bool ExistBackupImage(string backupId, string pageId)
		{
			bool exist = false;
			// Matches on both backup_id and page_id; only whether any row comes back is used.
			string commandText = string.Format("SELECT * FROM backup_image where backup_id='{0}' and page_id='{1}';", EscapeSql(backupId), EscapeSql(pageId));
			List<BackupImageModel> backupModelList = new List<BackupImageModel>();
			if (sqliteHelper != null)
			{
				using (SqliteDataReader reader = sqliteHelper.ExecuteQuery(commandText))
				{
					if (reader != null)
						exist = reader.HasRows;
				}
			}
			return exist;
		}

		/// <summary>
		/// 获取最新的3个备份 按文件分组 后的最新3条
		/// </summary>
		/// <returns></returns>
		public static List<BackupModel> SelectBackup(string backupsId)
		{
			// The inner query keeps status_id=1 rows for one backups_id ordered newest first; the
			// outer query groups them by file_id, so at most one row per file comes back, capped
			// at 3 rows.
			string commandText = string.Format("SELECT * FROM (SELECT * FROM backup as b where b.status_id=1 and b.backups_id='{0}'  order by b.backup_time desc) as backup_temp group by backup_temp.file_id limit 3;", EscapeSql(backupsId));
			List<BackupModel> backupModelList = new List<BackupModel>();
			if (sqliteHelper == null) return backupModelList;
			using (SqliteDataReader reader = sqliteHelper.ExecuteQuery(commandText))
			{
				while (reader != null && reader.HasRows && reader.Read())
				{
					BackupModel model = new BackupModel();
					model.backupId = reader.GetString(reader.GetOrdinal("backup_id"));
					model.fileName = reader.GetString(reader.GetOrdinal("file_name"));
					model.filePath = reader.GetString(reader.GetOrdinal("file_path"));
					model.fileSize = reader.GetString(reader.GetOrdinal("file_size"));
					model.pageCount = reader.GetInt32(reader.GetOrdinal("page_count"));
					model.themeName = reader.GetString(reader.GetOrdinal("theme_name"));
					// Unlike the other queries this uses the default DateTime.ToString(), so the
					// text follows the current culture.
					model.backupTime = reader.GetDateTime(reader.GetOrdinal("backup_time")).ToString();
					model.currentPageId = reader.GetInt32(reader.GetOrdinal("current_page_id"));
					model.statusId = reader.GetInt32(reader.GetOrdinal("status_id"));
					model.backupFilesId = reader.GetString(reader.GetOrdinal("backups_id"));
					model.fileId = reader.GetString(reader.GetOrdinal("file_id"));
					backupModelList.Add(model);
				}
			}
			return backupModelList;
		}

		public static bool IsAbnormal(string fileId)
		{
			// True when any row for this fileId has status_id 1, the same status SelectBackup
			// filters on.
			string commandText = string.Format("SELECT * FROM backup where status_id=1 and file_id='{0}' limit 1 offset 0;", EscapeSql(fileId));
			List<BackupModel> backupModelList = new List<BackupModel>();
			if (sqliteHelper == null) return false;
			using (SqliteDataReader reader = sqliteHelper.ExecuteQuery(commandText))
			{
				return reader.HasRows;
			}
		}

		/// <summary>
		/// 查找该文件是否备份过
		/// </summary>
		/// <param name="fileId"></param>
		/// <returns></returns>
		public static bool IsBackup(string fileId)
		{
			// Any exception in building or running the query is logged and the method falls
			// through to return false.
			try
			{
				string commandText = string.Format("SELECT * FROM backup where file_id='{0}' limit 1 offset 0;", EscapeSql(fileId));

				if (sqliteHelper != null)
				{
					using (SqliteDataReader reader = sqliteHelper.ExecuteQuery(commandText))
					{

						return reader.HasRows;
					}
				}
			}
			catch (Exception e)
			{
				LogHelper.Log(e.ToString());
			}
			return false;
		}

		/// <summary>
		/// 关键词查询
		/// </summary>
		/// <param name="keyword">关键词</param>
		/// <param name="callBack">返回 token 关键词 datas</param>
		/// <param name="limit">限制条数 默认5条</param>
		/// <returns></returns>
		public static int SearchKey(string keyword, Action<int, string, string[]> callBack, int limit = 5)
		{
			// 0 is returned when the database is not open and the callback is not invoked.
			int token = 0;
			if (sqliteHelper == null) return token;
			string commandText = "SELECT * FROM backup where 1=1 ";
			if (!string.IsNullOrEmpty(keyword))
			{
				commandText += string.Format(" and file_name like '%{0}%'", EscapeSql(keyword));
			}
			commandText += " and backup_time between datetime('now', '-1 month', '+1 day') and datetime('now','+1 day')"; // 最近1个月
			// limit is written into the SQL as an integer; with the default 5 at most five file
			// names come back.
			commandText += string.Format(" order by backup_time desc , file_name desc limit {0} offset 0 ", limit);// 时间倒序


			using (SqliteDataReader reader = sqliteHelper.ExecuteQuery(commandText))
			{
				List<string> sr = new List<string>();
				while (reader != null && reader.HasRows && reader.Read())
				{
					string str = reader.GetString(reader.GetOrdinal("file_name"));
					sr.Add(str);
				}
				// The token is the reader object's hash code, passed to the callback with the
				// keyword and the names, and also returned.
				token = reader.GetHashCode();
				string[] resultDatas = sr.ToArray();
				// With no callback the token is still returned and the names are dropped.
				if (callBack == null) return token;

				callBack(token, keyword, resultDatas);
			}

			return token;
		}

		//数据库操作结束
		public static void UnInit()
        {
			// Destroy runs on the helper and the field is then cleared, so later calls return
			// early until InitDB builds a new helper.
			if(sqliteHelper != null)
            {
				sqliteHelper.Destroy();
				sqliteHelper = null;
            }
        }

    }
}
