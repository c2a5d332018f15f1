/*
 * A component attached to each bar or slice of a chart. It holds the geometry and table position
 * given to it by the chart builders and raises onMouseDown when OnMouseDownColumn is called, along
 * with a flag telling whether the click came soon after the previous one.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UnityEngine.Events;
namespace PriviZo.ThreeDChart
{
    /// <summary>
    /// Data column.
    /// </summary>
    public class DataColumn : MonoBehaviour
    {
        /// <summary>
        /// -1 means "not set". The realRowIndex and realColumnIndex properties then fall back to
        /// rowIndex and columnIndex.
        /// </summary>
        internal int _realRowIndex = -1;
        internal int _realColumnIndex = -1;

        public class MouseEvent : UnityEvent<DataColumn>
        {

        }

        MouseEvent _onMouseDown = new MouseEvent();
        public MouseEvent onMouseDown
        {
            get
            {
                return _onMouseDown;
            }

            set
            {
                _onMouseDown = value;
            }

        }


        public ChartInfo chartInfo { get; set; }
        public int rowIndex { get; set; }
        public int columnIndex { get; set; }
        public float value { get; set; }
        public float valueLength { get; set; }
        public float width { get; set; }
        public float height { get; set; }
        public float depth { get; set; }
        public float angle { get; set; }
        public float outerCircleRadius { get; set; }
        public float innerCircleRadius { get; set; }
        public bool isSingleClick { get; private set; }
        /// <summary>
        /// Returns the explicit real index once one of zero or more has been set, and otherwise
        /// returns the row index as displayed.
        /// </summary>
        internal int realRowIndex
        {
            get
            {
                if (_realRowIndex < 0)
                {
                    return rowIndex;
                }
                return _realRowIndex;
            }
            set { _realRowIndex = value; }
        }
        internal int realColumnIndex
        {
            get
            {
                if (_realColumnIndex < 0)
                {
                    return columnIndex;
                }
                return _realColumnIndex;
            }
            set { _realColumnIndex = value; }
        }



        void Awake()
        {
            gameObject.tag = ChartConfig.ChartDataColumnTag;
        }

        /// <summary>
        /// The field is static, so the click timing is shared by every DataColumn. A click on a
        /// different bar within the window also counts as a quick second click.
        /// </summary>
        static float prevMouseDownTime = 0;

        public void OnMouseDownColumn()
        {
            // Computed before the listeners run, so they can read isSingleClick for this click.
            // For example, two clicks 0.2 s apart make the second one false.
            isSingleClick = Time.realtimeSinceStartup - prevMouseDownTime > 0.35f;
            _onMouseDown.Invoke(this);

            // The time is recorded after the listeners return, so the next click measures from the
            // end of this one's handling.
            prevMouseDownTime = Time.realtimeSinceStartup;
        }



    }
}
