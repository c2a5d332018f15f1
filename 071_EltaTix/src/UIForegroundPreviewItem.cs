/*
 * Shows one foreground decoration in the preview strip as a numbered, animated cover that grows on
 * hover or selection. SetData sets the number and requests the cover, which arrives through the
 * OnCoverListLoadCompleted event, filtered by id, while the item is enabled. Turning the item's
 * toggle on opens a loading dialog and makes ForegroundPreviewManager apply this decoration to the
 * pages. Size changes run as DOTween tweens, and each new tween first completes the running one.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using PriviZo.NetMonitor;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using ForegroundComponent;
using GalroRo;
using SylaTec;
using PriviZo.Statistic;
using Autofac;
using GarreLor;

namespace EltaTix
{
    public class UIForegroundPreviewItem : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
    {
        
        private int _coverIndex = 0;//视频播放器计数

        private ForegroundDecoration _foreground;

        private Toggle _tglApplyPreview;
        
        private Text _textNum;

        private GameObject _item;

        /// <summary>
        /// 加载icon
        /// </summary>
        private GameObject _loading;
        
        /// <summary>
        /// 无封面图
        /// </summary>
        private GameObject _noThum;

        private RawImage _image;
        
        private List<Texture2D> _texs;

        /// <summary>
        /// Base size. The enlarged 159 x 106 is 6% larger in each dimension, and both sizes are
        /// multiplied by ScreenResolutionHelper.ScaleRatio before use.
        /// </summary>
        private Vector2 _oriSize = new Vector2(150, 100);
        
        private Vector2 _largeSize = new Vector2(159, 106);
        
        /// <summary>
        /// Tween length in seconds for hover and unselect resizes.
        /// </summary>
        private float _anmiTime = 0.5f;
        
        private RectTransform _rectTrans;
        
        /// <summary>
        /// The running size tween, kept so a new resize can complete it first and two tweens never
        /// drive the size at once.
        /// </summary>
        private Tweener _currTweener;
        
        public Toggle TglApplyPreview
        {
            get { return _tglApplyPreview; }
            set { _tglApplyPreview = value; }
        }

        public ForegroundDecoration Foreground
        {
            get
            {
                return _foreground;
            }
            set
            {
                _foreground = value;
            }
        }

        private void Awake()
        {
            _rectTrans = transform as RectTransform;
            // Loading, NoThum and RawImage are looked up with null-conditional access, but Item,
            // its Toggle and Image/Text must exist.
            _item = transform.Find("Item").gameObject;
            _loading = _item.transform.Find("Loading")?.gameObject;
            _noThum = _item.transform.Find("NoThum")?.gameObject;
            _image = _item.transform.Find("RawImage")?.GetComponent<RawImage>();
            _textNum=TransformHelper.FindComponent<Text>(_item.transform, "Image/Text");
            _tglApplyPreview = _item.GetComponent<Toggle>();
            _tglApplyPreview.onValueChanged.AddListener(OnTglApplyPreviewChanged);
        }

        protected void OnEnable()
        {
            // Cover results are heard only while the item is enabled.
            DependencyInjection.Container.Resolve<ForegroundDataManager>().OnCoverListLoadCompleted += OnCoverListLoadCompleted;
        }

        protected void OnDisable()
        {
            DependencyInjection.Container.Resolve<ForegroundDataManager>().OnCoverListLoadCompleted -= OnCoverListLoadCompleted;
        }

        private int rot = 0; // 加载icon转动
        
        private void FixedUpdate()
        {
            PlayTextures();
            if (_loading != null)
            {
                rot++;
                // Turns the loading icon by 45 degrees on every fifth fixed step.
                if (rot == 5)
                {
                    _loading.transform.eulerAngles -= Vector3.forward * 45;
                    rot = 0;
                }
            }
        }

        /// <summary>
        /// 更新应用预览
        /// </summary>
        private void OnTglApplyPreviewChanged(bool arg0)
        {
            // Selecting snaps straight to the large size; unselecting animates back to the base
            // size.
            if (arg0)
            {
                DlgLoadingForeground.OpenLoading(MultiLanguageDef.Foreground_Loading);
                var manager=DependencyInjection.Container.Resolve<ForegroundPreviewManager>();
                // Applies this decoration to every page of the current file through the manager.
                manager.SetCurrPreviewForeground(_foreground);
                
                // Completing the hover tween first keeps it from overriding the snapped size.
                _currTweener?.Complete();
                _rectTrans.sizeDelta = _largeSize* ScreenResolutionHelper.ScaleRatio;
            }
            else
            {
                _currTweener?.Complete();
                _currTweener = _rectTrans.DOSizeDelta(_oriSize * ScreenResolutionHelper.ScaleRatio, _anmiTime);
            }
        }

        /// <summary>
        /// 设置预览应用列表中的item
        /// </summary>
        /// <param name="data"></param>
        /// <param name="num"></param>
        public void SetData(ForegroundDecoration data, int num)
        {
            _foreground = data;
            // num is zero-based, so 0 is shown as 1.
            _textNum.text = (num + 1).ToString();
            LoadImage();
        }

        private void LoadImage()
        {
            // Shows the loading icon until the cover event for this id arrives.
            _loading.SetActive(true);
            _noThum.SetActive(false);
            _image.gameObject.SetActive(false);
            var dataManager = DependencyInjection.Container.Resolve<ForegroundDataManager>();
            dataManager.GetCover(_foreground.Data);
        }

        private void OnCoverListLoadCompleted(string id, List<Texture2D> texs)
        {
            if (_foreground?.Data?.id == id)
            {
                _texs = texs;
                // Null frames mean there is no cover, which shows the no-thumbnail image instead.
                var b = texs != null;
                _loading?.SetActive(false);
                _noThum?.SetActive(!b);
                _image?.gameObject?.SetActive(b);
            }
        }
        
        private void PlayTextures()
        {
            // Advances one frame per fixed step and wraps at the end: with 4 frames, index 3 is
            // followed by 0.
            if (_texs != null && _texs.Count > 0)
            {
                _coverIndex++;
                if (_coverIndex >= _texs.Count)
                {
                    _coverIndex = 0;
                }
                _image.texture = _texs[_coverIndex];
            }
        }

        public void SetItemActive(bool active)
        {
            // Hides only the inner Item object, so the outer rect keeps its slot in the layout.
            _item.SetActive(active);
        }
        
        public ForegroundDecoration GetData()
        {
            return _foreground;
        }

        public void OnPointerEnter(PointerEventData eventData)
        {
            _currTweener?.Complete();
            _currTweener=_rectTrans.DOSizeDelta(_largeSize* ScreenResolutionHelper.ScaleRatio, _anmiTime);
        }

        public void OnPointerExit(PointerEventData eventData)
        {
            // A selected item stays large when the pointer leaves.
            if (!_tglApplyPreview.isOn)
            {
                _currTweener?.Complete();
                _currTweener=_rectTrans.DOSizeDelta(_oriSize* ScreenResolutionHelper.ScaleRatio, _anmiTime);
            }
        }
    }
}
