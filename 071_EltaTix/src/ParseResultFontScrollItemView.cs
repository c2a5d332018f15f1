/*
 * Renders one font row of the parse report, showing the old font name and a
 * ParseReportFontScrollView for picking a replacement. Awake attaches that picker and records each
 * pick in _newFontName. OnRefresh rebinds the row and seeds the picker, and callers read
 * HasChange, GetCharInfo and the font names. GetFontList builds an option list of font names once
 * and shares it through a static field.
 */
using EltaTix.UI;
using EltaTix.UI.ParseReport.ScrollView;
using PriviZo.FlyingText3D;
using System;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine;
using SylaTec;

namespace EltaTix
{
    class ParseResultFontScrollItemView : CustomScrollItemView
    {
        /// <summary>
        /// Incremented in Awake and decremented in Start; at zero the shared font list is dropped.
        /// </summary>
        private static int count;

        private ParseResultFontItemData _itemData;
        private string _newFontName;
        ParseReportFontScrollView _dropdownFontType;
        private static List<Dropdown.OptionData> _fontList;

        public bool HasChange()
        {
            return _itemData.newFontName != _newFontName;
        }

        public List<CharInfo> GetCharInfo()
        {
            return _itemData.charInfoList;
        }

        public string GetOldFontName()
        {
            return _itemData.oldFontName;
        }

        public string GetNewFontName()
        {
            return _newFontName;
        }

        private void Awake()
        {
            count++;
            // The picker is added once per row view in Awake, so refreshes reuse it and its
            // handlers.
            _dropdownFontType = transform.Find("FontScrollView").gameObject.AddComponent<ParseReportFontScrollView>();
            _dropdownFontType.onItemListShow += () =>
            {
                ParseReportStatistic.ShowFontList();
            };
            _dropdownFontType.onValueChanged += (fontName) =>
            {
                _newFontName = fontName;
            };
        }

        private void Start()
        {
            count--;
            if (count == 0)
            {
                _fontList = null;
            }
        }

        protected override void OnRefresh(IScrollItemData viewData)
        {
            base.OnRefresh(viewData);

            _itemData = viewData as ParseResultFontItemData;
            if (_itemData == null)
                throw new System.ArgumentNullException("itemData");

            // Reset from the data on each refresh so a reused row starts unchanged; HasChange
            // stays false until the picker reports a different name.
            _newFontName = _itemData.newFontName;

            var oldFontName = transform.Find("OldFontName").GetComponent<Text>();
            oldFontName.text = _itemData.oldFontName;

            _dropdownFontType.SetFontName(_newFontName);
        }

        public List<Dropdown.OptionData> GetFontList()
        {
            if (_fontList == null)
            {
                _fontList = new List<Dropdown.OptionData>();
                var dictionary = FlyingText.FontInfo;
                // If FontInfo is null, the empty list is still cached and stays empty until Start
                // clears it.
                if (dictionary != null)
                {
                    foreach (var item in dictionary)
                    {
                        // Only the dictionary keys become options, in the dictionary's enumeration
                        // order.
                        _fontList.Add(new Dropdown.OptionData(item.Key));
                    }
                }
            }

            return _fontList;
        }
    }
}
