/*
 * Drives the pages of drawing boards held by VLSurfacePaintMgr: paging, adding pages, each board's
 * background colour, and save and load paths. The background slider is centred at maxValue/2. The
 * side of the centre picks white or green, and the whole steps from the centre pick an alpha of 0,
 * 0.5, 0.8 or 1. Each page's slider value is kept by page index and restored by ReloadPage when
 * the page changes. When the cache-board toggle is on, adding a page reads the slider back from
 * the board's colour instead of pushing a colour to it.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using CYBEVIO.VREditor.Paint;
using VLPaint.PelmeNo;

namespace Shell.Scripts
{
    public class DlgPanelBrushControl : MonoBehaviour
    {
        private int _pageNum = 1;
        [SerializeField]
        private Slider _bgColorSlider;
        private int _curPageIndex = 0;
        /// <summary>
        /// Maps a page index to that page's last slider value.
        /// </summary>
        private Dictionary<int, float> _pageBgColorDic = new Dictionary<int, float>();
        /// <summary>
        /// Colour for the lower half of the slider, and the colour the read-back branch compares
        /// against.
        /// </summary>
        private Color _blackColor = Color.green;
        private Color _whiteColor = Color.white;
        [SerializeField]
        private Button _prePageBtn;
        [SerializeField]
        private Button _nextPageBtn;
        [SerializeField]
        private Button _addPageBtn;

        [SerializeField]
        private const int _midAlphaLevel = 0;
        [SerializeField]
        private const int _firstAlphaLevel = 5;
        [SerializeField]
        private const int _secondAlphaLevel = 8;
        [SerializeField]
        private const int _thirdAlphaLevel = 10;

        [SerializeField]
        private InputField _savePathIpf;
        [SerializeField]
        private InputField _loadPathIpf;
        [SerializeField]
        private Toggle _createBoardStateTog;
        /// <summary>
        /// Set from the toggle by SetCreateState; it is passed to CreateDrawingBoard and enables
        /// the read-back branch in OnAlphaSliderChanged.
        /// </summary>
        private bool _isCreateCacheBoard = false;

        public void Start()
        {
            ReloadPage();
        }

        private void ReloadPage(bool iscreate2Load = false)
        {
            GameObject board = IVLSingleton<VLSurfacePaintMgr>.Instance.GetDrawingBoard(_curPageIndex);
            if (null == board || null == _bgColorSlider)
            {
                return;
            }
            if (_pageBgColorDic.ContainsKey(_curPageIndex))
            {
                // Pages with no stored value keep whatever value the slider currently shows.
                _bgColorSlider.value = _pageBgColorDic[_curPageIndex];
            }
            OnAlphaSliderChanged(iscreate2Load);

            if (null == _prePageBtn || null == _nextPageBtn)
            {
                return;
            }

            // With _pageNum 3, Prev is disabled at index 0 and Next at index 2; the page-change
            // methods depend on this and check no bounds themselves.
            _prePageBtn.interactable = (0 == _curPageIndex)?false:true;
            _nextPageBtn.interactable = (_pageNum - 1 == _curPageIndex) ? false : true;

        }

        public void OnAlphaSliderChanged(bool iscreate2Load = false)
        {
            GameObject board = IVLSingleton<VLSurfacePaintMgr>.Instance.GetDrawingBoard(_curPageIndex);
            if (null == board || null == _bgColorSlider)
            {
                return;
            }

            // Runs only when the page was reached through AddSurfacePaintPage and cache boards are
            // on.
            if (_isCreateCacheBoard && iscreate2Load)
            {
                iscreate2Load = false;

                Color color = IVLSingleton<VLSurfacePaintMgr>.Instance.GetCurrentBoardColor();

                int level = 0;
                // The alpha is scaled by 10 and truncated, so 0.5 gives 5 and level 1; alphas
                // outside the four known steps fall back to level 0.
                int alpha = (int)(color.a * 10);
                switch (alpha)
                {
                    case 0:
                        level = 0;
                        break;
                    case 5:
                        level = 1;
                        break;
                    case 8:
                        level = 2;
                        break;
                    case 10:
                        level = 3;
                        break;
                    default:
                        level = 0;
                        break;
                }

                color.a = 1.0f;
                // This inverts the mapping below: with maxValue 6, green at level 2 gives 3 - 2 =
                // 1 and white gives 3 + 2 = 5. The comparison is exact after alpha is forced to 1.
                float targetValue = color.Equals(Color.green) ? (_bgColorSlider.maxValue / 2 - level) : (_bgColorSlider.maxValue / 2 + level);
                _bgColorSlider.value = targetValue;
                _pageBgColorDic[_curPageIndex] = _bgColorSlider.value;

                return;
            }

            // A value at or above the centre picks white and below it picks green; with maxValue 6
            // and value 1 the colour is green, level |1 - 3| = 2, alpha 0.8.
            Color c =(_bgColorSlider.value >= _bgColorSlider.maxValue / 2) ? _whiteColor : _blackColor;

            // The cast truncates, so 2.7 steps from the centre gives level 2; levels above 3 give
            // alpha 0.
            int alphalevel = (int)Mathf.Abs(_bgColorSlider.value - _bgColorSlider.maxValue / 2);
            float targetAlpha = 0;
            switch (alphalevel)
            {
                case 0:
                    targetAlpha = 0.0f;
                    break;
                case 1:
                    targetAlpha = 0.5f;
                    break;
                case 2:
                    targetAlpha = 0.8f;
                    break;
                case 3:
                    targetAlpha = 1.0f;
                    break;
                default:
                    targetAlpha = 0.0f;
                    break;
            }
            c.a = targetAlpha;
            _pageBgColorDic[_curPageIndex] = _bgColorSlider.value;
            IVLSingleton<VLSurfacePaintMgr>.Instance.SetCurrentBoardColor(c);
        }

        public void AddSurfacePaintPage()
        {
            // The new board is placed right after the current one; both counters are rolled back
            // if CreateDrawingBoard fails.
            _curPageIndex++;
            _pageNum++;
            if (!IVLSingleton<VLSurfacePaintMgr>.Instance.CreateDrawingBoard(_curPageIndex, _isCreateCacheBoard))
            {
                _curPageIndex--;
                _pageNum--;
                return;
            }

            IVLSingleton<VLSurfacePaintMgr>.Instance.StartPaint();

            if (!_pageBgColorDic.ContainsKey(_curPageIndex))
            {
                _pageBgColorDic[_curPageIndex] = _bgColorSlider.value;
            }
            else
            {
                // Inserting in the middle shifts stored values up by one. With entries 0 to 2 and
                // a new index of 1, value 2 moves to 3 and value 1 to 2, then index 1 takes the
                // current slider value.
                for (int i = _pageBgColorDic.Count - 1; i >= _curPageIndex; i--)
                {
                    _pageBgColorDic[i + 1] = _pageBgColorDic[i];
                }
                _pageBgColorDic[_curPageIndex] = _bgColorSlider.value;
            }
            // Passing true lets a cache board set the slider from the board's colour.
            ReloadPage(true);
            MessageHelper.BroadcastMsg("MSG_CHANGE_SURFACEPAINTPAGE");
        }

        public void PreSurfacePaintPage()
        {
            _curPageIndex--;
            IVLSingleton<VLSurfacePaintMgr>.Instance.ChangeDrawingBoard(_curPageIndex);
            ReloadPage();
            MessageHelper.BroadcastMsg("MSG_CHANGE_SURFACEPAINTPAGE");
        }

        public void NextSurfacePaintPage()
        {
            _curPageIndex++;
            IVLSingleton<VLSurfacePaintMgr>.Instance.ChangeDrawingBoard(_curPageIndex);
            ReloadPage();
            MessageHelper.BroadcastMsg("MSG_CHANGE_SURFACEPAINTPAGE");
        }

        public void SaveBoard()
        {
            IVLSingleton<VLSurfacePaintMgr>.Instance.Save(_savePathIpf.text);
        }

        public void LoadBoard()
        {
            IVLSingleton<VLSurfacePaintMgr>.Instance.Load(_loadPathIpf.text);
        }

        public void SetDefaultBoardPath()
        {
            // The same default folder is put into both the save and load fields.
            string path = Application.streamingAssetsPath + "/default";
            _savePathIpf.text = path;
            _loadPathIpf.text = path;
        }

        public void SetCreateState()
        {
            _isCreateCacheBoard = _createBoardStateTog.isOn;
        }

    }

}
