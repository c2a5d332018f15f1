// Stands in for Unity's UnityEngine.SystemInfo: facts about the machine this player runs on.
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace UnityEngine
{
    public static class SystemInfo
    {
        /// <summary>No GPU here: the graphics device is the stand-in's null device.</summary>
        public static string graphicsDeviceName
        {
            get { return "Null Device"; }
        }

        public static string graphicsDeviceVendor
        {
            // A fixed vendor string in this stub, unlike Unity, which reports the vendor of the
            // machine's actual graphics device.
            get { return "Unity Stand-in"; }
        }

        public static bool supportsImageEffects
        {
            get { return true; }
        }

        public static string processorType
        {
            get
            {
                try
                {
                    foreach (string line in File.ReadAllLines("/proc/cpuinfo"))
                    {
                        if (line.StartsWith("model name"))
                        {
                            return line.Substring(line.IndexOf(':') + 1).Trim();
                        }
                    }
                }
                catch (IOException)
                {
                }
                return Environment.GetEnvironmentVariable("PROCESSOR_IDENTIFIER") ?? "Unknown";
            }
        }

        /// <summary>A hash of the machine's id (/etc/machine-id), or of the machine name when there is none.</summary>
        public static string deviceUniqueIdentifier
        {
            get
            {
                string id = Environment.MachineName;
                try
                {
                    id = File.ReadAllText("/etc/machine-id").Trim();
                }
                catch (IOException)
                {
                }
                catch (UnauthorizedAccessException)
                {
                }
                using (SHA1 sha = SHA1.Create())
                {
                    StringBuilder hex = new StringBuilder();
                    foreach (byte b in sha.ComputeHash(Encoding.UTF8.GetBytes(id)))
                    {
                        hex.Append(b.ToString("x2"));
                    }
                    return hex.ToString();
                }
            }
        }
    }
}
