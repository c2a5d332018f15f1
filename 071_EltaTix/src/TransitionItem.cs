/*
 * Shows one transition effect as a thumbnail with a localized name, and raises select, enter and
 * exit events that carry its TransitionData. SetData fills the name and hover tip, loads the
 * thumbnail from StreamingAssets, and looks for a "_dis" variant for the disabled state. LoadIcon
 * caches the last loaded path, so the same image is not loaded twice. Text colour shows three
 * states: grey 139 normal, white on hover or highlight, and dark 71 when not interactable.
 * _isHighlight and _isInteractable decide which of these wins.
 */
using System.IO;
using DG.Tweening;
using ND3DPPTCommon;
using SylaTec;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using System;
using MultiLanguage;

namespace EltaTix
{
    /// <summary>
    /// 特效展示组件
    /// </summary>
    internal sealed class TransitionItem : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
    {
        ////////////////////////////////////////////////////////////////
        //////////////////////////委托事件//////////////////////////////
        ////////////////////////////////////////////////////////////////
        public class TransitionEvent : UnityEngine.Events.UnityEvent<TransitionData> { };
        public TransitionEvent onSelect
        {
            get => _onSelect;
            set => _onSelect = value;
        }
        public TransitionEvent onMouseEnter
        {
            get => _onMouseEnter;
            set => _onMouseEnter = value;
        }
        public TransitionEvent onMouseExit
        {
            get => _onMouseExit;
            set => _onMouseExit = value;
        }

        private TransitionEvent _onSelect = new TransitionEvent();
        private TransitionEvent _onMouseEnter = new TransitionEvent();
        private TransitionEvent _onMouseExit = new TransitionEvent();

        ////////////////////////////////////////////////////////////////
        //////////////////////////私有变量//////////////////////////////
        ////////////////////////////////////////////////////////////////
        private string _tempIconPath = string.Empty;
        /// <summary>
        /// Set only when a "_dis" file exists, so it keeps its earlier value for data that has no
        /// disabled image.
        /// </summary>
        private string _tempDisIconPath = string.Empty;
        private TransitionData _data;
        private RawImage _icon;
        private Text _txtName;
        private Button _btnPreview;
        private Transform _selectTran;
        private Transform _applyTipTran;
        private bool _isHighlight = false;
        private bool _isInteractable = true;
        private Tweener _tween;

        ////////////////////////////////////////////////////////////////
        //////////////////////////公共方法//////////////////////////////
        ////////////////////////////////////////////////////////////////
        public TransitionData Data => _data;

        /// <summary>
        /// The paths are relative to this object. The same "Main/Icon" node gives both the RawImage
        /// and the Button, so clicking the thumbnail opens the preview.
        /// </summary>
        private void Awake()
        {
            var ori = transform;

            _icon = ori.FindDeepChildComponent<RawImage>("Main/Icon");
            _txtName = ori.FindDeepChildComponent<Text>("Text");
            _btnPreview = ori.FindDeepChildComponent<Button>("Main/Icon");
            _btnPreview.onClick.AddListener(OnPreview);
            _selectTran = ori.Find("Main/SelectHov");
            _applyTipTran = ori.Find("Main/ApplyTip");
        }

        /// <summary>
        /// Restores the icon scale and cancels any pending asynchronous icon load, so a late
        /// callback cannot write into a disabled item.
        /// </summary>
        private void OnDisable()
        {
            _icon.transform.localScale = Vector3.one;
            _taskIcon?.Stop();
            _taskIcon = null;
        }

        public void SetData(TransitionData data)
        {
            _data = data;
            _txtName.text = MultiLanguageManager.Instance.GetStringByID(data.ThemeText);
            LoadIcon(Path.Combine(Application.streamingAssetsPath, data.ThumbImagePath));
            SetTempDisIconPath(Path.Combine(Application.streamingAssetsPath, data.ThumbImagePath));
            _txtName.gameObject.GetOrAddComponent<MultiLanguageHelper>().MultiLanguageKey = _data.ThemeText;
            _txtName.gameObject.GetOrAddComponent<MultiLanguageHelper>().SimplifiedChineseContent = MultiLanguageManager.Instance.GetStringByID(data.ThemeText);
            MouseHoverTip.AddMouseHoverTip(gameObject, MultiLanguageManager.Instance.GetStringByID(data.ThemeText), TextAnchor.MiddleLeft, true);
            // Truncates the name with an ellipsis at 94 units; the full name stays available in
            // the hover tip.
            _txtName.SetTextWithEllipsis(94);
        }

        /// <summary>
        /// Builds the disabled-image path by appending "_dis" to the file name. For example,
        /// ".../Fade.png" becomes ".../Fade_dis.png". String.Replace changes every occurrence of
        /// that name in the path.
        /// </summary>
        private void SetTempDisIconPath(string path)
        {
            var filename = Path.GetFileNameWithoutExtension(path);
            var destPath = path.Replace(filename, filename + "_dis");
            if (File.Exists(destPath))
            {
                _tempDisIconPath = destPath;
            }
        }

