using System.IO;
using Mono.Data.Sqlite;

namespace SQLitePlugin
{
    /// <summary>
    /// A cache of decoded image frames in an SQLite file: one row a frame (index, size, delay, pixel bytes). Written
    /// from a decoding thread and read from a playing thread, so every call holds the one connection's lock.
    /// </summary>
    public class ImageDB
    {
        private readonly object sync = new object();
        private SqliteConnection connection;
        private string table;

        public void Init(string path, string dbName, string tableName)
        {
            lock (sync)
            {
                table = tableName;
                connection = new SqliteConnection("Data Source=" + Path.Combine(path, dbName));
                connection.Open();
                using (SqliteCommand command = connection.CreateCommand())
                {
                    command.CommandText = "CREATE TABLE IF NOT EXISTS " + table
                        + " (FrameIndex INTEGER PRIMARY KEY, Width INTEGER, Height INTEGER, Delay REAL, Data BLOB)";
                    command.ExecuteNonQuery();
                }
            }
        }

        public void CacheImageData(int index, int width, int height, float delay, byte[] data)
        {
            lock (sync)
            {
                using (SqliteCommand command = connection.CreateCommand())
                {
                    command.CommandText = "INSERT OR REPLACE INTO " + table + " VALUES (@index, @width, @height, @delay, @data)";
                    command.Parameters.AddWithValue("@index", index);
                    command.Parameters.AddWithValue("@width", width);
                    command.Parameters.AddWithValue("@height", height);
                    command.Parameters.AddWithValue("@delay", delay);
                    command.Parameters.AddWithValue("@data", data);
                    command.ExecuteNonQuery();
                }
            }
        }

        /// <summary>The frame's bytes, or null when it is not cached (or the cache never opened).</summary>
        public byte[] GetCacheImgData(int index)
        {
            lock (sync)
            {
                if (connection == null)
                {
                    return null;
                }
                using (SqliteCommand command = connection.CreateCommand())
                {
                    command.CommandText = "SELECT Data FROM " + table + " WHERE FrameIndex = @index";
                    command.Parameters.AddWithValue("@index", index);
                    return command.ExecuteScalar() as byte[];
                }
            }
        }

        public void Release()
        {
            lock (sync)
            {
                if (connection != null)
                {
                    connection.Close();
                    connection.Dispose();
                    connection = null;
                }
            }
        }
    }
}
