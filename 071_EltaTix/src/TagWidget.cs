/*
 * Shows a tag hierarchy as stacked rows, one TagRectLayout per level, each built from a prefab.
 * SetData hides every existing row and fills level 0. Picking a tag hides all deeper rows. The
 * tag's subtags then open on the next level, or, for a leaf, its Identifier goes out through
 * onTagSelected. Rows are kept and reused by index, and only ClearAll destroys them. Whenever a
 * row reports a change, the summed height of the active rows is pushed to onHeightChanged.
 */
using System;
using SylaTec;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

using System.Collections.Generic;
using EltaTix.ResourcesCenterData;
using EltaTix.ResourcesCenterData.DataModel;

namespace EltaTix
{
    public class TagWidget : MonoBehaviour
    {
        public List<TagRectLayout> _layouts = new List<TagRectLayout>();
        private GameObject _rectTemplate;
        public Action<float> onHeightChanged;
        public Action<string> onTagSelected;
        public List<ResourceTag> _tags;

        private float _containerWidth = 0;
        private float _totalHeight = 0;

        private void Awake()
        {
            // AddRect instantiates this template for new levels, so Awake must run before the
            // first SetData call that needs a new row.
            _rectTemplate = RCUtil.LoadAsset<GameObject>("ResourceTagRect.prefab");
        }

        public void SetData(List<ResourceTag> tags , float containerWidth)
        {
            // Null or empty input destroys every row, which makes the reported total height zero.
            if (tags == null || tags.Count == 0)
            {
                ClearAll();
                return;
            }
            
            _tags = tags;
            _containerWidth = containerWidth;

            //第一层显示，其它层全部隐藏
            for (int i=0;i < _layouts.Count;i++ )
            {
                // Rows are hidden rather than destroyed so AddRect can reuse them by level index.
                _layouts[i].gameObject.SetActive(false);
            }
            AddRect(0, null, tags);
        }

        public void ClearAll()
        {
            foreach (var rect in _layouts)
            {
                rect.ClearAll();
                GameObject.Destroy(rect.gameObject);
            }
            _layouts.Clear();
            OnRectHeightChanged();
        }

        private void AddRect(int level ,string title, List<ResourceTag> tags)
        {
            TagRectLayout rect = null;
            //如果该层RECT已存在就使用，不存在就创建
            if (_layouts.Count > level)
            {
                rect = _layouts[level];
                rect.ClearAll();
                rect.gameObject.SetActive(true);
            }
            else
            {
                GameObject go = GameObject.Instantiate<GameObject>(_rectTemplate);
                go.transform.SetParent(transform, false);

                rect = go.AddComponent<TagRectLayout>();
                _layouts.Add(rect);
            }

            // The callbacks are assigned again on every call, so a reused row still reports to
            // this widget.
            rect.onHeightChanged = OnRectHeightChanged;
            rect.onTagSelected = OnRectTagSelected;

            rect.SetData(level, title, tags, _containerWidth);
        }

        private void OnRectHeightChanged()
        {
            _totalHeight = 0;
            foreach (var rect in _layouts)
            {
                if (rect.gameObject.activeSelf)
                {
                    // Hidden rows are skipped. Every row is expected to carry a LayoutElement.
                    _totalHeight += rect.GetComponent<LayoutElement>().preferredHeight;
                }
            }
            onHeightChanged?.Invoke(_totalHeight);
        }

        private void OnRectTagSelected(int level, ResourceTag tag)
        {
            //清除子级及后面的子级
            if (_layouts.Count > (level + 1))
            {
                // Walks backwards from the last row down to level + 1. For example, with 4 rows
                // and a pick at level 1, rows 3 and 2 are cleared and hidden.
                for (int i= _layouts.Count - 1; i > level; i--)
                {
                    var rect = _layouts[i];
                    rect.ClearAll();
                    rect._selectedTag = null;
                    rect.gameObject.SetActive(false);
                }
                OnRectHeightChanged();
            }

            if (tag.SubTag != null && tag.SubTag.Count > 0)
            {
                // The pre-increment passes the next level's index, and the picked tag's Title
                // becomes that row's title.
                AddRect(++level, tag.Title ,tag.SubTag);
            }
            else
            {
                onTagSelected?.Invoke(tag.Identifier);
            }
        }
    }
}
