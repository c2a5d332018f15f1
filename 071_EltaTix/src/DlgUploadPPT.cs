/*
 * Runs a Unity dialog that asks the user to confirm, then uploads the current document's local
 * file to a server in chunks and shows a progress, success or failure panel. OnEnter wires the UI
 * and adds handlers to static callbacks, and the Sure button calls StartUpload. StartUpload reads
 * the service config and posts a session request; its callback calls Upload, which splits the file
 * into chunk requests and queues them. UploadNextChunk sends the head of the queue, each
 * successful chunk dequeues itself and sends the next, and an empty queue means success. The queue
 * and byte counters are static, so unfinished requests outlive the dialog and are resumed by the
 * next StartUpload.
 */
using System;
using System.Collections;
using System.IO;
using System.Collections.Generic;
using BestHTTP;
using PriviZo;
using Newtonsoft.Json;
using GalroRo;
using SylaTec;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace EltaTix
{
    [UIResInfo(ResPath = "ThirdPlugins/3DPPTEditor/dlguploadppt.ab", Single = true)]
    class DlgUploadPPT : DlgModelBase
    {
        /// <summary>
        /// GetSepareteSizeSize doubles the chunk size until the file splits into at most this many
        /// chunks.
        /// </summary>
        private const int _ChunkMaxCount = 100;        //最大分片数(服务器限制)
        private Transform _operatePanel;         //上传操作面板
        private Transform _uploadingPanel;       //上传中面板
        private Transform _successPanel;         //成功面板
        private Transform _failedPanel;          //失败面板

        private Slider _slider;                         //上传进度条
        private Text _progress;                         //上传进度文本
        /// <summary>
        /// These callbacks are static so request callbacks can reach whichever dialog is open;
        /// OnEnter adds handlers with += and OnExit sets them to null, so a request that ends after
        /// the dialog closes invokes nothing.
        /// </summary>
        private static Action<float> _uploadProgress;   //上传进度回调
        private static Action _successAction;           //成功回调
        private static Action<string> _failedAction;     //失败回调

        /// <summary>
        /// Requests in send order; the head is the request in flight or the next to send. A request
        /// is dequeued only after it succeeds, so after a failure it stays at the head and the next
        /// StartUpload sends it again.
        /// </summary>
        private static Queue<HTTPRequest> _reqQueue = new Queue<HTTPRequest>();

        /// <summary>
        /// Progress is (_uploadedLength + bytes sent of the current chunk) / _totalLength;
        /// _uploadedLength counts only finished chunks.
        /// </summary>
        private static long _totalLength; //文件总长度
        private static long _uploadedLength; //已上传长度

        /// <summary>
        /// JsonUtility fills these fields from the config file, so the field names must match the
        /// JSON keys.
        /// </summary>
        [SerializeField]
        private struct ServiceInfo
        {
            public string service_id;
            public string service_name;
            public string host;
        }

        //新建文档时清理 上传任务队列
        public static void ClearUploadQueue()
        {
            // Only drops the queued references and resets the counters; it does not abort a
            // request that is already sending, which is CancelUpload's job.
            _reqQueue.Clear();
            _totalLength = 0;
            _uploadedLength = 0;
        }
        
        //终止当前正在上传的任务
        public static void CancelUpload()
        {
            if (_reqQueue.Count == 0)
                return;

            // Only the head is aborted because UploadNextChunk sends one request at a time; the
            // queue itself is kept.
            var httpRequest = _reqQueue.Peek();
            httpRequest?.Abort();
        }

        protected override void OnExit()
        {
            base.OnExit();

            // Without this, every reopen would stack another set of handlers from OnEnter onto the
            // static callbacks, all pointing at the closed dialog's UI.
            _uploadProgress = null;
            _successAction = null;
            _failedAction = null;
        }

        //取消上传
        void OnApplicationQuit()
        {
            // Unity calls OnApplicationQuit on exit, so a request still in flight is aborted.
            CancelUpload();
        }

        protected override void OnEnter()
        {
            base.OnEnter();
            
            var mask = this.transform.Find("BG");
            if (mask != null)
            {
                // The bounce parts are added to BG only when it has neither component; if it
                // already has one of them, nothing is added.
                if (mask.GetComponent<FormBounce>() == null && mask.GetComponent<CanvasGroup>() == null)
                {
                    mask.gameObject.AddComponent<FormBounce>();
                    mask.gameObject.AddComponent<CanvasGroup>();
                }
            }

            if (transform.GetComponent<FormBounce>() == null)
            {
                gameObject.AddComponent<FormBounce>();
            }

            var bg = this.transform.Find("BG/BG");
            
            // Each label gets its text from a MultiLanguageHelper key, not from the prefab.
            bg.Find("Title").AddComponent<MultiLanguageHelper>().UpdateLanguageKey("COMMON_NOTIFY");

            bg.Find("CloseBtn").GetComponent<Button>().onClick.AddListener(CloseBtnOnClick);

            _operatePanel = bg.Find("OperatePanel");
            _operatePanel.Find("Text").AddComponent<MultiLanguageHelper>().UpdateLanguageKey("ParseReport_UploadAsk");
            _operatePanel.Find("Text (1)").AddComponent<MultiLanguageHelper>().UpdateLanguageKey("ParseReport_UploadTip");

            var sureBtn = _operatePanel.Find("SureBtn").GetComponent<Button>();
            sureBtn.transform.Find("Text").AddComponent<MultiLanguageHelper>().UpdateLanguageKey("Common_Confirm");
            sureBtn.onClick.AddListener(SureBtnOnClick);
            var cancelBtn = _operatePanel.Find("CancelBtn").GetComponent<Button>();
            cancelBtn.transform.Find("Text").AddComponent<MultiLanguageHelper>().UpdateLanguageKey("Common_Cancel");
            cancelBtn.onClick.AddListener(CloseBtnOnClick);

            _uploadingPanel = bg.Find("UploadingPanel");
            _uploadingPanel.Find("Text").AddComponent<MultiLanguageHelper>().UpdateLanguageKey("ParseReport_Uploading");

            _slider = _uploadingPanel.Find("Progress").GetComponent<Slider>();
            _progress = _slider.transform.Find("Background/Text").GetComponent<Text>();

            _successPanel = bg.Find("SuccessPanel");
            _successPanel.Find("Text").AddComponent<MultiLanguageHelper>().UpdateLanguageKey("ParseReport_UploadSuccess");

            _failedPanel = bg.Find("FailedPanel");
            _failedPanel.Find("Text").AddComponent<MultiLanguageHelper>().UpdateLanguageKey("Foreground_No_Network");

            // Handlers are added on every OnEnter; OnExit clears them so they don't pile up.
            _successAction += UploadSucceed;
            _failedAction += UploadFailed;
            _uploadProgress += (progress) =>
            {
                if (_slider != null)
                {
                    _slider.value = progress;
                }

                if (_progress != null)
                {
                    // The cast truncates, so a progress of 0.756 shows "75%".
                    _progress.text = (int)(progress * 100) + "%";
                }
            };

        }

        private void SureBtnOnClick()
        {
            _operatePanel.gameObject.SetActive(false);
            // The dialog moves from the confirm panel to the uploading panel, and the bar is reset
            // before StartUpload so it never shows a previous value.
            _uploadingPanel.gameObject.SetActive(true);
            _slider.value = 0f;
            StartUpload();
        }

        private void CloseBtnOnClick()
        {
            // Closing aborts the current request but keeps the queue, so the upload can resume
            // later.
            CancelUpload();
            CloseSelf();
        }

        private void UploadSucceed()
        {
            _uploadingPanel.gameObject.SetActive(false);
            _successPanel.gameObject.SetActive(true);

            // WaitForSecondsRealtime ignores Time.timeScale, so the panel closes after 3 real
            // seconds even while the game is paused.
            StartCoroutine(AutoClose());
        }

        //msg:自定义错误提示
        private void UploadFailed(string msg)
        {
            _uploadingPanel.gameObject.SetActive(false);
            _failedPanel.gameObject.SetActive(true);
            // A null or empty msg keeps the panel's localized no-network text.
            if (!string.IsNullOrEmpty(msg))
            {
                var txt = _failedPanel.Find("Text")?.GetComponent<Text>();
                if (txt)
                {
                    txt.text = msg;
                }
            }

            StartCoroutine(AutoClose());
        }

        private IEnumerator AutoClose()
        {
            yield return new WaitForSecondsRealtime(3f);
            CloseSelf();
        }
        
        private void StartUpload()
        {
            //上传任务存在 直接上传
            if (_reqQueue.Count > 0)
            {
                // Leftover requests from an earlier try are resent from the head instead of
                // starting a new session.
                UploadNextChunk();
                return;
            }

            // A fresh upload starts from an empty queue and zeroed counters.
            ClearUploadQueue();

            //无网络 不能上传
            if (!PriviZo.NetMonitor.NetMonitorSingleton.Instance.HasNetwork)
            {
                // Passing null keeps the default failure text.
                _failedAction?.Invoke(null); 
                return;
            }

            ServiceInfo serviceInfo;
            // Without a readable service config, the upload fails before any request is made.
            if (IsValidService(out serviceInfo))
            {
                //1.获取Session
                var sessionReq = GetUploadSession(serviceInfo);
                // The session request is queued so CancelUpload can abort it like a chunk.
                _reqQueue.Enqueue(sessionReq);
                sessionReq.Callback += (originalRequest, response) =>
                {
                    // On failure the session request stays at the head, so a retry through
                    // StartUpload resends it.
                    if (response == null || !response.IsSuccess)
                    {
                        UnityEngine.Debug.LogError("获取session失败：" + response?.DataAsText);
                        _failedAction?.Invoke(null);
                        return;
                    }
                    // The session request leaves the queue before Upload queues the chunks, so the
                    // first chunk becomes the head.
                    _reqQueue.Dequeue();
                    // The response must be a JSON object with a "session" field; its value goes
                    // into the upload URL.
                    var responseObj = JsonConvert.DeserializeObject<JObject>(response.DataAsText);
                    //2.开始上传文件
                    Upload(responseObj["session"].ToString(),serviceInfo);
                };
                
                sessionReq.Send();
            }
            else
            {
                _failedAction?.Invoke(null);
            }
        }

        private HTTPRequest GetUploadSession(ServiceInfo serviceInfo)
        {
            // Only builds the request; StartUpload attaches the callback before calling Send.
            var session_url = $"http://{serviceInfo.host}/v0.1/sessions";
            HTTPRequest req = new HTTPRequest(new Uri(session_url), HTTPMethods.Post);
            req.AddHeader("Accept", "application/json");
            req.AddHeader("Content-Type", "application/json");
            var contentObj = new JObject();
            contentObj["path"] = "/" + serviceInfo.service_name;
            contentObj["uid"] = 10000;
            contentObj["role"] = "user";
            contentObj["expires"] = 1000;
            contentObj["service_id"] = serviceInfo.service_id;
            req.RawData = System.Text.Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(contentObj));
            // The session request gives up after 10 seconds, unlike chunk requests, which have no
            // timeout.
            req.Timeout = TimeSpan.FromMilliseconds(10000); //设置请求超时时间
            return req;
        }

        private void Upload(string session,ServiceInfo serviceInfo)
        {
            // Resolves the local file recorded for the document that is open now.
            var filePath = PPTFileRecord.Instance.GetFilePath(FileManager.Instance.CurrentFile);
            
            if (string.IsNullOrEmpty(filePath) || !System.IO.File.Exists(filePath))
            {
                UnityEngine.Debug.LogWarning($"File Not Exist,path:{filePath}");
                
                // Only the listed language types get a custom message; any other gives null, and
                // the failure panel keeps its default text.
                var msg = MultiLanguage.MultiLanguageManager.Instance.CurrentLanguageType switch
                {
                    "SimplifiedChinese" => "本地文件不存在",
                    "TraditionalChinese" => "本地文件不存在",
                    "English" => "File Not Exist",
                    _ => null
                };
                _failedAction?.Invoke(msg);
                return;
            }

            var fileName = Path.GetFileName(filePath);
            FileStream fs = null;
            try
            {
                fs = new FileStream(filePath, FileMode.Open, FileAccess.Read);
            }
            catch (Exception e)
            {
                var msg = MultiLanguage.MultiLanguageManager.Instance.CurrentLanguageType switch
                {
                    "SimplifiedChinese" => "文件已被占用",
                    "TraditionalChinese" => "文件已被占用",
                    "English" => "Upload Failed",
                    _ => null
                };
                _failedAction?.Invoke(msg);
                UnityEngine.Debug.LogWarning(e.Message);
                return;
            }
            
            // The file length fixes the chunk plan and is the denominator for progress.
            _totalLength = fs.Length;

            long separateSize;
            int count;

            //文件size小于2MB
            int smallSize = 2 * 1024 * 1024;
            // Example: a 1.5 MB file goes up as one chunk of its full length, and an empty file
            // still sends one chunk with zero bytes.
            if (_totalLength < smallSize)
            {
                separateSize = _totalLength;
                count = 1;
            }
            else
            {
                // Example: a 5 MB file keeps 2 MB chunks, and count is ceil(2.5) = 3; a 300 MB
                // file would need 150 chunks, so the size doubles to 4 MB and count becomes 75.
                separateSize = GetSepareteSizeSize(_totalLength, smallSize);
                count = (int) Math.Ceiling((double)_totalLength / separateSize);
            }

            var upload_url = $"http://{serviceInfo.host}/v0.1/upload?session={session}";
            var url = new Uri(upload_url);
            // The destination folder combines the service name with GetVersion, so uploads from
            // different builds go to different paths.
            var path = $"/{serviceInfo.service_name}/{GetVersion()}";
            var scope = "1";
            // Every chunk is read and its request built before any is sent, so the whole file sits
            // in memory in the queued requests.
            for (int i = 0; i < count; i++)
            {
                var req = SplitUploadChunk(url, i, separateSize, count, fs, fileName, path, scope);
                _reqQueue.Enqueue(req);
            }

            // The stream can close here because each request already holds its own copy of the
            // bytes.
            fs.Close();
            fs = null;

            // This sends the first chunk; each chunk's callback sends the next.
            UploadNextChunk();
        }

        /// <summary>
        /// Builds one multipart chunk request whose callback moves the queue forward.
        /// </summary>
        private HTTPRequest SplitUploadChunk(Uri url,int chunk,long separateSize, int count, FileStream fs, string fileName, string dstPath, string scope)
        {
            var req = new HTTPRequest(url, HTTPMethods.Post);
            long startPos = separateSize * chunk;
            long endPos = separateSize * (chunk + 1);
            // The end is clamped to the file length. Example: for a 5 MB file with 2 MB chunks,
            // chunk 2 covers 4,194,304 to 5,242,880, which is 1,048,576 bytes.
            byte[] data = new byte[(fs.Length >= endPos ? endPos : fs.Length) - startPos];
            var chunkSize = data.Length;
            // Reads from the stream's current position rather than seeking to startPos, so chunks
            // must be built in order 0, 1, 2, …, as Upload does.
            fs.Read(data, 0, chunkSize);
            req.AddField("path", dstPath);
            req.AddField("name", fileName);
            req.AddField("scope", scope);
            // "size" is the whole file length, while "pos", "chunkSize" and "chunks" place this
            // piece inside it.
            req.AddField("size", fs.Length.ToString());
            req.AddBinaryData("file", data, fileName);
            req.AddField("pos", startPos.ToString());
            req.AddField("chunk", chunk.ToString());
            req.AddField("chunkSize", chunkSize.ToString());
            req.AddField("chunks", count.ToString());
            // A chunk request never times out; a stalled chunk ends only through CancelUpload or a
            // failed response.
            req.Timeout = TimeSpan.MaxValue;
            req.Callback += (originalRequest, response) =>
            {
                if (response != null && response.IsSuccess)
                {
                    // The chunk's bytes are counted as done only on success, then the next chunk
                    // is sent; on failure the chunk stays queued for a retry.
                    _uploadedLength += chunkSize;
                    _reqQueue.Dequeue();
                    UploadNextChunk();
                }
                else
                {
                    _failedAction?.Invoke(null);
                }
            };
            req.OnUploadProgress += (originalRequest, uploaded, uploadLength) =>
            {
                //计算上传进度比例
                _uploadProgress?.Invoke((_uploadedLength + uploaded) * 1.0f / _totalLength);
            };
            return req;
        }

        private void UploadNextChunk()
        {
            // An empty queue means every request succeeded, so the bar is forced to 100% before
            // the success handler runs.
            if (_reqQueue.Count == 0)
            {
                _uploadProgress?.Invoke(1f);
                _successAction?.Invoke();
                return;
            }

            // The head is sent but left in the queue; only its success callback dequeues it.
            var req = _reqQueue.Peek();
            req.Send();
        }

        //每片默认大小 chunkSize 至多切分100片
        private long GetSepareteSizeSize(long length, long chunkSize)
        {
            // Recursive doubling; a chunk size that already gives 100 chunks or fewer comes back
            // unchanged.
            if ((int)Math.Ceiling((double)length / chunkSize) > _ChunkMaxCount)
            {
                chunkSize *= 2;
                return GetSepareteSizeSize(length, chunkSize);
            }
            return chunkSize;
        }

        private bool IsValidService(out ServiceInfo serviceInfo)
        {
            serviceInfo = new ServiceInfo();

            // The service config is read from StreamingAssets.
            var filePath = Path.Combine(UnityEngine.Application.streamingAssetsPath, "Config/ParseReport/ppt3d_server.json");

            bool succeed = false;
            
            try
            {
                if (File.Exists(filePath))
                {
                    var json = File.ReadAllText(filePath);
                    serviceInfo = UnityEngine.JsonUtility.FromJson<ServiceInfo>(json);
                    succeed = true;
                }
                else
                {
                    UnityEngine.Debug.LogError($"文件不存在:{filePath}");
                }
            }
            catch (Exception e)
            {
                UnityEngine.Debug.LogError(e.Message);
            }

            // These checks only log; an empty field still lets the method return true if the file
            // was read.
            if (string.IsNullOrEmpty(serviceInfo.service_id))
            {
                UnityEngine.Debug.LogError($"service_id is null,FilePath:{filePath}");
            }
            if (string.IsNullOrEmpty(serviceInfo.service_name))
            {
                UnityEngine.Debug.LogError($"service_name is null,FilePath:{filePath}");
            }
            if (string.IsNullOrEmpty(serviceInfo.host))
            {
                UnityEngine.Debug.LogError($"host is null,FilePath:{filePath}");
            }

            // True only when the file existed and parsed without an exception.
            return succeed;
        }

        private string GetVersion()
        {
            //默认编辑器版本
            string version = null;
            
            //版本文件存在 取第二行版本号
            //文件内容示例：
            /*
                    BuildVer:20220615001
                    Version:1.0.0.0
                    BuildTime:2022-06-15 16:16:19
             */
            var versionPath = Path.Combine(UnityEngine.Application.dataPath, "../3DPPTVersion.dat");
            // Without the version file, or with fewer than three lines in it, the default below is
            // used.
            if (File.Exists(versionPath))
            {
                var lines = File.ReadAllLines(versionPath);
                if (lines != null && lines.Length >= 3)
                {
                    // The whole second line is taken as it stands, without splitting off any
                    // label.
                    version = lines[1];
                }
            }

            if (string.IsNullOrEmpty(version))
            {
                version = "1.0.0.0";
            }

            if (UnityEngine.Application.isEditor)
            {
                version = "EditorVersion/" + version;
            }
            
            return version;
        }

    }
}
