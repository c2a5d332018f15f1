/*
 * A drag control on a pie sector. On press it stores the direction from the sector's position to
 * the mouse's hit point on the sector's plane. While dragging it measures the angle swept from
 * that direction and turns it into a value with valueLength/360. It then snaps the value to
 * increment, clamps it to 0 to 360 degrees and raises onMouseDrag with the old and new angle and
 * value. When a drag goes below zero it first reports zero, then flips isClockwiseIncreasing and
 * _isReverse and reports again. CopyFrom loads the sector's data and must run before a drag.
 */
using UnityEngine;
using UnityEngine.Events;

namespace PriviZo.ThreeDChart
{
    public class PieChartControl : ChartControlBase
    {
        /// <summary>
        /// Reference direction for measuring the swept angle. It is moved to the current mouse
        /// direction whenever the angle changes, so each drag step adds only the new movement.
        /// </summary>
        private Vector3 _mouseDirection;

        /// <summary>
        /// 点击图表触发的事件
        /// </summary>
        public MouseEvent onMouseDrag
        {
            get { return this._onMouseDrag; }
            set { this._onMouseDrag = value; }
        }

        /// <summary>
        /// 点击图表触发的事件
        /// </summary>
        public MouseEvent onMouseDragEnd
        {
            get { return this._onMouseDragEnd; }
            set { this._onMouseDragEnd = value; }
        }

        /// <summary>
        /// 图表配置
        /// </summary>
        public ChartInfo chartInfo { get; set; }

        /// <summary>
        /// 自身对象Tran
        /// </summary>
        public Transform dataColumnTran { get; set; }

        /// <summary>
        /// 行索引
        /// </summary>
        public int rowIndex { get; set; }

        /// <summary>
        /// 列索引
        /// </summary>
        public int columnIndex { get; set; }

        /// <summary>
        /// 饼图角度
        /// </summary>
        public float angle { get; set; }

        /// <summary>
        /// 饼图数值
        /// </summary>
        public float value { get; set; }

        /// <summary>
        /// 饼图外圆半径
        /// </summary>
        public float outerCircleRadius { get; set; }

        /// <summary>
        /// 饼图内圆半径
        /// </summary>
        public float innerCircleRadius { get; set; }

        /// <summary>
        /// 饼图深度
        /// </summary>
        public float depth { get; set; }

        /// <summary>
        /// 顺时针增减
        /// </summary>
        public decimal increment { get; set; }

        /// <summary>
        /// 是否顺时针增加
        /// </summary>
        public bool isClockwiseIncreasing { get; set; }

        /// <summary>
        /// 环饼图取一组数据
        /// </summary>
        public float valueLength { get; private set; }

        /// <summary>
        /// 点击控制柄准备滑动
        /// </summary>
        public override void OnMouseDownControl()
        {
            Ray ray = CameraManager.MainCamera.ScreenPointToRay(Input.mousePosition);
            Vector3 mouseHitPoint;
            // The plane passes through the sector's position with its forward axis as normal. When
            // the ray misses the plane, the previous direction stays.
            if (MathfHelper.CalPlaneLineIntersectPoint(dataColumnTran.forward, dataColumnTran.position, ray.direction, ray.origin, out mouseHitPoint))
            {
                this._mouseDirection = mouseHitPoint - dataColumnTran.position;
            }
            if (SingletonBase<ChartEvents>.Instance.OnMouseDownEvent != null)
            {
                // The flag returned by the mouse-down handler is passed back to the mouse-up
                // handler.
                this._isCanMultiSelect = SingletonBase<ChartEvents>.Instance.OnMouseDownEvent.Invoke(this.transform);
            }
            this._isReverse = false;
            this.ShowCursor();
        }

