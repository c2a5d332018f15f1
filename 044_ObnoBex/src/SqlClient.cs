/*
 * Maps classes marked with the Table and Column attributes onto one SQLite database by reflection,
 * building CREATE, INSERT, SELECT, UPDATE and DELETE text that callers finish and run through
 * small builder objects. SqlClient.Instance holds the one shared connection, and Init must open it
 * before any builder runs: without it ExecuteQuery throws, and write commands return having done
 * nothing. A builder's DoCommandSync runs its text on the calling thread, while DoCommandAsync
 * puts it into a static queue that DoNext drains one command at a time on background threads.
 * Every use of the connection happens under the static locker, and batch inserts carry a marker
 * that sends them into a single transaction.
 */
using System.Collections.Generic;
using System;
using System.Data;
using Mono.Data.Sqlite;
using System.Reflection;
using System.Threading;
using System.Text;

namespace ObnoBex
{
    /// <summary>
    /// Marks a property for mapping; the stored name is the SQL column used in CREATE TABLE, in
    /// INSERT and in the ordinal lookup of DoRead, and properties without it are ignored by all of
    /// them.
    /// </summary>
    public sealed class Column : System.Attribute
    {
        public readonly string column;
        public Column(string column)
        {
            this.column = column;
        }
    }
    /// <summary>
    /// Names the SQL table for a class; every builder reads it with GetCustomAttributes(...)[0], so
    /// a class without it makes that index throw before any SQL is built.
    /// </summary>
    public sealed class Table : System.Attribute
    {
        public readonly string table;
        public Table(string table)
        {
            this.table = table;
        }
    }
    /// <summary>
    /// Only INTEGER, TEXT and REAL are produced, by GetColTypeByType, and their enum names are
    /// written straight into the CREATE TABLE text through ToString.
    /// </summary>
    public enum ColType
    {
        INTEGER,	//有符号整数  
        TEXT,		//字符串  
        REAL,		//浮点类型  
        NULL,		//null类型  
    }
    public enum OperateType
    {
        None = 0,
        CreateTable = 1,
        Select = 2,
        Insert = 3,
        Update = 4,
        Delete = 5,
    }
    /// <summary>
    /// Owns the shared connection and the static command queue; the builder classes below reach it
    /// only through Instance.
    /// </summary>
    public class SqlClient
    {
        /// <summary>
        /// The command and reader fields keep the most recent objects so CloseConnection can cancel
        /// and close them.
        /// </summary>
        private SqliteConnection dbConnection = null; // Database connection
        private SqliteCommand dbCommand = null; // SQL statement
        private SqliteDataReader dataReader = null; // SQL query results
        /// <summary>
        /// Set only by Init and cleared only by CloseConnection.
        /// </summary>
        private bool isDbOpen = false;

        /// <summary>
        /// First-in, first-out queue of command text for DoCommandAsync; taken from index 0 and
        /// always guarded by lock (Commands).
        /// </summary>
        static List<string> Commands = new List<string>();

        /// <summary>
        /// Counts commands handed to a thread and not yet finished; with MaxCount at 1, queued
        /// commands run one after another, a retried command rejoining at the back.
        /// </summary>
        static int CurrentCount = 0;
        static int MaxCount = 1;

