/*
 * Shows a pop-up list of line-spacing choices beside an anchor. It previews the hovered value
 * through a caller callback, and on click it commits the value or hands over to the paragraph
 * dialog. OnEnter builds six LineSpacingItem buttons, and each reports hover, exit and click back
 * to this dialog as its own value. ShowLineSpacingPanel must run after OnEnter, because it moves
 * the container found there, stores the opening value and callback, and ticks the matching entry.
 * Once the pointer leaves the whole container, previews are locked, and the next hover previews
 * only after a half-second pause.
 */
using ND3DPPTCommon;
using UnityEngine;
using System.Collections.Generic;
using System;
using SylaTec;
using UnityEngine.UI;
using UnityEngine.EventSystems;

namespace EltaTix
{
    [UIResInfo(ResPath = "ThirdPlugins/3DPPTEditor/dlglinespacing.ab")]
    public class DlgLineSpacing : DlgModelBase, ILockPreview, IModal
    {
        /// <summary>
        /// Tells the callback why it is called: Preview sends a hovered value and Set sends a
        /// clicked one, while Cancel and CancelAndClosePanel send the opening value so the caller
        /// can restore it.
        /// </summary>
        public enum State
        {
            Preview,
            Set,
            Cancel,
            CancelAndClosePanel,
        }

        /// <summary>
        /// Filled once in OnEnter with five copies plus the template button itself;
        /// ShowLineSpacingPanel walks it to update the tick marks.
        /// </summary>
        private List<LineSpacingItem> _items = new List<LineSpacingItem>();
        /// <summary>
        /// Cleared in OnExit, so item events that arrive after the dialog closes reach no caller.
        /// </summary>
        private Action<float, State> _onLineSpacingChange;
        private RectTransform _containerRT;
        /// <summary>
        /// 打开面板时的行距
        /// </summary>
        private float _oldLineSpacing;
        /// <summary>
        /// Handle of the pending WaitUnlockPreview run, kept so that a newer hover or LockPreview
        /// can stop it.
        /// </summary>
        private Coroutine _unlockPreviewCoroutine = null;
        /// <summary>
        /// Set when a hover starts a preview so that the matching exit sends one Cancel; a click
        /// clears it so the exit after a click sends nothing.
        /// </summary>
        private bool _isPreview = false;
        public bool isLock { get; set; }

        protected override void OnEnter()
        {
            base.OnEnter();
            IsAutoClose = true;
            _containerRT = this.transform.Find("Container") as RectTransform;
            Transform btnPrefab = this.transform.Find("Container/BtnPrefab");
            // The copies are made before the template gets its own LineSpacingItem, so no copy
            // carries a second one.
            _items.Add(InstantiateItem(_containerRT, btnPrefab, 1.5f, "1.5"));
            _items.Add(InstantiateItem(_containerRT, btnPrefab, 2f, "2.0"));
            _items.Add(InstantiateItem(_containerRT, btnPrefab, 2.5f, "2.5"));
            _items.Add(InstantiateItem(_containerRT, btnPrefab, 3f, "3.0"));
            // The -1 value marks the entry that opens the paragraph options instead of applying a
            // spacing.
            _items.Add(InstantiateItem(_containerRT, btnPrefab, -1f, MultiLanguageDef.Paragraph_SpacingOptions));
            // The template object itself becomes the 1.0 entry, and only after all the copies have
            // been made from it.
            _items.Add(AddLineSpacingItemScript(btnPrefab.gameObject, 1f, "1.0"));
            // Leaving the container as a whole, not just one item, is what locks previews.
            PointerExitEventListener.Get(_containerRT.gameObject).AddListener(OnMouseExitDlg);
            RegisterModal();
        }

        protected override void OnExit()
        {
            base.OnExit();
            _onLineSpacingChange = null;
            UnregisterModal();
        }

        /// <summary>
        /// GetWorldCorners fills the bottom-left corner first, so the panel is placed at the
        /// anchor's lower-left corner, converted to screen pixels through the UI camera.
        /// </summary>
        public void ShowLineSpacingPanel(RectTransform anchorRT, float lineSpacing, Action<float, State> action)
        {
            var corners = new Vector3[4];
            anchorRT.GetWorldCorners(corners);
            var screenPos = RectTransformUtility.WorldToScreenPoint(CameraManager.UICamera, corners[0]);
            _containerRT.anchoredPosition = screenPos;
            _oldLineSpacing = lineSpacing;
            _onLineSpacingChange = action;
            // Mathf.Approximately absorbs float noise: a lineSpacing of 2 shows only the 2.0
            // entry's check, while a value such as 1.75 ticks none.
            for (int i = 0; i < _items.Count; i++)
            {
                _items[i].Select(Mathf.Approximately(_items[i].lineSpacing, lineSpacing));
            }
        }

        private LineSpacingItem InstantiateItem(Transform containerTran, Transform prefabTran, float lineSpacing, string text)
        {
            GameObject obj = GameObject.Instantiate(prefabTran.gameObject);
            obj.transform.SetParent(containerTran, false);
            return AddLineSpacingItemScript(obj, lineSpacing, text);
        }

        private LineSpacingItem AddLineSpacingItemScript(GameObject obj, float lineSpacing, string text)
        {
            LineSpacingItem item = obj.AddComponent<LineSpacingItem>();
            item.SetData(lineSpacing, text);
            item.onMouseEnter += OnMouseEnter;
            item.onMouseExit += OnMouseExit;
            item.onMouseClick += OnBtnClick;
            return item;
        }

