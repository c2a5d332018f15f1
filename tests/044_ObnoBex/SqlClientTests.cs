/*
 * Tests the singleton SqlClient against a fresh database in a new temp folder for each test. Init
 * is given the folder and database name, and commands are built fluently from SQL fragments. They
 * run synchronously or are queued asynchronously, and reads come back as CachedFile objects mapped
 * through the Table and Column attributes. Each test ends by closing the connection of the shared
 * Instance.
 */
using System;
using System.IO;
using System.Threading;
using ObnoBex;
using Xunit;

namespace Tests.ObnoBex
{
    [Table("FileCache")]
    public class CachedFile
    {
        [Column("Id")] public string Id { get; set; }
        [Column("Size")] public int Size { get; set; }
        [Column("Done")] public bool Done { get; set; }
    }

    public class SqlClientTests
    {
        [Fact]
        public void RowsAreCreatedReadUpdatedAndDeletedInTheDatabaseFile()
        {
            // The folder path ends in a slash because the database file is later found as dir +
            // "ResManagerCache.db".
            string dir = Path.Combine(Path.GetTempPath(), "obnobex-" + Guid.NewGuid().ToString("N")) + "/";
            Directory.CreateDirectory(dir);
            SqlClient client = SqlClient.Instance;
            client.Init(dir, "ResManagerCache");
            client.CreateTable<CachedFile>().DoCommandSync();
            // The apostrophe in the Id checks that inserted text values are quoted correctly.
            client.Insert(new CachedFile { Id = "it's-1", Size = 10, Done = true }).DoCommandSync();
            client.Insert(new System.Collections.Generic.List<CachedFile>
            {
                new CachedFile { Id = "2", Size = 20 },
                new CachedFile { Id = "3", Size = 30 },
            }).DoCommandSync();

            // Set and Where take raw SQL fragments, so the string literal carries its own single
            // quotes.
            client.Update<CachedFile>().SetParamValue("Size = 21").Where("Id = '2'").DoCommandSync();
            client.Delete<CachedFile>().Where("Id = '3'").DoCommandSync();
            // Ordering by Size gives "it's-1" (10), then "2" (21), because row "3" was deleted.
            var rows = client.Select().OrderBy("Size").DoRead<CachedFile>();

            Assert.True(File.Exists(dir + "ResManagerCache.db"));
            Assert.Equal(2, rows.Count);
            Assert.Equal("it's-1", rows[0].Id);
            Assert.True(rows[0].Done);
            Assert.Equal(21, rows[1].Size);
            // Done was never set on row "2", so it reads back false.
            Assert.False(rows[1].Done);
            client.CloseConnection();
        }

        [Fact]
        public void EveryQueuedCommandRunsOnceWhileEarlierOnesFinish()
        {
            string dir = Path.Combine(Path.GetTempPath(), "obnobex-" + Guid.NewGuid().ToString("N")) + "/";
            Directory.CreateDirectory(dir);
            SqlClient client = SqlClient.Instance;
            client.Init(dir, "ResManagerCache");
            client.CreateTable<CachedFile>().DoCommandSync();
            // This queues 200 inserts, each followed by four CreateTable commands on the existing
            // table, 1,000 async commands in all.
            for (int i = 0; i < 200; i++)
            {
                client.Insert(new CachedFile { Id = i.ToString(), Size = i }).DoCommandAsync();
                for (int k = 0; k < 4; k++)
                {
                    client.CreateTable<CachedFile>().DoCommandAsync();
                }
            }

            var rows = client.Select().DoRead<CachedFile>();
            // Polls every 100 ms, up to 100 times (about 10 seconds), until all 200 rows are
            // visible.
            for (int wait = 0; wait < 100 && rows.Count < 200; wait++)
            {
                Thread.Sleep(100);
                rows = client.Select().DoRead<CachedFile>();
            }
            // A further wait lets any command that runs late, such as a repeated insert, show up
            // before counting.
            Thread.Sleep(300);
            rows = client.Select().DoRead<CachedFile>();

            Assert.Equal(200, rows.Count);
            // 200 distinct Ids among 200 rows means no insert ran twice.
            Assert.Equal(200, new System.Collections.Generic.HashSet<string>(rows.ConvertAll(r => r.Id)).Count);
            client.CloseConnection();
        }

        [Fact]
        public void CommandsQueuedBehindAFailedOneStillRun()
        {
            string dir = Path.Combine(Path.GetTempPath(), "obnobex-" + Guid.NewGuid().ToString("N")) + "/";
            Directory.CreateDirectory(dir);
            SqlClient client = SqlClient.Instance;
            client.Init(dir, "ResManagerCache");
            client.CreateTable<CachedFile>().DoCommandSync();
            // The update sets a column that is not there; the insert waits behind it.
            var update = client.Update<CachedFile>().SetParamValue("Missing = 1");
            var insert = client.Insert(new CachedFile { Id = "1", Size = 10 });
            // The update is queued first, so the insert runs only after it fails.
            update.DoCommandAsync();
            insert.DoCommandAsync();

            var rows = client.Select().DoRead<CachedFile>();
            // Polls for up to about 3 seconds for the inserted row.
            for (int wait = 0; wait < 30 && rows.Count < 1; wait++)
            {
                Thread.Sleep(100);
                rows = client.Select().DoRead<CachedFile>();
            }

            Assert.Single(rows);
            client.CloseConnection();
        }
    }
}
