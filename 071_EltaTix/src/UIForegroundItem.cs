/*
 * Shows one foreground decoration as a list entry: a title with search highlight, tag icons, a
 * download progress label, an animated cover and a used marker. SetData fills the entry and asks
 * ForegroundDataManager for the cover. The answer arrives through the OnCoverListLoadCompleted
 * event, which the item listens to only while enabled and filters by decoration id. FixedUpdate
 * then cycles the cover textures and spins the loading icon. The preview button hands the
 * decoration to ForegroundPreviewManager, and the more-apply button opens a dialog placed beside
 * the apply button.
 */
using System;
using System.Linq;
using GalroRo;
using SylaTec;
using PriviZo.Statistic;
using Autofac;
using System.Collections.Generic;
using PriviZo.NetMonitor;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityEngine.Video;
using GarreLor;
using ForegroundComponent;

namespace EltaTix
{
    public class UIForegroundItem:UIBehaviour
    {

        /// <summary>
        /// Index of the cover texture on display; it advances once per fixed step.
        /// </summary>
        private int _coverIndex = 0;//视频播放器计数
        
        private Button _btnApplyCurrentPage;//应用当前页按钮
        
        private Button _btnMoreApply;//应用更多页按钮

        private Button _btnPreview;
        
        private GameObject _iconRecommended;//推荐图标

        private GameObject _iconHot;//热卖图标
        
        private GameObject _iconNew;//最新图标
        
        private GameObject _iconUsed;//当前已应用的图标
        
        private GameObject _noThum;//无封面图
        
        private GameObject _loading;//加载icon
        
        private RawImage _imageThumbnail;
        
        private ForegroundDecoration _foreground;

        private string _coverPath;
       
        private Text _title;
        
        private Text _progress;
        
        private Text _time;
        
        private  bool _downloading;

        public event Action<ForegroundDecoration> OnDownloadAction;

        //_pointIn 从开就处于鼠标悬浮在item上
        private bool _pointIn;

        private string _tmpVideoPath;
        
        /// <summary>
        /// Cover frames from ForegroundDataManager. Null means there is no cover, which shows the
        /// no-thumbnail image.
        /// </summary>
        private List<Texture2D> _texs;
        
        public Button BtnApplyCurrentPage
        {
            get { return _btnApplyCurrentPage; }
            set { _btnApplyCurrentPage = value; }
        }

        public Button BtnPreview
        {
            get { return _btnPreview; }
            set { _btnPreview = value; }
        }

        public ForegroundDecoration Foreground
        {
            get { return _foreground; }
            set { _foreground = value; }
        }
        
        /// <summary>
        /// Child objects are looked up by fixed paths, so the prefab must contain all of them; a
        /// Find that returns null makes the .gameObject calls throw.
        /// </summary>
        protected void Awake()
        {
            _btnApplyCurrentPage = TransformHelper.FindComponent<Button>(transform, "BtnApply");
            _btnMoreApply = TransformHelper.FindComponent<Button>(transform, "BtnMoreApply");
            _btnPreview = TransformHelper.FindComponent<Button>(transform, "BtnPreview");
            _btnPreview.onClick.AddListener(EnterForegroundPreview);
            _iconRecommended = transform.Find("TagPanel/Recommended").gameObject;
            _iconHot = transform.Find("TagPanel/Hot").gameObject;
            _iconNew = transform.Find("TagPanel/New").gameObject;
            _iconUsed = transform.Find("Used").gameObject;
            // The used marker starts hidden until SetCurrUsed finds a matching id.
            _iconUsed.SetActive(false);
            _loading = transform.Find("Loading").gameObject;
            _noThum = transform.Find("NoThum").gameObject;
            _imageThumbnail = TransformHelper.FindComponent<RawImage>(transform, "Thumbnail");
            _title = TransformHelper.FindComponent<Text>(transform, "NameBar/TextName");
            _progress = TransformHelper.FindComponent<Text>(transform, "ProgressBar/TextProgress");
            _time=TransformHelper.FindComponent<Text>(transform, "NameBar/TextTime");
            _btnMoreApply.onClick.AddListener(OnBtnMoreApply);
        }