        /// <summary>
        /// 控制柄拉伸
        /// </summary>
        public override void OnMouseDragControl()
        {
            Ray ray = CameraManager.MainCamera.ScreenPointToRay(Input.mousePosition);
            Vector3 mouseHitPoint;
            if (MathfHelper.CalPlaneLineIntersectPoint(dataColumnTran.forward, dataColumnTran.position, ray.direction, ray.origin, out mouseHitPoint))
            {
                // tempMouseDir is the reference turned 90 degrees about the back axis. Mouse
                // directions within 90 degrees of it count as positive movement.
                Vector3 mouseDir = mouseHitPoint - dataColumnTran.position;
                // 鼠标滑动量
                Vector3 tempMouseDir = Quaternion.AngleAxis(90, dataColumnTran.TransformDirection(Vector3.back)) * this._mouseDirection;
                // 滑动方向的度数
                float mouseDeg = Vector3.Angle(this._mouseDirection, mouseDir);
                // 滑动方向
                bool isPositiveAngle = Vector3.Angle(tempMouseDir, mouseDir) <= 90;

                if (!Mathf.Approximately(mouseDeg, 0))
                {
                    float originAngle = this.angle;
                    // The same movement grows the angle for the clockwise control and shrinks it
                    // for the other.
                    if (isPositiveAngle)
                    {
                        if (this.isClockwiseIncreasing)
                        {
                            originAngle += mouseDeg;
                        }
                        else
                        {
                            originAngle -= mouseDeg;
                        }
                    }
                    else
                    {
                        if (this.isClockwiseIncreasing)
                        {
                            originAngle -= mouseDeg;
                        }
                        else
                        {
                            originAngle += mouseDeg;
                        }
                    }
                    // For example, valueLength 200 and angle 90 give 50.
                    float originValue = (this.valueLength / 360) * originAngle;
                    // Snaps to the increment and scales the angle to match. With increment 0.5 and
                    // value 50.3: 100.6 rounds to 101, giving 50.5, and the angle is multiplied by
                    // 50.5/50.3.
                    if (this.increment != 0.0m && !Mathf.Approximately(originValue, 0))
                    {
                        float preOriginValue = originValue;
                        decimal precessValue = (decimal)originValue / this.increment;
                        int precessCount = Mathf.RoundToInt((float)precessValue);
                        originValue = (float)(precessCount * this.increment);
                        // 根据增量值重新计算角度
                        originAngle *= originValue / preOriginValue;
                    }
                    // 切换顺时针方向
                    bool isChangeClockwise = false;
                    float tempOriginValue = 0;
                    float tempOriginAngle = 0;
                    if (originAngle < 0)
                    {
                        if (originAngle < -360.0f)
                        {
                            // A drop below -360 is treated as a full circle.
                            originAngle = 360.0f;
                            originValue = this.valueLength;
                        }
                        else
                        {
                            //切换方向
                            isChangeClockwise = true;
                            tempOriginValue = originValue;
                            tempOriginAngle = originAngle;
                            // 先执行减环
                            originValue = 0.0f;
                            // The sector is first reported as shrunk to zero before the direction
                            // switches.
                            originAngle = 0.0f;
                        }
                    }
                    else if (originAngle > 360.0f)
                    {
                        // More than a full turn is clamped to the whole circle and total.
                        originAngle = 360.0f;
                        originValue = this.valueLength;
                    }

                    if (isChangeClockwise)
                    {
                        // Reports the shrink to zero with the current direction before switching.
                        this._onMouseDrag.Invoke(this.GetControlInfo(originAngle, originValue));

                        originAngle = -originAngle;
                        // The control now edits in the other direction, and _isReverse tells
                        // SetControlPosition to swap the two objects' positions.
                        this.isClockwiseIncreasing = !this.isClockwiseIncreasing;
                        if (originValue > this.value)
                        {
                            this.OnDragIncrease();
                        }
                        else if (originValue < this.value)
                        {
                            this.OnDragDecrease();
                        }
                        this._isReverse = !this._isReverse;
                        // The reference direction moves only when the angle actually changed, so
                        // small moves that snap back to the same value keep adding up.
                        if (this.angle != originAngle)
                        {
                            this._mouseDirection = mouseDir;
                        }
                        PieChartControlInfo info = this.GetControlInfo(originAngle, originValue);
                        this.value = originValue;
                        this.angle = originAngle;
                        this._onMouseDrag.Invoke(info);
                    }
                    else
                    {
                        // info is built before value and angle are updated, so it carries the
                        // previous state as old values.
                        PieChartControlInfo info = this.GetControlInfo(originAngle, originValue);
                        if (originValue > this.value)
                        {
                            this.OnDragIncrease();
                        }
                        else if (originValue < this.value)
                        {
                            this.OnDragDecrease();
                        }
                        if (this.angle != originAngle)
                        {
                            this._mouseDirection = mouseDir;
                        }
                        // Stores the snapped value computed above.
                        this.value = originValue;
                        this.angle = originAngle;
                        this._onMouseDrag.Invoke(info);
                    }
                }
            }
            this.ShowCursor();
        }

