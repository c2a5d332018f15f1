/*
 * Loads a file as text in a coroutine and passes it to the caller's delegate through
 * StringLoaderData. It follows ResLoader's flow but keeps the result in m_Text. On Android and iOS
 * it reads the path as a file URL with WWW; elsewhere it uses the UnityWebRequest from
 * BravoRia.Get. Every outcome calls ResLoaderFinish exactly once. GetLoaderData turns a null or
 * empty text into an error message.
 */
using UnityEngine;
using System;
using System.Collections;


namespace GarreLor
{
    internal class StringLoaderData : ResLoaderData
    {
        public string text;

        public override object Get()
        {
            return text;
        }
    }
    internal class StringLoader : ResLoader
    {
        protected string m_Text;
        /// <summary>
        /// This is separate from the base class's private WWW, so the inherited GetLoaderProgress
        /// reads only m_ubr.
        /// </summary>
        private WWW www = null;
        public override LoaderResType GetResType()
        {
            return LoaderResType.Text;
        }

        public StringLoader()
        {
            resLoaderData = new StringLoaderData();
        }

        protected override void GetLoaderData()
        {
            base.GetLoaderData();
            StringLoaderData temp = resLoaderData as StringLoaderData;
            if (temp != null)
            {
                temp.text = m_Text;
                // An empty file also counts as a failure, because the check is IsNullOrEmpty. A
                // non-empty text clears any earlier error.
                if (string.IsNullOrEmpty(m_Text))
                {
                    temp.errorMsg = "m_Text is null";
                    return;
                }

                temp.errorMsg = "";
            }
        }

        public override void LoadResource(string path, DelegateLoadFinished dgLoadFinished)
        {
            SetDelegate(path, dgLoadFinished);
            CoroutineMgr.StartCoroutine(AyscLoaderString(path, ResLoaderFinish));
        }

        IEnumerator AyscLoaderString(string path, System.Action stringLoaderFinish)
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

                try
                {
                    www = new WWW(path);
                }
                catch
                {
                    MyDebug.Log(string.Format("load: {0} error", path), LogType.ERROR);
                    if (stringLoaderFinish != null)
                    {
                        stringLoaderFinish();
                    }

                    yield break;
                }

                yield return www;
                m_Text = www.text;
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
                    if (stringLoaderFinish != null)
                    {
                        stringLoaderFinish();
                    }

                    yield break;
                }
                yield return m_ubr.SendWebRequest();
                // With no download handler or with a request error the text stays null, which is
                // reported as an error.
                if (m_ubr.downloadHandler != null && string.IsNullOrEmpty(m_ubr.error))
                {
                    m_Text = m_ubr.downloadHandler.text;
                }
                else if (!string.IsNullOrEmpty(m_ubr.error))
                {
                    MyDebug.Log(string.Format("load: {0} error: {1}", path, m_ubr.error), LogType.ERROR);
                }
            }

            if (stringLoaderFinish != null)
            {
                stringLoaderFinish();
            }
        }
    }
}
