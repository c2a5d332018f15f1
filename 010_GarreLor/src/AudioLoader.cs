/*
 * Loads an AudioClip from a file path in a coroutine and delivers it to the caller's delegate
 * through AudioLoaderData. On Android and iOS the path is turned into a file URL. There, .mp3
 * files are read with WWW and .ogg files with the request from BravoRia.GetAudioClip. On other
 * platforms every path goes through BravoRia.GetAudioClip, with an AudioType picked from the
 * extension. Every outcome, including a failure to create the request, calls ResLoaderFinish
 * exactly once, which reaches ExecuteDelegate. A missing clip is reported through errorMsg rather
 * than by skipping the callback.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.Networking;


namespace GarreLor
{
    internal class AudioLoaderData : ResLoaderData
    {
        public AudioClip audioClip;

        public override object Get()
        {
            return audioClip;
        }
    }

    internal class AudioLoader : ResLoader
    {
        private AudioClip m_AudioClip = null;
        /// <summary>
        /// This is separate from the base class's private WWW, and GetLoaderProgress reads this
        /// one.
        /// </summary>
        private WWW www;
        public override LoaderResType GetResType()
        {
            return LoaderResType.AudioClip;
        }

        public AudioLoader()
        {
            resLoaderData = new AudioLoaderData();
        }

        public override void LoadResource(string path, DelegateLoadFinished dgLoadFinished)
        {
            SetDelegate(path, dgLoadFinished);
            CoroutineMgr.StartCoroutine(AyscLoaderAudioClip(path, ResLoaderFinish));
        }

        protected override void ResLoaderFinish()
        {
            AudioClipLoaderFinish();
        }

        private void AudioClipLoaderFinish()
        {
            ExecuteDelegate();
        }

        public override float GetLoaderProgress()
        {
            if (www != null)
            {
                return www.progress;
            }

            return base.GetLoaderProgress();
        }

        IEnumerator AyscLoaderAudioClip(string path, System.Action audioLoaderFinish)
        {
            if (Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer)
            {
                if (Application.platform == RuntimePlatform.Android && !path.Contains("jar:file") && !path.Contains("file://"))
                {
                    path = "file://" + path;
                }

                if (Application.platform == RuntimePlatform.IPhonePlayer && !path.Contains("file://"))
                {
                    path = "file://" + path;
                }

                // The extension test ignores case. On mobile, any extension other than .mp3 or
                // .ogg loads nothing and ends with a null clip.
                if (path.ToLower().EndsWith(".mp3"))
                {
                    try
                    {
                        www = new WWW(path);
                    }
                    catch
                    {
                        MyDebug.Log(string.Format("load: {0} error", path), LogType.ERROR);
                        if (audioLoaderFinish != null)
                        {
                            audioLoaderFinish();
                        }

                        yield break;
                    }

                    yield return www;
                    // The clip is read straight from the finished WWW; if it is null,
                    // GetLoaderData records the error.
                    m_AudioClip = www.GetAudioClip();
                }
                else if (path.ToLower().EndsWith(".ogg"))
                {
                    AudioType resType = AudioType.OGGVORBIS;
                    try
                    {
                        m_ubr = BravoRia.GetAudioClip(path, resType);
                    }
                    catch
                    {
                        MyDebug.Log(string.Format("load: {0} error", path), LogType.ERROR);
                        if (audioLoaderFinish != null)
                        {
                            audioLoaderFinish();
                        }

                        yield break;
                    }

                    yield return m_ubr.SendWebRequest();
                    // The cast has no type check, so the request from BravoRia.GetAudioClip must
                    // carry a DownloadHandlerAudioClip.
                    DownloadHandlerAudioClip handel = (DownloadHandlerAudioClip)m_ubr.downloadHandler;
                    if (handel != null)
                    {
                        m_AudioClip = handel.audioClip;
                    }
                }
            }
            else
            {
                // Off mobile, .wav loads as WAV, .ogg as Ogg Vorbis, .mp3 as MPEG, and every other
                // extension leaves the format for the decoder to detect.
                AudioType resType = AudioType.UNKNOWN;
                if (path.ToLower().EndsWith(".ogg"))
                {
                    resType = AudioType.OGGVORBIS;
                }
                else if (path.ToLower().EndsWith(".wav"))
                {
                    resType = AudioType.WAV;
                }
                else if (path.ToLower().EndsWith(".mp3"))
                {
                    resType = AudioType.MPEG;
                }
                try
                {
                    m_ubr = BravoRia.GetAudioClip(path, resType);
                }
                catch
                {
                    MyDebug.Log(string.Format("load: {0} error", path), LogType.ERROR);
                    if (audioLoaderFinish != null)
                    {
                        audioLoaderFinish();
                    }

                    yield break;
                }

                yield return m_ubr.SendWebRequest();
                DownloadHandlerAudioClip handel = (DownloadHandlerAudioClip)m_ubr.downloadHandler;
                if (handel != null)
                {
                    m_AudioClip = handel.audioClip;
                }
            }

            // This single call covers every path that did not leave early, including mobile files
            // with an unsupported extension.
            if (audioLoaderFinish != null)
            {
                audioLoaderFinish();
            }
        }

        protected override void GetLoaderData()
        {
            base.GetLoaderData();
            AudioLoaderData audioLoaderData = resLoaderData as AudioLoaderData;
            if (audioLoaderData != null)
            {
                audioLoaderData.audioClip = m_AudioClip;
                // A null clip sets errorMsg; a loaded clip leaves errorMsg as it was.
                if (m_AudioClip == null)
                {
                    audioLoaderData.errorMsg = "m_AudioClip is null";
                    return;
                }
            }
        }

    }
}