        /// <summary>
        /// Old values come from the current fields and new values from the arguments, so it must be
        /// called before those fields are updated.
        /// </summary>
        private PieChartControlInfo GetControlInfo(float newAngle, float newValue)
        {
            PieChartControlInfo info = new PieChartControlInfo();
            info.chartInfo = this.chartInfo;
            info.controlTran = this.transform;
            info.dataColumnTran = this.dataColumnTran;
            info.rowIndex = this.rowIndex;
            info.columnIndex = this.columnIndex;
            info.oldValue = this.value;
            info.newValue = newValue;
            info.oldAngle = this.angle;
            info.newAngle = newAngle;
            info.outerCircleRadius = this.outerCircleRadius;
            info.innerCircleRadius = this.innerCircleRadius;
            info.depth = this.depth;
            info.isClockwiseIncreasing = this.isClockwiseIncreasing;
            info.isReverse = this._isReverse;
            return info;
        }

        /// <summary>
        /// 鼠标抬起时恢复原样
        /// </summary>
        public override void OnMouseUpControl()
        {
            // Drag end reports the current state, which PieChartBase uses to record the change and
            // re-place both controls.
            this._onMouseDragEnd.Invoke(this.GetControlInfo(this.angle, this.value));
            if (SingletonBase<ChartEvents>.Instance.OnMouseUpEvent != null)
            {
                SingletonBase<ChartEvents>.Instance.OnMouseUpEvent.Invoke(this._isCanMultiSelect);
            }
            this.ClearArrowHighlight();
            this.StartCoroutine(this.HideCursor());
        }

        /// <summary>
        /// 拖动控制器
        /// </summary>
        public override void CopyFrom(DataColumn dataColumn)
        {
            // Loads the sector's data, which must come from a DataColumn with chartInfo set, since
            // increment reads its vertical axis.
            this.chartInfo = dataColumn.chartInfo;
            this.dataColumnTran = dataColumn.transform;
            this.rowIndex = dataColumn.rowIndex;
            this.columnIndex = dataColumn.columnIndex;
            this.angle = dataColumn.angle;
            this.value = dataColumn.value;
            this.valueLength = dataColumn.valueLength;
            this.outerCircleRadius = dataColumn.outerCircleRadius;
            this.innerCircleRadius = dataColumn.innerCircleRadius;
            this.depth = dataColumn.depth;
            // The snap step is 1% of the vertical axis main unit: a MainUnit of 10 gives 0.1.
            this.increment = (decimal)dataColumn.chartInfo.chartVerticalAxisData.MainUnit * 0.01m;
        }

        /// <summary>
        /// 环饼图滑动递增事件
        /// </summary>
        public override void OnDragIncrease()
        {
            // The highlighted arrow depends on the edit direction, so a growing value shows the up
            // arrow on the clockwise control and the down arrow on the other.
            if (this.isClockwiseIncreasing)
            {
                this.HighlightUpArrow();
            }
            else
            {
                this.HighlightDownArrow();
            }
        }

        /// <summary>
        /// 环饼图滑动递减事件
        /// </summary>
        public override void OnDragDecrease()
        {
            if (this.isClockwiseIncreasing)
            {
                this.HighlightDownArrow();
            }
            else
            {
                this.HighlightUpArrow();
            }
        }

        private MouseEvent _onMouseDrag = new MouseEvent();
        private MouseEvent _onMouseDragEnd = new MouseEvent();
        private bool _isCanMultiSelect = false;
        private bool _isReverse = false;

        /// <summary>
        /// A concrete UnityEvent subclass carrying drag data to the listeners added in
        /// PieChartBase.
        /// </summary>
        public class MouseEvent : UnityEvent<PieChartControlInfo>
        { }
    }
}
