/*
 * Keeps a brush width in step across a slider, a text field and plus/minus buttons, and reports
 * each change through OnWidthChange. Every path ends in the Width setter, which also rewrites the
 * field's text. Typed and button values are clamped to 1–30 and pushed back into the slider, while
 * slider values are taken as they come. Awake must run before use, since it wires the listeners
 * and looks up the buttons by child path.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace PaintIn3D.UI
{
    /// <summary>
    /// 设置涂鸦笔宽度
    /// </summary>
    public class DlgSetPaintingWidth : MonoBehaviour
    {
        //输入框
        [SerializeField]
        private InputField input;
        //滑动条
        [SerializeField]
        private Slider slider;
        //最小宽度 不可修改
        private float minValue = 1;
        //最大宽度   不可修改
        private float maxValue = 30;
        // 宽度值  不可修改
        private float width = 2;

        private Button btnMinus;
        private Button btnAdd;

        //返回宽度值
        public float Width{
            get {
                return width;
                }

            // Writing the text raises the field's own change event, which lands in onTextValue.
            set {
                width = value;
                input.text = value.ToString("0");
                }
        }


        //回调 宽度
        public Action<float> OnWidthChange;

        #region 系统回调函数
        public void Awake ()
        {
            if(slider!=null)
            {
                slider.onValueChanged.AddListener(onValueChanged);
            }
            if(input!=null)
            {
                input.onValueChanged.AddListener(onTextValue);
            }

            btnMinus=transform.Find("ValueSelector/InputField/minu").GetComponent<Button>();
            if(btnMinus)
            {
                btnMinus.onClick.AddListener(OnBtnMinu);
            }
            btnAdd=transform.Find("ValueSelector/InputField/add").GetComponent<Button>();
            if(btnAdd)
            {
                btnAdd.onClick.AddListener(OnBtnAdd);
            }
        }

        #endregion

        #region 值变化回调函数
        //变化函数回调函数
        private void ValueChangeCall()
        {
            if(OnWidthChange!=null)
            {
                OnWidthChange(Width);
            }
        }
        #endregion

        //slider值变化 
        void onValueChanged(float a)
        {
            if(slider != null)
            {
                SetValueTex(a);
                ValueChangeCall();
            }
        }

        private void SetValueTex(float svalue){
            this.Width = svalue;
        }
        //TExt 变化
        void onTextValue(string a)
        {
            if(input != null)
            {
                // Only typed input counts here. Text written by the Width setter while the field
                // has no focus is dropped.
                if(input.isFocused==true)
                {
	                string txtValue=input.text;
					float txtFloat=0;
					if(float.TryParse(txtValue,out txtFloat))
					{
						// Example: typing 45 gives 30 and typing 0 gives 1. Text that does not
						// parse is ignored and the width stays as it was.
						if(txtFloat>maxValue)
						{
							txtFloat=maxValue;
						}
						if(txtFloat<minValue)
						{
							txtFloat=minValue;
						}

						this.Width=txtFloat;

						// When the value differs, assigning the slider also raises its listener,
						// which sets Width again and reports it.
						slider.value=Width;

                        ValueChangeCall();
					}
                }
            }
            
        }

        #region 增加/减少
        /// <summary>
        /// Steps by one and stops at the limit: 29.5 becomes 30, and 30 stays 30.
        /// </summary>
        public void OnBtnAdd(){
			float tmp=this.Width+1;
			if(tmp>maxValue){
				tmp=maxValue;
			}
			SetValueTex(tmp);
            slider.value=Width;

            ValueChangeCall();
         }
		public void OnBtnMinu(){
			float tmp=this.Width-1;
			if(tmp<minValue){
				tmp=minValue;
			}
			SetValueTex(tmp);
			slider.value=Width;

            ValueChangeCall();
        }
        #endregion
	}
}
