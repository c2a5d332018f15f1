/*
 * Adds time filters over a read-only file list. They return a new list of the entries whose
 * LastModifiedTime falls within a TimeRange, start included and end excluded, in the list's
 * existing order.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace PriviZo.Components.RecentFileList
{
    public static class RecentFileCollectionExtension
    {
        public static List<RecentFile> GetFiles(this ReadOnlyCollection<RecentFile> recentFiles, TimeRange timeRange)
        {
            return recentFiles.Where(file => timeRange.IsInRange(file.LastModifiedTime)).ToList();
        }

        public static List<RecentFile> GetFiles(this ReadOnlyCollection<RecentFile> recentFiles, DateTime start, DateTime end)
        {
            return recentFiles.GetFiles(new TimeRange(start, end));
        }
    }
}
