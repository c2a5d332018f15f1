/*
 * Finds the logical drive root with the most total free bytes among drives whose
 * WindowsAPI.GetDriveType result is 3. Each candidate is queried through
 * WindowsAPI.GetDiskFreeSpaceEx, and drives whose query fails are skipped.
 */
using System.IO;

namespace EltaTix
{
    public class ApplicationEnviromentHelper
    {
        internal static string GetMaxHardDiskFreeSpace()
        {
            // Stays empty when no drive qualifies or every query fails, so callers get an empty
            // string rather than null.
            string maxRoot = string.Empty;
            ulong maxFree = 0;
            string[] GetDisks = Directory.GetLogicalDrives();
         
            for (int i = 0; i < GetDisks.Length; i++)
            {
                if (WindowsAPI.GetDriveType(GetDisks[i]) == 3)
                {
                    ulong FreeBytesAvailable;
                    ulong TotalNumberOfBytes;
                    ulong TotalNumberOfFreeBytes;
                    // Ranks drives by TotalNumberOfFreeBytes; FreeBytesAvailable is read but not
                    // used in the comparison.
                    if (WindowsAPI.GetDiskFreeSpaceEx(GetDisks[i], out FreeBytesAvailable, out TotalNumberOfBytes, out TotalNumberOfFreeBytes))
                    {
                        // The comparison is strict, so on a tie the earlier drive in
                        // GetLogicalDrives order is kept, and a drive with zero free bytes is
                        // never chosen.
                        if (TotalNumberOfFreeBytes > maxFree)
                        {
                            maxFree = (ulong)TotalNumberOfFreeBytes;
                            maxRoot = GetDisks[i];
                        }
                    }

                }
            }

            return maxRoot;
        }
    }
}