        /// <summary>
        /// While locked, each hover restarts a 0.5 s timer, so moving across items keeps postponing
        /// the preview until the pointer rests on one. While unlocked, the value is sent at once,
        /// except for the -1 options entry.
        /// </summary>
        private void OnMouseEnter(float lineSpacing)
        {
            if (isLock)
            {
                StopWatiUnlockPreview();
                _unlockPreviewCoroutine = StartCoroutine(WaitUnlockPreview(lineSpacing));
            }
            else
            {
                _isPreview = true;
                if (lineSpacing > 0f && _onLineSpacingChange != null)
                {
                    _onLineSpacingChange(lineSpacing, State.Preview);
                }
            }
        }

        /// <summary>
        /// Restores the opening spacing only if a preview is active; the options entry sets
        /// _isPreview on enter but sends nothing on enter or exit.
        /// </summary>
        private void OnMouseExit(float lineSpacing)
        {
            if (_isPreview)
            {
                _isPreview = false;
                if (lineSpacing > 0f && _onLineSpacingChange != null)
                {
                    _onLineSpacingChange(_oldLineSpacing, State.Cancel);
                }
            }
        }

        /// <summary>
        /// A positive value is committed with Set. The -1 entry instead restores the opening value,
        /// closes this list and opens DlgParagraph. Both paths then record a statistic with the
        /// clicked value as text, such as "2.5" or "-1".
        /// </summary>
        private void OnBtnClick(float lineSpacing)
        {
            _isPreview = false;
            if (lineSpacing > 0f)
            {
                if (_onLineSpacingChange != null)
                {
                    _onLineSpacingChange(lineSpacing, State.Set);
                }
                UIManager.Instance.Close(this);
            }
            else
            {
                if (_onLineSpacingChange != null)
                {
                    _onLineSpacingChange(_oldLineSpacing, State.CancelAndClosePanel);
                }
                UIManager.Instance.Close(this);
                UIManager.Instance.Open<DlgParagraph>();
            }
            Dictionary<string, string> dic = new Dictionary<string, string>();
            dic.Add("LineSpaceValue", lineSpacing.ToString());
            PriviZo.Statistic.StatisticManager.Instance.StatisticEventMap(StatisticEventImpl.Instance.statisticData[StatisticEventType.TextPanel_TextLineSpaceSet], dic);
        }

        private void OnMouseExitDlg(PointerEventData eventData)
        {
            LockPreview();
        }

        /// <summary>
        /// After half a second it unlocks and replays the hover, which now sends the preview for
        /// the waited-on value.
        /// </summary>
        private System.Collections.IEnumerator WaitUnlockPreview(float lineSpacing)
        {
            yield return new WaitForSeconds(0.5f);
            UnlockPreview();
            OnMouseEnter(lineSpacing);
            // Nulled after the replay; the replay runs unlocked, so it starts no new timer.
            _unlockPreviewCoroutine = null;
        }

        private void StopWatiUnlockPreview()
        {
            if (_unlockPreviewCoroutine != null)
            {
                StopCoroutine(_unlockPreviewCoroutine);
                _unlockPreviewCoroutine = null;
            }
        }

        /// <summary>
        /// Reached from the container's exit listener; it also cancels any pending unlock so that
        /// an older hover cannot unlock previews later.
        /// </summary>
        public void LockPreview()
        {
            isLock = true;
            StopWatiUnlockPreview();
        }

        public void UnlockPreview()
        {
            isLock = false;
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

    /// <summary>
    /// Component on one spacing button that reports hover, exit and click as its stored value to
    /// whatever handlers the dialog attached.
    /// </summary>
    class LineSpacingItem : MonoBehaviour
    {
        public Action<float> onMouseEnter;
        public Action<float> onMouseExit;
        [NonSerialized]
        public float lineSpacing;
        public Action<float> onMouseClick;

        private Text _txtContent;
        private Transform _checkTran;

        /// <summary>
        /// Expects a Button on this object, a descendant named Text and a child named Check.
        /// AddComponent runs Awake before it returns on an active object, and SetData needs the
        /// _txtContent found here.
        /// </summary>
        void Awake()
        {
            Button btn = gameObject.GetComponent<Button>();
            btn.onClick.AddListener(OnBtnClick);
            _txtContent = transform.FindDeepChildComponent<Text>("Text");
            _checkTran = transform.Find("Check");
            PointerEnterEventListener.Get(gameObject).AddListener(OnMouseEnter);
            PointerExitEventListener.Get(gameObject).AddListener(OnMouseExit);
        }

        public void SetData(float lineSpacing, string text)
        {
            this.lineSpacing = lineSpacing;
            _txtContent.text = text;
        }

        /// <summary>
        /// Shows or hides the Check child, which is the only selection marker.
        /// </summary>
        public void Select(bool select)
        {
            _checkTran.gameObject.SetActive(select);
        }

        private void OnMouseEnter(PointerEventData eventData)
        {
            if (onMouseEnter != null)
            {
                onMouseEnter(lineSpacing);
            }
        }

        private void OnMouseExit(PointerEventData eventData)
        {
            if (onMouseExit != null)
            {
                onMouseExit(lineSpacing);
            }
        }

        private void OnBtnClick()
        {
            if (onMouseClick != null)
            {
                onMouseClick(lineSpacing);
            }
        }
    }
}
