/*
 * Popup slider that edits a value between minValue and maxValue and shows it as a percentage.
 * OnEnter wires the reduce and add buttons, the slider's value change and pointer-up, subscribes
 * to PPT state transitions and registers as a modal; OnExit undoes the subscription and
 * registration. onValueChange follows every user change, while onValueChangeEnd fires when a
 * button press or a drag ends. The minValue and maxValue setters write to _slider, so they need
 * OnEnter to have run; Set then positions the container and shows the value.
 */
using System;
using SylaTec;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Object = UnityEngine.Object;
namespace EltaTix
{
    [UIResInfo(ResPath = "ThirdPlugins/3DPPTEditor/dlgslider.ab")]
    internal class DlgSlider : DlgBase, IModal
    {
        private RectTransform _containerRT;
        private Slider _slider;
        private Text _txtPercent;
        private ButtonPressTimeClock _btnReduce;
        private ButtonPressTimeClock _btnAdd;

        private float _minValue = 0f;
        private float _maxValue = 1f;
        /// <summary>
        /// Cached maxValue minus minValue, used to turn values into percentages; both setters
        /// recompute it.
        /// </summary>
        private float _valueRange = 1f;

        public float minValue
        {
            get { return _minValue; }
            set
            {
                _minValue = value;
                _slider.minValue = _minValue;
                _valueRange = _maxValue - _minValue;
            }
        }

        public float maxValue
        {
            get
            {
                return _maxValue;
            }
            set
            {
                _maxValue = value;
                _slider.maxValue = _maxValue;
                _valueRange = _maxValue - _minValue;
            }
        }

        public Action<float> onValueChange;

        public Action<float> onValueChangeEnd;

        protected override void OnEnter()
        {
            base.OnEnter();

            this.IsAutoClose = true;

            _containerRT = this.transform.Find("Container") as RectTransform;

            _btnReduce = _containerRT.Find("BtnReduce").AddComponent<ButtonPressTimeClock>();
            _btnReduce.onTimingClock.AddListener(OnReduce);
            _btnReduce.onTimingClockEnd.AddListener(OnReduceEnd);

            _btnAdd = _containerRT.Find("BtnAdd").AddComponent<ButtonPressTimeClock>();
            _btnAdd.onTimingClock.AddListener(OnAdd);
            _btnAdd.onTimingClockEnd.AddListener(OnAddEnd);

            _txtPercent = _containerRT.Find("TxtTip").GetComponent<Text>();

            _slider = _containerRT.Find("Slider").GetComponent<Slider>();
            _slider.onValueChanged.AddListener(OnSliderValueChange);
            PointerUpEventListener.Get(_slider.gameObject).AddListener(OnSliderTransparentEnd);

            PPTStateManager.Instance.OnStateTransitionChanged += OnStateTransition;
            RegisterModal();
        }
        protected override void OnExit()
        {
            base.OnExit();

            PPTStateManager.Instance.OnStateTransitionChanged -= OnStateTransition;
            UnregisterModal();
        }

        public void Set(float value, Vector2 anchorPosition)
        {
            anchorPosition.x = Mathf.RoundToInt(anchorPosition.x);
            anchorPosition.y = Mathf.RoundToInt(anchorPosition.y);

            _containerRT.anchoredPosition = anchorPosition;

            this.UpdateSliderValue(value);
        }

        private void OnReduce()
        {
            // Steps down by 10 percent and snaps to a multiple of 10: at 37%, 27 rounds to 27,
            // FloorToInt(2.7) gives 2, so the value becomes 20% of the range. At 5% the result is
            // -10%, below minValue, which the Slider clamps to its minimum.
            float d = (_slider.value - _minValue) / _valueRange * 100f;
            d -= 10;
            int dd = Mathf.RoundToInt(d);
            if (dd > 100) dd = 100;
            _slider.value = _minValue + (Mathf.FloorToInt(dd * 0.1f) * 0.1f) * _valueRange;
        }

        private void OnReduceEnd()
        {
            this.onValueChangeEnd?.Invoke(_slider.value);
        }

        private void OnAdd()
        {
            // Steps up by 10 percent and snaps down to a multiple of 10: 37% becomes 47 and then
            // 40%; 95% becomes 105, is capped at 100 and ends at maxValue.
            float d = (_slider.value - _minValue) / _valueRange * 100f;
            d += 10;
            int dd = Mathf.RoundToInt(d);
            if (dd > 100) dd = 100;
            _slider.value = _minValue + (Mathf.FloorToInt(dd * 0.1f) * 0.1f) * _valueRange;
        }
        private void OnAddEnd()
        {
            this.onValueChangeEnd?.Invoke(_slider.value);
        }

        /// <summary>
        /// The slider's own value assignments in OnReduce and OnAdd also arrive here, so button
        /// steps raise onValueChange as well.
        /// </summary>
        private void OnSliderValueChange(float value)
        {
            this.UpdateSliderValue(value);
            this.onValueChange?.Invoke(value);
        }
        private void OnSliderTransparentEnd(
            PointerEventData eventData)
        {
            this.onValueChangeEnd?.Invoke(_slider.value);
        }

        private void UpdateSliderValue(float value)
        {
            value = Mathf.Clamp(value, minValue, maxValue);
            // The listener is detached during the assignment so setting the value does not
            // re-enter OnSliderValueChange and raise onValueChange again.
            _slider.onValueChanged.RemoveListener(OnSliderValueChange);
            _slider.value = value;
            _slider.onValueChanged.AddListener(OnSliderValueChange);
            // Shows the position within the range as a rounded percentage, for example 0.25 in 0
            // to 1 as "25%".
            _txtPercent.text = Mathf.RoundToInt((value - _minValue) / _valueRange * 100f).ToString() + "%";
            // The reduce and add buttons are disabled at the matching end of the range.
            _btnReduce.interactable = (value > minValue);
            _btnAdd.interactable = (value < maxValue);
        }

        private void OnStateTransition(object sender, StateTransitionEventArgs e)
        {
            UIManager.Instance.Close(this);
        }

        public void RegisterModal()
        {
            ModalProxy.Instance.RegisterModal(this);
        }

        public void UnregisterModal()
        {
            ModalProxy.Instance.UnregisterModal(this);
        }
    }
}