        /// <summary>
        /// Counts fixed steps between turns of the loading icon.
        /// </summary>
        private int rot = 0; // 加载icon转动

        private void FixedUpdate()
        {
            PlayTextures();
            if (_loading != null)
            {
                rot++;
                // Every fifth fixed step turns the icon by 45 degrees, so a full turn takes 8
                // turns, or 40 fixed steps.
                if (rot == 5)
                {
                    _loading.transform.eulerAngles -= Vector3.forward * 45;
                    rot = 0;
                }
            }
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            // Subscribed while enabled and removed again in OnDisable, so hidden items ignore
            // cover results.
            DependencyInjection.Container.Resolve<ForegroundDataManager>().OnCoverListLoadCompleted += OnCoverListLoadCompleted;
        }

        protected override void OnDisable()
        {
            base.OnDisable();
            DependencyInjection.Container.Resolve<ForegroundDataManager>().OnCoverListLoadCompleted -= OnCoverListLoadCompleted;
        }

        /// <summary>
        /// 进入前景预览模式
        /// </summary>
        private void EnterForegroundPreview()
        {
            // Without network, the decoration's resource must already be in the local cache.
            // Preview starts only when the asset lookup reports no error; otherwise a no-network
            // toast appears.
            if (!NetMonitorSingleton.Instance.HasNetwork)
            {
                ResFactory.Instance.GetAssetFile(_foreground.Data.resourceId, (DownloadData info) =>
                {
                    if (string.IsNullOrEmpty(info.Error))
                    {
                        DependencyInjection.Container.Resolve<ForegroundPreviewManager>().OnEnterPreviewState(_foreground);
                    }
                    else
                    {
                        //cache fail
                        DlgToast.ShowToast(MultiLanguageDef.Foreground_No_Network);
                    }
                });                
            }
            else
            {
                DependencyInjection.Container.Resolve<ForegroundPreviewManager>()
                    .OnEnterPreviewState(_foreground);
            }

            // The statistic event is sent at once in both branches, before the offline lookup
            // answers and whether or not preview starts.
            StatisticManager.Instance.StatisticEventMap(StatisticEventImpl.Instance.GetEventId(StatisticEventType.DlgForeground_PreviewForegound),new Dictionary<string, string>(){{"BackId",_foreground.Data.resourceId}});

        }

        private void OnBtnMoreApply()
        {
            DlgMoreApplyForeground dlg = UIManager.Instance.Open<DlgMoreApplyForeground>();
            // The dialog is placed by the rect of the apply-current-page button, not by the
            // more-apply button.
            dlg.SetPosByRect(_btnApplyCurrentPage.GetComponent<RectTransform>());
            dlg.SetData(_foreground);
        }

        private void PlayTextures()
        {
            if (_imageThumbnail.gameObject.activeSelf)
            {
                // The index advances even with no frames, but it is wrapped before any use.
                _coverIndex++;

                if (_texs==null||_texs.Count==0)
                {
                    return;
                }
                // Wraps back to the first frame: with 3 frames and the index at 2, the next step
                // gives 3, which wraps to 0.
                if (_coverIndex >= _texs.Count)
                {
                    _coverIndex = 0;
                }

                // A null frame is skipped, and the previous texture stays on screen.
                if (_texs[_coverIndex]!=null)
                {
                    _imageThumbnail.texture = _texs[_coverIndex];
                }
            }
        }
        
