/*
 * Extends the UI Dropdown so that its arrow icons flip while the list is open, the chosen item
 * keeps a fixed look, and re-picking the current value can be reported. When the list is shown,
 * CreateBlocker swaps the arrows, saves the current value, and wires hover and value-change
 * handlers into every item toggle. DestroyBlocker puts the down arrow back. The hover handlers and
 * the end-of-frame SetToggle coroutine share _colorBlock, the item color set captured while
 * opening. They apply copies of it with white highlighted and pressed colors. Only left clicks
 * open the list.
 */
using System.Collections;
using ND3DPPTCommon;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityEngine.Events;

namespace EltaTix
{
    public class ArrowDropdown : Dropdown
    {
        /// <summary>
        /// Value at the moment the list opened; OnToggleItemValueChanged compares against it to
        /// detect a pick that leaves the value unchanged.
        /// </summary>
        private int lastValue = 0;
        private UnityEventInt NonValueChangedAction = new UnityEventInt();
        /// <summary>
        /// Color set copied from the item toggles in CreateBlocker; the hover handlers reapply it
        /// or a whitened copy of it.
        /// </summary>
        private ColorBlock _colorBlock;

        /// <summary>
        /// Pending SetToggle run, kept so that a later opening can stop it before starting another.
        /// </summary>
        private Task _task;

        protected override GameObject CreateBlocker(Canvas rootCanvas)
        {
            ShowArrow(true);
            lastValue = value;

            Toggle[] tArr = GetComponentsInChildren<Toggle>();
            for (int i = 0; i < tArr.Length; i++)
            {
                // Every differing block is copied over, so after the loop this holds the colors of
                // the last toggle in the list.
                if (!_colorBlock.Equals(tArr[i].colors))
                {
                    _colorBlock = tArr[i].colors;
                }
                //判断toggle是否被选中
                if (tArr[i].isOn)
                {
                    tArr[i].GetComponentInChildren<Text>().color = new Color32(9, 157, 247, 255);
                    if (_task != null)
                    {
                        _task.Stop();
                    }
                    // Any earlier run is stopped first, so only the currently selected toggle gets
                    // its colors rewritten.
                    _task = Task.CreateTask(SetToggle(tArr[i]), true);
                }

                //鼠标进入item的事件
                PointerEnterEventListener.Get(tArr[i].gameObject).AddListener(OnMouseEnterItem);
                //鼠标离开item的事件
                PointerExitEventListener.Get(tArr[i].gameObject).AddListener(OnMouseExitItem);

                // Removing before adding keeps a single registration per toggle if the same toggle
                // is wired again.
                tArr[i].onValueChanged.RemoveListener(OnToggleItemValueChanged);
                tArr[i].onValueChanged.AddListener(OnToggleItemValueChanged);

            }
            return base.CreateBlocker(rootCanvas);
        }

        public override void OnPointerClick(PointerEventData eventData)
        {
            // Right and middle clicks are dropped, so they never open the list.
            if (eventData.button == PointerEventData.InputButton.Left)
            {
                base.OnPointerClick(eventData);
            }
        }
        
        /// <summary>
        /// 设置toggle，防止点击不跳转到点击样子
        /// </summary>
        /// <param name="tog"></param>
        /// <returns></returns>
        IEnumerator SetToggle(Toggle tog)
        {
            // Waits for the end of the frame before overriding the toggle's colors.
            yield return new WaitForEndOfFrame();

            ColorBlock cb = _colorBlock;
            cb.pressedColor= cb.highlightedColor = Color.white;
            tog.colors = cb;
        }
        protected override void DestroyBlocker(GameObject blocker)
        {
            base.DestroyBlocker(blocker);
            ShowArrow(false);
        }

        /// <summary>
        /// A missing ArrowDown or ArrowUp child is skipped; passing true shows the up arrow and
        /// hides the down one.
        /// </summary>
        void ShowArrow(bool showUpArrow)
        {
            Transform tDown = transform.Find("ArrowDown");
            if (tDown != null)
            {
                tDown.gameObject.SetActive(!showUpArrow);
            }

            Transform tUp = transform.Find("ArrowUp");
            if (tUp != null)
            {
                tUp.gameObject.SetActive(showUpArrow);
            }
        }

        /// <summary>
        /// Acts only when a toggle switches on. For each toggle found on, the action fires if value
        /// still equals lastValue; for example, opening at 2 and clicking item 2 again gives
        /// Invoke(2).
        /// </summary>
        void OnToggleItemValueChanged(bool isOn)
        {
            if (isOn)
            {
                Toggle[] tArr = GetComponentsInChildren<Toggle>();
                if (tArr != null)
                {
                    for (int i = 0; i < tArr.Length; i++)
                    {
                        if (tArr[i].isOn == isOn)
                        {
                            if (lastValue == value)
                            {
                                if (NonValueChangedAction != null)
                                {
                                    NonValueChangedAction.Invoke(value);
                                }
                            }
                        }
                    }
                }
            }
        }

        public override void Select()
        {
            base.Select();
            // 回到正常状态
            DoStateTransition(SelectionState.Normal, true);
        }

        public override void OnPointerExit(PointerEventData eventData)
        {
            base.OnPointerExit(eventData);
            if (interactable)
            {
                // 回到正常状态
                DoStateTransition(Selectable.SelectionState.Normal, true);
            }
            else
            {
                // A non-interactable dropdown returns to the Disabled look instead of Normal.
                DoStateTransition(Selectable.SelectionState.Disabled, true);
            }
            
        }
        void OnMouseEnterItem(PointerEventData data)
        {
            // The Toggle is taken from data.selectedObject; with nothing selected it is null and
            // the overload does nothing.
            OnMouseEnterItem(data, data.selectedObject?.GetComponent<Toggle>());
        }

        void OnMouseExitItem(PointerEventData data)
        {
            OnMouseExitItem(data, data.selectedObject?.GetComponent<Toggle>());
        }
        
        /// <summary>
        /// 鼠标滑过Item的事件
        /// </summary>
        /// <param name="data"></param>
        protected virtual void OnMouseEnterItem(PointerEventData data, Toggle toggle)
        {
            if (toggle != null)
            {
                // Restores the captured colors, so hovering shows the normal highlighted and
                // pressed tints.
                toggle.colors = _colorBlock;
            }
        }

        protected virtual void OnMouseExitItem(PointerEventData data, Toggle toggle)
        {

            if (toggle != null)
            {//显示下拉框里选中的某个选项
                // Same white highlighted and pressed copy that SetToggle applies to the selected
                // item.
                ColorBlock _tempCB = _colorBlock;
                _tempCB.highlightedColor = _tempCB.pressedColor = Color.white;
                toggle.colors = _tempCB;
            }
        }
    }
}
