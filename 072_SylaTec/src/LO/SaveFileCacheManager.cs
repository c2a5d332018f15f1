/*
 * Keeps a SQLite table of saved files, each identified by file name plus last-write time to the
 * second, so callers can ask whether a file on disk matches a recorded save. The database opens
 * lazily on the first Update or ExistFile and needs the static cacheDirectory to be set first.
 * PreDelete queues removal of an old file's row, and Update runs every queued delete before
 * inserting the new file's row. Any execution error releases the helper, so the next call opens
 * the database again.
 */
using System;
using System.IO;
using SQLiteEditor;
using Mono.Data.Sqlite;
using ND3DPPTCommon;

namespace SylaTec.LO
{
public sealed class SaveFileCacheManager
{
    private static SaveFileCacheManager _inst;

    private static readonly object _locker=new object();

    /// <summary>
    /// Relative path under cacheDirectory, combined in Init.
    /// </summary>
    private static readonly string DbName = "SaveFile/SaveFile.db";

    //缓存一张表 FILE_INFO
    private static readonly string TableName = "FILE_INFO";

    private SQLiteHelper _helper;

    public static string cacheDirectory;  
    
    private SaveFileCacheManager()
    { 
    }

    /// <summary>
    /// Double-checked locking: the outer check skips the lock once the instance exists.
    /// </summary>
    public static SaveFileCacheManager Instance
    {
        get
        {
            if (_inst == null)
            {
                lock (_locker)
                {
                    if (_inst == null)
                    {
                        _inst = new SaveFileCacheManager();
                    }
                }
            }

            return _inst;
        }
    }

    private bool Init()
    {
        if (string.IsNullOrEmpty(cacheDirectory))
        {
            return false;
        }

        try
        {
            var dbFilePath =Path.Combine(cacheDirectory, DbName);
            // Existence is checked before the connection is opened, and only a database file that
            // did not exist gets the table created.
            var isNewDB = !File.Exists(dbFilePath);
            if (isNewDB)//文件不存在
            {
                var dirPath = Path.GetDirectoryName(dbFilePath);
                if (!Directory.Exists(dirPath))
                {
                    Directory.CreateDirectory(dirPath);
                }
            }
            string connectionString = null;
            // The connection string format depends on the platform.
            if (PlatformUtility.IsAndroid)
            {
                connectionString = "URI=file:" + dbFilePath;
            }
            else
            {
                //pc
                connectionString = "data source=" + dbFilePath;
            }

            _helper = new SQLiteHelper(connectionString);
            if (isNewDB)
            {
                CreateTable();
            }

            return true;
        }
        catch (Exception e)
        {
            UnityEngine.Debug.LogError("SaveFileCacheManager Init Error:" + e);
            Release();
            return false;
        }
    }

    private void CreateTable()
    {
        var sql = string.Format(@"CREATE TABLE {0} 
(
ID              INTEGER     PRIMARY KEY AUTOINCREMENT,
FILE_NAME        TEXT    NOT NULL,
LASTWRITE_TIME   TEXT    NOT NULL
)", TableName);
        Excute(sql);
    }

    /// <summary>
    /// Returns null when no helper exists or the query throws; a throw also releases the helper,
    /// forcing Init again on the next public call.
    /// </summary>
    private SqliteDataReader Excute(string command)
    {
        try
        {
            return _helper?.ExecuteQuery(command);
        }
        catch (Exception e)
        {
            Release();
            UnityEngine.Debug.LogError("SaveFileCacheManager Excute Error:"+e);
            return null;
        }
    }

    /// <summary>
    /// Doubles single quotes so a value can sit inside a quoted SQL literal, for example it's.pptx
    /// becomes it''s.pptx.
    /// </summary>
    private static string EscapeSql(string value)
    {
        return value?.Replace("'", "''");
    }

    /// <summary>
    /// Delete closures accumulate across PreDelete calls until Update runs and clears them.
    /// </summary>
    private Action _deleteAction;

    public void PreDelete(string oldFilepath)
    {
        // Name and time are read now, so the row still matches even if the old file is overwritten
        // or removed before Update; nothing is queued if the file does not exist.
        if (GetFileInfo(oldFilepath, out var filename, out var lastWriteTime))
        {
            _deleteAction += () =>
            {
                var sql = string.Format("DELETE FROM {0} WHERE FILE_NAME='{1}' AND LASTWRITE_TIME='{2}'",
                    TableName, EscapeSql(filename), EscapeSql(lastWriteTime));
                Excute(sql);
            };
        }
    }
    
    public void Update(string newFilepath)
    {

        if (_helper == null)
        {
            if (!Init())
            {
                return;
            }
        }

        //先执行Delete
        if (_deleteAction != null)
        {
            // Deletes run before the insert, so saving over the same file swaps its old row for
            // the new one.
            _deleteAction();
            _deleteAction = null;
        }
        //后执行insert
        Insert(newFilepath);
    }

    private void Insert(string filePath)
    {
        if (GetFileInfo(filePath, out var filename, out var lastWriteTime))
        {
            var sql = string.Format("INSERT INTO {0}(FILE_NAME,LASTWRITE_TIME) VALUES('{1}','{2}')",
                TableName, EscapeSql(filename), EscapeSql(lastWriteTime));
            Excute(sql);
        }
    }

    public bool ExistFile(string filePath)
    {
        if (_helper == null)
        {
            if (!Init())
            {
                return false;
            }
        }
        var exist = false;
        if (GetFileInfo(filePath, out var filename, out var lastWriteTime))
        {
            // A match needs both the name and the second-precision time, so a file rewritten since
            // it was recorded no longer counts.
            var sql = string.Format("SELECT COUNT(0) FROM {0} WHERE FILE_NAME='{1}' AND LASTWRITE_TIME='{2}'",
                TableName, EscapeSql(filename), EscapeSql(lastWriteTime));
            var reader = Excute(sql);
            // Excute returns null on failure.
            if (reader != null && reader.Read())
            {
                exist = reader.GetInt32(0) > 0;
            }
        }

        return exist;
    }

    public void Release()
    {
        if (_helper != null)
        {
            lock (_locker)
            {
                if (_helper != null)
                {
                    _helper.Destroy();
                    _helper = null;
                }
            }
        }
    }

    private bool GetFileInfo(string filepath,out string filename,out string lastWriteTime)
    {
        filename = lastWriteTime = null;
        if (string.IsNullOrEmpty(filepath))
        {
            return false;
        }
        var fileinfo = new FileInfo(filepath);
        if (!fileinfo.Exists)
        {
            return false;
        }

        filename = fileinfo.Name;
        // Local time truncated to seconds; two writes within the same second produce the same
        // value.
        lastWriteTime = fileinfo.LastWriteTime.ToString("yyyy-MM-dd HH:mm:ss");
        return true;
    }

}
}
