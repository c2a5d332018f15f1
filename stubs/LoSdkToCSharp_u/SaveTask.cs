// Stands in for the SDK's save of a deck to .pptx (SaveAsPptx_new): LibreOffice headless converts the ODP it is given
// (soffice --convert-to pptx), the result is moved to the save message's "output", and the completion callback gets
// the save message back with "code" 1 (saved) or 0 and the error in "message", as the SDK answers. The editor's data
// of each page, appended to the page's picture (the save message's "image"), is kept in the .pptx as entry
// nd/e3d<page>, from which the parse gives it back as the page's nd:e3d.
using System;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Text;
using Newtonsoft.Json.Linq;
using System.Text.RegularExpressions;
using System.Threading;

namespace NativePlugins
{
    internal class SaveTask
    {
        private const int ConvertTimeoutMs = 180000;

        private readonly string _srcPath;
        private readonly string _message;
        private readonly Delegate _progressCallback;
        private readonly Delegate _completedCallback;

        public SaveTask(string srcPath, string message, Delegate progressCallback, Delegate completedCallback)
        {
            _srcPath = srcPath;
            _message = message;
            _progressCallback = progressCallback;
            _completedCallback = completedCallback;
        }

        public void Start()
        {
            new Thread(Run) { IsBackground = true, Name = "LoSdk SaveTask" }.Start();
        }

        private void Run()
        {
            string error = null;
            try
            {
                Match output = Regex.Match(_message, "\"output\"\\s*:\\s*\"((?:[^\"\\\\]|\\\\.)*)\"");
                string outputPath = output.Success ? LoSdk.ToLocalPath(Regex.Unescape(output.Groups[1].Value)) : null;
                if (string.IsNullOrEmpty(outputPath))
                {
                    error = "the save message names no output";
                }
                else if (!File.Exists(_srcPath))
                {
                    error = "file not found: " + _srcPath;
                }
                else
                {
                    _progressCallback?.DynamicInvoke(10);
                    error = Convert(outputPath);
                }
            }
            catch (Exception e)
            {
                error = e.Message;
            }
            _progressCallback?.DynamicInvoke(100);
            // The message's own code and text (if any) give way to the answer's.
            string reply = Regex.Replace(_message, "\"(code|message)\"\\s*:\\s*(\"(?:[^\"\\\\]|\\\\.)*\"|-?\\d+)\\s*,?", "").TrimEnd().TrimEnd('}').TrimEnd().TrimEnd(',');
            reply += (reply.Contains(":") ? "," : "") +
                "\"code\":" + (error == null ? 1 : 0) + ",\"message\":\"" + (error ?? string.Empty).Replace("\\", "\\\\").Replace("\"", "\\\"") + "\"}";
            _completedCallback?.DynamicInvoke(reply);
        }

        /// <summary>
        /// Each picture ends in "RESOURCE_TAG ", a 4-byte big-endian header length, two spaces, the JSON header (its
        /// first file the zipped deck data, "3DData.zip") and that zip: page i's entry of the deck's pageList goes to
        /// the .pptx as base64.
        /// </summary>
        private void KeepPageData(string pptxPath)
        {
            JArray images = JObject.Parse(_message)["image"] as JArray;
            using (ZipArchive pptx = ZipFile.Open(pptxPath, ZipArchiveMode.Update))
            {
                for (int i = 0; images != null && i < images.Count; i++)
                {
                    string image = LoSdk.ToLocalPath((string)images[i]);
                    byte[] bytes = File.Exists(image) ? File.ReadAllBytes(image) : new byte[0];
                    int tag = Encoding.ASCII.GetString(bytes).IndexOf("RESOURCE_TAG ", StringComparison.Ordinal);
                    if (tag < 0)
                    {
                        continue;
                    }
                    int headerLength = (bytes[tag + 13] << 24) | (bytes[tag + 14] << 16) | (bytes[tag + 15] << 8) | bytes[tag + 16];
                    JObject header = JObject.Parse(Encoding.UTF8.GetString(bytes, tag + 19, headerLength));
                    var zipped = new MemoryStream(bytes, tag + 19 + headerLength, (int)header["files"][0]["data_length"]);
                    using (var data = new ZipArchive(zipped, ZipArchiveMode.Read))
                    using (var reader = new StreamReader(data.Entries[0].Open(), Encoding.UTF8))
                    using (var writer = new StreamWriter(pptx.CreateEntry("nd/e3d" + i).Open()))
                    {
                        JToken page = JObject.Parse(reader.ReadToEnd())["pageList"][i];
                        writer.Write(System.Convert.ToBase64String(Encoding.UTF8.GetBytes(page.ToString(Newtonsoft.Json.Formatting.None))));
                    }
                }
            }
        }

        /// <summary>null when the .pptx is written to outputPath, else why not.</summary>
        private string Convert(string outputPath)
        {
            string office = ParseTask.FindOffice();
            if (office == null)
            {
                return "LibreOffice is not installed";
            }
            string workDir = Path.Combine(Path.GetTempPath(), "LoSdkSave-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(workDir);
            try
            {
                string profile = Path.Combine(Path.GetTempPath(), "LoSdkToCSharp_u-profile");
                var info = new ProcessStartInfo(office,
                    "--headless --norestore --nologo -env:UserInstallation=" + new Uri(profile).AbsoluteUri +
                    " --convert-to pptx --outdir \"" + workDir + "\" \"" + _srcPath + "\"")
                {
                    UseShellExecute = false,
                    RedirectStandardOutput = true,
                    RedirectStandardError = true,
                    CreateNoWindow = true,
                };
                lock (ParseTask.OfficeLock)
                {
                    using (var process = Process.Start(info))
                    {
                        process.OutputDataReceived += (s, e) => { };
                        process.ErrorDataReceived += (s, e) => { };
                        process.BeginOutputReadLine();
                        process.BeginErrorReadLine();
                        if (!process.WaitForExit(ConvertTimeoutMs))
                        {
                            process.Kill();
                            return "LibreOffice timed out";
                        }
                    }
                }
                string converted = Path.Combine(workDir, Path.GetFileNameWithoutExtension(_srcPath) + ".pptx");
                if (!File.Exists(converted))
                {
                    return "LibreOffice did not convert " + _srcPath;
                }
                string dir = Path.GetDirectoryName(outputPath);
                if (!string.IsNullOrEmpty(dir))
                {
                    Directory.CreateDirectory(dir);
                }
                File.Copy(converted, outputPath, true);
                KeepPageData(outputPath);
                return null;
            }
            finally
            {
                Directory.Delete(workDir, true);
            }
        }
    }
}
