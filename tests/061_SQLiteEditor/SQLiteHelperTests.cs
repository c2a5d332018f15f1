/*
 * Runs SQLiteHelper through a full cycle on a new temp database file. It selects from a table that
 * does not exist yet, then creates the table, inserts, updates, deletes and queries, and finally
 * destroys the helper.
 */
using System;
using System.IO;
using SQLiteEditor;
using Xunit;

namespace Tests.SQLiteEditor
{
    public class SQLiteHelperTests
    {
        [Fact]
        public void TheBackupTableIsCreatedFilledUpdatedQueriedAndDeletedFrom()
        {
            string db = Path.Combine(Path.GetTempPath(), "data3dppt-" + Guid.NewGuid().ToString("N") + ".db");
            var helper = new SQLiteHelper("data source=" + db);
            // Selecting from a table that is not there yet gives an empty reader rather than an
            // exception.
            using (var reader = helper.SelectTable("backup"))
            {
                Assert.False(reader.HasRows);
            }
            helper.CreateTable("backup", new[] { "backup_id", "file_name", "page_count" }, new[] { "TEXT", "TEXT", "INT" });
            // The apostrophe checks that values survive quoting on the way in and out.
            helper.Insert("backup", new[] { "b1", "deck's one.pptx", "3" });
            helper.Insert("backup", new[] { "b2", "two.pptx", "5" });
            // Only two values for three columns. The single-row check below shows this adds no
            // row, and it does not throw.
            helper.Insert("backup", new[] { "too", "few" });

            helper.Update("backup", new[] { "page_count" }, new[] { "4" }, "backup_id", "=", "b1");
            helper.DeleteAND("backup", new[] { "backup_id" }, new[] { "=" }, new[] { "b2" });

            // Rows come back keyed by column name, with values as strings, so page_count reads
            // "4".
            var rows = helper.Select("backup");
            Assert.Single(rows);
            Assert.Equal("deck's one.pptx", rows[0]["file_name"]);
            Assert.Equal("4", rows[0]["page_count"]);
            // The condition page_count > 3 matches only b1, which now holds 4.
            using (var reader = helper.Select("backup", new[] { "file_name" }, new[] { "page_count" }, new[] { ">" }, new[] { "3" }))
            {
                Assert.True(reader.Read());
                Assert.Equal("deck's one.pptx", reader.GetString(0));
            }
            helper.Destroy();
        }
    }
}
