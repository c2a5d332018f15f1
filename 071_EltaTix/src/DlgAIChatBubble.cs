/*
 * Shows a chat bubble dialog above the current AI character and keeps it there every frame.
 * ShowContent opens the dialog, forwards the text and audio length to a ChatBubbleScroller that
 * OnEnter adds to the Container child, then positions the bubble; empty text closes the dialog
 * again. The position comes from the screen-space top edge of the character root's bounds,
 * converted into the follow canvas in Play state or the main canvas otherwise. Scroller and
 * container are static, so the static methods act on the dialog whose OnEnter ran last.
 */
using UnityEngine.UI;
using UnityEngine;
using System.Collections.Generic;
using SylaTec;
using PriviZo.MediaComponent;
using DG.Tweening;
using DG.Tweening.Core;
using UnityEngine.EventSystems;

namespace EltaTix
{
    [UIResInfo(ResPath = "ThirdPlugins/3DPPTEditor/dlgaichatbubble.ab")]
    public class DlgAIChatBubble : DlgBase
    {
        /// <summary>
        /// Static, so SetBubbleActive and ShowContent reach the scroller of the last dialog whose
        /// OnEnter ran; before any OnEnter it is null.
        /// </summary>
        static ChatBubbleScroller _scroller;
        RectTransform _mainCanvasRect;
        static Transform _container;

        /// <summary>
        /// Needs a GameObject named "Canvas" and a child named "Container"; a new
        /// ChatBubbleScroller is added to the container on each enter.
        /// </summary>
        protected override void OnEnter()
        {
            base.OnEnter();
            _mainCanvasRect = GameObject.Find("Canvas").transform as RectTransform;
            _container = transform.Find("Container");
            _scroller = transform.Find("Container").gameObject.AddComponent<ChatBubbleScroller>();
            AIManager.Instance.OnCurrentCharacterChanged += OnCurrentCharacterChanged;


            if (PPTStateManager.Instance.CurState == FSMStateEnum.Play)//与NDRender显示做同步
            {
                // Passing false to SetParent keeps the local position, rotation and scale relative
                // to the new parent.
                transform.SetParent(MediaResources.UIFollow.transform, false);
            }
            
        }

        protected override void OnExit()
        {
            AIManager.Instance.OnCurrentCharacterChanged -= OnCurrentCharacterChanged;
            base.OnExit();
        }

        /// <summary>
        /// Keeps the bubble following the character every frame.
        /// </summary>
        void Update()
        {
            UpdatePosition();
        }

        public static void SetBubbleActive(bool isActive)
        {
            _scroller.SetBubbleActive(isActive);
        }

        /// <summary>
        /// Returns the opened dialog, or null after logging an error. Content reaches the scroller
        /// before the empty check, so an empty string is still passed on before the dialog closes.
        /// </summary>
        public static DlgAIChatBubble ShowContent(string content,float audioLength,  bool enable = true)
        {


            DlgAIChatBubble dlg = UIManager.Instance.Open<DlgAIChatBubble>();

            if (dlg != null)
            {
                SetBubbleActive(enable);
                _scroller.ShowContent(content, audioLength);//防止切换角色时发生文本还在而动画已经停止还未切换角色
                dlg.UpdatePosition();
                if (string.IsNullOrEmpty(content))
                {
                    dlg.CloseSelf();
                }
            }
            else
            {
                global::LogHelper.Log("## Cs:DlgAIChatBubble , func: ShowContent, error:DlgAIChatBubble can't open.##", global::LogHelper.LogType.Error);
            }

            return dlg;

           
        }

        public void UpdatePosition()
        {
            SetPosition(AIManager.Instance.CurrentAI?.Root);
        }

