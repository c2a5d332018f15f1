/*
 * A vertical spinner of ItemNum text rows centred on _curNum, cycling through the values 0 to
 * Count-1. Awake clones the hidden "Item" template into "Content" at offsets from -(ItemNum/2) up,
 * and bolds the centre row. Clicking an off-centre row, dragging at least one row height, or
 * turning the scroll wheel computes a wrapped neighbour value and raises OnTimeUpdate with
 * DateType. The picker never changes _curNum itself. The owner has to call RefreshDateList to move
 * and redraw it.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace EltaTix
{
    public class TimePicker : UIBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler, IScrollHandler
    {
        /// <summary>
        /// Assigned by the owner and passed back with every OnTimeUpdate.
        /// </summary>
        public DateType DateType { get; set; }

        //总数字个数
        public int Count = 60;

        //显示数字个数(当前数字 + 上下数字个数)
        public int ItemNum = 5;

        private int _curNum = 0; //当前数字

        private float _updateLength; //节点间距离 
        private GameObject _itemObj; //组件弹簧内的子对象
        private Transform _itemParent; //弹簧

        private Vector3 _oldDragPos;

        public event Action<DateType, int> OnTimeUpdate;

        protected override void Awake()
        {
            _itemObj = transform.Find("Item").gameObject;
            _itemObj.SetActive(false);
            // Row height of the template, used as the drag distance for one step.
            _updateLength = _itemObj.GetComponent<RectTransform>().rect.height;
            _itemParent = transform.Find("Content");

            for (int i = 0; i < ItemNum; i++)
            {
                // With ItemNum 5 the offsets are -2, -1, 0, 1, 2, and child i gets offset i-2.
                // RefreshDateList depends on Content holding exactly these rows in this order.
                int offset = -(ItemNum / 2) + i;
                var obj = SpawnItem(offset);
                if (offset == 0)
                {
                    obj.GetComponent<Text>().fontStyle = FontStyle.Bold;
                }
            }
        }

        private GameObject SpawnItem(int offset)
        {
            GameObject obj = null;
            if (_itemObj != null)
            {
                obj = GameObject.Instantiate(_itemObj);
                obj.SetActive(true);
                obj.transform.SetParent(_itemParent, false);
                obj.transform.localScale = new Vector3(1, 1, 1);
                obj.transform.localEulerAngles = Vector3.zero;
                // Each row captures its own offset. A click on the centre row does nothing.
                obj.GetComponent<Button>().onClick.AddListener(() =>
                {
                    if (offset != 0)
                    {
                        UpdateTime(offset);
                    }
                });
            }

            return obj;
        }

        /// <summary>
        /// 开始拖拽
        /// </summary>
        public void OnBeginDrag(PointerEventData eventData)
        {
            _oldDragPos = eventData.position;
        }

        /// <summary>
        /// 正在拖拽
        /// </summary>
        public void OnDrag(PointerEventData eventData)
        {
            // Each row height of vertical movement gives one step, upward being +1. The reference
            // point then moves to the current position, so a long drag produces several steps.
            if (Mathf.Abs(eventData.position.y - _oldDragPos.y) >= _updateLength)
            {
                int offset;
                if (eventData.position.y > _oldDragPos.y)
                {
                    offset = 1;
                }
                else
                {
                    offset = -1;
                }

                _oldDragPos = eventData.position;
                UpdateTime(offset);
            }
        }

        //结束拖拽
        public void OnEndDrag(PointerEventData eventData)
        {
            // OnDrag never moves the content, so this only resets its position.
            _itemParent.localPosition = Vector3.zero;
        }

        public void OnScroll(PointerEventData eventData)
        {
            // Scrolling up (positive y) gives a negative offset. A delta of 1 gives -1. Deltas
            // below 1 truncate to 0, and UpdateTime ignores them.
            UpdateTime(-(int) eventData.scrollDelta.y);
        }

        private void UpdateTime(int offset)
        {
            if (offset != 0)
            {
                int num = CalculateValue(_curNum, offset);
                // -1 marks a target with no valid value, and no event is raised for it.
                if (num >= 0)
                {
                    OnTimeUpdate?.Invoke(DateType, num);
                }
            }
        }

        /// <summary>
        /// 刷新日期列表
        /// </summary>
        public void RefreshDateList(int num)
        {
            _curNum = num;

            for (int i = 0; i < ItemNum; i++)
            {
                int offset = -(ItemNum / 2) + i;
                string str = string.Empty;
                int value = CalculateValue(num, offset);
                // Rows whose value is -1 are left blank.
                if (value >= 0) str = value.ToString();
                _itemParent.GetChild(i).GetComponent<Text>().text = str;
            }
        }

        //预防ItemNum比Count大的情况 返回-1表示不显示
        private int CalculateValue(int value, int offset)
        {
            int retV = -1;
            int tempV = value + offset;

            if (Count >= ItemNum || (tempV >= 0 && tempV < Count))
            {
                if (tempV < 0)
                {
                    if ((-tempV) < Count)
                    {
                        tempV = tempV + Count;
                    }
                }
                else if (tempV >= Count)
                {
                    tempV = tempV - Count;
                }

                if (tempV >= 0 && tempV < Count)
                    retV = tempV;
            }

            return retV;
        }
    }
}
