/*
 * Singleton of public delegate fields through which the chart code raises cursor, mouse, menu,
 * focus, edit and record events. Handlers are assigned from outside. An unassigned field is null,
 * so callers check before invoking, as ChartBase does with OnRecord.
 */
using System.Collections.Generic;
using PriviZo.FlyingText3D.ItemText;
using PriviZo.FlyingText3D;
using UnityEngine;
using UnityEngine.Events;

namespace PriviZo.ThreeDChart
{
    public class ChartEvents : SingletonBase<ChartEvents>
    {
        public UnityAction<Texture2D> OnShowCursor;
        public UnityAction OnHideCursor;

        /// <summary>
        /// Unlike the UnityAction fields, this handler returns a bool to the code that raises it.
        /// When several handlers are combined, only the last one's result comes back.
        /// </summary>
        public delegate bool OnMouseDown(Transform trans);
        public OnMouseDown OnMouseDownEvent;
        public UnityAction OnMouseDragEvent;
        public UnityAction<bool> OnMouseUpEvent;
        public UnityAction OnDragIncreaseEvent;
        public UnityAction OnDragDecreaseEvent;

        /// <summary>
        /// 右键菜单时事件
        /// </summary>
        public UnityAction<ChartType, int, int> OnDataColumnRightMenu;
        /// <summary>
        /// 显示开始菜单
        /// </summary>
        public UnityAction OnShowStartMenuBar;

        /// <summary>
        /// 选中图表;
        /// </summary>
        public UnityAction OnPushFocusChartDataColumn;
        /// <summary>
        /// 当触发到文字时;
        /// </summary>
        public UnityAction OnPushFocusText3D;
        /// <summary>
        /// 退出菜单
        /// </summary>
        public UnityAction OnPopFocusChartDataColumn;

        /// <summary>
        /// 刷新界面数据
        /// </summary>
        public UnityAction OnUpdateUIData;

        /// <summary>
        /// 设置图表数据
        /// </summary>
        public UnityAction<ItemChart> SetChartData;

        /// <summary>
        /// 当情景中通过编辑器修改表格内容
        /// true 增加
        /// </summary>
        public UnityAction<IChartTableCell,bool> SetChartCell;

        /// <summary>
        /// 记录数据
        /// </summary>
        public UnityAction<ChartInfo, ChartInfo> OnRecord;

        /// <summary>
        /// 得到文字对象开始编辑
        /// </summary>
        public UnityAction<Transform> OnParseTo;

        /// <summary>
        /// 设置图表项是否可以触发事件（有时候需要弹出的UI不需要触发事件）
        /// </summary>
        public UnityAction<Transform,bool> OnSetMouseEventEnabled;

        /// <summary>
        /// Returns the FlyingText3DInput used to edit the given ItemText. As with OnMouseDownEvent,
        /// a combined delegate yields only the last handler's result.
        /// </summary>
        public delegate FlyingText3DInput OnEditTextAction(ItemText itemText);
        public OnEditTextAction OnEditText;

        /// <summary>
        /// 进入场景刷新图表语言类型，分好初始化操作，
        /// 这里主要是在图表任务类型下的栏目需要转换语言类型
        /// </summary>
        public UnityAction<List<ChartTemplate>> ConvertChartLanguageID;

        public UnityAction OnDoDeactiveEditText;
    }
}
