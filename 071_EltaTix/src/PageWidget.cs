/*
 * Drives a pager with first, previous, next and last buttons and an editable page field. The
 * current page is held in a ReactiveProperty whose subscriber enables or disables the buttons.
 * Each button goes through SetPage, which checks the range and then raises onPageChanged before
 * firing its own direction callback. Typing a page is a two-stage flow: the input listeners
 * validate and colour the text, and onEndEdit sets a short-lived flag. Update then commits the
 * page only if Enter was pressed, and otherwise restores the display.
 */
using System;
using SylaTec;
using UniRx;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace EltaTix
{
    public class PageWidget : MonoBehaviour
    {
        /// <summary>
        /// 页码变化
        /// </summary>
        public Action<int> onPageChanged;
        /// <summary>
        /// 上一页
        /// </summary>
        public Action<int> OnPagePreChanged;
        /// <summary>
        /// 下一页
        /// </summary>
        public Action<int> OnPageNextChanged;
        /// <summary>
        /// 首页
        /// </summary>
        public Action<int> OnPageFirstChanged;
        /// <summary>
        /// 尾页
        /// </summary>
        public Action<int> OnPageEndChanged;

        private int _totalPage = 0;
        /// <summary>
        /// Pages count from 1; the value 0 means no data has been set yet.
        /// </summary>
        private ReactiveProperty<int> _currentPage = new ReactiveProperty<int>(0);
        private Button _prevBtn;
        private Button _nextBtn;
        private Button _headBtn;
        private Button _endBtn;
        private InputField _inputField;
        private Text _placeHolderText;
        private Text _valueText;
        private Text _faceText;
        private const int fontSize = 16;
        /// <summary>
        /// Set by onEndEdit and consumed by the next Update, so a commit happens at most once per
        /// edit; the timer clears it as a fallback.
        /// </summary>
        private bool _endEdit = false;




        private void Awake()
        {
            Debug.Log("PageWidget:OnEnter");
            _prevBtn = transform.Find("Middle/Previous").GetComponent<Button>();
            _prevBtn.onClick.AddListener(OnPrevClick);
            _nextBtn = transform.Find("Middle/Next").GetComponent<Button>();
            _nextBtn.onClick.AddListener(OnNextClick);

            _headBtn = transform.Find("Head").GetComponent<Button>(); _headBtn.onClick.AddListener(OnHeadClick);
            _endBtn = transform.Find("End").GetComponent<Button>(); _endBtn.onClick.AddListener(OnEndClick);
            // UniRx pushes the current value as soon as the subscription is made, so with
            // _totalPage still 0 every button starts disabled.
            _currentPage.Subscribe(OnPageValueChanaged);
            _inputField = transform.Find("Middle/InputField").GetComponent<InputField>();
            _valueText = _inputField.transform.Find("Text").GetComponent<Text>();
            _faceText = _inputField.transform.Find("FaceText").GetComponent<Text>();
            _faceText.text = getColorPageStr();
            _placeHolderText = _inputField.transform.Find("Placeholder").GetComponent<Text>();
            // Clicking the coloured face text switches to edit mode, showing the plain "current /
            // total" string as the placeholder and an empty field ready for typing.
            _faceText.GetComponent<Button>().onClick.AddListener(() =>
            {
                _inputField.enabled = true;
                _valueText?.gameObject.SetActive(true);
                _faceText?.gameObject.SetActive(false);
                _placeHolderText?.gameObject.SetActive(true);
                _placeHolderText.text = getPageStr();
                _inputField.text = string.Empty;
                _valueText.text = string.Empty;
                _inputField.ActivateInputField();
            });
            _inputField.onValueChanged.AddListener((x) =>
            {
                Debug.LogFormat("onValueChanged:{0}", x);
                try
                {
                    // A number outside 1.._totalPage turns the text red; text that is not a number
                    // throws FormatException, which clears the field.
                    if (!string.IsNullOrEmpty(x) && !IsValid(Convert.ToInt32(x)))
                    {
                        _valueText.color = Color.red;
                    }
                    else
                    {
                        _valueText.color = Color.white;
                    }
                    _placeHolderText.gameObject.SetActive(string.IsNullOrEmpty(x));
                }

                catch (FormatException fe)
                {
                    Console.WriteLine(fe);
                    _inputField.text = string.Empty;
                }

            });

            // Editing ends both on Enter and on focus loss, so this listener only swaps the
            // visuals back; the decision whether to commit is left to Update.
            _inputField.onEndEdit.AddListener((x) =>
            {
                _valueText?.gameObject.SetActive(false);
                _faceText?.gameObject.SetActive(true);
                _placeHolderText?.gameObject.SetActive(false);
                // An empty field never sets the flag, so Update leaves the page unchanged.
                if (!string.IsNullOrEmpty(_inputField.text))
                {
                    _endEdit = true;
                    Observable.Timer(TimeSpan.FromSeconds(0.1f))
                        .Subscribe(_ => { _endEdit = false; });

                }

            });
        }

        private void Update()
        {
            if (_endEdit)
            {
                _endEdit = false;
                // Enter must register as pressed in the frame this runs; otherwise the edit is
                // treated as cancelled and the face text is restored.
                if (Input.GetKeyDown(KeyCode.Return) || Input.GetKeyDown(KeyCode.KeypadEnter))
                {
                    _placeHolderText.gameObject.SetActive(false);
                    //end edit
                    var v = _inputField.text;
                    if (string.IsNullOrEmpty(v))
                    {
                        _inputField.text = _placeHolderText.text;
                        _faceText.text = _placeHolderText.text;
                    }
                    else
                    {
                        var val = Convert.ToInt32(v);
                        // An out-of-range entry such as 9 with 5 pages is replaced by the
                        // placeholder text and the page stays as it was.
                        if (val < 1 || val > _totalPage)
                        {
                            _inputField.text = _placeHolderText.text;
                            _faceText.text = getColorPageStr();
                        }
                        else
                        {
                            SetPage(val);
                        }

                    }
                    // The field is disabled only on the Enter path; the cancel path below leaves
                    // it enabled.
                    _inputField.enabled = false;
                }
                else
                {
                    _inputField.text = _placeHolderText.text;
                    _faceText.text = getColorPageStr();
                }

            }
        }


        /// <summary>
        /// 设置页码
        /// </summary>
        /// <param name="totalPage"></param>
        /// <param name="currentPage"></param>
        public void SetPageData(int totalPage, int currentPage)
        {
            _totalPage = totalPage;
            _currentPage.Value = currentPage;
            _faceText.text = getColorPageStr();
            // Called directly because the ReactiveProperty does not notify when currentPage equals
            // the old value, yet the new _totalPage may still change which buttons are enabled.
            OnPageValueChanaged(currentPage);
        }

        private void OnPageValueChanaged(int value)
        {
            Debug.LogFormat("OnPageValueChanaged:{0}", value);
            // With 5 pages, page 1 disables first and previous, page 5 disables next and last, and
            // pages 2 to 4 enable all four.
            _prevBtn.interactable = value > 1;
            _headBtn.interactable = _prevBtn.interactable;
            _nextBtn.interactable = value < _totalPage;
            _endBtn.interactable = _nextBtn.interactable;
        }

        private void OnPrevClick()
        {
            var p = _currentPage.Value - 1;

            SetPage(p);

            // The direction callback receives p whether or not SetPage accepted it.
            if (OnPagePreChanged != null)
            {
                OnPagePreChanged.Invoke(p);
            }
        }

        private void OnNextClick()
        {
            var p = _currentPage.Value + 1;
            SetPage(p);
            if (OnPageNextChanged != null)
            {
                OnPageNextChanged.Invoke(p);
            }
        }

        private void OnHeadClick()
        {
            SetPage(1);
            if (OnPageFirstChanged != null)
            {
                OnPageFirstChanged.Invoke(1);
            }
        }

        private void OnEndClick()
        {
            SetPage(_totalPage);
            if (OnPageEndChanged != null)
            {
                OnPageEndChanged.Invoke(_totalPage);
            }
        }

        private string getPageStr()
        {
            return string.Format("{0} / {1}", _currentPage, _totalPage);
        }

        private string getColorPageStr()
        {
            // The size tag scales the base font by the screen ratio; for example, a ratio of 1.5
            // gives size 24.
            return string.Format("<color=#E1AF2BFF><size={0}>{1}</size></color> / {2}", fontSize * ScreenResolutionHelper.ScaleRatio, _currentPage, _totalPage);
        }

        private bool SetPage(int page)
        {
            // With _totalPage 0 every page is rejected, so nothing changes until SetPageData is
            // called.
            if (page < 1 || page > _totalPage)
            {
                return false;
            }
            _currentPage.Value = page;
            if (onPageChanged != null)
            {
                onPageChanged.Invoke(_currentPage.Value);
            }

            // Runs after onPageChanged, so the input field and placeholder are reset after
            // listeners have already seen the new page.
            _inputField.text = string.Empty;
            _placeHolderText?.gameObject.SetActive(false);
            _placeHolderText.text = string.Empty;
            _faceText.text = getColorPageStr();
            return true;
        }

        private bool IsValid(int page)
        {
            if (page <= 0 || page > _totalPage)
            {
                return false;
            }

            return true;
        }

    }
}
