/*
 * Screen-space menu with rotate, scale and move buttons for a 3D gizmo. Start finds the buttons
 * under ContentPanel, records the local positions of the scale and move buttons, subscribes to
 * their pointer events through UIEventListen and applies the sprites. Each event is forwarded to a
 * public UnityAction; click, down and up are forwarded only while that button is enabled, while
 * enter and exit always are. Sprites come from GizmoUIRes, and SetBtnStyle forces the gray style
 * for a disabled button. Between BeginDragButtonSingle and EndDragSingleButton one button is
 * lifted out of the panel and Update moves it with the mouse.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace BasicOperation
{
    public class UIGizmo3DMenu : MonoBehaviour
    {       
        /// <summary>
        /// Callbacks set by the owner; any of them may be left null, since every handler checks
        /// before invoking.
        /// </summary>
        public UnityAction onBtnRotateEnter;
        public UnityAction onBtnRotateClick;
        public UnityAction onBtnRotateExit;
        public UnityAction onBtnScaleEnter;
        public UnityAction onBtnScaleExit;
        public UnityAction onBtnScaleDown;
        public UnityAction onBtnScaleUp;
        public UnityAction onBtnMoveEnter;
        public UnityAction onBtnMoveExit;
        public UnityAction onBtnMoveDown;
        public UnityAction onBtnMoveUp;

        Transform contentPanel;
        Image btnRotate;
        Image btnScale;
        Image btnMove;
        /// <summary>
        /// All enabled by default; change them through SetEnabled so the sprites are refreshed.
        /// </summary>
        bool scaleEnabled = true;
        bool rotateEnabled = true;
        bool moveEnabled = true;
        /// <summary>
        /// Set once Start has found the buttons; UpdateUIStyle does nothing before that because the
        /// Image fields are still null.
        /// </summary>
        bool _hasInit = false;

        private void Start()
        {            
            // Requires children named ContentPanel, BtnRotate, BtnScale and MoveStep, the last
            // being the move button; if one is missing, the chained call on its null result
            // throws.
            contentPanel = transform.FindChild("ContentPanel");
            btnRotate = contentPanel.FindChild("BtnRotate").GetComponent<Image>();
            btnScale = contentPanel.FindChild("BtnScale").GetComponent<Image>();
            btnMove = contentPanel.FindChild("MoveStep").GetComponent<Image>();
            // Saved so EndDragSingleButton can put a dragged button back where it was.
            btnScaleLocalPos = btnScale.transform.localPosition;
            btnMoveLocalPos = btnMove.transform.localPosition;
            _hasInit = true;

            UIEventListen.Get(btnRotate.gameObject).onEnter += OnBtnRotateEnter;
            UIEventListen.Get(btnRotate.gameObject).onClick += OnBtnRotateClick;
            UIEventListen.Get(btnRotate.gameObject).onExit += OnBtnRotateExit;

            UIEventListen.Get(btnScale.gameObject).onEnter += OnBtnScaleEnter;
            UIEventListen.Get(btnScale.gameObject).onExit += OnBtnScaleExit;
            UIEventListen.Get(btnScale.gameObject).onDown += OnBtnScaleDown;
            UIEventListen.Get(btnScale.gameObject).onUp += OnBtnScaleUp;

            UIEventListen.Get(btnMove.gameObject).onEnter += OnBtnMoveEnter;
            UIEventListen.Get(btnMove.gameObject).onExit += OnBtnMoveExit;
            UIEventListen.Get(btnMove.gameObject).onDown += OnBtnMoveDown;
            UIEventListen.Get(btnMove.gameObject).onUp += OnBtnMoveUp;

            // Applies sprites for any flags SetEnabled stored before Start ran, since that earlier
            // refresh was skipped.
            UpdateUIStyle();
        }

        void UpdateUIStyle()
        {
            if(!_hasInit) return;
            if(!scaleEnabled)
                SetBtnStyle(GizmoButton.BtnScale, GizmoButtonStyle.gray);
            else
                SetBtnStyle(GizmoButton.BtnScale, GizmoButtonStyle.Normal);
            if(!rotateEnabled)
                SetBtnStyle(GizmoButton.BtnRotate, GizmoButtonStyle.gray);
            else
                SetBtnStyle(GizmoButton.BtnRotate, GizmoButtonStyle.Normal);

            if (!moveEnabled)
                SetBtnStyle(GizmoButton.BtnMove, GizmoButtonStyle.gray);
            else
                SetBtnStyle(GizmoButton.BtnMove, GizmoButtonStyle.Normal);
        }

        /// <summary>
        /// Does nothing when all three flags match the stored ones; otherwise stores them and
        /// refreshes the sprites.
        /// </summary>
        public void SetEnabled(bool scaleEnabled, bool rotateEnabled, bool moveEnabled)
        {
            if(!(scaleEnabled == this.scaleEnabled && this.rotateEnabled == rotateEnabled && this.moveEnabled == moveEnabled))
            {
                this.scaleEnabled = scaleEnabled;
                this.rotateEnabled = rotateEnabled;
                this.moveEnabled = moveEnabled;
                UpdateUIStyle();
            }
        }

        public void Show(bool isShow)
        {
            gameObject.SetActive(isShow);
        }

        /// <summary>
        /// Puts the menu above targetTop when it fits under the top of the main camera's pixel
        /// rect, else below targetBottom; with the rect starting at y 0, a height of 1080 and a
        /// menu 100 high, targetTop.y 950 gives 1050 so the menu goes at targetTop plus 50, while
        /// 1000 gives 1100, so it goes at targetBottom minus 50.
        /// </summary>
        public void SetTargetPosition(Vector2 targetTop, Vector2 targetBottom)
        {
            RectTransform tran = transform as RectTransform;
            Vector2 pos = Vector2.zero;
            float camY = CameraManager.Instance.MainCam.pixelRect.y + CameraManager.Instance.MainCam.pixelHeight;
            if (targetTop.y + tran.sizeDelta.y <= camY)
            {
                pos = targetTop + new Vector2(0, tran.sizeDelta.y * 0.5f);
            }
            else
            {
                pos = targetBottom - new Vector2(0, tran.sizeDelta.y * 0.5f);
            }
            tran.anchoredPosition = pos;
        }

        /// <summary>
        /// btn starts as the rotate image, so the rotate case only checks its flag; a disabled
        /// button shows gray whatever style is asked for, so (BtnScale, Hover) with scale disabled
        /// shows the gray scale sprite.
        /// </summary>
        public void SetBtnStyle(GizmoButton button, GizmoButtonStyle btnStyle)
        {
            Image btn = btnRotate;
            switch (button)
            {
                case GizmoButton.BtnScale:
                    btn = btnScale;
                    if(!scaleEnabled)
                        btnStyle = GizmoButtonStyle.gray;
                    break;
                case GizmoButton.BtnMove:
                    btn = btnMove;
                    if (!moveEnabled)
                        btnStyle = GizmoButtonStyle.gray;
                    break;
                case GizmoButton.BtnRotate:
                    if (!rotateEnabled)
                        btnStyle = GizmoButtonStyle.gray;
                    break;
            }
            
            var tex2d = GizmoUIRes.GetSprite(button, btnStyle);
            btn.sprite = tex2d;
        }

        Image dragSingleBtn;
        Vector3 mouseOffset;
        Vector3 originMousePos;
      
        /// <summary>
        /// Any button value other than scale or move drags the rotate button; moving it under the
        /// menu's parent lets it stay visible while ContentPanel is hidden, and the offset and
        /// start position feed DragSingleButton.
        /// </summary>
        public void BeginDragButtonSingle(GizmoButton button)
        {
            dragSingleBtn = btnRotate;
            switch(button)
            {
                case GizmoButton.BtnScale:
                    dragSingleBtn = btnScale;
                    break;
                case GizmoButton.BtnMove:
                    dragSingleBtn = btnMove;
                    break;
            }
  
            dragSingleBtn.transform.SetParent(transform.parent);
            contentPanel.gameObject.SetActive(false);
            mouseOffset = (dragSingleBtn.transform as RectTransform).anchoredPosition3D - Input.mousePosition;
            originMousePos = Input.mousePosition;
        }

        /// <summary>
        /// x is pinned to the mouse position at the start of the drag, so the button moves only
        /// vertically; with an offset of (10, -20) and a start at x 300, a mouse at (350, 450) puts
        /// the button at (310, 430).
        /// </summary>
        void DragSingleButton()
        {
            if(dragSingleBtn != null)
            {
                RectTransform rtrans = dragSingleBtn.transform as RectTransform;
                Vector3 mousePos = Input.mousePosition;
                mousePos.x = originMousePos.x;
                rtrans.anchoredPosition = mousePos + mouseOffset;
            }
        }

        /// <summary>
        /// The button goes back under ContentPanel, which is shown again; the move button gets
        /// btnMoveLocalPos and any other button gets btnScaleLocalPos.
        /// </summary>
        public void EndDragSingleButton()
        {
            if(dragSingleBtn != null)
            {                
                dragSingleBtn.transform.SetParent(contentPanel);
                contentPanel.gameObject.SetActive(true);
                var localPos = btnScaleLocalPos;
                if (dragSingleBtn == btnMove)
                {
                    localPos = btnMoveLocalPos;
                }
                dragSingleBtn.transform.localPosition = localPos;
                dragSingleBtn = null;
            }
        }

        void Update()
        {
            if(dragSingleBtn != null)
            {
                DragSingleButton();
            }
        }

        /// <summary>
        /// A button still being dragged sits under the menu's parent rather than under this object,
        /// so it would outlive the menu unless destroyed here.
        /// </summary>
        void OnDestroy()
        {
            if(dragSingleBtn != null)
            {
                GameObject.DestroyImmediate(dragSingleBtn.gameObject);
            }
        }

        Vector3 btnScaleLocalPos;
        Vector3 btnMoveLocalPos;

        void OnBtnRotateEnter(PointerEventData eventData)
        {
            if (onBtnRotateEnter != null)
            {                
                onBtnRotateEnter();

            }
        }

        void OnBtnRotateClick(PointerEventData eventData)
        {
            if (onBtnRotateClick != null && rotateEnabled)
            {
                onBtnRotateClick();
            }
        }

        void OnBtnRotateExit(PointerEventData eventData)
        {
            if (onBtnRotateExit != null)
                onBtnRotateExit();
        }

        void OnBtnScaleEnter(PointerEventData eventData)
        {
            if (onBtnScaleEnter != null)
                onBtnScaleEnter();
        }

        void OnBtnScaleExit(PointerEventData eventData)
        {
            if (onBtnScaleExit != null)
                onBtnScaleExit();
        }

        /// <summary>
        /// Down and up are both gated on scaleEnabled, so disabling scale between a press and its
        /// release means no up callback is sent.
        /// </summary>
        void OnBtnScaleDown(PointerEventData eventData)
        {
            if (onBtnScaleDown != null && scaleEnabled)
                onBtnScaleDown();
        }

        void OnBtnScaleUp(PointerEventData eventData)
        {
            if (onBtnScaleUp != null && scaleEnabled)
                onBtnScaleUp();
        }

        void OnBtnMoveEnter(PointerEventData eventData)
        {
            if (onBtnMoveEnter != null)
                onBtnMoveEnter();
        }

        void OnBtnMoveExit(PointerEventData eventData)
        {
            if (onBtnMoveExit != null)
                onBtnMoveExit();
        }

        void OnBtnMoveDown(PointerEventData eventData)
        {
            if (onBtnMoveDown != null && moveEnabled)
                onBtnMoveDown();
        }

        void OnBtnMoveUp(PointerEventData eventData)
        {
            if (onBtnMoveUp != null && moveEnabled)
                onBtnMoveUp();
        }
    }
}