        // Instance
        static SqlClient instance = null;
        /// <summary>
        /// Created lazily on first access; every builder uses this one object, so all of them share
        /// a single connection.
        /// </summary>
        public static SqlClient Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new SqlClient();
                }
                return instance;
            }
        }
        #region Parameterized queries
        // Command params
        protected string Params = "";
        protected string QueryString = "";
        protected string OrderByString = "";

        // Database lock
        static object locker = new object();
        #endregion
        #region Database connection
        // initialize the data connection
        public void Init(string dbPath, string dbName)
        {
            try
            {
                // Opens only once, so a later Init with another path is ignored while isDbOpen is
                // true; CloseConnection or ReInit is needed to switch databases.
                if (!isDbOpen)
                {
                    dbConnection = new SqliteConnection(GetSqlDb(dbPath, dbName));
                    dbConnection.Open();
                    isDbOpen = true;
                }
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        //重新初始化
        public void ReInit(string dbPath, string dbName)
        {
            try
            {
                // Replaces the connection whether or not Init ran before, and leaves isDbOpen as
                // it was.
                if (dbConnection != null)
                {
                    dbConnection.Close();
                }

                dbConnection = new SqliteConnection(GetSqlDb(dbPath, dbName));
                dbConnection.Open();
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        //判断数据库语句是否已经完成初始化
        public bool GetIsInit()
        {
            return isDbOpen;
        }
        #endregion
        #region 创建表
        //创建表
        public TableSql CreateTable<T>() where T : class
        {
            // Builds the CREATE TABLE text from T's mapped properties; for [Table("User")] with
            // int [Column("id")] and string [Column("name")] the result is "CREATE TABLE IF NOT
            // EXISTS User (id INTEGER,name TEXT)".
            var tableString = new StringBuilder();
            Type t = typeof(T);
            Dictionary<string, string> keyValuePairs = new Dictionary<string, string>();
            Table tableAttribute = t.GetCustomAttributes(typeof(Table), false)[0] as Table;
            PropertyInfo[] properties = t.GetProperties();
            foreach (PropertyInfo property in properties)
            {
                Column column = Attribute.GetCustomAttribute(property, typeof(Column), false) as Column;
                if (column != null)
                {
                    // Column names are dictionary keys, so two properties mapped to one column
                    // make Add throw.
                    keyValuePairs.Add(column.column, GetColTypeByType(property.PropertyType));
                }
            }
            tableString.Append("CREATE TABLE IF NOT EXISTS ");
            tableString.Append(tableAttribute.table);
            tableString.Append(" (");
            foreach (var keyValue in keyValuePairs)
            {
                tableString.Append(keyValue.Key);
                tableString.Append(" ");
                tableString.Append(keyValue.Value);
                tableString.Append(",");
            }
            // If no property has a Column attribute, this removes the "(" instead, leaving "...
            // User )".
            tableString.Remove(tableString.Length - 1, 1);//删除最后一个，
            tableString.Append(")");
            return new TableSql(tableString);
        }
        #endregion

        #region 增加数据
        /// <summary>
        /// Reads the table from model.GetType(), the runtime type, and turns each mapped value into
        /// quoted text in one INSERT statement.
        /// </summary>
        public InsertSql Insert<T>(T model) where T : class
        {
            Type t = model.GetType();
            Dictionary<string, string> keyValuePairs = new Dictionary<string, string>();
            Table tableAttribute = t.GetCustomAttributes(typeof(Table), false)[0] as Table;
            PropertyInfo[] properties = t.GetProperties();
            foreach (var property in properties)
            {
                var column = Attribute.GetCustomAttribute(property, typeof(Column), false) as Column;
                if (column != null)
                {
                    string value = "";
                    //解决DateTime时时间类型转换为英文，以及bool类型转换为英文的问题
                    if (property.PropertyType == typeof(DateTime))
                    {
                        // A fixed pattern with milliseconds, so the stored text does not depend on
                        // the current culture's date format.
                        DateTime dateTime = (DateTime)property.GetValue(model, null);
                        value = dateTime.ToString("yyyy-MM-dd HH:mm:ss.fff");
                    }
                    else if (property.PropertyType == typeof(bool))
                    {
                        if ((bool)property.GetValue(model, null))
                        {
                            value = "1";
                        }
                        else
                        {
                            value = "0";
                        }
                    }
                    else
                    {
                        // All other types go through ToString, so a null value in a mapped
                        // property throws NullReferenceException here.
                        value = property.GetValue(model, null).ToString();
                    }
                    keyValuePairs.Add(column.column, value);
                }
            }
            var insertString = new StringBuilder();
            insertString.Append("INSERT INTO ");
            insertString.Append(tableAttribute.table);
            insertString.Append("(");
            foreach (var keyValue in keyValuePairs)
            {
                insertString.Append(keyValue.Key);
                insertString.Append(",");
            }
            insertString.Remove(insertString.Length - 1, 1);//删除最后一个，
            // Every value is wrapped in quotes: with id 1 and name "Bob" the loop leaves
            // "values('1','Bob','", the Remove drops the final "'," and the ")" closes it as
            // "values('1','Bob')".
            insertString.Append(") values('");
            foreach (var keyValue in keyValuePairs)
            {
                string key = keyValue.Value;
                // Doubling the quote keeps the value inside its SQL literal, so O'Neil is written
                // as 'O''Neil'.
                if (!string.IsNullOrEmpty(key) && key.Contains("'"))//解决值里面有单引号的问题
                {
                    key = key.Replace("'", "''");
                }
                insertString.Append(key);
                insertString.Append("','");
            }
            insertString.Remove(insertString.Length - 2, 2);//删除最后一个,
            insertString.Append(")");
            return new InsertSql(insertString);
        }
        /// <summary>
        /// Emits one INSERT per model, each ending in ");[SQL Spilit]"; DoNext and
        /// InsertSql.DoCommandSync turn the marker into ';' and run the batch as a single
        /// transaction.
        /// </summary>
        public InsertSql Insert<T>(List<T> models) where T : class
        {
            var insertString = new StringBuilder();
            // The table is read per model, so subclasses in one list each go to their own table;
            // an empty list gives empty text with no marker, which takes the non-transaction path.
            foreach (T model in models)
            {
                Type t = model.GetType();
                Dictionary<string, string> keyValuePairs = new Dictionary<string, string>();
                Table tableAttribute = t.GetCustomAttributes(typeof(Table), false)[0] as Table;
                PropertyInfo[] properties = t.GetProperties();
                foreach (var property in properties)
                {
                    var column = Attribute.GetCustomAttribute(property, typeof(Column), false) as Column;
                    if (column != null)
                    {
                        string value = "";
                        //解决DateTime时时间类型转换为英文，以及bool类型转换为英文的问题
                        if (property.PropertyType == typeof(DateTime))
                        {
                            DateTime dateTime = (DateTime)property.GetValue(model, null);
                            value = dateTime.ToString("yyyy-MM-dd HH:mm:ss.fff");
                        }
                        else if (property.PropertyType == typeof(bool))
                        {
                            value = ((bool)property.GetValue(model, null)) ? "1" : "0";
                        }
                        else
                        {
                            value = property.GetValue(model, null).ToString();
                        }
                        keyValuePairs.Add(column.column, value);
                    }
                }
                insertString.Append("INSERT INTO ");
                insertString.Append(tableAttribute.table);
                insertString.Append("(");
                foreach (var keyValue in keyValuePairs)
                {
                    insertString.Append(keyValue.Key);
                    insertString.Append(",");
                }
                insertString.Remove(insertString.Length - 1, 1);//删除最后一个，
                insertString.Append(") values('");
                foreach (var keyValue in keyValuePairs)
                {
                    string key = keyValue.Value;
                    if (!string.IsNullOrEmpty(key) && key.Contains("'"))//解决值里面有单引号的问题
                    {
                        key = key.Replace("'", "''");
                    }
                    insertString.Append(key);
                    insertString.Append("','");
                }
                insertString.Remove(insertString.Length - 2, 2);//删除最后一个,
                insertString.Append(");[SQL Spilit]");
            }
            return new InsertSql(insertString);
        }
        #endregion

        #region 读数据
        /// <summary>
        /// Starts with empty text; Where and OrderBy append to it, and DoRead adds "Select * from"
        /// and the table in front at the end.
        /// </summary>
        public SelectSql Select()
        {
            return new SelectSql(new StringBuilder());
        }
        #endregion

        #region 更新数据
        /// <summary>
        /// Produces "Update" plus the table; SetParamValue must be called before Where so the SET
        /// clause comes first in the text.
        /// </summary>
        public UpdateSql Update<T>()
        {
            var updateString = new StringBuilder();
            Type t = typeof(T);
            Table tableAttribute = t.GetCustomAttributes(typeof(Table), false)[0] as Table;
            StringBuilder sb = new StringBuilder();
            sb.Append("Update ");
            sb.Append(tableAttribute.table);
            return new UpdateSql(sb);
        }
        #endregion

        #region 删除数据
        /// <summary>
        /// Produces "Delete from" plus the table; without a Where call the command affects every
        /// row.
        /// </summary>
        public DeleteSql Delete<T>()
        {
            var udpateString = new StringBuilder();
            Type t = typeof(T);
            Table tableAttribute = t.GetCustomAttributes(typeof(Table), false)[0] as Table;
            StringBuilder sb = new StringBuilder();
            sb.Append("Delete from ");
            sb.Append(tableAttribute.table);
            return new DeleteSql(sb);
        }
        #endregion        

        /// <summary>
        /// Unlike ExcuteCommand, this throws when Init has not run. The reader is stored in
        /// dataReader and returned open; it is read outside the lock, and CloseConnection closes
        /// it.
        /// </summary>
        public SqliteDataReader ExecuteQuery(string queryString)
        {
            if (dbConnection == null)
            {
                throw new Exception("数据库未初始化");
            }
            try
            {
                // Under the database lock, as the queued commands' threads set the same command.
                lock (locker)
                {
                    dbCommand = dbConnection.CreateCommand();
                    dbCommand.CommandText = queryString;

                    dataReader = dbCommand.ExecuteReader();
                    return dataReader;
                }
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        /// <summary>
        /// Appends the command and tries to start it at once; DoNext takes the same lock again,
        /// which a thread already holding it is allowed to do.
        /// </summary>
        internal void AddCommand(string command)
        {
            // The queue and the count are shared with the command threads, which call DoNext as they end.
            lock (Commands)
            {
                Commands.Add(command);
                DoNext();
            }
        }

        /// <summary>
        /// Starts the front command only when no other one is running; CurrentCount is raised
        /// before the thread starts, so calls that follow see the slot as taken.
        /// </summary>
        internal void DoNext()
        {
            lock (Commands)
            {
                if (CurrentCount < MaxCount && Commands.Count > 0)
                {
                    var command = Commands[0];
                    Commands.RemoveAt(0);
                    Interlocked.Increment(ref CurrentCount);
                    // The batch marker chooses the transaction path, and replacing it with ';'
                    // gives the splitter a plain statement separator.
                    if (command.Contains(";[SQL Spilit]"))
                    {
                        command = command.Replace(";[SQL Spilit]", ";");
                        ExecuteCommandTransactionAsync(command);
                    }
                    else
                    {
                        ExecuteCommandAsync(command);
                    }
                }
            }
        }

        //同步
        internal void ExecuteCommandSync(string command)
        {
            // Runs on the caller's thread and passes its exceptions on; nothing is queued, so it
            // does not wait for queued commands except through the locker.
            try
            {
                ExcuteCommand(command);
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        /// <summary>
        /// Each queued command gets a new background thread, which does not keep the process alive
        /// at exit.
        /// </summary>
        internal void ExecuteCommandAsync(string command)
        {
            try
            {
                Thread thread = new Thread(ExcuteCommandThread);
                thread.IsBackground = true;
                thread.Name = Guid.NewGuid().ToString();
                thread.Start(command);
            }
            catch (Exception e)
            {
                throw e;
            }
        }
        /// <summary>
        /// Worker for one queued command. Each path lowers CurrentCount before DoNext, because
        /// DoNext starts the next command only when the count is below MaxCount.
        /// </summary>
        private void ExcuteCommandThread(object ob)
        {
            var command = ob as string;
            if (string.IsNullOrEmpty(command))
            {
                Interlocked.Decrement(ref CurrentCount);
                DoNext();
                return;
            }
            try
            {
                ExcuteCommand(command);
                Interlocked.Decrement(ref CurrentCount);
                DoNext();
            }
            catch (Exception e)
            {
                // A message containing "The database file is locked" puts the command back at the
                // end of the queue; other errors are dropped once the slot is freed.
                Interlocked.Decrement(ref CurrentCount);
                if (e.Message.Contains("The database file is locked"))
                {
                    AddCommand(command);
                }
                DoNext();
            }
            finally
            {
                Thread.CurrentThread.Abort();
            }
        }

        /// <summary>
        /// Returns without error when no connection exists, so a command run before Init has no
        /// effect.
        /// </summary>
        private void ExcuteCommand(string command)
        {
            if (dbConnection == null)
            {
                return;
            }
            try
            {
                lock (locker)
                {
                    dbCommand = dbConnection.CreateCommand();
                    dbCommand.CommandText = command;
                    dbCommand.ExecuteNonQuery();
                }
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        /// <summary>
        /// Expects the text with the marker already turned into ';', as InsertSql.DoCommandSync
        /// does.
        /// </summary>
        internal void ExecuteCommandTransactionSync(string command)
        {
            try
            {
                ExcuteCommandTransaction(command);
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        internal void ExecuteCommandTransactionAsync(string command)
        {
            try
            {
                Thread thread = new Thread(ExcuteCommandTransactionThread);
                thread.IsBackground = true;
                thread.Name = Guid.NewGuid().ToString();
                thread.Start(command);
            }
            catch (Exception e)
            {
                throw e;
            }
        }
        /// <summary>
        /// Same slot and retry handling as ExcuteCommandThread, but passes the exception on after
        /// freeing the slot and calling DoNext.
        /// </summary>
        private void ExcuteCommandTransactionThread(object ob)
        {
            var command = ob as string;
            if (string.IsNullOrEmpty(command))
            {
                Interlocked.Decrement(ref CurrentCount);
                DoNext();
                return;
            }
            try
            {
                ExcuteCommandTransaction(command);
                Interlocked.Decrement(ref CurrentCount);
                DoNext();
            }
            catch (Exception e)
            {
                Interlocked.Decrement(ref CurrentCount);
                if (e.Message.Contains("The database file is locked"))
                {
                    AddCommand(command);
                }
                DoNext();
                throw e;
            }
            finally
            {
                Thread.CurrentThread.Abort();
            }
        }
        /// <summary>
        /// Runs every statement of a batch in one transaction under the locker; Commit is reached
        /// only when each statement has run without throwing.
        /// </summary>
        private void ExcuteCommandTransaction(string command)
        {
            if (dbConnection == null)
            {
                return;
            }
            try
            {
                lock (locker)
                {
                    using (SqliteTransaction trans = dbConnection.BeginTransaction())
                    {
                        // cmd and dbCommand are the same object, so the field still refers to it
                        // for CloseConnection.
                        using (SqliteCommand cmd = dbCommand = dbConnection.CreateCommand())
                        {
                            dbCommand.Transaction = trans;
                            // Splits at each ';' and drops empty pieces, such as the one after the
                            // final statement, then runs the rest in order.
                            var commands = command.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
                            if (commands.Length != 0)
                            {
                                for (int i = 0; i < commands.Length; i++)
                                {
                                    dbCommand.CommandText = commands[i];
                                    dbCommand.ExecuteNonQuery();
                                }
                            }
                        }
                        trans.Commit();
                    }
                }
            }
            catch (Exception e1)
            {
                throw e1;
            }
        }

        /// <summary>
        /// Waits on the locker for any running command, then cancels the last command, closes the
        /// last reader and the connection, and clears isDbOpen so Init can open again.
        /// </summary>
        public void CloseConnection()
        {
            if (dbConnection == null)
            {
                return;
            }
            lock (locker)
            {
                // Clean up the command
                if (dbCommand != null)
                {
                    dbCommand.Cancel();
                }

                dbCommand = null;

                // Clean up the reader
                if (dataReader != null)
                {
                    dataReader.Close();
                }

                dataReader = null;

                // Clean up the connection
                if (dbConnection != null)
                {
                    dbConnection.Close();
                }

                dbConnection = null;

                isDbOpen = false;
            }
        }

        /// <summary>
        /// The path and name are joined as they are, so dbPath needs its trailing separator:
        /// ("/data/", "app") gives "data source=/data/app.db"; a null or empty name is replaced
        /// with the built-in default.
        /// </summary>
        private string GetSqlDb(string dbPath, string dbName)
        {
            if (string.IsNullOrEmpty(dbName))
            {
                dbName = "lanbetec";
            }
            return "data source=" + dbPath + dbName + ".db";
        }

        /// <summary>
        /// int and bool map to INTEGER and float to REAL; every other type, DateTime and string
        /// included, maps to TEXT.
        /// </summary>
        protected string GetColTypeByType(Type type)
        {
            if (type == typeof(int) || type == typeof(bool))
            {
                return ColType.INTEGER.ToString();
            }
            if (type == typeof(float))
            {
                return ColType.REAL.ToString();
            }
            return ColType.TEXT.ToString();
        }
    }

    /// <summary>
    /// Holds CREATE TABLE text from CreateTable and runs it now on the caller's thread or through
    /// the queue.
    /// </summary>
    public class TableSql
    {
        StringBuilder _commandStr;

        internal TableSql(StringBuilder commandStr)
        {
            _commandStr = commandStr;
        }

        public void DoCommandSync()
        {
            SqlClient.Instance.ExecuteCommandSync(_commandStr.ToString());
        }

        public void DoCommandAsync()
        {
            SqlClient.Instance.AddCommand(_commandStr.ToString());
        }

    }

    /// <summary>
    /// Holds one INSERT or a batch from Insert; only DoCommandSync checks for the batch marker,
    /// while the queued path leaves that check to DoNext.
    /// </summary>
    public class InsertSql
    {
        StringBuilder _commandStr;

        internal InsertSql(StringBuilder commandStr)
        {
            _commandStr = commandStr;
        }

        public void DoCommandAsync()
        {
            SqlClient.Instance.AddCommand(_commandStr.ToString());
        }

        /// <summary>
        /// Batches go through the transaction path with the marker turned into ';', and single
        /// statements run directly.
        /// </summary>
        public void DoCommandSync()
        {
            var command = _commandStr.ToString();
            if (command.Contains(";[SQL Spilit]"))
            {
                command = command.Replace(";[SQL Spilit]", ";");
                SqlClient.Instance.ExecuteCommandTransactionSync(command);
            }
            else
            {
                SqlClient.Instance.ExecuteCommandSync(command);
            }
        }
    }

    /// <summary>
    /// Collects WHERE and ORDER BY fragments; the text passed in is appended as raw SQL, so callers
    /// quote their own values.
    /// </summary>
    public class SelectSql
    {
        StringBuilder _commandStr;

        internal SelectSql(StringBuilder commandStr)
        {
            _commandStr = commandStr;
        }

        /// <summary>
        /// Null or empty text adds nothing, so the clause can be left out.
        /// </summary>
        public SelectSql Where(string queryString)
        {
            if (!string.IsNullOrEmpty(queryString))
            {
                _commandStr.Append(" Where ");
                _commandStr.Append(queryString);
            }
            return this;
        }
        public SelectSql OrderBy(string orderBy)
        {
            if (!string.IsNullOrEmpty(orderBy))
            {
                _commandStr.Append(" Order by ");
                _commandStr.Append(orderBy);
            }
            return this;
        }

        /// <summary>
        /// Call after Where and OrderBy: Where("id=1").OrderBy("name") followed by
        /// DoRead&lt;User&gt; runs "Select * from User Where id=1 Order by name".
        /// </summary>
        public List<T> DoRead<T>() where T : class
        {
            Type type = typeof(T);
            Table tableAttribute = type.GetCustomAttributes(typeof(Table), false)[0] as Table;
            _commandStr.Insert(0, "Select * from " + tableAttribute.table);
            List<T> models = new List<T>();
            SqliteDataReader reader = null;
            reader = SqlClient.Instance.ExecuteQuery(_commandStr.ToString());
            if (reader == null)
            {
                return models;
            }
            PropertyInfo[] propertyInfos = type.GetProperties();
            // Maps each Column property to its ordinal in the result, found once before reading
            // rows; properties with a negative ordinal are skipped in the row loop.
            Dictionary<PropertyInfo, int> keyValuePairs = new Dictionary<PropertyInfo, int>();
            for (int index = 0; index < propertyInfos.Length;index++)
            {
                var column = Attribute.GetCustomAttribute(propertyInfos[index], typeof(Column), false) as Column;
                if (column != null)
                {
                    keyValuePairs.Add(propertyInfos[index], reader.GetOrdinal(column.column));
                }
            }
            while (reader.Read())
            {
                // Needs a public parameterless constructor on T; a new object is filled for each
                // row.
                T model = Activator.CreateInstance<T>();
                foreach (var key in keyValuePairs.Keys)
                {
                    var value = keyValuePairs[key];
                    if (value >= 0)
                    {
                        // int, bool and DateTime use their typed getters; every other property
                        // type is read with GetString.
                        if (key.PropertyType == typeof(int))
                        {
                            key.SetValue(model, reader.GetInt32(value), null);
                        }
                        else if (key.PropertyType == typeof(bool))
                        {
                            key.SetValue(model, reader.GetBoolean(value), null);
                        }
                        //解决bool，DateTime类型的多语言问题
                        else if (key.PropertyType == typeof(DateTime))
                        {
                            key.SetValue(model, reader.GetDateTime(value), null);
                        }
                        else
                        {
                            key.SetValue(model, reader.GetString(value), null);
                        }
                    }
                }
                models.Add(model);
            }
            return models;
        }
        
    }

    /// <summary>
    /// Builds an UPDATE as "Update table SET ... Where ..."; both fragments are appended as raw SQL
    /// text.
    /// </summary>
    public class UpdateSql
    {
        StringBuilder _commandStr;

        internal UpdateSql(StringBuilder commandStr)
        {
            _commandStr = commandStr;
        }
        /// <summary>
        /// Null or empty text adds nothing, leaving an UPDATE with no SET clause.
        /// </summary>
        public UpdateSql SetParamValue(string updateParams)
        {
            if (!string.IsNullOrEmpty(updateParams))
            {
                _commandStr.Append(" SET ");
                _commandStr.Append(updateParams);
            }
            return this;
        }
        public UpdateSql Where(string queryString)
        {
            if (!string.IsNullOrEmpty(queryString))
            {
                _commandStr.Append(" Where ");
                _commandStr.Append(queryString);
            }
            return this;
        }
        public void DoCommandAsync()
        {
            SqlClient.Instance.AddCommand(_commandStr.ToString());
        }

        public void DoCommandSync()
        {
            SqlClient.Instance.ExecuteCommandSync(_commandStr.ToString());
        }
    }

    /// <summary>
    /// Builds "Delete from table" with an optional WHERE fragment and runs it now or through the
    /// queue.
    /// </summary>
    public class DeleteSql
    {
        StringBuilder _commandStr;

        internal DeleteSql(StringBuilder commandStr)
        {
            _commandStr = commandStr;
        }
        /// <summary>
        /// Null or empty text adds no WHERE clause, so the command then reaches every row in the
        /// table.
        /// </summary>
        public DeleteSql Where(string queryString)
        {
            if (!string.IsNullOrEmpty(queryString))
            {
                _commandStr.Append(" Where ");
                _commandStr.Append(queryString);
            }
            return this;
        }
        public void DoCommandAsync()
        {
            SqlClient.Instance.AddCommand(_commandStr.ToString());
        }

        public void DoCommandSync()
        {
            SqlClient.Instance.ExecuteCommandSync(_commandStr.ToString());
        }
    }
}
