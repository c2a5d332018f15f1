/*
 * Turns mouse drags on a chart's control handle into new data values. CopyFrom first copies the
 * column's size, value and scale data. OnMouseDownControl then records a start point. Each
 * OnMouseDragControl turns the pointer's movement along the handle's up axis into a height change,
 * maps height to a value, clamps at zero, snaps to the increment and raises onMouseDrag.
 * OnMouseUpControl raises onMouseDragEnd with the final state, clears the arrow highlight and
 * hides the cursor.
 */
using UnityEngine;
using UnityEngine.Events;

namespace PriviZo.ThreeDChart
{
    /// <summary>
    /// This is a snapshot handed to drag listeners. GetControlInfo builds a fresh one for each
    /// event, so a listener can keep it without it changing later.
    /// </summary>
    public class ChartControlInfo
    {
        public ChartInfo chartInfo;
        public Transform controlTran;
        public Transform dataColumnTran;
        public int rowIndex;
        public int columnIndex;    //当前图列索引
        public float oldHeight;    //拖动前，当前图例高度
        public float newHeight;    //拖动后，当前图例高度
        public float width;    //当前图例的宽度
        public float depth;    //当前图例的厚度
        public bool isLeftControl; //是否是上性的左控件，用于折线的上性拖动
        public float dragValue;    //拖动后的实时值
    }


    public class ChartControl : ChartControlBase
    {
        /// <summary>
        /// A concrete subclass is needed because Unity's generic UnityEvent&lt;T&gt; is abstract
        /// and cannot be created directly.
        /// </summary>
        public class MouseEvent : UnityEvent<ChartControlInfo>
        {
        }


        private MouseEvent _onMouseDrag = new MouseEvent();
        public MouseEvent onMouseDrag
        {
            get
            {
                return _onMouseDrag;
            }
            set
            {
                _onMouseDrag = value;
            }
        }

        private MouseEvent _onMouseDragEnd = new MouseEvent();
        public MouseEvent onMouseDragEnd
        {
            get
            {
                return _onMouseDragEnd;
            }
            set
            {
                _onMouseDragEnd = value;
            }
        }

        public ChartInfo chartInfo { get; set; }
        public Transform dataColumnTran { get; set; }
        public int rowIndex { get; set; }
        public int columnIndex { get; set; }    //当前图列索引
        public float width { get; set; }    //当前图例的宽度
        public float height { get; set; }   //当前图例的高度
        public float depth { get; set; }   //当前图例的厚度
        public float value { get; set; }   //当前图列表示的值

        public decimal increment { get; set; }//控件增减箭头时的增减量


        public float valueLength { get; private set; }   //图列表示的数值长度


        public bool isLeftControl { get; set; }//是否是折线图上的左控件




        private bool _isCanMultiSelect = false;

        public override void OnMouseDownControl()
        {
            Ray ray = CameraManager.MainCamera.ScreenPointToRay(Input.mousePosition);

            Vector3 crossP;
            // The start point is updated only when CalPlaneLineIntersectPoint reports a hit for
            // the mouse ray against the handle's plane, whose normal is transform.forward.
            // Otherwise the point from the previous drag stays.
            if (MathfHelper.CalPlaneLineIntersectPoint(transform.forward, transform.position, ray.direction, ray.origin, out crossP))
            {
                _prevDragPoint = MathfHelper.LianZX_JD(transform.position, transform.TransformPoint(Vector3.up), crossP, crossP + transform.TransformDirection(Vector3.right));
            }

            if (SingletonBase<ChartEvents>.Instance.OnMouseDownEvent != null)
            {
                // The handler's result is kept and passed back to OnMouseUpEvent on release.
                _isCanMultiSelect = SingletonBase<ChartEvents>.Instance.OnMouseDownEvent(transform);
            }

            ShowCursor();
        }

        private Vector3 _prevDragPoint = Vector3.zero;