        public  void SetData(ForegroundDecoration foreground, string search="")
        {
            // A null decoration leaves the item showing its previous data.
            if(foreground==null)return;
             _foreground = foreground;

            _coverPath = ForegroundManager.GetForegroundPath(foreground.Data.id + "/" + foreground.Data.Cover + ".zip");

            SetIcon();

            SetDownload(foreground.DownloadProgress);

            var newString = foreground.Data.name;
            // Wraps each occurrence of the search text in a color tag, matching case-sensitively.
            // For the name "Blue Sky" and the search "Sky", the title becomes "Blue
            // <color=#F9D771>Sky</color>".
            if (!string.IsNullOrEmpty(search) && newString.Contains(search))
            {
                newString = newString.Replace(search, $"<color=#F9D771>{search}</color>");
            }
            _title.text = newString;
        }

        public void SetCurrUsed(ForegroundDecorationData data)
        {
            // The marker shows only when both sides exist and their ids are equal; null data hides
            // it.
            if (data != null&&_foreground!=null)
            {
                _iconUsed?.SetActive(data.id == _foreground?.Data?.id);
            }
            else
            {
                _iconUsed?.SetActive(false);
            }
        }

        public void SetUsed(string dateTime)
        {
            // A string that fails to parse leaves time at DateTime.MinValue, so the span is huge
            // and the oldest label is shown.
            DateTime.TryParse(dateTime, out var time);
            var span =DateTime.Now-time;
            // Days counts whole days only: 2 days and 20 hours give 2, which falls in the under-3
            // bucket. A time in the future gives a negative count and the first label.
            if (span.Days<1)
            {
                _time.text = MultiLanguageDef.Foreground_Recently_Used_1;
            }
            else if (span.Days<3)
            {
                _time.text = MultiLanguageDef.Foreground_Recently_Used_3;
            }
            else if (span.Days<7)
            {
                _time.text = MultiLanguageDef.Foreground_Recently_Used_7;
            }
            else
            {
                _time.text = MultiLanguageDef.Foreground_Recently_Used_7_Before;
            }
            _time.gameObject.SetActive(true);
        }

        private void SetIcon()
        {
            // Shows the loading look until the cover event arrives.
            _loading?.SetActive(true);
            _noThum?.SetActive(false);
            _imageThumbnail?.gameObject?.SetActive(false);
            
            var foreground = _foreground;
            var coverPath = ForegroundManager.GetForegroundPath(foreground.Data.id + "/" + foreground.Data.Cover + ".png");
            var foregroundDataManager = DependencyInjection.Container.Resolve<ForegroundDataManager>();

            _iconRecommended.SetActive(foreground.Data.Recommended);
            _iconHot.SetActive(foreground.Data.Hot);
            _iconNew.SetActive(foreground.Data.New);
            // The result arrives later through OnCoverListLoadCompleted rather than as a return
            // value.
            foregroundDataManager.GetCover(_foreground.Data);
        }

        private void OnCoverListLoadCompleted(string id, List<Texture2D> texs)
        {
            // The event reaches every subscribed item, so only the item with the matching id takes
            // the frames.
            if (_foreground?.Data?.id == id)
            {
                _texs = texs;
                var b = texs != null;
                _loading?.SetActive(false);
                _noThum?.SetActive(!b);
                _imageThumbnail?.gameObject?.SetActive(b);
            }
        }
        
        void SetDownload(double progress)
        {
            // Progress is a fraction: values from 0 up to, but not including, 1 count as
            // downloading; 1 or more, or a negative value, count as finished.
            _downloading = progress < 1 && progress >= 0;

            if (_downloading)
            {
                // Near-zero progress shows a waiting label; otherwise the fraction is truncated to
                // a whole percent, so 0.456 shows 45%.
                if (Math.Abs(progress) < 0.001)
                    _progress.text = "等待中";
                else
                    _progress.text = string.Format("{0}%", (int) (progress * 100));

            }
            else
            {
                // Hides the parent of the progress text, which is the progress bar object.
                _progress.transform.parent.gameObject.SetActive(false);
            }
        }
    }
}
