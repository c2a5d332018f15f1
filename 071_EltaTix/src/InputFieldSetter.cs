/*
 * Binds a numeric value with a unit suffix to a Unity InputField and its add and subtract buttons,
 * keeping the shown value within minVal and maxVal. The constructor subscribes to the field's edit
 * events, so every text change restarts a validation coroutine run through ND3DPPTCommon.Task, and
 * ending the edit stops it. SetInitValue and SetValue write the value back as text, and -1 leaves
 * the field blank.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

namespace EltaTix
{
    internal class InputFieldSetter
    {
        public float value;

        public float minVal;

        public float maxVal;

        public float incVal = 0.1f;

        public string unit;

        public Button btnAdd;

        public Button btnSub;

        public InputField input;


        /// <summary>
        /// Handle of the running validation, kept so a newer edit or the end of editing can stop
        /// it.
        /// </summary>
        private ND3DPPTCommon.Task _task = null;
        public InputFieldSetter(InputField input, float minVal, float maxVal, float incVal, string unit, Button btnAdd, Button btnSub)
        {
            this.input = input;
            this.minVal = minVal;
            this.maxVal = maxVal;
            this.incVal = incVal;
            this.unit = unit;
            this.btnAdd = btnAdd;
            this.btnSub = btnSub;

            this.input.onValueChanged.AddListener(DoStartCheckValueIsValid);
            this.input.onEndEdit.AddListener(DoStopCheckValueIsValid);
        }

        public void Reset()
        {
            this.value = 0;
            this.HideTip();
        }

        public void SetValue(float val)
        {
            // Clamps and then rounds to two decimals, e.g. min 0, max 5: 7.456 gives 5, and 1.236
            // gives 1.24 shown as "1.24" plus unit.
            this.value = val > this.maxVal ? this.maxVal : val < this.minVal ? this.minVal : val;
            this.value = (float)Math.Round(this.value, 2);
            this.input.text = string.Format("{0}{1}", Math.Round(this.value, 2), this.unit);
            // Button states compare the unclamped val, so with max 5 a val of 7 shows 5 and
            // disables Add.
            this.btnAdd.interactable = val < this.maxVal;
	        this.btnSub.interactable = val > this.minVal;
        }

        public void SetInitValue(float val)
        {
            this.value = val;
            // -1 marks no value, so the text is cleared and no clamping or button update happens.
            if (this.value == -1)
            {
                this.input.text = string.Empty;
            }
            else
            {
                this.SetValue(val);   
            }
        }

        public bool interactable
        {
            set
            {
                this.input.interactable = value;
                this.btnAdd.interactable = value;
                this.btnSub.interactable = value;
                // Disabling also clears the text, while value keeps its last number.
                if (!value)
                    this.input.text = string.Empty;
            }
        }

        public void DoStartCheckValueIsValid(string str)
        {
            // Empty text or a non-interactable field skips validation, so the clearing done by the
            // interactable setter starts no task.
            if (!this.input.interactable || string.IsNullOrEmpty(str))
                return;
            if (this._task != null)
                this._task.Stop();
            this._task = new ND3DPPTCommon.Task(this._CheckValidValue(str), true);
        }

        public void DoStopCheckValueIsValid(string str)
        {
            if (this._task != null)
                this._task.Stop();
            this.HideTip();
        }

        IEnumerator _CheckValidValue(string str)
        {
            bool valid = true;
            try
            {
                // The text is first parsed as a plain number; if that throws, as with "2.5cm" and
                // unit "cm", unit.Length trailing characters are stripped and "2.5" is parsed.
                float val = (float)Convert.ToDecimal(str);
                if (val < this.minVal || val > this.maxVal)
                    valid = false;
            }
            catch {
                try
                {
                    string temp = str.Substring(0, str.Length - this.unit.Length);
                    float val = (float)Convert.ToDecimal(temp);
                    if (val < this.minVal || val > this.maxVal)
                        valid = false;
                }
                catch
                {
                    // Text shorter than the unit also lands here, because Substring throws on a
                    // negative length.
                    valid = false;
                }
            }
            if (valid)
            {
                this.HideTip();
            }
            else
            {
                yield return null;
            }
        }

        private void ShowTip()
        {
            string str = string.Format("请输入{0}到{1}{2}之间的值", this.minVal, this.maxVal, this.unit);
            DlgToast.ShowToast(str);
        }

        private void HideTip()
        {
        }


    }
}
