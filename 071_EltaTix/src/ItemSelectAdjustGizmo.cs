/*
 * Keeps a flat gizmo object sized, placed and turned to cover the on-screen bounds of one target
 * item, and recomputes this every frame in Update. SetItemTran sets the target and the main camera
 * and must be called first; with no target, Update does nothing. AdjustGizmo picks a depth from
 * the target's bounds points, reads the target's 2D gizmo bounds in screen space, and turns that
 * pixel rectangle into a world-space scale and position at that depth.
 */
using UnityEngine;
using BasicOperation;
using System.Collections.Generic;
using CanvasPlugin;
using PriviZo.ShapeComponent;
using PriviZo.DataProvider.BaseData;
using SylaTec;
using AppUtility = BasicOperation.AppUtility;
using MathfHelper = BasicOperation.MathfHelper;

namespace EltaTix
{
internal class ItemSelectAdjustGizmo : MonoBehaviour
{
    List<GameObject> _textObjs = new List<GameObject>();
    Transform _tran;
    Camera _camera;
    Transform _thisTran;


    void Start()
    {
        _thisTran = this.transform;
    }

    /// <summary>
    /// Replaces the one-entry list passed to GizmoGeneral.GetGizmo2DBounds, so only the latest
    /// target is measured; a null transform leaves the list empty.
    /// </summary>
    public void SetItemTran(Transform tran)
    {
        this._tran = tran;
        _textObjs.Clear();
        if (_tran != null)
        {
            _textObjs.Add(_tran.gameObject);
        }
        _camera = SylaTec.CameraManager.MainCamera;
    }

    void Update()
    {
        if (_tran != null)
        {
            AdjustGizmo();
        }
    }

    void AdjustGizmo()
    {
        Vector3[] realSizePos = BoundsManager.Instance.GetGObjPointsPos(_tran.gameObject);
        int maxPosIndex = -1;
        float maxDis = float.MinValue;
        Vector3 aimDir = _camera.transform.forward;
        Vector3 aimPos = _camera.transform.position;
        // Keeps the index of the bounds point farthest from its intersection point; if no point
        // intersects, the index stays -1 and the method returns without changing the gizmo.
        for (int i = 0; i < realSizePos.Length; i++)
        {
            Vector3 crossPoint = Vector3.zero;
            if (MathfHelper.CalPlaneLineIntersectPoint(aimDir, aimPos, aimDir, realSizePos[i], out crossPoint))
            {
                float dis = Vector3.Distance(realSizePos[i], crossPoint);
                if (dis > maxDis)
                {
                    maxDis = dis;
                    maxPosIndex = i;
                }
            }
        }

        if (maxPosIndex == -1)
            return;
        GizmoControlBounds control = GizmoGeneral.GetGizmo2DBounds(_textObjs);
        ViewCanvasComp viewCanvasComp = _camera.gameObject.GetComponent<ViewCanvasComp>();
        if (viewCanvasComp != null) {
            int width = Screen.width;
            int height = Screen.height;
            control.lowerLeft = viewCanvasComp.GetMousePosByCurView(control.lowerLeft.x, control.lowerLeft.y, width, height);
            control.lowerRight = viewCanvasComp.GetMousePosByCurView(control.lowerRight.x, control.lowerRight.y, width, height);
            control.upperLeft = viewCanvasComp.GetMousePosByCurView(control.upperLeft.x, control.upperLeft.y, width, height);
            control.upperRight = viewCanvasComp.GetMousePosByCurView(control.upperRight.x, control.upperRight.y, width, height);
        }

        float worldWidth = Vector2.Distance(control.upperLeft, control.upperRight);
        float worldHeight = Vector2.Distance(control.upperLeft, control.lowerLeft);
        Vector3 crossPoint2 = Vector3.zero;
        if (MathfHelper.CalPlaneLineIntersectPoint(aimDir, realSizePos[maxPosIndex], aimDir, aimPos, out crossPoint2))
        {
            float dis = Vector3.Distance(crossPoint2, aimPos);
            Vector3[] screenScale = AppUtility.GetCorners(_camera, dis);
            // World size is the view width at depth dis times the share of the gizmo camera's
            // viewport pixels that the bounds cover: a 10-unit view, 200-pixel bounds, a
            // 1000-pixel screen and rect width 1 give x = 10 × 200 / 1000 = 2.
            float x = Vector3.Distance(screenScale[0], screenScale[1]) * (worldWidth / (Screen.width * BasicOperation.CameraManager.Instance.GizmoCam.rect.width));
            float y = Vector3.Distance(screenScale[0], screenScale[2]) * (worldHeight / (Screen.height * BasicOperation.CameraManager.Instance.GizmoCam.rect.height));
            var localScale = AppUtility.GetParentScale(_tran);
            // The size is divided by the target's parent scale and its own local scale before it
            // becomes this object's local scale; z stays at 0.0001 so the gizmo stays flat.
            _thisTran.localScale = new Vector3(x / localScale.x / _tran.localScale.x,
                y / localScale.y / _tran.localScale.y, 0.0001f);
            // The centre is the midpoint of the upper-left and lower-right corners, each minus
            // control.offset, placed at the same depth used for the scale.
            Vector2 center = (control.upperLeft - control.offset + control.lowerRight - control.offset) * 0.5f;
                _thisTran.position = _camera.ScreenToWorldPoint(new Vector3(center.x, center.y, Vector3.Distance(crossPoint2, aimPos)));
                    _thisTran.LookAt(_camera.transform);
                _thisTran.rotation = _camera.transform.rotation;
            }
    }
}
}
