/*
 * Looks for another running instance of this program: the process with the most CPU time among
 * those sharing the name. It is returned only if it is not the current process.
 */
using System;
using System.Diagnostics;
using UnityEngine;

namespace EltaTix
{
    public class ProcessHelper
    {
        public static Process GetFirstProcess(string processName)
        {
            Process result = null;
            if (!Application.isEditor)
            {
                // Outside the editor the argument is ignored and the current process's own name is
                // used.
                processName = Process.GetCurrentProcess().ProcessName;
            }
            Process[] processes = Process.GetProcessesByName(processName);
            Process current = Process.GetCurrentProcess();
            if (processes != null && processes.Length > 1)
            {
                // Sorts ascending by TotalProcessorTime, so the last element has the most CPU
                // time. For example, instances at 5 s, 12 s and 40 s, with the current one at 12
                // s, return the 40 s one.
                Array.Sort(processes, delegate(Process p1, Process p2) { return p1.TotalProcessorTime.CompareTo(p2.TotalProcessorTime); });
                int index = processes.Length - 1;
                if (current.Id != processes[index].Id)
                {
                    result = processes[index];
                    LogHelper.Log(string.Format("process count {0}", processes.Length));
                    if (processes != null && processes.Length > 0)
                    {
                        for (int i = 0; i < processes.Length; i++)
                        {
                            Process one = (Process) processes[i];
                            LogHelper.Log(string.Format("process id {0} TotalProcessorTime {1}", one.Id, one.TotalProcessorTime));
                        }
                    }
                }
            }
            // Null when fewer than two processes match or when the current process has the most
            // CPU time.
            return result;
        }
    }
    

}
