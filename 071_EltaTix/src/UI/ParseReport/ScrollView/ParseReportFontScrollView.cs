/*
 * Turns a click on this object into a toggle of its child "List", building the list entries the
 * first time it opens from the font list of the enclosing ParseResultFontScrollItemView. Each
 * entry's button calls Choose with its own font name, which writes the caption, hides the list and
 * raises onValueChanged. SetFontName writes the caption from outside without raising anything. A
 * missing "Label", "List" or template child makes the matching step do nothing instead of failing.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace EltaTix.UI.ParseReport.ScrollView
{
    /// <summary>
    /// The parse report's font picker on a row: its caption ("Label") shows the chosen font; a click opens the
    /// list ("List", one copy of "List/Content/Item" a font of the row's font list) and tells onItemListShow;
    /// choosing a font shows it, closes the list and tells onValueChanged.
    /// </summary>
    public class ParseReportFontScrollView : MonoBehaviour, IPointerClickHandler
    {
        public event Action onItemListShow;

        public event Action<string> onValueChanged;

        private Text _caption;
        private Transform _list;
        private bool _filled;

        private void Awake()
        {
            Transform label = transform.Find("Label");
            // Without a Text on "Label" the caption stays null and SetFontName does nothing.
            _caption = label != null ? label.GetComponent<Text>() : null;
            _list = transform.Find("List");
            if (_list != null)
            {
                // Hidden at start, so the first click finds it inactive and opens it.
                _list.gameObject.SetActive(false);
            }
        }

        public void SetFontName(string fontName)
        {
            if (_caption != null)
            {
                _caption.text = fontName;
            }
        }

        public void OnPointerClick(PointerEventData eventData)
        {
            if (_list == null)
            {
                return;
            }
            // The list's own active state is the open flag: a click on a closed list opens it, a
            // click on an open one closes it.
            bool show = !_list.gameObject.activeSelf;
            if (show)
            {
                // Entries are built before the list is shown, so it never appears empty on the
                // first open.
                FillList();
            }
            _list.gameObject.SetActive(show);
            if (show && onItemListShow != null)
            {
                onItemListShow();
            }
        }

        private void FillList()
        {
            Transform template = _list.Find("Content/Item");
            var row = GetComponentInParent<ParseResultFontScrollItemView>();
            // Entries are built at most once; when the template or the row view is missing,
            // _filled stays false and the next open tries again.
            if (_filled || template == null || row == null)
            {
                return;
            }
            // The template itself stays hidden and is only the source of the copies, which are
            // placed beside it under the same parent.
            template.gameObject.SetActive(false);
            foreach (var option in row.GetFontList())
            {
                string fontName = option.text;
                GameObject item = Instantiate(template.gameObject, template.parent);
                item.name = fontName;
                item.SetActive(true);
                Text text = item.GetComponentInChildren<Text>();
                if (text != null)
                {
                    text.text = fontName;
                }
                Button button = item.GetComponent<Button>();
                if (button != null)
                {
                    // fontName is declared inside the loop, so each listener keeps its own entry's
                    // name.
                    button.onClick.AddListener(() => Choose(fontName));
                }
            }
            _filled = true;
        }

        private void Choose(string fontName)
        {
            SetFontName(fontName);
            _list.gameObject.SetActive(false);
            if (onValueChanged != null)
            {
                onValueChanged(fontName);
            }
        }
    }
}
