/*
 * Drives a side panel that slides sideways by its own width to show or hide an education resource
 * list, switched by a collapse button and an expand button. OnEnter caches the child parts and
 * wires the buttons, Start parks the panel collapsed, and each click starts a 0.5-second DOTween
 * slide whose completion callback swaps which button is visible. moveDirect and moveTargetX record
 * the slide in progress, so SetMoveOverState can cut it short on disable or resize and jump
 * straight to the end state. It also places a chapter info view beside the panel when the added
 * ResourcesRightMenuView calls back.
 */
using DG.Tweening;
using SylaTec;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace EltaTix
{
    [UIResInfo(ResPath = "ThirdPlugins/3DPPTEditor/edureslist.ab")]
    public class DlgEduResList : DlgFocusable
    {
        private Image _contanerBG = null;
        private RectTransform _eduContainer = null;
        /// <summary>
        /// Local x the panel is sliding to, or last came to rest at; Start and SetMoveOverState
        /// snap the panel to it.
        /// </summary>
        private float moveTargetX = 0f;
        /// <summary>
        /// Direction of the slide in progress; it goes back to NoMove when a slide ends or is cut
        /// short.
        /// </summary>
        private MoveDirect moveDirect = MoveDirect.NoMove;

        enum MoveDirect
        {
            NoMove,
            Collapse,
            Expand
        }
        /// <summary>
        /// Tween of the current slide; it is non-null only while a slide runs, which is how the
        /// click handlers ignore clicks mid-slide.
        /// </summary>
        private Tweener tweenerResList;
        private Button btnResListCollapse;
        private Button btnResListExpand;
        protected override void OnEnter()
        {
            base.OnEnter();
            _contanerBG = GetComponent<Image>();
            _eduContainer = transform.Find("EduResTypesContainer") as RectTransform;
            btnResListCollapse = transform.Find("PanelControl/BtnCollapse").GetComponent<Button>();
            btnResListCollapse.onClick.AddListener(OnBtnResListCollapseClick);
            btnResListExpand = transform.Find("PanelControl/BtnExpand").GetComponent<Button>();
            btnResListExpand.onClick.AddListener(OnBtnResListExpandClick);
            // The added view reports chapter views through this callback, so they can be placed
            // relative to this panel.
            ResourcesRightMenuView eduResListView = gameObject.AddComponent<ResourcesRightMenuView>();
            eduResListView.onUpdateChapteInfoPosition = UpdateChapterInfoPosition;
        }
        protected override void OnExit()
        {
            base.OnExit();
            // Only a tween that is still playing is killed here; Kill(true) completes it first.
            if (tweenerResList != null && tweenerResList.IsPlaying())
            {
                tweenerResList.Pause();
                tweenerResList.Kill(true);
                tweenerResList = null;
            }
        }
        protected override void OnDisable()
        {
            base.OnDisable();
            // Disabling mid-slide finishes the slide at once rather than leaving the panel
            // part-way.
            SetMoveOverState();

        }
        protected override void Start()
        {
            base.Start();
            var rf = transform as RectTransform;
            // The collapsed resting place is one panel width right of the authored position: x
            // 1000 and width 300 give 1300, and the panel is snapped there so it starts hidden.
            this.moveTargetX = rf.localPosition.x + rf.rect.width;

            btnResListCollapse.gameObject.SetActive(false);
            btnResListExpand.gameObject.SetActive(true);
            ShowContainer(false);
            if (transform.localPosition.x != moveTargetX)
            {
                transform.localPosition = new Vector3(moveTargetX, transform.localPosition.y, transform.localPosition.z);
            }
        }

        // 防止无空闲位置添加折叠和展开按钮
        public void EnableEduResListCollapse(bool enable)
        {
            // Only the collapse button is toggled; the expand button is left as it is.
            btnResListCollapse.gameObject.SetActive(enable);
        }

        private void OnBtnResListExpandClick()
        {
            // Clicks during a running slide are ignored.
            if (tweenerResList == null)
            {
                // The container is shown before the slide, so its content is visible as it moves
                // in.
                ShowContainer(true);
                var rf = transform as RectTransform;
                this.moveDirect = MoveDirect.Expand;
                // The target is taken from the current position, so expand and collapse must
                // alternate for the panel to return to the same two spots.
                this.moveTargetX = rf.localPosition.x - rf.rect.width;
                tweenerResList = rf.DOLocalMoveX(moveTargetX, 0.5f).OnComplete(() =>
                {
                    this.moveDirect = MoveDirect.NoMove;
                    tweenerResList = null;
                    btnResListCollapse.gameObject.SetActive(true);
                    btnResListExpand.gameObject.SetActive(false);

                });
            }
        }
        private void OnBtnResListCollapseClick()
        {
            if (tweenerResList == null)
            {
                var rf = transform as RectTransform;
                this.moveDirect = MoveDirect.Collapse;
                // The container stays visible during the slide and is hidden only in the
                // completion callback.
                this.moveTargetX = rf.localPosition.x + rf.rect.width;
                tweenerResList = rf.DOLocalMoveX(moveTargetX, 0.5f).OnComplete(() =>
                {
                    this.moveDirect = MoveDirect.NoMove;
                    tweenerResList = null;
                    btnResListCollapse.gameObject.SetActive(false);
                    btnResListExpand.gameObject.SetActive(true);
                    ShowContainer(false);
                });
            }
        }
        /// <summary>
        /// 更新章节信息面板位置
        /// </summary>
        private void UpdateChapterInfoPosition(RectTransform chapterView)
        {
            try
            {
                if(chapterView != null) {
                    var resTypesListRt = transform as RectTransform;
                    Vector3[] fourCornersArray = new Vector3[4];
                    // GetWorldCorners fills bottom-left, top-left, top-right, bottom-right, so
                    // entries 1 and 2 are this panel's top edge.
                    resTypesListRt.GetWorldCorners(fourCornersArray);
                    //获取章节信息面板左下角的坐标值
                    Vector2 chapterInfoPos = Vector2.zero;
                    Vector2 p1 = RectTransformUtility.WorldToScreenPoint(CameraManager.UICamera, fourCornersArray[1]);
                    Vector2 p2 = RectTransformUtility.WorldToScreenPoint(CameraManager.UICamera, fourCornersArray[2]);
                    // x sits one panel width left of the panel's left edge, less half the chapter
                    // view width, truncated to whole pixels: p1.x 1500, p2.x 1800 and a 200-wide
                    // view give 1500 - 300 - 100 = 1100.
                    chapterInfoPos.x = (int)(p1.x - Mathf.Abs((p2.x - p1.x)) - chapterView.sizeDelta.x / 2);
                    // y is the panel's top edge in screen pixels.
                    chapterInfoPos.y = (int)p1.y;
                    chapterView.anchoredPosition = chapterInfoPos;
                }
                
            }catch(System.Exception e)
            {
                // A failure is only logged, so the view keeps its previous position.
                Debug.LogError("DlgEduResList :: UpdateChapterInfoPosition :: " + e.Message);
            }
        }
        private void OnRectTransformDimensionsChange()
        {
            // A size change mid-slide finishes the slide at once, as on disable.
            SetMoveOverState();
        }


        private void SetMoveOverState()
        {
            // Kill(true) completes the tween before removing it.
            if(tweenerResList!= null)
            {
                tweenerResList.Pause();
                tweenerResList.Kill(true);
                tweenerResList = null;
            }
            tweenerResList = null;
            // Buttons and container take the end state of the direction that was moving; with
            // NoMove they are left unchanged.
            if (moveDirect == MoveDirect.Collapse)
            {

                if (btnResListCollapse != null)
                {
                    btnResListCollapse.gameObject.SetActive(false);
                }
                if (btnResListExpand != null)
                {
                    btnResListExpand.gameObject.SetActive(true);
                }
                ShowContainer(false);
            }
            else if (moveDirect == MoveDirect.Expand)
            {
                if (btnResListCollapse != null)
                {
                    btnResListCollapse.gameObject.SetActive(true);
                }
                if (btnResListExpand != null)
                {
                    btnResListExpand.gameObject.SetActive(false);
                }
                ShowContainer(true);
            }
            // The panel is placed at moveTargetX whether or not anything was moving.
            if (transform.localPosition.x != moveTargetX)
            {
                transform.localPosition = new Vector3(moveTargetX, transform.localPosition.y, transform.localPosition.z);
            }
            this.moveDirect = MoveDirect.NoMove;
        }

        private void ShowContainer(bool show)
        {
            // Hides both the child container and this object's background image, leaving the
            // buttons under PanelControl visible.
            _eduContainer?.gameObject.SetActive(show);
            if (_contanerBG != null)
            {
                _contanerBG.enabled = show;
            }
        }

    }
}
