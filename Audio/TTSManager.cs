using System;
using System.Collections;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using ND3DPPTCommon;
using Text2Audio;
using Text2Audio.Interanl;
using UnityEngine;

namespace Audio
{
    /// <summary>
    /// Text to speech for the AI presenter: a text becomes an AudioClip through Baidu's speech synthesis or iFlytek's
    /// (025's FlyTTS). Each speech is written as a WAV under the cache folder, named after its text and voice.
    /// </summary>
    public class TTSManager
    {
        private static TTSManager _instance;

        public static TTSManager Instance
        {
            get { return _instance ?? (_instance = new TTSManager()); }
        }

        private FlyTTS _flyTTS;

        private TTSManager()
        {
        }

        private static string CacheFile(string text, string voice)
        {
            string dir = Path.Combine(Application.temporaryCachePath, "TTS");
            Directory.CreateDirectory(dir);
            using (var md5 = MD5.Create())
            {
                byte[] hash = md5.ComputeHash(Encoding.UTF8.GetBytes(voice + "|" + text));
                return Path.Combine(dir, BitConverter.ToString(hash).Replace("-", "") + ".wav");
            }
        }

        /// <summary>The text spoken by Baidu's speech synthesis in the character's voice type.</summary>
        public void GetBaiduTTSAudioClip(string text, int voiceType, Action<AudioClip> onGet, Action<string> onError)
        {
            string file;
            try
            {
                file = CacheFile(text, "baidu" + voiceType);
                if (!File.Exists(file))
                {
                    File.WriteAllBytes(file, SpeechService.Synthesizer.Synthesize(text, voiceType));
                }
            }
            catch (Exception e)
            {
                onError?.Invoke(e.Message);
                return;
            }
            Task.CreateTask(LoadClip(file, onGet, onError));
        }

        /// <summary>The text spoken by iFlytek's synthesis (025's FlyTTS) with the given voice settings (the default ones for null).</summary>
        public void GetFlyTTSAudioClip(string text, Params param, Action<AudioClip> onGet, Action<string> onError)
        {
            try
            {
                if (_flyTTS == null)
                {
                    _flyTTS = new FlyTTS(new Config());
                }
            }
            catch (Exception e)
            {
                onError?.Invoke(e.Message);
                return;
            }
            Task.CreateTask(FlySpeak(text, param ?? new Params(), onGet, onError));
        }

        private IEnumerator FlySpeak(string text, Params param, Action<AudioClip> onGet, Action<string> onError)
        {
            string file = CacheFile(text, "fly" + param);
            string got = null;
            string error = null;
            UnityEngine.Events.UnityAction<string> onFlyError = e => error = e;
            _flyTTS.onError += onFlyError;
            yield return _flyTTS.DownLoadFromWeb(text, param, file, path => got = path);
            _flyTTS.onError -= onFlyError;
            if (got == null)
            {
                onError?.Invoke(error ?? "TTS failed");
                yield break;
            }
            yield return LoadClip(got, onGet, onError);
        }

        private static IEnumerator LoadClip(string file, Action<AudioClip> onGet, Action<string> onError)
        {
            WWW www = new WWW("file://" + file);
            yield return www;
            if (string.IsNullOrEmpty(www.error))
            {
                onGet?.Invoke(www.GetAudioClip());
            }
            else
            {
                onError?.Invoke(www.error);
            }
        }
    }
}
