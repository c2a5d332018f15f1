/*
 * Keeps a UI rect, stalkerRect, sized to and placed beside a tracked object's on-screen footprint
 * each frame. LateUpdate fills the shared fourCornersArray with the target's screen-space bounds.
 * For a RectTransform these come from its world corners; otherwise they are the min/max of the
 * mesh vertices projected by the main camera, with optional remapping through a ViewCanvasComp.
 * CheckUpdateStalkerRect decides whether to rebuild, and UpdateStalkerRect anchors the rect in
 * UIFollow's canvas, sizes it, offsets it and pushes it inside UIFollow.ScreenAreaBounds via
 * RestrictStalker. RestrictStalker overwrites fourCornersArray with the stalker's own corners, so
 * the target's bounds are valid only until then.
 */
using UnityEngine;

namespace PriviZo.MediaComponent
{
    public class UIStalkers : MonoBehaviour
    {
        private Transform mTrans;
        public Transform cachedTransform { get { if (mTrans == null) mTrans = transform; return mTrans; } }
        /// <summary>
        /// 是否每一帧都计算stalker rect
        /// </summary>
        public bool forceUpdateStalkerRect = true;
        /// <summary>
        /// 需要跟踪目标
        /// </summary>
        public Transform tracked;

        /// <summary>
        /// Shared four-point buffer: it holds the target's screen bounds after LateUpdate and the
        /// stalker's screen corners after RestrictStalker.
        /// </summary>
        private Vector3[] fourCornersArray = new Vector3[4];
        private float stalkersRectWidth = 0;
        private Vector3 stalkerPosition = Vector3.zero;

        private Transform lastTracked = null;
        private RectTransform lastStalkerRect = null;
        /// <summary>
        /// Subtracted from the measured width and from the rect's current height before the size is
        /// applied, so a 500-unit-wide footprint gives a requested width of 380.
        /// </summary>
        private float _offsetX = 120;
        private float _offsetY = 20;

        /// <summary>
        /// 是否设置长度
        /// </summary>
        /// <param name="sizeDelta"></param>
        /// <returns></returns>
        public delegate Vector2 SetStalkerRectSizeDelta(Vector2 sizeDelta);
        /// <summary>
        /// 是否设置长度
        /// </summary>
        public  SetStalkerRectSizeDelta OnSetStalkerRectSizeDelta;

        /// <summary>
        /// 更新ui之前
        /// </summary>
        public delegate void OnBeforeUpdateRectCallback();
        /// <summary>
        /// 更新ui之前
        /// </summary>
        public OnBeforeUpdateRectCallback OnBeforeUpdateRect;
        /// <summary>
        /// 更新ui之后
        /// </summary>
        public delegate void OnAfterUpdateRectCallback();
        /// <summary>
        /// 更新ui之后
        /// </summary>
        public OnAfterUpdateRectCallback OnAfterUpdateRect;

        Plane planeFaceCamera = new Plane(Vector3.forward, Vector3.zero);
        Vector3[] stalkerLocalCorners = new Vector3[4];

        /// <summary>
        /// UI投影相机
        /// </summary>
        Transform uiCamera;

        /// <summary>
        /// 尾巴渲染的ui
        /// </summary>
        public RectTransform stalkerRect;
        /// <summary>
        /// ui Camera所在的画布
        /// </summary>
        RectTransform trackedRoot;

        void Awake()
        {
            // Needs a camera tagged MainCamera when the component awakes; its transform's
            // hasChanged flag later drives updates, and its GameObject is searched for a
            // ViewCanvasComp.
            uiCamera = Camera.main.transform;
        }

        void GetScreenPoint(Vector3[] fourCornersArray, Camera camera)
        {
            for (int i = 0; i < fourCornersArray.Length; i++)
            {
                // WorldToScreenPoint returns a Vector2, so each stored corner ends up with z = 0;
                // the world positions in the array are replaced in place.
                fourCornersArray[i] = RectTransformUtility.WorldToScreenPoint(camera, fourCornersArray[i]);
                if (uiCamera != null)
                {
                    // Looked up again for each corner on every call; when the component is
                    // present, the raw screen position is passed with the width and height of
                    // UIFollow's rect, and the returned point is stored instead.
                    CanvasPlugin.ViewCanvasComp viewCanvasComp = uiCamera.gameObject.GetComponent<CanvasPlugin.ViewCanvasComp>();
                    if (viewCanvasComp != null)
                    {
                        fourCornersArray[i] = viewCanvasComp.GetScreenPos(fourCornersArray[i].x, fourCornersArray[i].y, UIFollow.Instance.rect.rect.width, UIFollow.Instance.rect.rect.height);
                    }
                }
            }
        }

