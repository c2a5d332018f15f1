/*
 * Base loader: reads a file's raw bytes in a coroutine and passes them to the caller's delegate in
 * a ResLoaderData. LoadResource stores the path and delegate with SetDelegate. AsycByteLoader then
 * fetches the bytes and calls ResLoaderFinish, which runs ExecuteDelegate. ExecuteDelegate calls
 * GetLoaderData to copy the result into resLoaderData, then invokes the delegate. Subclasses
 * replace the data object in their constructors and override GetLoaderData, ResLoaderFinish or
 * LoadResource to produce their own asset type.
 */
using UnityEngine;
using System.Collections;
using System;
using UnityEngine.Networking;

namespace GarreLor
{
    internal class ResLoader : IResLoader
    {
        /// <summary>
        /// This object is created only in the constructor and handed to the delegate. A loader run
        /// twice reuses it, so a later load overwrites what an earlier callback received.
        /// </summary>
        protected ResLoaderData resLoaderData = null;
        protected DelegateLoadFinished delegateLoadFinished;

        protected byte[] m_data;

        protected UnityWebRequest m_ubr = null;

        private WWW www = null;

        public ResLoader()
        {
            resLoaderData = new ResLoaderData();
        }

        /// <summary>
        /// WWW progress takes precedence over the web request's progress; with neither started,
        /// this reports 0.
        /// </summary>
        public virtual float GetLoaderProgress()
        {
            if (www != null)
            {
                return www.progress;
            }

            if (m_ubr != null)
            {
                return m_ubr.downloadProgress;
            }

            return 0f;
        }

        public virtual LoaderResType GetResType()
        {
            return LoaderResType.None;
        }

        protected void SetDelegate(string filePath, DelegateLoadFinished dgLoadFinished)
        {
            delegateLoadFinished = dgLoadFinished;
            if (resLoaderData != null)
            {
                resLoaderData.filePath = filePath;
            }
        }

        public virtual void LoadResource(string path, DelegateLoadFinished dgLoadFinished)
        {
            SetDelegate(path, dgLoadFinished);
            CoroutineMgr.StartCoroutine(AsycByteLoader(path, ResLoaderFinish));
        }

        protected IEnumerator AsycByteLoader(string path, System.Action byteLoderFinish)
        {
            // On Android and iOS the bytes come from WWW with a file URL. Elsewhere they come from
            // the UnityWebRequest returned by BravoRia.Get.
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

                // Each branch below calls byteLoderFinish exactly once, including when creating
                // the request throws, so the delegate always fires.
                try
                {
                    www = new WWW(path);
                }
                catch
                {
                    MyDebug.Log(string.Format("load: {0} error", path), LogType.ERROR);
                    if (byteLoderFinish != null)
                    {
                        byteLoderFinish();
                    }
                    yield break;
                }

                yield return www;
                m_data = www.bytes;
                if (byteLoderFinish != null)
                {
                    byteLoderFinish();
                }
            }
            else
            {
                try
                {
                    m_ubr = BravoRia.Get(path);
                }
                catch
                {
                    MyDebug.Log(string.Format("load: {0} error", path), LogType.ERROR);
                    if (byteLoderFinish != null)
                    {
                        byteLoderFinish();
                    }

                    yield break;
                }
                yield return m_ubr.SendWebRequest();
                // On a network or HTTP error, the data is cleared and the request's error text is
                // stored before finishing.
                if (m_ubr.isNetworkError || m_ubr.isHttpError)
                {
                    MyDebug.Log(string.Format("load: {0} error {1}", path, m_ubr.error), LogType.ERROR);
                    m_data = null;
                    if (resLoaderData != null)
                    {
                        resLoaderData.errorMsg = m_ubr.error;
                    }
                    if (byteLoderFinish != null)
                    {
                        byteLoderFinish();
                    }

                    yield break;
                }
                // The cast requires the request to use a DownloadHandlerBuffer.
                DownloadHandlerBuffer handel = (DownloadHandlerBuffer)m_ubr.downloadHandler;
                m_data = handel.data;
                if (byteLoderFinish != null)
                {
                    byteLoderFinish();
                }

            }
        }

        protected virtual void GetLoaderData()
        {
            if (resLoaderData != null)
            {
                resLoaderData.data = m_data;
            }
        }

        protected virtual void ResLoaderFinish()
        {
            ExecuteDelegate();
        }

        protected virtual void ExecuteDelegate()
        {
            // Filling the data first means the delegate sees the latest result even when a
            // subclass's finish path never called GetLoaderData.
            GetLoaderData();
            if (delegateLoadFinished != null)
            {
                delegateLoadFinished(resLoaderData);
            }
        }
    }
}
