//****************************************************
//功能描述：备注数据内部类
//****************************************************
using System;
using UnityEngine;
using SylaTec;

namespace EltaTix
{
    /// <summary>
    /// Holds the note text and the full panel's saved layout, shared by both note models. The
    /// current panel is resolved through a remembered model type.
    /// </summary>
    public class NoteData
    {
        private string _textContent = string.Empty;//备注文本
        /// <summary>
        /// The defaults are scaled by the screen ratio. For example, a ratio of 1.5 gives a
        /// position of (-45,60) and a size of (501,345).
        /// </summary>
        private Vector2 _anchoredPos = new Vector2(-30, 40) * (float)ScreenResolutionHelper.ScaleRatio;//备注坐标
        private Vector2 _sizeDelta = new Vector2(334, 230) * (float)ScreenResolutionHelper.ScaleRatio;//备注尺寸
        /// <summary>
        /// The default pivot (1,0) is the bottom-right corner, which OutputPivot turns into
        /// RightAndBottom.
        /// </summary>
        private Vector2 _pivot = new Vector2(1, 0);//锚方向，默认为右下角
        private bool _isShow = false;//是否显示备注界面
        private Transform _curNotePanel;//当前备注所在界面 
        private Type _curNoteType;//当前备注类型：满备注及窄备注

        /// <summary>
        /// 文本内容
        /// </summary>
        public string TextContent
        {
            get
            {
                return _textContent;
            }

            set
            {
                _textContent = value;
            }
        }

        /// <summary>
        /// 备注坐标
        /// </summary>
        public Vector2 AnchoredPos
        {
            get
            {
                return _anchoredPos;
            }
            set
            {
                _anchoredPos = value;
            }
        }
        /// <summary>
        /// 备注宽高
        /// </summary>
        public Vector2 SizeDelta
        {
            get
            {
                return _sizeDelta;
            }
            set
            {
                _sizeDelta = value;
            }
        }
        /// <summary>
        /// 备注是否显示
        /// </summary>
        public bool IsShow
        {
            get
            {
                return _isShow;
            }
            set
            {
                _isShow = value;
            }
        }
        /// <summary>
        /// 当前备注所在界面 
        /// </summary>
        public Transform CurNotePanel
        {
            get
            {
                // Once a type is known, the getter returns the live root of the matching static
                // model and overwrites the stored field. Any type other than NoteModel gives the
                // narrow root. Before any type is set, it returns whatever was last assigned,
                // which starts out null.
                if (_curNoteType != null)
                {
                    if (_curNoteType == typeof(NoteModel))
                    {
                        _curNotePanel = NoteModel.NotePanel.Root;
                    }
                    else
                    {
                        _curNotePanel = NoteNarrowModel.NoteNarrowPanel.Root;
                    }
                }
                return _curNotePanel;
            }
            set
            {
                _curNotePanel = value;
                // The type is derived from the panel name: "DlgNotePanel" means the full model,
                // and any other name means the narrow model.
                if (_curNotePanel.name == "DlgNotePanel")
                {
                    _curNoteType = typeof(NoteModel);
                }
                else
                {
                    _curNoteType = typeof(NoteNarrowModel);
                }
            }
        }
        /// <summary>
        /// 当前备注类型：满备注或窄备注
        /// </summary>
        public Type CurNoteType
        {
            // This property is write-only; reading goes through CurNotePanel instead.
            set
            {
                _curNoteType = value;
            }
        }

        /// <summary>
        /// Written by EnterNoteNarrowPanel and applied to the full panel by Show, Hide and
        /// EnterNotePanel.
        /// </summary>
        public Vector2 Pivot { get => _pivot; set => _pivot = value; }
    }
}
