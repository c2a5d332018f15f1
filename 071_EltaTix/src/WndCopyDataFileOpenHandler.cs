/*
 * Copy-data handler that opens a file named in a message sent by another process. Excute copies
 * the sender's bytes out of the COPYDATASTRUCT, decodes them as UTF-8 and parses the text as a
 * JSON object. The file path is taken from the second element of its "args" array. OpenFile.Open
 * gets the first try, and if it returns false the path is handed to AppManager instead. Whatever
 * the parse outcome, the callback gets the id with a null value, but only when the decoded text is
 * non-empty.
 */
using System;
using System.Runtime.InteropServices;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using ND3DPPTCommon;

namespace EltaTix
{
    public class WndCopyDataFileOpenHandler : IWndCopyDataHandler
    {
        public int ExUserID { get; set; }
        public Action<int, object> WndCopyDataCallback { get; set; }

        public void Excute(int id, object val)
        {
            // val has to be a boxed COPYDATASTRUCT, as WndProcController passes it. Any other type
            // makes this unboxing cast throw before the try block.
            COPYDATASTRUCT dataStruct = (COPYDATASTRUCT)val;
            int length = dataStruct.cbData;
            // Empty payloads end the call here, and the callback is not notified.
            if (length > 0)
            {
                byte[] dest = new byte[length];

                // The bytes are copied into managed memory before decoding, because lpData points
                // into the sender's buffer.
                Marshal.Copy(dataStruct.lpData, dest, 0, (int)length);

                var queryValue = System.Text.Encoding.UTF8.GetString(dest);
                if (!string.IsNullOrEmpty(queryValue))
                {
                    try
                    {
                        var j = JsonConvert.DeserializeObject<JObject>(queryValue);
                        if (j != null)
                        {
                            JToken value = null;
                            if (j.TryGetValue("args", out value))
                            {
                                JArray array = value.ToObject<JArray>();
                                // Only index 1 is used. For example, "args":["first","second"]
                                // yields "second", and an array with a single entry is ignored.
                                if (array != null && array.Count >= 2)
                                {
                                    var openFilePath = array[1].ToString();

                                    if (!string.IsNullOrEmpty(openFilePath))
                                    {
                                        // A false return from Open falls back to storing the path
                                        // in AppManager.
                                        if(!OpenFile.Open(openFilePath, null, new object[0]))
                                        {
                                            AppManager.Instance.SetOpenFilePath(openFilePath);
                                        }
                                    }
                                }
                            }
                        }
                    }
                    catch(Exception e)
                    {
                        // Parse and open failures are logged with their stack trace and not
                        // rethrown. The finally block below still runs.
                        UnityEngine.Debug.Log(" ## Uni Output ## cls:WndFileOpenCopyData func:WinProc info: Wnd Open File Exception " + e.StackTrace);
                    }
                    finally
                    {
                        // A null value is sent instead of the payload, so the callback learns only
                        // that this id was handled.
                        if(WndCopyDataCallback != null)
                            WndCopyDataCallback(id, null);
                    }
                }
            }

            
        }

        public void Release()
        {
            WndCopyDataCallback = null;
        }

        /// <summary>
        /// Replaces any earlier callback instead of adding to it.
        /// </summary>
        public void RegisterCopyDataEvent(Action<int, object> callback)
        {
            WndCopyDataCallback = new Action<int, object>(callback);
        }
    }
}
