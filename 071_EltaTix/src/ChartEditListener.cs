/*
 * Connects a chart object to application-wide events. It subscribes on enable and unsubscribes on
 * disable, passes single-chart selections to the child GraphAndChart and switches dragging on the
 * ChartHandler. Outside Edit state it opens the shared 3D text input; while that input is open,
 * each edit pushes the selected chart's data into an open UIChartEdit dialog at the end of the
 * frame. Leaving Edit state exits chart editing.
 */
using SylaTec;
using PriviZo.DataProvider.BaseData;
using PriviZo.FlyingText3D;
using PriviZo.ThreeDChart;
using System.Collections.Generic;
using UnityEngine;

namespace EltaTix
{
    class ChartEditListener : MonoBehaviour
    {

        /// <summary>
        /// Cached child component; OnSelectedItemsChange looks it up again when the lookup in
        /// OnEnable returned null.
        /// </summary>
        private GraphAndChart _graphAndChart = null;

        #region unity messages    
        /// <summary>
        /// Every subscription here is mirrored in OnDisable; one left out there would keep calling
        /// handlers on a disabled object.
        /// </summary>
        void OnEnable()
        {
            Autofac.ResolutionExtensions.Resolve<ItemSelection>(Autofac.DependencyInjection.Container).onSelectedItemsChanged += OnSelectedItemsChange;
            ChartEvents.Instance.OnSetMouseEventEnabled += OnSetMouseEventEnabled;
            ChartEvents.Instance.OnEditText += OnEditText;
            ChartEvents.Instance.OnDoDeactiveEditText += DeactiveEditText;
            PPTStateManager.Instance.OnStateTransitionChanged += OnStateTransition;

            _graphAndChart = gameObject.GetComponentInChildren<GraphAndChart>();
        }



        void OnDisable()
        {
            Autofac.ResolutionExtensions.Resolve<ItemSelection>(Autofac.DependencyInjection.Container).onSelectedItemsChanged -= OnSelectedItemsChange;
            ChartEvents.Instance.OnSetMouseEventEnabled -= OnSetMouseEventEnabled;
            ChartEvents.Instance.OnEditText -= OnEditText;
            ChartEvents.Instance.OnDoDeactiveEditText -= DeactiveEditText;
            PPTStateManager.Instance.OnStateTransitionChanged -= OnStateTransition;

            _graphAndChart = null;
        }

        void OnSelectedItemsChange(List<BaseInstance> items)
        {
            if (_graphAndChart == null)
            {
                _graphAndChart = gameObject.GetComponentInChildren<GraphAndChart>();
            }
            if (_graphAndChart != null)
            {
                // Any selection other than exactly one item clears the chart selection, while a
                // single item that is not an ItemChart leaves it unchanged.
                if (items == null || items.Count == 0 || items.Count > 1)
                {
                    _graphAndChart.OnSelectItem(null);
                }
                else
                {
                    if (items[0] is ItemChart)
                    {
                        _graphAndChart.OnSelectItem(items[0] as ItemChart);
                    }
                }
            }
        }

        /// <summary>
        /// 设置图表是否能够交互
        /// </summary>
        /// <param name="enabled"></param>
        void OnSetMouseEventEnabled(Transform tran, bool enabled)
        {
            // The event reaches every listener, so only the one whose own transform was named
            // acts; without a ChartHandler nothing happens.
            if (tran != null && tran == transform)
            {
                ChartHandler handler = transform.GetComponent<ChartHandler>();
                if (handler != null)
                {
                    handler.interactableDrag = enabled;
                }
            }
        }

        private void DeactiveEditText()
        {
            if (Text3DInputUtility.Instance.isFocus)
            {
                Text3DInputUtility.Instance.input.DeactivateInputField();
            }
        }

        /// <summary>
        /// Reuses the input when it already has focus on this text. Otherwise it releases focus
        /// held by another text, registers this listener's callbacks and shows the input. Returns
        /// null for a null text or while in Edit state.
        /// </summary>
        private FlyingText3DInput OnEditText(PriviZo.FlyingText3D.ItemText.ItemText itemText)
        {
            if (itemText != null)
            {
                if (PPTStateManager.Instance.CurState != FSMStateEnum.Edit)
                {
                    if (Text3DInputUtility.Instance.isFocus)
                    {
                        if (Text3DInputUtility.Instance.itemText == itemText)
                        {
                            return Text3DInputUtility.Instance.input;
                        }
                        else
                        {
                            Text3DInputUtility.Instance.input.DeactivateInputField();
                        }
                    }
                    // OnInputEnd removes both callbacks, and the early return above keeps them
                    // from being added twice for the same text.
                    Text3DInputUtility.Instance.AddValueChangeListener(OnInputValueChange);
                    Text3DInputUtility.Instance.AddEditEndListener(OnInputEnd);

                    return Text3DInputUtility.Instance.ShowInput<FlyingText3DInput>(itemText);
                }
            }
            return null;
        }

        void OnStateTransition(object sender, SylaTec.StateTransitionEventArgs e)
        {
            // Only the state being left is checked, so any transition out of Edit exits chart
            // editing.
            if (e.PreState == SylaTec.FSMStateEnum.Edit)
            {
                if (_graphAndChart != null)
                {
                    _graphAndChart.ExitEditChart();
                }
            }
        }

        void OnInputValueChange(Transform tran, string text)
        {
            var dlgChart = UIManager.Instance.GetExistDlg<EltaTix.UIChartEdit>();
            if (dlgChart != null)
            {
                var listItem = Autofac.ResolutionExtensions.Resolve<SylaTec.ItemSelection>(Autofac.DependencyInjection.Container).GetSelectedItems();
                // One selected item uses index 0 and several use the last one, which is the same
                // Count - 1 in both cases; with three selected, index 2 is refreshed.
                if (listItem != null && listItem.Count == 1)
                {
                    StartCoroutine(DelayUpdateChartUIData(dlgChart, listItem, 0));
                }
                else if (listItem != null && listItem.Count > 0)
                {
                    //修正 如果是多选状态下只有刷新uichartedit的显示
                    StartCoroutine(DelayUpdateChartUIData(dlgChart, listItem, listItem.Count - 1));
                }
            }
        }

        System.Collections.IEnumerator DelayUpdateChartUIData(UIChartEdit dlgChart, List<BaseInstance> listSelectedItems, int index)
        {
            // Waits until the end of the frame before reading the item; an item that is not an
            // ItemChart reaches SetChartData as null.
            yield return new WaitForEndOfFrame();
            if (dlgChart != null)//UI 可能已关闭
            {
                var itemChart = listSelectedItems[index] as ItemChart;

                if (dlgChart != null)
                {
                    dlgChart.SetChartData(itemChart);
                }
            }
            yield break;
        }

        /// <summary>
        /// Ends the session started in OnEditText by removing both callbacks it registered.
        /// </summary>
        void OnInputEnd()
        {
            Text3DInputUtility.Instance.RemoveValueChangeListener(OnInputValueChange);
            Text3DInputUtility.Instance.RemoveEditEndListener(OnInputEnd);
        }

        #endregion
    }
}