        Vector2 SelectScreenPoint(Vector3[] fourCornersArray)
        {
            // Takes the component-wise minimum, which need not be one of the inputs: corners
            // (100,300) and (400,200) give (100,200).
            Vector3 pos = Vector3.one * float.MaxValue;
            for (int i = 0; i < fourCornersArray.Length; i++)
            {
                pos = Vector3.Min(pos, fourCornersArray[i]);
            }
            return pos;
        }

        void LateUpdate()
        {
            // activeSelf checks only the target's own flag, so a target under an inactive parent
            // is still tracked.
            if (tracked != null && tracked.gameObject.activeSelf)
            {
                // A RectTransform target uses its rect's four world corners; any other Transform
                // must carry a MeshFilter, whose vertices give the bounds.
                if (tracked is RectTransform)
                {
                    tracked.GetComponent<RectTransform>().GetWorldCorners(fourCornersArray);
                    GetScreenPoint(fourCornersArray, Camera.main);
                }
                else
                {
                    GetTransSizetInScreen(tracked);
                }  
                CheckUpdateStalkerRect();
            }
        }

        void SetStalkerRect(Vector2 sizeDelta)
        {
            //获取在rect画布中左终点的位置
            Vector2 pos1 = Vector2.zero;
            // The two ScreenAreaBounds points are converted into UIFollow's canvas space, and
            // their distance becomes the widest allowed stalker; points 800 units apart cap a
            // requested width of 900 at 800.
            RectTransformUtility.ScreenPointToLocalPointInRectangle(UIFollow.Instance.rect, UIFollow.Instance.ScreenAreaBounds[(int)UIFollow.PointPos.LeftTop],
                UIFollow.Instance.uiCamera,out pos1);
            //获取在rect画布中左右点的位置
            Vector2 pos2 = Vector2.zero;
            RectTransformUtility.ScreenPointToLocalPointInRectangle(UIFollow.Instance.rect, UIFollow.Instance.ScreenAreaBounds[1],
                UIFollow.Instance.uiCamera, out pos2);
            float newDis = Vector2.Distance(pos1, pos2);
            //限制,不能大于屏幕的长宽
            if (sizeDelta.x > newDis)
                sizeDelta.x = newDis;
            //是否需要设置长度
            if (OnSetStalkerRectSizeDelta != null)
                sizeDelta = OnSetStalkerRectSizeDelta(sizeDelta);
            //尾巴的长度
            stalkerRect.sizeDelta = sizeDelta;
        }

