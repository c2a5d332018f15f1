using System;
using System.Diagnostics;
using System.Text.RegularExpressions;

namespace PriviZo.TcpModule
{
    /// <summary>
    /// Ends the external program that keeps a port of this program, as Windows' netstat names it.
    /// </summary>
    public static class ExternalExeHelper
    {
        public static void CloseProcessByPort(int port)
        {
            ProcessStartInfo info = new ProcessStartInfo("netstat", "-ano")
            {
                UseShellExecute = false,
                RedirectStandardOutput = true,
                CreateNoWindow = true
            };
            string output;
            using (Process netstat = Process.Start(info))
            {
                output = netstat.StandardOutput.ReadToEnd();
                netstat.WaitForExit();
            }
            // "  TCP    192.168.1.5:17777    0.0.0.0:0    LISTENING    4242": the local address ends with the port, the pid is last.
            foreach (Match line in Regex.Matches(output, @"^\s*TCP\s+\S+:" + port + @"\s+\S+\s+LISTENING\s+(\d+)\s*$", RegexOptions.Multiline))
            {
                int pid = int.Parse(line.Groups[1].Value);
                if (pid != Process.GetCurrentProcess().Id)
                {
                    Process.GetProcessById(pid).Kill();
                }
            }
        }
    }
}
