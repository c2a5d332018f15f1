/*
 * A UI dialog for the chapter panel that exposes setters for its texts and buttons and raises
 * plain Action callbacks for clicks and link hover. Its fields are bound from the child paths
 * listed in TransformBind attributes, and the first OnEnter wires all event listeners once.
 * Pointer enter and exit on the root keep a flag that IsMouseInRect reports, which
 * UIChapterControl polls each frame to delay hiding.
 */
using System;
using ND3DPPTCommon.Extension;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using UnityEngine.UI;

namespace EltaTix.ChapterEditor
{
    /// <summary>
    /// Names the asset bundle and the prefab this dialog is loaded from.
    /// </summary>
    [UIResInfo(ResPath = "ThirdPlugins/3DPPTEditor/uichapterview.ab", ResName = "uichapterview.prefab")]
    public class UIChapterView : DlgFocusable
    {
        /// <summary>
        /// The getters are private: the view only invokes these actions, and UIChapterControl
        /// assigns them in its constructor.
        /// </summary>
        public Action OnPreviousClick { private get; set; }
        public Action OnNextClick { private get; set; }
        public Action OnLinkTextClick { private get; set; }
        public Action OnLinkTextEnter { private get; set; }
        public Action OnLinkTextExit { private get; set; }

        [TransformBind("Image/bg/nametitle", typeof(Text))]
        private Text _nameTitle;

        [TransformBind("Image/bg/gotoText", typeof(Text))]
        private Text _gotoChoseLink;
        /// <summary>
        /// The underline child, not the link text itself, receives the click and hover listeners.
        /// </summary>
        [TransformBind("Image/bg/gotoText/underline", typeof(Text))]
        private Text _gotoChoseLinkUnderLine;

        [TransformBind("Image/bg/content", typeof(Text))]
        private Text _contentText;

        [TransformBind("Image/bg/previous", typeof(Button))]
        private Button _previousBtn;

        [TransformBind("Image/bg/next", typeof(Button))]
        private Button _nextBtn;

        [TransformBind("Image/bg1", typeof(RectTransform))]
        private RectTransform _infoBg;

        [TransformBind("Image/bg1/grade/Text", typeof(Text))]
        private Text _gradeText;

        [TransformBind("Image/bg1/subject/txt1", typeof(Text))]
        private Text _subjectText1;

        /// <summary>
        /// The txt11 and txt2 pairs form the two-line layout; txt1 alone is the one-line layout.
        /// </summary>
        [TransformBind("Image/bg1/subject/txt11", typeof(Text))]
        private Text _subjectText11;
        
        [TransformBind("Image/bg1/subject/txt2", typeof(Text))]
        private Text _subjectText2;

        [TransformBind("Image/bg1/material/txt1", typeof(Text))]
        private Text _materialText1;
        
        [TransformBind("Image/bg1/material/txt11", typeof(Text))]
        private Text _materialText11;

        [TransformBind("Image/bg1/material/txt2", typeof(Text))]
        private Text _materialText2;
        
        /// <summary>
        /// _isInit guards Init, so the listeners are added only once even if OnEnter runs again.
        /// </summary>
        private bool _isInit = false;
        private RectTransform _currentBg;
        private bool _isInView;
        
        protected override void OnEnter()
        {
            base.OnEnter();
            if (!_isInit)
            {
                Init();
                _isInit = true;
            }
        }

        private void Init()
        {
            // Runs first because the listener setup below dereferences the fields declared with
            // TransformBind.
            this.AutoSetField(transform);
            this._currentBg = GetComponent<RectTransform>();
            this._isInView = false;
            
            PointerClickEventListener.Get(_gotoChoseLinkUnderLine.gameObject).AddListener((eventData) =>
            {
                OnLinkTextClick?.Invoke();
            });
            PointerEnterEventListener.Get(_gotoChoseLinkUnderLine.gameObject).AddListener((eventData) =>
            {
                OnLinkTextEnter?.Invoke();
            });
            PointerExitEventListener.Get(_gotoChoseLinkUnderLine.gameObject).AddListener((eventData) =>
            {
                OnLinkTextExit?.Invoke();
            });
            PointerEnterEventListener.Get(_currentBg.gameObject).AddListener(
                (PointerEventData arg0) => { this._isInView = true; });
            PointerExitEventListener.Get(_currentBg.gameObject).AddListener(
                (PointerEventData arg0) => { this._isInView = false; });

            _previousBtn.onClick.AddListener(() => { OnPreviousClick?.Invoke(); });

            // Every listener forwards through ?.Invoke, so an unassigned callback turns its event
            // into a no-op.
            _nextBtn.onClick.AddListener(() => { OnNextClick?.Invoke(); });
        }

        public void SetTitle(string title)
        {
            this._nameTitle.text = title;
        }

        public void SetTurnBtnState(bool preEnable, bool nextEnable)
        {
            _previousBtn.interactable = preEnable;
            _nextBtn.interactable = nextEnable;
        }

        public void SetTurnBtnActive(bool isSelect)
        {
            // Hides both turn buttons entirely, unlike SetTurnBtnState, which only toggles
            // interactable.
            _previousBtn.gameObject.SetActive(isSelect);
            _nextBtn.gameObject.SetActive(isSelect);
        }

        public void SetGotoBtn(bool isSelect)
        {
            // The link and the chapter name are mutually exclusive: the link shows only when
            // nothing is selected.
            this._gotoChoseLink.gameObject.SetActive(!isSelect);
            this._contentText.gameObject.SetActive(isSelect);
        }

        public void SetChapterName(string name)
        {
            this._contentText.text = name;
        }

        public void ChangeLinkTextColor(Color color)
        {
            _gotoChoseLink.color = color;
            // The underline is coloured together with the link text so both match.
            _gotoChoseLinkUnderLine.color = color;
        }

        public void SetInfoPanelData(bool isSelect, string gradeName, string _subjectText1, string _subjectText2,
            string materialTxt1, string materialTxt2)
        {
            // When nothing is selected the info panel is hidden and the other arguments are
            // ignored.
            if (!isSelect)
            {
                _infoBg.gameObject.SetActive(false);
                return;
            }
            
            _infoBg.gameObject.SetActive(true);
            _gradeText.text = gradeName;
            // The parameters _subjectText1 and _subjectText2 hide the fields of the same names, so
            // the fields are reached through this. For example, ("A", "") shows only txt1 as "A",
            // while ("A", "B") hides txt1 and sets txt11 to "A" and txt2 to "B".
            bool isOnelineSubject = string.IsNullOrEmpty(_subjectText2);
            this._subjectText1.gameObject.SetActive(isOnelineSubject); 
            _subjectText11.gameObject.SetActive(!isOnelineSubject); 
            this._subjectText2.gameObject.SetActive(!isOnelineSubject); 
            if (isOnelineSubject)
            {
                this._subjectText1.text = _subjectText1;
            }
            else
            {
                _subjectText11.text = _subjectText1;
                this._subjectText2.text = _subjectText2;
            }

            // The same one-line versus two-line choice is made for the material names.
            bool isOnelineMaterial = String.IsNullOrEmpty(materialTxt2);
            _materialText1.gameObject.SetActive(isOnelineMaterial);
            _materialText11.gameObject.SetActive(!isOnelineMaterial);
            _materialText2.gameObject.SetActive(!isOnelineMaterial);
            if (isOnelineMaterial) 
            {
                _materialText1.text = materialTxt1;
            }
            else
            {
                _materialText11.text = materialTxt1;
                _materialText2.text = materialTxt2;
            }
        }
        
        public bool IsMouseInRect()
        {
            return _isInView;
        }
    }
}