        int RestrictStalker(RectTransform stalker, Vector2[] area)
        {
            // Local corners give reference points in the stalker's own space, and its world
            // corners become screen points through UIFollow's camera so they can be compared with
            // the area bounds.
            stalker.GetLocalCorners(stalkerLocalCorners);
            stalker.GetWorldCorners(fourCornersArray);
            GetScreenPoint(fourCornersArray, UIFollow.Instance.uiCamera);
            // Reads stalkerRect rather than the stalker argument; the only caller passes
            // stalkerRect, so both are the same rect.
            Vector3 pos = stalkerRect.localPosition;
            int n = 0;
            //检查尾巴是否超出左边
            if (fourCornersArray[(int)UIFollow.PointPos.LeftTop].x <= area[(int)UIFollow.PointPos.LeftTop].x)
            {
                // Each crossed side sets the bit at the PointPos index of the corner tested, so
                // the returned mask tells which sides were corrected; 0 means none.
                n |= (1 << (int)UIFollow.PointPos.LeftTop);
                Vector3 worldPos = fourCornersArray[(int)UIFollow.PointPos.LeftTop];
                worldPos.x = area[(int)UIFollow.PointPos.LeftTop].x;
                Vector2 localPos = Vector2.zero;
                RectTransformUtility.ScreenPointToLocalPointInRectangle(stalkerRect, worldPos, UIFollow.Instance.uiCamera, out localPos);

                Vector3 deltaPos = Vector3.right * Vector2.Distance(localPos, stalkerLocalCorners[(int)UIFollow.PointPos.LeftTop]);
                pos += deltaPos;
            }
            //check top
            if (fourCornersArray[(int)UIFollow.PointPos.LeftBottom].y >= area[(int)UIFollow.PointPos.LeftTop].y)
            {
                n |= (1 << (int)UIFollow.PointPos.LeftBottom);
              
                Vector3 worldPos = fourCornersArray[(int)UIFollow.PointPos.LeftBottom];
                worldPos.y = area[(int)UIFollow.PointPos.LeftTop].y;
                Vector2 localPos = Vector2.zero;
                RectTransformUtility.ScreenPointToLocalPointInRectangle(stalkerRect, worldPos, UIFollow.Instance.uiCamera, out localPos);

                Vector3 deltaPos = -Vector3.up * Vector3.Distance(localPos, stalkerLocalCorners[(int)UIFollow.PointPos.LeftBottom]);
                pos += deltaPos;
            }
            //check right
            if (fourCornersArray[(int)UIFollow.PointPos.RightBottom].x >= area[1].x)
            {
                n |= 1 << ((int)UIFollow.PointPos.RightBottom);
             
                Vector3 worldPos = fourCornersArray[(int)UIFollow.PointPos.RightBottom];
                worldPos.x = area[1].x;
                Vector2 localPos = Vector2.zero;
                RectTransformUtility.ScreenPointToLocalPointInRectangle(stalkerRect, worldPos, UIFollow.Instance.uiCamera, out localPos);

                Vector3 deltaPos = -Vector3.right * Vector3.Distance(localPos, stalkerLocalCorners[(int)UIFollow.PointPos.RightBottom]);
                pos += deltaPos;
            }
            //check bottom
            if (fourCornersArray[(int)UIFollow.PointPos.RightTop].y <= area[(int)UIFollow.PointPos.RightBottom].y)
            {
                n |= 1 << ((int)UIFollow.PointPos.RightTop);
                Vector3 worldPos = fourCornersArray[(int)UIFollow.PointPos.RightTop];
                worldPos.y = area[(int)UIFollow.PointPos.RightBottom].y;
                Vector2 localPos = Vector2.zero;
                RectTransformUtility.ScreenPointToLocalPointInRectangle(stalkerRect, worldPos, UIFollow.Instance.uiCamera, out localPos);

                Vector3 deltaPos = Vector3.up * Vector3.Distance(localPos, stalkerLocalCorners[(int)UIFollow.PointPos.RightTop]);
                pos += deltaPos;
            }
            stalkerRect.localPosition = pos;
            return n;
        }
        /// <summary>
        /// 检查是否更新stalker rect
        /// </summary>
        void CheckUpdateStalkerRect()
        {
            // The checks run in priority order and at most one branch fires per frame: a new
            // target first, then a new stalker rect, then movement of the target, the main camera
            // or this object.
            if (lastTracked != tracked)
            {
                lastTracked = tracked;
                UpdateStalkerRect();
            }
            else if (lastStalkerRect != stalkerRect)
            {
                lastStalkerRect = stalkerRect;
                UpdateStalkerRect();
            }
            else if (tracked.hasChanged || uiCamera.hasChanged || cachedTransform.hasChanged)
            {
                UpdateStalkerRect();
                // The flags are cleared only in this branch, so a target or rect swap leaves them
                // set and the next frame can rebuild again here.
                tracked.hasChanged = false;
                uiCamera.hasChanged = false;
                cachedTransform.hasChanged = false;
            }
            else if (forceUpdateStalkerRect)
            {
                UpdateStalkerRect();
            }
        }
        void UpdateStalkerRect()
        {
            // With no stalkerRect nothing happens, and neither callback runs.
            if(stalkerRect != null)
            {
                if (OnBeforeUpdateRect != null)
                    OnBeforeUpdateRect();
                //获取离屏幕最近的点,这个是确定角标的位置
                Vector2 nearestScreenPoint = SelectScreenPoint(fourCornersArray);
                Vector2 stalkerLocalPosition = Vector2.zero;
                RectTransformUtility.ScreenPointToLocalPointInRectangle(
                    UIFollow.Instance.rect, nearestScreenPoint, UIFollow.Instance.uiCamera, out stalkerLocalPosition);
                stalkerRect.localPosition = stalkerLocalPosition;
                //获取在rect画布中左终点的位置
                Vector2 pos1 = Vector2.zero;
                RectTransformUtility.ScreenPointToLocalPointInRectangle(UIFollow.Instance.rect, fourCornersArray[(int)UIFollow.PointPos.LeftTop],
                    UIFollow.Instance.uiCamera, out pos1);
                //获取在rect画布中左右点的位置
                Vector2 pos2 = Vector2.zero;
                RectTransformUtility.ScreenPointToLocalPointInRectangle(UIFollow.Instance.rect, fourCornersArray[(int)UIFollow.PointPos.RightTop],
                   UIFollow.Instance.uiCamera, out pos2);
                //获取长度
                stalkersRectWidth = Vector2.Distance(pos1, pos2);

                // The requested size is the measured width and the rect's current height, each
                // reduced by its offset; SetStalkerRect may clamp the width and the hook may
                // replace both values.
                SetStalkerRect(new Vector2(stalkersRectWidth - _offsetX, stalkerRect.sizeDelta.y - _offsetY));

                // Shifts the rect right by half the measured width, taken before offsets, and down
                // by half the height just applied.
                stalkerRect.localPosition = new Vector3(stalkerRect.localPosition.x + stalkersRectWidth / 2, stalkerRect.localPosition.y - stalkerRect.sizeDelta.y / 2, stalkerRect.localPosition.z);

                RestrictStalker(stalkerRect, UIFollow.Instance.ScreenAreaBounds);
                if (OnAfterUpdateRect != null)
                    OnAfterUpdateRect();
            }
  
        }

