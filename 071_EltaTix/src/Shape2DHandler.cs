/*
 * Mouse handler for 2D SVG shapes. Hit tests always report a hit. The shape is rebuilt with
 * Fresh(false) on every scaling step and again when scaling ends, so its geometry follows the
 * gizmo's size changes. Start records the transform, shared mesh and vertex stream of each
 * SVGImage under the object.
 */
using UnityEngine;
using SVGImporter;
using System.Collections.Generic;
using BasicOperation;
using PriviZo.ShapeComponent;
using GizmoOperateDirection = PriviZo.Form.GizmoOperateDirection;
using PrevScaleInfo = PriviZo.ShapeComponent.PrevScaleInfo;
namespace EltaTix
{
    public sealed class Shape2DHandler : PPTMouseEventHandler
    {
        /// <summary>
        /// meshParent, meshs and uivertex are filled in Start in the same order, so index i in each
        /// refers to the same SVGImage.
        /// </summary>
        Transform[] meshParent;
        Mesh[] meshs;
        public override bool IsGameObjectSelected(Vector3 screenPoint, Camera selectCam,
            out Vector3 selectionWorldPoint, bool bPreciseInterSect = false)
        {
            selectionWorldPoint = Vector3.zero;
            return true;
        }

        public override bool IsGameObjectSelectedInBox(Vector2 rectStart, Vector2 rectEnd, Camera cam)
        {
            return true;
        }

        List<UIVertex[]> uivertex = new List<UIVertex[]>();
        public void Start()
        {
            SVGImage[] svgImage = gameObject.transform.GetComponentsInChildren<SVGImage>();
            if (svgImage!=null)
            {
                meshParent = new Transform[svgImage.Length];
                meshs = new Mesh[svgImage.Length];
                for (int i = 0; i < svgImage.Length; i++)
                {
                    meshParent[i] = svgImage[i].transform;
                    meshs[i] = svgImage[i].GetSharedMesh();
                    UIVertex[] uiver = svgImage[i].GetVertexStream();
                    uivertex.Add(uiver);
                }
            }
        }

        #region IScaling Members

        /// <summary>
        /// Returns a fresh PrevScaleInfo, the same as the base default.
        /// </summary>
        public override PrevScaleInfo OnPrevScalingObject(PriviZo.DataProvider.BaseData.BaseInstance item, GizmoOperateDirection dragDirection)
        {
            PrevScaleInfo info = new PrevScaleInfo();
            return info;
        }

        /// <summary>
        /// Refreshing on each step, not only at the end, keeps the shape's mesh matching the size
        /// while dragging; an item whose Root is null is skipped.
        /// </summary>
        public override void OnScalingObject(PriviZo.DataProvider.BaseData.BaseInstance item, Vector2 prevScale, Vector2 afterScale, GizmoOperateDirection operateDirection)
        {
            if (item != null && item.Root != null)
            {
                (item as ItemShape2D).Fresh(false);
            }
        }

        /// <summary>
        /// The final refresh needs only a non-null item.
        /// </summary>
        public override void OnScalingOver(PriviZo.DataProvider.BaseData.BaseInstance item, GizmoOperateDirection operateDirection)
        {
            if (item != null)
            {
                (item as ItemShape2D).Fresh(false);
            }
        }

        #endregion

        public override OperateGizmoTypes GetOperateGizmoType()
        {
            return OperateGizmoTypes.CameraGizmo;
        }

        public override ObjectType GetObjectType()
        {
            return ObjectType.Object2D;
        }
    }
}
