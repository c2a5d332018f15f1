/*
 * Turns text into WAV files through the native speech engine, handing each request from a Unity
 * coroutine to a background worker thread. The constructor logs in with the config's string form
 * and sets active on success. DownLoadFromWeb subscribes temporary handlers to the shared
 * finished/error events, queues the text, its parameters and the target path under a lock, starts
 * a worker if none is running, then waits for the result. The worker waits for active, then drains
 * the queues one item at a time through Speak, which builds a 16 kHz mono 16-bit PCM WAV, writes
 * it and raises the events that wake the waiting coroutine.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using UnityEngine.Events;
using Text2Audio.Interanl;
using UnityEngine;

namespace Text2Audio.Interanl
{
    /// <summary>
    /// Fly文本合成类
    /// </summary>
    public class FlyTTS
    {
        /// <summary>
        /// Holds the session of the Speak call in progress; only the single worker thread uses it.
        /// </summary>
        private string sessionID;//会话ID
        private Config config;
        public Config FlyTTSConfig
        {
            get { return config; }
        }
        /// <summary>
        /// Set only by a successful login; the worker waits on it before synthesizing anything.
        /// </summary>
        public bool active = false;
        public event TTS_SpeakFinished tts_SpeakFinishedEvent;
        public event TTS_SpeakError ttsSpeakErrorEvent;
        public event UnityAction<string> onError;
        private Thread downLandThread;
        /// <summary>
        /// Set by the worker when active does not become true within about 5 seconds; every waiting
        /// coroutine treats it as a failure.
        /// </summary>
        private bool connectError; //联网失败
        public IEnumerator DownLoadFromWeb(string text,Params paramss, string audioFile, UnityAction<string> OnGet)
        {
            bool complete = false;  // 表示是否已经下载完成
            string error = null;  // 用于接收错误信息
            // The finished event is shared by all pending requests, so this handler completes only
            // when the reported text equals this request's text.
            TTS_SpeakFinished ttsCallBack = (result, data) => //定义回调事件
            {
                if (result == text)
                {
                    complete = true;
                }
            };
            // Any error raised while this coroutine is waiting completes it, whichever request the
            // error came from.
            TTS_SpeakError ttsErrorCallBack = (err) =>
            {
                complete = true;
                error = err;
            };
            tts_SpeakFinishedEvent += ttsCallBack;
            ttsSpeakErrorEvent += ttsErrorCallBack;

            // Enqueueing and the thread-alive check share the lock the worker takes before it
            // clears downLandThread and exits. A new item is therefore either dequeued by the
            // running worker or starts a fresh thread.
            lock (waitSpeekQueue)
            {
                // 添加文本到语音列表中
                waitSpeekQueue.Enqueue(new KeyValuePair<string, Params>(text, paramss));
                waitAudioFileQueue.Enqueue(audioFile);

                // 创建线程执行事件
                if (downLandThread == null || !downLandThread.IsAlive) //线程为空或未运行时才启动新线程
                {
                    downLandThread = new Thread(ThreadDownland);
                    downLandThread.Start(audioFile);
                }
            }
            // WaitUntil re-checks once per frame, so the callbacks below run on Unity's main
            // thread.
            yield return new WaitUntil(() => complete || connectError);
            if (connectError)
            {
                error = "err:语音联网失败";
            }
            // Errors go to onError when it has subscribers and are logged otherwise; OnGet
            // receives the file path only when no error was set.
            if (error != null)
            {
                if (onError != null)
                {
                    onError.Invoke(error);
                }
                else
                {
                    Debug.LogError(error);
                }
            }
            else
            {
                if (OnGet != null)
                {
                    OnGet.Invoke(audioFile);
                }
            }
            // Removing the handlers stops them from piling up on the shared events across
            // requests.
            tts_SpeakFinishedEvent -= ttsCallBack;
            ttsSpeakErrorEvent -= ttsErrorCallBack;
        }

        /// <summary>
        /// Parallel to waitAudioFileQueue: both are enqueued and dequeued together under this
        /// queue's lock, so the nth text pairs with the nth file path.
        /// </summary>
        Queue<KeyValuePair<string, Params>> waitSpeekQueue = new Queue<KeyValuePair<string, Params>>();
        private Queue<string> waitAudioFileQueue = new Queue<string>();

        public FlyTTS(Config config)
        {
            this.config = config;

            //连接讯飞云服务
            int code = MSPAPI.MSPLogin(null, null, config.ToString());
            // On failure active stays false, so a later worker times out and reports the
            // connection error instead.
            if (code != 0)
            {
                if (ttsSpeakErrorEvent != null) ttsSpeakErrorEvent("登录TTS引擎错误，错误代码：" + code);
            }
            else
            {
                active = true;
            }
        }

        ~FlyTTS()
        {
            // Runs when the garbage collector finalizes the object, logging out of the engine
            // session opened by the constructor.
            int code = MSPAPI.MSPLogout();
            if (code != 0)
            {
                if (ttsSpeakErrorEvent != null) ttsSpeakErrorEvent("退出TTS引擎错误，错误代码：" + code);
            }
        }

        //线程中执行下载  通过数据交换执行
        private void ThreadDownland(object audioFile)
        {
            // Polls every 100 ms against a 5000 ms budget, so about 50 checks pass before
            // connectError is set.
            float timeForWait = 5000;  //等待超时
            while (!active)
            {
                Thread.Sleep(100);
                timeForWait -= 100;
                if (timeForWait < 0)
                {
                    connectError = true;
                    return;
                }
            }
            // The queue is read from this thread and filled from the caller's thread under a
            // lock on the queue.
            while (true)
            {
                KeyValuePair<string, Params> waitSpeek;
                string waitAudioFile;
                lock (waitSpeekQueue)
                {
                    // Clearing downLandThread inside the lock lets the next DownLoadFromWeb start
                    // a new worker once the queue is empty.
                    if (waitSpeekQueue.Count == 0)
                    {
                        downLandThread = null;
                        break;
                    }
                    waitSpeek = waitSpeekQueue.Dequeue();
                    waitAudioFile = waitAudioFileQueue.Dequeue();
                }

                Debug.Log("@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@");
                Debug.Log("@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@");
                Debug.Log("## Uni Output ## cls:Text2AudioClip func:FlyFlyTts info: param Val " + waitSpeek.Value.ToString());
                Debug.Log("@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@");
                Debug.Log("@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@");

                // Every dequeued item is written to the file given with its own request.
                Speak(waitSpeek.Key, waitSpeek.Value.ToString(), waitAudioFile);
            }
        }

        /// <summary>
        /// With default sequential layout the fields total 44 bytes (5 ints, short and ushort, 2
        /// ints, 2 ushorts, 2 ints), matching the 44-byte placeholder Speak reserves.
        /// </summary>
        private struct WAVE_Header
        {
            public int RIFF_ID;						// 资源交换文件标志RIFF
		    public int File_Size;					// 从下个地址到文件结尾的总字节数
		    public int RIFF_Type;					// WAV文件标志 文件类型
		    public int FMT_ID;						// 波形文件格式标志 数据格式标识
		    public int FMT_Size;					// 波形文件格式大小 数据格式块长度

		    public short FMT_Tag;					// 编码方法 数据压缩方式
		    public ushort FMT_Channel;				// 声道数 数据通道数
		    public int FMT_SamplesPerSec;			// 采样率  采样速度
		    public int AvgBytesPerSec;				// 波形音频数据传送速率 每秒平均字节数
		    public ushort BlockAlign;				// 数据块的调整数 数据块对齐单位
		    public ushort BitsPerSample;			// 采样精度 每个采样需要的bit数
		    public int DATA_ID;						// 波形文件数据块标志
		    public int DATA_Size;					// 数据大小
        };

        private WAVE_Header getWave_Header(int data_len)
        {
            WAVE_Header wav = new WAVE_Header();

            wav.RIFF_ID = 0x46464952;		// "RIFF"
		    // RIFF size excludes the first 8 bytes: for 32000 data bytes, 32000 + 36 = 32036,
		    // which is the 32044-byte file minus 8.
		    wav.File_Size = data_len+36;
		    wav.RIFF_Type = 0x45564157;		// "WAVE"
		    wav.FMT_ID = 0x20746D66;		// "fmt "
		    wav.FMT_Size = 16;
		    wav.FMT_Tag = 1;
		    wav.FMT_Channel = 1;             // 1单声道
		    wav.FMT_SamplesPerSec = 16000;  // 采样率 16000， 8000， 11025， 22050， 44100等
		    // Derived from the format: 16000 samples/s × 1 channel × 2 bytes = 32000; BlockAlign
		    // is 1 × 16 / 8 = 2.
		    wav.AvgBytesPerSec = 32000;
		    wav.BlockAlign = 2;
		    wav.BitsPerSample = 16;
		    wav.DATA_ID = 0x61746164;		// "data"
		    wav.DATA_Size = data_len;

            return wav;
        }
        /// <summary>
        /// Copies the struct through unmanaged memory to get its raw bytes, freeing the buffer even
        /// if marshaling throws.
        /// </summary>
        private byte[] StructToBytes(object structure)
        {
            int size = Marshal.SizeOf(structure);
            IntPtr buffer = Marshal.AllocHGlobal(size);
            try
            {
                Marshal.StructureToPtr(structure, buffer, false);
                byte[] datas = new byte[size];
                Marshal.Copy(buffer, datas, 0, size);
                return datas;
            }
            finally
            {
                Marshal.FreeHGlobal(buffer);
            }
        }

        private void Speak(string speekText, string szParams, string outWaveFlie)
        {
            byte[] waveData = null;
            int errorCode = 0;
            try
            {
                //开始合成并获取sessionID
                sessionID = Marshal.PtrToStringAuto(MSPAPI.QTTSSessionBegin(szParams, ref errorCode));
                if (errorCode != 0)
                {
                    if (ttsSpeakErrorEvent != null) ttsSpeakErrorEvent("初始化TTS引会话错误，错误代码：" + errorCode);
                    return;
                }

                //写入需要合成的文本
                errorCode = MSPAPI.QTTSTextPut(sessionID, speekText, (uint)System.Text.Encoding.Unicode.GetByteCount(speekText), string.Empty);
                if (errorCode != 0)
                {
                    if (ttsSpeakErrorEvent != null) ttsSpeakErrorEvent("向服务器发送数据，错误代码：" + errorCode);
                    return;
                }


                //获取合成音频
                IntPtr source;
                int len = 0;
                SynthStatus ss = SynthStatus.MSP_TTS_FLAG_STILL_HAVE_DATA;
                MemoryStream writer = new MemoryStream();
                try
                {


                    // Reserves room for the WAV header, which is written over these bytes once the
                    // data length is known.
                    writer.Write(new byte[44], 0, 44);
                    while (ss == SynthStatus.MSP_TTS_FLAG_STILL_HAVE_DATA)
                    {
                        // Each call may return a chunk of len bytes, which is copied out before
                        // the next call.
                        source = MSPAPI.QTTSAudioGet(sessionID, ref len, ref ss, ref errorCode);
                        if (source != IntPtr.Zero)
                        {
                            byte[] buffer = new byte[len];
                            Marshal.Copy(source, buffer, 0, len);
                            writer.Write(buffer, 0, buffer.Length);
                            // An error code reported with a NULL chunk is checked below.
                            if (ss == SynthStatus.MSP_TTS_FLAG_DATA_END || errorCode != 0)
                            {
                                if (errorCode != 0)
                                {
                                    if (ttsSpeakErrorEvent != null) ttsSpeakErrorEvent("下载TTS文件错误，错误代码：" + errorCode);
                                    return;
                                }
                                break;
                            }
                        }
                        else if (errorCode != 0)
                        {
                            if (ttsSpeakErrorEvent != null) ttsSpeakErrorEvent("下载TTS文件错误，错误代码：" + errorCode);
                            return;
                        }
                        // Waits 150 ms between polls while the engine is still producing audio.
                        Thread.Sleep(150);//防止频繁占用CPU
                    }

                    // Data length is everything after the 44-byte placeholder.
                    WAVE_Header header = getWave_Header((int)writer.Length - 44);
                    byte[] headBuffer = StructToBytes(header);
                    writer.Position = 0;
                    writer.Write(headBuffer, 0, headBuffer.Length);

                    waveData = writer.ToArray();
                    writer.Close();
                }
                finally
                {
                    writer?.Dispose();
                }

                // With a null path the audio is only passed through the finished event.
                if (outWaveFlie != null)
                {
                    if (File.Exists(outWaveFlie))
                    {
                        File.Delete(outWaveFlie);
                    }
                    File.WriteAllBytes(outWaveFlie, waveData);
                }

               
            }
            catch (System.Exception e)
            {
                // An exception is reported as an error, and the finally block still ends the
                // session.
                if (ttsSpeakErrorEvent != null) ttsSpeakErrorEvent("Error：" + e.Message);
                return;
            }
            finally
            {
                //结束本次语音合成
                errorCode = MSPAPI.QTTSSessionEnd(sessionID, "");
                // The finished event is raised whenever ending the session succeeds, which also
                // follows the error returns above; waveData is then still null.
                if (errorCode != 0)
                {
                    if (ttsSpeakErrorEvent != null) ttsSpeakErrorEvent("结束TTS会话错误，错误代码：" + errorCode);
                }
                else
                {
                    if (tts_SpeakFinishedEvent != null)
                        tts_SpeakFinishedEvent(speekText, waveData);
                }
            }
        }
    }
}
