/*
 * Wraps one open SQLite connection for a Unity project, building SQL text, running it, and copying
 * result rows onto objects by reflection. The generic methods take the table name from T's type
 * name and the columns from T's public fields, so a class and its table line up by name. The
 * string-array overloads splice table, column and operator text into the SQL and bind the values
 * as @p0, @p1 and so on. Every query runs through one of the two ExecuteQuery overloads, which
 * store the newest command and reader in fields that later calls replace. Public methods other
 * than ExecuteQuery(string) and Destroy catch exceptions and log them. Destroy releases everything
 * and must come last.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Mono.Data.Sqlite;
using System.Reflection;

/// 简化版本
namespace SQLiteEditor
{
    /// <summary>
    /// The helper keeps one connection for its whole life, so one instance serves one database
    /// until Destroy is called.
    /// </summary>
    public class SQLiteHelper
    {
        /// <summary>
        /// Stays null if the SqliteConnection constructor throws, and then every later query throws
        /// inside ExecuteQuery.
        /// </summary>
        private SqliteConnection dbConnection;
        /// <summary>
        /// Holds the last command built by either ExecuteQuery overload; Destroy cancels it.
        /// </summary>
        private SqliteCommand dbCommand;
        /// <summary>
        /// Holds the last reader opened. SelectById, Select&lt;T&gt;, Execute&lt;T&gt; and
        /// Select(string) read this field rather than the return value, so ExecuteQuery must keep
        /// assigning it.
        /// </summary>
        private SqliteDataReader dataReader;

        /// <summary>
        /// The connection is opened at once; a bad connection string is only logged, so the object
        /// still gets built.
        /// </summary>
        public SQLiteHelper(string connectionString)
        {
            //创建连接类SqliteConnection对象 
            try
            {
                dbConnection = new SqliteConnection(connectionString);
                if (dbConnection != null)
                {
                    dbConnection.Open();//打开数据库
                }
            }
            catch (Exception e)
            {
                Debug.LogError("SQLiteHelper-Connect:" + e.ToString());
            }
        }

        //创建表格
        public void CreateTable<T>()
        {
            try
            {
                Type type = typeof(T);
                string tableName = type.Name;
                FieldInfo[] fields = type.GetFields();
                string queryString = "CREATE TABLE " + tableName + "(";
                for (int i = 0; i < fields.Length; i++)
                {
                    // Brackets quote each field name, so names that are SQL keywords still work as
                    // column names.
                    queryString += "[" + fields[i].Name + "] " + Conversion(fields[i].FieldType) + ",";
                }
                queryString = queryString.TrimEnd(',') + ");";
                Debug.LogError(queryString);
                // The DDL runs through ExecuteReader; the statement executes when the reader is
                // created.
                ExecuteQuery(queryString);
            }
            catch (Exception e)
            {
                Debug.LogError("SQLiteHelper-CreateTable<T>:" + e.Message);
            }

        }

        //创建表格
        public void CreateTable(string tableName, string[] colNames, string[] colTypes)
        {
            try
            {
                // colNames[0] and colTypes[0] are read directly, so an empty array throws and is
                // logged. colTypes must be at least as long as colNames.
                string queryString = "CREATE TABLE " + tableName
                    + "( " + colNames[0] + " " + colTypes[0];

                for (int i = 1; i < colNames.Length; i++)
                {
                    queryString += ", " + colNames[i] + " " + colTypes[i];
                }

                queryString += "  ) ";
                ExecuteQuery(queryString);
            }
            catch (Exception e)
            {
                Debug.LogError("SQLiteHelper-CreateTable:" + e.Message);
            }
        }


        // 使用AND运算符创建删除表格数据
        public void DeleteAND(string tableName, string[] colNames, string[] operations, string[] colValues)
        {
            // Each condition is built from the same index in all three arrays, so a length
            // mismatch stops the method before any SQL runs.
            try
            {
                // 检查字段名称数是否等于字段内容数
                if (colNames.Length != colValues.Length || operations.Length != colNames.Length || operations.Length != colValues.Length)
                {
                    Debug.LogError("SQLiteHelper-DeleteAND:colNames.Length!=colValues.Length || operations.Length!=colNames.Length || operations.Length!=colValues.Length");
                    return;
                }
                // Example: table "Item", colNames {"id","name"}, operations {"=","<>"} gives
                // "DELETE FROM Item WHERE id=@p0 AND name<>@p1". Operators are spliced in with no
                // spaces, so each must be a whole comparison token.
                string queryString = "DELETE FROM " + tableName + " WHERE " + colNames[0] + operations[0] + "@p0";
                for (int i = 1; i < colValues.Length; ++i)
                {
                    queryString += " AND " + colNames[i] + operations[i] + "@p" + i;
                }

                ExecuteQuery(queryString, colValues);
            }
            catch (Exception e)
            {
                Debug.LogError("SQLiteHelper-DeleteAND:" + e.Message);
            }
        }

        // 使用OR运算符创建删除数据
        public void DeleteOR(string tableName, string[] colNames, string[] operations, string[] colValues)
        {
            try
            {
                // 检查字段名称数是否等于字段内容数
                if (colNames.Length != colValues.Length || operations.Length != colNames.Length || operations.Length != colValues.Length)
                {
                    Debug.LogError("SQLiteHelper-DeleteAND:colNames.Length!=colValues.Length || operations.Length!=colNames.Length || operations.Length!=colValues.Length");
                    return;
                }
                // Same layout as DeleteAND, but joined with OR, so a row is removed when any one
                // condition holds.
                string queryString = "DELETE FROM " + tableName + " WHERE " + colNames[0] + operations[0] + "@p0";
                for (int i = 1; i < colValues.Length; ++i)
                {
                    queryString += " OR " + colNames[i] + operations[i] + "@p" + i;
                }

                ExecuteQuery(queryString, colValues);
            }
            catch (Exception e)
            {
                Debug.LogError("SQLiteHelper-DeleteOR:" + e.Message);
            }
        }

        //打开SQL
        public SqliteDataReader ExecuteQuery(string queryString)
        {
            // Nothing is caught here, so SQL errors go to the caller. The returned reader is the
            // same object as the dataReader field and is replaced on the next query.
            dbCommand = dbConnection.CreateCommand();
            dbCommand.CommandText = queryString;
            dataReader = dbCommand.ExecuteReader();
            return dataReader;
        }

        private SqliteDataReader ExecuteQuery(string queryString, string[] values)
        {
            dbCommand = dbConnection.CreateCommand();
            dbCommand.CommandText = queryString;
            for (int i = 0; i < values.Length; i++)
            {
                // Each value is bound to the parameter with the same index. A null becomes an
                // empty string, so SQL NULL can't be passed this way, and every value goes in as
                // text, which SQLite converts by column affinity.
                dbCommand.Parameters.AddWithValue("@p" + i, values[i] ?? "");
            }
            dataReader = dbCommand.ExecuteReader();
            return dataReader;
        }

        /// <summary>
        /// VALUES is positional with no column list, so the field order from GetFields must match
        /// the table's column order; CreateTable&lt;T&gt; builds its columns from the same
        /// GetFields call.
        /// </summary>
        public void Insert<T>(T t)
        {
            try
            {
                Type type = typeof(T);
                string tableName = type.Name;
                string queryString = "insert into " + tableName + " values (";
                FieldInfo[] fields = type.GetFields();
                List<string> values = new List<string>();
                foreach (FieldInfo item in fields)
                {
                    queryString += "@p" + values.Count + ",";
                    // Each field is turned into a string with Convert.ToString and bound at the
                    // index it had when its placeholder was added.
                    values.Add(Convert.ToString(type.GetField(item.Name).GetValue(t)));
                }
                queryString = queryString.TrimEnd(',') + ");";
                ExecuteQuery(queryString, values.ToArray());
            }
            catch (Exception e)
            {
                Debug.LogError("SQLiteHelper-Insert<T>:" + e.Message);
            }

        }

        /// <summary>
        /// Looks rows up by a column named "id". Only the first matching row is read, and
        /// default(T), which is null for a class, comes back when nothing matches or anything
        /// fails.
        /// </summary>
        public T SelectById<T>(string id) where T : new()
        {
            try
            {
                T t = new T();
                Type type = typeof(T);
                string tableName = type.Name;
                string queryString = "select * from " + tableName + " where id=@p0;";
                Debug.LogError(queryString);
                ExecuteQuery(queryString, new string[] { id });
                // HasRows lets an empty result fall through to the default(T) return at the end.
                if (dataReader.HasRows)
                {
                    dataReader.Read();
                    int count = dataReader.FieldCount;
                    Debug.LogError(count);
                    for (int i = 0; i < count; i++)
                    {
                        string name = dataReader.GetName(i);
                        object value = dataReader.GetValue(i);
                        // Each result column name must match a public field of T exactly, or
                        // GetField returns null and the row fails into the catch. The stored value
                        // is assigned as it was read, except that a double read for a float field
                        // is narrowed to float, so its runtime type must be assignable to the
                        // field type.
                        SetFieldValue(t, type.GetField(name), value);
                    }
                    return t;
                }
            }
            catch (Exception e)
            {
                Debug.LogError("SQLiteHelper-SelectById<T>:" + e.Message);
            }
            return default(T);
        }

        /// <summary>
        /// Reads every row of the table named after T. Each result column is set on the public
        /// field with the same name.
        /// </summary>
        public List<T> Select<T>() where T : new()
        {
            List<T> l = new List<T>();
            try
            {
                Type type = typeof(T);
                string tableName = type.Name;
                string queryString = "select * from " + tableName;

                ExecuteQuery(queryString);
                while (dataReader.Read())
                {
                    T t = new T();

                    for (int i = 0; i < dataReader.FieldCount; i++)
                    {
                        string name = dataReader.GetName(i);
                        object value = dataReader.GetValue(i);
                        Debug.Log(name + ":" + value);
                        // If any column fails to map, the catch ends the whole loop. Rows already
                        // added are kept and the rest are dropped, so the list returned may be
                        // partial. A double read for a float field is narrowed to float.
                        SetFieldValue(t, type.GetField(name), value);
                    }
                    l.Add(t);
                }
            }
            catch (Exception e)
            {
                Debug.LogError("SQLiteHelper-List<T> Select:" + e.Message);
            }

            return l;
        }

        /// <summary>
        /// Runs any SQL text and maps the result columns by name onto T's public fields. Columns
        /// can be aliased so their names match the fields, and the table name plays no part.
        /// </summary>
        public List<T> Execute<T>(string sql) where T : new()
        {
            List<T> l = new List<T>();
            try
            {
                Type type = typeof(T);
                ExecuteQuery(sql);

                while (dataReader.Read())
                {
                    T t = new T();

                    for (int i = 0; i < dataReader.FieldCount; i++)
                    {
                        string name = dataReader.GetName(i);
                        object value = dataReader.GetValue(i);
                        Debug.Log(name + ":" + value);
                        // As in Select<T>, one column that fails to map ends the loop, and only
                        // the rows mapped before it are returned.
                        SetFieldValue(t, type.GetField(name), value);
                    }
                    l.Add(t);
                }
            }
            catch (Exception e)
            {
                Debug.LogError("SQLiteHelper-List<T> Select:" + e.Message);
            }

            return l;
        }

        // 查询某表格的所有内容（以字典形式返回）
        public List<Dictionary<string, string>> Select(string tbName)
        {
            // Each row becomes a dictionary keyed by column name with the value as text.
            // DBNull.ToString gives an empty string, so NULL cells read as "".
            List<Dictionary<string, string>> rList = new List<Dictionary<string, string>>();
            try
            {
                string queryString = "SELECT * FROM " + tbName;
                ExecuteQuery(queryString);
                while (dataReader.Read())
                {
                    Dictionary<string, string> d = new Dictionary<string, string>();
                    for (int i = 0; i < dataReader.FieldCount; i++)
                    {
                        d.Add(dataReader.GetName(i), dataReader.GetValue(i).ToString());
                    }
                    rList.Add(d);
                }
                return rList;
            }
            catch (Exception e)
            {
                Debug.LogError("SQLiteHelper-SelectByDictionary:" + e.Message);
            }
            return rList;
        }

        public void Insert(string tableName, string[] values)
        {
            // The column count comes from running SELECT * on the table and reading FieldCount.
            // This also replaces the shared dataReader before the insert runs.
            try
            {
                // 获得表格列数
                int fieldCount = SelectFull(tableName).FieldCount;

                // 判断插入的内容数量是否与列数量一致
                if (values.Length != fieldCount)
                {
                    Debug.LogError("SQLiteHelper-Insert:values.Length!=fieldCount");
                    return;
                }

                // Example: three values give "INSERT INTO t VALUES (@p0, @p1, @p2)".
                string queryString = "INSERT INTO " + tableName + " VALUES (@p0";
                for (int i = 1; i < values.Length; ++i)
                {
                    queryString += ", @p" + i;
                }
                queryString += ")";

                ExecuteQuery(queryString, values);
            }
            catch (Exception e)
            {
                Debug.LogError("SQLiteHelper-Insert:" + e.Message);
            }
        }

        /// <summary>
        /// Returns the reader, which is also the shared dataReader field, so the caller must finish
        /// reading it before making another query. items lists the columns to return, and every
        /// condition is joined with AND.
        /// </summary>
        public SqliteDataReader Select(string tableName, string[] items, string[] colNames,
            string[] operations, string[] colValues)
        {
            try
            {
                string queryString = "SELECT " + items[0];
                for (int i = 1; i < items.Length; i++)
                {
                    queryString += ", " + items[i];
                }

                // values is sized from colNames, so any colValues past that length are ignored.
                // Fewer colValues than colNames throws.
                string[] values = new string[colNames.Length];
                values[0] = colValues[0];
                // Example: items {"name"}, colNames {"id"}, operations {">"}, colValues {"5"}
                // gives "SELECT name FROM t WHERE id > @p0". Spaces surround the operator here,
                // unlike in the delete methods.
                queryString += " FROM " + tableName + " WHERE " + colNames[0] + " "
                    + operations[0] + " @p0";
                // 如果colNames.Length==1,下面不会执行
                for (int i = 1; i < colNames.Length; ++i)
                {
                    queryString += " AND " + colNames[i] + " " + operations[i]
                    + " @p" + i;
                    values[i] = colValues[i];
                }
                return ExecuteQuery(queryString, values);
            }
            catch (Exception e)
            {
                Debug.LogError("SQLiteHelper-Select:" + e.Message);
            }
            return null;
        }

        // 查询整个表格
        public SqliteDataReader SelectFull(string tableName)
        {
            string queryString = "SELECT * FROM " + tableName;
            try
            {
                return ExecuteQuery(queryString);
            }
            catch (Exception e)
            {
                Debug.LogError("SQLiteHelper-SelectFull:" + e.Message);
            }
            return null;
        }

        // 根据sqlite_master表格查询某表格是否存在
        public SqliteDataReader SelectTable(string tableName)
        {
            // sqlite_master is SQLite's schema table. The reader has a row only if a table with
            // that exact name exists, so callers test it with HasRows.
            string queryString = "SELECT  * " +
                              "FROM sqlite_master WHERE" +
                              " type = 'table' AND name = @p0;";
            try
            {
                return ExecuteQuery(queryString, new string[] { tableName });
            }
            catch (Exception e)
            {
                Debug.LogError("SQLiteHelper-SelectTable:" + e.Message);
            }
            return null;
        }

        public void Update<T>(T t, string id)
        {
            try
            {
                Type type = typeof(T);
                string tableName = type.Name;
                string queryString = "UPDATE " + tableName + " SET ";
                FieldInfo[] fields = type.GetFields();
                List<string> values = new List<string>();
                foreach (FieldInfo item in fields)
                {
                    queryString += item.Name + " = @p" + values.Count + ",";
                    values.Add(Convert.ToString(type.GetField(item.Name).GetValue(t)));
                }
                // The id parameter's index equals the field count because it is added after all
                // the field values.
                queryString = queryString.TrimEnd(',') + " WHERE id = @p" + values.Count + ";";
                values.Add(id);
                Debug.LogError(queryString);
                ExecuteQuery(queryString, values.ToArray());
            }
            catch (Exception e)
            {
                Debug.LogError("SQLiteHelper-Update<T>:" + e.Message);
            }

        }

        /// <summary>
        /// Runs a DeleteAND with the single condition id = id on the table named after T.
        /// </summary>
        public void Delete<T>(string id)
        {
            try
            {
                Type type = typeof(T);
                string tableName = type.Name;
                DeleteAND(tableName, new string[] { "id" }, new string[] { "=" }, new string[] { id });
            }
            catch (Exception e)
            {
                Debug.LogError("SQLiteHelper-Insert<T>:" + e.Message);
            }

        }

        // 更新某表格内容
        public void Update(string tableName, string[] colNames, string[] colValues, string key, string operation, string value)
        {
            // The array has one slot more than colValues, and the extra last slot carries the
            // WHERE value.
            try
            {
                // 检查字段名称数是否等于字段内容数
                if (colNames.Length != colValues.Length)
                {
                    Debug.LogError("SQLiteHelper-Update:colNames.Length!=colValues.Length");
                    return;
                }

                // Example: colNames {"name","age"}, colValues {"a","3"}, key "id", operation "=",
                // value "9" gives "UPDATE t SET name=@p0, age=@p1 WHERE id=@p2".
                string[] values = new string[colValues.Length + 1];
                values[0] = colValues[0];
                string queryString = "UPDATE " + tableName + " SET " + colNames[0] + "=@p0";
                for (int i = 1; i < colNames.Length; ++i)
                {
                    queryString += ", " + colNames[i] + "=@p" + i;
                    values[i] = colValues[i];
                }
                // The WHERE parameter index is colValues.Length, which is exactly the slot after
                // the SET values.
                queryString += " WHERE " + key + operation + "@p" + colValues.Length;
                values[colValues.Length] = value;
                ExecuteQuery(queryString, values);
            }
            catch (Exception e)
            {
                Debug.LogError("SQLiteHelper-Update:" + e.Message);
            }
        }

        /// <summary>
        /// Stores a value read from the database in a field; a double read for a float field is
        /// narrowed to float.
        /// </summary>
        private static void SetFieldValue(object target, FieldInfo field, object value)
        {
            // FieldInfo.SetValue won't narrow a boxed double to float, so that case is converted
            // first. A null field throws a NullReferenceException, which the calling method's
            // catch logs.
            field.SetValue(target, value is double && field.FieldType == typeof(float) ? (object)Convert.ToSingle(value) : value);
        }

        private string Conversion(Type type)
        {
            // Any type not listed below gets the Text column type.
            string columnType = "Text";
            // SQLite takes these names as written and derives affinity from them: "Int" and
            // "BIGINT" give INTEGER, "FLOAT" and "DOUBLE" give REAL, "Text" gives TEXT, and "Bool"
            // and "DateTime" give NUMERIC.
            if (type == typeof(int))
            {
                columnType = "Int";
            }
            else if (type == typeof(string))
            {
                columnType = "Text";
            }
            else if (type == typeof(float))
            {
                columnType = "FLOAT";
            }
            else if (type == typeof(double))
            {
                columnType = "DOUBLE";
            }
            else if (type == typeof(long))
            {
                columnType = "BIGINT";
            }
            else if (type == typeof(bool))
            {
                columnType = "Bool";
            }
            else if (type == typeof(DateTime))
            {
                columnType = "DateTime";
            }

            return columnType;
        }

        //关闭数据库连接
        public void Destroy()
        {
            // Teardown runs from command to reader to connection. Each field is nulled after use,
            // so a second call does nothing, and any query made afterwards throws.
            if (dbCommand != null)
            {
                dbCommand.Cancel();
            }
            dbCommand = null;
            if (dataReader != null)
            {
                dataReader.Close();
            }

            dataReader = null;
            if (dbConnection != null)
            {
                dbConnection.Close();
                // ClearPool drops the pooled connections tied to this connection, so the pool no
                // longer keeps the database open.
                SqliteConnection.ClearPool(dbConnection);
            }
            dbConnection = null;
        }
    }

}
