/*
 * Popup that shows the registration agreement text. OpenRegistProtocolView instantiates a prefab
 * from Resources and attaches this component. Awake then wires the OK button to destroy the popup
 * and loads the agreement file, named by a localized key, from StreamingAssets. The file is loaded
 * again whenever the language changes.
 */
using Autofac;
using RallaTor.Scripts.Config;
using System.IO;
using System.Collections;
using System;
using UnityEngine;
using UnityEngine.UI;
using static Autofac.ResolutionExtensions;



namespace SelviBex
{
    public class RegistProtocolView : MonoBehaviour
    {
        private Button _closeBtn;

        public static RegistProtocolView OpenRegistProtocolView(string prefabPath)
        {
            GameObject prefab = Resources.Load<GameObject>(prefabPath);
            RegistProtocolView registProtocolView = null;
            // When the prefab is missing, nothing is instantiated and null is returned.
            if(prefab != null) 
            {
                var obj = Instantiate(prefab); 
                registProtocolView = obj.AddComponent<RegistProtocolView>();
            }
            return registProtocolView;
        }


        #region Unity Messages
        private void Awake()
        {
            _closeBtn = transform.Find("OKBtn").GetComponent<Button>();
            // Destroying the popup triggers OnDestroy, which removes the language listener.
            _closeBtn.onClick.AddListener(()=> { Destroy(gameObject); });

            var languageManager = DependencyInjection.Container.Resolve<LanguageManager>();
            languageManager.OnReflashLanguage += ChangeLanguage;
            ChangeLanguage(languageManager.GetLanguageCode());
        }

        private void OnDestroy()
        {
            var languageManager = DependencyInjection.Container.Resolve<LanguageManager>();
            languageManager.OnReflashLanguage -= ChangeLanguage;
        }

        private void ChangeLanguage(string languageCode)
        {
            var languageManager = DependencyInjection.Container.Resolve<LanguageManager>();

            Text closeTxt = _closeBtn.GetComponentInChildren<Text>();
            closeTxt.text = languageManager.GetValueByKey("sure");
            // The file path itself is localized, so each language can point to a different
            // agreement file.
            string path = languageManager.GetValueByKey("regist_protocolContentPath");
            Text content = transform.Find("Scroll View/Viewport/ProtocolContent").GetComponent<Text>();
            LoadProtocol(path, delegate (string text) {
                content.text = text;
            });
        }
        #endregion

        private void LoadProtocol(string path,Action<string> action)
        {
            path = Path.Combine(Application.streamingAssetsPath, path);

            // On Android, StreamingAssets sit inside the compressed package and cannot be read
            // with File, so the file is fetched through WWW in a coroutine. Other platforms read
            // it synchronously.
            if (Application.platform == RuntimePlatform.Android)
            {
                StartCoroutine(Load(path, action));
            }
            else
            {
                if (File.Exists(path))
                {
                    string json = File.ReadAllText(path);
                    action(json);
                }
                else
                {
                    Debug.LogError("FileNotExist:" + path);
                    // A missing file still calls back, with null, which empties the content label.
                    action(null);
                }
               
            }
        }

        private IEnumerator Load(string path, Action<string> action)
        {
            WWW www = new WWW(path);
            // Yielding the WWW object resumes the coroutine once the download finishes; an empty
            // error string means it succeeded.
            yield return www;

            if(string.IsNullOrEmpty(www.error))
            {
                action(www.text);
            }
            else
            {
                Debug.LogError("FileNotExist:" + path);
                action(null);
            }
        }
    }
}
