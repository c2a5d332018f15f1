/*
 * Drives the progress and result overlay attached to a list cell while a resource is loaded and
 * inserted. Awake binds the TransformBind fields, shows the Model panel, sets _isInit and
 * subscribes to language changes so the success and failure captions follow the current language.
 * Callers push progress with UpdateProgress and finish with a result method, which shows an icon
 * and clears it one second later; the Mark variants also show a caller-supplied full mask for that
 * second. Hide, UpdateProgress and the result methods return early until Awake has run.
 */
using System;
using PriviZo.Network.ContentManager;
using ND3DPPTCommon.Extension;
using UniRx;
using UnityEngine;
using UnityEngine.UI;
using MultiLanguage;
using SylaTec;

namespace EltaTix
{
    public class ResourceLoadHandler : MonoBehaviour 
    {		
        /// <summary>
        /// These paths are relative to this transform, which Awake passes to AutoSetField.
        /// </summary>
        [TransformBind("Model")]
        private RectTransform _modelTr;
        
        [TransformBind("Progress")]
        private Text _progressText;
        
        [TransformBind("Success")]
        private Image _succIcon;
        
        [TransformBind("Fialed")]
        private Image _fialedIcon;
        
        [TransformBind("Success/Text")]
        private Text _succText;
        
        [TransformBind("Fialed/Text")]
        private Text _fialedText;
        
        public Action<string> onLoadFinish;
        
        private DownloadObjectItem _downloadObjectItem;
        
        private void Awake()
        { 
            this.AutoSetField(this.transform);
            this._modelTr.gameObject.SetActive(true);
            _isInit = true;
            // This subscription to the shared language manager is balanced by the removal in
            // OnDestroy, so a destroyed overlay is not called back.
            MultiLanguageManager.Instance.OnLanguageChanged += Instance_OnLanguageChanged;
            SetLanguage();
        }

        private void OnDestroy()
        {
            MultiLanguageManager.Instance.OnLanguageChanged -= Instance_OnLanguageChanged;
        }
        
        public void SetDownloadObjectItem(DownloadObjectItem item)
        {
            _downloadObjectItem = item;
        }

        
        public void Hide()
        {
            if (!_isInit)
            {
                return;
            }
            this._modelTr.gameObject.SetActive(false);
            this._progressText.gameObject.SetActive(false);
            this._fialedIcon.gameObject.SetActive(false);
            this._succIcon.gameObject.SetActive(false);
        }

        public void HideMark()
        {
            // Unlike Hide, this method has no _isInit check; the null-conditional calls skip
            // fields that are still unbound.
            this._modelTr?.gameObject.SetActive(false);
            this._progressText?.gameObject.SetActive(false);
            this._fialedIcon?.gameObject.SetActive(false);
            this._succIcon?.gameObject.SetActive(false);
        }
        
        public void UpdateProgress(float progress)
        {
            if (!_isInit)
            {
                return;
            }

            _modelTr.gameObject.SetActive(true);
            _progressText.gameObject.SetActive(true);
            // Progress is a fraction: 0.456 becomes 45.6, which Convert.ToInt16 rounds to 46 and
            // shows as 46%.
            _progressText.text = $"{Convert.ToInt16(progress * 100)}%";
        }
        
        public void ShowSuccResult()
        {
            if (!_isInit)
            {
                return;
            }
            _progressText.gameObject.SetActive(false);
            _fialedIcon.gameObject.SetActive(false);
            
            _succIcon.gameObject.SetActive(true);
            // After one second the success icon and the whole Model panel are hidden; the progress
            // text was already turned off above.
            UniRx.Observable.Timer(TimeSpan.FromSeconds(1)).Subscribe(_ =>
            {
                _succIcon.gameObject.SetActive(false);
                _modelTr.gameObject.SetActive(false);
            });
            
        }
        
        private void Instance_OnLanguageChanged(object sender, EventArgs e)
        {
            SetLanguage();
        }
        
        protected virtual void SetLanguage()
        {
            // Unity's implicit bool test skips captions that are missing or destroyed.
            if (_fialedText)
            {
                _fialedText.text = MultiLanguageDef.Ndr_InsertFail;
            }
            if (_succText)
            {
                _succText.text = MultiLanguageDef.Ndr_InsertSuccess;
            }
        }
        
        public void ShowMarkSuccResult(RectTransform fullMark)
        {
            if (!_isInit)
            {
                return;
            }
            // The full mask is shown with the icon and hidden again by the same one-second timer,
            // so it covers the cell for that second.
            fullMark?.gameObject.SetActive(true);
            _progressText?.gameObject.SetActive(false);
            _fialedIcon?.gameObject.SetActive(false);
            
            _succIcon?.gameObject.SetActive(true);
            UniRx.Observable.Timer(TimeSpan.FromSeconds(1)).Subscribe(_ =>
            {
                _succIcon?.gameObject.SetActive(false);
                _modelTr?.gameObject.SetActive(false);
                fullMark?.gameObject.SetActive(false);
            });
        }
        
        public void ShowFialedResult()
        {
            if (!_isInit)
            {
                return;
            }
            
            _progressText?.gameObject.SetActive(false);
            _fialedIcon?.gameObject.SetActive(true);
            _succIcon?.gameObject.SetActive(false);
            
            // A failure clears after the same one-second delay as a success.
            UniRx.Observable.Timer(TimeSpan.FromSeconds(1)).Subscribe(_ =>
            {
                _fialedIcon?.gameObject.SetActive(false);
                _modelTr?.gameObject.SetActive(false);
            });
        }
        
        public void ShowMarkFialedResult(RectTransform fullMark)
        {
            if (!_isInit)
            {
                return;
            }
            
            fullMark?.gameObject.SetActive(true);
            _progressText?.gameObject.SetActive(false);
            _fialedIcon?.gameObject.SetActive(true);
            _succIcon?.gameObject.SetActive(false);
            
            UniRx.Observable.Timer(TimeSpan.FromSeconds(1)).Subscribe(_ =>
            {
                _fialedIcon?.gameObject.SetActive(false);
                _modelTr?.gameObject.SetActive(false);
                fullMark?.gameObject.SetActive(false);
            });
        }
        
        /// <summary>
        /// Set only in Awake; while it is false the bound fields may still be null.
        /// </summary>
        private bool _isInit = false;
    }
}