        void GetTransSizetInScreen(Transform trans)
        {
            // Vertices are read in mesh space, moved to world space with TransformPoint and
            // projected by the main camera, with the same ViewCanvasComp remapping that
            // GetScreenPoint uses.
            var tmp = trans.GetComponent<MeshFilter>();
            var balls = tmp.mesh.vertices;

            for (int i = 0; i < balls.Length; i++)
            {
                balls[i] = trans.TransformPoint(balls[i]);
                Vector2 screenPoint = RectTransformUtility.WorldToScreenPoint(Camera.main, balls[i]);
                if (uiCamera != null)
                {
                    CanvasPlugin.ViewCanvasComp viewCanvasComp = uiCamera.gameObject.GetComponent<CanvasPlugin.ViewCanvasComp>();
                    if (viewCanvasComp != null)
                    {
                        screenPoint = viewCanvasComp.GetScreenPos(screenPoint.x, screenPoint.y, UIFollow.Instance.rect.rect.width, UIFollow.Instance.rect.rect.height);
                    }
                }
                balls[i] = screenPoint;
            }
            CalculateBoundsOfPosInWorld(balls);
           
        }

        private void CalculateBoundsOfPosInWorld(Vector3[] balls)
        {
            float minX = float.MaxValue;
            float maxX = float.MinValue;
            float minY = float.MaxValue;
            float maxY = float.MinValue;
            for (int j = 0; j < balls.Length; j++)
            {
                if (balls[j].x < minX)
                {
                    minX = balls[j].x;
                }
                if (balls[j].x > maxX)
                {
                    maxX = balls[j].x;
                }
                if (balls[j].y < minY)
                {
                    minY = balls[j].y;
                }
                if (balls[j].y > maxY)
                {
                    maxY = balls[j].y;
                }

            }
            // Corners run clockwise from bottom-left in screen space (y up), the order
            // GetWorldCorners uses, so later code indexes both kinds of target alike. x from 100
            // to 400 and y from 200 to 300 give (100,200), (100,300), (400,300), (400,200).
            fourCornersArray[0] = new Vector2(minX, minY);
            fourCornersArray[1] = new Vector2(minX, maxY);
            fourCornersArray[2] = new Vector2(maxX, maxY);
            fourCornersArray[3] = new Vector2(maxX, minY);
        }
    }
}
