/*
 * Turns gizmo manipulations and mouse drags of items into undoable edits. Each start (2D gizmo
 * begin, 3D gizmo begin, mouse drag start) stores each affected item's local position, rotation,
 * scale, width and height in a component on its root. The matching end compares those values with
 * the item's current transform and pushes all changed items as one grouped undo operation, then
 * snapshots the pages involved. Start must come before end for an item, since end skips items that
 * carry no stored record. Mouse drag ends also log a statistic chosen by the modifier keys held.
 */
using System.Collections.Generic;
using PriviZo.DataProvider.BaseData;
using UnityEngine;
using Autofac;
using BasicOperation;
using System;
using PriviZo.PPTPage;
using PriviZo.UndoRedo;
using SylaTec;
using SylaTec.UndoRedoOperations;
using PriviZo.Statistic;

namespace EltaTix
{
    /// <summary>
    /// Each RegistListener call adds the drag handlers again with +=, so pair every RegistListener
    /// with one RemoveListener to avoid duplicate records.
    /// </summary>
    [RegisterAttribute(Singleton = true)]
    class DealItemBasicOperation
    {
        /// <summary>
        /// Start state kept on the item root so it is found again by the end callback; the
        /// component is not removed afterwards, so the next start reuses and overwrites it.
        /// </summary>
        private class GizmoItemTransfromInfo : MonoBehaviour
        {
            [NonSerialized]
            public Vector3 position;

            [NonSerialized]
            public Vector3 rotation;

            [NonSerialized]
            public Vector3 scale;

            [NonSerialized]
            public float width;

            [NonSerialized]
            public float height;
        }

        public void RegistListener()
        {
            OperationManager.Instance.AddGizmo2DEventListener(OnGizmo2DEventInvoke);
            OperationManager.Instance.AddGizmo3DEventListener(OnGizmo3DEventInvoke);

            BasicOperationModule.Instance.OnMouseDragStart += OnMouseDragStart;
            BasicOperationModule.Instance.OnMouseDragEnd += OnMouseDragEnd;
        }
        public void RemoveListener()
        {
            OperationManager.Instance.RemoveGizmo2DEventListener(OnGizmo2DEventInvoke);
            OperationManager.Instance.RemoveGizmo3DEventListener(OnGizmo3DEventInvoke);

            BasicOperationModule.Instance.OnMouseDragStart -= OnMouseDragStart;
            BasicOperationModule.Instance.OnMouseDragEnd -= OnMouseDragEnd;
        }

        //------------   针对2d物件操作 -------------
        private void OnGizmo2DEventInvoke(GizmoKind gizmoKind, GizmoEventType gizmoEventType)
        {
            // Starts records for the 2D selection at the beginning of any 2D gizmo operation.
            if (GizmoEventType.OnBeginOperation == gizmoEventType)
            {
                OnStartRecord(DependencyInjection.Container.Resolve<SylaTec.ItemSelection>().GetSelected2DItems());
            }
            else if (GizmoEventType.OnIsStop == gizmoEventType)
            {
                // Non-scale-cursor gizmos close their record on stop and log a corner-drag
                // statistic, while the scale cursors close theirs on cancel instead, so each gizmo
                // kind closes its record on only one of the two events.
                if (!IsShortcutHandle(gizmoKind))
                {
                    OnEndRecord(DependencyInjection.Container.Resolve<SylaTec.ItemSelection>().GetSelected2DItems());
                    StatisticManager.Instance.StatisticEvent(StatisticEventImpl.Instance.statisticData[StatisticEventType.ShortCut_Resource_DragItemCorner]);
                }
            }
            else if (GizmoEventType.OnCanceOperation == gizmoEventType)
            {
                if (IsShortcutHandle(gizmoKind))
                {
                    OnEndRecord(DependencyInjection.Container.Resolve<SylaTec.ItemSelection>().GetSelected2DItems());
                }
            }
        }

        /// <summary>
        /// True for the eight scale cursor kinds listed; these are the ones whose record closes on
        /// cancel rather than on stop.
        /// </summary>
        private bool IsShortcutHandle(GizmoKind gizmoKind)
        {
            return gizmoKind == GizmoKind.ScaleMoveCursor ||
                gizmoKind == GizmoKind.ScaleMoveCursor3 || gizmoKind == GizmoKind.ScaleLeftCursor ||
                gizmoKind == GizmoKind.ScaleRightCursor || gizmoKind == GizmoKind.ScaleUpCursor ||
                 gizmoKind == GizmoKind.ScaleUpLeftCursor || gizmoKind == GizmoKind.ScaleUpRightCursor
                 || gizmoKind == GizmoKind.ScaleDownCursor;
        }

        //-------------   针对3d物件操作 -------------
        private void OnGizmo3DEventInvoke(Gizmo3DKind gizmoKind, GizmoEventType gizmoEventType, GameObject gameObject)
        {
            // A 3D gizmo acts on the single object passed in, wrapped in a one-item list so it
            // goes through the same record methods as a selection; cancel and other event types
            // are ignored here.
            if (GizmoEventType.OnBeginOperation == gizmoEventType)
            {
                List<BaseInstance> selectedItems = new List<BaseInstance>();
                selectedItems.Add(GalroRo.FileManager.Instance.GetItem(gameObject));
                OnStartRecord(selectedItems);
            }
            else if (GizmoEventType.OnIsStop == gizmoEventType)
            {
                List<BaseInstance> selectedItems = new List<BaseInstance>();
                selectedItems.Add(GalroRo.FileManager.Instance.GetItem(gameObject));
                OnEndRecord(selectedItems);
            }
        }