        public override void OnMouseDragControl()
        {
            Ray ray = CameraManager.MainCamera.ScreenPointToRay(Input.mousePosition);

            Vector3 crossP;
            if (MathfHelper.CalPlaneLineIntersectPoint(transform.forward, transform.position, ray.direction, ray.origin, out crossP))
            {

                Vector3 newDragPoint = MathfHelper.LianZX_JD(transform.position, transform.TransformPoint(Vector3.up), crossP, crossP + transform.TransformDirection(Vector3.right));
                Vector3 delta = newDragPoint - _prevDragPoint;
                // InverseTransformDirection ignores scale, so this is the world length of the
                // move, divided by the column's lossyScale.y / localScale.y ratio. Example: a
                // 2-unit move with lossyScale.y 0.5 and localScale.y 1 gives 2 / 0.5 = 4.
                float changeHeight = transform.InverseTransformDirection(delta).magnitude
                    / (dataColumnTran.lossyScale.y / dataColumnTran.localScale.y);
                // The length has no sign, so the direction comes from the handle's up axis, and a
                // downward move is made negative.
                if (Vector3.Dot(delta, transform.TransformDirection(Vector3.up)) < 0)
                {
                    changeHeight = -changeHeight;
                }
                float dragHeight = changeHeight + height;

                float dragValue = 0;
                if(!Mathf.Approximately(chartInfo.DrawAreaHeight, 0))
                {
                    // Height maps to value linearly: with DrawAreaHeight 200 and valueLength 100,
                    // a height of 50 gives 25. When DrawAreaHeight is about zero, the value stays
                    // 0 and the height is not clamped.
                    dragValue = dragHeight / chartInfo.DrawAreaHeight * valueLength;
                    if (dragHeight < 0 && dragValue > 0)
                    {
                        dragValue = -dragValue;
                    }


                    //如果为0，那么不允许再减下去
                    if (dragValue < 0)
                    {
                        dragValue = 0;
                        dragHeight = 0;
                    }
                }

                // The value snaps to the nearest multiple of increment. With MainUnit 10 the step
                // is 0.1, so 3.27 becomes 3.3. Only the value is snapped; the height keeps the raw
                // pointer position.
                if (increment != 0.0m)
                {
                    decimal tempDragValue = (decimal)dragValue / increment;
                    int intDragValue = Mathf.RoundToInt((float)tempDragValue);
                    dragValue = (float)((decimal)intDragValue * increment);
                }


                // The arrow highlight follows the direction of change, and an unchanged value
                // leaves it as it was.
                if (dragValue > value)
                {
                    OnDragIncrease();
                }
                else if (dragValue < value)
                {
                    OnDragDecrease();
                }

                // This info is built before height is overwritten, so oldHeight carries the
                // previous height. Updating _prevDragPoint makes the next delta relative to this
                // step, not to the mouse-down point.
                ChartControlInfo controlInfo = GetControlInfo(dragValue, dragHeight, height);
                _prevDragPoint = newDragPoint;

                height = dragHeight;
                value = dragValue;

                _onMouseDrag.Invoke(controlInfo);
            }

            ShowCursor();
        }


        public override void OnMouseUpControl()
        {
            if (SingletonBase<ChartEvents>.Instance.OnMouseUpEvent != null)
            {
                SingletonBase<ChartEvents>.Instance.OnMouseUpEvent(_isCanMultiSelect);
            }

            // Both oldHeight and newHeight are the current height, because the drag has ended.
            _onMouseDragEnd.Invoke(GetControlInfo(this.value, this.height, this.height));


            ClearArrowHighlight();

            StartCoroutine(HideCursor());
        }
        public override void CopyFrom(DataColumn dataColumn)
        {
            chartInfo = dataColumn.chartInfo;
            dataColumnTran = dataColumn.transform;
            rowIndex = dataColumn.rowIndex;
            columnIndex = dataColumn.columnIndex;
            width = dataColumn.width;
            height = dataColumn.height;
            depth = dataColumn.depth;
            value = dataColumn.value;
            valueLength = dataColumn.valueLength;

            // The drag step is 1% of the vertical axis main unit. isLeftControl is not copied
            // here, so it keeps whatever value its owner set.
            increment = (decimal)dataColumn.chartInfo.chartVerticalAxisData.MainUnit * 0.01m;
        }

        public override void OnDragIncrease()
        {
            HighlightUpArrow();
        }

        public override void OnDragDecrease()
        {
            HighlightDownArrow();
        }

        private ChartControlInfo GetControlInfo(float newValue, float newHeight, float oldHeight)
        {
            ChartControlInfo controlInfo = new ChartControlInfo()
            {
                chartInfo = this.chartInfo,
                controlTran = transform,
                dataColumnTran = this.dataColumnTran,
                rowIndex = this.rowIndex,
                columnIndex = this.columnIndex,
                oldHeight = oldHeight,
                newHeight = newHeight,
                width = this.width,
                depth = this.depth,
                dragValue = newValue,
                isLeftControl = this.isLeftControl
            };
            return controlInfo;
        }
    }
}