        private Task _taskIcon = null;
        /// <summary>
        /// Does nothing when the path equals the cached _tempIconPath. On Windows the file is
        /// decoded at once. Other platforms load asynchronously and stop any load still running, so
        /// only the newest request writes the texture. A missing file or a failed load makes the
        /// icon fully transparent and leaves the cache unchanged.
        /// </summary>
        private void LoadIcon(string path)
        {
            if (_tempIconPath != path)
            {
                if (PlatformUtility.IsWindows)
                {
                    //win平台试一下直接加载本地文件是否可行
                    try
                    {
                        if (File.Exists(path))
                        {
                            // The 2x2 size is only a placeholder, because LoadImage resizes the
                            // texture to the decoded image.
                            var texIcon = new Texture2D(2, 2, TextureFormat.RGBA32, false);
                            texIcon.LoadImage(File.ReadAllBytes(path));
                            texIcon.Apply();
                            _icon.texture = texIcon;
                            _tempIconPath = path;
                            _icon.color = Color.white;
                        }
                        else
                        {
                            _icon.color = new Color(1f, 1f, 1f, 0f); 
                        }
                    }
                    catch (Exception e)
                    {
                        LogHelper.LogError(e);
                    }
                }
                else
                {
                    _taskIcon?.Stop();
                    _taskIcon = Task.CreateTask(WWWUtility.LoadTexture(path,
                    (b, d) =>
                    {
                        _taskIcon = null;
                        if (b)
                        {
                            _icon.texture = d;
                            _tempIconPath = path;
                            _icon.color = Color.white;
                        }
                        else
                        {
                            _icon.color = new Color(1f, 1f, 1f, 0f); 
                        }
                    }));
                }
            }
        }
        /// <summary>
        /// Shows the "already applied" tip only on the item whose EffectID equals id. Items that
        /// have no data yet are left alone.
        /// </summary>
        public void SetAlreadyApplyOne(int id)
        {
            if(_data!=null)
                _applyTipTran?.gameObject.SetActive(_data.EffectID == id);
        }
        public void Highhight(bool highlight)
        {
            if (_data != null)
                _selectTran.gameObject.SetActive(highlight);
        }
        ////////////////////////////////////////////////////////////////
        //////////////////////////私有方法//////////////////////////////
        ////////////////////////////////////////////////////////////////

        private void OnPreview()
        {
            onSelect.Invoke(Data);
        }
        // 当鼠标进入 GameObject 区域，调用此方法
        public void OnPointerEnter(PointerEventData eventData)
        {
            // A highlighted item keeps its white text, so hovering changes colour only on items
            // that are not highlighted. Non-interactable items raise no hover events.
            if(_isInteractable)
            {
                if (_txtName != null && !_isHighlight)
                {
                    _txtName.color = new Color32(255, 255, 255, 255);
                }
                onMouseEnter?.Invoke(_data);
            }
        }
        // 当鼠标离开 GameObject 区域，调用此方法
        public void OnPointerExit(PointerEventData eventData)
        {
            if(_isInteractable)
            {
                if (_txtName != null && !_isHighlight)
                {
                    _txtName.color = new Color32(139, 139, 139, 255);
                }
                onMouseExit?.Invoke(_data);
            }

        }

        private void KillTween()
        {
            _tween?.Kill();
            _tween = null;
        }
        /// <summary>
        /// 高亮文字
        /// </summary>
        public void HightText(bool isHight)
        {
            // The flag is stored even while the item is not interactable, so
            // SetBtnIsInteractable(true) can later bring back the white colour.
            _isHighlight = isHight;
            if(  _isInteractable == true)
            {
                if (_data != null && _txtName != null)
                {
                    if (isHight)
                    {
                        _txtName.color = new Color32(255, 255, 255, 255);
                    }
                    else
                    {
                        _txtName.color = new Color32(139, 139, 139, 255);
                    }
                }
            }
        }

        /// <summary>
        /// Disabling switches the icon to the "_dis" variant found in SetData. Enabling clears
        /// _tempIconPath and reloads the normal thumbnail.
        /// </summary>
        public void SetBtnIsInteractable(bool value)
        {
            _isInteractable = value;
            if(_btnPreview != null)
            {
                _btnPreview.interactable = value;
            }
            if(_txtName != null)
            {
                // Picks the normal grey or the disabled dark colour. A highlighted item that
                // becomes interactable then gets white.
                _txtName.color = value? new Color32(139, 139, 139, 255): new Color32(71,71,71,255);
                if(_isHighlight &&  value )
                {
                    _txtName.color = new Color32(255, 255, 255, 255);
                }
            }
            if(!value)
            {
                LoadIcon(_tempDisIconPath);
            }
            else {
                if(_data != null)
                {
                    // Clears the cache because LoadIcon skips a path that matches it; without this
                    // line the normal thumbnail would not reload after the disabled image.
                    _tempIconPath = string.Empty;
                    LoadIcon(Path.Combine(Application.streamingAssetsPath, _data.ThumbImagePath));

                }
            }
        }
    }
}
