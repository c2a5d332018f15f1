/*
 * Locates installed presentation programs through the Windows registry and running processes, and
 * launches an executable with a file argument. PowerPoint lookups try the App Paths entry under
 * LocalMachine first and fall back to ClassesRoot keys. WPS lookups check for a running WPP
 * process first, then the registered wps.exe open command, from which the wpp.exe path is derived.
 * Lookups return an empty string when nothing is found or an exception is logged, and each lookup
 * that returns a path only returns one that passed File.Exists.
 */
using Microsoft.Win32;
using System.IO;
using System.Diagnostics;
using UnityEngine;

namespace EltaTix
{
    class ProcessTool
    {  
        public static string GetMSPPTByLoalMachine(){
            try
            {
                RegistryKey rKey1 = Registry.LocalMachine.OpenSubKey("SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\App Paths\\Powerpnt.exe");
                if (rKey1 != null)
                {
                    if (rKey1.GetValue("Path") != null)
                    {
                        string rValue = rKey1.GetValue("Path").ToString();
                        // The parts are joined with no separator, so the registered Path value
                        // must end in a directory separator for the file check to pass.
                        string filePath = rValue + "POWERPNT.exe";
                        rKey1.Close();
                        if(File.Exists(filePath))
                        {
                            return filePath;
                        }
                    }
                }
            }
            catch (System.Exception error)
            {
                LogHelper.LogError(error);
            }
            // Empty when the key or value is missing, the file does not exist, or reading the
            // registry throws.
            return string.Empty;
        } 
        
      
        public static string GetMSPPTByRegister()
        {
            string result = string.Empty;
            try
            {
                RegistryKey rKey2 = Registry.ClassesRoot.OpenSubKey("MSPowerPoint\\protocol\\StdFileEditing\\server");
                // If the .ksobak value is present it is taken whole as the path. Otherwise the
                // three keys below are tried in order and the first with a default value wins.
                if (rKey2 != null && rKey2.GetValue(".ksobak") != null)
                {
                    result = rKey2.GetValue(".ksobak").ToString();
                    rKey2.Close();
                }
                else
                {
                    string [] subKeys = new string[3];
                    subKeys[0] = "MSToolbar\\MSPPT";
                    subKeys[1] = "PowerPoint\\DefaultIcon";
                    subKeys[2] = "ms-powerpoint\\DefaultIcon";
                    foreach (string key in subKeys)
                    {
                        RegistryKey subKey = Registry.ClassesRoot.OpenSubKey(key);
                        if (subKey != null && subKey.GetValue("")  != null)
                        {
                            result = subKey.GetValue("").ToString();
                            // Cuts at the first comma, so "X.exe,1" becomes "X.exe". A value
                            // without a comma is kept whole.
                            int index = result.IndexOf(",");
                            if(!(index == result.Length || index == -1))
                            {
                                result = result.Substring(0, index);
                            }
                            subKey.Close();
                            break;
                        }
                    }
                }
        
            }
            catch (System.Exception error)
            {
                LogHelper.LogError(error);
            }
            // Any candidate, including one taken from the .ksobak value, is discarded unless the
            // file exists.
            if(!File.Exists(result))
            {
                result = string.Empty;
            }
        
            return result;
        }

        
        public static bool IsInstallMSPPT()
        {
            // Tries the LocalMachine App Paths entry first and the ClassesRoot keys only when that
            // yields nothing.
            string filePath = GetMSPPTByLoalMachine();
            if(filePath == "" || filePath.Equals(string.Empty))
            {
                filePath = GetMSPPTByRegister();
            }
            LogHelper.Log("IsInstallMSPPT-path:"+filePath);
            if(filePath == "" || filePath.Equals(string.Empty))
                return false;
            return true;
        }

        /// <summary>
        /// Uses the same lookup order as IsInstallMSPPT but returns the path found, or an empty
        /// string.
        /// </summary>
        public static string GetInstallMSPPT()
        {
            string filePath = GetMSPPTByLoalMachine();
            if(filePath == "" || filePath.Equals(string.Empty))
            {
                filePath = GetMSPPTByRegister();
            }
            LogHelper.Log("IsInstallMSPPT-path:"+filePath);
            if(filePath == "" || filePath.Equals(string.Empty))
                return string.Empty;
            return filePath;
        }