        /// <summary>
        /// Does nothing without a character root or when the container is not a RectTransform.
        /// </summary>
        void SetPosition(GameObject go)
        {
            if (go == null)
                return;
            BasicOperation.GizmoControlBounds bounds = GetGizmo2DBounds(go);
            Vector2 result;
            if (PPTStateManager.Instance.CurState == FSMStateEnum.Play)//与NDRender显示做同步
            {
                RectTransformUtility.ScreenPointToLocalPointInRectangle(UIFollow.Instance.rect, bounds.upperCenter, UIFollow.Instance.uiCamera, out result);
            }
            else
            {
                RectTransformUtility.ScreenPointToLocalPointInRectangle(_mainCanvasRect, bounds.upperCenter, CameraManager.UICamera, out result);
            }
            // Rounding to whole units, e.g. (12.6, -3.4) to (13, -3), keeps the bubble on integer
            // positions.
            result = new Vector2((float)Mathf.RoundToInt(result.x), (float)Mathf.RoundToInt(result.y));

            RectTransform rectTransform = _container as RectTransform;
            if (rectTransform == null)
            {
                return;
            }
            float tHeight = rectTransform.sizeDelta.x;
            float tWidth = rectTransform.sizeDelta.y;
            Vector2 pivot = rectTransform.pivot;
            // Raises the container above the point by half its sizeDelta.y, rounded; 81 gives 40
            // because RoundToInt rounds .5 to the even number.
            _container.localPosition = new Vector2(result.x, result.y + Mathf.RoundToInt(tWidth * 0.5f));

        }

        /// <summary>
        /// Corner points are read as [2].x left, [3].x right, [0].y top and [1].y bottom, each edge
        /// pushed out by the gizmo padding. The offset removes the gizmo camera's viewport origin,
        /// e.g. rect.x 0.25 on a 1920-wide screen gives -480. A null object returns default bounds.
        /// </summary>
        BasicOperation.GizmoControlBounds GetGizmo2DBounds(GameObject go)
        {
            BasicOperation.GizmoControlBounds bounds2d = new BasicOperation.GizmoControlBounds();
            var myCamera = AIManager.Instance.RoleCamera;
            if (go != null)
            {
                float padding = BasicOperation.EasyGizmoManager.GIZMO_FRAME_PADDING;
                Vector2 offset = new Vector2((0f - BasicOperation.CameraManager.Instance.GizmoCam.rect.x) * Screen.width, (0f - BasicOperation.CameraManager.Instance.GizmoCam.rect.y) * Screen.height);

                List<Transform> items = new List<Transform>() { go.transform };
                Vector2[] cornorPositions = BasicOperation.BoundsManager.Instance.GetScreenCornorPoints(items);
                bounds2d.upperCenter = new Vector2((cornorPositions[2].x + cornorPositions[3].x) * 0.5f, cornorPositions[0].y + padding) + offset;
                bounds2d.middleRight = new Vector2(cornorPositions[3].x + padding, (cornorPositions[0].y + cornorPositions[1].y) * 0.5f) + offset;
                bounds2d.lowerCenter = new Vector2((cornorPositions[2].x + cornorPositions[3].x) * 0.5f, cornorPositions[1].y - padding) + offset;
                bounds2d.middleLeft = new Vector2(cornorPositions[2].x - padding, (cornorPositions[0].y + cornorPositions[1].y) * 0.5f) + offset;
                bounds2d.upperLeft = new Vector2(cornorPositions[2].x - padding, cornorPositions[0].y + padding) + offset;
                bounds2d.upperRight = new Vector2(cornorPositions[3].x + padding, cornorPositions[0].y + padding) + offset;
                bounds2d.lowerLeft = new Vector2(cornorPositions[2].x - padding, cornorPositions[1].y - padding) + offset;
                bounds2d.lowerRight = new Vector2(cornorPositions[3].x + padding, cornorPositions[1].y - padding) + offset;
                bounds2d.offset = offset;
            }
            return bounds2d;
        }


        bool IsInScreen(Vector3 position)
        {
            Vector3 screenPos = CameraManager.UICamera.WorldToViewportPoint(position);
            if (screenPos.x < 0f || screenPos.x > 1f || screenPos.y < 0f || screenPos.y > 1f)
            {
                return false;
            }
            else
            {
                return true;
            }
        }

        /// <summary>
        /// Closes the bubble when the current AI no longer has a character.
        /// </summary>
        void OnCurrentCharacterChanged(bool hasCharacter)
        {
            if (!hasCharacter)
            {//生成角色前删除气泡
                CloseSelf();
            }
        }
    }
}