        private void OnMouseDragStart(object sender, EventArgs e)
        {
            // Mouse drags record the whole selection from GetSelectedItems rather than the 2D-only
            // list used for 2D gizmos.
            OnStartRecord(DependencyInjection.Container.Resolve<SylaTec.ItemSelection>().GetSelectedItems());
        }

        private void OnMouseDragEnd(object sender, EventArgs e)
        {
            OnEndRecord(DependencyInjection.Container.Resolve<SylaTec.ItemSelection>().GetSelectedItems());
            // Ctrl+Shift is tested first because the Shift-only and Ctrl-only branches would also
            // match it; at most one statistic is logged per drag end, none when neither key is
            // held.
            if ((Input.GetKey(KeyCode.LeftShift) || Input.GetKey(KeyCode.RightShift))
               && (Input.GetKey(KeyCode.LeftControl) || Input.GetKey(KeyCode.RightControl)))
            {
                StatisticManager.Instance.StatisticEvent(StatisticEventImpl.Instance.statisticData[StatisticEventType.ShortCut_Resource_CtrlShiftDrag]);
            }
            else if (Input.GetKey(KeyCode.LeftShift) || Input.GetKey(KeyCode.RightShift))
            {
                StatisticManager.Instance.StatisticEvent(StatisticEventImpl.Instance.statisticData[StatisticEventType.ShortCut_Resource_ShiftDrag]);
            }
            else if (Input.GetKey(KeyCode.LeftControl) || Input.GetKey(KeyCode.RightControl))
            {
                StatisticManager.Instance.StatisticEvent(StatisticEventImpl.Instance.statisticData[StatisticEventType.ShortCut_Resource_CtrlDrag]);
            }
        }

        //-------------   记录移动物件 -------------

        //在开始移动物件时记录初始值
        private void OnStartRecord(List<BaseInstance> listSelectedItems)
        {
            // A null list is ignored. SyncData is called before Data is read, and
            // GetOrAddComponent reuses an existing record component, overwriting its values.
            if (listSelectedItems != null)
            {
                for (int j = 0; j < listSelectedItems.Count; j++)
                {
                    // 记录原属性
                    listSelectedItems[j].SyncData();
                    var transfrom = listSelectedItems[j].Root.GetOrAddComponent<GizmoItemTransfromInfo>();
                    transfrom.position = listSelectedItems[j].Data.LocalPosition;
                    transfrom.rotation = listSelectedItems[j].Data.LocalRotation;
                    transfrom.scale = listSelectedItems[j].Data.LocalScale;

                    transfrom.width = listSelectedItems[j].Data.Width;
                    transfrom.height = listSelectedItems[j].Data.Height;
                }
            }
        }

        //对物件移动完成记录值
        private void OnEndRecord(List<BaseInstance> listSelectedItems)
        {
            // Builds one modify operation per recorded item whose before and after values differ,
            // and collects each distinct page touched.
            if (listSelectedItems != null)
            {
                List<UndoRedoOperation> operations = new List<UndoRedoOperation>();
                List<PageInstance> pageList = new List<PageInstance>();

                for (int j = 0; j < listSelectedItems.Count; j++)
                {
                    BaseInstance child = listSelectedItems[j];

                    GizmoItemTransfromInfo record = child.Root.GetComponent<GizmoItemTransfromInfo>();
                    if (record != null)
                    {
                        // After-width and after-height come from the root's RectTransform rect
                        // when it has one, otherwise from Data; the after position, rotation and
                        // scale come from the root transform, while the before values came from
                        // Data.
                        float childWidht = child.Data.Width;
                        float childheight = child.Data.Height;
                        RectTransform rect = child.Root.transform as RectTransform;
                        if (rect != null)
                        {
                            childWidht = rect.rect.width;
                            childheight = rect.rect.height;
                        }
                        // Without a current file no operation is built, but the item's page is
                        // still collected.
                        if (GalroRo.FileManager.Instance.CurrentFile != null)
                        {
                            var operation = new SylaTec.UndoRedoItemModify(GalroRo.FileManager.Instance.CurrentFile, GalroRo.FileManager.Instance.CurrentFile.CurrentPage,
                            child, record.position, record.rotation, record.scale, record.width, record.height,
                            child.Root.transform.localPosition, child.Root.transform.localEulerAngles, child.Root.transform.localScale,
                             childWidht, childheight);
                            // Items for which HaveChange is false add nothing; if no item changed,
                            // no undo entry is pushed and no page is snapshotted.
                            if (operation.HaveChange())
                            {
                                operations.Add(operation);
                            }
                        }

                        PageInstance page = GalroRo.FileManager.Instance.GetPage(child);
                        if (page != null)
                        {
                            // Keeps pages unique, so a page holding several moved items is
                            // snapshotted once.
                            if (!pageList.Contains(page))
                            {
                                pageList.Add(page);
                            }
                        }
                    }
                }
                if (operations.Count > 0)
                {
                    // All changes form one undo step, so a single undo reverts the whole
                    // multi-item move.
                    UndoRedoMultiOperations groupOperation = new UndoRedoMultiOperations(operations);
                    UndoRedoManager.Instance.AddOperation(groupOperation);
                    if (pageList.Count > 0)
                    {
                        for (int i = 0; i < pageList.Count; i++)
                        {
                            SylaTec.SnapshotHelper.SnapshotPage(pageList[i]);
                        }
                    }
                }
            }
        }
    }
}