        public static string GetWPSProcess()
        {
            //another way to check if wps is installed
            try
            {
                Process[] processes = Process.GetProcesses();
 
                foreach (Process p in processes)
                {
                    // Upper-cased so a process named wpp matches in any casing. The returned value
                    // is that upper-cased name, not a path.
                    string name = p.ProcessName.ToUpper();
                    if(name!= "" && (name.Equals("WPP")))
                    {
                        return name;
                    }
                }
            }
            catch (System.Exception e)
            {
                UnityEngine.Debug.LogError(e.ToString());
            }
            return string.Empty;
        }
        
        public static string GetWPSByRegister()
        {
            try
            {
                RegistryKey rKey1 = Registry.ClassesRoot.OpenSubKey("Applications\\wps.exe\\shell\\open\\command\\");
                if (rKey1 != null)
                {
                    if (rKey1.GetValue("") != null)
                    {
                        string rValue = rKey1.GetValue("").ToString();
                        if(rValue.Equals(string.Empty))
                        {
                            return string.Empty;
                        }
                        // Cuts the executable path out of a command whose file argument is %1. For
                        // example, in "A" "%1" the %1 sits at index 5, and Substring(1, 1) yields
                        // A. This drops the opening quote and the quote, space and quote in front
                        // of %1.
                        int index = rValue.IndexOf("%1");
                        if(!(index == rValue.Length || index == -1))
                        {
                            rValue = rValue.Substring(1,index-4);
                            rKey1.Close();
                            if(File.Exists(rValue))
                            {
                                return rValue;
                            }
                        }
                    }
                }
            }
            catch (System.Exception error)
            {
                LogHelper.LogError(error);
            }
            return string.Empty;
        }
        
        public static string GetWPPByRegister()
        {
            string filePath = GetWPSByRegister();
            // The search is case-sensitive. Everything from wps.exe onward is replaced, turning
            // <dir>\wps.exe into <dir>\wpp.exe in the same directory.
            int index = filePath.IndexOf("wps.exe");
            if(!(index == filePath.Length || index == -1))
            {
                filePath = filePath.Substring(0, index);
                filePath += "wpp.exe";
                if(File.Exists(filePath))
                {
                    return filePath;
                }
            }
            return string.Empty;
        }
        
        public static bool IsInstallWps()
        {
            bool isOk = false;
            // A running WPP process counts as installed with no registry check. Otherwise the
            // registered wps.exe path decides.
            string filePath = GetWPSProcess();
            if (filePath.Equals(string.Empty))
            {
                string wpp = GetWPSByRegister();
                LogHelper.Log("StartProcessByToast-wpp:" + wpp);
                if(!wpp.Equals(string.Empty))
                {
                    isOk = true;
                }				
            }
            else
            {
                isOk = true;
            }
            return isOk;
        }
        /// <summary>
        /// start a process to perform a command
        /// </summary>
        /// <param name="processName">process name, note that it must be placed in the run directory</param>
        /// <param name="filePath">parameters</param>
		public static bool StartProcess(string processName, string filePath)
        {
            bool isProcessOk = false;
            try
            {
                // A relative path resolves against the current working directory. The full path is
                // quoted so that spaces keep it as one argument.
                string arguments = System.IO.Path.GetFullPath(filePath);
                arguments = "\"" + arguments + "\"";
                LogHelper.Log("arguments:"+arguments);
                LogHelper.Log("processName:"+processName);
                ProcessStartInfo startInfo = new ProcessStartInfo();
                startInfo.FileName = processName;
                startInfo.Arguments = arguments;
                startInfo.UseShellExecute = false; //no shell
                startInfo.CreateNoWindow = true; //don't show dos window
                startInfo.Verb = "runas"; //run as administrator
                startInfo.ErrorDialog = false;//don't show error dialog
                // Returns true as soon as Start returns without throwing. The started process is
                // not awaited or checked.
                System.Diagnostics.Process.Start(startInfo);
                isProcessOk = true;
            }
            catch (System.Exception error)
            {
                LogHelper.LogError(error);
                UnityEngine.Debug.LogError(string.Format("StartProcess - Name:{0}, File:{1}", processName,filePath));
                isProcessOk = false;
            }
            
            return isProcessOk;
        }
    }

}
